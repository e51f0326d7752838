// Stands in for the rest of Unity's UnityEngine that the scripts touch, headless: Application
// (an Android phone; settings GAME_SAVE_DIR, GAME_LANGUAGE), Debug (to Engine.Log), Camera (screen
// = world coordinates), Screen (1280x720), SystemInfo, renderers and materials that keep their
// state, Texture/Font assets, particle emitters and AudioSource as state only, the few GUI calls
// of a debug screen, PlayerPrefs (a file in the save folder), LayerMask names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public static class Application
	{
		static string s_DataPath;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				string s = AndroidJavaObject.Setting("GAME_LANGUAGE", "English");
				return Enum.TryParse(s, true, out l) ? l : SystemLanguage.Unknown;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					s_DataPath = Path.GetFullPath(AndroidJavaObject.Setting("GAME_SAVE_DIR", "save"));
					Directory.CreateDirectory(s_DataPath);
				}
				return s_DataPath;
			}
		}

		public static void OpenURL(string url) { Engine.Log?.Invoke("open url " + url); }

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.Log?.Invoke("application quit");
		}

		internal static void Reset() { s_DataPath = null; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log?.Invoke(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Engine.Log?.Invoke("Error: " + (message == null ? "Null" : message.ToString())); }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn Phone"; } }
	}

	// Screen coordinates are world coordinates.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (var go in Engine.objects)
				{
					if (go.destroyed || !go.activeInHierarchy || (go.tag != "MainCamera" && go.name != "Main Camera")) continue;
					var c = go.Find(typeof(Camera)) as Camera;
					if (c != null && c.m_Enabled) return c;
				}
				return null;
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public abstract class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material m_Material, m_Shared;

		public Material sharedMaterial
		{
			get { return m_Shared ?? (m_Shared = new Material()); }
			set { m_Shared = value; m_Material = null; }
		}
		// Unity gives the renderer its own copy of the shared material on first use.
		public Material material
		{
			get { return m_Material ?? (m_Material = m_Shared = new Material(sharedMaterial)); }
			set { m_Material = m_Shared = value; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		public Shader shader;

		internal Material() { }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
		}
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
	}

	public class Font : Object { }

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
	}

	public class EllipsoidParticleEmitter : ParticleEmitter { }

	// State only: no clip is ever loaded, so nothing is playing.
	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		internal bool paused;
		public bool isPlaying { get { return false; } }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
	}

	// The debug screen's immediate-mode calls: nothing is drawn, no button is ever pressed.
	public static class GUI
	{
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
	}

	// Unity's built-in layers; any other name gets the next free user layer (8 up) on first use.
	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly List<string> s_User = new List<string>();

		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(s_Builtin, layerName);
			if (i >= 0 && layerName.Length > 0) return i;
			i = s_User.IndexOf(layerName);
			if (i < 0) { s_User.Add(layerName); i = s_User.Count - 1; }
			return 8 + i;
		}

		internal static void Reset() { s_User.Clear(); }
	}

	// Kept in <save folder>/PlayerPrefs.txt, one `kind<TAB>key<TAB>value` line each (key and value
	// escaped), written on every change so that a second start sees them.
	public static class PlayerPrefs
	{
		static Dictionary<string, KeyValuePair<char, string>> s_Prefs;

		static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, KeyValuePair<char, string>> Prefs
		{
			get
			{
				if (s_Prefs != null) return s_Prefs;
				s_Prefs = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(File_))
					foreach (string line in File.ReadAllLines(File_))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3 && p[0].Length == 1)
							s_Prefs[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
					}
				return s_Prefs;
			}
		}

		static void Set(string key, char kind, string value) { Prefs[key] = new KeyValuePair<char, string>(kind, value); Save(); }

		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			KeyValuePair<char, string> v;
			return Prefs.TryGetValue(key, out v) && v.Key == 's' ? v.Value : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			KeyValuePair<char, string> v;
			int i;
			return Prefs.TryGetValue(key, out v) && v.Key == 'i' && int.TryParse(v.Value, out i) ? i : defaultValue;
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs)
				sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			File.WriteAllText(File_, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("%", "%25").Replace("\t", "%09").Replace("\n", "%0A").Replace("\r", "%0D"); }
		static string Unescape(string s) { return s.Replace("%0D", "\r").Replace("%0A", "\n").Replace("%09", "\t").Replace("%25", "%"); }

		internal static void Reset() { s_Prefs = null; }
	}
}

// Imported by scripts that use nothing from them. A namespace reaches another assembly only
// through a type in it, hence one internal marker each.
namespace UnityEngine.UI { static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { static class NamespaceMarker { } }
