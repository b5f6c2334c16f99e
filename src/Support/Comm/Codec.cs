/*
 * Static string helpers. URLEncode and URLDecode return null for null and otherwise apply
 * WebUtility HTML entity encoding and decoding. MD5 hashes the UTF-8 bytes of a string and returns
 * the digest as 32 uppercase hex characters.
 */
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Syteto.SqlScriptor.Support.Comm
{
	//
	// Summary description for Codec.
	//
	public class Codec
	{
		public static string URLEncode(string str)
		{
			if(str == null)
			{
				return null;
			}
			else
			{
				return WebUtility.HtmlEncode(str);
			}
		}

		public static string URLDecode(string str)
		{
			if(str == null)
			{
				return null;
			}
			else
			{
				return WebUtility.HtmlDecode(str);
			}
		}

		public static string MD5(string str)
		{
			MD5 md = System.Security.Cryptography.MD5.Create();
			byte[] hash = md.ComputeHash(Encoding.UTF8.GetBytes(str));
			StringBuilder sb = new StringBuilder();
			foreach (byte hashByte in hash)
			{
				// X2 writes each byte as two uppercase hex digits; for example, 10 becomes 0A.
				sb.Append(hashByte.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
