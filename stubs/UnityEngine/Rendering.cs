// Stand-in for UnityEngine's Sprite, Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, ParticleSystem, Camera and Gizmos (Unity engine), written for this project.
using System;

namespace UnityEngine
{
	public sealed class Sprite : Object { }

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool instanced;

		public bool enabled { get; set; } = true;

		// Reading or assigning .material gives this renderer its own copy, as Unity does.
		public Material material
		{
			get
			{
				if (!instanced && shared != null) Own(shared);
				return shared;
			}
			set { if (value == null) shared = null; else Own(value); }
		}

		void Own(Material m)
		{
			shared = new Material(m) { name = m.name + " (Instance)" };
			instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public bool useWorldSpace = true;
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public sealed class ParticleSystem : Component
	{
		bool playing, emitting = true;

		public struct EmissionModule
		{
			internal ParticleSystem ps;
			public bool enabled { get => ps.emitting; set => ps.emitting = value; }
		}

		public EmissionModule emission => new EmissionModule { ps = this };
		public bool isPlaying => playing;

		public void Play(bool withChildren = true) => Set(true, withChildren);
		/// <summary>
		/// stopBehavior is ignored, so nothing is cleared, unlike Unity.
		/// </summary>
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => Set(false, withChildren);

		void Set(bool on, bool withChildren)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) ps.playing = on;
		}
	}

	public sealed class Camera : Behaviour
	{
		public int cullingMask = -1;
		public float orthographicSize = 5f;

		/// <summary>
		/// With no enabled camera tagged MainCamera this gives the first enabled one, where Unity
		/// gives null.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject g in EngineHost.objects)
				{
					Camera c = g.activeInHierarchy ? g.GetComponent<Camera>() : null;
					if (c == null || !c.enabled) continue;
					if (g.tag == "MainCamera") return c;
					first ??= c;
				}
				return first;
			}
		}

		// A plain orthographic view: the camera's right/up span 2*size*aspect by 2*size, centred at 0.5.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
		}

		// The same view backwards: the ray through a screen point goes straight ahead from the camera's plane.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float aspect = (float)Screen.width / Screen.height;
			Vector3 p = new Vector3((pos.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, (pos.y / Screen.height - 0.5f) * 2f * orthographicSize, 0f);
			return new Ray(transform.position + transform.rotation * p, transform.rotation * Vector3.forward);
		}
	}

	// Editor-only drawing: nothing is drawn, the lines are kept in EngineHost.GizmoLines.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) => EngineHost.GizmoLines.Add((from, to, color));
	}
}
