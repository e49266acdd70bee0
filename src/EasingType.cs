/// <summary>
/// Easing curve shapes, from an instant step up to quintic.
/// </summary>
public enum EasingType
{
	STEP,
	LINEAR,
	SINE,
	QUADRATIC,
	CUBIC,
	QUARTIC,
	QUINTIC
}
