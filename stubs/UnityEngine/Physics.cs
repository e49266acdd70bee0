// Stand-in for UnityEngine's Collider, Physics and LayerMask (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			var hits = new List<Collider>();
			foreach (GameObject g in EngineHost.objects)
				if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0 && Vector3.Distance(g.transform.position, position) <= radius)
					foreach (Collider c in g.GetComponents<Collider>())
						if (c.enabled) hits.Add(c);
			return hits.ToArray();
		}
	}

	public struct LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HitNormal", "HitCritical", "HitHalf", "HitShield" };

		public int value;

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(layers, layerName);

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
	}
}
