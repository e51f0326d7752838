// Stands in for the SimpleJSON library (namespace SimpleJSON), the old flavour with JSONClass, plus Keys:
// a JSON tree (JSONClass objects, JSONArray arrays, JSONData scalars kept as text), its parser and its writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON value. A plain JSONNode is blank: no children, Value "", and writes and adds do nothing.
	/// Scalars are kept as their text, so AsInt, AsFloat, AsDouble and AsBool parse Value (0 or false
	/// when it is no number), whether the text came quoted or not.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<string> Keys { get { return new string[0]; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
		}

		public float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
		}

		public double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
		}

		/// <summary>"true"/"false" in any case; otherwise a number that is not 0; otherwise false.</summary>
		public bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b))
					return b;
				return AsDouble != 0.0;
			}
		}

		/// <summary>The JSON text. Scalars are written as quoted strings. A blank node writes "".</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb)
		{
			sb.Append("\"\"");
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		/// <summary>The node's Value; null for a missing key (a lazy node) or a null reference.</summary>
		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		/// <summary>A lazy node (a key that is not there) equals null; otherwise the same object only.</summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator)
				return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static JSONNode Parse(string aJSON)
		{
			return JSONParser.Parse(aJSON);
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s ?? "")
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
	}

	/// <summary>A JSON object. Keys keep the order they were first added in; setting a key again replaces its value.</summary>
	public class JSONClass : JSONNode
	{
		private readonly List<string> m_Keys = new List<string>();
		private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (aKey != null && m_Dict.TryGetValue(aKey, out n))
					return n;
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		/// <summary>The value at that position in key order; past the end, a lazy node.</summary>
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					return new JSONLazyCreator(this, null);
				return m_Dict[m_Keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Keys.Count)
					Add(value);
				else
					m_Dict[m_Keys[aIndex]] = value;
			}
		}

		public override int Count { get { return m_Keys.Count; } }
		public override IEnumerable<string> Keys { get { return m_Keys; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null)
				aKey = "";
			if (!m_Dict.ContainsKey(aKey))
				m_Keys.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				WriteString(sb, m_Keys[i]);
				sb.Append(':');
				WriteChild(sb, m_Dict[m_Keys[i]]);
			}
			sb.Append('}');
		}

		internal static void WriteChild(StringBuilder sb, JSONNode n)
		{
			if (ReferenceEquals(n, null))
				sb.Append("null");
			else
				n.Write(sb);
		}
	}

	/// <summary>A JSON array. Indexing past the end gives a lazy node; setting past the end appends.</summary>
	public class JSONArray : JSONNode, IEnumerable
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this, null);
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}

		public override int Count { get { return m_List.Count; } }

		/// <summary>Appends; the key is not kept.</summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public IEnumerator GetEnumerator()
		{
			foreach (JSONNode n in m_List)
				yield return n;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				JSONClass.WriteChild(sb, m_List[i]);
			}
			sb.Append(']');
		}
	}

	/// <summary>A scalar, kept as its text: a string, or the text of a number, true, false or null.</summary>
	internal class JSONData : JSONNode
	{
		private readonly string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value
		{
			get { return m_Data; }
		}

		internal override void Write(StringBuilder sb)
		{
			WriteString(sb, m_Data);
		}
	}

	/// <summary>
	/// What a missing key or index gives: it equals null, reads "" (AsInt 0), has no children, and writes
	/// nothing. Assigning into it, adding to it or asking it AsArray/AsObject creates the container at the
	/// missing place in its parent; later use of the same lazy node goes to what it made.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode m_Parent;
		private readonly string m_Key;
		private JSONNode m_Made;

		public JSONLazyCreator(JSONNode aParent, string aKey)
		{
			m_Parent = aParent;
			m_Key = aKey;
		}

		private T Make<T>() where T : JSONNode, new()
		{
			if (m_Made == null)
			{
				m_Made = new T();
				if (m_Key == null)
					m_Parent.Add(m_Made);
				else
					m_Parent.Add(m_Key, m_Made);
			}
			return m_Made as T;
		}

		public override JSONNode this[string aKey]
		{
			get { return m_Made != null ? m_Made[aKey] : new JSONLazyCreator(this, aKey); }
			set { (m_Made ?? Make<JSONClass>())[aKey] = value; }
		}

		public override JSONNode this[int aIndex]
		{
			get { return m_Made != null ? m_Made[aIndex] : new JSONLazyCreator(this, null); }
			set { (m_Made ?? Make<JSONArray>())[aIndex] = value; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			(m_Made ?? Make<JSONClass>()).Add(aKey, aItem);
		}

		public override void Add(JSONNode aItem)
		{
			(m_Made ?? Make<JSONArray>()).Add(aItem);
		}

		public override JSONArray AsArray { get { return m_Made != null ? m_Made as JSONArray : Make<JSONArray>(); } }
		public override JSONClass AsObject { get { return m_Made != null ? m_Made as JSONClass : Make<JSONClass>(); } }

		public override string ToString()
		{
			return "";
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	/// <summary>
	/// Reads JSON text. Numbers, true, false and null are kept as their text (JSONData). Empty text gives
	/// null; text that is not JSON throws a FormatException.
	/// </summary>
	internal static class JSONParser
	{
		public static JSONNode Parse(string s)
		{
			if (s == null)
				return null;
			int i = 0;
			SkipSpace(s, ref i);
			if (i >= s.Length)
				return null;
			JSONNode n = ReadValue(s, ref i);
			SkipSpace(s, ref i);
			if (i < s.Length)
				throw Fail(s, i);
			return n;
		}

		private static JSONNode ReadValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
				throw Fail(s, i);
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}')
				{
					i++;
					return obj;
				}
				while (true)
				{
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != '"')
						throw Fail(s, i);
					string key = ReadString(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':')
						throw Fail(s, i);
					i++;
					obj.Add(key, ReadValue(s, ref i));
					if (EndOfList(s, ref i, '}'))
						return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']')
				{
					i++;
					return arr;
				}
				while (true)
				{
					arr.Add(ReadValue(s, ref i));
					if (EndOfList(s, ref i, ']'))
						return arr;
				}
			}
			if (c == '"')
				return new JSONData(ReadString(s, ref i));

			int start = i;
			while (i < s.Length && !char.IsWhiteSpace(s[i]) && ",:[]{}\"".IndexOf(s[i]) < 0)
				i++;
			if (i == start)
				throw Fail(s, i);
			return new JSONData(s.Substring(start, i - start));
		}

		/// <summary>After a member: true at the closing bracket, false at a comma; anything else is an error.</summary>
		private static bool EndOfList(string s, ref int i, char close)
		{
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == ',')
			{
				i++;
				return false;
			}
			if (i < s.Length && s[i] == close)
			{
				i++;
				return true;
			}
			throw Fail(s, i);
		}

		private static string ReadString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (i >= s.Length)
					break;
				char e = s[i++];
				switch (e)
				{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (i + 4 > s.Length)
						throw Fail(s, i);
					sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					i += 4;
					break;
				default: sb.Append(e); break;
				}
			}
			throw Fail(s, i);
		}

		private static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		private static Exception Fail(string s, int i)
		{
			return new FormatException("JSON Parse: unexpected " + (i < s.Length ? "'" + s[i] + "'" : "end") + " at " + i);
		}
	}
}
