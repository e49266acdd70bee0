using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the player's current level gives: its number, its energy cap and each element it unlocks
/// with the stars, counted within the level, that the element needs.
/// </summary>
public class LevelUnlockPanel : MonoBehaviour
{
	public Text levelText;
	public Text energyText;
	// One icon and stars label per element slot; slots beyond the level's elements are hidden.
	public List<Image> itemIcons;
	/// <summary>
	/// Paired with itemIcons by index, so it needs at least as many entries.
	/// </summary>
	public List<Text> itemStars;

	/// <summary>
	/// open also brings the panel up; otherwise only its contents are refreshed.
	/// </summary>
	public void UpdateInfo(List<UserManager.PlayerLevel> playerLevels, bool open)
	{
		int level = UserManager.instance.level;
		// level is a zero-based index into playerLevels, so the list needs an entry for it; level
		// 0 shows as 1.
		UserManager.PlayerLevel playerLevel = playerLevels[level];

		levelText.text = (level + 1).ToString();
		energyText.text = playerLevel.energy.ToString();

		for (int i = 0; i < itemIcons.Count; i++)
		{
			if (i < playerLevel.items.Count)
			{
				itemIcons[i].sprite = InventoryPanel.GetItemInfo(playerLevel.items[i].type).gameIcon;
				itemStars[i].text = playerLevel.items[i].stars.ToString();
				itemIcons[i].gameObject.SetActive(true);
				itemStars[i].gameObject.SetActive(true);
			}
			else
			{
				itemIcons[i].gameObject.SetActive(false);
				itemStars[i].gameObject.SetActive(false);
			}
		}

		if (open)
		{
			GUIManagerMenu.instance.OpenLevelUnlockPanel();
		}
	}
}
