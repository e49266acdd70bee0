// Stand-in for UnityEngine.GameObject (Unity engine), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool active = true, keep;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform { go = this };
			comps.Add(tr);
			EngineHost.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => tr;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.par is null || tr.par.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) EngineHost.Propagate(this, !was);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
				if (c is T t && !c.destroyed) return t;
			return default;
		}

		public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

		public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();


		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(tr, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return;
			list.AddRange(t.go.GetComponents<T>());
			foreach (Transform c in t.kids) Collect(c, list, includeInactive);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(tr)) tr.Become((Transform)Activator.CreateInstance(type, true));
				return tr;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb)
			{
				EngineHost.Fill(mb, type, typeof(MonoBehaviour), 0);
				EngineHost.behaviours.Add(mb);
				if (activeInHierarchy) EngineHost.Wake(mb);
			}
			else if (c is Behaviour b) EngineHost.behaviours.Add(b);
			return c;
		}

		/// <summary>
		/// The name is matched whole, so a path with slashes finds nothing here, unlike Unity,
		/// which follows such a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => EngineHost.objects.FirstOrDefault(g => g.name == name && !g.destroyed && g.activeInHierarchy);
	}
}
