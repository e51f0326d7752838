// The player: does the Unity player's part for the game's scripts and no more. It builds each scene the
// game loads from the table below (the scenes themselves are not written: the table names each scene's
// root script and the objects scenes are searched for), runs frames on the engine stand-in, and takes typed
// commands on stdin (a file can be piped in) so a run repeats:
//   press <object>            click the NGUI button on that object (runs its onClick when it is enabled)
//   call <Component>.<Method> [args]  call a handler the missing prefab would have wired
//   type <object> <text>      set the text of the UIInput on that object
//   touch <object>            pointer down and up at a world object's position
//   drag <object> <target>    pointer down at the object, move until what it holds is on the target, up
//   wait <seconds>            run that many seconds of frames
//   look                      print the live UI: popups, label texts, buttons, sprites
//   quit
// Objects are named by name or by the end of their path ("PanelLogin/btn_login"); of live objects with one
// name the newest is taken, or the n-th made with "#n" after the name ("PanCakeMixer#1" the oldest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		// Scene → root scripts; entries with ':' are objects the scene holds (path:Component,Component).
		public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
		{
			{ "LOGO", new[] { "LogoManager" } },
			{ "TITLE", new[] { "CMPGDPRUtils:GDPRDialogReceiver", "GlobalTitleManager" } },
			{ "FIRST_INTRO", new[] { "UI Root/IntroText:UILabel", "UI Root/SkipText:UILabel", "UI Root/BtnSkip:UIButton,BoxCollider", "FirstIntro" } },
			{ "SECOND_INTRO", new[] { "UI Root/IntroText:UILabel", "UI Root/SkipText:UILabel", "UI Root/BtnSkip:UIButton,BoxCollider", "SecondIntro" } },
			{ "FIRST_WORLD", new[] { "WorldManager" } },
			{ "SECOND_WORLD", new[] { "WorldManager" } },
			{ "CIRCLE_STAGE", new[] { "CircleManager" } },
			{ "GAME", new[] { "ThemeManager" } },
			{ "RESUME", new[] { "ResumeManager" } },
			{ "RANKING_LOBBY", new[] { "RankingLobbyManager" } },
		};

		public static TextWriter Out = Console.Out;
		static readonly List<string> logs = new List<string>();

		public static int Main(string[] args)
		{
			GameServer.Server server = null;
			if (args.Contains("--server"))
				server = GameServer.Program.StartFromSettings();
			Start();
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (!Command(line))
					break;
			}
			if (server != null)
				server.Stop();
			return 0;
		}

		// Hooks the player to the engine and loads the first scene.
		public static void Start(string scene = "LOGO")
		{
			Engine.SceneBuilder = Build;
			Engine.Log = text => { lock (logs) logs.Add(text); Out.WriteLine("log: " + text); };
			SceneManager.LoadScene(scene);
			Engine.Step();
		}

		public static void Build(string scene)
		{
			Out.WriteLine("scene: " + scene);
			new GameObject("UI Root").layer = LayerMask.NameToLayer("NGUI");
			new GameObject("Main Camera").AddComponent<Camera>();
			string[] roots;
			if (!Scenes.TryGetValue(scene, out roots))
			{
				Out.WriteLine("player: no scene named " + scene);
				return;
			}
			foreach (string root in roots)
			{
				int colon = root.IndexOf(':');
				if (colon >= 0)
				{
					GameObject obj = MakePath(root.Substring(0, colon));
					foreach (string comp in root.Substring(colon + 1).Split(','))
						obj.AddComponent(FindType(comp));
					continue;
				}
				Type type = FindType(root);
				if (type == null)
					Out.WriteLine("player: scene " + scene + " has no " + root + " in this build");
				else
					new GameObject(root).AddComponent(type);
			}
		}

		static GameObject MakePath(string path)
		{
			string[] parts = path.Split('/');
			GameObject obj = GameObject.Find(parts[0]) ?? new GameObject(parts[0]);
			for (int i = 1; i < parts.Length; i++)
			{
				Transform child = obj.transform.Find(parts[i]);
				if (child == null)
				{
					GameObject made = new GameObject(parts[i]);
					made.transform.parent = obj.transform;
					made.layer = obj.layer;
					child = made.transform;
				}
				obj = child.gameObject;
			}
			return obj;
		}

		public static Type FindType(string name)
		{
			// The game and the stand-ins it references, loaded before their types are looked up by name.
			Assembly game = Assembly.Load("Game");
			foreach (AssemblyName used in game.GetReferencedAssemblies())
				Assembly.Load(used);
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name, false) ?? asm.GetType("UnityEngine." + name, false);
				if (t != null)
					return t;
			}
			return null;
		}

		// Runs one command; false to stop.
		public static bool Command(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			Out.WriteLine("> " + line);
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "press": Press(rest); break;
					case "call": Call(rest); break;
					case "type": TypeText(rest); break;
					case "touch": Touch(rest); break;
					case "drag": Drag(rest); break;
					case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
					case "look": Out.Write(Look()); break;
					case "quit": return false;
					default: Out.WriteLine("player: unknown command " + words[0]); break;
				}
			}
			catch (Exception e)
			{
				Out.WriteLine("player: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
			}
			return !Engine.QuitRequested;
		}

		public static void Wait(float seconds)
		{
			Engine.Run(seconds);
		}

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		// The live object with that name or path ending; the most recently made one wins, or with "#n" after
		// the name the n-th made of them (the engine keeps live objects in the order they were made).
		public static GameObject Find(string name, Func<GameObject, bool> fits = null)
		{
			int nth;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth) && nth > 0)
				name = name.Substring(0, hash);
			else
				nth = 0;
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject obj in Engine.Objects)
			{
				if (obj == null || !obj.activeInHierarchy)
					continue;
				string path = PathOf(obj.transform).Replace("(Clone)", "");
				if (path != name && !path.EndsWith("/" + name))
					continue;
				if (fits == null || fits(obj))
					found.Add(obj);
			}
			if (found.Count < Math.Max(nth, 1))
				throw new ArgumentException("no active object " + name + (nth > 0 ? " #" + nth : ""));
			return found[nth > 0 ? nth - 1 : found.Count - 1];
		}

		static void Press(string name)
		{
			GameObject obj = Find(name, o => Has<UIButton>(o.transform) != null);
			obj.SendMessage("OnClick");
			Engine.Step();
		}

		static void Call(string rest)
		{
			string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int dot = words[0].LastIndexOf('.');
			Type type = FindType(words[0].Substring(0, dot));
			string method = words[0].Substring(dot + 1);
			UnityEngine.Object target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
			if (target == null)
				throw new ArgumentException("no live " + words[0].Substring(0, dot));
			MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(x => x.Name == method && x.GetParameters().Length == words.Length - 1);
			object[] values = m.GetParameters().Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
			m.Invoke(target, values);
			Engine.Step();
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (type == typeof(GameObject))
				return Find(text);
			return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void TypeText(string rest)
		{
			string[] words = rest.Split(new[] { ' ' }, 2);
			UIInput input = Has<UIInput>(Find(words[0], o => Has<UIInput>(o.transform) != null).transform);
			input.value = words.Length > 1 ? words[1] : "";
			Engine.Step();
		}

		static void Touch(string name)
		{
			Vector3 pos = Find(name).transform.position;
			Engine.PointerDown(pos);
			Engine.Step();
			Engine.PointerUp(pos);
			Engine.Step();
		}

		// A finger aims what it holds at the target: the game may hold the dragged object off the finger
		// (the shops hold it 50 units above), so the pointer ends where the held object lands on the target.
		static void Drag(string rest)
		{
			string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Vector3 from = Find(words[0]).transform.position;
			Vector3 to = Find(words[1]).transform.position;
			Engine.PointerDown(from);
			Engine.Step();
			// Some machines hand what they hold to the finger a frame after the press.
			Engine.PointerMove(from);
			Engine.Step();
			GameObject held = Held();
			Vector3 offset = held == null ? Vector3.zero : held.transform.position - from;
			Vector3 end = new Vector3(to.x - offset.x, to.y - offset.y, to.z);
			for (int i = 1; i <= 5; i++)
			{
				Engine.PointerMove(Vector3.Lerp(from, end, i / 5f));
				Engine.Step();
			}
			Engine.PointerUp(end);
			Engine.Step();
		}

		// What the game's pointer holds in a restaurant (GameManager.m_SelectObj), if anything.
		static GameObject Held()
		{
			Type manager = FindType("GameManager");
			object game = manager == null ? null : manager.GetField("Instance").GetValue(null);
			return game == null ? null : manager.GetField("m_SelectObj").GetValue(game) as GameObject;
		}

		// The live UI: each active object under "UI Root" with a label text, a sprite or a button.
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Engine.CurrentScene);
			GameObject root = GameObject.Find("UI Root");
			if (root != null)
				LookAt(root.transform, "", sb);
			return sb.ToString();
		}

		static void LookAt(Transform t, string indent, StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			List<string> parts = new List<string>();
			UILabel label = Has<UILabel>(t);
			if (label != null && !string.IsNullOrEmpty(label.text))
				parts.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
			UISprite sprite = Has<UISprite>(t);
			if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
				parts.Add("sprite " + sprite.spriteName);
			UIButton button = Has<UIButton>(t);
			if (button != null)
				parts.Add(button.enabled ? "[button]" : "[button off]");
			UIInput input = Has<UIInput>(t);
			if (input != null)
				parts.Add("[input \"" + input.value + "\"]");
			sb.AppendLine(indent + t.name + (parts.Count > 0 ? "  " + string.Join(" ", parts) : ""));
			foreach (Transform child in Children(t))
				LookAt(child, indent + "  ", sb);
		}

		// The component the object has; GetComponent would give a blank one to a placeholder.
		static T Has<T>(Component c) where T : Component
		{
			T[] all = c.GetComponents<T>();
			return all.Length > 0 ? all[0] : null;
		}

		static IEnumerable<Transform> Children(Transform t)
		{
			return Engine.Objects.Where(o => o != null && o.transform.parent == t).Select(o => o.transform).ToList();
		}
	}
}
