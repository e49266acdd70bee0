/*
 * Plays the main menu's map through two helpers. GoToBattle clicks through the level marker, the
 * difficulty tab, play and go-to-battle. Win adds energy, enters the level, forces victory, takes
 * the rewards and closes the level chest to return to the map. Facts then check level states,
 * flags, stars, chests and the scrollbar. They also parse the GameData JSON that PlayerPrefsX
 * keeps under "GameData". Restart relaunches from the title on the same prefs to check what is
 * restored, and the last two facts show that saving and restoring both require the list of 18
 * levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LevelManager.LEVEL_STATE;

/// <summary>
/// The map of 18 levels in the main menu: peons, flags and stars, chests, completing and starting
/// levels, and the progress saved in GameData.
/// </summary>
public class MapTests : GameTest
{
	/// <summary>
	/// Expression-bodied properties read the singleton on each access, so they follow whichever
	/// instance is current after a scene change.
	/// </summary>
	static LevelManager Map => LevelManager.instance;
	static GUIManagerMenu Menu => GUIManagerMenu.instance;

	/// <summary>From the map to the battle as the menu's buttons go: the level's marker, the difficulty's tab, play, go to battle.</summary>
	static void GoToBattle(int level, LevelManager.LEVEL_STATE difficulty)
	{
		MapElementButton marker = Map.levels[level].lvlButton;
		// The marker's state decides which of its two buttons is clicked: completedButton for a
		// completed level, notCompletedButton otherwise.
		Click(marker.state == MapElementButton.MAP_ITEM_STATE.COMPLETED ? marker.completedButton : marker.notCompletedButton);
		LevelSelectedPanel panel = Menu.levelSelectedPanelScript;
		// HARD picks the hard tab and MEDIUM the medium tab. Any other value, EASY included, picks
		// the easy tab.
		Click(difficulty == HARD ? panel.hardButton : difficulty == MEDIUM ? panel.mediumButton : panel.easyButton);
		Click(panel.playButton);
		// The one-second step lets the equipment panel open before its go-to-battle button is
		// clicked.
		EngineHost.StepSeconds(1f);
		Click(Menu.equipmentPanelScript.goToBattleButton);
	}

	/// <summary>Plays the level (with the energy it costs given first), wins it, takes the rewards and goes back to the map from the level chest.</summary>
	static void Win(int level, LevelManager.LEVEL_STATE difficulty)
	{
		// The hard energy cost is added whichever difficulty is played, before the level is
		// entered.
		UserManager.instance.ModifyEnergy(Map.levels[level].energyNeeded.hard, true);
		GoToBattle(level, difficulty);
		Assert.True(EngineHost.StepUntil(() => LevelSettings.instance != null, 3600));
		EngineHost.StepSeconds(1f);
		GUIManager gui = LevelSettings.instance.guiManager;
		// Victory is forced rather than played, so every wave is skipped. Only the victory path
		// and its rewards are exercised.
		gui.ForceVictory();
		EngineHost.StepSeconds(2f);
		Click(gui.victoryRewardsButton);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.True(Menu.chestPanel.activeSelf);
		// Closing the chest panel returns to the map, ready for the next Win.
		Click(Menu.chestPanelScript.continueButton);
		EngineHost.StepSeconds(1f);
	}

	/// <summary>
	/// Parses the save that PlayerPrefsX keeps under "GameData", so facts can check what is stored,
	/// not only what is shown.
	/// </summary>
	static GameData Saved() => JsonUtility.FromJson<GameData>(PlayerPrefsX.GetString("GameData", ""));

	static Button ChestButton(int level) => Map.chests[level].GetComponent<Button>();

	/// <summary>A second launch with the same save, back to the map.</summary>
	void Restart()
	{
		// A player who already has a save ends in the menu after the title, unlike the new player
		// of the tutorial fact.
		StartTitle();
		PassTitle();
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
	}

	[Fact]
	public void NewPlayerSeesLevelOneAsPeonAndLockedChestsOfTheirType()
	{
		StartMenu();

		MapElementButton first = Map.levels[0].lvlButton;
		Assert.True(first.notCompletedButton.gameObject.activeSelf);
		Assert.Equal("1", first.levelNumberText.text);
		// Levels 1 to 17 start locked, with both marker buttons hidden.
		for (int i = 1; i < 18; i++)
		{
			Assert.Equal(LOCKED, Map.levels[i].levelInfoData.levelState);
			Assert.False(Map.levels[i].lvlButton.notCompletedButton.gameObject.activeSelf);
			Assert.False(Map.levels[i].lvlButton.completedButton.gameObject.activeSelf);
		}

		// Indexed by the chest type's integer value. Entries 4 to 7 name the four chest sprites.
		Sprite[] sprites = { null, null, null, null, Map.woodenChestSprite, Map.epicChestSprite, Map.magicChestSprite, Map.evilChestSprite };
		for (int i = 0; i < 18; i++)
		{
			MapChestButton chest = Map.chests[i];
			// A chest is shown exactly when its type is not NO_CHEST.
			Assert.Equal(chest.type != GachaManager.CHEST_TYPES.NO_CHEST, chest.gameObject.activeSelf);
			if (chest.gameObject.activeSelf)
			{
				Assert.Same(sprites[(int)chest.type], chest.GetComponent<Image>().sprite);
				Assert.False(chest.glowChest.gameObject.activeSelf);
			}
		}

		// A locked chest does not open.
		Click(ChestButton(2));
		EngineHost.StepSeconds(1f);
		Assert.False(Menu.chestPanel.activeSelf);
		Assert.Equal(LevelManager.CHEST_STATE.LOCKED, Map.chests[2].state);
	}

	[Fact]
	public void CompletingALevelRaisesItUsesItsRewardUnlocksTheNextAndSaves()
	{
		StartMenu();
		int stars = GameManager.instance.stars, gold = UserManager.instance.gold;
		LevelManager.LevelInfo level = Map.levels[0];

		Win(0, EASY);

		Assert.Equal(EASY, level.levelInfoData.levelState);
		Assert.True(level.lvlButton.completedButton.gameObject.activeSelf);
		Assert.Same(level.lvlButton.easyFlagNormal, level.lvlButton.completedButton.image.sprite);
		// An easy win adds one star.
		Assert.Equal(stars + 1, GameManager.instance.stars);
		// The easy item reward is marked used as NO_ITEM once won.
		Assert.Equal(ELEMENT_TYPE.NO_ITEM, level.itemsReward.easy.item);
		Assert.True(Map.levels[1].lvlButton.notCompletedButton.gameObject.activeSelf);
		Assert.Equal(UNCOMPLETED, Map.levels[1].levelInfoData.levelState);
		// The level chest opened in the menu held the level's gold.
		Assert.Equal(gold + level.coinsReward.easy, UserManager.instance.gold);
		Assert.Contains("missionCompleted", Events());

		GameData saved = Saved();
		// The save mirrors the map: level 0 at EASY with its easy item used, and level 1 unlocked.
		Assert.Equal(EASY, saved.levelsData[0].levelInfoData.levelState);
		Assert.Equal(ELEMENT_TYPE.NO_ITEM, saved.levelsData[0].itemsReward.easy.item);
		Assert.Equal(UNCOMPLETED, saved.levelsData[1].levelInfoData.levelState);
	}

	[Fact]
	public void CompletingLevelsUnlocksTheirChestsAndScrollsTheMap()
	{
		StartMenu();
		for (int i = 0; i < 3; i++)
			Win(i, EASY);

		MapChestButton chest = Map.chests[2];
		// Winning levels 0 to 2 unlocks the chest at index 2, which glows.
		Assert.Equal(LevelManager.CHEST_STATE.UNLOCKED, chest.state);
		Assert.True(chest.glowChest.gameObject.activeSelf);
		Vector3 place = chest.transform.position;
		EngineHost.StepSeconds(1.5f);
		// An unlocked chest keeps moving, so its position changes within 1.5 seconds.
		Assert.NotEqual(place, chest.transform.position);

		Win(3, EASY);
		Win(4, EASY);
		// After the win at index 4 the scrollbar is still at 0. The win at index 5 moves it to 0.2
		// and unlocks chest 5.
		Assert.Equal(0f, Menu.scrollbar.value);
		Win(5, EASY);
		Assert.Equal(0.2f, Menu.scrollbar.value);
		Assert.Equal(LevelManager.CHEST_STATE.UNLOCKED, Map.chests[5].state);
	}

	[Fact]
	public void OpeningAnUnlockedChestOpensTheChestPanelWithItsType()
	{
		StartMenu();
		MapChestButton chest = Map.chests[2];
		Vector3 place = chest.transform.position;
		for (int i = 0; i < 3; i++)
			Win(i, EASY);
		// Mid-shake, so closing it has to bring it back.
		EngineHost.StepSeconds(1.5f);
		// Only log lines written after this mark are searched.
		int mark = EngineHost.Log.Count;

		Click(ChestButton(2));
		EngineHost.StepSeconds(1f);

		Assert.True(Menu.chestPanel.activeSelf);
		Assert.Contains(EngineHost.Log.Skip(mark), l => l.StartsWith("Chest WOODEN_CHEST:"));
		Product received = (Product)DDNA.Recorded.Last(e => e.Name == "cofre_mapa").Parameters["productsReceived"];
		// The analytics event lists as many items as the chest's current rewards.
		Assert.Equal(GachaManager.instance.currentRewards.Count, ((List<object>)received.Parameters["items"]).Count);
		Assert.Equal(LevelManager.CHEST_STATE.OPENED, chest.state);
		Assert.False(chest.gameObject.activeSelf);
		// Unity's Vector3 == compares approximately, where Assert.Equal would need an exact match
		// after the shake.
		Assert.True(place == chest.transform.position);

		// Opened for good: the next start leaves it hidden.
		Restart();
		Assert.Equal(LevelManager.CHEST_STATE.OPENED, Map.chests[2].state);
		Assert.False(Map.chests[2].gameObject.activeSelf);
	}

	[Fact]
	public void StartingALevelSetsTheMissionSpendsEnergyAndLoadsTheBattle()
	{
		StartMenu();
		int energy = UserManager.instance.GetEnergy();

		GoToBattle(0, EASY);

		PersistentDataObject data = PersistentDataObject.instance;
		// Starting on easy charges the level's easy energy cost.
		Assert.Equal(energy - Map.levels[0].energyNeeded.easy, UserManager.instance.GetEnergy());
		// Level index 0 is stored as mission label 1, and easy as difficulty 0.
		Assert.Equal(1, data.GetInt(INT_PARAMS.missionLabel));
		Assert.Equal(0, data.GetInt(INT_PARAMS.missionDifficulty));
		Assert.False(data.GetBool(BOOL_PARAMS.isTutorial));
		Assert.False(data.GetBool(BOOL_PARAMS.missionContinue));
		// The mission ID is a GUID, and the same value is sent with missionStarted.
		Assert.True(Guid.TryParse(data.GetString(STRING_PARAMS.missionID), out _));
		Assert.Equal(data.GetString(STRING_PARAMS.missionID), DDNA.Recorded.Last(e => e.Name == "missionStarted").Parameters["missionID"]);

		// The screen goes black, the loading screen comes up and loads the battle.
		Assert.True(Menu.fadeBlack.blackImage.gameObject.activeSelf);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.True(EngineHost.StepUntil(() => GameObject.Find("LoadingScreenInit(Clone)") != null, 600));
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
		EngineHost.Step();
		// The level scene holds an instantiated copy of the chosen level's stage.
		Assert.Equal(Map.levels[0].stageInfo.name + "(Clone)", LevelSettings.instance.stageInfo.name);
	}

	[Fact]
	public void NextStartRestoresFlagsRewardsAndChests()
	{
		StartMenu();
		// Each level's wins go up in difficulty, leaving level 0 at HARD, level 1 at MEDIUM and
		// level 2 at EASY.
		foreach (var (level, difficulty) in new[] { (0, EASY), (0, MEDIUM), (0, HARD), (1, EASY), (1, MEDIUM), (2, EASY) })
			Win(level, difficulty);

		Restart();

		MapElementButton hard = Map.levels[0].lvlButton, medium = Map.levels[1].lvlButton, easy = Map.levels[2].lvlButton;
		Assert.Same(hard.hardFlagNormal, hard.completedButton.image.sprite);
		// Stars follow the difficulty reached: three for hard, two for medium, one for easy.
		Assert.All(hard.stars, s => Assert.Same(hard.starOn, s.sprite));
		Assert.Same(medium.normalFlagNormal, medium.completedButton.image.sprite);
		Assert.Equal(new[] { true, true, false }, medium.stars.Select(s => s.sprite == medium.starOn));
		Assert.Same(easy.easyFlagNormal, easy.completedButton.image.sprite);
		Assert.Equal(new[] { true, false, false }, easy.stars.Select(s => s.sprite == easy.starOn));
		// Completing level 2 unlocks level 3 only. Level 4 stays locked.
		Assert.True(Map.levels[3].lvlButton.notCompletedButton.gameObject.activeSelf);
		Assert.Equal(LOCKED, Map.levels[4].levelInfoData.levelState);

		LevelManager.ItemLevels rewards = Map.levels[1].itemsReward;
		Assert.Equal(ELEMENT_TYPE.NO_ITEM, rewards.easy.item);
		Assert.Equal(ELEMENT_TYPE.NO_ITEM, rewards.medium.item);
		// Only the won difficulties' rewards are used up, so level 1's hard item remains.
		Assert.NotEqual(ELEMENT_TYPE.NO_ITEM, rewards.hard.item);

		MapChestButton chest = Map.chests[2];
		// Chest 2 was unlocked by the wins but never opened, so it stays clickable after the
		// restart.
		Assert.Equal(LevelManager.CHEST_STATE.UNLOCKED, chest.state);
		Assert.True(chest.glowChest.gameObject.activeSelf);
		Click(ChestButton(2));
		EngineHost.StepSeconds(1f);
		Assert.True(Menu.chestPanel.activeSelf);
	}

	[Fact]
	public void ALevelStateNeverGoesDown()
	{
		StartMenu();
		Win(0, EASY);
		Win(0, MEDIUM);
		int stars = GameManager.instance.stars;

		// A replay on easy after medium leaves the state at MEDIUM, the stars unchanged, the
		// medium flag shown and MEDIUM saved.
		Win(0, EASY);

		Assert.Equal(MEDIUM, Map.levels[0].levelInfoData.levelState);
		Assert.Equal(stars, GameManager.instance.stars);
		MapElementButton marker = Map.levels[0].lvlButton;
		Assert.Same(marker.normalFlagNormal, marker.completedButton.image.sprite);
		Assert.Equal(MEDIUM, Saved().levelsData[0].levelInfoData.levelState);
	}

	[Fact]
	public void AFinishedRewardStaysUsedUp()
	{
		StartMenu();
		Win(0, EASY);

		// Played again: the level panel offers no item and the chest holds only gold.
		Click(Map.levels[0].lvlButton.completedButton);
		Click(Menu.levelSelectedPanelScript.easyButton);
		Assert.False(Menu.levelSelectedPanelScript.itemReward.gameObject.activeSelf);
		Click(Menu.levelSelectedPanelScript.closeButton);
		Win(0, EASY);
		// The second easy win brings a chest with no items.
		Assert.Empty(GachaManager.instance.currentRewards);
		Assert.Equal(ELEMENT_TYPE.NO_ITEM, Map.levels[0].itemsReward.easy.item);
	}

	[Fact]
	public void ProgressIsSavedOnlyWithEighteenLevels()
	{
		StartMenu();
		Win(0, EASY);
		// One level and one chest are dropped before the second win, leaving 17 of each.
		Map.levels.RemoveAt(17);
		Map.chests.RemoveAt(17);

		Win(1, EASY);

		GameData saved = Saved();
		// The save still holds 18 levels with level 1 uncompleted, so the second win was not
		// saved.
		Assert.Equal(18, saved.levelsData.Count);
		Assert.Equal(UNCOMPLETED, saved.levelsData[1].levelInfoData.levelState);
	}

	[Fact]
	public void ASavedListOfAnotherLengthIsNotRestored()
	{
		StartMenu();
		Win(0, EASY);
		GameData saved = Saved();
		// A save with 17 levels is written back, in the same JSON form Saved reads.
		saved.levelsData.RemoveAt(17);
		PlayerPrefsX.SetString("GameData", JsonUtility.ToJson(saved, true));

		Restart();

		// The shorter list is ignored on restart: level 0 returns to uncompleted with its reward
		// back, and level 1 is locked.
		Assert.Equal(UNCOMPLETED, Map.levels[0].levelInfoData.levelState);
		Assert.True(Map.levels[0].lvlButton.notCompletedButton.gameObject.activeSelf);
		Assert.NotEqual(ELEMENT_TYPE.NO_ITEM, Map.levels[0].itemsReward.easy.item);
		Assert.Equal(LOCKED, Map.levels[1].levelInfoData.levelState);
	}
}
