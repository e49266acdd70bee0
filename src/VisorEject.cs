using System.Collections;
using UnityEngine;

/// <summary>
/// A helmet visor that a hit knocks off. Eject frees it from the head and throws it along a
/// parabola (ParabolicMove on the same object) to a spot beside the enemy, where it lies for a
/// while before it goes.
/// </summary>
public class VisorEject : MonoBehaviour
{
	public Vector3 landingOffset = new Vector3(1f, -1.5f, 0f);
	public float timeOnGround = 2f;

	ParabolicMove parabolicMove;

	void Awake()
	{
		parabolicMove = GetComponent<ParabolicMove>();
	}

	/// <summary>
	/// Knocks the visor off the head
	/// </summary>
	public void Eject()
	{
		// The visor is unparented first, so its flight is in world space and no longer follows the
		// enemy.
		transform.parent = null;
		parabolicMove.EndMoveAction += OnLanded;
		parabolicMove.Init(transform.position + landingOffset);
	}

	void OnLanded()
	{
		// The handler is removed on landing, so it runs once per flight.
		parabolicMove.EndMoveAction -= OnLanded;
		StartCoroutine(RemoveFromGround());
	}

	IEnumerator RemoveFromGround()
	{
		yield return new WaitForSeconds(timeOnGround);
		// This removes the whole visor object after timeOnGround seconds on the ground.
		Destroy(gameObject);
	}
}
