// Stand-in for UnityEngine.Object, Component and Behaviour (Unity engine), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }

		internal Object Shallow() => (Object)MemberwiseClone();
		internal static bool Alive(Object o) => !(o is null) && !o.destroyed;

		public static bool operator ==(Object x, Object y) => x is null ? !Alive(y) : y is null ? !Alive(x) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => Alive(exists);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj, float t = 0f)
		{
			if (!(obj is null)) EngineHost.destroys.Add((obj, Time.time + t));
		}


		/// <summary>
		/// Any object is marked to keep here, whether or not it has a parent; Unity applies
		/// DontDestroyOnLoad only to root objects and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!(go is null)) go.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => EngineHost.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineHost.Clone(original, parent);
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set { isEnabled = value; if (this is MonoBehaviour mb) EngineHost.Refresh(mb); }
		}

		public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
	}
}
