// Stands in for the Kernys.Bson library (SimpleBSON): reads a BSON document into BSONObject, BSONArray
// and BSONValue (double, string, document, array, bool, null, int32, int64).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Kernys.Bson
{
	/// <summary>
	/// One BSON value. stringValue reads a string or the text of a number; int32Value reads an int32, an
	/// int64 or a double (cut toward zero); doubleValue reads any number. Any other type throws, as does
	/// a key that a document does not have.
	/// </summary>
	public class BSONValue
	{
		public enum ValueType
		{
			Double,
			String,
			Array,
			Object,
			Boolean,
			None,
			Int32,
			Int64
		}

		private readonly ValueType m_Type;
		private readonly object m_Value;

		internal BSONValue(ValueType type, object value)
		{
			m_Type = type;
			m_Value = value;
		}

		public ValueType valueType { get { return m_Type; } }

		public string stringValue
		{
			get
			{
				switch (m_Type)
				{
				case ValueType.String: return (string)m_Value;
				case ValueType.Int32:
				case ValueType.Int64:
				case ValueType.Double: return Convert.ToString(m_Value);
				}
				throw WrongType("string");
			}
		}

		public int int32Value
		{
			get
			{
				switch (m_Type)
				{
				case ValueType.Int32: return (int)m_Value;
				case ValueType.Int64: return (int)(long)m_Value;
				case ValueType.Double: return (int)(double)m_Value;
				}
				throw WrongType("int32");
			}
		}

		public double doubleValue
		{
			get
			{
				switch (m_Type)
				{
				case ValueType.Double: return (double)m_Value;
				case ValueType.Int32: return (int)m_Value;
				case ValueType.Int64: return (long)m_Value;
				}
				throw WrongType("double");
			}
		}

		public virtual BSONValue this[string key]
		{
			get { throw WrongType("document"); }
		}

		public virtual BSONValue this[int index]
		{
			get { throw WrongType("array"); }
		}

		/// <summary>False for anything but a document.</summary>
		public virtual bool ContainsKey(string key)
		{
			return false;
		}

		public static implicit operator string(BSONValue v)
		{
			return v.stringValue;
		}

		public static implicit operator int(BSONValue v)
		{
			return v.int32Value;
		}

		private Exception WrongType(string wanted)
		{
			return new InvalidCastException("BSON value of type " + m_Type + " read as " + wanted);
		}
	}

	/// <summary>A BSON document. Keys keep the document's order; a repeated key throws.</summary>
	public class BSONObject : BSONValue
	{
		private readonly Dictionary<string, BSONValue> m_Map = new Dictionary<string, BSONValue>();

		public BSONObject() : base(ValueType.Object, null)
		{
		}

		/// <summary>A missing key throws KeyNotFoundException.</summary>
		public override BSONValue this[string key]
		{
			get { return m_Map[key]; }
		}

		public int Count { get { return m_Map.Count; } }
		public ICollection<string> Keys { get { return m_Map.Keys; } }

		public override bool ContainsKey(string key)
		{
			return m_Map.ContainsKey(key);
		}

		internal void Add(string key, BSONValue value)
		{
			m_Map.Add(key, value);
		}
	}

	/// <summary>A BSON array.</summary>
	public class BSONArray : BSONValue
	{
		private readonly List<BSONValue> m_List = new List<BSONValue>();

		internal BSONArray() : base(ValueType.Array, null)
		{
		}

		public override BSONValue this[int index]
		{
			get { return m_List[index]; }
		}

		public int Count { get { return m_List.Count; } }

		internal void Add(BSONValue value)
		{
			m_List.Add(value);
		}
	}

	public static class SimpleBSON
	{
		/// <summary>Reads one BSON document. An element type other than those of BSONValue.ValueType throws.</summary>
		public static BSONObject Load(byte[] buf)
		{
			using (BinaryReader r = new BinaryReader(new MemoryStream(buf)))
			{
				return ReadDocument(r, new BSONObject());
			}
		}

		private static T ReadDocument<T>(BinaryReader r, T into) where T : BSONValue
		{
			r.ReadInt32(); // length: the terminating 0 ends the read
			BSONObject obj = into as BSONObject;
			BSONArray arr = into as BSONArray;
			while (true)
			{
				byte type = r.ReadByte();
				if (type == 0)
					return into;
				string name = ReadCString(r);
				BSONValue v = ReadElement(r, type);
				if (obj != null)
					obj.Add(name, v);
				else
					arr.Add(v); // array keys are "0", "1", ... in order
			}
		}

		private static BSONValue ReadElement(BinaryReader r, byte type)
		{
			switch (type)
			{
			case 0x01: return new BSONValue(BSONValue.ValueType.Double, r.ReadDouble());
			case 0x02:
				int n = r.ReadInt32();
				byte[] b = r.ReadBytes(n);
				return new BSONValue(BSONValue.ValueType.String, Encoding.UTF8.GetString(b, 0, n - 1));
			case 0x03: return ReadDocument(r, new BSONObject());
			case 0x04: return ReadDocument(r, new BSONArray());
			case 0x08: return new BSONValue(BSONValue.ValueType.Boolean, r.ReadByte() != 0);
			case 0x0A: return new BSONValue(BSONValue.ValueType.None, null);
			case 0x10: return new BSONValue(BSONValue.ValueType.Int32, r.ReadInt32());
			case 0x12: return new BSONValue(BSONValue.ValueType.Int64, r.ReadInt64());
			}
			throw new Exception("Don't know elementType=" + type);
		}

		private static string ReadCString(BinaryReader r)
		{
			MemoryStream ms = new MemoryStream();
			byte c;
			while ((c = r.ReadByte()) != 0)
				ms.WriteByte(c);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}
}
