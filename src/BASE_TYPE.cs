/// <summary>
/// Kind of build spot, which decides the build panel an empty base opens and whether a built
/// element is stored as its tower or strategic object.
/// </summary>
public enum BASE_TYPE
{
	TOWER,
	STRATEGIC
}
