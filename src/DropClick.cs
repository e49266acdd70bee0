using System.Collections;
using UnityEngine;

/// <summary>
/// The gold an enemy leaves where it dies. It shows at that spot for a while and a tap on it
/// collects its gold; a newer drop moves it to the newer spot.
/// </summary>
public class DropClick : MonoBehaviour
{
	public int gold = 5;
	public float timeVisible = 3f;

	/// <summary>
	/// Shows the drop at the position and starts the time it stays
	/// </summary>
	/// <param name="position">Where the enemy died</param>
	public void ShowGold(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
		// Cancels the earlier timer, so the moved drop stays for a full timeVisible.
		StopAllCoroutines();
		StartCoroutine(HideAfterTime());
	}

	/// <summary>
	/// The player taps the drop: its gold goes to the player and the drop goes away
	/// </summary>
	public void OnMouseDown()
	{
		// Unity calls OnMouseDown only if the drop has a collider.
		UserManager.instance.ModifyGold(gold);
		gameObject.SetActive(false);
	}

	IEnumerator HideAfterTime()
	{
		yield return new WaitForSeconds(timeVisible);
		gameObject.SetActive(false);
	}
}
