using UnityEngine;

/// <summary>
/// What the menus and the battle bar show of an item: its type, name, description and icons.
/// </summary>
public class ItemInfo : MonoBehaviour
{
	public ELEMENT_TYPE previewElementType;
	public string objectName;
	public string description;
	public Sprite gameIcon;
	public Sprite gameIconDisabled;
	public Sprite gameIconPushed;
	public Sprite abilityIcon;
}
