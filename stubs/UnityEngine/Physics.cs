// Stand-in for the Unity engine: rigidbodies, colliders, joints, collisions, layers and raycasts; no simulation, raycasts test the colliders' bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public struct LayerMask
	{
		// Unity's built-in layers; a project layer gets the next free user layer when first named.
		private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public int value;

		public static int NameToLayer(string layerName)
		{
			int layer;
			if (!_layers.TryGetValue(layerName, out layer))
			{
				// An unknown name gets a fresh layer here, the first being 8 with the five
				// built-ins. Unity returns -1 for any name not set up in the project.
				layer = _layers.Count + 3;
				if (layer > 31)
					return -1;
				_layers[layerName] = layer;
			}
			return layer;
		}

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
	}

	public static class Physics
	{
		private const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		// The nearest enabled collider on an active object whose layer is in the mask and whose
		// bounds the ray enters within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				float distance;
				if (RayHitsBox(ray, collider.bounds, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
				{
					found = true;
					hitInfo.collider = collider;
					hitInfo.distance = distance;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return found;
		}

		// Slab test; a ray that starts inside the box does not hit it, as in the engine's 3-D raycast.
		private static bool RayHitsBox(Ray ray, Bounds box, out float distance)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 min = box.min, max = box.max;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
				float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
				float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
				float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				near = Mathf.Max(near, t1);
				far = Mathf.Min(far, t2);
				if (near > far)
				{
					distance = 0f;
					return false;
				}
			}
			distance = near;
			return near >= 0f;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// A collider with no shape of its own covers the unit cube of its transform.
		public virtual Bounds bounds => BoxBounds(Vector3.zero, Vector3.one);

		// World-space box around a local box, through the transform's position, rotation and lossy scale.
		protected Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			Vector3 half = Vector3.Scale(size, scale) * 0.5f;
			Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
			Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
			Vector3 az = rotation * new Vector3(0f, 0f, half.z);
			Vector3 extents = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(t.position + rotation * Vector3.Scale(center, scale), extents * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds => BoxBounds(center, size);
	}

	public class Collider2D : Behaviour
	{
		public PhysicsMaterial2D sharedMaterial;
	}

	public class PhysicsMaterial2D : Object { }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;

		public void AddForce(Vector3 force) { }
		public void AddTorque(Vector3 torque) { }
	}

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
		public Vector2 velocity;
		public float angularVelocity;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public float mass = 1f;

		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public void AddForce(Vector2 force) { }
		public void AddTorque(float torque) { }
	}

	public struct JointAngleLimits2D
	{
		public float min;
		public float max;
	}

	public struct JointMotor2D
	{
		public float motorSpeed;
		public float maxMotorTorque;
	}

	public class Joint2D : Behaviour { }

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 connectedAnchor;
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
		public bool useMotor;
		public bool useLimits;
		public JointMotor2D motor;
		public JointAngleLimits2D limits;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	// Built by whoever sends OnCollisionEnter: the other object's collider and the contact data.
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Vector3 relativeVelocity;

		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}

	public class Collision2D
	{
		public Collider2D collider;

		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}
}
