// Engine stand-in: physics. Once a frame, before Update (Physics.Step), every non-kinematic Rigidbody moves by its
// velocity (plus gravity when useGravity; frozen axes stay put), swept along the move so a fast body stops at the
// first solid collider in its way instead of tunnelling. Then colliders of active objects (box, sphere, capsule, in
// their transform's world pose) that overlap start a contact: OnTriggerEnter(Collider) when either is a trigger,
// else OnCollisionEnter(Collision), sent to each collider's object (and to its Rigidbody's object on a parent),
// once until the pair stops touching (no Rigidbody needed on either side). Colliders of one object or one Rigidbody
// never touch; IgnoreLayerCollision and IgnoreCollision pairs neither touch (a collider switched off or deactivated
// loses its IgnoreCollision pairs). Raycast finds the nearest collider passing the mask (triggers included,
// as in Unity 4; not one the ray starts inside). Resource fields:
//   { "type": "BoxCollider", "center": [0,1,0], "size": [1,2,1], "isTrigger": true }
//   { "type": "SphereCollider", "center": [0,0,0], "radius": 0.5 }
//   { "type": "CapsuleCollider", "center": [0,1,0], "radius": 0.3, "height": 1.8, "direction": 1 }   (0 X, 1 Y, 2 Z)
//   { "type": "Rigidbody", "useGravity": false, "isKinematic": true, "constraints": "FreezeAll" }
//   { "type": "BoxCollider2D", "size": [4,2] }   (OverlapPoint: a world XY point inside the box in its object's plane)
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		internal override void OnCloned(Component source) { velocity = angularVelocity = Vector3.zero; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual Physics.Shape World() { return new Physics.Shape(); }

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Physics.Shape World()
		{
			return new Physics.Shape { box = true, c = transform.TransformPoint(center), q = transform.rotation, h = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f };
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Physics.Shape World()
		{
			Vector3 s = Abs(transform.lossyScale), p = transform.TransformPoint(center);
			return new Physics.Shape { a = p, b = p, r = radius * Math.Max(s.x, Math.Max(s.y, s.z)) };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Physics.Shape World()
		{
			Vector3 s = Abs(transform.lossyScale), p = transform.TransformPoint(center);
			float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
			float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
			Vector3 axis = transform.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
			float r = radius * across, half = Math.Max(height * 0.5f * along - r, 0f);
			return new Physics.Shape { a = p - axis * half, b = p + axis * half, r = r };
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public abstract bool OverlapPoint(Vector2 point);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Math.Abs(p.x) <= size.x * 0.5f && Math.Abs(p.y) <= size.y * 0.5f;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		public GameObject gameObject { get; private set; }
		public ContactPoint[] contacts { get; private set; }

		internal Collision(Collider other, Vector3 point)
		{
			gameObject = other.gameObject;
			contacts = new[] { new ContactPoint { point = point } };
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		internal Vector3 normal;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly int[] ignoredLayers = new int[32];
		static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
		static HashSet<Pair> touching = new HashSet<Pair>();

		// A collider in world space: an oriented box (centre c, rotation q, half extents h) or a capsule (segment
		// a-b, radius r; a sphere when a == b).
		internal struct Shape
		{
			public bool box;
			public Vector3 c, h, a, b;
			public Quaternion q;
			public float r;
		}

		// An unordered pair of colliders.
		struct Pair : IEquatable<Pair>
		{
			public readonly Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		sealed class Entry
		{
			public Collider c;
			public Shape s;
			public Rigidbody body;
			public Vector3 centre;
			public float reach;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				ignoredLayers[layer1] |= 1 << layer2;
				ignoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				ignoredLayers[layer1] &= ~(1 << layer2);
				ignoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) ignoredPairs.Add(new Pair(collider1, collider2));
			else ignoredPairs.Remove(new Pair(collider1, collider2));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			bool found = false;
			foreach (Entry e in Colliders())
				if (((1 << e.c.gameObject.layer) & layerMask) != 0 && Cast(e.s, origin, d, out float t, out Vector3 n) && t <= maxDistance)
				{
					maxDistance = t;
					found = true;
					hitInfo = new RaycastHit { point = origin + d * t, collider = e.c, normal = n };
				}
			return found;
		}

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			Array.Clear(ignoredLayers, 0, 32);
			// The project's layer collision matrix (with the layer names in Math.cs): kunai thrown together from
			// one point do not collide with each other.
			IgnoreLayerCollision(LayerMask.NameToLayer("kunai"), LayerMask.NameToLayer("kunai"), true);
			ignoredPairs.Clear();
			touching.Clear();
		}

		internal static void Step(float dt)
		{
			List<Entry> all = Colliders();
			ignoredPairs.RemoveWhere(p => !all.Exists(e => e.c == p.a) || !all.Exists(e => e.c == p.b));
			Dictionary<Pair, Vector3> now = new Dictionary<Pair, Vector3>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component comp in go.components.ToArray())
						if (comp is Rigidbody rb && !rb.destroyed && !rb.isKinematic) Move(rb, dt, all, now);
			for (int i = 0; i < all.Count; i++)
			{
				Entry e = all[i];
				if (e.body != null && !e.body.isKinematic) e = all[i] = Make(e.c);
			}
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Entry a = all[i], b = all[j];
					if ((a.centre - b.centre).magnitude > a.reach + b.reach || Ignored(a, b)) continue;
					if (Overlap(a.s, b.s, out Vector3 p) && !now.ContainsKey(new Pair(a.c, b.c))) now[new Pair(a.c, b.c)] = p;
				}
			HashSet<Pair> started = new HashSet<Pair>(now.Keys);
			started.ExceptWith(touching);
			touching = new HashSet<Pair>(now.Keys);
			foreach (KeyValuePair<Pair, Vector3> c in now)
				if (started.Contains(c.Key))
				{
					Contact(c.Key.a, c.Key.b, c.Value);
					Contact(c.Key.b, c.Key.a, c.Value);
				}
		}

		static void Contact(Collider self, Collider other, Vector3 point)
		{
			bool trigger = self.isTrigger || other.isTrigger;
			object arg = trigger ? other : (object)new Collision(other, point);
			string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static void Move(Rigidbody rb, float dt, List<Entry> all, Dictionary<Pair, Vector3> now)
		{
			RigidbodyConstraints k = rb.constraints;
			Vector3 v = rb.velocity;
			if (rb.useGravity) v += gravity * dt;
			if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			Vector3 from = rb.transform.position, move = v * dt, to = from + move;
			Entry own = all.Find(e => e.body == rb);
			float length = move.magnitude;
			if (own != null && length > 0)
			{
				// The sweep: triggers crossed on the way are touched; the first solid collider stops the body at the
				// contact and takes the velocity into its surface away.
				Vector3 dir = move / length;
				List<KeyValuePair<float, RaycastHit>> hits = new List<KeyValuePair<float, RaycastHit>>();
				foreach (Entry e in all)
					if (e.body != rb && !Ignored(own, e) && Cast(e.s, from, dir, out float t, out Vector3 n) && t <= length)
						hits.Add(new KeyValuePair<float, RaycastHit>(t, new RaycastHit { point = from + dir * t, collider = e.c, normal = n }));
				hits.Sort((x, y) => x.Key.CompareTo(y.Key));
				foreach (KeyValuePair<float, RaycastHit> h in hits)
				{
					now[new Pair(own.c, h.Value.collider)] = h.Value.point;
					if (h.Value.collider.isTrigger || own.c.isTrigger) continue;
					to = h.Value.point;
					v -= h.Value.normal * Math.Min(0f, Vector3.Dot(v, h.Value.normal));
					break;
				}
			}
			rb.velocity = v;
			if (length > 0) rb.transform.position = to;
			Vector3 w = rb.angularVelocity;
			if ((k & RigidbodyConstraints.FreezeRotation) == 0 && w.magnitude > 0)
				rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.transform.rotation;
		}

		static List<Entry> Colliders()
		{
			List<Entry> list = new List<Entry>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy)
					foreach (Component comp in go.components)
						if (comp is Collider c && c.enabled && !c.destroyed) list.Add(Make(c));
			return list;
		}

		static Entry Make(Collider c)
		{
			Entry e = new Entry { c = c, s = c.World(), body = c.attachedRigidbody };
			e.centre = e.s.box ? e.s.c : (e.s.a + e.s.b) * 0.5f;
			e.reach = e.s.box ? e.s.h.magnitude : (e.s.b - e.s.a).magnitude * 0.5f + e.s.r;
			return e;
		}

		static bool Ignored(Entry a, Entry b)
		{
			return a.c.gameObject == b.c.gameObject || (a.body != null && a.body == b.body)
				|| (ignoredLayers[a.c.gameObject.layer] & (1 << b.c.gameObject.layer)) != 0 || ignoredPairs.Contains(new Pair(a.c, b.c));
		}

		// ---- geometry ----
		static Vector3 Project(Shape s, Vector3 p)
		{
			if (s.box)
			{
				Vector3 l = Quaternion.Inverse(s.q) * (p - s.c);
				return s.c + s.q * new Vector3(Mathf.Clamp(l.x, -s.h.x, s.h.x), Mathf.Clamp(l.y, -s.h.y, s.h.y), Mathf.Clamp(l.z, -s.h.z, s.h.z));
			}
			Vector3 d = s.b - s.a;
			float len = Vector3.Dot(d, d);
			return len < 1e-12f ? s.a : s.a + d * Mathf.Clamp01(Vector3.Dot(p - s.a, d) / len);
		}

		// Alternating projections between the two cores (box, or capsule segment) converge to their closest points;
		// the shapes touch when those are no further apart than the radii. The contact point lies on b's surface.
		static bool Overlap(Shape a, Shape b, out Vector3 point)
		{
			Vector3 x = a.box ? a.c : (a.a + a.b) * 0.5f, y = x;
			for (int i = 0; i < 16; i++)
			{
				y = Project(b, x);
				x = Project(a, y);
			}
			Vector3 d = x - y;
			point = y + d.normalized * Math.Min(b.r, d.magnitude);
			return d.magnitude <= a.r + b.r + 1e-4f;
		}

		// Distance t along the unit direction d to where the ray from o enters the shape; false when it misses or
		// starts inside.
		static bool Cast(Shape s, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity;
			n = Vector3.zero;
			if (s.box)
			{
				Quaternion iq = Quaternion.Inverse(s.q);
				Vector3 lo = iq * (o - s.c), ld = iq * d;
				float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z }, ph = { s.h.x, s.h.y, s.h.z };
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int axis = 0;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(pd[i]) < 1e-9f)
					{
						if (Math.Abs(po[i]) > ph[i]) return false;
						continue;
					}
					float t1 = (-ph[i] - po[i]) / pd[i], t2 = (ph[i] - po[i]) / pd[i];
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					if (t1 > near) { near = t1; axis = i; }
					if (t2 < far) far = t2;
				}
				if (near > far || near < 0) return false;
				t = near;
				float sign = pd[axis] > 0 ? -1f : 1f;
				n = s.q * (axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign));
				return true;
			}
			if ((Project(s, o) - o).magnitude <= s.r) return false;
			Sphere(s.a, s.r, o, d, ref t);
			Sphere(s.b, s.r, o, d, ref t);
			Vector3 u = s.b - s.a;
			float len = u.magnitude;
			if (len > 1e-6f)
			{
				u /= len;
				Vector3 oc = o - s.a, dp = d - u * Vector3.Dot(d, u), op = oc - u * Vector3.Dot(oc, u);
				float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(dp, op), disc = qb * qb - qa * (Vector3.Dot(op, op) - s.r * s.r);
				if (qa > 1e-12f && disc >= 0)
				{
					float tc = (-qb - (float)Math.Sqrt(disc)) / qa, along = Vector3.Dot(oc + d * tc, u);
					if (tc >= 0 && along >= 0 && along <= len && tc < t) t = tc;
				}
			}
			if (float.IsPositiveInfinity(t)) return false;
			Vector3 p = o + d * t;
			n = (p - Project(s, p)).normalized;
			return true;
		}

		static void Sphere(Vector3 c, float r, Vector3 o, Vector3 d, ref float t)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), disc = b * b - (Vector3.Dot(oc, oc) - r * r);
			if (disc < 0) return;
			float ts = -b - (float)Math.Sqrt(disc);
			if (ts >= 0 && ts < t) t = ts;
		}
	}
}
