using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Linq;
#if CORESQLSCRIPTOR
using System.Data.SqlTypes; 
#endif
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Syteto.SqlScriptor.DataModel
{
	public class SQLScriptFile
	{
		public string FullFileName
		{ 
			get;
			private set;
		}
		public string FileContent
		{
			get;
			private set;
		}
		public string FileHash
		{
			get;
			private set;
		}

		public SQLScriptFile(string fullName)
		{
			FullFileName = fullName;
			ReloadFileContent();
		}

		public void ReloadFileContent()
		{
			using (StreamReader sr = new StreamReader(FullFileName, Encoding.Default))
			{
				FileContent = sr.ReadToEnd();
			}

			// Generate a hash for the filecontent
			MD5 md5 = MD5.Create();
			byte[] bytHash = md5.ComputeHash(Encoding.UTF8.GetBytes(FileContent));

			// Convert 16 byte hash to string
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytHash)
			{
				sb.Append(b.ToString("X2"));
			}
			FileHash = sb.ToString();
		}

		public string GetKeywords()
		{
			if (string.IsNullOrEmpty(FileContent))
				return null;

			List<string> keywords = new List<string>();
			string[] strs = FileContent.Split(new char[] { '\r' });
			if (strs.Length == 1)
				strs = FileContent.Split(new char[] { '\n' });
			foreach (string line in strs)
			{
				if (!string.IsNullOrEmpty(line))
				{
					string lineToProcess = line.Replace('(', ' ').Replace(')', ' ');
					string[] strArray = lineToProcess.ToLowerInvariant().Trim().Split(new char[] { ' ' });
					for (int i = 0; i < strArray.Length; i++)
					{
						string strLower = strArray[i];
						if ((i + 2 < strArray.Length) && (",create,drop,alter,".IndexOf(string.Format(",{0},", strLower)) >= 0))
						{
							string strTableName = strArray[i + 2];
							if (strTableName.ToLowerInvariant().StartsWith("[dbo]."))
								strTableName = strTableName.Substring(6);

							if (strTableName.StartsWith("["))
								strTableName = strTableName.Substring(1);
							if (strTableName.EndsWith("]"))
								strTableName = strTableName.Substring(0, strTableName.Length - 1);
							if (keywords.Contains(strTableName) == false)
								keywords.Add(strTableName);
						}
					}
				}
			}
			StringBuilder result = new StringBuilder();
			string extension = System.IO.Path.GetExtension(FullFileName);
			if (extension.Contains("bak"))
				result.AppendLine("Backup file i.e.,file with extension '.bak'");
			foreach (string keyword in keywords)
			{
				if (result.Length > 0) result.Append(',');
				result.Append(keyword);
			}

			return result.ToString();
		}

		public string CheckForFatalErrors()
		{
			if (string.IsNullOrEmpty(FileContent))
				return null;

			string[] strs = FileContent.Split(new char[] { '\r' });
			if (strs.Length == 1)
				strs = FileContent.Split(new char[] { '\n' });

			bool isInComment = false, isInQuotation = false;

			foreach (string line in strs)
			{
				if (!string.IsNullOrEmpty(line))
				{
					string newLine = line.Trim();

					newLine = RemoveAllComments(newLine, ref isInComment); // Also changes isInComment

					newLine = RemoveAllQuatations(newLine, ref isInQuotation); // Also changes isInQuotation

					// Find fatal errors([!] USE statement detected.)
					if (!isInQuotation && !isInComment)
					{
						// Check for USE statement.. 
						newLine = newLine.Trim();
						if (newLine.ToLowerInvariant().IndexOf("use ") == 0)
						{
							return "USE statement is detected in this script!";
						}
					}
				}
			}
			return null;
		}

		public static string RemoveAllComments(string str, ref bool isInComment)
		{
			int pos = 0;
			while (pos < str.Length)
			{
				if (isInComment)
				{
					int commentEndPos = str.IndexOf("*/", pos);
					if (commentEndPos >= 0)
					{
						str = str.Substring(commentEndPos + 2);
						isInComment = false;
					}
					else
					{
						pos = str.Length;
					}
				}
				else // else not inside comment
				{
					int commentBeginPos = str.IndexOf("/*", pos);
					if (commentBeginPos >= 0)
					{
						int commentEndPos = str.IndexOf("*/", commentBeginPos + 2);
						if (commentEndPos > commentBeginPos) // if found, have to remove from commentbeginpos to commentendpos
						{
							str = str.Substring(0, commentBeginPos) + str.Substring(commentEndPos + 2);
							pos = commentBeginPos;
						}
						else // else not found..this is a multi-line comment..need to remove till end & set comment flag
						{
							isInComment = true;
							str = str.Substring(0, commentBeginPos);
							pos = commentBeginPos;
						}
					}
					else
					{
						pos = str.Length;
					}
				}
			}

			pos = str.IndexOf("//");
			if (pos >= 0)
			{
				str = str.Substring(0, pos);
			}

			return str;
		}

		public static string RemoveAllQuatations(string str, ref bool isInQuotation)
		{
			int pos = 0;
			// remove string quotations...
			while (pos < str.Length)
			{
				int pos_dquote1 = str.IndexOf("\"", pos);
				if (pos_dquote1 >= pos)
				{
					int pos_dquote2 = str.IndexOf("\"", pos_dquote1 + 1);
					if (pos_dquote2 > pos_dquote1)
					{
						str = str.Substring(0, pos_dquote1) + str.Substring(pos_dquote2 + 1);
					}
					else
					{
						str = str.Substring(pos_dquote1);
						pos = str.Length;
					}
				}
				else
				{
					pos = str.Length;
				}
			}

			pos = 0;
			while (pos < str.Length)
			{
				int pos_quote1 = isInQuotation ? 0 : str.IndexOf("'", pos);
				if (pos_quote1 >= pos)
				{
					int pos_quote2 = str.IndexOf("'", pos_quote1 + 1);
					if (pos_quote2 > pos_quote1)
					{
						str = str.Substring(0, pos_quote1) + str.Substring(pos_quote2 + 1);
						isInQuotation = false;
					}
					else
					{
						str = str.Substring(pos_quote1);
						pos = str.Length;
						isInQuotation = true;
					}
				}
				else
				{
					pos = str.Length;
					isInQuotation = false;
				}
			}

			return str;
		}
	}
}
