// Stand-in for the Unity engine: colliders, rigidbodies, raycasts and collider-overlap messages (no physics simulation).
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.m_parent)
				{
					Rigidbody rb = t.m_gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return new Vector3(1f, 1f, 1f); } }

		// World-space box around the collider (its box turned by the transform's rotation, then boxed again).
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 c = t.TransformPoint(LocalCenter);
				Vector3 s = Vector3.Scale(LocalSize, t.lossyScale);
				Vector3 e = new Vector3(Math.Abs(s.x) * 0.5f, Math.Abs(s.y) * 0.5f, Math.Abs(s.z) * 0.5f);
				Quaternion r = t.rotation;
				Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
				Vector3 we = new Vector3(
					Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
					Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
					Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
				return new Bounds(c, we * 2f);
			}
		}

		internal bool IsLive
		{
			get { return !m_destroyed && m_enabled && (object)m_gameObject != null && m_gameObject.m_live && !m_gameObject.m_destroyed && m_gameObject.activeInHierarchy; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		Vector3 m_size = new Vector3(1f, 1f, 1f);

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }

		internal override Vector3 LocalCenter { get { return m_center; } }
		internal override Vector3 LocalSize { get { return m_size; } }
	}

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; }
	}

	public struct RaycastHit
	{
		internal Collider m_collider;

		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider == null ? null : m_collider.transform; } }
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;

		public Vector3 point { get { return m_point; } }
	}

	public class Collision
	{
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;

		public Collider collider { get { return m_collider; } }
		public GameObject gameObject
		{
			get
			{
				Rigidbody rb = m_collider.attachedRigidbody;
				return rb != null ? rb.gameObject : m_collider.gameObject;
			}
		}
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public static class Physics
	{
		// The nearest live collider on the layers of layerMask that the ray meets within distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Collider best = null;
			float bestD = float.PositiveInfinity;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.m_gameObject.m_layer)) == 0) continue;
				float d;
				// Each collider is tested by its world-aligned bounds, here and in StepContacts,
				// so a rotated box is hit anywhere inside its enclosing box, whereas Unity tests
				// the oriented shape.
				if (!RayBox(ray, c.bounds, out d) || d > distance || d >= bestD) continue;
				best = c;
				bestD = d;
			}
			if ((object)best == null) return false;
			hitInfo.m_collider = best;
			return true;
		}

		static IEnumerable<Collider> LiveColliders()
		{
			foreach (GameObject go in Engine.LiveObjects)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					if ((object)col != null && !col.m_destroyed && col.m_enabled) yield return col;
				}
			}
		}

		// Ray against an axis-aligned box; a ray that starts inside the box does not hit it (as in the engine).
		static bool RayBox(Ray ray, Bounds b, out float distance)
		{
			distance = 0f;
			Vector3 o = ray.origin, dir = ray.direction, min = b.min, max = b.max;
			double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				double oa = Axis(o, axis);
				double da = Axis(dir, axis);
				double lo = Axis(min, axis);
				double hi = Axis(max, axis);
				if (Math.Abs(da) < 1e-12)
				{
					if (oa < lo || oa > hi) return false;
					continue;
				}
				double t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				if (t1 > t2) { double tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tEnter) tEnter = t1;
				if (t2 < tExit) tExit = t2;
				if (tEnter > tExit) return false;
			}
			if (tExit < 0 || tEnter < 0) return false;
			distance = (float)tEnter;
			return true;
		}

		// ---- overlap messages (one pass per frame, after LateUpdate) ----

		struct Pair
		{
			public Collider a, b;
			public bool trigger;
		}

		static Dictionary<(Collider, Collider), Pair> touching = new Dictionary<(Collider, Collider), Pair>();

		internal static void ClearContacts()
		{
			touching.Clear();
		}

		internal static void StepContacts()
		{
			List<Collider> cols = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			foreach (Collider c in LiveColliders())
			{
				cols.Add(c);
				boxes.Add(c.bounds);
			}
			int n = cols.Count;
			// sweep along the axis on which the boxes are spread the most
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			Vector3[] mins = new Vector3[n], maxs = new Vector3[n];
			for (int i = 0; i < n; i++)
			{
				mins[i] = boxes[i].min;
				maxs[i] = boxes[i].max;
				Vector3 c = boxes[i].center;
				lo = new Vector3(Math.Min(lo.x, c.x), Math.Min(lo.y, c.y), Math.Min(lo.z, c.z));
				hi = new Vector3(Math.Max(hi.x, c.x), Math.Max(hi.y, c.y), Math.Max(hi.z, c.z));
			}
			int axis = 0;
			if (hi.y - lo.y > hi.x - lo.x) axis = 1;
			if (hi.z - lo.z > Math.Max(hi.x - lo.x, hi.y - lo.y)) axis = 2;
			int[] order = new int[n];
			float[] keys = new float[n];
			for (int i = 0; i < n; i++)
			{
				order[i] = i;
				keys[i] = Axis(mins[i], axis);
			}
			Array.Sort(keys, order);
			Dictionary<(Collider, Collider), Pair> now = new Dictionary<(Collider, Collider), Pair>();
			for (int oi = 0; oi < n; oi++)
			{
				int i = order[oi];
				Vector3 iMin = mins[i], iMax = maxs[i];
				float iEnd = Axis(iMax, axis);
				for (int oj = oi + 1; oj < n; oj++)
				{
					int j = order[oj];
					Vector3 jMin = mins[j], jMax = maxs[j];
					if (Axis(jMin, axis) > iEnd) break;
					if (jMin.x > iMax.x || jMax.x < iMin.x || jMin.y > iMax.y || jMax.y < iMin.y || jMin.z > iMax.z || jMax.z < iMin.z) continue;
					Collider a = cols[i], b = cols[j];
					if (ReferenceEquals(a.m_gameObject, b.m_gameObject)) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((object)ra != null && ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Trigger pairs are kept even when neither collider has a rigidbody, and
					// collision pairs when both rigidbodies are kinematic; Unity sends no messages
					// in either case.
					if (!trigger && (object)ra == null && (object)rb == null) continue;
					if (a.m_id > b.m_id) { Collider t = a; a = b; b = t; }
					Pair p = new Pair();
					p.a = a;
					p.b = b;
					p.trigger = trigger;
					now[(a, b)] = p;
				}
			}
			Dictionary<(Collider, Collider), Pair> before = touching;
			touching = now;
			// Only Enter and Exit messages are sent; Unity also sends OnTriggerStay and
			// OnCollisionStay on every physics step while a pair keeps touching.
			foreach (KeyValuePair<(Collider, Collider), Pair> kv in now)
			{
				Pair before_p;
				if (before.TryGetValue(kv.Key, out before_p) && before_p.trigger == kv.Value.trigger) continue;
				Send(kv.Value, true);
			}
			foreach (KeyValuePair<(Collider, Collider), Pair> kv in before)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Pair p = kv.Value;
				if (!p.a.IsLive || !p.b.IsLive) continue;
				Send(p, false);
			}
		}

		static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}

		static void Send(Pair p, bool enter)
		{
			if (!p.a.IsLive || !p.b.IsLive) return;
			if (p.trigger)
			{
				string msg = enter ? "OnTriggerEnter" : "OnTriggerExit";
				Deliver(p.a, msg, p.b);
				Deliver(p.b, msg, p.a);
			}
			else
			{
				string msg = enter ? "OnCollisionEnter" : "OnCollisionExit";
				Deliver(p.a, msg, MakeCollision(p.a, p.b));
				Deliver(p.b, msg, MakeCollision(p.b, p.a));
			}
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Bounds a = self.bounds, b = other.bounds;
			Vector3 lo = new Vector3(Math.Max(a.min.x, b.min.x), Math.Max(a.min.y, b.min.y), Math.Max(a.min.z, b.min.z));
			Vector3 hi = new Vector3(Math.Min(a.max.x, b.max.x), Math.Min(a.max.y, b.max.y), Math.Min(a.max.z, b.max.z));
			ContactPoint cp = new ContactPoint();
			// The single contact is the middle of the overlap of the two world boxes, where Unity
			// reports the points found by its solver.
			cp.m_point = (lo + hi) * 0.5f;
			Collision c = new Collision();
			c.m_collider = other;
			c.m_contacts = new ContactPoint[] { cp };
			return c;
		}

		// To the scripts on the collider's object and, when different, on its rigidbody's object. Like the
		// engine, collision and trigger messages also reach disabled scripts of active objects.
		static void Deliver(Collider self, string msg, object arg)
		{
			List<GameObject> targets = new List<GameObject>();
			targets.Add(self.m_gameObject);
			Rigidbody rb = self.attachedRigidbody;
			if ((object)rb != null && !ReferenceEquals(rb.m_gameObject, self.m_gameObject)) targets.Add(rb.m_gameObject);
			foreach (GameObject go in targets)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_destroyed || !go.activeInHierarchy) continue;
					Messages.Call(mb, msg, arg, true);
				}
			}
		}
	}
}
