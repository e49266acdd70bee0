using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level picked on the map: its number, a tab per difficulty (a difficulty opens once the one
/// below it is completed) and, for the chosen one, the gold and item it rewards and the energy it
/// costs. Play takes the player to the equipment room for that level and difficulty.
/// </summary>
public class LevelSelectedPanel : MonoBehaviour
{
	public Text levelNumber;
	public Button easyButton;
	public Button mediumButton;
	public Button hardButton;
	public Transform selectedMark;
	public Text coinsReward;
	public Image itemReward;
	public Text itemRewardAmount;
	public Text energyNeeded;
	public Button playButton;
	public Button closeButton;

	private MapElementButton levelButton;
	private LevelManager.LEVEL_STATE difficulty;

	void Awake()
	{
		easyButton.onClick.AddListener(() => SelectDifficulty(LevelManager.LEVEL_STATE.EASY));
		mediumButton.onClick.AddListener(() => SelectDifficulty(LevelManager.LEVEL_STATE.MEDIUM));
		hardButton.onClick.AddListener(() => SelectDifficulty(LevelManager.LEVEL_STATE.HARD));
		playButton.onClick.AddListener(Play);
		closeButton.onClick.AddListener(() => GUIManagerMenu.instance.CloseLevelSelectedPanel());
	}

	/// <summary>
	/// Loads the level of this map button. selectNext chooses the difficulty to play next: the one
	/// after the best completed (EASY for a level not completed yet), HARD once HARD is done.
	/// </summary>
	public void PreChargeInfo(MapElementButton button, bool selectNext)
	{
		levelButton = button;
		LevelManager.LevelInfoData data = LevelManager.instance.levels[button.levelIndex].levelInfoData;

		// levelName counts from 0, so the first level shows as 1.
		levelNumber.text = ((int)data.levelName + 1).ToString();
		// Easy is never locked here; with levelState EASY (Easy completed) Medium opens and Hard
		// stays shut.
		mediumButton.interactable = data.levelState >= LevelManager.LEVEL_STATE.EASY;
		hardButton.interactable = data.levelState >= LevelManager.LEVEL_STATE.MEDIUM;

		// Without selectNext the difficulty chosen before is kept, even when it was chosen on
		// another level.
		if (selectNext)
		{
			// Relies on the states being consecutive in the enum: MEDIUM completed selects HARD.
			difficulty = data.levelState < LevelManager.LEVEL_STATE.HARD ? data.levelState + 1 : LevelManager.LEVEL_STATE.HARD;
		}
	}

	/// <summary>
	/// Shows the chosen difficulty's rewards and cost; Play is only available with enough energy.
	/// </summary>
	public void UpdateInfo()
	{
		LevelManager.LevelInfo info = LevelManager.instance.levels[levelButton.levelIndex];
		LevelManager.ItemReward item = GetItemReward(info);

		selectedMark.position = GetDifficultyButton().transform.position;
		coinsReward.text = Pick(info.coinsReward.easy, info.coinsReward.medium, info.coinsReward.hard).ToString();

		// An item is only given the first time a difficulty is completed.
		if (item.item.Equals(ELEMENT_TYPE.NO_ITEM))
		{
			itemReward.gameObject.SetActive(false);
		}
		else
		{
			itemReward.sprite = InventoryPanel.GetItemInfo(item.item).gameIcon;
			itemRewardAmount.text = item.amount.ToString();
			itemReward.gameObject.SetActive(true);
		}

		int energy = GetEnergyNeeded(info);
		energyNeeded.text = energy.ToString();
		playButton.interactable = UserManager.instance.GetEnergy() >= energy;
	}

	/// <summary>
	/// Every tab tap refreshes the mark, the rewards and the cost.
	/// </summary>
	public void SelectDifficulty(LevelManager.LEVEL_STATE state)
	{
		difficulty = state;
		UpdateInfo();
	}

	/// <summary>
	/// The chosen difficulty's rewards become the ones the level chest gives after the battle.
	/// </summary>
	public void Play()
	{
		LevelManager.LevelInfo info = LevelManager.instance.levels[levelButton.levelIndex];

		LevelManager.instance.currentGoldReward = Pick(info.coinsReward.easy, info.coinsReward.medium, info.coinsReward.hard);
		LevelManager.instance.currentItemReward = GetItemReward(info);

		// Tutorial step 27 ends here; the equipment room's step 28 follows.
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP27))
		{
			TutorialManager.instance.FinishStep();
			TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP28);
		}

		GUIManagerMenu.instance.OpenEquipmentPanel(levelButton, difficulty, GetEnergyNeeded(info));
	}

	int GetEnergyNeeded(LevelManager.LevelInfo info)
	{
		return Pick(info.energyNeeded.easy, info.energyNeeded.medium, info.energyNeeded.hard);
	}

	/// <summary>
	/// Any difficulty other than MEDIUM and HARD reads Easy's values; Pick and GetDifficultyButton
	/// keep the same mapping, so all three must change together.
	/// </summary>
	LevelManager.ItemReward GetItemReward(LevelManager.LevelInfo info)
	{
		switch (difficulty)
		{
			case LevelManager.LEVEL_STATE.MEDIUM:
				return info.itemsReward.medium;
			case LevelManager.LEVEL_STATE.HARD:
				return info.itemsReward.hard;
			default:
				return info.itemsReward.easy;
		}
	}

	int Pick(int easy, int medium, int hard)
	{
		switch (difficulty)
		{
			case LevelManager.LEVEL_STATE.MEDIUM:
				return medium;
			case LevelManager.LEVEL_STATE.HARD:
				return hard;
			default:
				return easy;
		}
	}

	Button GetDifficultyButton()
	{
		switch (difficulty)
		{
			case LevelManager.LEVEL_STATE.MEDIUM:
				return mediumButton;
			case LevelManager.LEVEL_STATE.HARD:
				return hardButton;
			default:
				return easyButton;
		}
	}
}
