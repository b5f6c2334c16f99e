/*
 * Extension helpers over SqlConnection and SqlDataReader. Queries and updates build a SqlCommand
 * with no timeout and enlist it in a transaction only when one is passed. GetSingleValueInt reads
 * the named column of the first row and returns 0 when there is no row. The RS_ getters convert a
 * column to int, DateTime? or string, with defaults for other types. TextToDb builds a quoted SQL
 * literal, and RestoreBackup performs a single-user restore in one batch.
 */
using System;
using System.Data.SqlClient;

namespace Syteto.SqlScriptor.Utility
{
	//
	// Extension methods for Sql Connection
	//
	static class SqlConnectionExtension
	{
		public static int RS_GetInt(this SqlDataReader rs, string key)
		{
			object o = rs[key];
			// A SQL NULL arrives as DBNull, not null, so it falls through the type tests and
			// returns 0.
			if (o == null) return 0;
			
			if (o is int)
			{
				return (int)o;
			}
			else if (o is Int64)
			{
				// bigint and COUNT_BIG values arrive as Int64 and are narrowed to int.
				return (int)((Int64)o);
			}
			// Any other type, such as decimal, smallint or DBNull, gives 0.
			return 0;
		}

		public static DateTime? RS_GetDateTime(this SqlDataReader rs, string key)
		{
			object o = rs[key];
			if (o == null)
				return null;
			else if (o is DateTime)
			{
				return (DateTime)o;
			}

			// A NULL column or a column of any non-DateTime type gives null.
			return null;
		}

		public static string RS_GetString(this SqlDataReader rs, string key)
		{
			object o = rs[key];
			if (o == null)
				return null;
			if (o is string)
			{
				return (string)o;
			}
			// DBNull.ToString returns an empty string, so a SQL NULL reads as "" here rather than
			// null.
			return o.ToString();
		}

		//
		// Query Data
		//
		public static SqlDataReader OpenQuery(this SqlConnection conn, string sql)
		{
			return OpenQuery(conn, null, sql);
		}

		public static SqlDataReader OpenQuery(this SqlConnection conn, SqlTransaction txn, string sql)
		{
			// CommandTimeout 0 means wait without limit. The reader is returned open, and the
			// caller must close it.
			return (txn != null)
				? new SqlCommand(sql, conn, txn) { CommandTimeout = 0 }.ExecuteReader()
				: new SqlCommand(sql, conn) { CommandTimeout = 0 }.ExecuteReader();
		}

		//
		// Update Data
		//
		public static void ExecuteUpdate(this SqlConnection conn, string sql)
		{
			ExecuteUpdate(conn, null, sql);
		}

		public static void ExecuteUpdate(this SqlConnection conn, SqlTransaction txn, string sql)
		{
			using (SqlCommand cmd = (txn != null)
				? new SqlCommand(sql, conn, txn) { CommandTimeout = 0}
				: new SqlCommand(sql, conn) { CommandTimeout = 0})
				cmd.ExecuteNonQuery();
		}

		//
		// Get Single Values out of database, one statement at the time!
		//
		public static int GetSingleValueInt(this SqlConnection conn, string sql, string column)
		{
			return GetSingleValueInt(conn, null, sql, column);
		}

		public static int GetSingleValueInt(this SqlConnection conn, SqlTransaction txn, string sql, string column)
		{
			int res = 0;
			using (SqlDataReader rs = conn.OpenQuery(txn, sql))
			{
				if (rs != null)
				{
					// Only the first row is read, and any further rows are ignored.
					if (rs.Read())
					{
						res = rs.RS_GetInt(column);
					}
					rs.Close();
				}
			}

			return res;
		}

		//
		// Utility: cure strings to be placed into database.
		//  
		public static string TextToDb(string str)
		{
			if (str == null)
				return "null";

			// Replace single quote with two single quotes
			str = str.Replace("'", "''");
			// For example, O'Brien becomes 'O''Brien'. A null input becomes the unquoted keyword
			// null.
			return string.Format("'{0}'", str);
		}

		//
		// Back up restore
		//
		public static void RestoreBackup(this SqlConnection conn, string databasename, string backupfilepath)
		{
			try
			{
				// Doubling ] keeps the name inside its brackets; for example, a]b becomes [a]]b].
				string dbNameQuoted = (databasename ?? string.Empty).Replace("]", "]]");
				// The batch first switches to master so this connection is not using the target
				// database. It then sets the database to single user, rolling back other sessions
				// so the restore gets exclusive access. REPLACE overwrites the existing database.
				// Finally the batch reopens the database to all users and switches back to it.
				string sqlBackup = string.Format(
					"USE [master] " +
					" ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE " +
					" RESTORE DATABASE [{0}] FROM DISK = {1} WITH REPLACE" +
					" ALTER DATABASE [{0}] SET MULTI_USER " + 
					" USE [{0}]", 
					dbNameQuoted, 
					TextToDb(backupfilepath)
				);
				conn.ExecuteUpdate(sqlBackup);
			}
			catch (Exception ex)
			{
				// The wrapped message adds the database name and backup path, and the original
				// exception is kept as the inner exception.
				throw new Exception(string.Format("Failed to Restore Database {0}!\nBackup File Path: {1}\nError: {2}", databasename, backupfilepath, ex.Message), ex);
			}
		}
	}
}
