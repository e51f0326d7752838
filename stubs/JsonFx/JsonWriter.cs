// Stands in for the JsonFx library: JsonWriter.Serialize writes an object (a dictionary of event fields) as JSON.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		/// <summary>
		/// Dictionaries become objects, numbers and bools their invariant text,
		/// DateTime an ISO 8601 string, null null, and anything else its ToString() as a string.
		/// </summary>
		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object v)
		{
			if (v == null)
				sb.Append("null");
			else if (v is bool)
				sb.Append((bool)v ? "true" : "false");
			else if (v is DateTime)
				WriteString(sb, ((DateTime)v).ToString("o", CultureInfo.InvariantCulture));
			else if (v is string || v is Enum)
				WriteString(sb, v.ToString());
			else if (v is IConvertible)
				sb.Append(((IConvertible)v).ToString(CultureInfo.InvariantCulture));
			else if (v is IDictionary)
			{
				sb.Append('{');
				string sep = "";
				foreach (DictionaryEntry e in (IDictionary)v)
				{
					sb.Append(sep);
					WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					Write(sb, e.Value);
					sep = ",";
				}
				sb.Append('}');
			}
			else
				WriteString(sb, v.ToString());
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			sb.Append('"');
		}
	}
}
