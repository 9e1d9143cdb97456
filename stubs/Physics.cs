// Stand-in for the Unity engine (not the real engine): rigidbodies, colliders, joints and a plain
// physics step in x/y with the trigger and collision messages that scripts rely on. No bounce.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 centerOfMass;
		public bool useGravity = true;
		public bool isKinematic;
		internal Vector3 force, torque;

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) {
			switch (mode) {
			case ForceMode.Force: force += f; break;
			case ForceMode.Acceleration: force += f * mass; break;
			case ForceMode.Impulse: velocity += f / mass; break;
			case ForceMode.VelocityChange: velocity += f; break;
			}
		}
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) {
			if (mode == ForceMode.Impulse) angularVelocity += t / mass;
			else if (mode == ForceMode.VelocityChange) angularVelocity += t;
			else torque += mode == ForceMode.Acceleration ? t * mass : t;
		}
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>The nearest rigidbody on this object or above it.</summary>
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.gameObject.rigidbody;
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class Joint : Component {
		public Rigidbody connectedBody;
		internal Rigidbody heldBody;
		internal Vector3 offset;
	}

	public class FixedJoint : Joint {}

	public struct ContactPoint {
		public Vector3 point;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision {
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Collider collider;
		public Rigidbody rigidbody;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit {
		public Collider collider;
		public Transform transform;
		public Vector3 point;
		public float distance;
	}

	public static class LayerMask {
		/// <summary>
		/// Layer names come from this fixed table here, unlike Unity, which reads them from the
		/// project's layer settings; an unknown name still gives -1 in both.
		/// </summary>
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Main", 8 }, { "Parallax", 11 }
		};
		public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int l) ? l : -1; }
		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		/// <summary>The pairs overlapping after the last step, and whether each met as a trigger pair.</summary>
		static Dictionary<long, bool> touching = new Dictionary<long, bool>();

		internal static void Reset() {
			gravity = new Vector3(0, -9.81f, 0);
			touching = new Dictionary<long, bool>();
		}

		static List<T> Active<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (GameObject go in World.objects) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
			}
			return found;
		}

		struct Shape { public bool round; public Vector3 c; public float r; public Vector3 half; }

		static Shape ShapeOf(Collider col) {
			Vector3 s = col.transform.lossyScale;
			Shape shape = new Shape();
			if (col is SphereCollider sphere) {
				shape.round = true;
				shape.c = col.transform.position + Vector3.Scale(sphere.center, s);
				shape.r = sphere.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			} else {
				BoxCollider box = col as BoxCollider;
				Vector3 center = box == null ? Vector3.zero : box.center, size = box == null ? Vector3.one : box.size;
				shape.c = col.transform.position + Vector3.Scale(center, s);
				shape.half = new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, 0);
			}
			return shape;
		}

		static bool Overlap(Shape a, Shape b) {
			if (a.round && b.round) return Dist(a.c.x - b.c.x, a.c.y - b.c.y) < a.r + b.r;
			if (!a.round && !b.round) return Math.Abs(a.c.x - b.c.x) < a.half.x + b.half.x && Math.Abs(a.c.y - b.c.y) < a.half.y + b.half.y;
			Shape box = a.round ? b : a, circle = a.round ? a : b;
			float nx = Mathf.Clamp(circle.c.x, box.c.x - box.half.x, box.c.x + box.half.x);
			float ny = Mathf.Clamp(circle.c.y, box.c.y - box.half.y, box.c.y + box.half.y);
			return Dist(circle.c.x - nx, circle.c.y - ny) < circle.r;
		}

		static float Dist(float dx, float dy) { return (float)Math.Sqrt(dx * dx + dy * dy); }

		internal static void Step(float dt) {
			foreach (Rigidbody rb in Active<Rigidbody>()) {
				if (!rb.isKinematic) {
					rb.velocity += ((rb.useGravity ? gravity : Vector3.zero) + rb.force / rb.mass) * dt;
					// Torque is divided by mass here, unlike Unity, which uses the body's inertia
					// tensor; only the z part of angular velocity ever turns the transform.
					rb.angularVelocity += rb.torque / rb.mass * dt;
					rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
					rb.angularVelocity *= Math.Max(0f, 1f - rb.angularDrag * dt);
					rb.transform.position += rb.velocity * dt;
					rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.z * dt * Mathf.Rad2Deg, Vector3.forward) * rb.transform.rotation;
				}
				rb.force = Vector3.zero;
				rb.torque = Vector3.zero;
			}
			foreach (Joint joint in Active<Joint>()) {
				Rigidbody held = joint.connectedBody;
				if (held == null) continue;
				if (joint.heldBody != held) { joint.heldBody = held; joint.offset = held.transform.position - joint.transform.position; }
				// The held body keeps only its position offset and the anchor's velocity here; its
				// rotation is not held, unlike a Unity FixedJoint, which fixes both.
				held.transform.position = joint.transform.position + joint.offset;
				Rigidbody anchor = joint.gameObject.rigidbody;
				held.velocity = anchor != null ? anchor.velocity : Vector3.zero;
			}
			Contacts();
		}

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID(); }

		static void Contacts() {
			List<Collider> colliders = Active<Collider>().FindAll(c => c.enabled);
			Dictionary<long, bool> now = new Dictionary<long, bool>();
			List<Action> messages = new List<Action>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					long key = Key(a, b);
					bool trigger = a.isTrigger || b.isTrigger;
					bool wasTouching = touching.TryGetValue(key, out bool wasTrigger);
					// Shapes are tested in x and y only, so z is ignored, unlike Unity's 3D
					// physics.
					if (!Overlap(ShapeOf(a), ShapeOf(b))) {
						if (wasTouching && wasTrigger) messages.Add(() => Trigger("OnTriggerExit", a, b));
						continue;
					}
					now[key] = trigger;
					// A pair that turns from colliding to trigger (or back) meets anew.
					bool began = !wasTouching || wasTrigger != trigger;
					if (trigger) {
						string message = began ? "OnTriggerEnter" : "OnTriggerStay";
						messages.Add(() => Trigger(message, a, b));
					} else if (began) {
						messages.Add(() => Collide(a, b, ra, rb));
					}
				}
			}
			touching = now;
			foreach (Action send in messages) send();
		}

		static void Trigger(string message, Collider a, Collider b) {
			SendTo(a, message, b);
			SendTo(b, message, a);
		}

		static void SendTo(Collider self, string message, Collider other) {
			World.Broadcast(self.gameObject, message, other);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) World.Broadcast(body.gameObject, message, other);
		}

		static void Collide(Collider a, Collider b, Rigidbody ra, Rigidbody rb) {
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			// The contact point is the midpoint of the two transforms, not the real touching point
			// that Unity reports.
			Vector3 point = (a.transform.position + b.transform.position) / 2;
			World.Broadcast(ra != null ? ra.gameObject : a.gameObject, "OnCollisionEnter", new Collision {
				relativeVelocity = va - vb, collider = b, rigidbody = rb,
				contacts = new[] { new ContactPoint { point = point, thisCollider = a, otherCollider = b } } });
			World.Broadcast(rb != null ? rb.gameObject : b.gameObject, "OnCollisionEnter", new Collision {
				relativeVelocity = vb - va, collider = a, rigidbody = ra,
				contacts = new[] { new ContactPoint { point = point, thisCollider = b, otherCollider = a } } });
		}

		/// <summary>The nearest collider on the mask's layers along the ray in x/y; one the ray starts inside is passed over.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 d = new Vector3(direction.x, direction.y, 0).normalized;
			float best = float.MaxValue;
			foreach (Collider col in Active<Collider>()) {
				if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
				float t = Hit(ShapeOf(col), origin, d);
				if (t >= 0 && t <= distance && t < best) {
					best = t;
					Rigidbody body = col.attachedRigidbody;
					hitInfo = new RaycastHit { collider = col, transform = body != null ? body.transform : col.transform, point = origin + d * t, distance = t };
				}
			}
			return best != float.MaxValue;
		}

		static float Hit(Shape s, Vector3 o, Vector3 d) {
			if (s.round) {
				float fx = o.x - s.c.x, fy = o.y - s.c.y;
				float c = fx * fx + fy * fy - s.r * s.r;
				if (c <= 0) return -1;
				float b = fx * d.x + fy * d.y, disc = b * b - c;
				if (disc < 0) return -1;
				float t = -b - (float)Math.Sqrt(disc);
				return t >= 0 ? t : -1;
			}
			if (Math.Abs(o.x - s.c.x) < s.half.x && Math.Abs(o.y - s.c.y) < s.half.y) return -1;
			float tmin = 0, tmax = float.MaxValue;
			float[] oo = { o.x, o.y }, dd = { d.x, d.y }, cc = { s.c.x, s.c.y }, hh = { s.half.x, s.half.y };
			for (int i = 0; i < 2; i++) {
				if (Math.Abs(dd[i]) < 1e-6f) {
					if (Math.Abs(oo[i] - cc[i]) > hh[i]) return -1;
					continue;
				}
				float t1 = (cc[i] - hh[i] - oo[i]) / dd[i], t2 = (cc[i] + hh[i] - oo[i]) / dd[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax ? tmin : -1;
		}
	}
}
