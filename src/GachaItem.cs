using UnityEngine;

/// <summary>
/// Marks an item prefab as one that chests can give, with the item's level.
/// </summary>
public class GachaItem : MonoBehaviour
{
	/// <summary>
	/// RollItem offers the item only while this level is at most the current world's level.
	/// </summary>
	public GachaManager.LEVELS level;
}
