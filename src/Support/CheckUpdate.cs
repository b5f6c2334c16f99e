/*
 * Runs a one-time version check against the update service on a background thread and publishes
 * the outcome through static fields. CheckForVersionUpdate starts the thread, and DoTheCheck posts
 * product, version and key data through HTTP.POST. CheckResponseReceived reads the latest version
 * from the JSON reply, compares it with the running assembly's version using IsVersionNewer, and
 * raises OnCheckCompleted.
 */
using Syteto.SqlScriptor.Support.Comm;
using System;
using System.Net;
using System.Reflection;
using System.Threading;

namespace Syteto.SqlScriptor.Support
{
    class CheckUpdate {
        public static string RequestURL = "http://vendor.example/WSupport/CheckUpdate.rq";

        private static readonly object locker = new object();
        private const int ProductID = 1;
        public static string ProductPageURL = "http://vendor.example/Product~SqlScriptor";

        private static Thread workigThread;
        public static bool? IsNewerVersionAvaliable = null;
        public static string NewerVersion = null;
        public static EventHandler<EventArgs> OnCheckCompleted;

        public static void CheckForVersionUpdate() {
            // The lock and null test let only the first call start a thread. The field is never
            // cleared, so later calls in the same process do nothing.
            lock (locker) {
                if (workigThread == null) {
                    workigThread = new Thread(DoTheCheck);
                    workigThread.IsBackground = true;
                    workigThread.Start();
                }
            }
        }

        private static void DoTheCheck() {
            string installKey = License.InstallationKey;
            string licenseKey = License.LicenseKey;
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The two keys are URL-encoded because they go into a form-encoded body; the product
            // id and version are inserted as they are.
            string postParam = string.Format("productID={0}&version={1}&installationKey={2}&licenceKeyHash={3}", ProductID, version, WebUtility.UrlEncode(installKey), WebUtility.UrlEncode(licenseKey));
            HTTP.POST(RequestURL, postParam, null, CheckResponseReceived, CheckErrorReceived);
        }

        private static void CheckResponseReceived(HTTPResponse response) {
            JSONObject jsonObject = new JSONObject(response.ResponseText);
            var lastVersionNode = jsonObject["LatestVersion"];
            if (lastVersionNode != null) {
                var version = lastVersionNode["Version"].Str;
                if (version != null) {
                    string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // These fields are set only when the reply holds LatestVersion.Version. This
                    // callback runs on the HTTP worker task, so OnCheckCompleted subscribers are
                    // not called on the UI thread, and they get a null sender and null arguments.
                    NewerVersion = version;
                    IsNewerVersionAvaliable = IsVersionNewer(version, appVersion);
                    if (OnCheckCompleted != null) {
                        OnCheckCompleted(null, null);
                    }
                }
            }
        }

        private static void CheckErrorReceived(HTTPFailure failure) {
        }

        public static bool IsVersionNewer(string a, string b) {
            if ((string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))) {
                return false;
            }
            string[] aParts = a.Split('.');
            string[] bParts = b.Split('.');
            // Compares only as many dot-separated parts as both strings have, each left-padded
            // with zeros to ten characters so that numbers order by value. For "1.10" against
            // "1.9", "0000000010" is greater than "0000000009", so the result is true. Equal
            // common parts, as in "1.2.1" against "1.2", return false.
            for (int i = 0; (i < aParts.Length) && (i < bParts.Length); i++) {
                var ap = aParts[i].ToLowerInvariant().Trim();
                var bp = bParts[i].ToLowerInvariant().Trim();
                ap = ap.PadLeft(10, '0');
                bp = bp.PadLeft(10, '0');
                int cr = String.Compare(ap, bp);
                if (cr > 0) {
                    return true;
                }
                if (cr < 0) {
                    return false;
                }
            }
            return false;
        }
    }
}
