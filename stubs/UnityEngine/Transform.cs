// Stands in for Unity's UnityEngine.Transform: parent/children (child order kept), local and
// world position, rotation and scale (world = parent's position + parent's rotation and scale
// applied to the local position), Find by '/'-path (inactive children too; on a placeholder a
// missing child is created blank), DetachChildren.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position, rotation and scale are not stored but recomputed from the parent chain on
	/// every read. SetParent turns a kept world pose back into local values and calls
	/// Engine.Activate or Engine.Deactivate when activeInHierarchy changes.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			for (Transform a = p; (object)a != null; a = a.m_Parent) if (ReferenceEquals(a, this)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool before = go.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
			bool after = go.activeInHierarchy;
			if (before != after) { if (after) Engine.Activate(go); else Engine.Deactivate(go); }
		}

		internal void SetParentRaw(Transform p)
		{
			if ((object)m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if ((object)p != null) p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Iterates a copy of the child list, so a foreach that reparents children still visits
		/// every original child. Unity's enumerator reads GetChild by index as it goes, so
		/// detaching children mid-loop skips some there.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var ch in t.children) if (ch.go.name == part && !ch.go.destroyed) { next = ch; break; }
				if (next == null)
				{
					if (!t.go.placeholder || t.go.destroyed) return null;
					next = t.AddBlankChild(part);
				}
				t = next;
			}
			return t;
		}

		internal Transform AddBlankChild(string childName)
		{
			Engine.assetMode += go.inScene ? 0 : 1;
			GameObject c;
			try { c = new GameObject(childName); }
			finally { Engine.assetMode -= go.inScene ? 0 : 1; }
			c.placeholder = true;
			c.layer = go.layer;
			c.tr.SetParentRaw(this);
			return c.tr;
		}

		public void DetachChildren()
		{
			foreach (var ch in children.ToArray()) ch.parent = null;
		}
	}
}
