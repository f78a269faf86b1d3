// Stand-in for the Unity engine: plain physics with sphere colliders only, no gravity and no collision
// response. Forces become velocity, velocity moves and turns the bodies, overlaps send trigger and
// collision events, and rays and overlap tests find the spheres.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		/// <summary>Host-side: such a body ignores forces and moves only by MovePosition.</summary>
		public bool isKinematic;
		public bool freezeRotation;
		Vector3 force, acceleration, torque;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f) { force += f; }
		public void AddForce(Vector3 f, ForceMode mode) {
			if(mode == ForceMode.Acceleration) acceleration += f;
			else force += f;
		}
		public void AddRelativeForce(Vector3 f) { AddForce(transform.rotation * f); }
		public void AddTorque(Vector3 t) { torque += t; }
		public void AddRelativeTorque(Vector3 t) { AddTorque(transform.rotation * t); }

		/// <summary>The force, and the torque of its lever about the body's centre.</summary>
		public void AddForceAtPosition(Vector3 f, Vector3 at) {
			AddForce(f);
			AddTorque(Vector3.Cross(at - position, f));
		}

		/// <summary>Away from the centre, fading to nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
			Vector3 away = position - explosionPosition;
			if(away.magnitude < explosionRadius) AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
		}

		/// <summary>Mass from the density and the volume of the body's spheres, after scale.</summary>
		public void SetDensity(float density) {
			float volume = 0;
			foreach(SphereCollider c in gameObject.GetComponentsInChildren<SphereCollider>()) {
				if(c.attachedRigidbody == this) volume += 4f / 3 * (float)Math.PI * Mathf.Pow(c.worldRadius, 3);
			}
			mass = density * volume;
		}

		public void MovePosition(Vector3 p) { position = p; }

		/// <summary>Torque turns a body as force moves one of unit size: divided by its mass.</summary>
		internal void Step(float dt) {
			if(!isKinematic) {
				velocity += (force / mass + acceleration) * dt;
				if(!freezeRotation) angularVelocity += torque / mass * dt;
				position += velocity * dt;
				float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				if(turn > 0) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
			}
			force = acceleration = torque = Vector3.zero;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		/// <summary>Its own object's body, or the nearest parent's.</summary>
		public Rigidbody attachedRigidbody { get {
			for(Transform t = transform; t != null; t = t.parent) {
				Rigidbody r = t.GetComponent<Rigidbody>();
				if(r != null) return r;
			}
			return null;
		} }
	}

	public class SphereCollider : Collider {
		/// <summary>Host-side.</summary>
		public float radius = 0.5f;
		internal float worldRadius { get {
			Vector3 s = transform.lossyScale;
			return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		} }
	}

	public class Collision {
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics {
		static HashSet<Tuple<SphereCollider, SphereCollider>> touching = new HashSet<Tuple<SphereCollider, SphereCollider>>();

		static List<SphereCollider> Spheres() {
			List<SphereCollider> all = new List<SphereCollider>();
			foreach(GameObject g in Engine.scene) {
				all.AddRange(Array.ConvertAll(g.components.FindAll(c => c is SphereCollider).ToArray(), c => (SphereCollider)c));
			}
			return all;
		}

		internal static void Clear() { touching.Clear(); }

		/// <summary>Moves the bodies, then compares each pair of spheres with a body on at least one side.</summary>
		internal static void Step() {
			foreach(GameObject g in Engine.scene) {
				Rigidbody r = g.rigidbody;
				if(r != null) Engine.Run(() => r.Step(Time.deltaTime));
			}
			List<SphereCollider> spheres = Spheres();
			touching.RemoveWhere(p => p.Item1 == null || p.Item2 == null || p.Item1.gameObject.prefab || p.Item2.gameObject.prefab);
			for(int i = 0; i < spheres.Count; i++) {
				for(int j = i + 1; j < spheres.Count; j++) {
					SphereCollider a = spheres[i], b = spheres[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if((ra == null && rb == null) || ra == rb) continue;
					Tuple<SphereCollider, SphereCollider> pair = Tuple.Create(a, b);
					bool overlap = (a.transform.position - b.transform.position).magnitude < a.worldRadius + b.worldRadius;
					bool trigger = a.isTrigger || b.isTrigger;
					if(overlap && touching.Add(pair)) {
						if(trigger) {
							Send(a, ra, "OnTriggerEnter", b);
							Send(b, rb, "OnTriggerEnter", a);
						}
						else {
							Vector3 va = ra == null ? Vector3.zero : ra.velocity, vb = rb == null ? Vector3.zero : rb.velocity;
							Send(a, ra, "OnCollisionEnter", new Collision { relativeVelocity = va - vb });
							Send(b, rb, "OnCollisionEnter", new Collision { relativeVelocity = vb - va });
						}
					}
					else if(!overlap && touching.Remove(pair) && trigger) {
						Send(a, ra, "OnTriggerExit", b);
						Send(b, rb, "OnTriggerExit", a);
					}
				}
			}
		}

		/// <summary>To the collider's object and its body's.</summary>
		static void Send(Collider c, Rigidbody body, string name, object arg) {
			List<GameObject> to = new List<GameObject> { c.gameObject };
			if(body != null && body.gameObject != c.gameObject) to.Add(body.gameObject);
			Engine.Run(() => Engine.Deliver(to, name, arg, SendMessageOptions.DontRequireReceiver));
		}

		/// <summary>Every sphere the unbounded ray enters, triggers too; one holding the origin is not hit.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) {
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach(SphereCollider s in Spheres()) {
				Vector3 toCentre = s.transform.position - origin;
				float r = s.worldRadius, along = Vector3.Dot(toCentre, d);
				float miss2 = Vector3.Dot(toCentre, toCentre) - along * along;
				if(toCentre.magnitude <= r || along < 0 || miss2 > r * r) continue;
				float distance = along - Mathf.Sqrt(r * r - miss2);
				Vector3 point = origin + d * distance;
				hits.Add(new RaycastHit { point = point, normal = (point - s.transform.position).normalized, distance = distance, collider = s });
			}
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return Spheres().FindAll(s => (s.transform.position - position).magnitude < radius + s.worldRadius).ToArray();
		}
	}
}
