// Stand-in for the Unity engine: plain physics. Colliders are boxes (spheres where they are spheres) in world
// space; raycasts, triggers, CharacterController.Move and rigidbodies are stopped by non-trigger colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	/// <summary>
	/// Collisions and hits are worked out from axis-aligned world bounds, except that
	/// SphereCollider uses its centre and its radius times the largest scale. MoveBlocked, used by
	/// CharacterController.Move and Rigidbody.EngineFixedUpdate, moves along x, then z, then y, and
	/// undoes any step that raises the summed overlap with solid colliders under other roots. The
	/// blocked axes then become collision flags or zeroed velocity. StepTriggers compares current
	/// trigger overlaps with the pairs set kept from its last call to send enter and exit messages.
	/// </summary>
	public class Collider : Behaviour {
		public bool isTrigger;
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		public Bounds bounds {
			get {
				Vector3 e = Vector3.Scale(LocalSize, transform.lossyScale) * 0.5f;
				Quaternion q = transform.rotation;
				Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
				Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.TransformPoint(LocalCenter), ext * 2f);
			}
		}

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal bool Solid { get { return !isTrigger && Active; } }
		internal bool Active { get { return !destroyed && enabled && awoken && gameObject.activeInHierarchy && !gameObject.isPrefab; } }

		internal virtual bool Raycast(Ray ray, out float distance) {
			Bounds b = bounds;
			float tmin = 0, tmax = float.MaxValue;
			distance = 0;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin <= 0) return false;
			distance = tmin;
			return true;
		}

		// overlap volume of the two boxes; spheres overlap by distance
		internal virtual float Overlap(Collider other) {
			if (other is SphereCollider) return other.Overlap(this);
			return Overlap(bounds, other.bounds);
		}

		internal static float Overlap(Bounds a, Bounds b) {
			float v = 1;
			for (int i = 0; i < 3; i++) v *= Mathf.Max(0, Mathf.Min(a.max[i], b.max[i]) - Mathf.Max(a.min[i], b.min[i]));
			return v;
		}

		// moves this object by motion, one axis at a time, refusing a step that pushes deeper into a solid collider
		internal List<Collider> MoveBlocked(ref Vector3 motion, Transform mover) {
			List<Collider> hits = new List<Collider>();
			Collider[] own = mover.gameObject.GetComponentsInChildren<Collider>().Where(c => c.Solid).ToArray();
			Collider[] others = Physics.AllColliders().Where(c => c.Solid && c.transform.root != mover.root).ToArray();
			foreach (int axis in new[] { 0, 2, 1 }) {
				if (motion[axis] == 0) continue;
				float before = Depth(own, others);
				Vector3 step = Vector3.zero; step[axis] = motion[axis];
				mover.position += step;
				if (Depth(own, others) > before + 1e-6f) {
					mover.position -= step;
					motion[axis] = 0;
					foreach (Collider o in others) if (own.Any(c => c.Overlap(o) > 0 || Touches(c, o, step))) hits.Add(o);
				}
			}
			return hits;
		}

		static bool Touches(Collider c, Collider o, Vector3 step) {
			Bounds b = c.bounds; b.center += step;
			return Overlap(b, o.bounds) > 0;
		}

		static float Depth(Collider[] own, Collider[] others) {
			float d = 0;
			foreach (Collider c in own) foreach (Collider o in others) d += c.Overlap(o);
			return d;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class SphereCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

		internal override bool Raycast(Ray ray, out float distance) {
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
			return c > 0 && disc >= 0 && distance > 0;
		}

		internal override float Overlap(Collider other) {
			Vector3 c = transform.TransformPoint(center);
			Bounds b = other.bounds;
			Vector3 p = new Vector3(Mathf.Clamp(c.x, b.min.x, b.max.x), Mathf.Clamp(c.y, b.min.y, b.max.y), Mathf.Clamp(c.z, b.min.z, b.max.z));
			float r = WorldRadius, depth = other is SphereCollider s ? r + s.WorldRadius - Vector3.Distance(c, s.transform.TransformPoint(s.center)) : r - Vector3.Distance(c, p);
			return Mathf.Max(0, depth);
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2f;
		public Vector3 velocity;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }

		public CollisionFlags Move(Vector3 motion) {
			Vector3 start = transform.position, wanted = motion;
			List<Collider> hits = MoveBlocked(ref motion, transform);
			CollisionFlags flags = CollisionFlags.None;
			if (motion.y == 0 && wanted.y < 0) flags |= CollisionFlags.Below;
			if (motion.y == 0 && wanted.y > 0) flags |= CollisionFlags.Above;
			if ((motion.x == 0 && wanted.x != 0) || (motion.z == 0 && wanted.z != 0)) flags |= CollisionFlags.Sides;
			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			foreach (Collider hit in hits.Distinct()) {
				gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = hit, controller = this, moveDirection = (flags & CollisionFlags.Sides) != 0 ? new Vector3(wanted.x, 0, wanted.z).normalized : wanted.normalized }, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}
	}

	public class ControllerColliderHit {
		public Collider collider { get; internal set; }
		public CharacterController controller { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag, mass = 1f;
		public bool useGravity = true, isKinematic;
		Vector3 acceleration;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) {
			if (mode == ForceMode.Force) acceleration += force / mass;
			else if (mode == ForceMode.Acceleration) acceleration += force;
			else if (mode == ForceMode.Impulse) velocity += force / mass;
			else velocity += force;
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

		internal override void EngineFixedUpdate(float dt) {
			if (isKinematic) { acceleration = Vector3.zero; return; }
			velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			velocity *= 1f / (1f + drag * dt);
			acceleration = Vector3.zero;
			Collider first = gameObject.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.Solid);
			Vector3 motion = velocity * dt;
			if (first == null) { transform.position += motion; return; }
			first.MoveBlocked(ref motion, transform);
			for (int i = 0; i < 3; i++) if (motion[i] == 0) velocity[i] = 0;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Physics {
		internal static readonly HashSet<long> pairs = new HashSet<long>();
		/// <summary>
		/// Gravity is fixed here and has no setter; Unity's Physics.gravity starts at the same
		/// value but can be changed.
		/// </summary>
		public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }

		internal static IEnumerable<Collider> AllColliders() {
			return EngineHost.SceneObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Active);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, ~(1 << 2));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			Ray ray = new Ray(origin, direction);
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in AllColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out float d) && d <= distance && d < hitInfo.distance) {
					hitInfo = new RaycastHit { distance = d, point = ray.GetPoint(d), collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		// OnTriggerEnter/Exit when a trigger starts or stops overlapping another collider of another object
		internal static void StepTriggers() {
			Collider[] all = AllColliders().ToArray();
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					// Pairs need no Rigidbody here, while Unity sends trigger messages only when
					// one side has a Rigidbody or CharacterController; OnTriggerStay is never
					// sent.
					if (!a.isTrigger && !b.isTrigger || a.transform.root == b.transform.root || a.Overlap(b) <= 0) continue;
					long key = Key(a, b);
					now.Add(key);
					if (pairs.Contains(key)) continue;
					a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach (long key in pairs) {
				if (now.Contains(key)) continue;
				Collider a = all.FirstOrDefault(c => c.GetInstanceID() == (int)(key >> 32)), b = all.FirstOrDefault(c => c.GetInstanceID() == (int)key);
				if (a == null || b == null) continue;
				a.gameObject.SendMessage("OnTriggerExit", b, SendMessageOptions.DontRequireReceiver);
				b.gameObject.SendMessage("OnTriggerExit", a, SendMessageOptions.DontRequireReceiver);
			}
			pairs.Clear();
			pairs.UnionWith(now);
		}

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }
	}
}
