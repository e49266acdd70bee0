// Stand-in for DG.Tweening's Tween, Tweener, Ease, LoopType and TweenCallback (DOTween library), written for this project.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// Only six of DOTween's eases exist here; DOTween's Ease also has Linear and the Sine, Cubic,
	/// Elastic and other families.
	/// </summary>
	public delegate void TweenCallback();

	public enum Ease
	{
		OutQuad,
		InOutQuad,
		InBack,
		OutBack,
		InOutExpo,
		OutBounce
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public abstract class Tween
	{
		/// <summary>
		/// This target is a UnityEngine.Object, whereas DOTween's Tween.target is a plain object.
		/// </summary>
		internal UnityEngine.Object target;
		internal float duration;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal bool isIndependentUpdate;
		internal TweenCallback onComplete;
		internal bool active = true;
		internal bool playing = true;

		float elapsed;
		bool started;
		readonly Action startup;
		readonly Action<float> apply;

		protected Tween(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
			this.apply = apply;
		}

		internal void Advance(float deltaTime)
		{
			// A tween whose target was destroyed stops quietly.
			if (target == null)
			{
				active = false;
				return;
			}
			elapsed += deltaTime;
			if (elapsed < delay)
				return;
			StartUp();
			float time = elapsed - delay;
			if (duration <= 0f || (loops != -1 && time >= duration * loops))
			{
				Complete();
				return;
			}
			int loop = (int)(time / duration);
			Apply(loop, time / duration - loop);
		}

		// Jumps to the end of the last loop (of the current one when loops are endless), then
		// kills the tween and calls OnComplete.
		internal void Complete()
		{
			if (target == null)
			{
				active = false;
				return;
			}
			StartUp();
			int lastLoop = loops != -1 ? loops - 1 : duration <= 0f ? 0 : (int)(Math.Max(0f, elapsed - delay) / duration);
			Apply(lastLoop, 1f);
			active = false;
			if (onComplete != null)
				onComplete();
		}

		// Start values are read when the delay is over, as DOTween does.
		void StartUp()
		{
			if (!started)
			{
				started = true;
				startup();
			}
		}

		void Apply(int loop, float position)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				position = 1f - position;
			apply(Evaluate(ease, position));
		}

		internal static float Evaluate(Ease ease, float t)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InBack:
					return t * t * ((s + 1f) * t - s);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				case Ease.InOutExpo:
					if (t <= 0f)
						return 0f;
					if (t >= 1f)
						return 1f;
					return t < 0.5f ? 0.5f * MathF.Pow(2f, 20f * t - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * t + 10f);
				case Ease.OutBounce:
					if (t < 1f / 2.75f)
						return 7.5625f * t * t;
					if (t < 2f / 2.75f)
					{
						t -= 1.5f / 2.75f;
						return 7.5625f * t * t + 0.75f;
					}
					if (t < 2.5f / 2.75f)
					{
						t -= 2.25f / 2.75f;
						return 7.5625f * t * t + 0.9375f;
					}
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default:
					return -t * (t - 2f);
			}
		}
	}

	public class Tweener : Tween
	{
		internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
			: base(target, duration, startup, apply)
		{
		}
	}
}
