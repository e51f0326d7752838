// Stands in for Unity's UnityEngine.GameObject: a named object in the scene with a Transform and
// components; AddComponent (Awake/OnEnable inside the call when active), GetComponent* lookups
// (depth-first hierarchy order), SetActive with OnEnable/OnDisable, SendMessage by name, Find.
// Objects made from a placeholder or view (see Resources.cs) add a blank component when asked
// for one they lack.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform tr;
		internal bool m_ActiveSelf = true;
		internal bool inScene;
		internal bool dontDestroy;
		internal bool placeholder;
		/// <summary>
		/// Any int can be stored as the layer here, while Unity rejects a layer outside 0 to 31
		/// with an error.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string can be stored as the tag here, while Unity throws when a tag is set that is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			inScene = Engine.assetMode == 0;
			if (inScene) Engine.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!inScene || destroyed) return false;
				for (Transform t = tr; (object)t != null; t = t.m_Parent) if (!t.go.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before == after) return;
			if (after) Engine.Activate(this); else Engine.Deactivate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return tr;
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) Engine.Awaken(mb);
			return c;
		}

		internal Component Find(Type t)
		{
			foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}

		// On a placeholder: a blank component of that type when the object has none.
		internal Component FindOrBlank(Type t)
		{
			var c = Find(t);
			if (c == null && placeholder && !destroyed && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour))
				c = AddComponent(t);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)FindOrBlank(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			if (placeholder)
			{
				Type t = Resources.FindType(type);
				if (t != null) return FindOrBlank(t);
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var c = FindInChildren(tr, typeof(T), includeInactive);
			if (c == null && placeholder) c = FindOrBlank(typeof(T));
			return (T)(object)c;
		}

		static Component FindInChildren(Transform t, Type type, bool includeInactive)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return null;
			var c = t.go.Find(type);
			if (c != null) return c;
			foreach (var ch in t.children)
			{
				c = FindInChildren(ch, type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(tr, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return;
			foreach (var c in t.go.components) if (!c.destroyed && c is T) list.Add((T)(object)c);
			foreach (var ch in t.children) Collect(ch, includeInactive, list);
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, true); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, false, options == SendMessageOptions.RequireReceiver); }

		void SendMessage(string methodName, object value, bool noArg, bool require = true)
		{
			if (destroyed || !activeInHierarchy) return;
			bool received = false;
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo m = Engine.FindMessage(mb.GetType(), methodName, value, noArg);
				if (m == null) continue;
				received = true;
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
					args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				Engine.Invoke(mb, m, args);
			}
			if (!received && require) Engine.Log?.Invoke("SendMessage " + methodName + " has no receiver on " + name);
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Trim('/').Split('/');
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				if (parts.Length == 1) return go;
				Transform t = go.tr;
				int i = parts.Length - 1;
				while (i > 0 && (object)t.m_Parent != null && t.m_Parent.go.name == parts[i - 1]) { t = t.m_Parent; i--; }
				if (i == 0 && (!name.StartsWith("/") || (object)t.m_Parent == null)) return go;
			}
			return null;
		}
	}
}
