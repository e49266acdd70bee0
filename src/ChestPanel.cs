using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens a chest: GachaManager rolls what it holds and the player gets it at once; tapping the
/// chest opens it, each item is then shown on a card (tap for the next) and a summary shows the
/// gold and gems. On a chest the player did not buy, a video can add an extra item
/// (ITEM_EXTRA) or the chest's gold again (MULTIPLY_GOLD). During the tutorial the chest after
/// the first battle walks through steps 15 to 20.
/// </summary>
public class ChestPanel : MonoBehaviour
{
	/// <summary>
	/// The chains of each chest type.
	/// </summary>
	[Serializable]
	public class ChestLook
	{
		public GachaManager.CHEST_TYPES type;
		public Material chains;
	}

	[Header("Chest")]
	// An inactive chest that each opening copies, so every chest starts closed and whole.
	public ChestModel chestPrefab;
	public List<ChestLook> looks;
	public Button openButton;

	[Header("Rewards")]
	public GameObject rewardCard;
	public Image rewardIcon;
	public LocalizedAsset rewardName;
	public Text rewardAmount;
	public Button nextButton;

	[Header("Summary")]
	public GameObject summaryPanel;
	public Text goldText;
	public Text gemsText;
	public Button itemExtraButton;
	public Button multiplyGoldButton;
	public Button continueButton;

	private ChestModel chestModel;
	private bool shopChest;
	private int rewardIndex;
	private AD_TYPES videoType;

	void Awake()
	{
		openButton.onClick.AddListener(OpenChest);
		nextButton.onClick.AddListener(NextReward);
		itemExtraButton.onClick.AddListener(() => WatchVideo(AD_TYPES.ITEM_EXTRA));
		multiplyGoldButton.onClick.AddListener(() => WatchVideo(AD_TYPES.MULTIPLY_GOLD));
		continueButton.onClick.AddListener(Continue);
	}

	/// <summary>
	/// Runs once the panel is up. shopChest is set for a chest bought in the shop, which gets no
	/// video extras.
	/// </summary>
	public void UpdateChestType(GachaManager.CHEST_TYPES chestType, bool shopChest)
	{
		this.shopChest = shopChest;
		rewardIndex = 0;

		// GiveRewards hands over what RollChest last rolled, so the caller must roll before this.
		// The player keeps the rewards even if the chest is never tapped.
		GachaManager.instance.GiveRewards();

		// The shop, map and level chests are reported by their callers.
		if (chestType.Equals(GachaManager.CHEST_TYPES.FREE_CHEST))
		{
			AnalyticsManager.instance.FreeChest();
		}
		else if (chestType.Equals(GachaManager.CHEST_TYPES.SKULL_CHEST))
		{
			AnalyticsManager.instance.SkullChest();
		}

		if (chestModel != null)
		{
			// A chest left from an earlier opening is already open and broken, so it is replaced.
			Destroy(chestModel.gameObject);
		}
		// The copy takes the prefab's parent so it sits where the prefab is laid out. It starts
		// inactive like the prefab.
		chestModel = Instantiate(chestPrefab, chestPrefab.transform.parent);
		chestModel.gameObject.SetActive(true);

		// With no matching type the prefab's chains stay; there is no break, so the last match
		// wins.
		for (int i = 0; i < looks.Count; i++)
		{
			if (looks[i].type.Equals(chestType))
			{
				chestModel.UpdateChainsMaterial(looks[i].chains);
			}
		}

		openButton.gameObject.SetActive(true);
		rewardCard.SetActive(false);
		summaryPanel.SetActive(false);

		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP15);
	}

	public void OpenChest()
	{
		openButton.gameObject.SetActive(false);

		chestModel.chestAnim.Play("Open");
		// false hides the chain pieces once their flight ends.
		chestModel.ejectParts.EjectBroken(false);
		chestModel.lightAnimation.Play();
		chestModel.auraParticles.Play();

		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP16);
		StartCoroutine(WaitForOpen());
	}

	IEnumerator WaitForOpen()
	{
		// Polled once per frame until the "Open" clip ends.
		while (chestModel.chestAnim.isPlaying)
		{
			yield return null;
		}

		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP17);
		NextReward();
	}

	/// <summary>
	/// Shows the next item, or the summary once every item has been shown. The extra item's card
	/// goes back to the summary already shown, which keeps the extras given.
	/// </summary>
	public void NextReward()
	{
		// The extra item's card does not move rewardIndex, so the next tap lands in the else
		// branch.
		if (rewardIndex < GachaManager.instance.currentRewards.Count)
		{
			ShowCard(GachaManager.instance.currentRewards[rewardIndex]);
			rewardIndex++;
		}
		else
		{
			rewardCard.SetActive(false);
			// Guards against resetting the summary and its extra buttons when returning from the
			// extra card.
			if (!summaryPanel.activeSelf)
			{
				ShowSummary();
			}
		}
	}

	void ShowCard(GachaManager.ItemReward reward)
	{
		ItemInfo info = reward.element.GetComponent<ItemInfo>();

		rewardIcon.sprite = info.gameIcon;
		rewardName.localizedKey = info.objectName;
		rewardName.UpdateText();
		rewardAmount.text = "x" + reward.amount;

		rewardCard.transform.localScale = Vector3.zero;
		rewardCard.SetActive(true);
		rewardCard.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
	}

	void ShowSummary()
	{
		chestModel.lightAnimation.Stop();

		goldText.text = GachaManager.instance.goldReward.ToString();
		gemsText.text = GachaManager.instance.gemsReward.ToString();

		// No video extras during the tutorial.
		bool extras = !shopChest && GameManager.instance.tutorialDone;
		itemExtraButton.gameObject.SetActive(extras);
		multiplyGoldButton.gameObject.SetActive(extras);

		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP18);

		summaryPanel.transform.localScale = Vector3.zero;
		summaryPanel.SetActive(true);
		// STEP19 waits for the pop-in to finish.
		summaryPanel.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP19);
		});
	}

	void WatchVideo(AD_TYPES type)
	{
		// Kept because OnVideoSuccess and OnVideoFailed receive no type.
		videoType = type;
		AdsManager.instance.RequestReward(type);
	}

	/// <summary>
	/// The video was watched to the end: its extra is given and its button goes away.
	/// </summary>
	public void OnVideoSuccess()
	{
		if (videoType.Equals(AD_TYPES.ITEM_EXTRA))
		{
			GachaManager.instance.GiveExtraReward();
			ShowCard(GachaManager.instance.extraReward);
			itemExtraButton.gameObject.SetActive(false);
		}
		else
		{
			GachaManager.instance.GiveExtraGold();
			// extraGoldReward equals goldReward, so 50 gold shows as 100 after the video.
			goldText.text = (GachaManager.instance.goldReward + GachaManager.instance.extraGoldReward).ToString();
			multiplyGoldButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The video was closed before its end: nothing is given and the extra stays on offer. The
	/// energy refill video reports its failures here too.
	/// </summary>
	public void OnVideoFailed()
	{
		Utils.Log("Video not finished, no reward: " + videoType);
	}

	public void Continue()
	{
		NextTutorialStep(TutorialManager.TUTORIAL_STEPS.STEP20);

		GUIManagerMenu.instance.CloseChestPanel();

		// A level chest that completes a world's last level is followed by the news of the better
		// chests of the next world.
		if (!GUIManagerMenu.instance.chestUpgradeWorld.Equals(ChestUpgradePanel.WORLDS.WORLD1))
		{
			GUIManagerMenu.instance.OpenChestUpgradePanel(GUIManagerMenu.instance.chestUpgradeWorld);
			GUIManagerMenu.instance.chestUpgradeWorld = ChestUpgradePanel.WORLDS.WORLD1;
		}
	}

	/// <summary>
	/// If the tutorial is at this step, finishes it and starts the next one.
	/// </summary>
	void NextTutorialStep(TutorialManager.TUTORIAL_STEPS step)
	{
		if (TutorialManager.instance.currentStep.Equals(step))
		{
			TutorialManager.instance.FinishStep();
			// Relies on the steps being declared in order, so STEP15 + 1 is STEP16.
			TutorialManager.instance.StartStep(step + 1);
		}
	}
}
