// Stand-in for the game's CDN content: builds, from the readable JSON files in data/, what the client
// downloads: each document as Base64 text of BSON, MySource_StaticFiles.zip with the documents that
// JsonParse reads from the zip, loose files for the language and stage documents, and game.txt, the
// Base64 BSON index {key: {id, hash, source}} with the SHA1 hashes StaticData.CheckHash computes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class StaticFiles
	{
		public const string ZipName = "MySource_StaticFiles.zip";

		/// <summary>The parsed documents by name ("setting", "goods", "A_0003" ...).</summary>
		public readonly Dictionary<string, JObject> Docs = new Dictionary<string, JObject>();
		/// <summary>Served files by name: the zip, the loose .txt files and game.txt.</summary>
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		public StaticFiles(string dataDir)
		{
			if (!Directory.Exists(dataDir))
				throw new DirectoryNotFoundException("static data folder not found: " + dataDir);
			var index = new JObject();
			var zipped = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

			foreach (string path in Directory.GetFiles(dataDir, "*.json"))
			{
				string name = Path.GetFileNameWithoutExtension(path);
				byte[] bson = Load(name, path);
				if (name.StartsWith("Language_"))
					Loose(index, name, bson);
				else
					zipped["MySource_" + name + ".txt"] = Encoding.ASCII.GetBytes(Convert.ToBase64String(bson));
			}
			string stages = Path.Combine(dataDir, "stage");
			if (Directory.Exists(stages))
				foreach (string path in Directory.GetFiles(stages, "*.json"))
				{
					string area = Path.GetFileNameWithoutExtension(path);
					Loose(index, area, Load(area, path));
				}

			byte[] zip = MakeZip(zipped);
			Files[ZipName] = zip;
			index["StaticFiles"] = Entry(ZipName, zip);
			Files["game.txt"] = Encoding.ASCII.GetBytes(Convert.ToBase64String(Bson.Encode(index)));
		}

		byte[] Load(string name, string path)
		{
			JObject doc = JObject.Parse(File.ReadAllText(path));
			Docs[name] = doc;
			return Bson.Encode(doc);
		}

		/// <summary>A file downloaded on its own, listed under its key (a stage file under its area name).</summary>
		void Loose(JObject index, string key, byte[] bson)
		{
			string id = "MySource_" + key + ".txt";
			Files[id] = Encoding.ASCII.GetBytes(Convert.ToBase64String(bson));
			index[key] = Entry(id, bson);
		}

		/// <summary>Non-zip files are hashed over the decoded BSON bytes, the zip over its raw bytes.</summary>
		static JObject Entry(string id, byte[] hashed)
		{
			return new JObject { ["id"] = id, ["hash"] = Sha1(hashed), ["source"] = "/" + id };
		}

		public static string Sha1(byte[] data)
		{
			using (var sha = SHA1.Create())
			{
				var sb = new StringBuilder();
				foreach (byte b in sha.ComputeHash(data))
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		static byte[] MakeZip(SortedDictionary<string, byte[]> entries)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipOutputStream(ms))
			{
				zip.IsStreamOwner = false;
				zip.UseZip64 = UseZip64.Off;
				foreach (var e in entries)
				{
					// A fixed time keeps the zip (and so its hash) the same from one start to the next.
					zip.PutNextEntry(new ZipEntry(e.Key) { DateTime = new DateTime(2020, 1, 1), Size = e.Value.Length });
					zip.Write(e.Value, 0, e.Value.Length);
					zip.CloseEntry();
				}
			}
			return ms.ToArray();
		}
	}

	/// <summary>
	/// Writes a JSON document as BSON: objects 0x03, arrays 0x04, strings 0x02, whole numbers int32 0x10
	/// (int64 0x12 when they don't fit), other numbers double 0x01, booleans 0x08, null 0x0A.
	/// </summary>
	public static class Bson
	{
		public static byte[] Encode(JContainer doc)
		{
			var ms = new MemoryStream();
			Document(new BinaryWriter(ms), doc);
			return ms.ToArray();
		}

		static void Document(BinaryWriter w, JContainer doc)
		{
			var body = new MemoryStream();
			var bw = new BinaryWriter(body);
			if (doc is JObject obj)
				foreach (var p in obj.Properties())
					Element(bw, p.Name, p.Value);
			else
			{
				int i = 0;
				foreach (JToken t in doc)
					Element(bw, (i++).ToString(), t);
			}
			w.Write((int)body.Length + 5);
			w.Write(body.ToArray());
			w.Write((byte)0);
		}

		static void Element(BinaryWriter w, string name, JToken v)
		{
			switch (v.Type)
			{
				case JTokenType.Object: Head(w, 0x03, name); Document(w, (JContainer)v); break;
				case JTokenType.Array: Head(w, 0x04, name); Document(w, (JContainer)v); break;
				case JTokenType.Integer:
					long n = (long)v;
					if (n >= int.MinValue && n <= int.MaxValue) { Head(w, 0x10, name); w.Write((int)n); }
					else { Head(w, 0x12, name); w.Write(n); }
					break;
				case JTokenType.Float: Head(w, 0x01, name); w.Write((double)v); break;
				case JTokenType.Boolean: Head(w, 0x08, name); w.Write((byte)((bool)v ? 1 : 0)); break;
				case JTokenType.Null: Head(w, 0x0A, name); break;
				default:
					byte[] s = Encoding.UTF8.GetBytes((string)v);
					Head(w, 0x02, name);
					w.Write(s.Length + 1);
					w.Write(s);
					w.Write((byte)0);
					break;
			}
		}

		static void Head(BinaryWriter w, byte type, string name)
		{
			w.Write(type);
			w.Write(Encoding.UTF8.GetBytes(name));
			w.Write((byte)0);
		}
	}
}
