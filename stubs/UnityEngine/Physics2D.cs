// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// plain 2D physics (bodies integrated under forces and drag, circle and box colliders, trigger and
// collision messages with contact points, raycasts, OverlapPoint) and the few 3D physics types the
// scripts name.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;
		public float drag;
		/// <summary>
		/// Integrate never adds gravity, so gravityScale has no effect here, while Unity scales
		/// world gravity by it on every step.
		/// </summary>
		public float gravityScale = 1f;
		public bool fixedAngle;
		private Vector2 force;
		private float torque;
		private bool sleeping;

		/// <summary>
		/// Force changes velocity as if the mass were 1, since there is no mass field; Unity
		/// divides by the body's mass.
		/// </summary>
		public void AddForce(Vector2 force) {
			this.force += force;
			sleeping = false;
		}

		public void AddTorque(float torque) {
			this.torque += torque;
			sleeping = false;
		}

		public void Sleep() {
			sleeping = true;
		}

		public void WakeUp() {
			sleeping = false;
		}

		public bool IsSleeping() {
			return sleeping;
		}

		private float Inertia() {
			float radius = 0.5f;
			CircleCollider2D circle = GetComponent<CircleCollider2D>();
			if (circle != null) {
				radius = Mathf.Max(circle.WorldRadius(), 0.01f);
			}
			return 0.5f * radius * radius;
		}

		internal void Integrate(float dt) {
			if (sleeping) {
				force = Vector2.zero;
				torque = 0f;
				return;
			}
			velocity += force * dt;
			velocity *= 1f / (1f + dt * drag);
			if (fixedAngle) {
				angularVelocity = 0f;
			} else {
				angularVelocity += torque / Inertia() * Mathf.Rad2Deg * dt;
				angularVelocity *= 1f / (1f + dt * 0.05f);
			}
			force = Vector2.zero;
			torque = 0f;
			transform.position += (Vector3) (velocity * dt);
			if (angularVelocity != 0f) {
				transform.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * transform.rotation;
			}
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null) {
						return body;
					}
				}
				return null;
			}
		}

		internal bool Active {
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}

		public bool OverlapPoint(Vector2 point) {
			return Active && Contains(point);
		}

		internal virtual bool Contains(Vector2 point) {
			return false;
		}

		internal virtual Vector2 WorldCenter() {
			return transform.position;
		}

		// The distance along a unit ray at which it enters this shape (0 when it starts inside).
		internal virtual float RayEntry(Vector2 origin, Vector2 direction) {
			return -1f;
		}

		// The nearest point of this shape to `point` (the point itself when inside).
		internal virtual Vector2 ClosestPoint(Vector2 point) {
			return WorldCenter();
		}
	}

	public sealed class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		internal float WorldRadius() {
			Vector3 scale = transform.lossyScale;
			return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
		}

		internal override bool Contains(Vector2 point) {
			return (point - WorldCenter()).sqrMagnitude <= WorldRadius() * WorldRadius();
		}

		internal override float RayEntry(Vector2 origin, Vector2 direction) {
			Vector2 toOrigin = origin - WorldCenter();
			float r = WorldRadius();
			float c = toOrigin.sqrMagnitude - r * r;
			if (c <= 0f) {
				return 0f;
			}
			float b = Vector2.Dot(toOrigin, direction);
			float disc = b * b - c;
			if (b > 0f || disc < 0f) {
				return -1f;
			}
			return -b - Mathf.Sqrt(disc);
		}

		internal override Vector2 ClosestPoint(Vector2 point) {
			Vector2 offset = point - WorldCenter();
			float r = WorldRadius();
			return offset.sqrMagnitude <= r * r ? point : WorldCenter() + offset.normalized * r;
		}
	}

	public sealed class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		public Vector2 center;

		private Vector2 ToLocal(Vector2 point) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * ((Vector3) point - (Vector3) WorldCenter());
			return new Vector2(local.x, local.y);
		}

		private Vector2 HalfSize() {
			Vector3 scale = transform.lossyScale;
			return new Vector2(Mathf.Abs(size.x * scale.x) / 2f, Mathf.Abs(size.y * scale.y) / 2f);
		}

		internal override Vector2 WorldCenter() {
			return transform.TransformPoint(center);
		}

		internal override bool Contains(Vector2 point) {
			Vector2 local = ToLocal(point), half = HalfSize();
			return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y;
		}

		internal override float RayEntry(Vector2 origin, Vector2 direction) {
			Vector2 o = ToLocal(origin), half = HalfSize();
			Vector3 d3 = Quaternion.Inverse(transform.rotation) * (Vector3) direction;
			float near = 0f, far = float.MaxValue;
			float[] os = { o.x, o.y }, ds = { d3.x, d3.y }, hs = { half.x, half.y };
			for (int i = 0; i < 2; i++) {
				if (Mathf.Abs(ds[i]) < 1e-8f) {
					if (Mathf.Abs(os[i]) > hs[i]) {
						return -1f;
					}
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far ? near : -1f;
		}

		internal override Vector2 ClosestPoint(Vector2 point) {
			Vector2 local = ToLocal(point), half = HalfSize();
			Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), 0f);
			return (Vector2) WorldCenter() + (Vector2) (transform.rotation * clamped);
		}
	}

	public struct ContactPoint2D {
		/// <summary>
		/// Only the point is given here, while Unity's ContactPoint2D also carries normal, collider
		/// and otherCollider.
		/// </summary>
		public Vector2 point { get; internal set; }
	}

	public class Collision2D {
		public Collider2D collider { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }

		public GameObject gameObject {
			get { return collider.gameObject; }
		}
	}

	/// <summary>
	/// Only collider and point are set here, while Unity's RaycastHit2D also gives distance, normal
	/// and fraction and converts to false when nothing is hit.
	/// </summary>
	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public static class Physics2D {
		private static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		private class Contact {
			public Collider2D a, b;
			public bool trigger;
			public Vector2 point, normal;
		}

		internal static void Forget(Collider2D c) {
			List<long> gone = new List<long>();
			foreach (KeyValuePair<long, Contact> pair in contacts) {
				if (ReferenceEquals(pair.Value.a, c) || ReferenceEquals(pair.Value.b, c)) {
					gone.Add(pair.Key);
				}
			}
			foreach (long key in gone) {
				contacts.Remove(key);
			}
		}

		internal static void Step(float dt) {
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (Component c in EngineHost.components.ToArray()) {
				Rigidbody2D body = c as Rigidbody2D;
				if (body != null && !body.destroyed && body.gameObject.activeInHierarchy) {
					body.Integrate(dt);
				}
				Collider2D collider = c as Collider2D;
				if (collider != null && collider.Active) {
					colliders.Add(collider);
				}
			}
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			// Pairs are tested whatever their layers, while Unity also skips pairs that its layer
			// collision matrix keeps apart.
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ReferenceEquals(ra, rb))) {
						continue;
					}
					Contact contact = Touching(a, b);
					if (contact != null) {
						contact.trigger = a.isTrigger || b.isTrigger;
						now[Key(a, b)] = contact;
					}
				}
			}
			foreach (KeyValuePair<long, Contact> pair in now) {
				Contact c = pair.Value;
				bool stay = contacts.ContainsKey(pair.Key);
				if (!c.trigger) {
					Separate(c, !stay);
				}
				Send(c, stay ? "Stay2D" : "Enter2D");
			}
			foreach (KeyValuePair<long, Contact> pair in contacts) {
				Contact c = pair.Value;
				if (!now.ContainsKey(pair.Key) && c.a.Active && c.b.Active) {
					Send(c, "Exit2D");
				}
			}
			contacts.Clear();
			foreach (KeyValuePair<long, Contact> pair in now) {
				contacts[pair.Key] = pair.Value;
			}
		}

		private static long Key(Collider2D a, Collider2D b) {
			return ((long) a.GetInstanceID() << 32) | (uint) b.GetInstanceID();
		}

		private static Contact Touching(Collider2D a, Collider2D b) {
			Vector2 ca = a.WorldCenter(), cb = b.WorldCenter();
			Vector2 onB = b.ClosestPoint(ca), onA = a.ClosestPoint(onB);
			if (a is CircleCollider2D && b is CircleCollider2D) {
				float ra = ((CircleCollider2D) a).WorldRadius(), rb = ((CircleCollider2D) b).WorldRadius();
				Vector2 d = cb - ca;
				if (d.sqrMagnitude > (ra + rb) * (ra + rb)) {
					return null;
				}
				Vector2 n = d.sqrMagnitude > 0f ? d.normalized : Vector2.right;
				return new Contact { a = a, b = b, point = ca + n * ra, normal = n };
			}
			if (!a.Contains(onB) && !b.Contains(onA)) {
				return null;
			}
			Vector2 normal = cb - ca;
			return new Contact { a = a, b = b, point = b.Contains(onA) ? onA : onB, normal = normal.sqrMagnitude > 0f ? normal.normalized : Vector2.right };
		}

		// Pushes the dynamic bodies out of each other and removes their approaching speed.
		private static void Separate(Contact c, bool entering) {
			Rigidbody2D ra = c.a.attachedRigidbody, rb = c.b.attachedRigidbody;
			bool moveA = ra != null, moveB = rb != null;
			if (!moveA && !moveB) {
				return;
			}
			Vector2 n = c.normal;
			float depth = 0f;
			if (c.a is CircleCollider2D && c.b is CircleCollider2D) {
				depth = ((CircleCollider2D) c.a).WorldRadius() + ((CircleCollider2D) c.b).WorldRadius() - Vector2.Distance(c.a.WorldCenter(), c.b.WorldCenter());
			} else {
				depth = Mathf.Min(0.05f, (c.b.ClosestPoint(c.a.WorldCenter()) - c.a.ClosestPoint(c.b.WorldCenter())).magnitude);
			}
			float share = moveA && moveB ? 0.5f : 1f;
			if (moveA) {
				ra.transform.position -= (Vector3) (n * depth * share);
				float v = Vector2.Dot(ra.velocity, n);
				if (v > 0f) {
					ra.velocity -= n * v;
				}
			}
			if (moveB) {
				rb.transform.position += (Vector3) (n * depth * share);
				float v = Vector2.Dot(rb.velocity, n);
				if (v < 0f) {
					rb.velocity -= n * v;
				}
			}
		}

		private static void Send(Contact c, string suffix) {
			if (c.trigger) {
				Deliver(c.a, "OnTrigger" + suffix, c.b);
				Deliver(c.b, "OnTrigger" + suffix, c.a);
			} else {
				Deliver(c.a, "OnCollision" + suffix, MakeCollision(c.b, c.point));
				Deliver(c.b, "OnCollision" + suffix, MakeCollision(c.a, c.point));
			}
		}

		private static Collision2D MakeCollision(Collider2D other, Vector2 point) {
			ContactPoint2D contact = new ContactPoint2D { point = point };
			return new Collision2D { collider = other, contacts = new ContactPoint2D[] { contact } };
		}

		// Trigger and collision messages reach every script of the collider's object (disabled ones too,
		// as in Unity) and of its rigidbody's object when that is another one.
		private static void Deliver(Collider2D self, string message, object arg) {
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) {
				targets.Add(body.gameObject);
			}
			foreach (GameObject go in targets) {
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.awoken && go.activeInHierarchy) {
						EngineHost.SendMessage(mb, message, arg);
					}
				}
			}
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			RaycastHit2D best = new RaycastHit2D();
			if (direction.sqrMagnitude == 0f) {
				return best;
			}
			Vector2 dir = direction.normalized;
			float bestDistance = distance;
			foreach (Component c in EngineHost.components.ToArray()) {
				Collider2D collider = c as Collider2D;
				if (collider == null || !collider.Active || (layerMask & (1 << collider.gameObject.layer)) == 0) {
					continue;
				}
				float t = collider.RayEntry(origin, dir);
				if (t >= 0f && t <= bestDistance) {
					bestDistance = t;
					best = new RaycastHit2D { collider = collider, point = origin + dir * t };
				}
			}
			return best;
		}

		internal static void Reset() {
			contacts.Clear();
		}
	}

	public sealed class Rigidbody : Component {
		public Vector3 velocity;

		/// <summary>
		/// Velocity changes at once, as if the mass were 1, and nothing moves the body by its
		/// velocity, while Unity applies the force with the mass in the physics step.
		/// </summary>
		public void AddForce(Vector3 force) {
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component {
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			// Only this object's own Rigidbody is found, while Unity's attachedRigidbody also
			// finds one on a parent.
			get { return GetComponent<Rigidbody>(); }
		}

		/// <summary>
		/// Always a miss with an empty hitInfo, while Unity tests the collider's actual shape.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public sealed class BoxCollider : Collider {
		/// <summary>
		/// The box is always a unit cube around the object's origin, and hitInfo stays empty even
		/// on a hit; Unity uses the collider's center and size and fills in the hit.
		/// </summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float half = 0.5f;
				if (Mathf.Abs(di) < 1e-8f) {
					if (Mathf.Abs(oi) > half) {
						return false;
					}
					continue;
				}
				float t1 = (-half - oi) / di, t2 = (half - oi) / di;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far) {
				return false;
			}
			Vector3 point = transform.localToWorldMatrix.MultiplyPoint3x4(o + d * near);
			float worldDistance = Vector3.Distance(ray.origin, point);
			if (worldDistance > distance) {
				return false;
			}
			return true;
		}
	}

	public struct RaycastHit {
	}
}
