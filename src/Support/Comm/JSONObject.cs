/*
 * Parses JSON text by recursive descent into a tree of JSONObject values, each holding its kind,
 * its source text and, by kind, its decoded string, its named members or its element list. The
 * public constructor parses one value from position 0 and then demands that only whitespace
 * remain. The private constructor continues from a shared position, which lets Parse build nested
 * members and elements in place. Every failure surfaces as a FormatException naming the offending
 * character and its index, or the end of the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Syteto.SqlScriptor.Support.Comm
{
	//
	// JSONObject: one parsed JSON value, with its members or elements
	//
	public class JSONObject
	{
		public enum JSONValueType
		{
			OBJECT,
			ARRAY,
			STRING,
			NUMBER,
			BOOLEAN,
			NULL
		}

		private string text;
		/// <summary>
		/// Set only for objects; a repeated member name keeps the last value, because members[name]
		/// overwrites.
		/// </summary>
		private Dictionary<string, JSONObject> members;
		/// <summary>
		/// Set only for arrays; every element is a JSONObject, stored as Object.
		/// </summary>
		private List<Object> elements;

		/// <summary>
		/// Parses the whole text as one JSON value; malformed text throws a FormatException.
		/// </summary>
		public JSONObject(string json)
		{
			int pos = 0;
			Parse(json, ref pos);
			SkipWhiteSpace(json, ref pos);
			// Rejects trailing text: for "1 x" the value ends at 1, whitespace is skipped to 2,
			// and the 'x' there throws.
			if (pos < json.Length)
				throw Unexpected(json, pos);
		}

		private JSONObject(string json, ref int pos)
		{
			Parse(json, ref pos);
		}

		public JSONValueType ValueType { get; private set; }

		/// <summary>
		/// The value of a JSON string, escapes decoded; null for any other value.
		/// </summary>
		public string Str { get; private set; }

		/// <summary>
		/// The named member of a JSON object, or null.
		/// </summary>
		public JSONObject this[string name]
		{
			get
			{
				JSONObject member = null;
				if (members != null)
					members.TryGetValue(name, out member);
				return member;
			}
		}

		/// <summary>
		/// The elements of a JSON array, each a JSONObject; null for any other value.
		/// </summary>
		public IList<Object> GetList()
		{
			return elements;
		}

		/// <summary>
		/// The value's JSON text as it stands in the source, so a string keeps its quotes.
		/// </summary>
		public override string ToString()
		{
			return text;
		}

		private void Parse(string json, ref int pos)
		{
			SkipWhiteSpace(json, ref pos);
			// start is taken after leading whitespace, so text excludes it but keeps any
			// whitespace inside an object or array.
			int start = pos;
			char c = (pos < json.Length) ? json[pos] : '\0';
			if (c == '{')
			{
				ValueType = JSONValueType.OBJECT;
				members = new Dictionary<string, JSONObject>();
				pos++;
				if (!TryTake(json, ref pos, '}'))
				{
					do
					{
						string name = ParseString(json, ref pos);
						if (!TryTake(json, ref pos, ':'))
							throw Unexpected(json, pos);
						members[name] = new JSONObject(json, ref pos);
					} while (TryTake(json, ref pos, ','));
					if (!TryTake(json, ref pos, '}'))
						throw Unexpected(json, pos);
				}
			}
			else if (c == '[')
			{
				ValueType = JSONValueType.ARRAY;
				elements = new List<Object>();
				pos++;
				if (!TryTake(json, ref pos, ']'))
				{
					do
					{
						elements.Add(new JSONObject(json, ref pos));
					} while (TryTake(json, ref pos, ','));
					if (!TryTake(json, ref pos, ']'))
						throw Unexpected(json, pos);
				}
			}
			else if (c == '"')
			{
				ValueType = JSONValueType.STRING;
				Str = ParseString(json, ref pos);
			}
			else if (TryWord(json, ref pos, "true") || TryWord(json, ref pos, "false"))
			{
				// Only the text records which of the two words it was.
				ValueType = JSONValueType.BOOLEAN;
			}
			else if (TryWord(json, ref pos, "null"))
			{
				ValueType = JSONValueType.NULL;
			}
			else
			{
				// Anything else is read as a number: the run of number characters must parse as a
				// double. For {"a": } the run is empty, so parsing fails and the '}' at start is
				// reported.
				ValueType = JSONValueType.NUMBER;
				while ((pos < json.Length) && ("+-.0123456789eE".IndexOf(json[pos]) >= 0))
					pos++;
				double number;
				if (!double.TryParse(json.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					throw Unexpected(json, start);
			}
			text = json.Substring(start, pos - start);
		}

		private static string ParseString(string json, ref int pos)
		{
			if (!TryTake(json, ref pos, '"'))
				throw Unexpected(json, pos);
			StringBuilder sb = new StringBuilder();
			while (pos < json.Length && json[pos] != '"')
			{
				char c = json[pos++];
				// An escape not listed below, such as \" or \\, keeps the character after the
				// backslash, so \" decodes to a quote.
				if (c == '\\' && pos < json.Length)
				{
					c = json[pos++];
					switch (c)
					{
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case 'n': c = '\n'; break;
						case 'r': c = '\r'; break;
						case 't': c = '\t'; break;
						case 'u':
							if (pos + 4 > json.Length)
								throw Unexpected(json, pos);
							c = (char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
							pos += 4;
							break;
					}
				}
				sb.Append(c);
			}
			// Reached on an unterminated string, including one that ends in a lone backslash.
			if (pos >= json.Length)
				throw Unexpected(json, pos);
			pos++;
			return sb.ToString();
		}

		private static bool TryTake(string json, ref int pos, char c)
		{
			SkipWhiteSpace(json, ref pos);
			if (pos < json.Length && json[pos] == c)
			{
				pos++;
				return true;
			}
			return false;
		}

		private static bool TryWord(string json, ref int pos, string word)
		{
			// Compares the word's letters only, with no check of what follows them.
			if (string.CompareOrdinal(json, pos, word, 0, word.Length) != 0)
				return false;
			pos += word.Length;
			return true;
		}

		private static void SkipWhiteSpace(string json, ref int pos)
		{
			while (pos < json.Length && char.IsWhiteSpace(json[pos]))
				pos++;
		}

		private static FormatException Unexpected(string json, int pos)
		{
			return new FormatException(pos < json.Length
				? string.Format("Unexpected '{0}' at {1} in JSON text", json[pos], pos)
				: "Unexpected end of JSON text");
		}
	}
}
