// Stand-in for the Interpolation helpers (Functions, V3Interpolator, MotionEq), written for this project from their callers.
using UnityEngine;

namespace Interpolation
{
	public static class Functions
	{
		public enum EaseType
		{
			LINEAR
		}

		public delegate float EaseFunction(float t);

		public static EaseFunction GetEaseFunction(EaseType type)
		{
			// LINEAR is the only ease type.
			return t => t;
		}
	}

	// Moves from start to end as its progress grows by speed per second, eased and clamped to 1.
	public struct V3Interpolator
	{
		Vector3 start;
		Vector3 end;
		float speed;
		float perc;
		Functions.EaseFunction ease;

		public bool NotEnded
		{
			get { return perc < 1f; }
		}

		public void Init(ref Vector3 start, ref Vector3 end, float speed, Functions.EaseType type)
		{
			this.start = start;
			this.end = end;
			this.speed = speed;
			perc = 0f;
			SetEaseFunction(type);
		}

		public void SetEaseFunction(Functions.EaseType type)
		{
			ease = Functions.GetEaseFunction(type);
		}

		public Vector3 UpdateClampedPerc(float deltaTime)
		{
			perc = Mathf.Clamp01(perc + speed * deltaTime);
			return start + (end - start) * ease(perc);
		}
	}

	public static class MotionEq
	{
		// Displacement after time under constant acceleration: v0·t + ½·a·t².
		public static float ConstantLinearAccel(float v0, float accel, float time)
		{
			return v0 * time + 0.5f * accel * time * time;
		}
	}
}
