using UnityEngine;

/// <summary>
/// A strategic object of the catalogue, as placed on a base of the level.
/// </summary>
public class StrategicObject : MonoBehaviour
{
	/// <summary>
	/// The catalogue element this strategic object stands for.
	/// </summary>
	public ELEMENT_TYPE type;
}
