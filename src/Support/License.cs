/*
 * Works out license and trial state at startup and keeps it in static properties. The constructor
 * runs three steps in order: load or create the per-installation key under ApplicationData, read
 * and validate the license file, then, only when unlicensed, derive trial status from the age of
 * the key file. Validation decrypts the license text with RSA key material read from an embedded
 * resource and parses the result as JSON fields. The Key field must match the installation key,
 * and the Features array must contain "SqlScriptor". InstallTheKey validates a key, writes it to
 * the license file and raises OnLicenseUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Syteto.SqlScriptor.Support.Comm;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;

namespace Syteto.SqlScriptor.Support
{
    class License
    {
        public static string InstallationKey { get; private set; }
        public static string LicenseKey { get; private set; }
        public static bool IsLicensed { get; private set; }
        public static bool IsInTrialPeriod { get; private set; }

        public static EventHandler<EventArgs> OnLicenseUpdated;

        // 3 months
        static int TrialPeriodDays = 90;
        static String licenseKeyFileName = "Syteto\\SqlScriptor.lic";

        public License()
        {
            // load installation key first
            LoadInstallationKey();

            // ensure the license key is also loaded and
            // checking the validity of the license key
            LoadLicenseFile();

            // Must follow LoadLicenseFile because it returns early once IsLicensed is set, which
            // leaves IsInTrialPeriod at its default false.
            CheckTrialPeriod();
        }

        private static void LoadLicenseFile()
        {
            // Read errors are ignored, so LicenseKey keeps its earlier value (null on first run),
            // and IsTheKeyValid then reports false.
            String filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), licenseKeyFileName);

            try
            {
                if (File.Exists(filePath))
                {
                    using (StreamReader reader = File.OpenText(filePath))
                    {
                        LicenseKey = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            IsLicensed = IsTheKeyValid(LicenseKey);
        }

        public static bool IsTheKeyValid(String key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            key = key.Trim();

            String decryptedKey = null;

            // Any failure (bad Base64, wrong key material, bad padding) is turned into null, so
            // invalid text gives false rather than an exception.
            try
            {
                decryptedKey = Decrypt(key);
            }
            catch (Exception)
            {
                decryptedKey = null;
            }

            if (decryptedKey == null)
                return false;

            // to parse as JSON
            JSONObject jobj = new JSONObject("{" + decryptedKey + "}");
            String keyValue = jobj["Key"].Str;
            if (keyValue == null || !String.Equals(InstallationKey, keyValue, StringComparison.InvariantCultureIgnoreCase))
                return false;

            JSONObject jArr = jobj["Features"];
            if (jArr == null || jArr.ValueType != JSONObject.JSONValueType.ARRAY)
                return false;
            IList<Object> list = jArr.GetList();
            List<String> features = new List<String>(){};
            // Each element's text may keep its JSON quotes, so one leading and one trailing quote
            // are removed, turning "\"SqlScriptor\"" into SqlScriptor; empty entries are skipped
            // and the final match is exact and case-sensitive.
            foreach (Object obj in list)
            {
                string s = obj.ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.StartsWith("\""))
                        s = s.Substring(1);
                    if (s.EndsWith("\""))
                        s = s.Substring(0, s.Length - 1);
                    features.Add(s);
                }
            }

            return features.Contains("SqlScriptor");
        }

        public static void InstallTheKey(String key)
        {
            if (!IsTheKeyValid(key))
                throw new Exception("Specified text is not the valid license key for this installation!");

            if (string.IsNullOrEmpty(key))
                return;

            // The trimmed key is stored, the same form IsTheKeyValid checked.
            key = key.Trim();

            String filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), licenseKeyFileName);

            try
            {
                // Any delete or write error becomes an IOException carrying the path and message,
                // and LicenseKey and IsLicensed stay as they were.
                if (File.Exists(filePath))
                    File.Delete(filePath);

                using (StreamWriter writer = File.CreateText(filePath))
                {
                    writer.Write(key);
                }
            }
            catch (Exception eInstall)
            {
                throw new IOException(
                    string.Format("Failed to install license key! Could not write to file \"{0}\". Error:{1}",
                    filePath, eInstall.Message));
            }

            // The key was validated above, so IsLicensed is set directly; subscribers are called
            // with null sender and null args.
            LicenseKey = key;
            IsLicensed = true;

            if (OnLicenseUpdated != null)
                OnLicenseUpdated(null, null);
        }

        private static void CheckTrialPeriod()
        {
            if (IsLicensed)
                return;

            // Whole days are truncated: a file created 90.9 days ago gives 90, which is still
            // within TrialPeriodDays, while 91.2 days gives 91 and ends the trial.
            int elapsedTimeFromInstallation;
            String filePath = InstallationKeyFileName;
            if (File.Exists(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                TimeSpan elapsedTime = DateTime.Now - fi.CreationTime;
                elapsedTimeFromInstallation = (int)elapsedTime.TotalDays;
            }
            else
            {
                // try to guess on the assembly build time
                filePath = Assembly.GetExecutingAssembly().Location;
                FileInfo fi = new FileInfo(filePath);
                elapsedTimeFromInstallation = (int)((DateTime.Now - fi.LastWriteTime).TotalDays);
            }

            IsInTrialPeriod = (elapsedTimeFromInstallation <= TrialPeriodDays);
        }

        private static String InstallationKeyFileName
        {
            get
            {
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syteto\\SqlScriptor.key");
                return filePath;
            }
        }

        /// <summary>
        /// An existing key file is read in full without trimming, and that text is the value
        /// license keys are compared against. Otherwise a new key comes from Codec.MD5 over a fresh
        /// Guid string and is written out. If writing fails, the in-memory key stays set for this
        /// run and a different one is generated at the next start.
        /// </summary>
        public static void LoadInstallationKey()
        {
            String filePath = InstallationKeyFileName;

            try
            {
                if (File.Exists(filePath))
                {
                    using (StreamReader reader = File.OpenText(filePath))
                    {
                        InstallationKey = reader.ReadToEnd();
                        return;
                    }
                }
                else
                {
                    InstallationKey = Codec.MD5(Guid.NewGuid().ToString());

                    using (StreamWriter writer = File.CreateText(filePath))
                    {
                        writer.Write(InstallationKey);
                    }                    
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Decrypts a ciphertext with our embedded public key
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            string PublicKey;
            Assembly asm = Assembly.GetExecutingAssembly();
            using (Stream stream = asm.GetManifestResourceStream("Syteto.SqlScriptor.Properties.Abraquadabra.txt"))
            {
                // The whole resource is read in one call and decoded as UTF-8 into the XML key
                // string that FromXmlString expects.
                byte[] b = new byte[stream.Length];
                stream.Read(b, 0, (int)stream.Length);
                PublicKey = Encoding.UTF8.GetString(b);
            }

            var cryptoService = new RSACryptoServiceProvider();
            cryptoService.FromXmlString(PublicKey);
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
            // The input is Base64; false selects PKCS#1 v1.5 padding, and any failure throws to
            // the caller.
            var decryptedBytes = cryptoService.Decrypt(encryptedBytes, false);
            var decryptedText = Encoding.UTF8.GetString(decryptedBytes);
            return decryptedText;
        }
    }
}
