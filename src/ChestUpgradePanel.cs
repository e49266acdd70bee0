using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells the player that the map chests got better on reaching a new world: it shows the elements
/// the chests of that world can now give.
/// </summary>
public class ChestUpgradePanel : MonoBehaviour
{
	/// <summary>
	/// WORLD1 is where the game starts, so as GUIManagerMenu.chestUpgradeWorld it means that no
	/// upgrade is waiting to be shown.
	/// </summary>
	public enum WORLDS
	{
		WORLD1,
		WORLD2,
		WORLD3
	}

	// One group of element icons per world, in WORLDS order.
	public List<GameObject> worldElements;

	public void UpdateElements(WORLDS world)
	{
		for (int i = 0; i < worldElements.Count; i++)
		{
			// Exactly one group shows: for WORLD2 (value 1), only index 1 is active.
			worldElements[i].SetActive(i == (int)world);
		}
	}
}
