using UnityEngine;

/// <summary>
/// An effect prefab's settings: which effect it is, how long one play lasts and the particle
/// systems it plays. FXManager keeps copies of these prefabs in its pool and hands one back from
/// Play, to be passed to Stop later.
/// </summary>
public class FXSettings : MonoBehaviour
{
	public FX_TYPE type;
	/// <summary>
	/// Used by PlayOneShot and PlayDelayed; PlayDuringTime uses its own time instead.
	/// </summary>
	public float duration = 2f;
	public ParticleSystem[] particles;

	/// <summary>
	/// The timer that will stop this play, kept so that a stop or a new play can cancel it.
	/// </summary>
	[HideInInspector]
	public Coroutine stopRoutine;
}
