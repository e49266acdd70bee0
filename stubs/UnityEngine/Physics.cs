// Stand-in for UnityEngine's colliders, Physics and LayerMask (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public Vector3 center;

		// The distance along the ray to where it enters the shape (0 from inside), or -1 for a miss.
		internal abstract float Hit(Ray ray);
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// The slabs of the box in its own axes, scaled as the object is.
		internal override float Hit(Ray ray)
		{
			Quaternion back = Quaternion.Inverse(transform.rotation);
			Vector3 o = back * (ray.origin - transform.position), d = back * ray.direction, s = transform.lossyScale;
			float[] from = { o.x - center.x * s.x, o.y - center.y * s.y, o.z - center.z * s.z }, dir = { d.x, d.y, d.z };
			float[] half = { System.Math.Abs(size.x * s.x) / 2f, System.Math.Abs(size.y * s.y) / 2f, System.Math.Abs(size.z * s.z) / 2f };
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(dir[i]) < 1E-06f)
				{
					if (System.Math.Abs(from[i]) > half[i]) return -1f;
					continue;
				}
				float a = (-half[i] - from[i]) / dir[i], b = (half[i] - from[i]) / dir[i];
				near = Mathf.Max(near, Mathf.Min(a, b));
				far = Mathf.Min(far, Mathf.Max(a, b));
			}
			return near <= far ? near : -1f;
		}
	}

	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override float Hit(Ray ray)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + transform.rotation * Vector3.Scale(center, s) - ray.origin;
			float r = radius * Mathf.Max(System.Math.Abs(s.x), Mathf.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
			float along = Vector3.Dot(c, ray.direction), q = along * along - c.sqrMagnitude + r * r;
			if (q < 0f || along + Mathf.Sqrt(q) < 0f) return -1f;
			return Mathf.Max(0f, along - Mathf.Sqrt(q));
		}
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public float distance { get; set; }
		public Vector3 point { get; set; }
		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			var hits = new List<Collider>();
			// Only each object's transform position is tested against the radius, and every
			// enabled collider of a matching object is returned; Unity tests the colliders'
			// shapes, so a large collider whose centre lies outside the sphere is found by Unity
			// but not here.
			foreach (GameObject g in EngineHost.objects)
				if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0 && Vector3.Distance(g.transform.position, position) <= radius)
					foreach (Collider c in g.GetComponents<Collider>())
						if (c.enabled) hits.Add(c);
			return hits.ToArray();
		}

		// The nearest enabled collider of an active object on the mask's layers that the ray meets.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			float best = maxDistance;
			foreach (GameObject g in EngineHost.objects)
				if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
					foreach (Collider c in g.GetComponents<Collider>())
					{
						// Hit gives 0 when the ray starts inside a shape, so such a collider is
						// reported here; Unity's Raycast does not detect colliders that contain
						// the ray's origin.
						float d = c.enabled ? c.Hit(ray) : -1f;
						if (d >= 0f && d <= best)
						{
							best = d;
							hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
						}
					}
			return hitInfo.collider != null;
		}
	}

	public struct LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HitNormal", "HitCritical", "HitHalf", "HitShield" };

		public int value;

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(layers, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
				if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
			return mask;
		}

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
	}
}
