using System.Collections;
using UnityEngine;

/// <summary>
/// Breaks a part off its owner (an enemy's shield, a chest's chains): the whole part is hidden and
/// its broken pieces are thrown off along an arc.
/// </summary>
public class EjectParts : MonoBehaviour
{
	public GameObject wholePart;
	public Transform[] pieces;
	public float speed = 4f;
	public float gravity = 9.8f;
	public float flightTime = 1f;

	/// <summary>
	/// keepPieces leaves the pieces where they land; otherwise they are hidden when the flight
	/// ends.
	/// </summary>
	public void EjectBroken(bool keepPieces)
	{
		wholePart.SetActive(false);

		// With no pieces the loop never runs, so the division below is never reached.
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].gameObject.SetActive(true);
			// Detached, so the pieces fly on their own while the owner keeps moving.
			pieces[i].parent = null;
			// Pieces spread evenly around the owner and fly outwards and up.
			float angle = (360f / pieces.Length) * i * Mathf.Deg2Rad;
			// A y of 1 against a unit horizontal direction launches each piece 45 degrees up.
			Vector3 velocity = new Vector3(Mathf.Cos(angle), 1f, Mathf.Sin(angle)) * speed;
			StartCoroutine(Fly(pieces[i], velocity, keepPieces));
		}
	}

	IEnumerator Fly(Transform piece, Vector3 velocity, bool keepPiece)
	{
		float t = 0f;
		// The pieces stop wherever flightTime ends; nothing checks for the ground.
		while (t < flightTime)
		{
			velocity.y -= gravity * Time.deltaTime;
			piece.position += velocity * Time.deltaTime;
			t += Time.deltaTime;
			yield return null;
		}

		if (!keepPiece)
		{
			piece.gameObject.SetActive(false);
		}
	}
}
