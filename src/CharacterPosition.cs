using UnityEngine;

/// <summary>
/// Where the archer stands in a level. LevelSettings moves him to the phone point or, on an iPad
/// screen, to the iPad point, taking both position and rotation.
/// </summary>
public class CharacterPosition : MonoBehaviour
{
	/// <summary>
	/// Both points must be set in every level, because the screen decides which one is used.
	/// </summary>
	public Transform iphonePos;
	public Transform ipadPos;
}
