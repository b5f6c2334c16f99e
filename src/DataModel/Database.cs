/*
 * Checks for, and installs, the module-version table and its stored procedure in the connected
 * database, and runs multi-batch SQL scripts on the shared App.DbConnection. Both installers read
 * an embedded SQL script and hand it to ExecuteScript. ExecuteScript splits the script at GO lines
 * through ScriptGoPart and runs the batches one after another. A script that mentions commit or
 * rollback runs without a wrapping transaction. Any other script runs inside one transaction, so a
 * failing batch undoes the batches before it.
 */
using System.Data.SqlClient;
using Syteto.SqlScriptor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syteto.SqlScriptor.DataModel
{
	public class Database
	{
		public Database()
		{

		}

		public bool IsModulesVersionTablePresent
		{
			get
			{
				string sql = "SELECT COUNT(*) AS [Cnt] FROM [INFORMATION_SCHEMA].[tables] WHERE [TABLE_NAME] = 'DBModuleVersion'";
				// GetSingleValueInt returns 0 when no row comes back. The filter is on TABLE_NAME
				// only, so a table with this name in any schema counts as present.
				int cnt = App.DbConnection.GetSingleValueInt(sql, "Cnt");
				return (cnt > 0);
			}
		}
		

		public bool IsModuleCheckStoredProcedurePresent
		{
			get
			{
				// Only an object that resolves to this dbo name and is a procedure is counted, so
				// a table or function with the same name gives 0.
				string sql = "SELECT COUNT(*) AS [Cnt] FROM dbo.sysobjects WHERE id = object_id(N'[dbo].[GetDBModuleVersion]') AND OBJECTPROPERTY(id, N'IsProcedure') = 1";
				int cnt = App.DbConnection.GetSingleValueInt(sql, "Cnt");
				return (cnt > 0);
			}
		}

		

		public void CreateModulesVersionTable()
		{
			//
			// Get embedded resource
			//
			string resourceID = "Syteto.SqlScriptor.Resources.CreateDBModuleVersionTable.sql";
			string script = EmbeddedResourceUtility.GetEmbeddedResourceText(resourceID);

			// Null or empty text is treated as a missing resource, and the method throws before
			// anything is sent to the database.
			if (string.IsNullOrEmpty(script))
			{
				throw new Exception("This application is broken.\nIt is missing embedded resource named 'Syteto.SqlScriptor.Resources.CreateDBModuleVersionTable.sql' from it.\n\nPlease see one of software developers who can fix it for you.");
			}
			ExecuteScript(script);
		}

		public void CreateModuleCheckStoredProcedure()
		{
			//
			// Get embedded resource
			//
			string resourceID = "Syteto.SqlScriptor.Resources.CreateDBModuleStoredProcedures.sql";
			string script = EmbeddedResourceUtility.GetEmbeddedResourceText(resourceID);

			if (string.IsNullOrEmpty(script))
			{
				throw new Exception("This application is broken.\nIt is missing embedded resource named 'Syteto.SqlScriptor.Resources.CreateDBModuleStoredProcedures.sql' from it.\n\nPlease see one of software developers who can fix it for you.");
			}
			ExecuteScript(script);
		}

		public void ExecuteScript(string script)
		{
			if (string.IsNullOrEmpty(script))
			{
				return;
			}

			// This is a case-insensitive substring test, so a match inside a comment, a string or
			// a longer word such as a column named committed also takes the non-transaction path.
			// Scripts that handle their own transactions are therefore not wrapped in a second
			// one.
			string scriptLower = script.ToLowerInvariant();
			if ((scriptLower.IndexOf("commit") >= 0)
				|| (scriptLower.IndexOf("rollback") >= 0))
			{
				ExecuteScriptNonTransaction(script);
			}
			else
			{
				ExecuteScriptInTransaction(script);
			}
		}

		private void ExecuteScriptInTransaction(string script)
		{
			using (SqlTransaction txn = App.DbConnection.BeginTransaction())
			{
				// Tracks the batch currently running so the error message can name it.
				ScriptGoPart last = null;
				try
				{
					//
					// First, break into GO parts
					//
					IList<ScriptGoPart> parts = ScriptGoPart.BreakScriptToGOParts(script);
					foreach (var p in parts)
					{
						last = p;
						App.DbConnection.ExecuteUpdate(txn, p.StrSQL);
					}

					// The commit is reached only after every batch succeeds, so either all batches
					// are applied or none are.
					txn.Commit();
				}
				catch (Exception ex)
				{
					// A transaction that the server has already ended has no connection left to roll back.
					if (txn.Connection != null)
						txn.Rollback();
					// The message reports the failing batch's StartLineNumber and SQL text, and
					// the original exception is kept as the inner exception.
					throw new Exception(string.Format("Failed to executed SQL query, Error:{2}!\nLine:{0}, SQL: {1}", last.StartLineNumber, last.StrSQL, ex.Message), ex);
				}

			}
		}

		private void ExecuteScriptNonTransaction(string script)
		{
			ScriptGoPart lastPart = null;
			try
			{
				//
				// First, break into GO parts
				//
				IList<ScriptGoPart> parts = ScriptGoPart.BreakScriptToGOParts(script);
				foreach (var p in parts)
				{
					lastPart = p;
					// Each batch takes effect on its own, so a failure leaves all earlier batches
					// applied.
					App.DbConnection.ExecuteUpdate(p.StrSQL);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Failed to executed SQL query, Error: {2}!\nLine:{0}, SQL: {1}", lastPart.StartLineNumber, lastPart.StrSQL, ex.Message), ex);
			}
		}
	}
}
