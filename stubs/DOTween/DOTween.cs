// Stand-in for DG.Tweening.DOTween and the settings/control extensions (DOTween library), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;

		public static void Init()
		{
			EnsureDriver();
		}

		// The driver lives on a hidden object kept across scene loads; when the engine has been
		// reset it is gone, and the tweens of the old world go with it.
		static void EnsureDriver()
		{
			if (driver == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenComponent>();
			}
		}

		internal static Tweener To(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
		{
			EnsureDriver();
			Tweener tweener = new Tweener(target, duration, startup, apply);
			tweens.Add(tweener);
			return tweener;
		}
	}

	class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			foreach (Tween tween in DOTween.tweens.ToArray())
			{
				if (!tween.active || !tween.playing)
					continue;
				// Like DOTween's safe mode: a tween whose update or callback throws is logged and
				// killed, and the other tweens go on.
				try
				{
					tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				catch (Exception e)
				{
					tween.active = false;
					Debug.LogException(e);
				}
			}
			DOTween.tweens.RemoveAll(tween => !tween.active);
		}
	}

	/// <summary>
	/// These setters throw on a null tween, whereas DOTween's return the tween unchanged when it is
	/// null or inactive.
	/// </summary>
	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		// loops is the number of cycles; -1 repeats forever.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		// true runs the tween on unscaled time, so it keeps moving while Time.timeScale is 0.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	// As in DOTween, controlling a null or dead tween does nothing.
	public static class TweenExtensions
	{
		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null)
				t.playing = false;
			return t;
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active)
				return;
			if (complete)
				t.Complete();
			t.active = false;
		}
	}
}
