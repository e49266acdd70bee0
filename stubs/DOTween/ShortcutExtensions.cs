// Stand-in for DOTween's Transform shortcuts, UI module and TextMeshPro module (DOTween library), written for this project.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return DOTween.To(target, duration, () => from = target.position, p => target.position = from + (endValue - from) * p);
		}

		// Only the y coordinate is tweened; x and z stay wherever they are.
		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.To(target, duration, () => from = target.position.y, p =>
			{
				Vector3 position = target.position;
				position.y = from + (endValue - from) * p;
				target.position = position;
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			Vector3 to = new Vector3(endValue, endValue, endValue);
			return DOTween.To(target, duration, () => from = target.localScale, p => target.localScale = from + (to - from) * p);
		}

		// Shakes around the start position on the x/y plane: vibrato jolts per second in
		// directions that turn about half a circle each time, give or take randomness degrees,
		// fading out when asked, and ending back at the start.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
		{
			Vector3 origin = Vector3.zero;
			Vector3[] offsets = null;
			return DOTween.To(target, duration, () =>
			{
				origin = target.position;
				int jolts = Math.Max(2, (int)(vibrato * duration));
				offsets = new Vector3[jolts + 2];
				float angle = UnityEngine.Random.Range(0f, 360f);
				for (int i = 1; i <= jolts; i++)
				{
					float size = fadeOut ? strength * (jolts - i + 1) / jolts : strength;
					float radians = angle * MathF.PI / 180f;
					offsets[i] = new Vector3(MathF.Cos(radians) * size, MathF.Sin(radians) * size, 0f);
					angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
				}
			}, p =>
			{
				float along = Math.Clamp(p, 0f, 1f) * (offsets.Length - 1);
				int i = Math.Min((int)along, offsets.Length - 2);
				Vector3 offset = offsets[i] + (offsets[i + 1] - offsets[i]) * (along - i);
				Vector3 position = origin + offset;
				if (snapping)
					position = new Vector3(MathF.Round(position.x), MathF.Round(position.y), MathF.Round(position.z));
				target.position = position;
			});
		}

		// Kills every tween running on the component and returns how many there were.
		public static int DOKill(this Component target, bool complete = false)
		{
			var running = DOTween.tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));
			foreach (Tween t in running)
				t.Kill(complete);
			return running.Count;
		}

		// UI module

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.To(target, duration, () => from = target.color.a, p => target.color = WithAlpha(target.color, from + (endValue - from) * p));
		}

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.To(target, duration, () => from = target.color.a, p => target.color = WithAlpha(target.color, from + (endValue - from) * p));
		}

		public static Tweener DOColor(this Text target, Color endValue, float duration)
		{
			Color from = Color.white;
			return DOTween.To(target, duration, () => from = target.color, p => target.color = new Color(
				from.r + (endValue.r - from.r) * p,
				from.g + (endValue.g - from.g) * p,
				from.b + (endValue.b - from.b) * p,
				from.a + (endValue.a - from.a) * p));
		}

		// TextMeshPro module

		public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.To(target, duration, () => from = target.color.a, p => target.color = WithAlpha(target.color, from + (endValue - from) * p));
		}

		static Color WithAlpha(Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}
	}
}
