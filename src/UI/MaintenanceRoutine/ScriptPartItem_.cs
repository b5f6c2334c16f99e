/*
 * Display item for one script batch that holds its start line and SQL text. HeaderText shows the
 * first line of the SQL, trimmed and cut to 100 characters plus an ellipsis. Changing SQLText
 * raises notifications for both SQLText and HeaderText.
 */
using System;

namespace Syteto.SqlScriptor.UI.MaintenanceRoutine
{
	public class ScriptPartItem_ : UIControllerBase
	{
		public ScriptPartItem_(int lineNumber, string sql)
		{
			startLineNumber = lineNumber;
			this.sql = sql;
		}

		private int startLineNumber;
		public string StartLineNumber { get { return string.Format("{0}:", startLineNumber); } }
		public string HeaderText 
		{
			get 
			{
				if (string.IsNullOrEmpty(sql))
				{
					return "EMPTY";
				}
				// Looks for a line feed first and falls back to a carriage return for text that
				// has no line feeds. For "SELECT 1\r\nGO", e is 9, and the trimmed substring is
				// "SELECT 1".
				int e = sql.IndexOf('\n');
				if (e < 0)
				{
					e = sql.IndexOf('\r');
				}

				string res = null;
				if (e >= 0)
				{
					res = sql.Substring(0, e).Trim();
				} 
				else
				{
					res = sql;
				}

				// A first line of 150 characters becomes its first 100 followed by "...", 103
				// characters in all.
				if (res.Length > 100)
				{
					res = string.Format("{0}...", res.Substring(0, 100));
				}

				return res;
			}
		}

		private string sql;
		public string SQLText 
		{ 
			get { return sql; } 
			set 
			{
				if (!string.Equals(sql, value))
				{
					sql = value;
					NotifyPropertyChange("SQLText,HeaderText");
				}
			} 
		}
	}
}
