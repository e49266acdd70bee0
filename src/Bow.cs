using UnityEngine;

/// <summary>
/// A bow of the catalogue. percentageEffect is the extra damage, in percent, that arrows of the
/// bow's element do.
/// </summary>
public class Bow : MonoBehaviour
{
	/// <summary>
	/// CharacterController's HasGoblinBow, HasDragonBow and similar checks compare this against one
	/// catalogue type each.
	/// </summary>
	public ELEMENT_TYPE type;
	public float percentageEffect;
}
