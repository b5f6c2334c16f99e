using System;
using System.Data.SqlClient;
using System.IO;
using Syteto.SqlScriptor.Utility;

namespace Syteto.SqlScriptor.DataModel
{
	/// <summary>
	/// One script of a DB module: its file in the module folder, or null when the file is gone,
	/// and the fields of its newest row in [dbo].[DBModuleVersion], or nulls when it has none.
	/// </summary>
	public class DBModuleVersion
	{
		private string dbModuleName;

		public string ScriptFileName { get; private set; }
		public SQLScriptFile ScriptFile { get; private set; }
		public string ScriptFileHash { get; private set; }
		public DateTime? ExecutedDateTime { get; private set; }
		public string ExecutedByUser { get; private set; }
		public string ExecutedFromMachine { get; private set; }
		public string Keywords { get; private set; }
		public string Error { get; private set; }

		internal DBModuleVersion(string dbModuleName, string scriptFileName)
		{
			this.dbModuleName = dbModuleName;
			ScriptFileName = scriptFileName;
		}

		internal DBModuleVersion(string dbModuleName, SqlDataReader rs) : this(dbModuleName, rs.RS_GetString("ScriptFileName"))
		{
			ScriptFileHash = rs.RS_GetString("ScriptFileHash");
			ExecutedDateTime = rs.RS_GetDateTime("ExecutedDateTime");
			ExecutedByUser = rs.RS_GetString("ExecutedByUser");
			ExecutedFromMachine = rs.RS_GetString("ExecutedFromMachine");
			Keywords = rs.RS_GetString("Keywords");
		}

		/// <summary>
		/// Where the file exists, its own keywords and errors replace the recorded ones.
		/// </summary>
		internal void AttachFile(SQLScriptFile scriptFile)
		{
			ScriptFile = scriptFile;
			Keywords = scriptFile.GetKeywords();
			Error = scriptFile.CheckForFatalErrors();
		}

		/// <summary>
		/// A backup file is restored over the session's database, any other script is run; then the
		/// run is recorded.
		/// </summary>
		public void ExecuteScript()
		{
			if (string.Equals(Path.GetExtension(ScriptFile.FullFileName), ".bak", StringComparison.OrdinalIgnoreCase))
				App.DbConnection.RestoreBackup(App.DBName, ScriptFile.FullFileName);
			else
				App.Database.ExecuteScript(ScriptFile.FileContent);
			Record(ScriptExecutionType.ScriptExecuted);
		}

		/// <summary>
		/// Records the script as run in the past, without running it.
		/// </summary>
		public void OverrideRecord()
		{
			Record(ScriptExecutionType.PastExecutionRecorded);
		}

		private void Record(ScriptExecutionType executionType)
		{
			DateTime now = DateTime.Now;
			string sql = "INSERT INTO [dbo].[DBModuleVersion] ([DBModuleName], [ScriptFileName], [ScriptFileHash], [ExecutionType], [ExecutedDateTime], [ExecutedByUser], [ExecutedFromMachine], [Keywords])"
				+ " VALUES (@DBModuleName, @ScriptFileName, @ScriptFileHash, @ExecutionType, @ExecutedDateTime, @ExecutedByUser, @ExecutedFromMachine, @Keywords)";
			using (SqlCommand cmd = new SqlCommand(sql, App.DbConnection) { CommandTimeout = 0 })
			{
				cmd.Parameters.AddWithValue("@DBModuleName", dbModuleName);
				cmd.Parameters.AddWithValue("@ScriptFileName", ScriptFileName);
				cmd.Parameters.AddWithValue("@ScriptFileHash", ScriptFile.FileHash);
				cmd.Parameters.AddWithValue("@ExecutionType", (int)executionType);
				cmd.Parameters.AddWithValue("@ExecutedDateTime", now);
				cmd.Parameters.AddWithValue("@ExecutedByUser", App.UserName);
				cmd.Parameters.AddWithValue("@ExecutedFromMachine", Environment.MachineName);
				cmd.Parameters.AddWithValue("@Keywords", (object)Keywords ?? DBNull.Value);
				cmd.ExecuteNonQuery();
			}
			ScriptFileHash = ScriptFile.FileHash;
			ExecutedDateTime = now;
			ExecutedByUser = App.UserName;
			ExecutedFromMachine = Environment.MachineName;
		}
	}
}
