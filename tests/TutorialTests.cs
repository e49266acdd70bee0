using System;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TutorialManager.TUTORIAL_STEPS;

/// <summary>
/// The first-time tutorial (TutorialManager): a new player's lessons in the tutorial battle, at
/// its chest, in the inventory, on the map and in the equipment room, moved on by the screens
/// that trigger them, and the barricade, bracer and throw lessons. The lesson texts that end
/// some steps (1 to 3, 5 to 7, 9 to 10, 11 to 13, the barricade's) are not in the code: a test
/// ends those steps as they would, with FinishStep and StartStep.
/// </summary>
public class TutorialTests : GameTest
{
	static TutorialManager Tut => TutorialManager.instance;
	static GUIManagerMenu Menu => GUIManagerMenu.instance;

	static readonly string[] Gameplay = { "blocker", "quiverBlocker", "bracerBlocker", "pauseBlocker", "startGameBlocker" };
	static readonly string[] MainMenu = { "blocker", "topBlocker", "playerUnlockBlocker", "inventoryBlocker", "darkBookBlocker", "shopBlocker", "levelBlocker", "chestsMenuBlocker" };
	static readonly string[] Inventory = { "blocker", "topBlocker", "backBlocker", "buttonsInventoryBlocker", "defaultArrowInventoryBlocker" };
	static readonly string[] Equipment = { "blocker", "quiverBlocker", "arrowsBlocker", "bowsBlocker", "bracersBlocker", "backBlocker", "goToBattleBlocker" };

	/// <summary>A lesson text that is not in the code ends its step and starts the next.</summary>
	static void Text(TutorialManager.TUTORIAL_STEPS next)
	{
		Tut.FinishStep();
		Tut.StartStep(next);
	}

	/// <summary>The blockers of the device that are on, by name (tablet names without "Ipad").</summary>
	static string[] Covered(bool ipad = false) => typeof(TutorialManager).GetFields()
		.Where(f => f.FieldType == typeof(GameObject) && f.Name.Contains("locker") && f.Name.EndsWith("Ipad") == ipad && ((GameObject)f.GetValue(Tut)).activeSelf)
		.Select(f => ipad ? f.Name.Substring(0, f.Name.Length - 4) : f.Name).OrderBy(n => n).ToArray();

	static string[] Except(string[] set, params string[] uncovered) => set.Except(uncovered).OrderBy(n => n).ToArray();

	/// <summary>Whether the hand shows, at the place of the step for the device.</summary>
	static bool HandAt(TutorialManager.TUTORIAL_STEPS step, bool ipad = false)
	{
		Transform[] places = ipad ? Tut.handPositionsIpad : Tut.handPositionsPhone;
		return Tut.hand.activeSelf && Tut.tutorialCamera.activeSelf && Tut.hand.transform.position == places[(int)step - 1].position;
	}

	static string[] Ftue() => DDNA.Recorded.Where(e => e.Name == "ftueLandmark").Select(e => e.Parameters["ftueStepName"].ToString()).ToArray();

	static string LastFtue() => Ftue().Last();

	static void Hit(EnemyController e, int damage = 1, Damage.DAMAGE_TYPE type = Damage.DAMAGE_TYPE.NORMAL) =>
		e.GetDamageNormal(new Damage { damage = damage, damageType = type, originDamage = Damage.ORIGIN_DAMAGE.ARROW });

	/// <summary>A new player back in the menu with the tutorial battle's chest up, the battle won at its last step.</summary>
	void ToTheTutorialChest()
	{
		StartTutorialLevel();
		Tut.currentStep = STEP14;
		Gui.ForceVictory();
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP15, 600));
		Click(Gui.victoryRewardsButton);
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP16, 600));
	}

	/// <summary>A player past the tutorial in the map's first level, setup run in the menu before.</summary>
	void FirstLevel(Action setup = null)
	{
		StartMenu();
		setup?.Invoke();
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(Menu.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(2f);
		Click(Menu.equipmentPanelScript.goToBattleButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FirstWaveLessonTeachesTheShotAndTheQuiverOnTheDevicesBlockersAndHandPlaces(bool ipad)
	{
		EngineHost.Reset(prefs);
		Scenes.Register();
		if (ipad)
			EngineHost.SetScreen(2048, 1536);
		SceneManager.LoadScene(Scenes.Title);
		EngineHost.Step();
		PassTitle();
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);

		// The build banner leaving starts the lesson: the hand points at the arrows.
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.Equal(STEP1, Tut.currentStep);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered(ipad));
		Assert.Empty(Covered(!ipad));
		Assert.True(HandAt(STEP1, ipad));

		Text(STEP2);
		Text(STEP3);
		Assert.Equal(Except(Gameplay, "startGameBlocker"), Covered(ipad));
		EngineHost.Step();
		Assert.True(HandAt(STEP3, ipad));
		Click(Gui.startBattleButton);
		Assert.Equal((STEP4, "PulsaStartBattle_1"), (Tut.currentStep, LastFtue()));
		Assert.False(Tut.hand.activeSelf);

		// The shield-bearer stops halfway and his special move moves the lesson on; the hand comes
		// three seconds later. Hitting him is recorded.
		EngineHost.Step();
		EnemyController escudero = Stage.enemies[0];
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP5, 3600));
		Assert.False(Tut.hand.activeSelf);
		EngineHost.StepSeconds(2.9f);
		Assert.False(Tut.hand.activeSelf);
		EngineHost.StepSeconds(0.2f);
		Assert.True(HandAt(STEP5, ipad));
		Hit(escudero);
		Assert.Equal("GolpeaZombie_1", LastFtue());

		// The knight stops halfway too; a hit on him uncovers the quiver, and taking the electric
		// arrows from it moves on.
		Text(STEP6);
		EnemyController knight = null;
		Assert.True(EngineHost.StepUntil(() => Stage.enemies.Count > 1 && (knight = Stage.enemies[1]).currentState == ENEMY_STATE.STOP, 3600));
		Text(STEP7);
		Hit(knight);
		Assert.Equal(STEP8, Tut.currentStep);
		Assert.Equal(Except(Gameplay, "quiverBlocker"), Covered(ipad));
		Click(Gui.items[1]);
		Assert.Equal((STEP9, "PulsaX5"), (Tut.currentStep, LastFtue()));
		Hit(knight);
		Assert.Equal((STEP9, "GolpeaZombie_2"), (Tut.currentStep, LastFtue()));
		Assert.Equal(ENEMY_STATE.STOP, escudero.currentState);
	}

	[Fact]
	public void LaterWavesLessonStartsTheirBattlesAndTheVictoryLeadsToTheChest()
	{
		StartTutorialLevel();
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		// The first wave's lesson (above) ends at step 10.
		Tut.currentStep = STEP10;
		StartBattle();
		KillWave(Damage.DAMAGE_TYPE.EXPLOSIVE);

		// The second wave's banner leaving moves on; the lesson texts lead to its battle.
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.True(HandAt(STEP11));
		Text(STEP12);
		Text(STEP13);
		Assert.Equal(Except(Gameplay, "startGameBlocker"), Covered());
		EngineHost.Step();
		Assert.True(HandAt(STEP13));
		Click(Gui.startBattleButton);
		Assert.Equal((STEP14, "PulsaStartBattle_2"), (Tut.currentStep, LastFtue()));
		Assert.Equal(Except(Gameplay.Append("destructBlocker").ToArray(), "quiverBlocker", "startGameBlocker"), Covered());
		Assert.False(Tut.hand.activeSelf);
		KillWave(Damage.DAMAGE_TYPE.EXPLOSIVE);

		// The third battle is only recorded.
		StartBattle();
		Assert.Equal((STEP14, "PulsaStartBattle_3"), (Tut.currentStep, LastFtue()));
		KillWave(Damage.DAMAGE_TYPE.EXPLOSIVE);

		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP15, 600));
		Assert.True(Gui.victory.activeSelf);
		Assert.Equal("ApareceReward_1", LastFtue());
		Assert.Empty(Covered());
		EngineHost.Step();
		Assert.True(HandAt(STEP15));

		Click(Gui.victoryRewardsButton);
		Assert.Equal("PulsaReward_1", LastFtue());
		Assert.True(EngineHost.StepUntil(() => Menu.chestPanel.activeSelf, 600));
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.Equal(STEP16, Tut.currentStep);
	}

	[Fact]
	public void ChestLessonOpensTheChestAndEndsPointingAtTheInventory()
	{
		ToTheTutorialChest();
		ChestPanel chest = Menu.chestPanelScript;
		EngineHost.StepSeconds(0.6f);
		Assert.True(HandAt(STEP16));

		Click(chest.openButton);
		Assert.True(EngineHost.StepUntil(() => chest.rewardCard.activeSelf, 600));
		EngineHost.Step();
		Assert.True(HandAt(STEP18));
		while (!chest.summaryPanel.activeSelf)
			Click(chest.nextButton);
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP20, 600));
		EngineHost.Step();
		Assert.True(HandAt(STEP20));

		Click(chest.continueButton);
		Assert.Equal(STEP21, Tut.currentStep);
		Assert.Equal(Except(MainMenu, "inventoryBlocker"), Covered());
		Assert.False(Tut.hand.activeSelf);
		EngineHost.StepSeconds(0.8f);
		Assert.True(HandAt(STEP21));
	}

	[Fact]
	public void InventoryLessonWalksTheCardsAndEndsPointingAtTheLevel()
	{
		ToTheTutorialChest();
		Tut.currentStep = STEP20;
		Click(Menu.chestPanelScript.continueButton);
		InventoryPanel inventory = Menu.inventoryPanelScript;

		Click(Menu.inventoryButton);
		Assert.Equal(new[] { "PulsaInventario", "CargaInventario" }, Ftue().TakeLast(2));
		Assert.Equal(STEP22, Tut.currentStep);
		Assert.Equal(Inventory.OrderBy(n => n), Covered());
		EngineHost.StepSeconds(1.1f);
		Assert.True(HandAt(STEP22));

		Click(inventory.cards[1]);
		Assert.Equal(new[] { "blocker", "closeSelectedItemBlocker" }, Covered());
		Click(inventory.cards[0]);
		Assert.Equal(Except(Inventory, "buttonsInventoryBlocker"), Covered());
		Click(inventory.closeSelectedItemButton);
		Assert.Equal(Except(Inventory, "backBlocker"), Covered());
		Click(inventory.backButton);
		Assert.Equal(STEP26, Tut.currentStep);
		Assert.Equal(Except(MainMenu, "levelBlocker"), Covered());
		EngineHost.StepSeconds(1.1f);
		Assert.True(HandAt(STEP26));
	}

	[Fact]
	public void MapAndEquipmentLessonsEndTheTutorialAtGoToBattleWhichSavesIt()
	{
		ToTheTutorialChest();
		Tut.currentStep = STEP26;
		Click(Menu.chestPanelScript.continueButton);
		EquipmentPanel room = Menu.equipmentPanelScript;

		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		Assert.Equal((STEP27, "PulsaLevel1"), (Tut.currentStep, LastFtue()));
		Assert.Equal(new[] { "blocker", "levelSelectedBlocker", "topBlocker" }, Covered());
		EngineHost.StepSeconds(1f);
		Click(Menu.levelSelectedPanelScript.playButton);
		Assert.Equal(Equipment.OrderBy(n => n), Covered());
		EngineHost.StepSeconds(2f);
		Assert.True(HandAt(STEP28));

		// The room uncovers each tab in turn; the picks move on.
		Click(room.arrowsButton);
		Click(room.arrowsButtons[1]);
		Click(room.arrowsButtons[4]);
		Assert.Equal(Except(Equipment, "bowsBlocker"), Covered());
		Click(room.bowsButton);
		Click(room.bowsButtons[1]);
		Assert.Equal(Except(Equipment, "bracersBlocker"), Covered());
		Click(room.bracersButton);
		Click(room.bracersButtons[1]);
		Assert.Equal(STEP34, Tut.currentStep);
		Assert.Equal(Except(Equipment, "goToBattleBlocker"), Covered());
		Assert.False(PlayerPrefsX.GetBool("TUTORIAL", false));

		// The last main step completes the tutorial, not the barricade lesson, and saves progress.
		Click(room.goToBattleButton);
		Assert.Equal((COMPLETED, "PulsaGoToBattle"), (Tut.currentStep, LastFtue()));
		Assert.True(GameManager.instance.tutorialDone);
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL", false));
		Assert.Contains("\"levelsData\"", PlayerPrefsX.GetString("GameData", string.Empty));
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf || Tut.tutorialCamera.activeSelf);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
		Assert.StartsWith(LevelManager.instance.levels[0].scenario.name, LevelSettings.instance.scenario.name);
	}

	[Fact]
	public void AFinishedPlayerStaysDisabledThroughTheScreensThatMoveTheLessons()
	{
		FirstLevel();
		Assert.Equal(DISABLED, Tut.currentStep);
		StartBattle();
		EngineHost.Step();
		Hit(Stage.enemies[0]);
		Gui.ForceVictory();
		EngineHost.StepSeconds(2f);
		Assert.True(Gui.victory.activeSelf);
		Assert.Equal(DISABLED, Tut.currentStep);
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BracerLessonPointsAtTheSkillUntilItIsUsedOrForTenSeconds(bool useSkill)
	{
		FirstLevel(() =>
		{
			ElementsStore.instance.UnlockElement(ELEMENT_TYPE.BRACER_GOBLIN);
			UserManager.instance.SetSelectedBracer(1);
		});
		StartBattle();
		EngineHost.Step(2);
		Assert.Equal(BRACER_STEP0, Tut.currentStep);
		Assert.True(HandAt(BRACER_STEP0));

		if (useSkill)
			Click(Gui.bracerButton);
		else
		{
			EngineHost.StepSeconds(9.5f);
			Assert.Equal(BRACER_STEP0, Tut.currentStep);
			EngineHost.StepSeconds(0.6f);
		}
		Assert.Equal(COMPLETED, Tut.currentStep);
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL_BRACER", false));
		Assert.False(Tut.hand.activeSelf);
	}

	[Fact]
	public void PauseHidesTheHandAndResumingBringsItBack()
	{
		FirstLevel(() =>
		{
			ElementsStore.instance.UnlockElement(ELEMENT_TYPE.BRACER_GOBLIN);
			UserManager.instance.SetSelectedBracer(1);
		});
		StartBattle();
		EngineHost.Step(2);
		Assert.True(HandAt(BRACER_STEP0));

		Click(Gui.pauseButton);
		Assert.False(Tut.hand.activeSelf || Tut.tutorialCamera.activeSelf);
		// Paused, the lesson's ten seconds do not run.
		EngineHost.StepSeconds(15f);
		Assert.Equal(BRACER_STEP0, Tut.currentStep);

		Click(Gui.pause.transform.Find("ResumeButton").GetComponent<Button>());
		EngineHost.Step();
		Assert.True(HandAt(BRACER_STEP0));
	}

	[Fact]
	public void BarricadeLessonMovesOnWhenTheBannerLeavesAndItsLastStepSavesIt()
	{
		FirstLevel();
		Tut.StartBarricadeTutorial();
		Tut.StartStepBarricade(BARRICADE_STEP0);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered());
		Assert.False(Tut.hand.activeSelf);

		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.Equal(BARRICADE_STEP1, Tut.currentStep);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered());
		Assert.True(HandAt(BARRICADE_STEP1));

		Tut.FinishStepBarricade();
		Tut.StartStepBarricade(BARRICADE_STEP2);
		Assert.False(PlayerPrefsX.GetBool("TUTORIAL_BARRICADE", false));
		Tut.FinishStepBarricade();
		Assert.Equal(COMPLETED, Tut.currentStep);
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL_BARRICADE", false));
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf);
	}

	[Fact]
	public void ThrowLessonFreezesTheGameWithTheHandAtTheThrownObject()
	{
		FirstLevel(() =>
		{
			LevelManager.LevelInfo level = LevelManager.instance.levels[0];
			level.enemies.Clear();
			for (int i = 0; i < 3; i++)
				level.enemies.Add(new LevelManager.EnemyInfo { enemy = ELEMENT_TYPE.GALO });
		});
		foreach (PathLogic path in Stage.paths)
			path.wayPointsInit[1].GetComponent<WayPointLogic>().exitState = ENEMY_STATE.THROW;
		StartBattle();
		EngineHost.Step();
		Transform thrown = ((GaloController)Stage.enemies[0]).throwable.transform;

		Assert.True(EngineHost.StepUntil(() => thrown.gameObject.activeSelf, 3600));
		Assert.Equal(THROW_STEP0, Tut.currentStep);
		EngineHost.StepSeconds(1.9f);
		Assert.Equal(1f, Time.timeScale);
		EngineHost.StepSeconds(0.2f);

		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(THROW_STEP1, Tut.currentStep);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered());
		// On the canvas (centred), a little right of and below the object, which the freezing
		// frame still moved.
		Vector3 onScreen = LevelSettings.instance.gameCamera.WorldToViewportPoint(thrown.position);
		Vector3 expected = new Vector3((onScreen.x - 0.5f) * Gui.canvasRect.width + 128f, (onScreen.y - 0.5f) * Gui.canvasRect.height - 128f, 0f);
		Assert.True(Tut.hand.activeSelf && Tut.tutorialCamera.activeSelf);
		Assert.True((expected - Tut.hand.GetComponent<RectTransform>().anchoredPosition3D).magnitude < 10f);
		Vector3 at = thrown.position;
		EngineHost.StepSeconds(3f);
		Assert.Equal(at, thrown.position);
		Assert.False(LevelSettings.instance.characterController.IsDead());

		// The next finish (the shot at the thrown object, which the code does not hold) ends it.
		Tut.FinishStepThrow();
		Assert.Equal(COMPLETED, Tut.currentStep);
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL_THROW", false));
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf);
	}
}
