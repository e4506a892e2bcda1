// Stand-in for Unity's physics: axis-aligned boxes around each collider, Unity's default gravity,
// push-out along the shallowest axis, contact and trigger messages, and rays against the boxes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					var body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

		/// <summary>The world-space box around this collider's local box.</summary>
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c, s;
			LocalBox(out c, out s);
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				var corner = c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				var p = transform.TransformPoint(corner);
				for (int k = 0; k < 3; k++) {
					min[k] = Math.Min(min[k], p[k]);
					max[k] = Math.Max(max[k], p[k]);
				}
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Vector3 min, max;
			Bounds(out min, out max);
			float near = 0, far = distance;
			int axis = -1;
			for (int k = 0; k < 3; k++) {
				float o = ray.origin[k], d = ray.direction[k];
				// A ray that starts inside the box does not hit it, as in Unity.
				if (Math.Abs(d) < 1e-8f) {
					if (o < min[k] || o > max[k])
						return false;
					continue;
				}
				float t1 = (min[k] - o) / d, t2 = (max[k] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; axis = k; }
				far = Math.Min(far, t2);
				if (near > far)
					return false;
			}
			if (axis < 0)
				return false;
			var normal = Vector3.zero;
			normal[axis] = ray.direction[axis] > 0 ? -1 : 1;
			hit = new RaycastHit { point = ray.GetPoint(near), distance = near, normal = normal, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		/// <summary>
		/// The box always stands along local Y because this stub has no direction field, unlike
		/// Unity's capsule, which can lie along X or Z.
		/// </summary>
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); }
	}

	/// <summary>Its box is the unit box around the transform; mesh shapes are not modelled.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public bool isKinematic;
		public bool detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		internal bool moved;

		public void MovePosition(Vector3 position)
		{
			// The transform moves at once here, while Unity applies MovePosition during the next
			// physics step.
			moved = true;
			velocity = (position - transform.position) / Time.fixedDeltaTime;
			transform.position = position;
		}

		public void MoveRotation(Quaternion rotation)
		{
			float angle;
			Vector3 axis;
			moved = true;
			(rotation * Quaternion.Inverse(transform.rotation)).ToAngleAxis(out angle, out axis);
			angularVelocity = axis * (angle * Mathf.Deg2Rad / Time.fixedDeltaTime);
			transform.rotation = rotation;
		}

		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode) {
			case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
			case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
			case ForceMode.Impulse: return v / mass;
			default: return v;
			}
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
		}

		/// <summary>
		/// Empty, since bodies never sleep in this stub, unlike Unity.
		/// </summary>
		public void WakeUp() { }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision : IEnumerable
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public IEnumerator GetEnumerator() { return contacts.GetEnumerator(); }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), Collision> touching = new Dictionary<(Collider, Collider), Collision>();
		static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			var hits = new List<RaycastHit>();
			var ray = new Ray(origin, direction);
			foreach (var c in Colliders()) {
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance))
					hits.Add(hit);
			}
			return hits.ToArray();
		}

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
			inside.Clear();
		}

		static List<Collider> Colliders() { return Host.Live<Collider>().FindAll(c => c.enabled); }

		static bool Solid(Collider c)
		{
			var body = c.attachedRigidbody;
			return !c.isTrigger && (body == null || body.detectCollisions);
		}

		static bool Dynamic(Rigidbody body) { return body != null && !body.isKinematic; }

		/// <summary>Overlap depth along the shallowest axis, with the normal pointing from b toward a.</summary>
		static float Overlap(Collider a, Collider b, out Vector3 normal, out Vector3 point)
		{
			Vector3 amin, amax, bmin, bmax;
			a.Bounds(out amin, out amax);
			b.Bounds(out bmin, out bmax);
			float depth = float.MaxValue;
			normal = Vector3.zero;
			point = Vector3.zero;
			for (int k = 0; k < 3; k++) {
				float up = bmax[k] - amin[k], down = amax[k] - bmin[k];
				float d = Math.Min(up, down);
				if (d < depth) {
					depth = d;
					normal = Vector3.zero;
					normal[k] = up < down ? 1 : -1;
				}
			}
			Vector3 centre = (amin + amax) * 0.5f;
			for (int k = 0; k < 3; k++)
				point[k] = normal[k] > 0 ? bmax[k] : normal[k] < 0 ? bmin[k] : Mathf.Clamp(centre[k], bmin[k], bmax[k]);
			return depth;
		}

		internal static void Step(float dt)
		{
			var colliders = Colliders();
			foreach (var body in Host.Live<Rigidbody>()) {
				if (Dynamic(body)) {
					// Every non-kinematic body falls because this stub has no useGravity flag as
					// Unity does, and neither drag nor angular drag slows it.
					body.velocity += gravity * dt;
					body.transform.position += body.velocity * dt;
					float w = body.angularVelocity.magnitude;
					if (w > 0)
						body.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
				}
				// A kinematic body keeps the velocity of a move only for the step it was moved in.
				else if (!body.moved)
					body.velocity = body.angularVelocity = Vector3.zero;
				body.moved = false;
			}

			var nowTouching = new Dictionary<(Collider, Collider), Collision>();
			var nowInside = new HashSet<(Collider, Collider)>();
			var stops = new List<(Rigidbody, Vector3)>();
			for (int i = 0; i < colliders.Count; i++) {
				var a = colliders[i];
				var abody = a.attachedRigidbody;
				for (int j = 0; j < colliders.Count; j++) {
					var b = colliders[j];
					var bbody = b.attachedRigidbody;
					if (a == b || (abody != null && abody == bbody) || ignored.Contains((a, b)))
						continue;
					Vector3 normal, point;
					if (a.isTrigger || b.isTrigger) {
						// Each pair once, and only where a rigidbody takes part.
						if (i < j && (abody != null || bbody != null)
							&& Overlap(a, b, out normal, out point) > 0)
							nowInside.Add((a, b));
						continue;
					}
					if (!Dynamic(abody) || !Solid(a) || !Solid(b) || nowTouching.ContainsKey((b, a)))
						continue;
					float depth = Overlap(a, b, out normal, out point);
					if (depth < -1e-4f)
						continue;
					if (depth > 0)
						abody.transform.position += normal * depth;
					var relative = abody.velocity - (bbody != null ? bbody.velocity : Vector3.zero);
					nowTouching[(a, b)] = new Collision { collider = b, relativeVelocity = relative,
						contacts = new[] { new ContactPoint { point = point, normal = normal } } };
					stops.Add((abody, normal));
					if (Dynamic(bbody))
						stops.Add((bbody, -normal));
				}
			}

			foreach (var pair in nowTouching) {
				var ab = pair.Value;
				var c = ab.contacts[0];
				var ba = new Collision { collider = pair.Key.Item1, relativeVelocity = -ab.relativeVelocity,
					contacts = new[] { new ContactPoint { point = c.point, normal = -c.normal } } };
				string message = touching.ContainsKey(pair.Key) ? "OnCollisionStay" : "OnCollisionEnter";
				Send(pair.Key.Item1, message, ab);
				Send(pair.Key.Item2, message, ba);
			}
			foreach (var pair in touching)
				if (!nowTouching.ContainsKey(pair.Key)) {
					Send(pair.Key.Item1, "OnCollisionExit", pair.Value);
					Send(pair.Key.Item2, "OnCollisionExit", new Collision { collider = pair.Key.Item1, contacts = new ContactPoint[0] });
				}
			touching = nowTouching;

			foreach (var pair in nowInside) {
				string message = inside.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Item1, message, pair.Item2);
				Send(pair.Item2, message, pair.Item1);
			}
			foreach (var pair in inside)
				if (!nowInside.Contains(pair)) {
					Send(pair.Item1, "OnTriggerExit", pair.Item2);
					Send(pair.Item2, "OnTriggerExit", pair.Item1);
				}
			inside = nowInside;

			// Velocity into a surface is cancelled after the contacts are reported, so they carry the
			// speed of the impact.
			foreach (var stop in stops) {
				// Only the velocity along the normal is removed, with no friction, bounce or
				// sharing by mass, unlike Unity, which applies friction from physics materials and
				// resolves contacts by mass.
				float into = Vector3.Dot(stop.Item1.velocity, stop.Item2);
				if (into < 0)
					stop.Item1.velocity -= stop.Item2 * into;
			}
		}

		static void Send(Collider to, string message, object value)
		{
			if (to.destroyed || to.gameObject.destroyed)
				return;
			to.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			var body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
				body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
