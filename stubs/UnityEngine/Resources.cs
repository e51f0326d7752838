// Stands in for Unity's UnityEngine.Resources and TextAsset. The game's art is not here, so
// Resources.Load(path) answers, from the Resources folder beside the program:
//   Resources/<path>.txt|.json|.bytes  -> a TextAsset of the file;
//   Resources/<path>.view              -> a prefab built from the view (below);
//   a path under Data/ with no file    -> null (a missing text file);
//   a path under Fonts/                -> a blank Font; a path with a Texture(s) folder -> a blank Texture2D;
//   anything else                      -> a blank placeholder prefab named after the last path part.
// Prefabs are templates outside the scene; Instantiate copies them. Objects made from a placeholder
// or a view are "placeholders": Transform.Find creates a missing child blank, GetComponent and
// GetComponentInChildren add a blank component when there is none.
// View format: one object per line, `<path>: <Component> <Component> ...`, the path relative to
// the prefab root ('/'-separated, `.` for the root), components by class name (any loaded
// assembly), a last word `inactive` makes the object inactive, a word `only` says the object has just the
// components listed (asked for one it lacks, it gives none, as in Unity), a word `at=x,y[,z]` sets the object's local
// position (where the prefab places it), a word `Component.field=value` sets a value the prefab sets in the
// inspector (an enum member by name; for a field that holds an object, the path of an object listed above
// in the view, relative to the root), `#` starts a comment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static string Folder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			Object o;
			if (s_Cache.TryGetValue(path, out o) && !Object.IsNull(o)) return o;
			o = Make(path);
			s_Cache[path] = o;
			return o;
		}

		static Object Make(string path)
		{
			string file = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			string name = path.Substring(path.LastIndexOf('/') + 1);
			foreach (string ext in new[] { ".txt", ".json", ".bytes" })
				if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
			if (File.Exists(file + ".view")) return BuildView(name, file + ".view");
			string[] parts = path.Split('/');
			if (parts[0] == "Data") return null;
			if (parts[0] == "Fonts") return new Font { name = name };
			for (int i = 0; i < parts.Length - 1; i++)
				if (parts[i] == "Texture" || parts[i] == "Textures") return new Texture2D(2, 2) { name = name };
			return Template(name);
		}

		static GameObject Template(string name)
		{
			Engine.assetMode++;
			try { return new GameObject(name) { placeholder = true }; }
			finally { Engine.assetMode--; }
		}

		static GameObject BuildView(string name, string file)
		{
			GameObject root = Template(name);
			Engine.assetMode++;
			try
			{
				int n = 0;
				foreach (string raw in File.ReadAllLines(file))
				{
					n++;
					string line = raw;
					int hash = line.IndexOf('#');
					if (hash >= 0) line = line.Substring(0, hash);
					line = line.Trim();
					if (line.Length == 0) continue;
					int colon = line.IndexOf(':');
					string p = (colon < 0 ? line : line.Substring(0, colon)).Trim();
					string[] words = colon < 0 ? new string[0] : line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					Transform t = root.tr;
					if (p != ".")
						foreach (string seg in p.Split('/'))
						{
							if (seg.Length == 0 || seg == ".") continue;
							Transform next = null;
							foreach (var ch in t.children) if (ch.go.name == seg) { next = ch; break; }
							t = next ?? t.AddBlankChild(seg);
						}
					foreach (string w in words)
					{
						if (w == "inactive") { t.go.m_ActiveSelf = false; continue; }
						if (w == "only") { t.go.placeholder = false; continue; }
						if (w.StartsWith("at=")) { t.localPosition = ParsePosition(w.Substring(3)); continue; }
						int eq = w.IndexOf('=');
						if (eq > 0 && w.IndexOf('.') > 0 && w.IndexOf('.') < eq) { SetField(root, t.go, w.Substring(0, eq), w.Substring(eq + 1)); continue; }
						Type type = FindType(w);
						if (type == null || !typeof(Component).IsAssignableFrom(type))
							Engine.Log?.Invoke(file + ":" + n + ": unknown component " + w);
						else if (t.go.Find(type) == null || type == typeof(Transform))
							t.go.AddComponent(type);
					}
				}
			}
			finally { Engine.assetMode--; }
			return root;
		}

		// "Component.field=value": a value the prefab sets in the inspector (an enum by name, a number/text, or
		// the path of an object of the view for a field that holds that object or one of its components).
		static void SetField(GameObject root, GameObject go, string target, string value)
		{
			int dot = target.LastIndexOf('.');
			Component c = go.Find(FindType(target.Substring(0, dot)));
			var f = c.GetType().GetField(target.Substring(dot + 1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (typeof(Object).IsAssignableFrom(f.FieldType))
			{
				GameObject o = root.tr.Find(value).go;
				f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)o : o.Find(f.FieldType));
				return;
			}
			f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}

		// "x,y" or "x,y,z": where the prefab places the object (its local position).
		static Vector3 ParsePosition(string text)
		{
			string[] v = text.Split(',');
			Func<int, float> at = i => i < v.Length ? float.Parse(v[i], System.Globalization.CultureInfo.InvariantCulture) : 0f;
			return new Vector3(at(0), at(1), at(2));
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_Types.TryGetValue(name, out t)) return t;
			t = Search(name);
			if (t == null)
			{
				// Assemblies load on first use: load everything the loaded ones reference, then look again.
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
					foreach (var r in asm.GetReferencedAssemblies())
						try { System.Reflection.Assembly.Load(r); } catch { }
				t = Search(name);
			}
			if (t != null) s_Types[name] = t;
			return t;
		}

		static Type Search(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var c in types)
					if (c != null && (c.Name == name || c.FullName == name) && !c.IsGenericTypeDefinition && typeof(Component).IsAssignableFrom(c)) return c;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void Reset() { s_Cache.Clear(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}
}
