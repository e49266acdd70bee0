using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel GUIManager opens at a placed strategic object: deleting takes the object off its
/// base, leaving the base free.
/// </summary>
public class DeleteStrategicPanel : MonoBehaviour
{
	public Button deleteButton;

	/// <summary>
	/// The strategic object the panel is open at, set by GUIManager before the panel shows
	/// </summary>
	[HideInInspector]
	public StrategicObject strategicDelete;

	void Awake()
	{
		// Drops runtime listeners added before this, so a tap runs DeleteStrategic only once.
		deleteButton.onClick.RemoveAllListeners();
		deleteButton.onClick.AddListener(DeleteStrategic);
	}

	/// <summary>
	/// Takes the strategic object off its base (strategic objects are placed as children of their
	/// base)
	/// </summary>
	public void DeleteStrategic()
	{
		// strategicDelete must be set and still parented to its base when the button is tapped.
		strategicDelete.transform.parent.GetComponent<BaseElement>().Clear();
		LevelSettings.instance.guiManager.ResetPanels();
	}
}
