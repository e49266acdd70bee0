/// <summary>
/// Kinds of floating battle message that MessageManager.ShowMessage switches on; DAMAGE is the only
/// kind.
/// </summary>
public enum MESSAGE_TYPE
{
	DAMAGE
}
