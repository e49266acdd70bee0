// Not part of Unity: the stand-in's own host hooks (frame loop, reset, scene builders), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameTime = 1f / 60f;
		public static SystemLanguage Language = DefaultLanguage();
		public static string Version = "1.0";
		public static bool Quiet;
		public static List<string> Log { get; } = new List<string>();
		public static List<(Vector3 from, Vector3 to, Color color)> GizmoLines { get; } = new List<(Vector3, Vector3, Color)>();
		public static string ActiveScene { get; private set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingScene;
		internal static int frame;
		internal static Touch[] nextTouches = new Touch[0];
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static SystemLanguage DefaultLanguage() => CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" ? SystemLanguage.Spanish : SystemLanguage.English;

		public static void Reset(string prefsPath = null)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.tr.par is null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); loads.Clear();
			pendingScene = null;
			ActiveScene = null;
			frame = 0;
			Time.Reset();
			nextTouches = Input.current = new Touch[0];
			SetScreen(1920, 1080);
			Language = DefaultLanguage();
			Version = "1.0";
			Application.targetFrameRate = -1;
			AudioListener.pause = false;
			Random.InitState(Environment.TickCount);
			Log.Clear();
			GizmoLines.Clear();
			PlayerPrefs.Open(prefsPath ?? Path.GetTempFileName());
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; }
		public static void SetTouches(params Touch[] touches) => nextTouches = touches;

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		public static bool StepUntil(Func<bool> done, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		public static void StepSeconds(float unscaledSeconds) => Step((int)Math.Ceiling(unscaledSeconds / FrameTime - 1e-3));

		static void Frame()
		{
			frame++;
			Time.Advance(FrameTime);
			Input.current = nextTouches;
			nextTouches = new Touch[0];
			// Progress climbs a fixed 0.3 per frame and holds at 0.9 until activation, while
			// Unity's progress follows the real loading work.
			foreach (AsyncOperation op in loads) op.progress = Math.Min(0.9f, op.progress + 0.3f);
			Behaviour[] snap = behaviours.ToArray();
			foreach (Behaviour b in snap)
				if (b is MonoBehaviour m && m.isOn && !m.started && !m.destroyed)
				{
					m.started = true;
					Send(m, "Start");
				}
			foreach (Touch t in Input.current)
				if (t.phase == TouchPhase.Began) MouseDown(t.position);
			// Legacy animations tick inside this same pass, in list order among the scripts'
			// Update calls, whereas Unity samples animation after every Update; this loop sends
			// neither FixedUpdate nor LateUpdate.
			foreach (Behaviour b in snap)
			{
				if (b.destroyed || !b.isActiveAndEnabled) continue;
				if (b is MonoBehaviour m) { if (m.started && m.isOn) Send(m, "Update"); }
				else if (b is Animation a) a.Tick();
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready) c.Resume();
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame) c.Resume();
			for (int i = 0; i < destroys.Count; i++)
				if (destroys[i].time <= Time.time)
				{
					Object o = destroys[i].obj;
					destroys.RemoveAt(i--);
					DestroyNow(o);
				}
			foreach (AsyncOperation op in loads.ToArray())
				if (op.allowSceneActivation && op.progress >= 0.9f)
				{
					loads.Remove(op);
					LoadNow(op.scene);
					op.progress = 1f;
					op.isDone = true;
				}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadNow(s);
			}
			Input.current = new Touch[0];
		}

		// A touch that begins is a click: OnMouseDown goes to the scripts of the object whose collider is under it.
		static void MouseDown(Vector2 at)
		{
			Camera cam = Camera.main;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(at), out RaycastHit hit, float.PositiveInfinity, cam.cullingMask & Physics.DefaultRaycastLayers))
				foreach (Component c in hit.collider.gameObject.comps.ToArray())
					if (c is MonoBehaviour mb && mb.isOn) Send(mb, "OnMouseDown");
		}

		static void LoadNow(string name)
		{
			// Root objects are destroyed before the name is checked, so an unknown scene leaves an
			// empty world with ActiveScene set to that name, while Unity refuses such a load and
			// keeps the current scene.
			foreach (GameObject g in objects.ToArray())
				if (g.tr.par is null && !g.keep) DestroyNow(g);
			ActiveScene = name;
			if (scenes.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
		}

		// Messages: the most derived declaration of a parameterless method wins, whatever its visibility.
		internal static void Send(MonoBehaviour mb, string name)
		{
			Type t = mb.GetType();
			if (!methods.TryGetValue((t, name), out MethodInfo m))
			{
				for (Type k = t; k != null && m == null; k = k.BaseType)
					m = k.GetMethod(name, Declared, null, Type.EmptyTypes, null);
				methods[(t, name)] = m;
			}
			if (m == null) return;
			try
			{
				if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			Refresh(mb);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			bool on = mb.awoken && mb.isEnabled && !mb.destroyed && mb.go.activeInHierarchy;
			if (on == mb.isOn) return;
			mb.isOn = on;
			Send(mb, on ? "OnEnable" : "OnDisable");
		}

		internal static void Propagate(GameObject go, bool on)
		{
			foreach (Component c in go.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					if (!on) { Refresh(mb); mb.StopAllCoroutines(); }
					else if (go.activeInHierarchy) Wake(mb);
				}
			foreach (Transform k in go.tr.kids.ToArray())
				if (k.go.active) Propagate(k.go, on);
		}

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			if (o is GameObject g)
			{
				bool was = g.activeInHierarchy;
				g.active = false;
				if (was) Propagate(g, false);
				Kill(g);
				g.tr.par?.kids.Remove(g.tr);
			}
			else if (o is MonoBehaviour mb)
			{
				mb.isEnabled = false;
				Refresh(mb);
				mb.StopAllCoroutines();
				Remove(mb);
			}
			else if (o is Component c && !(c is Transform)) Remove(c);
			else if (!(o is Component)) o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (Transform k in g.tr.kids.ToArray()) Kill(k.go);
			foreach (Component c in g.comps.ToArray()) Remove(c);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void Remove(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
			c.destroyed = true;
			c.go.comps.Remove(c);
			if (c is Behaviour b) behaviours.Remove(b);
		}

		// Unity's deserializer leaves no serialized list, array or [Serializable] class field null.
		internal static void Fill(object obj, Type type, Type stop, int depth)
		{
			if (depth > 7) return;
			for (Type k = type; k != null && k != stop && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
				{
					if (!Serialized(f)) continue;
					Type ft = f.FieldType;
					object cur = f.GetValue(obj);
					if (ft.IsValueType)
					{
						if (GameType(ft) && !ft.IsPrimitive && !ft.IsEnum)
						{
							Fill(cur, ft, null, depth + 1);
							f.SetValue(obj, cur);
						}
					}
					else if (cur != null) { if (PlainSerializable(ft)) Fill(cur, ft, null, depth + 1); }
					else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
					else if (IsList(ft)) f.SetValue(obj, Activator.CreateInstance(ft));
					else if (PlainSerializable(ft)) f.SetValue(obj, New(ft, depth + 1));
				}
		}

		static object New(Type t, int depth)
		{
			object o = Activator.CreateInstance(t, true);
			Fill(o, t, null, depth);
			return o;
		}

		static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		static bool GameType(Type t) => t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool PlainSerializable(Type t) => t.IsClass && !t.IsAbstract && GameType(t) && t.IsDefined(typeof(SerializableAttribute), false)
			&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

		static bool Copyable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (IsList(t)) return Copyable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t) || PlainSerializable(t);
		}

		// Instantiate: copies the whole tree; references inside it point at the copies, the rest stay.
		internal static T Clone<T>(T original, Transform parent) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src is null)
			{
				Object copy = original.Shallow();
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject root = CopyTree(src, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			if (parent is null)
			{
				root.tr.lp = src.tr.position;
				root.tr.lr = src.tr.rotation;
			}
			else
			{
				root.tr.par = parent;
				parent.kids.Add(root.tr);
			}
			foreach (var (_, to) in pairs)
				if (to is Behaviour b) behaviours.Add(b);
			if (root.activeInHierarchy) Propagate(root, true);
			return original is GameObject ? (T)(object)root : (T)map[original];
		}

		static GameObject CopyTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name) { active = s.active, layer = s.layer, tag = s.tag };
			if (s.tr.GetType() != typeof(Transform)) g.AddComponent(s.tr.GetType());
			map[s] = g;
			map[s.tr] = g.tr;
			pairs.Add((s.tr, g.tr));
			foreach (Component c in s.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform k in s.tr.kids)
			{
				GameObject kg = CopyTree(k.go, map, pairs);
				kg.tr.par = g.tr;
				g.tr.kids.Add(kg.tr);
			}
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type k = from.GetType(); k != typeof(Component); k = k.BaseType)
			{
				if (k == typeof(MonoBehaviour)) continue;
				bool stub = k.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in k.GetFields(Declared))
					if (k == typeof(Transform) ? f.Name is "lp" or "lr" or "ls" : stub ? !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) : Serialized(f) && Copyable(f.FieldType))
						f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0));
			}
		}

		static object Copy(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (v == null) return declared.IsArray ? Array.CreateInstance(declared.GetElementType(), 0) : IsList(declared) ? Activator.CreateInstance(declared) : PlainSerializable(declared) ? New(declared, 1) : null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is string || v is Delegate) return v;
			if (v is UnityEvent) return Activator.CreateInstance(v.GetType());
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
				return n;
			}
			if (IsList(t))
			{
				Type et = t.GetGenericArguments()[0];
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Copy(e, et, map, depth + 1));
				return n;
			}
			if (t.IsValueType && !GameType(t)) return v;
			object c = t.IsValueType ? v : Activator.CreateInstance(t, true);
			for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if (GameType(k) ? Serialized(f) && Copyable(f.FieldType) : !f.IsStatic)
						f.SetValue(c, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
			return c;
		}
	}
}
