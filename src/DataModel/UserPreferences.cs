/*
 * Keeps the user's remembered database choices and the update-check flag in an XML file under the
 * roaming application data folder. The constructor creates the four ListWithSelection lists. If
 * the file exists, each list reads its own element from under the root. Save writes the same root
 * and element names back, so the two methods must keep those names matching.
 */
using Syteto.SqlScriptor.DataModel;
using System;
using System.IO;
using System.Xml;

namespace Syteto.SqlScriptor.DataModel
{
    public class UserPreferences
    {
        private string fileName;

        public ListWithSelection DBModule
        {
            get;
            private set;
        }

        public ListWithSelection DBServer
        {
            get;
            private set;
        }

        public ListWithSelection DBName
        {
            get;
            private set;
        }

        public ListWithSelection DBLogin
        {
            get;
            private set;
        }

        public bool CheckForUpdates
        {
            get;
            set;
        }

        public UserPreferences()
        {
            // Uses the roaming AppData folder plus a subfolder. CreateDirectory does nothing if
            // the folder already exists, so Save can rely on it being present.
            fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syteto\\SqlScriptor.usr");
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            // The lists are created before any loading, so they are non-null even when the file or
            // its root element is missing.
            DBModule = new ListWithSelection();
            DBServer = new ListWithSelection();
            DBName = new ListWithSelection();
            DBLogin = new ListWithSelection();
            if (File.Exists(fileName))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external entities or DTDs referenced by the file are not
                // fetched. A malformed file still makes Load, and so the constructor, throw.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(fileName);
                XmlNode xmlNode = xmlDocument.SelectSingleNode("Syteto.SqlScriptor.User.Preferences");
                if (xmlNode != null)
                {
                    DBModule.Load(xmlNode, "DBModule");
                    DBServer.Load(xmlNode, "DBServer");
                    DBName.Load(xmlNode, "DBName");
                    DBLogin.Load(xmlNode, "DBLogin");
                    XmlNodeList xmlNodeList = xmlNode.SelectNodes("CheckForUpdates");
                    if (xmlNodeList != null && xmlNodeList.Count > 0)
                    {
                        // The comparison ignores case, so "True" counts; any other text, or no
                        // element at all, leaves the flag false.
                        CheckForUpdates = string.Equals(xmlNodeList[0].InnerText, "true", StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
        }

        public void Save()
        {
            // If the old file cannot be deleted, Save returns without writing and the previous
            // preferences stay on disk.
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    return;
                }
            }
            using (XmlWriter xmlWriter = XmlWriter.Create(fileName))
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("Syteto.SqlScriptor.User.Preferences");
                DBModule.Save(xmlWriter, "DBModule");
                DBServer.Save(xmlWriter, "DBServer");
                DBName.Save(xmlWriter, "DBName");
                DBLogin.Save(xmlWriter, "DBLogin");
                xmlWriter.WriteElementString("CheckForUpdates", CheckForUpdates ? "true" : "false");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
        }
    }
}
