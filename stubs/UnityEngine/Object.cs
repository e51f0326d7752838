// Stands in for Unity's UnityEngine.Object: names, the "a destroyed object is null" comparison,
// Instantiate (a deep copy of an object tree and its components, references inside the tree
// remapped to the copies), Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int id = ++s_NextId;
		internal bool destroyed;
		string m_Name = "";

		public string name
		{
			get { var c = this as Component; return (object)c != null && (object)c.go != null ? c.go.m_ObjName : m_Name; }
			set { var c = this as Component; if ((object)c != null && (object)c.go != null) c.go.m_ObjName = value ?? ""; else m_Name = value ?? ""; }
		}

		internal string m_ObjName { get { return m_Name; } set { m_Name = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
		public static Object Instantiate(Object original) { return Clone(original, null); }

		static Object Clone(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).go;
			if (src == null)
			{
				// An asset (TextAsset, Material, Texture ...): a shallow copy with its own identity.
				var copy = (Object)original.MemberwiseCloneObject();
				// The copy's reference fields point at the original's objects, so a cloned
				// Material shares its float table and SetFloat on one changes both, unlike Unity,
				// whose Instantiate gives an asset with its own independent state.
				copy.id = ++s_NextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(RefComparer.Instance);
			bool inScene = parent != null ? parent.go.inScene : true;
			GameObject root;
			Engine.assetMode += inScene ? 0 : 1;
			try { root = CopyTree(src, map); }
			finally { Engine.assetMode -= inScene ? 0 : 1; }
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
			{
				var sc = pair.Key as Component;
				if (sc == null || sc is Transform) continue;
				CopyFields(sc, pair.Value, map, new Dictionary<object, object>(RefComparer.Instance));
				var sb = sc as Behaviour;
				if (sb != null) ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
			}
			root.name = src.name + "(Clone)";
			Transform rt = root.tr, st = src.tr;
			if (parent != null)
			{
				rt.m_LocalPosition = st.m_LocalPosition; rt.m_LocalRotation = st.m_LocalRotation; rt.m_LocalScale = st.m_LocalScale;
				rt.SetParentRaw(parent);
			}
			else
			{
				rt.m_LocalPosition = st.position; rt.m_LocalRotation = st.rotation; rt.m_LocalScale = st.m_LocalScale;
			}
			if (root.activeInHierarchy) Engine.Activate(root);
			return map[original] as Object;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			map[src.tr] = go.tr;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.placeholder = src.placeholder;
			go.tr.m_LocalPosition = src.tr.m_LocalPosition;
			go.tr.m_LocalRotation = src.tr.m_LocalRotation;
			go.tr.m_LocalScale = src.tr.m_LocalScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.tr.children)
			{
				if (child.go.destroyed) continue;
				var cc = CopyTree(child.go, map);
				cc.tr.m_Parent = go.tr;
				go.tr.children.Add(cc.tr);
			}
			return go;
		}

		// Copies a component's state: every instance field below the engine's own base classes,
		// public or private (not [NonSerialized], not readonly). Engine objects are remapped into
		// the copy; arrays, lists and [Serializable] classes of the game or a stand-in are copied
		// by value, a Type is shared; other reference types (dictionaries, delegates ...) keep the
		// new object's own initial value, as Unity does not serialize them.
		static void CopyFields(object from, object to, Dictionary<object, object> map, Dictionary<object, object> seen)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields are copied even without [SerializeField], unlike Unity, which
					// copies only public or [SerializeField] fields; readonly fields are skipped
					// here and keep the new component's initial value.
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					object v = f.GetValue(from);
					object nv;
					if (TryCopyValue(v, map, seen, out nv)) f.SetValue(to, nv);
				}
			}
		}

		static bool TryCopyValue(object v, Dictionary<object, object> map, Dictionary<object, object> seen, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			object m;
			if (v is Object) { if (map.TryGetValue(v, out m)) result = m; return true; }
			if (v is Type) return true;
			if (v is Delegate) return false;
			if (seen.TryGetValue(v, out m)) { result = m; return true; }
			Type t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)v;
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				seen[v] = na;
				for (int i = 0; i < a.Length; i++) { object e; if (!TryCopyValue(a.GetValue(i), map, seen, out e)) e = a.GetValue(i); na.SetValue(e, i); }
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)v;
				var nl = (IList)Activator.CreateInstance(t);
				seen[v] = nl;
				foreach (var item in l) { object e; if (!TryCopyValue(item, map, seen, out e)) e = item; nl.Add(e); }
				result = nl;
				return true;
			}
			if (t.IsSerializable && !(v is IEnumerable) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = FormatterServices.GetUninitializedObject(t);
				seen[v] = n;
				CopyFields(v, n, map, seen);
				result = n;
				return true;
			}
			return false;
		}

		internal object MemberwiseCloneObject() { return MemberwiseClone(); }

		// ---- Destroy / lookups ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.go;
			// Any object is marked, child or root, unlike Unity, which keeps only root objects (or
			// components on them) across loads and only warns for a child.
			if (go != null) go.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) return go;
				foreach (var c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	sealed class RefComparer : IEqualityComparer<object>
	{
		public static readonly RefComparer Instance = new RefComparer();
		public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
		public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
	}
}
