// Whether the player can use an item of the catalogue yet.
public enum ELEMENT_STATE
{
	/// <summary>
	/// UnlockElement only ever moves an element from LOCKED to UNLOCKED.
	/// </summary>
	LOCKED,
	UNLOCKED
}
