using UnityEngine;

/// <summary>
/// A tower of the catalogue, as built on a base of the level.
/// </summary>
public class Towers : MonoBehaviour
{
	/// <summary>
	/// The catalogue element of this tower; TowerAttack credits its hits to it and the upgrade
	/// analytics name it.
	/// </summary>
	public ELEMENT_TYPE type;
}
