using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using Syteto.SqlScriptor.Utility;

namespace Syteto.SqlScriptor.DataModel
{
	/// <summary>
	/// A DB module: its descriptor, DBModule.xml in the module folder, and its rows in
	/// [dbo].[DBModuleVersion], which are keyed by the module's Name.
	/// </summary>
	public class DBModule
	{
		private const string DescriptorFileName = "DBModule.xml";
		private const string DescriptorElementName = "Syteto.SqlScriptor.DBModule";

		private string location;
		private DBModuleVersion lastUpdate;

		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool IsDescriptorComplete { get { return !string.IsNullOrEmpty(Name); } }

		/// <summary>
		/// A folder without a descriptor gives a module with no name, i.e. an incomplete one.
		/// </summary>
		public void LoadFromLocation(string path)
		{
			location = path;
			string fileName = Path.Combine(location, DescriptorFileName);
			if (File.Exists(fileName))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(fileName);
				XmlNode xmlNode = xmlDocument.SelectSingleNode(DescriptorElementName);
				if (xmlNode != null)
				{
					XmlNode nameNode = xmlNode.SelectSingleNode("Name");
					XmlNode descriptionNode = xmlNode.SelectSingleNode("Description");
					Name = (nameNode != null) ? nameNode.InnerText : null;
					Description = (descriptionNode != null) ? descriptionNode.InnerText : null;
				}
			}
		}

		/// <summary>
		/// Writes the descriptor into the module folder; the values are taken only once it is written.
		/// </summary>
		public void UpdateAndSave(string name, string description)
		{
			using (XmlWriter xmlWriter = XmlWriter.Create(Path.Combine(location, DescriptorFileName), new XmlWriterSettings() { Indent = true }))
			{
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement(DescriptorElementName);
				xmlWriter.WriteElementString("Name", name);
				xmlWriter.WriteElementString("Description", description);
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
			}
			Name = name;
			Description = description;
		}

		/// <summary>
		/// The module's newest row, as [dbo].[GetDBModuleVersion] returns it; read once.
		/// </summary>
		public DBModuleVersion LastUpdate
		{
			get
			{
				if (lastUpdate == null)
				{
					SqlCommand cmd = new SqlCommand("[dbo].[GetDBModuleVersion]", App.DbConnection) { CommandType = CommandType.StoredProcedure, CommandTimeout = 0 };
					cmd.Parameters.AddWithValue("@DBModuleName", Name);
					lastUpdate = ReadVersions(cmd).FirstOrDefault();
				}
				return lastUpdate;
			}
		}

		/// <summary>
		/// This module's rows, newest first.
		/// </summary>
		public IList<DBModuleVersion> LoadDatabaseList()
		{
			SqlCommand cmd = new SqlCommand("SELECT * FROM [dbo].[DBModuleVersion] WHERE [DBModuleName] = @DBModuleName ORDER BY [ExecutedDateTime] DESC, [ID] DESC", App.DbConnection) { CommandTimeout = 0 };
			cmd.Parameters.AddWithValue("@DBModuleName", Name);
			return ReadVersions(cmd);
		}

		/// <summary>
		/// One module per name recorded in the database; with a search text, only the modules having
		/// a row whose keywords contain it.
		/// </summary>
		public static IList<DBModule> GetAllFromDatabase(string searchText)
		{
			SqlCommand cmd = new SqlCommand("SELECT DISTINCT [DBModuleName] FROM [dbo].[DBModuleVersion] WHERE @SearchText IS NULL OR CHARINDEX(@SearchText, [Keywords]) > 0 ORDER BY [DBModuleName]", App.DbConnection) { CommandTimeout = 0 };
			cmd.Parameters.Add("@SearchText", SqlDbType.NVarChar, -1).Value = string.IsNullOrEmpty(searchText) ? (object)DBNull.Value : searchText;
			List<DBModule> res = new List<DBModule>();
			using (cmd)
			using (SqlDataReader rs = cmd.ExecuteReader())
			{
				while (rs.Read())
				{
					res.Add(new DBModule() { Name = rs.RS_GetString("DBModuleName") });
				}
			}
			return res;
		}

		/// <summary>
		/// One item per script file of the module folder (*.sql and *.bak) with the fields of its
		/// newest row if it has one, plus one per recorded script whose file is gone; in file-name
		/// order, case ignored.
		/// </summary>
		public IList<DBModuleVersion> LoadFullListOfUpdates()
		{
			Dictionary<string, DBModuleVersion> items = new Dictionary<string, DBModuleVersion>(StringComparer.OrdinalIgnoreCase);
			foreach (DBModuleVersion v in LoadDatabaseList())
			{
				if (!items.ContainsKey(v.ScriptFileName))
					items.Add(v.ScriptFileName, v);
			}
			foreach (string file in Directory.GetFiles(location, "*.sql").Concat(Directory.GetFiles(location, "*.bak")))
			{
				DBModuleVersion v;
				string fileName = Path.GetFileName(file);
				if (!items.TryGetValue(fileName, out v))
				{
					v = new DBModuleVersion(Name, fileName);
					items.Add(fileName, v);
				}
				v.AttachFile(new SQLScriptFile(file));
			}
			return items.Values.OrderBy(v => v.ScriptFileName, StringComparer.OrdinalIgnoreCase).ToList();
		}

		private IList<DBModuleVersion> ReadVersions(SqlCommand cmd)
		{
			List<DBModuleVersion> res = new List<DBModuleVersion>();
			using (cmd)
			using (SqlDataReader rs = cmd.ExecuteReader())
			{
				while (rs.Read())
				{
					res.Add(new DBModuleVersion(Name, rs));
				}
			}
			return res;
		}
	}
}
