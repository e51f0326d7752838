// Stands in for Unity's 2D physics as the scripts use it: Physics2D.Raycast(point, Vector2.zero)
// is a point query over the enabled Box/CircleCollider2D of active objects, and every frame
// OnTriggerEnter2D/Stay2D/Exit2D(Collider2D) go to both objects of each pair of overlapping
// enabled 2D colliders of two different objects (no rigidbodies needed). Shapes use the
// transform's position and scale, not its rotation.
// Collider/BoxCollider (3D) only hold `enabled`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;

		internal bool Live { get { return m_Enabled && !destroyed && go != null && !go.destroyed && go.activeInHierarchy; } }
		internal Vector2 Center
		{
			get
			{
				Vector3 s = transform.lossyScale, p = transform.position;
				return new Vector2(p.x + s.x * offset.x, p.y + s.y * offset.y);
			}
		}
		internal abstract bool Contains(Vector2 p);
		// Half extents of the box, or (r, r) of the circle.
		internal abstract Vector2 Extents { get; }
		internal bool IsCircle { get { return this is CircleCollider2D; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2 Extents
		{
			get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x * size.x) / 2, Math.Abs(s.y * size.y) / 2); }
		}
		internal override bool Contains(Vector2 p)
		{
			Vector2 c = Center, e = Extents;
			return Math.Abs(p.x - c.x) <= e.x && Math.Abs(p.y - c.y) <= e.y;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Vector2 Extents
		{
			get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); }
		}
		internal override bool Contains(Vector2 p) { return Vector2.Distance(p, Center) <= Extents.x; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		static Dictionary<long, Collider2D[]> s_Pairs = new Dictionary<long, Collider2D[]>();

		static List<Collider2D> LiveColliders()
		{
			var list = new List<Collider2D>();
			foreach (var go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components) { var col = c as Collider2D; if (col != null && col.Live) list.Add(col); }
			}
			return list;
		}

		// Only a zero direction is used by the game: the collider under the point. Of several, the
		// one nearest the camera (smallest z), then the newest.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D best = null;
			float bestZ = 0;
			foreach (var c in LiveColliders())
			{
				if (c.go.layer == 2 || !c.Contains(origin)) continue;
				float z = c.transform.position.z;
				if (best == null || z < bestZ || (z == bestZ && c.id > best.id)) { best = c; bestZ = z; }
			}
			return new RaycastHit2D { collider = best };
		}

		// Shapes of one frame: centre, half extents (or radius), kind.
		struct Shape { public Collider2D col; public float x, y, ex, ey; public bool circle; }

		static bool Overlap(Shape a, Shape b)
		{
			if (a.circle && b.circle) { float dx = a.x - b.x, dy = a.y - b.y, r = a.ex + b.ex; return dx * dx + dy * dy < r * r; }
			if (!a.circle && !b.circle) return Math.Abs(a.x - b.x) < a.ex + b.ex && Math.Abs(a.y - b.y) < a.ey + b.ey;
			if (a.circle) { var t = a; a = b; b = t; }
			// a is the box, b the circle
			float px = Math.Max(a.x - a.ex, Math.Min(b.x, a.x + a.ex)) - b.x, py = Math.Max(a.y - a.ey, Math.Min(b.y, a.y + a.ey)) - b.y;
			return px * px + py * py < b.ex * b.ex;
		}

		internal static void UpdateTriggers()
		{
			var cols = LiveColliders();
			var shapes = new Shape[cols.Count];
			for (int i = 0; i < shapes.Length; i++)
			{
				Collider2D c = cols[i];
				Vector2 p = c.Center, e = c.Extents;
				shapes[i] = new Shape { col = c, x = p.x, y = p.y, ex = e.x, ey = e.y, circle = c.IsCircle };
			}
			// Sweep along x: only shapes whose x ranges meet are tested.
			Array.Sort(shapes, (p, q) => (p.x - p.ex).CompareTo(q.x - q.ex));
			var now = new Dictionary<long, Collider2D[]>();
			for (int i = 0; i < shapes.Length; i++)
				for (int j = i + 1; j < shapes.Length && shapes[j].x - shapes[j].ex < shapes[i].x + shapes[i].ex; j++)
				{
					if (!Overlap(shapes[i], shapes[j])) continue;
					Collider2D a = shapes[i].col, b = shapes[j].col;
					if (ReferenceEquals(a.go, b.go)) continue;
					if (a.id > b.id) { var t = a; a = b; b = t; }
					now[((long)a.id << 32) | (uint)b.id] = new[] { a, b };
				}
			var old = s_Pairs;
			s_Pairs = now;
			foreach (var kv in now)
			{
				string msg = old.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				Send(kv.Value[0], kv.Value[1], msg);
				Send(kv.Value[1], kv.Value[0], msg);
			}
			foreach (var kv in old)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Send(kv.Value[0], kv.Value[1], "OnTriggerExit2D");
				Send(kv.Value[1], kv.Value[0], "OnTriggerExit2D");
			}
		}

		static void Send(Collider2D to, Collider2D other, string message)
		{
			GameObject go = to.go;
			if (go == null || go.destroyed || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) Engine.CallMessage(mb, message, other);
			}
		}

		internal static void Reset() { s_Pairs = new Dictionary<long, Collider2D[]>(); }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }
}
