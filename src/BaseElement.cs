using UnityEngine;

/// <summary>
/// A build spot in the level. An empty tower base opens the tower build panel and an empty
/// strategic base the strategic build panel; a base with a tower on it opens the upgrade panel
/// and one with a strategic object the delete panel. Bases only answer during construction.
/// </summary>
public class BaseElement : MonoBehaviour
{
	public BASE_TYPE type;
	/// <summary>
	/// The panel opens above the base instead of below it
	/// </summary>
	public bool panelUp;

	/// <summary>
	/// What stands on the base (at most one of them) and the ectoplasm spent on it so far
	/// </summary>
	[HideInInspector]
	public Towers tower;
	[HideInInspector]
	public StrategicObject strategic;
	[HideInInspector]
	public int towerLevel;
	[HideInInspector]
	public int ectoplasmSpent;

	/// <summary>
	/// The player taps the base
	/// </summary>
	public void OnMouseDown()
	{
		// Taps outside construction do nothing.
		if (!LevelSettings.instance.stageInfo.IsConstruction())
			return;

		// A tower is checked before a strategic object; at most one of them stands on the base.
		if (tower != null)
			LevelSettings.instance.guiManager.ActivateUpgradePanel(tower, this);
		else if (strategic != null)
			LevelSettings.instance.guiManager.ActivateDeleteStrategicPanel(strategic, this);
		else
			LevelSettings.instance.guiManager.ActivateBasePanel(type, this);
	}

	/// <summary>
	/// Empties the base: what stood on it is destroyed
	/// </summary>
	public void Clear()
	{
		// Destroy only takes effect at the end of the frame. The references are cleared now so the
		// base reads as empty at once.
		if (tower != null)
			Destroy(tower.gameObject);
		if (strategic != null)
			Destroy(strategic.gameObject);
		tower = null;
		strategic = null;
		towerLevel = 0;
		ectoplasmSpent = 0;
	}
}
