using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks on the player's star bar: a separator between stars and the icon of each element the
/// level gives, at an offset from the bar's start (this object sits at the start of the bar).
/// </summary>
public class StarsSeparator : MonoBehaviour
{
	/// <summary>
	/// The separator and item prefabs are cloned under this object, so a position is an x offset
	/// from the bar's start.
	/// </summary>
	public GameObject separatorPrefab;
	public Image itemPrefab;

	private List<GameObject> separators = new List<GameObject>();
	private List<GameObject> items = new List<GameObject>();

	public void ResetSeparators()
	{
		for (int i = 0; i < separators.Count; i++)
		{
			Destroy(separators[i]);
		}
		// Destroy takes effect at the end of the frame, so the list is cleared now and the next
		// UpdateSeparator calls start a fresh set.
		separators.Clear();
	}

	public void ResetItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			Destroy(items[i]);
		}
		items.Clear();
	}

	public void UpdateSeparator(float position)
	{
		GameObject separator = Instantiate(separatorPrefab, transform);
		separator.transform.localPosition = new Vector3(position, 0f, 0f);
		separator.SetActive(true);
		separators.Add(separator);
	}

	public void UpdateItem(ELEMENT_TYPE type, float position)
	{
		Image item = Instantiate(itemPrefab, transform);
		// The icon comes from the inventory's info for this element type.
		item.sprite = InventoryPanel.GetItemInfo(type).gameIcon;
		item.transform.localPosition = new Vector3(position, 0f, 0f);
		item.gameObject.SetActive(true);
		items.Add(item.gameObject);
	}
}
