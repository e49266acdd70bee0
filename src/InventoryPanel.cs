using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's items, one tab per kind: a card per item, bright once the item is unlocked.
/// Tapping a card shows the item in the preview with its name and description. During the
/// tutorial (steps 22 to 25) the player opens a card, then the basic arrow's card, closes the
/// preview and leaves.
/// </summary>
public class InventoryPanel : MonoBehaviour
{
	// Tabs in EQUIPMENT_TYPES order (arrows, bows, bracers), then towers.
	public List<Button> tabs;
	// The cards of the open tab; cards beyond the tab's items are hidden.
	public List<Button> cards;
	public GameObject selectedItemPanel;
	public PreviewElementContainer preview;
	public Button closeSelectedItemButton;
	public Button backButton;

	void Awake()
	{
		for (int i = 0; i < tabs.Count; i++)
		{
			// Copied per pass because a for loop shares one variable among its lambdas; without
			// the copy every tab would open index tabs.Count.
			int tab = i;
			tabs[i].onClick.AddListener(() => ChangeTab(tab));
		}
		closeSelectedItemButton.onClick.AddListener(CloseSelectedItem);
		backButton.onClick.AddListener(Back);
	}

	void OnEnable()
	{
		selectedItemPanel.SetActive(false);
		// Every opening starts on the arrows tab with the preview closed.
		ChangeTab((int)EQUIPMENT_TYPES.ARROWS);
	}

	public void ChangeTab(int index)
	{
		List<ItemInfo> items = new List<ItemInfo>();

		if (index == (int)EQUIPMENT_TYPES.ARROWS)
		{
			for (int i = 0; i < UserManager.instance.arrows.Count; i++)
				items.Add(UserManager.instance.arrows[i].arrow.GetComponent<ItemInfo>());
		}
		else if (index == (int)EQUIPMENT_TYPES.BOWS)
		{
			for (int i = 0; i < UserManager.instance.bows.Count; i++)
				items.Add(UserManager.instance.bows[i].GetComponent<ItemInfo>());
		}
		else if (index == (int)EQUIPMENT_TYPES.BRACERS)
		{
			for (int i = 0; i < UserManager.instance.bracers.Count; i++)
				items.Add(UserManager.instance.bracers[i].GetComponent<ItemInfo>());
		}
		else
		{
			// Any index other than arrows, bows or bracers lists the towers.
			for (int i = 0; i < UserManager.instance.towers.Count; i++)
				items.Add(UserManager.instance.towers[i].GetComponent<ItemInfo>());
		}

		for (int i = 0; i < cards.Count; i++)
		{
			// The same cards serve every tab, so old listeners go first; otherwise one tap would
			// also select items of tabs shown before.
			cards[i].onClick.RemoveAllListeners();

			if (i < items.Count)
			{
				// A local per card, so each listener selects its own item and not the last one of
				// the loop.
				ItemInfo item = items[i];
				cards[i].image.sprite = ElementsStore.instance.IsUnlocked(item.previewElementType) ? item.gameIcon : item.gameIconDisabled;
				cards[i].onClick.AddListener(() => SelectItem(item));
				cards[i].gameObject.SetActive(true);
			}
			else
			{
				cards[i].gameObject.SetActive(false);
			}
		}
	}

	public void SelectItem(ItemInfo item)
	{
		preview.UpdateElementInfo(item);
		selectedItemPanel.SetActive(true);

		// The first card opened moves the tutorial on to the basic arrow's card, and that one on
		// to closing the preview.
		if (!NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP22))
		{
			// Only tried when STEP22 was not the step, so a single tap never moves the tutorial on
			// by two steps.
			NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP23);
		}
	}

	public void CloseSelectedItem()
	{
		selectedItemPanel.SetActive(false);
		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP24);
	}

	public void Back()
	{
		SoundManager.instance.PlayClip(GUIManagerMenu.instance.backSound, false);
		GUIManagerMenu.instance.HideInventoryPanel();
		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP25);
	}

	/// <summary>
	/// The item of this type among those chests give (GachaManager.elements), which every level
	/// and player-level reward is one of.
	/// </summary>
	public static ItemInfo GetItemInfo(ELEMENT_TYPE type)
	{
		for (int i = 0; i < GachaManager.instance.elements.Count; i++)
		{
			ItemInfo info = GachaManager.instance.elements[i].GetComponent<ItemInfo>();

			if (info.previewElementType.Equals(type))
			{
				return info;
			}
		}
		// null when no chest element has this type.
		return null;
	}

	/// <summary>
	/// If the tutorial is at this step, finishes it and starts the next one.
	/// </summary>
	bool NextTutorialStep(TutorialManager.TUTORIAL_STEPS step)
	{
		if (TutorialManager.instance.currentStep.Equals(step))
		{
			TutorialManager.instance.FinishStep();
			// step + 1 relies on the tutorial steps being numbered in order in the enum.
			TutorialManager.instance.StartStep(step + 1);
			return true;
		}
		return false;
	}
}
