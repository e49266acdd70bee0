using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the battle effects. Each effect comes from the prefab of its type; copies are kept under
/// this object and reused once they have stopped.
/// </summary>
public class FXManager : MonoBehaviour
{
	public FXSettings[] prefabs;

	List<FXSettings> pool = new List<FXSettings>();

	/// <summary>
	/// Places the effect at the position and plays it until Stop is called with the handle
	/// </summary>
	/// <param name="type">The effect to play</param>
	/// <param name="position">Where it plays</param>
	/// <returns>The playing effect, for Stop</returns>
	public FXSettings Play(FX_TYPE type, Vector3 position)
	{
		// The type must have a prefab in prefabs, or GetFree returns null.
		FXSettings fx = GetFree(type);
		fx.transform.position = position;
		fx.gameObject.SetActive(true);
		for (int i = 0; i < fx.particles.Length; i++)
			fx.particles[i].Play();
		return fx;
	}

	/// <summary>
	/// Plays the effect once, for the duration set on its prefab
	/// </summary>
	public void PlayOneShot(FX_TYPE type, Vector3 position)
	{
		FXSettings fx = Play(type, position);
		// Kept on the effect so that Stop can cancel the timer.
		fx.stopRoutine = StartCoroutine(StopAfter(fx, fx.duration));
	}

	/// <summary>
	/// Plays the effect once after the delay (in game time, so a pause holds it back)
	/// </summary>
	public void PlayDelayed(FX_TYPE type, Vector3 position, float delay)
	{
		// Returns no handle, so the delayed effect cannot be stopped early.
		StartCoroutine(PlayAfter(type, position, delay));
	}

	/// <summary>
	/// Plays the effect for the given time instead of its own duration
	/// </summary>
	public void PlayDuringTime(FX_TYPE type, Vector3 position, float time)
	{
		FXSettings fx = Play(type, position);
		fx.stopRoutine = StartCoroutine(StopAfter(fx, time));
	}

	/// <summary>
	/// Stops the effect and returns it to the pool
	/// </summary>
	/// <param name="fx">The handle Play returned</param>
	public void Stop(FXSettings fx)
	{
		if (fx.stopRoutine != null)
		{
			StopCoroutine(fx.stopRoutine);
			fx.stopRoutine = null;
		}
		for (int i = 0; i < fx.particles.Length; i++)
			fx.particles[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
		// Inactive marks the copy as free for GetFree.
		fx.gameObject.SetActive(false);
	}

	/// <summary>
	/// An inactive copy of the effect from the pool, or a new copy of its prefab when all are busy
	/// </summary>
	FXSettings GetFree(FX_TYPE type)
	{
		for (int i = 0; i < pool.Count; i++)
		{
			// A copy counts as busy while it is active, so one started with Play stays taken until
			// Stop.
			if (pool[i].type == type && !pool[i].gameObject.activeSelf)
				return pool[i];
		}

		for (int i = 0; i < prefabs.Length; i++)
		{
			if (prefabs[i].type == type)
			{
				// Parented here, so the pool's copies live and die with this object.
				FXSettings fx = Instantiate(prefabs[i], transform);
				pool.Add(fx);
				return fx;
			}
		}
		return null;
	}

	IEnumerator StopAfter(FXSettings fx, float time)
	{
		yield return new WaitForSeconds(time);
		// Cleared first, so Stop does not call StopCoroutine on this running routine.
		fx.stopRoutine = null;
		Stop(fx);
	}

	IEnumerator PlayAfter(FX_TYPE type, Vector3 position, float delay)
	{
		// Scaled game time, so pausing through timeScale holds the effect back.
		yield return new WaitForSeconds(delay);
		PlayOneShot(type, position);
	}
}
