// Stands in for the Unity player loop. UnityEngine.Engine is not a Unity type: the player (host/)
// and the tests drive the scripts with it. One Step() is one frame: pending scene load, wait for
// the web requests of earlier frames, Start, FixedUpdate, Update, Invoke and coroutines,
// LateUpdate, 2D triggers, end-of-frame Destroy, then Time advances by FrameTime.
// Also here: Time, Input (from the player's pointer) and SceneManager.LoadScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		public static Action<string> SceneBuilder;
		public static Action<string> Log = s => Console.Error.WriteLine(s);
		public static bool QuitRequested { get; internal set; }
		public static string CurrentScene { get; private set; }
		public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		internal static string pendingScene;
		internal static int assetMode, frame, invokeSeq;
		internal static double time, unscaledTime;
		internal static float timeScale = 1f;
		const double Eps = 1e-6;

		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public int seq;
			public bool cancelled;
		}

		// ---- the frame ----
		public static void Step()
		{
			if (pendingScene != null) LoadSceneNow();
			WWW.WaitForEarlierRequests(frame);
			Input.NextFrame();

			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (var mb in Behaviours())
				{
					if (mb.started || !mb.awoken || !mb.m_Enabled || mb.destroyed || !mb.go.activeInHierarchy) continue;
					mb.started = true;
					any = true;
					var r = CallMessage(mb, "Start") as IEnumerator;
					if (r != null) mb.StartCoroutine(r);
				}
				if (!any) break;
			}
			// FixedUpdate runs exactly once per Step here. In Unity it runs on its own fixed
			// timestep, which can be zero or several times in one frame.
			RunPass(0);
			RunPass(1);
			RunInvokes();
			RunCoroutines();
			RunPass(2);
			// 2D trigger messages come after LateUpdate here. In Unity they follow the physics
			// step, which runs right after FixedUpdate and before Update.
			Physics2D.UpdateTriggers();
			RunDestroys();

			frame++;
			time += FrameTime * timeScale;
			unscaledTime += FrameTime;
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - Eps);
			for (int i = 0; i < n; i++) Step();
		}

		public static void Reset()
		{
			// OnDestroy may make new objects (a singleton getter): destroy until none is left.
			for (int round = 0; round < 5; round++)
			{
				var roots = objects.Where(go => !go.destroyed && (object)go.tr.m_Parent == null).ToList();
				if (roots.Count == 0) break;
				foreach (var go in roots) if (!go.destroyed) DestroyNow(go);
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingScene = null;
			CurrentScene = null;
			QuitRequested = false;
			frame = 0;
			time = unscaledTime = 0;
			timeScale = 1f;
			Input.Reset();
			Random.Reseed();
			Physics2D.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			LayerMask.Reset();
			WWW.Reset();
		}

		public static void PointerDown(Vector3 screenPos) { Input.Queue(1, screenPos); }
		public static void PointerMove(Vector3 screenPos) { Input.Queue(0, screenPos); }
		public static void PointerUp(Vector3 screenPos) { Input.Queue(2, screenPos); }

		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
		public static void ApplicationFocus(bool focused) { Broadcast("OnApplicationFocus", focused); }
		public static void ApplicationQuit() { Broadcast("OnApplicationQuit"); }

		static void Broadcast(string message, params object[] args)
		{
			foreach (var mb in Behaviours())
				if (!mb.destroyed && mb.go.activeInHierarchy) CallMessage(mb, message, args);
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components) { var mb = c as MonoBehaviour; if (mb != null && !mb.destroyed) list.Add(mb); }
			}
			return list;
		}

		static readonly string[] s_FrameMessages = { "FixedUpdate", "Update", "LateUpdate" };

		// The per-frame messages go through delegates made once per behaviour (reflection is slow).
		static void RunPass(int which)
		{
			foreach (var mb in Behaviours())
			{
				if (!mb.started || !mb.m_Enabled || mb.destroyed || !mb.go.activeInHierarchy) continue;
				if (mb.frameCalls == null)
				{
					mb.frameCalls = new Action[3];
					for (int i = 0; i < 3; i++)
					{
						MethodInfo m = FindMethod(mb.GetType(), s_FrameMessages[i], 0);
						if (m != null && m.ReturnType == typeof(void)) mb.frameCalls[i] = (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
						else if (m != null) { MethodInfo mm = m; MonoBehaviour target = mb; mb.frameCalls[i] = () => mm.Invoke(target, null); }
					}
				}
				Action a = mb.frameCalls[which];
				if (a == null) continue;
				try { a(); }
				catch (TargetInvocationException ex) { LogException(ex.InnerException, mb.GetType().Name + "." + s_FrameMessages[which]); }
				catch (Exception ex) { LogException(ex, mb.GetType().Name + "." + s_FrameMessages[which]); }
			}
		}

		static void RunInvokes()
		{
			var due = invokes.Where(e => !e.cancelled && e.due <= time + Eps).OrderBy(e => e.due).ThenBy(e => e.seq).ToList();
			foreach (var e in due)
			{
				if (e.cancelled) continue;
				e.cancelled = true;
				if (e.owner.destroyed) continue;
				MethodInfo m = FindMethod(e.owner.GetType(), e.name, 0);
				if (m == null) { Log?.Invoke("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); continue; }
				var r = Invoke(e.owner, m, null) as IEnumerator;
				if (r != null) e.owner.StartCoroutine(r);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.Stop(); continue; }
				if (co.lastFrame >= frame) continue;
				object w = co.waitFor;
				bool ready = w == null
					|| (w is WaitForSeconds ? time + Eps >= co.resumeAt
					: w is WWW ? ((WWW)w).isDone
					: w is Coroutine ? ((Coroutine)w).done
					: true);
				if (ready) StepCoroutine(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StepCoroutine(Coroutine co)
		{
			co.lastFrame = frame;
			co.waitFor = null;
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				IEnumerator e = co.stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { LogException(ex, co.owner.GetType().Name + " coroutine"); co.Stop(); break; }
				if (co.done) break;
				if (!moved) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFor = y;
				var ws = y as WaitForSeconds;
				if (ws != null) co.resumeAt = time + ws.seconds;
				break;
			}
			// A coroutine waiting on this one goes on in the same frame, as in Unity.
			if (co.done)
				foreach (var w in coroutines.ToArray())
					if (!w.done && ReferenceEquals(w.waitFor, co)) StepCoroutine(w);
		}

		// ---- activation ----
		internal static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			CallMessage(mb, "Awake");
			if (!mb.destroyed && mb.m_Enabled && mb.go.activeInHierarchy) CallMessage(mb, "OnEnable");
		}

		internal static void Activate(GameObject root)
		{
			var list = new List<GameObject>();
			Subtree(root.tr, list);
			foreach (var go in list)
			{
				foreach (var c in go.components.ToArray())
				{
					if (!go.activeInHierarchy) break;
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					if (!mb.awoken) Awaken(mb);
					else if (mb.m_Enabled) CallMessage(mb, "OnEnable");
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			var list = new List<GameObject>();
			Subtree(root.tr, list);
			foreach (var go in list)
				foreach (var c in go.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					if (mb.awoken && mb.m_Enabled) CallMessage(mb, "OnDisable");
					StopCoroutines(mb);
				}
		}

		// Pre-order: the root, then the children that are active themselves.
		static void Subtree(Transform t, List<GameObject> list)
		{
			list.Add(t.go);
			foreach (var ch in t.children.ToArray()) if (ch.go.m_ActiveSelf && !ch.go.destroyed) Subtree(ch, list);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var co in coroutines) if (ReferenceEquals(co.owner, mb)) co.Stop();
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			var due = pendingDestroy.Where(p => p.Value <= time + Eps).ToList();
			pendingDestroy.RemoveAll(p => p.Value <= time + Eps);
			foreach (var p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
			objects.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static void DestroyNow(Object obj)
		{
			var go = obj as GameObject;
			if ((object)go != null)
			{
				var list = new List<GameObject>();
				All(go.tr, list);
				foreach (var g in list)
				{
					bool active = g.activeInHierarchy;
					foreach (var c in g.components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && mb.m_Enabled && active && !mb.destroyed) CallMessage(mb, "OnDisable");
					}
				}
				foreach (var g in list)
					foreach (var c in g.components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
					}
				foreach (var g in list)
				{
					foreach (var c in g.components) { Forget(c); c.destroyed = true; }
					g.destroyed = true;
				}
				if ((object)go.tr.m_Parent != null) go.tr.m_Parent.children.Remove(go.tr);
				return;
			}
			var comp = obj as Component;
			if ((object)comp != null)
			{
				if (comp is Transform) { Log?.Invoke("Can't destroy Transform component of '" + comp.name + "'."); return; }
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken)
				{
					if (mb.m_Enabled && mb.go.activeInHierarchy) CallMessage(mb, "OnDisable");
					CallMessage(mb, "OnDestroy");
				}
				Forget(comp);
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void All(Transform t, List<GameObject> list)
		{
			list.Add(t.go);
			foreach (var ch in t.children.ToArray()) All(ch, list);
		}

		static void Forget(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			StopCoroutines(mb);
			foreach (var e in invokes) if (ReferenceEquals(e.owner, mb)) e.cancelled = true;
		}

		// ---- scenes ----
		static void LoadSceneNow()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (var go in objects.ToArray())
				if (!go.destroyed && (object)go.tr.m_Parent == null && !go.dontDestroy) DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			CurrentScene = name;
			Log?.Invoke("scene " + name);
			SceneBuilder?.Invoke(name);
		}

		// ---- calling scripts by name ----
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		// A method of that name and parameter count, private ones too, on the type or a base type.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
			s_Methods[key] = m;
			return m;
		}

		// For SendMessage / StartCoroutine(name, value): the one-parameter method taking the value,
		// else the parameterless one (NGUI tweens send themselves to methods that take nothing).
		internal static MethodInfo FindMessage(Type type, string name, object value, bool noArg)
		{
			MethodInfo one = FindMethod(type, name, 1), none = FindMethod(type, name, 0);
			if (noArg) return none ?? one;
			// Of overloads by that name (a shop's SetEmptyTable(int) and SetEmptyTable(Bowl)), the one taking the value.
			if (one != null && value != null && !one.GetParameters()[0].ParameterType.IsInstanceOfType(value))
				one = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(mi => mi.Name == name
					&& mi.GetParameters().Length == 1 && mi.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? one;
			if (one != null && (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value))) return one;
			return none;
		}

		internal static object CallMessage(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
			return m == null ? null : Invoke(mb, m, args != null && args.Length > 0 ? args : null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { LogException(ex.InnerException, target.GetType().Name + "." + m.Name); }
			catch (Exception ex) { LogException(ex, target.GetType().Name + "." + m.Name); }
			return null;
		}

		internal static void LogException(Exception ex, string where)
		{
			Log?.Invoke("Exception in " + where + ": " + ex);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Each frame lasts exactly FrameTime here. At the default 1/30 and timeScale 1, deltaTime
		/// is about 0.0333 every frame, where Unity gives the measured time of the last frame.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		/// <summary>
		/// This is read-only and always equals FrameTime here, while Unity keeps fixedDeltaTime as
		/// its own setting that scripts can change.
		/// </summary>
		public static float fixedDeltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// This is the sum of the unscaled frame steps, so it only moves when Step runs. In Unity
		/// it follows the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
		public static int frameCount { get { return Engine.frame; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = Math.Max(0f, value); } }
	}

	// The pointer the player moves: Engine.PointerDown/Move/Up queue events, one press or release
	// is taken per frame (moves before it apply too).
	public static class Input
	{
		static readonly Queue<KeyValuePair<int, Vector3>> s_Queue = new Queue<KeyValuePair<int, Vector3>>();
		static Vector3 s_Pos;
		static bool s_Held, s_Down, s_Up;

		public static Vector3 mousePosition { get { return s_Pos; } }
		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity, which
		/// reports the right and middle buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }

		internal static void Queue(int kind, Vector3 pos) { s_Queue.Enqueue(new KeyValuePair<int, Vector3>(kind, pos)); }

		internal static void NextFrame()
		{
			s_Down = s_Up = false;
			while (s_Queue.Count > 0)
			{
				var e = s_Queue.Dequeue();
				s_Pos = e.Value;
				if (e.Key == 1) { s_Down = s_Held = true; break; }
				if (e.Key == 2) { s_Up = true; s_Held = false; break; }
			}
		}

		internal static void Reset() { s_Queue.Clear(); s_Pos = Vector3.zero; s_Held = s_Down = s_Up = false; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Takes effect at the start of the next Engine.Step.
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
	}
}
