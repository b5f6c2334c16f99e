using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Syteto.SqlScriptor.DataModel
{
	public class ScriptGoPart
	{
		public int StartLineNumber { get; set; }
		public string StrSQL { get; set; }

		public void RemoveCrLfs()
		{
			StrSQL = StrSQL.Replace("\n", "").Replace("\r", "");
		}

		/// <summary>
		/// Splits a script at lines holding only GO, ignoring GO inside block comments.
		/// Each part keeps the number of the GO line before it, or 0 for the first part; empty
		/// parts are dropped.
		/// </summary>
		public static IList<ScriptGoPart> BreakScriptToGOParts(string script)
		{
			List<ScriptGoPart> res = new List<ScriptGoPart>();
			if (!string.IsNullOrEmpty(script))
			{
				//
				// First, break by GO statements
				//
				string[] lines = script.Split('\r');
				bool splitByLf = false;
				// A script with no CR at all is split on LF instead, and the LF is put back after
				// each line below.
				if (lines.Length == 1)
				{
					lines = script.Split('\n');
					splitByLf = true;
				}

				StringBuilder sbLine = new StringBuilder();
				int lineStart = 0;
				int lineIndex = 0;
				bool inCStyleComment = false;
				bool inQuatation = false;

				foreach (string s in lines)
				{
					++lineIndex;
					string trimmed = s?.Trim();
					if (!string.IsNullOrEmpty(trimmed))
					{
						trimmed = trimmed.Trim();
						// Comment and quote state carries across lines by ref, so a GO inside a
						// multi-line comment is not a separator.
						trimmed = SQLScriptFile.RemoveAllComments(trimmed, ref inCStyleComment);
						trimmed = SQLScriptFile.RemoveAllQuatations(trimmed, ref inQuatation);
						trimmed = trimmed.Trim();
					}

					if ((!inCStyleComment)
						&& (!string.IsNullOrEmpty(trimmed))
						&& (string.Equals("GO", trimmed, StringComparison.InvariantCultureIgnoreCase)))
					{
						string sql = sbLine.ToString().Trim();
						if (!string.IsNullOrEmpty(sql))
						{
							res.Add(new ScriptGoPart()
							{
								StartLineNumber = lineStart,
								StrSQL = sql
							});
						}
						sbLine = new StringBuilder();
						// The next part starts after this GO line, so its start number is this
						// line's index (1-based).
						lineStart = lineIndex;
						continue;
					}

					sbLine.Append(s);
					if (splitByLf)
					{
						sbLine.Append('\n');
					}
				}

				//
				// Add last statement
				//
				if (sbLine.Length > 0)
				{
					string sql = sbLine.ToString().Trim();
					if (!string.IsNullOrEmpty(sql))
					{
						res.Add(new ScriptGoPart()
						{
							StartLineNumber = lineStart,
							StrSQL = sql
						});
					}
				}
			}
			return res;
		}
	}
}
