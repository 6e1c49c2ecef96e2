// Plain stand-in for Unity's physics (not Unity's code). A non-kinematic Rigidbody moves by its
// velocity each fixed step, slowed by its drag. There is no gravity and there are no collisions:
// contacts are handed in by whoever would detect them (OnTriggerEnter/Exit sent as messages).
// Physics.Raycast tests the rays against each enabled collider's bounding sphere.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationZ = 64 }

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public float drag;

		/// <summary>The mass is 1: a force and an acceleration act over the step, an impulse and a velocity change at once.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.deltaTime : force;
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }

		internal void Step(float deltaTime)
		{
			if (isKinematic) return;
			velocity = velocity * Math.Max(0f, 1f - drag * deltaTime);
			transform.position += velocity * deltaTime;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		/// <summary>The bounding sphere's radius, about the transform's position.</summary>
		public float radius = 0.5f;
	}

	public class SphereCollider : Collider { }
	public class CapsuleCollider : Collider { }

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider on an active object whose sphere the ray enters within the distance.
		/// A collider that holds the ray's origin is not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled))
			{
				Vector3 center = c.transform.position;
				double ox = ray.origin.x - center.x, oy = ray.origin.y - center.y, oz = ray.origin.z - center.z;
				double b = ox * ray.direction.x + oy * ray.direction.y + oz * ray.direction.z;
				double outside = ox * ox + oy * oy + oz * oz - (double)c.radius * c.radius;
				double disc = b * b - outside;
				if (outside <= 0 || disc < 0) continue;
				double t = -b - Math.Sqrt(disc);
				if (t < 0 || t > distance || t >= hitInfo.distance) continue;
				Vector3 point = ray.origin + ray.direction * (float)t;
				hitInfo = new RaycastHit { point = point, normal = (point - center).normalized, distance = (float)t, collider = c };
			}
			return hitInfo.collider != null;
		}
	}
}
