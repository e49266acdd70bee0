using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for what Unity's inspector wiring gives a scene: every inspector reference a script
/// declares points at an object. Wire fills each null public or [SerializeField] field of a
/// component whose type is GameObject or a Component with a new child named after the field
/// (the component added, and wired in turn down to a depth limit), and each null Sprite,
/// AudioClip or AnimationClip field with a blank placeholder of that name. Singletons (types with
/// a static instance field) are left alone; a type already present up the parent chain is linked
/// to that component instead of being created again. [HideInInspector] fields, lists, arrays and
/// [Serializable] classes are left to the scene data the builders set.
/// </summary>
public static class Wiring
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static T Wire<T>(T component, int depth = 3, params string[] skip) where T : Component
	{
		// DeclaredOnly returns only each class's own fields, so the base classes are walked too.
		// The walk stops at MonoBehaviour or Component, leaving Unity's own fields alone.
		for (Type k = component.GetType(); k != null && k != typeof(MonoBehaviour) && k != typeof(Component); k = k.BaseType)
		{
			foreach (FieldInfo f in k.GetFields(Fields))
			{
				if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(HideInInspector)) || f.IsDefined(typeof(NonSerializedAttribute)))
					continue;
				// Private fields need [SerializeField]. Because && binds tighter than ||, a name
				// in skip is passed over whatever its visibility.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || Array.IndexOf(skip, f.Name) >= 0)
					continue;
				object current = f.GetValue(component);
				// Unity objects use their overloaded ==, so a destroyed reference counts as empty
				// and gets replaced.
				if (current is UnityEngine.Object o ? o != null : current != null)
					continue;
				object value = Make(component, f.FieldType, f.Name, depth);
				if (value != null)
					f.SetValue(component, value);
			}
		}
		return component;
	}

	static object Make(Component owner, Type type, string name, int depth)
	{
		if (type == typeof(Sprite))
			return new Sprite { name = name };
		if (type == typeof(AudioClip))
			return new AudioClip { name = name };
		if (type == typeof(AnimationClip))
			return new AnimationClip { name = name };
		if (type == typeof(GameObject))
			return Child(owner.transform, name);
		// Abstract types cannot be added, and singletons (a static instance field of their own
		// type) are left for their own scripts.
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || IsSingleton(type))
			return null;
		// Transforms always go on a new child, because the parent search below would only find the
		// owner's own.
		if (typeof(Transform).IsAssignableFrom(type))
			return Child(owner.transform, name).AddComponent(type);

		// The search starts at the owner itself, so a field of the owner's own type links back to
		// the owner.
		for (Transform t = owner.transform; t != null; t = t.parent)
		{
			Component up = t.gameObject.GetComponent(type);
			if (up != null)
				return up;
		}

		// Each level of nesting lowers depth by one; at zero, Add only adds the component and does
		// not wire it.
		return Add(Child(owner.transform, name), type, depth - 1);
	}

	static bool IsSingleton(Type type)
	{
		FieldInfo f = type.GetField("instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		return f != null && f.FieldType == type;
	}

	/// <summary>
	/// A new child of parent, as the scene's hierarchy would have it.
	/// </summary>
	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Components the scripts look up beside themselves with GetComponent, which their objects in
	/// the scenes carry: a button draws with an Image, a localized label writes to a Text and the
	/// thrown objects fly with a ParabolicMove.
	/// </summary>
	static readonly (Type script, Type beside)[] Companions =
	{
		(typeof(Selectable), typeof(Image)),
		(typeof(LocalizedAsset), typeof(Text)),
		(typeof(ThrowableObject), typeof(ParabolicMove)),
		(typeof(VisorEject), typeof(ParabolicMove)),
	};

	/// <summary>
	/// Adds the component to the object, with its companions, and wires it.
	/// </summary>
	public static Component Add(GameObject go, Type type, int depth = 3, params string[] skip)
	{
		// Companions go on first, so a script woken by AddComponent on an active object already
		// finds them.
		foreach (var (script, beside) in Companions)
			if (script.IsAssignableFrom(type) && go.GetComponent(beside) == null)
				go.AddComponent(beside);
		// A component already on the object is reused, so adding the same type twice returns the
		// same one.
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		// Components from MonoBehaviour's own assembly are never wired.
		if (depth > 0 && c is MonoBehaviour && c.GetType().Assembly != typeof(MonoBehaviour).Assembly)
			Wire(c, depth, skip);
		return c;
	}

	public static T Add<T>(GameObject go, int depth = 3, params string[] skip) where T : Component
	{
		return (T)Add(go, typeof(T), depth, skip);
	}
}
