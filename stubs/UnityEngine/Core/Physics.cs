// Stand-in for the Unity engine: plain physics (Rigidbody integration, box/sphere contacts and triggers, Raycast).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Rigidbody : Component
	{
		internal Vector3 force = Vector3.zero, torque = Vector3.zero;
		internal Rigidbody() { Physics.bodies.Add(this); }
		public Vector3 velocity { get; set; } = Vector3.zero;
		public Vector3 angularVelocity { get; set; } = Vector3.zero;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		/// <summary>
		/// Stored but never read by Step: bodies always move in discrete steps, so a fast body can
		/// pass a thin collider whatever mode is set, where Unity's continuous modes would sweep
		/// it.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f) { force += f; }
		public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
		/// <summary>
		/// Torque is taken about the transform's position, while Unity takes it about the body's
		/// centre of mass, so the two differ when that centre is offset.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) { force += f; torque += Vector3.Cross(position - transform.position, f); }
		public void AddTorque(Vector3 t) { torque += t; }
	}

	public class Collider : Component
	{
		PhysicMaterial instanceMaterial;
		internal Collider() { Physics.colliders.Add(this); }
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		// Reading material makes an instance named after the shared one ("Ground (Instance)"); none gives "Default (Instance)".
		public PhysicMaterial material
		{
			get
			{
				if (instanceMaterial == null || (sharedMaterial != null && !instanceMaterial.name.StartsWith(sharedMaterial.name + " ")))
					instanceMaterial = new PhysicMaterial((sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)");
				return instanceMaterial;
			}
			set { sharedMaterial = value; instanceMaterial = null; }
		}
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public Bounds bounds
		{
			get
			{
				var s = Physics.ShapeOf(this);
				if (s.sphere) return new Bounds(s.c, Vector3.one * (2 * s.r));
				var ext = new Vector3(0, 0, 0);
				for (int k = 0; k < 3; k++) ext += Abs(s.ax[k]) * s.e[k];
				return new Bounds(s.c, ext * 2);
			}
		}
		static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		internal bool Live => !destroyed && enabled && go != null && go.activeInHierarchy;
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
	}
	// No mesh data here: a mesh collider counts as a unit box around its transform.
	public class MeshCollider : Collider { }

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider.transform;
		public Vector3 impulse { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		static readonly Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();  // value: is trigger
		const float ContactOffset = 0.01f;
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		internal struct Shape { public bool sphere; public Vector3 c; public float r; public Vector3[] ax; public float[] e; }
		internal static Shape ShapeOf(Collider col)
		{
			var t = col.transform;
			var ls = t.lossyScale;
			if (col is SphereCollider sc)
				return new Shape { sphere = true, c = t.TransformPoint(sc.center), r = sc.radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z))) };
			Vector3 center = Vector3.zero, size = Vector3.one;
			if (col is BoxCollider bc) { center = bc.center; size = bc.size; }
			var q = t.rotation;
			return new Shape
			{
				c = t.TransformPoint(center),
				ax = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward },
				e = new[] { Math.Abs(size.x * ls.x) / 2, Math.Abs(size.y * ls.y) / 2, Math.Abs(size.z * ls.z) / 2 }
			};
		}

		internal static void Forget(Component c)
		{
			if (c is Rigidbody rb) bodies.Remove(rb);
			if (c is Collider col) { colliders.Remove(col); foreach (var k in contacts.Keys.Where(k => k.Item1 == (object)col || k.Item2 == (object)col).ToList()) contacts.Remove(k); }
		}
		internal static void Reset() { bodies.Clear(); colliders.Clear(); contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

		/// <summary>
		/// Runs one step per call with Time.deltaTime; Unity steps physics on a fixed timestep,
		/// possibly several times or not at all in a frame.
		/// </summary>
		internal static void Step()
		{
			float dt = Time.deltaTime;
			foreach (var rb in bodies.ToArray())
			{
				if (rb.destroyed || rb.go == null || !rb.go.activeInHierarchy) continue;
				if (!rb.isKinematic && dt > 0f)
				{
					var v = rb.velocity + (rb.force / rb.mass + (rb.useGravity ? gravity : Vector3.zero)) * dt;
					rb.velocity = v * (1f / (1f + rb.drag * dt));
					rb.transform.position += rb.velocity * dt;
					// Angular acceleration is torque over mass, with no inertia tensor as Unity's
					// solver uses, so a body's shape and size do not change how it spins up.
					var w = (rb.angularVelocity + rb.torque / rb.mass * dt) * (1f / (1f + rb.angularDrag * dt));
					if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
					rb.angularVelocity = w;
					if (w.magnitude > 0f) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * rb.transform.rotation;
				}
				rb.force = Vector3.zero; rb.torque = Vector3.zero;
			}

			var live = colliders.Where(c => c.Live).ToList();
			var now = new Dictionary<(Collider, Collider), bool>();
			var enters = new List<(Collider a, Collider b, bool trigger, Vector3 impulse, Vector3 rel)>();
			// Every pair of live colliders is tested; layers are not consulted, where Unity skips
			// pairs that its layer collision matrix disables.
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
					if (ra != null && ra == rbb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (trigger ? ra == null && rbb == null : !Dynamic(ra) && !Dynamic(rbb)) continue;
					if (!Overlap(ShapeOf(a), ShapeOf(b), out var n, out var depth)) continue;
					var key = (a, b);
					now[key] = trigger;
					Vector3 rel = (rbb != null ? rbb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero), impulse = Vector3.zero;
					// The response only separates the bodies and cancels the closing speed: there
					// is no bounce, friction or spin, and PhysicMaterial carries no such settings
					// here, unlike in Unity.
					if (!trigger) impulse = Resolve(ra, rbb, n, depth);
					if (!contacts.ContainsKey(key)) enters.Add((a, b, trigger, impulse, rel));
				}
			var exits = contacts.Where(kv => !now.ContainsKey(kv.Key) && kv.Key.Item1.Live && kv.Key.Item2.Live).ToList();
			contacts.Clear();
			foreach (var kv in now) contacts[kv.Key] = kv.Value;
			// Only Enter and Exit messages go out; Unity also sends OnTriggerStay and
			// OnCollisionStay while a pair keeps touching.
			foreach (var e in enters) Notify(e.a, e.b, e.trigger, true, e.impulse, e.rel);
			foreach (var kv in exits) Notify(kv.Key.Item1, kv.Key.Item2, kv.Value, false, Vector3.zero, Vector3.zero);
		}

		// Pushes the dynamic side(s) out along n (from a to b) and removes the closing speed; returns the impulse.
		static Vector3 Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
		{
			bool da = Dynamic(ra), db = Dynamic(rb);
			float share = da && db ? 0.5f : 1f;
			var impulse = Vector3.zero;
			if (da)
			{
				if (depth > 0) ra.transform.position -= n * depth * share;
				float s = Vector3.Dot(ra.velocity, n);
				if (s > 0) { ra.velocity -= n * s; impulse += n * s * ra.mass; }
			}
			if (db)
			{
				if (depth > 0) rb.transform.position += n * depth * share;
				float s = Vector3.Dot(rb.velocity, n);
				if (s < 0) { rb.velocity -= n * s; impulse -= n * s * rb.mass; }
			}
			return impulse;
		}

		static void Notify(Collider a, Collider b, bool trigger, bool enter, Vector3 impulse, Vector3 rel)
		{
			string msg = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : (enter ? "OnCollisionEnter" : "OnCollisionExit");
			Send(a, msg, trigger ? (object)b : new Collision { collider = b, impulse = impulse, relativeVelocity = rel });
			Send(b, msg, trigger ? (object)a : new Collision { collider = a, impulse = impulse, relativeVelocity = -rel });
		}
		static void Send(Collider self, string msg, object arg)
		{
			if (!self.Live) return;
			Messages.Send(self.gameObject, msg, arg);
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Messages.Send(rb.gameObject, msg, arg);
		}

		// Overlap (within the contact offset) with the normal from a to b and the penetration depth.
		static bool Overlap(Shape a, Shape b, out Vector3 n, out float depth)
		{
			n = Vector3.up; depth = 0;
			if (a.sphere && b.sphere)
			{
				var d = b.c - a.c;
				float dist = d.magnitude;
				depth = a.r + b.r - dist;
				n = dist > 1e-6f ? d / dist : Vector3.up;
				return depth > -ContactOffset;
			}
			if (a.sphere) { bool hit = SphereBox(a, b, out n, out depth); n = -n; return hit; }
			if (b.sphere) return SphereBox(b, a, out n, out depth);
			depth = float.MaxValue;
			var axes = new List<Vector3>(a.ax.Concat(b.ax));
			foreach (var x in a.ax) foreach (var y in b.ax) { var c = Vector3.Cross(x, y); if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized); }
			var ab = b.c - a.c;
			foreach (var L in axes)
			{
				float ra = 0, rb = 0;
				for (int k = 0; k < 3; k++) { ra += a.e[k] * Math.Abs(Vector3.Dot(a.ax[k], L)); rb += b.e[k] * Math.Abs(Vector3.Dot(b.ax[k], L)); }
				float dist = Vector3.Dot(ab, L), o = ra + rb - Math.Abs(dist);
				if (o <= -ContactOffset) return false;
				if (o < depth) { depth = o; n = dist < 0 ? -L : L; }
			}
			return true;
		}
		// Sphere s against box b; n points from the box to the sphere.
		static bool SphereBox(Shape s, Shape b, out Vector3 n, out float depth)
		{
			var rel = s.c - b.c;
			var q = b.c;
			bool inside = true;
			for (int k = 0; k < 3; k++)
			{
				float p = Vector3.Dot(rel, b.ax[k]);
				if (Math.Abs(p) > b.e[k]) inside = false;
				q += b.ax[k] * Mathf.Clamp(p, -b.e[k], b.e[k]);
			}
			if (inside)
			{
				int best = 0; float gap = float.MaxValue;
				for (int k = 0; k < 3; k++) { float g = b.e[k] - Math.Abs(Vector3.Dot(rel, b.ax[k])); if (g < gap) { gap = g; best = k; } }
				n = Vector3.Dot(rel, b.ax[best]) < 0 ? -b.ax[best] : b.ax[best];
				depth = s.r + gap;
				return true;
			}
			var d = s.c - q;
			float dist = d.magnitude;
			n = dist > 1e-6f ? d / dist : Vector3.up;
			depth = s.r - dist;
			return depth > -ContactOffset;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default(RaycastHit);
			var dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (var col in colliders.ToArray())
			{
				if (!col.Live || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
				if (col.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
				if (!RayShape(origin, dir, ShapeOf(col), out float t, out var normal) || t > best) continue;
				best = t; found = true;
				hitInfo = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = col };
			}
			return found;
		}
		// Distance along the ray to where it enters the shape; a ray starting inside does not hit.
		static bool RayShape(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 normal)
		{
			t = 0; normal = Vector3.up;
			if (s.sphere)
			{
				var m = o - s.c;
				float bq = Vector3.Dot(m, d), cq = Vector3.Dot(m, m) - s.r * s.r;
				if (cq <= 0) return false;
				float disc = bq * bq - cq;
				if (bq > 0 || disc < 0) return false;
				t = -bq - (float)Math.Sqrt(disc);
				normal = (o + d * t - s.c).normalized;
				return true;
			}
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			var rel = o - s.c;
			for (int k = 0; k < 3; k++)
			{
				float p = Vector3.Dot(rel, s.ax[k]), v = Vector3.Dot(d, s.ax[k]);
				if (Math.Abs(v) < 1e-9f) { if (Math.Abs(p) > s.e[k]) return false; continue; }
				float t1 = (-s.e[k] - p) / v, t2 = (s.e[k] - p) / v;
				var nk = -s.ax[k];
				if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; nk = s.ax[k]; }
				if (t1 > tmin) { tmin = t1; normal = nk; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin < 0) return false;
			t = tmin;
			return true;
		}
	}
}
