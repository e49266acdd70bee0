/*
 * Drives the level scene through xUnit facts that step the engine host, click UI buttons and touch
 * world points, then check the stage, the level settings, the GUI manager, the user's stores and
 * the recorded analytics events. Most facts enter through StartFirstLevel or
 * StartFirstLevelEquipped, which go from the menu map to the level scene. They then move between
 * construction and action phases with StartBattle, KillWave or LoseWave. Singletons such as
 * LevelManager.instance, UserManager.instance and PersistentDataObject.instance keep their values
 * across the scene changes within a fact, so checks can compare values read before and after a
 * reload.
 */
using System;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level from start to end ("2_Level"), entered from the map's first level and from the
/// tutorial path: construction and action phases, game over, victory, pause, recover arrows, the
/// items bar, the bracer skill and the base panels.
/// </summary>
public class LevelTests : GameTest
{

	/// <summary>
	/// Level 1 on easy from the map, with what the equipment room sets up done in the room before
	/// going to battle, until the level's first frame has run.
	/// </summary>
	void StartFirstLevelEquipped(Action<EquipmentPanel> equip)
	{
		// The one-second step gives the level-selected panel time to open before its play button
		// is clicked.
		StartMenu();
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(GUIManagerMenu.instance.levelSelectedPanelScript.playButton);
		EquipmentPanel room = GUIManagerMenu.instance.equipmentPanelScript;
		// StepUntil gives up after the step limit of 120, so the assert fails if the equipment
		// room never becomes active.
		Assert.True(EngineHost.StepUntil(() => room.gameObject.activeSelf, 120));
		// The equip callback runs while the room is open and before go-to-battle, so its choice is
		// in place when the level loads: an arrow slot click or a bracer selection.
		equip(room);
		Click(room.goToBattleButton);
		// The larger limit of 3600 covers the scene change. The extra Step runs the level's first
		// frame, so the level's objects exist before the caller checks them.
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
		EngineHost.Step();
	}

	/// <summary>Level 1 with the electric arrows (x5) loaded in the quiver's second slot.</summary>
	void StartFirstLevelWithArrows() => StartFirstLevelEquipped(room => Click(room.arrowsButtons[1]));

	/// <summary>
	/// Counts exact matches of the event name. For example, after one wave has started,
	/// Count("oleada_empieza") is 1.
	/// </summary>
	static int Count(string ev) => Events().Count(e => e == ev);

	/// <summary>
	/// Reads the named parameter of the last recorded event with that name. LINQ's Last throws when
	/// no event matches, which fails the fact.
	/// </summary>
	static object Param(string ev, string key) => DDNA.Recorded.Last(e => e.Name == ev).Parameters[key];

	[Fact]
	public void LevelFromMapSetsUpStageAndShowsBannerThenStartButton()
	{
		StartFirstLevel();

		LevelManager.LevelInfo level = LevelManager.instance.levels[0];
		// Copies of the level's stage, scenario and bases.
		Assert.StartsWith(level.stageInfo.name, Stage.name);
		Assert.StartsWith(level.scenario.name, LevelSettings.instance.scenario.name);
		Assert.StartsWith(level.baseElements.name, LevelSettings.instance.baseElements.name);
		// The first level has six bases, of both tower and strategic types.
		Assert.Equal(6, LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>().Length);
		// On the default screen the archer stands at the iphonePos marker. The tablet fact expects
		// ipadPos instead.
		Assert.Equal(level.characterPosition.iphonePos.position, LevelSettings.instance.characterController.transform.position);

		Assert.True(Stage.IsConstruction());
		// Wave 1 of the stage's 3 waves.
		Assert.Equal("1/3", Gui.wavesText.text);
		Assert.Equal(Stage.initialEctoplasm.ToString(), Gui.extoplasmText.text);
		Assert.True(Gui.buildYourTowers.activeSelf);
		// The banner starts at a quarter of the screen height.
		Assert.Equal(Screen.height / 4f, Gui.buildYourTowers.transform.position.y);
		Assert.False(Gui.startBattleButton.gameObject.activeSelf);
		// The soft leather bracer has no skill: its panel is hidden.
		Assert.False(Gui.bracerPanel.activeSelf);

		// After three seconds the banner has been hidden and has dropped 18 units, and the start
		// button has taken its place.
		EngineHost.StepSeconds(3f);
		Assert.False(Gui.buildYourTowers.activeSelf);
		Assert.Equal(Screen.height / 4f - 18f, Gui.buildYourTowers.transform.position.y);
		Assert.True(Gui.startBattleButton.gameObject.activeSelf);
	}

	[Fact]
	public void TutorialPathOnTabletSetsUpTutorialStage()
	{
		// A new player on a 4:3 tablet: the title, then the loading screen's tutorial path.
		EngineHost.Reset(prefs);
		Scenes.Register();
		EngineHost.SetScreen(2048, 1536);
		SceneManager.LoadScene(Scenes.Title);
		EngineHost.Step();
		// For this new player, passing the title ends in the level scene rather than the menu.
		PassTitle();
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);

		TutorialManager.TutorialInfo tutorial = TutorialManager.instance.tutorial;
		Assert.StartsWith(tutorial.stageInfo.name, Stage.name);
		Assert.StartsWith(tutorial.scenario.name, LevelSettings.instance.scenario.name);
		Assert.StartsWith(tutorial.baseElements.name, LevelSettings.instance.baseElements.name);
		// On the 4:3 screen the archer is placed at ipadPos, where level 1 on the default screen
		// uses iphonePos.
		Assert.Equal(tutorial.characterPosition.ipadPos.position, LevelSettings.instance.characterController.transform.position);
		// No recovering arrows and no pause in the tutorial battle.
		Assert.False(Gui.recoverArrowsButton.gameObject.activeSelf);
		Assert.False(Gui.pauseButton.gameObject.activeSelf);

		// The Step after StartBattle lets the wave spawn, so Stage.enemies[0] exists before its
		// type is compared with the tutorial's first enemy.
		StartBattle();
		EngineHost.Step();
		Assert.Equal(tutorial.enemies[0].enemy, Stage.enemies[0].type);
	}

	[Fact]
	public void StartBattleStartsTheWaveAndItsEnemiesComeOutOnTheirPaths()
	{
		StartFirstLevel();
		StartBattle();
		EngineHost.Step();

		Assert.False(Stage.IsConstruction());
		Assert.False(Gui.startBattleButton.gameObject.activeSelf);
		// Exactly one wave-start event follows the single StartBattle.
		Assert.Equal(1, Count("oleada_empieza"));
		EnemyController enemy = Assert.Single(Stage.enemies);
		Assert.Equal(LevelManager.instance.levels[0].enemies[0].enemy, enemy.type);
		// The wave's only enemy takes the stage's first path.
		Assert.Same(Stage.paths[0], enemy.selectedPath);
		Vector3 start = Stage.paths[0].wayPointsInit[0].position;
		EngineHost.StepSeconds(2f);
		// Two seconds later the enemy has moved to a smaller z than the path's first waypoint, so
		// it walks toward decreasing z.
		Assert.True(enemy.transform.position.z < start.z);
	}

	[Fact]
	public void SureStartDialogCancelsOrStartsTheBattle()
	{
		StartFirstLevel();
		// The start button shows only after the banner has gone, which takes about three seconds
		// (see the first fact).
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		Transform dialog = Gui.sureStartBattlePanel.transform;

		Gui.OpenSureStartBattle();
		// Each half-second step lets the dialog finish showing or hiding before activeSelf is
		// read.
		EngineHost.StepSeconds(0.5f);
		Assert.True(dialog.gameObject.activeSelf);
		Click(dialog.Find("CancelButton").GetComponent<Button>());
		EngineHost.StepSeconds(0.5f);
		Assert.False(dialog.gameObject.activeSelf);
		// Cancel leaves the stage in construction, with no wave started.
		Assert.True(Stage.IsConstruction());

		Gui.OpenSureStartBattle();
		EngineHost.StepSeconds(0.5f);
		Click(dialog.Find("ConfirmButton").GetComponent<Button>());
		// Confirm starts the battle at once, which is checked before any step. The dialog only
		// hides after the following half second.
		Assert.False(Stage.IsConstruction());
		Assert.Equal(1, Count("oleada_empieza"));
		EngineHost.StepSeconds(0.5f);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void StartBattleOutsideConstructionDoesNothing()
	{
		StartFirstLevel();
		StartBattle();
		// A battle is already running, so the button click and the direct ConfirmStartBattle call
		// must both be ignored.
		Click(Gui.startBattleButton);
		Gui.ConfirmStartBattle();
		EngineHost.StepSeconds(1f);

		// Still one wave-start event, one enemy and wave "1/3", so neither extra start took
		// effect.
		Assert.Equal(1, Count("oleada_empieza"));
		Assert.Single(Stage.enemies);
		Assert.Equal("1/3", Gui.wavesText.text);
	}

	/// <summary>Starts the wave and lets its enemy walk to the archer.</summary>
	static void LoseWave()
	{
		StartBattle();
		// With no defence built, the wave's enemy reaches the archer. The 3600-step limit allows
		// for the walk along the path.
		Assert.True(EngineHost.StepUntil(() => Gui.gameOver.activeSelf, 60 * 60));
	}

	[Fact]
	public void EnemyAtTheEndKillsArcherAndGameOverMenuGoesBackToMenu()
	{
		StartFirstLevel();
		LoseWave();

		Assert.True(LevelSettings.instance.characterController.IsDead());
		// The game-over panel shows energySelected, which is the energy a replay would cost.
		Assert.Equal(LevelManager.instance.energySelected.ToString(), Gui.gameOverEnergyText.text);
		// The failure event's terminationReason is the killing enemy's type as a string.
		Assert.Equal(LevelManager.instance.levels[0].enemies[0].enemy.ToString(), Param("missionFailed", "terminationReason"));

		Click(Gui.gameOverMenuButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Menu, 600));
		// Assert.True with == is used because Unity's overloaded == reports a destroyed object as
		// null, even though the C# reference is still set.
		Assert.True(LevelSettings.instance == null);
	}

	[Fact]
	public void GameOverReplaySpendsEnergyAndReloadsTheLevel()
	{
		StartFirstLevel();
		LoseWave();
		// Energy is read after the loss, so the check below isolates what the replay costs. For
		// example, 10 energy and energySelected 2 leaves 8.
		int energy = UserManager.instance.GetEnergy();
		string mission = PersistentDataObject.instance.GetString(STRING_PARAMS.missionID);
		LevelSettings first = LevelSettings.instance;

		Assert.True(Gui.gameOverReplayButton.interactable);
		Click(Gui.gameOverReplayButton);
		// The wait ends only when a LevelSettings other than the first exists, which shows the
		// level scene was reloaded.
		Assert.True(EngineHost.StepUntil(() => LevelSettings.instance != null && LevelSettings.instance != first, 600));
		EngineHost.Step();

		Assert.Equal(energy - LevelManager.instance.energySelected, UserManager.instance.GetEnergy());
		// A replay starts a new mission, so the stored missionID changes.
		Assert.NotEqual(mission, PersistentDataObject.instance.GetString(STRING_PARAMS.missionID));
		Assert.False(LevelSettings.instance.characterController.IsDead());
		Assert.Equal("1/3", Gui.wavesText.text);
	}

	[Fact]
	public void GameOverReplayDisabledWithoutEnoughEnergy()
	{
		StartFirstLevel();
		// The delta is target minus current, which sets energy to energySelected - 1. For example,
		// with energySelected 5 and 20 energy the delta is -16, leaving 4.
		UserManager.instance.ModifyEnergy(LevelManager.instance.energySelected - 1 - UserManager.instance.GetEnergy(), false);
		LoseWave();

		Assert.False(Gui.gameOverReplayButton.interactable);
		Click(Gui.gameOverReplayButton);
		// A click on the disabled button changes nothing: the scene, the game-over panel and the
		// energy all stay as they were.
		EngineHost.StepSeconds(3f);
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);
		Assert.True(Gui.gameOver.activeSelf);
		Assert.Equal(LevelManager.instance.energySelected - 1, UserManager.instance.GetEnergy());
	}

	[Fact]
	public void ALevelShotThroughWinsAndRewardsCompleteTheLevelInTheMenu()
	{
		StartFirstLevel();
		// The running total starts at the ectoplasm the stage began with. Each cleared wave adds
		// ectoplasmPerWave to it.
		int ectoplasm = Stage.ectoplasm;
		// The loop plays every wave but the last. With totalWaves 3, it shows "2/3" after wave 1
		// and "3/3" after wave 2.
		for (int wave = 1; wave < Stage.totalWaves; wave++)
		{
			StartBattle();
			KillWave();
			// Each wave cleared brings the next construction phase and its ectoplasm.
			Assert.True(Stage.IsConstruction());
			Assert.Equal((wave + 1) + "/" + Stage.totalWaves, Gui.wavesText.text);
			// The compound assignment updates the running total and checks it in one step.
			Assert.Equal((ectoplasm += Stage.ectoplasmPerWave).ToString(), Gui.extoplasmText.text);
			Assert.False(Gui.victory.activeSelf);
		}
		StartBattle();
		KillWave();
		// The gold the last enemy left is collected with a touch.
		int gold = UserManager.instance.gold;
		// Touching the gold chest's position collects it, adding its gold field to the user's
		// gold.
		TouchAt(LevelSettings.instance.goldChest.transform.position);
		Assert.Equal(gold + LevelSettings.instance.goldChest.gold, UserManager.instance.gold);
		Assert.True(Gui.victory.activeSelf);
		// One victory event per wave, the last one included.
		Assert.Equal(Stage.totalWaves, Count("oleada_victoria"));
		EngineHost.StepSeconds(2.5f);
		// The stars show after 2.5 seconds. Only the easy star is lit for a win on easy.
		Assert.True(Gui.easyStar.gameObject.activeSelf);
		Assert.False(Gui.mediumStar.gameObject.activeSelf);
		Assert.False(Gui.hardStar.gameObject.activeSelf);

		Click(Gui.victoryRewardsButton);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		// Winning on easy raises level 0 to EASY and unlocks level 1 as UNCOMPLETED.
		Assert.Equal(LevelManager.LEVEL_STATE.EASY, LevelManager.instance.levels[0].levelInfoData.levelState);
		Assert.Equal(LevelManager.LEVEL_STATE.UNCOMPLETED, LevelManager.instance.levels[1].levelInfoData.levelState);
		Assert.True(GUIManagerMenu.instance.chestPanel.activeSelf);
		// The menu's chest carries the level's easy coin reward.
		Assert.Equal(LevelManager.instance.levels[0].coinsReward.easy, GachaManager.instance.goldReward);
		Assert.Equal(1, Count("missionCompleted"));
	}

	[Fact]
	public void ATouchInBattleShootsTheArrowInHandWhereItPoints()
	{
		StartFirstLevelWithArrows();
		EnemyController enemy() => Stage.enemies[0];
		// A touch during construction fires nothing, so the shot counter stays at 0.
		TouchAt(Vector3.zero);
		Assert.Equal(0, PersistentDataObject.instance.GetInt(INT_PARAMS.missionShots));
		StartBattle();
		// Items button 1 selects the electric arrow for the shots that follow.
		Click(Gui.items[1]);
		EngineHost.Step();
		int health = enemy().health;

		// The electric arrow hits the shield-bearer, weak to it, and is spent.
		Shoot(enemy());
		// The electric arrow takes the fixed amount checked here from this enemy's health and uses
		// up one of the 5 arrows.
		Assert.Equal(health - 22, enemy().health);
		Assert.Equal(4, UserManager.instance.selectedArrows[1].amount);
		Assert.Equal("x4", Gui.items[1].transform.Find("Amount").GetComponent<Text>().text);
		// A shot at nothing is lost; an empty slot fires nothing.
		for (int i = 0; i < 5; i++)
			TouchAt(new Vector3(20f, 0f, 0f));
		Assert.Equal(0, UserManager.instance.selectedArrows[1].amount);
		Assert.Equal(5, PersistentDataObject.instance.GetInt(INT_PARAMS.missionShots));
		// Slot 0 holds the basic arrow. One basic shot kills the enemy, which makes 6 shots in all
		// and 1 basic arrow.
		Click(Gui.items[0]);
		Shoot(enemy());
		Assert.True(enemy().IsDead());
		Assert.Equal((6, 1), (PersistentDataObject.instance.GetInt(INT_PARAMS.missionShots), PersistentDataObject.instance.GetInt(INT_PARAMS.missionBasicArrows)));
		// Paused, a touch shoots nothing.
		Click(Gui.pauseButton);
		// While paused the touch is ignored, so the shot count stays at 6.
		TouchAt(Vector3.zero);
		Assert.Equal(6, PersistentDataObject.instance.GetInt(INT_PARAMS.missionShots));
	}

	[Fact]
	public void ABuiltTowerKillsTheEnemiesInItsRangeWithNoShotFired()
	{
		StartFirstLevel();
		// The quest is drawn with a predicate on its item type, which ties it to archer towers.
		Quest quest = Draw(0, QuestManager.QUEST_TYPES.TOWERS, q => ((ItemQuest)q).itemType == ELEMENT_TYPE.TOWER_ARCHER);
		// The first tower base whose panel opens downward, so buildTowerDown is the panel that
		// opens.
		BaseElement near = LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>().First(b => b.type == BASE_TYPE.TOWER);
		TouchAt(near.transform.position);
		Click(Gui.buildTowerDown.GetComponent<BaseElementPanel>().options[0].button);
		StartBattle();
		EngineHost.Step();
		EnemyController enemy = Stage.enemies[0];
		// The wave counter passing 0 shows the wave was cleared with the tower alone.
		Assert.True(EngineHost.StepUntil(() => Stage.currentWave > 0, 3600));
		// The kill is marked as OTHER damage, not as archer damage, and no shot was counted.
		Assert.Equal(Damage.ORIGIN_DAMAGE.OTHER, enemy.deadDamage.originDamage);
		Assert.False(LevelSettings.instance.characterController.IsDead());
		Assert.Equal(0, PersistentDataObject.instance.GetInt(INT_PARAMS.missionShots));
		// The archer-tower quest counts the tower's kills.
		Assert.Equal(Math.Min(PersistentDataObject.instance.GetInt(INT_PARAMS.missionWaveEnemyArmySize), quest.target), quest.progress);
	}

	[Fact]
	public void ForceVictoryWinsAtOnce()
	{
		StartFirstLevel();
		StartBattle();
		EngineHost.Step();
		EnemyController enemy = Stage.enemies[0];

		// ForceVictory is called in mid-wave. The three-second step lets the victory panel appear.
		Gui.ForceVictory();
		EngineHost.StepSeconds(3f);
		Assert.True(Gui.victory.activeSelf);
		// The wave's enemy is gone and no other comes.
		Assert.True(enemy == null);
		Assert.Empty(Stage.enemies);
		// No wave was cleared by killing, so no victory event is recorded.
		Assert.Equal(0, Count("oleada_victoria"));
	}

	[Fact]
	public void TutorialBattleWonGoesToTheMenuWithTheTutorialChest()
	{
		StartTutorialLevel();
		// This loop, unlike the map level's, runs every wave of the tutorial stage.
		for (int wave = 0; wave < Stage.totalWaves; wave++)
		{
			StartBattle();
			KillWave();
		}
		EngineHost.StepSeconds(2.5f);
		Assert.True(Gui.victory.activeSelf);

		Click(Gui.victoryRewardsButton);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.True(GUIManagerMenu.instance.chestPanel.activeSelf);
		// The tutorial's own coin reward and item count fill the chest, not a map level's.
		Assert.Equal(TutorialManager.instance.tutorial.coinsReward, GachaManager.instance.goldReward);
		Assert.Equal(TutorialManager.instance.tutorial.itemsReward.Length, GachaManager.instance.currentRewards.Count);
		// The map's levels are not touched by the tutorial battle.
		Assert.Equal(LevelManager.LEVEL_STATE.UNCOMPLETED, LevelManager.instance.levels[0].levelInfoData.levelState);
		Assert.Equal(1, Count("missionCompleted"));
	}

	[Fact]
	public void PauseStopsTheBattleAndTheBoardDropsOnUnscaledTimeUntilUnpaused()
	{
		StartFirstLevel();
		StartBattle();
		// After one second the enemy is on its path, so a frozen position can be seen.
		EngineHost.StepSeconds(1f);
		Transform enemy = Stage.enemies[0].transform;

		Click(Gui.pauseButton);
		Vector3 at = enemy.position;
		float time = Time.time;
		EngineHost.StepSeconds(1f);
		// Pause sets timeScale to 0, which freezes scaled time.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Gui.pause.activeSelf);
		// The pause board still reaches pausePos, because it moves on unscaled time.
		Assert.Equal(Gui.pausePos.position, Gui.pauseBackground.position);
		Assert.Equal(at, enemy.position);
		// Time.time is scaled, so it does not advance during the paused second.
		Assert.Equal(time, Time.time);

		Click(Gui.pause.transform.Find("ResumeButton").GetComponent<Button>());
		// Resume restores timeScale at once. The board takes the next half second to hide, after
		// which the enemy moves again.
		Assert.Equal(1f, Time.timeScale);
		EngineHost.StepSeconds(0.5f);
		Assert.False(Gui.pause.activeSelf);
		Assert.NotEqual(at, enemy.position);
	}

	[Fact]
	public void PauseMenuButtonGoesBackToTheMenuUnpaused()
	{
		StartFirstLevel();
		Click(Gui.pauseButton);
		Click(Gui.menuButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Menu, 600));
		// Leaving through the menu button sets timeScale back to 1 and clears isPaused. A leftover
		// 0 would freeze scaled time in the menu.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameManager.instance.isPaused);
	}

	[Fact]
	public void AbandonFromThePauseBoardGoesBackToTheMenuUnpaused()
	{
		StartFirstLevel();
		Click(Gui.pauseButton);
		Click(Gui.pause.transform.Find("AbandonButton").GetComponent<Button>());
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Menu, 600));
		// Abandoning records one missionAbandoned event and unpauses, like the menu button.
		Assert.Equal(1, Count("missionAbandoned"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameManager.instance.isPaused);
	}

	[Fact]
	public void PauseIsIgnoredWhileTheArcherIsDead()
	{
		StartFirstLevel();
		LoseWave();
		// Pausing is refused while the archer is dead, so neither time nor the pause board
		// changes.
		Click(Gui.pauseButton);
		EngineHost.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameManager.instance.isPaused);
		Assert.False(Gui.pause.activeSelf);
	}

	[Fact]
	public void RecoverArrowsBuysBackTheQuiverInConstruction()
	{
		StartFirstLevelWithArrows();
		Button recover = Gui.recoverArrowsButton;
		// The button's cost label shows the user's recoverArrowsCost.
		Assert.Equal(UserManager.instance.recoverArrowsCost.ToString(), Gui.recoverArrowsCost.text);
		// Nothing to recover yet.
		Assert.False(recover.interactable);

		StartBattle();
		// Two arrows are spent from slot 1 directly, without shooting, so 5 becomes 3.
		UserManager.instance.UseArrow(1);
		UserManager.instance.UseArrow(1);
		Assert.Equal("x3", Gui.items[1].transform.Find("Amount").GetComponent<Text>().text);
		KillWave();

		int gems = UserManager.instance.GetGems();
		// Back in construction with arrows missing, the button becomes available.
		Assert.True(recover.interactable);
		Click(recover);
		// One purchase takes recoverArrowsCost gems and updates the gems label.
		Assert.Equal(gems - UserManager.instance.recoverArrowsCost, UserManager.instance.GetGems());
		Assert.Equal(UserManager.instance.GetGems().ToString(), Gui.gemsText.text);
		Assert.Equal("x5", Gui.items[1].transform.Find("Amount").GetComponent<Text>().text);
		Assert.Equal(5, UserManager.instance.selectedArrows[1].amount);
		// The refill brings slot 1 back to 5, so the button is disabled again.
		Assert.False(recover.interactable);
		Assert.Equal(1, Count("recarga_flechas"));
	}

	[Fact]
	public void RecoverArrowsNotOfferedWithoutTheGems()
	{
		StartFirstLevelWithArrows();
		// The delta sets gems to one below the cost. For example, a cost of 10 with 25 gems gives
		// -16, leaving 9.
		UserManager.instance.ModifyGems(UserManager.instance.recoverArrowsCost - 1 - UserManager.instance.GetGems());
		StartBattle();
		UserManager.instance.UseArrow(1);
		KillWave();

		Assert.True(Stage.IsConstruction());
		// Arrows are missing but the gems fall short, so the button stays disabled in
		// construction.
		Assert.False(Gui.recoverArrowsButton.interactable);
	}

	[Fact]
	public void ItemsBarShowsTheQuiverSelectsAnArrowAndCountsItDown()
	{
		StartFirstLevelWithArrows();
		Button[] items = Gui.items;
		Text amount = items[1].transform.Find("Amount").GetComponent<Text>();
		Assert.True(items[0].gameObject.activeSelf && items[1].gameObject.activeSelf);
		// Two slots are filled, so only the first two item buttons are shown.
		Assert.False(items[2].gameObject.activeSelf);
		// The first slot's amount label is empty, while slot 1 shows its count as "x5".
		Assert.Equal("", items[0].transform.Find("Amount").GetComponent<Text>().text);
		Assert.Equal("x5", amount.text);

		Click(items[1]);
		ItemInfo electric = UserManager.instance.selectedArrows[1].arrow.GetComponent<ItemInfo>();
		ItemInfo normal = UserManager.instance.selectedArrows[0].arrow.GetComponent<ItemInfo>();
		// The selected arrow shows its pushed icon, and the other slot shows its disabled icon.
		Assert.Same(electric.gameIconPushed, items[1].image.sprite);
		Assert.Same(normal.gameIconDisabled, items[0].image.sprite);

		StartBattle();
		for (int i = 0; i < 5; i++)
			UserManager.instance.UseArrow(1);
		// Once its count reaches 0, the slot shows "x0", turns grey and no longer takes clicks.
		Assert.Equal("x0", amount.text);
		Assert.False(items[1].interactable);
		Assert.Equal(Color.grey, items[1].image.color);
	}

	[Fact]
	public void BracerSkillButtonRunsTheSkillThenRecharges()
	{
		// The equip step selects the goblin bracer by its index in the user's bracer list.
		StartFirstLevelEquipped(room => UserManager.instance.SetSelectedBracer(UserManager.instance.bracers.FindIndex(b => b.type == ELEMENT_TYPE.BRACER_GOBLIN)));

		Bracer bracer = LevelSettings.instance.characterController.bracerScript;
		// A bracer with a skill shows the panel with its ability icon, unlike the soft leather
		// bracer.
		Assert.True(Gui.bracerPanel.activeSelf);
		Assert.Same(bracer.GetComponent<ItemInfo>().abilityIcon, Gui.skillImage.sprite);
		Assert.True(Gui.bracerButton.interactable);

		StartBattle();
		EngineHost.Step();
		Click(Gui.bracerButton);
		// Using the skill activates it, disables the button and counts one bracer use for the
		// mission.
		Assert.True(bracer.skillActived);
		Assert.False(Gui.bracerButton.interactable);
		Assert.Equal(1, PersistentDataObject.instance.GetInt(INT_PARAMS.missionBracer));
		KillWave();

		// Halfway through the recharge the fill is checked against 0.4–0.6 rather than 0.5
		// exactly, to allow for step granularity.
		EngineHost.StepSeconds(bracer.skillTime + bracer.rechargeTime / 2);
		Assert.False(bracer.skillActived);
		Assert.InRange(Gui.skillImage.fillAmount, 0.4f, 0.6f);
		Assert.False(Gui.bracerButton.interactable);
		// The extra half second is a margin, so the recharge has surely finished: fill is 1 and
		// the button works again.
		EngineHost.StepSeconds(bracer.rechargeTime / 2 + 0.5f);
		Assert.Equal(1f, Gui.skillImage.fillAmount);
		Assert.True(Gui.bracerButton.interactable);
	}

	[Fact]
	public void BasePanelsBuildUpgradeAndDeleteAtTheBaseTapped()
	{
		StartFirstLevel();
		BaseElement[] bases = LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>();
		// Bases are picked by panelUp: the tower without it opens buildTowerDown, and the tower
		// with it opens buildTowerUp.
		BaseElement leftTower = bases.First(b => b.type == BASE_TYPE.TOWER && !b.panelUp);
		BaseElement rightTower = bases.First(b => b.type == BASE_TYPE.TOWER && b.panelUp);
		BaseElement strategic = bases.First(b => b.type == BASE_TYPE.STRATEGIC && b.panelUp);
		int ectoplasm = Stage.ectoplasm;

		// Each panel opens beside its base on the canvas: left or right, below or above.
		TouchAt(leftTower.transform.position);
		Vector3 below = Gui.buildTowerDown.GetComponent<RectTransform>().anchoredPosition3D;
		Assert.True(Gui.buildTowerDown.activeSelf);
		// The panel for the left tower is anchored left of the canvas centre.
		Assert.True(below.x < 0f);
		TouchAt(rightTower.transform.position);
		Vector3 above = Gui.buildTowerUp.GetComponent<RectTransform>().anchoredPosition3D;
		// Opening the right tower's panel closes the left one. The new panel sits to the right and
		// higher.
		Assert.False(Gui.buildTowerDown.activeSelf);
		Assert.True(above.x > 0f && above.y > below.y);

		BaseElementPanel build = Gui.buildTowerUp.GetComponent<BaseElementPanel>();
		Click(build.options[0].button);
		Assert.False(Gui.buildTowerUp.activeSelf);
		// The built tower takes the type of option 0's Towers prefab.
		Assert.Equal(build.options[0].prefab.GetComponent<Towers>().type, rightTower.tower.type);
		// Each build subtracts its option's cost from the running ectoplasm total.
		Assert.Equal((ectoplasm -= build.options[0].cost).ToString(), Gui.extoplasmText.text);
		Assert.Equal(1, Count("torre_construye"));

		TouchAt(strategic.transform.position);
		BaseElementPanel buildStrategic = Gui.buildStrategicUp.GetComponent<BaseElementPanel>();
		Click(buildStrategic.options[0].button);
		Assert.NotNull(strategic.strategic);
		Assert.Equal((ectoplasm -= buildStrategic.options[0].cost).ToString(), Gui.extoplasmText.text);
		// Touching a base that has a strategic element opens the delete panel instead of the build
		// panel.
		TouchAt(strategic.transform.position);
		Assert.True(Gui.deleteStrategic.activeSelf);
		Click(Gui.deleteStrategic.GetComponent<DeleteStrategicPanel>().deleteButton);
		Assert.True(strategic.strategic == null);
		Assert.False(Gui.deleteStrategic.activeSelf);

		// Bases answer only in construction: the wave brings the ectoplasm for the upgrade.
		StartBattle();
		// During the battle the touch opens no panel.
		TouchAt(rightTower.transform.position);
		Assert.False(Gui.upgradeTower.activeSelf);
		KillWave();

		UpgradeTowerPanel upgrade = Gui.upgradeTower.GetComponent<UpgradeTowerPanel>();
		TowerAttack attack = rightTower.tower.GetComponent<TowerAttack>();
		int damage = attack.damage.damage;
		TouchAt(rightTower.transform.position);
		Assert.True(Gui.upgradeTower.activeSelf);
		Assert.Equal(upgrade.upgradeCosts[0].ToString(), upgrade.upgradeCostText.text);
		Click(upgrade.upgradeButton);
		Assert.Equal(2, rightTower.towerLevel);
		Assert.True(attack.damage.damage > damage);
		// The wave's ectoplasm is added and the first upgrade cost is subtracted. The ectoplasm
		// variable itself is not updated here.
		Assert.Equal((ectoplasm + Stage.ectoplasmPerWave - upgrade.upgradeCosts[0]).ToString(), Gui.extoplasmText.text);
		Assert.Equal(1, Count("torre_upgrade"));

		TouchAt(rightTower.transform.position);
		// The destroy button sits on the same upgrade panel. It removes the tower and records one
		// destroy event.
		Click(upgrade.destroyButton);
		Assert.True(rightTower.tower == null);
		Assert.Equal(1, Count("torre_destruye"));
	}

	[Fact]
	public void BuildPanelsOfferOnlyTheUnlockedElements()
	{
		StartFirstLevel();
		ElementsStore.instance.UnlockElement(ELEMENT_TYPE.TOWER_ICE);
		// Touching each base with panelUp opens buildTowerUp and buildStrategicUp, so their
		// options can be read.
		foreach (BaseElement b in LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>().Where(e => e.panelUp))
			TouchAt(b.transform.position);
		// Of the first four tower options, only the first and third are shown after the extra
		// unlock. Only the first strategic option is shown.
		Assert.Equal(new[] { true, false, true, false }, Offered(Gui.buildTowerUp).Take(4));
		Assert.Equal(new[] { true, false }, Offered(Gui.buildStrategicUp));
	}

	/// <summary>
	/// Reads each option's button in order, as shown (true) or hidden (false).
	/// </summary>
	static bool[] Offered(GameObject panel) => panel.GetComponent<BaseElementPanel>().options.Select(o => o.button.gameObject.activeSelf).ToArray();
}
