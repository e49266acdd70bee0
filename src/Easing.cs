/*
 * Maps a normalized step through named easing curves. Ease chooses the ease-in or ease-out curve
 * by the sign of acceleration and blends it with the linear step; EaseIn, EaseOut and EaseInOut
 * dispatch on EasingType to the nested Sine and Power formulas, and every curve maps 0 to 0 and 1
 * to 1.
 */
using System;

/// <summary>
/// 1. Easing functions specify the rate of change of a parameter over time.
/// 2. Easing is a unit-less function.  While time will likely be the input, any quantity can use easing.
/// A common usage is to map a normal parameter [0, 1] to one under an easing curve.
/// 3. The convention is to map the parameter, usually time, to the normal range before sending to easing function.
/// </summary>
public static class Easing {
	public static float Ease(double linearStep, float acceleration, EasingType type) {
		float easedStep;
		if (acceleration > 0) {
			easedStep = EaseIn(linearStep, type);
		} else if (acceleration < 0) {
			easedStep = EaseOut(linearStep, type);
		} else {
			easedStep = (float)linearStep;
		}

		// The absolute acceleration is the blend weight: 1 gives the full curve and values above 1
		// extrapolate past it. Example: QUADRATIC, step 0.5, acceleration 0.5 gives eased 0.25 and
		// a result of 0.375.
		return MathHelper.Lerp(linearStep, easedStep, (double)System.Math.Abs(acceleration));
	}

	public static float EaseIn(double linearStep, EasingType type) {
		switch (type) {
		case EasingType.STEP:
			// Jumps from 0 to 1 at the midpoint.
			return linearStep < 0.5 ? 0 : 1;

		case EasingType.LINEAR:
			return (float)linearStep;

		case EasingType.SINE:
			return Easing.Sine.EaseIn(linearStep);

		case EasingType.QUADRATIC:
			return Easing.Power.EaseIn(linearStep, 2);

		case EasingType.CUBIC:
			return Easing.Power.EaseIn(linearStep, 3);

		case EasingType.QUARTIC:
			return Easing.Power.EaseIn(linearStep, 4);

		case EasingType.QUINTIC:
			return Easing.Power.EaseIn(linearStep, 5);

		default:
			throw new System.ArgumentOutOfRangeException("type");
		}
	}

	public static float EaseOut(double linearStep, EasingType type) {
		switch (type) {
		case EasingType.STEP:
			return linearStep < 0.5 ? 0 : 1;

		case EasingType.LINEAR:
			return (float)linearStep;

		case EasingType.SINE:
			return Easing.Sine.EaseOut(linearStep);

		case EasingType.QUADRATIC:
			return Easing.Power.EaseOut(linearStep, 2);

		case EasingType.CUBIC:
			return Easing.Power.EaseOut(linearStep, 3);

		case EasingType.QUARTIC:
			return Easing.Power.EaseOut(linearStep, 4);

		case EasingType.QUINTIC:
			return Easing.Power.EaseOut(linearStep, 5);

		default:
			throw new System.ArgumentOutOfRangeException("type");
		}
	}

	public static float EaseInOut(double linearStep, EasingType easeInType, EasingType easeOutType) {
		// Each half follows the in-out curve of its own type.
		if (linearStep < 0.5)
			return EaseInOut(linearStep, easeInType);
		else
			return EaseInOut(linearStep, easeOutType);
	}

	public static float EaseInOut(double linearStep, EasingType type) {
		switch (type) {
		case EasingType.STEP:
			return linearStep < 0.5 ? 0 : 1;

		case EasingType.LINEAR:
			return (float)linearStep;

		case EasingType.SINE:
			return Easing.Sine.EaseInOut(linearStep);

		case EasingType.QUADRATIC:
			return Easing.Power.EaseInOut(linearStep, 2);

		case EasingType.CUBIC:
			return Easing.Power.EaseInOut(linearStep, 3);

		case EasingType.QUARTIC:
			return Easing.Power.EaseInOut(linearStep, 4);

		case EasingType.QUINTIC:
			return Easing.Power.EaseInOut(linearStep, 5);

		default:
			throw new System.ArgumentOutOfRangeException("type");
		}
	}

	static class Sine {
		public static float EaseIn(double s) {
			// Equals 1 - cos(s*pi/2): flat at 0, rising to 1.
			return (float)System.Math.Sin(s * MathHelper.HalfPi - MathHelper.HalfPi) + 1;
		}

		public static float EaseOut(double s) {
			return (float)System.Math.Sin(s * MathHelper.HalfPi);
		}

		public static float EaseInOut(double s) {
			return (float)(System.Math.Sin(s * MathHelper.Pi - MathHelper.HalfPi) + 1) / 2;
		}
	}

	static class Power {
		public static float EaseIn(double s, int power) {
			return (float)System.Math.Pow(s, power);
		}

		public static float EaseOut(double s, int power) {
			// The sign makes both parities give 1 - (1 - s)^power; for power 2 and s=0.5 that is 1
			// - 0.25 = 0.75.
			int sign = power % 2 == 0? -1: 1;
			return (float)(sign * (System.Math.Pow(s - 1, power) + sign));
		}

		public static float EaseInOut(double s, int power) {
			// Doubling maps each half of [0,1] onto a full span: the first half is EaseIn scaled
			// into [0,0.5], the second a mirrored ease-out reaching 1. Cubic at s=0.75: doubled
			// 1.5, giving 0.5*((-0.5)^3+2) = 0.9375.
			s *= 2;
			if (s < 1)
				return EaseIn(s, power) / 2;
			else {
				int sign = power % 2 == 0? -1: 1;
				return (float)(sign / 2.0 * (System.Math.Pow(s - 2, power) + sign * 2));
			}
		}
	}
}
