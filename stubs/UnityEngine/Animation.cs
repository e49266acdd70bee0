// Stand-in for the legacy UnityEngine.Animation, AnimationState, AnimationClip, AnimationEvent and WrapMode (Unity engine), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		AnimationEvent[] evts = new AnimationEvent[0];

		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get => (AnimationEvent[])evts.Clone(); set => evts = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); }

		// As in Unity, the clip keeps a copy: a later change to evt does not reach it.
		public void AddEvent(AnimationEvent evt)
		{
			Array.Resize(ref evts, evts.Length + 1);
			evts[evts.Length - 1] = new AnimationEvent { functionName = evt.functionName, time = evt.time };
		}

		internal AnimationEvent[] raw => evts;
	}

	public sealed class AnimationState
	{
		internal bool playing, fresh;

		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] => states.Find(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName });
		}

		public bool isPlaying => states.Exists(s => s.playing);

		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) return false;
			foreach (AnimationState s in states)
				if (s != st) s.playing = false;
			if (!st.playing)
			{
				st.playing = st.fresh = true;
				st.time = 0f;
			}
			return true;
		}

		/// <summary>
		/// fadeLength is ignored and the switch is instant here, unlike Unity, which blends the new
		/// clip in over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);

		public void Stop()
		{
			foreach (AnimationState s in states) s.playing = false;
		}

		internal void Tick()
		{
			AnimationState st = states.Find(s => s.playing);
			if (st == null) return;
			WrapMode mode = st.clip.wrapMode;
			bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
			float len = Math.Max(st.clip.length, 1E-04f), t0 = st.time, t1 = t0 + Time.deltaTime * st.speed;
			if (!loop) t1 = Math.Min(t1, len);
			for (int k = (int)Math.Floor(t0 / len); k <= (int)Math.Floor(t1 / len); k++)
				foreach (AnimationEvent e in st.clip.raw)
				{
					float at = k * len + e.time;
					if ((at > t0 || (st.fresh && at == t0)) && at <= t1 && (loop || k == 0)) Fire(e.functionName);
				}
			st.fresh = false;
			st.time = t1;
			if (!loop && t1 >= len && mode != WrapMode.ClampForever)
			{
				st.playing = false;
				st.time = 0f;
			}
		}

		void Fire(string functionName)
		{
			// A handler that no script declares is skipped without a word, unlike Unity, which
			// logs that the AnimationEvent has no receiver.
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) EngineHost.Send(mb, functionName);
		}
	}
}
