using UnityEngine;

/// <summary>
/// An arrow of the catalogue: its type and the damage each shot does.
/// </summary>
public class Arrow : MonoBehaviour
{
	public enum ARROW_TYPES
	{
		NORMAL,
		ELEMENTAL
	}

	/// <summary>
	/// type is the arrow's element; arrowType says whether the arrow is normal or elemental.
	/// </summary>
	public ELEMENT_TYPE type;
	public ARROW_TYPES arrowType;
	public Damage damage;
}
