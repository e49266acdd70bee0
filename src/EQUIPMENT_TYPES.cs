// The equipment room's tabs, in tab-index order.
public enum EQUIPMENT_TYPES
{
	/// <summary>
	/// Changing a value moves the tab that this type names.
	/// </summary>
	ARROWS = 0,
	BOWS = 1,
	BRACERS = 2
}
