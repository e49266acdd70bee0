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
/// that trigger them, and the barricade, bracer and throw lessons, played with touches (on the
/// hand, on enemies, shots at nothing) and the buttons the lessons uncover.
/// </summary>
public class TutorialTests : GameTest
{
	/// <summary>
	/// Shorthands for the singletons the lessons drive.
	/// </summary>
	static TutorialManager Tut => TutorialManager.instance;
	static GUIManagerMenu Menu => GUIManagerMenu.instance;

	/// <summary>
	/// The blocker names expected on each screen. They are sorted where compared, to match the
	/// order Covered returns.
	/// </summary>
	static readonly string[] Gameplay = { "blocker", "quiverBlocker", "bracerBlocker", "pauseBlocker", "startGameBlocker" };
	static readonly string[] MainMenu = { "blocker", "topBlocker", "playerUnlockBlocker", "inventoryBlocker", "darkBookBlocker", "shopBlocker", "levelBlocker", "chestsMenuBlocker" };
	static readonly string[] Inventory = { "blocker", "topBlocker", "backBlocker", "buttonsInventoryBlocker", "defaultArrowInventoryBlocker" };
	static readonly string[] Equipment = { "blocker", "quiverBlocker", "arrowsBlocker", "bowsBlocker", "bracersBlocker", "backBlocker", "goToBattleBlocker" };

	/// <summary>The blockers of the device that are on, by name (tablet names without "Ipad").</summary>
	static string[] Covered(bool ipad = false) => typeof(TutorialManager).GetFields()
		.Where(f => f.FieldType == typeof(GameObject) && f.Name.Contains("locker") && f.Name.EndsWith("Ipad") == ipad && ((GameObject)f.GetValue(Tut)).activeSelf)
		.Select(f => ipad ? f.Name.Substring(0, f.Name.Length - 4) : f.Name).OrderBy(n => n).ToArray();

	/// <summary>
	/// Removes the names a lesson uncovers and sorts the rest, in the same order as Covered.
	/// </summary>
	static string[] Except(string[] set, params string[] uncovered) => set.Except(uncovered).OrderBy(n => n).ToArray();

	/// <summary>Whether the hand shows, at the place of the step for the device.</summary>
	static bool HandAt(TutorialManager.TUTORIAL_STEPS step, bool ipad = false)
	{
		// STEP1 is the first hand place, so the index is the step's value minus one. The hand only
		// counts as shown when the tutorial camera is on too.
		Transform[] places = ipad ? Tut.handPositionsIpad : Tut.handPositionsPhone;
		return Tut.hand.activeSelf && Tut.tutorialCamera.activeSelf && Tut.hand.transform.position == places[(int)step - 1].position;
	}

	/// <summary>
	/// Tutorial landmark names, in the order they were recorded.
	/// </summary>
	static string[] Ftue() => DDNA.Recorded.Where(e => e.Name == "ftueLandmark").Select(e => e.Parameters["ftueStepName"].ToString()).ToArray();

	static string LastFtue() => Ftue().Last();

	/// <summary>A player past the tutorial in the map's first level, setup run in the menu before.</summary>
	void FirstLevel(Action setup = null)
	{
		StartMenu();
		// Runs in the menu before the level is picked, so flag and level changes apply to that
		// battle.
		setup?.Invoke();
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(Menu.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(2f);
		Click(Menu.equipmentPanelScript.goToBattleButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
	}

	/// <summary>A touch where the hand points.</summary>
	static void TouchHand()
	{
		// Touch where the hand points, then step two frames so the touch is handled before
		// asserting.
		EngineHost.SetTouches(new Touch { position = Tut.hand.transform.position, phase = TouchPhase.Began });
		EngineHost.Step(2);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ANewPlayerPlaysTheTutorialThroughAndARelaunchLandsInTheMenu(bool ipad)
	{
		EngineHost.Reset(prefs);
		Scenes.Register();
		if (ipad)
			EngineHost.SetScreen(2048, 1536);
		SceneManager.LoadScene(Scenes.Title);
		EngineHost.Step();
		PassTitle();

		// The build banner leaving starts the lesson; the arrows' steps end with a touch on the hand.
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.Equal(Gameplay.OrderBy(n => n), Covered(ipad));
		// Only one device's set of blockers is ever on.
		Assert.Empty(Covered(!ipad));
		Assert.True(HandAt(STEP1, ipad));
		// A touch away from the hand does not move STEP1 on.
		TouchAt(Vector3.zero);
		Assert.Equal(STEP1, Tut.currentStep);
		TouchHand();
		Assert.True(HandAt(STEP2, ipad));
		TouchHand();
		// After the second touch, only the start button is uncovered.
		Assert.Equal(Except(Gameplay, "startGameBlocker"), Covered(ipad));
		Assert.True(HandAt(STEP3, ipad));
		Click(Gui.startBattleButton);
		Assert.Equal((STEP4, "PulsaStartBattle_1"), (Tut.currentStep, LastFtue()));

		// The single shot; the shield-bearer's special move halfway moves on and he stays there.
		EngineHost.Step();
		// The first enemy is the shield-bearer, shot again in later steps.
		EnemyController escudero = Stage.enemies[0];
		Shoot(escudero);
		Assert.Equal("GolpeaZombie_1", LastFtue());
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP5, 3600));
		// The hand appears about three seconds after STEP5 begins.
		EngineHost.StepSeconds(3.1f);
		Assert.True(HandAt(STEP5, ipad));
		Shoot(escudero);
		Assert.Equal(STEP6, Tut.currentStep);
		// A shot at nothing moves STEP6 on.
		TouchAt(new Vector3(20f, 0f, 0f));
		Assert.Equal(STEP7, Tut.currentStep);

		// The knight stops halfway too; a hit on him uncovers the quiver, and the electric arrows
		// taken from it catch the trampling monster.
		EnemyController knight = null;
		// The assignment in the lambda keeps the second enemy for the shots below.
		Assert.True(EngineHost.StepUntil(() => Stage.enemies.Count > 1 && (knight = Stage.enemies[1]).currentState == ENEMY_STATE.STOP, 3600));
		Shoot(knight);
		Assert.Equal(Except(Gameplay, "quiverBlocker"), Covered(ipad));
		Click(Gui.items[1]);
		Assert.Equal((STEP9, "PulsaX5"), (Tut.currentStep, LastFtue()));
		Shoot(escudero);
		Assert.Equal((STEP10, "GolpeaZombie_2"), (Tut.currentStep, LastFtue()));
		KillWave();

		// The next banner's lessons end with touches on the hand and lead to the second battle.
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.True(HandAt(STEP11, ipad));
		TouchHand();
		// STEP12 adds the destruct blocker to the battle set.
		Assert.Equal(Gameplay.Append("destructBlocker").OrderBy(n => n), Covered(ipad));
		TouchHand();
		Assert.Equal(Except(Gameplay, "startGameBlocker"), Covered(ipad));
		Click(Gui.startBattleButton);
		Assert.Equal((STEP14, "PulsaStartBattle_2"), (Tut.currentStep, LastFtue()));
		Assert.Equal(Except(Gameplay.Append("destructBlocker").ToArray(), "quiverBlocker", "startGameBlocker"), Covered(ipad));
		Click(Gui.items[0]);
		KillWave();
		// A third battle, with its own landmark.
		StartBattle();
		Assert.Equal("PulsaStartBattle_3", LastFtue());
		KillWave();

		// The victory leads to the chest, the inventory, the map and the equipment room.
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP15, 600));
		Assert.Equal("ApareceReward_1", LastFtue());
		Click(Gui.victoryRewardsButton);
		Assert.True(EngineHost.StepUntil(() => Menu.chestPanel.activeSelf, 600));
		Assert.Equal(STEP16, Tut.currentStep);
		ChestPanel chest = Menu.chestPanelScript;
		Click(chest.openButton);
		Assert.True(EngineHost.StepUntil(() => chest.rewardCard.activeSelf, 600));
		// Clicks next until the summary shows. This loops for as long as it does not.
		while (!chest.summaryPanel.activeSelf)
			Click(chest.nextButton);
		Assert.True(EngineHost.StepUntil(() => Tut.currentStep == STEP20, 600));
		Click(chest.continueButton);
		Assert.Equal(Except(MainMenu, "inventoryBlocker"), Covered(ipad));

		InventoryPanel inventory = Menu.inventoryPanelScript;
		Click(Menu.inventoryButton);
		Assert.Equal(Inventory.OrderBy(n => n), Covered(ipad));
		Click(inventory.cards[1]);
		Click(inventory.cards[0]);
		Click(inventory.closeSelectedItemButton);
		Click(inventory.backButton);
		Assert.Equal(Except(MainMenu, "levelBlocker"), Covered(ipad));

		EquipmentPanel room = Menu.equipmentPanelScript;
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		Assert.Equal((STEP27, "PulsaLevel1"), (Tut.currentStep, LastFtue()));
		EngineHost.StepSeconds(1f);
		Click(Menu.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(2f);
		Assert.True(HandAt(STEP28, ipad));
		Click(room.arrowsButton);
		Click(room.arrowsButtons[1]);
		Click(room.arrowsButtons[4]);
		Click(room.bowsButton);
		Click(room.bowsButtons[1]);
		Click(room.bracersButton);
		Click(room.bracersButtons[1]);
		Assert.Equal(Except(Equipment, "goToBattleBlocker"), Covered(ipad));
		// The TUTORIAL pref is written only by the go-to-battle click.
		Assert.False(PlayerPrefsX.GetBool("TUTORIAL", false));
		Click(room.goToBattleButton);
		Assert.Equal((COMPLETED, "PulsaGoToBattle"), (Tut.currentStep, LastFtue()));
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL", false));
		Assert.Contains("\"levelsData\"", PlayerPrefsX.GetString("GameData", string.Empty));
		Assert.Empty(Covered(ipad));
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));

		StartTitle();
		PassTitle();
		// With the tutorial saved as done, a relaunch skips the battle and lands on the menu.
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
	}

	[Fact]
	public void BarricadeLessonComesInTheFirstBattleAfterTheTutorialAndEndsWithShotsAtTheHeldEnemy()
	{
		// Clearing this flag in the menu makes the barricade lesson start in the battle.
		FirstLevel(() => GameManager.instance.tutorialBarricadeDone = false);
		EngineHost.Step();
		Assert.Equal(BARRICADE_STEP0, Tut.currentStep);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered());
		Assert.False(Tut.hand.activeSelf);
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		EngineHost.Step();
		Assert.True(HandAt(BARRICADE_STEP1));

		// A barricade on the first enemy's path; a shot before it is held does not count.
		TouchAt(LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>().First(b => b.type == BASE_TYPE.STRATEGIC && !b.panelUp).transform.position);
		Click(Gui.buildStrategicDown.GetComponent<BaseElementPanel>().options[0].button);
		Click(Gui.startBattleButton);
		EngineHost.Step();
		EnemyController enemy = Stage.enemies[0];
		Shoot(enemy);
		// This shot lands before the enemy is held, so the step stays.
		Assert.Equal(BARRICADE_STEP1, Tut.currentStep);
		// Each shot at the enemy while it is held moves one step on: STEP2, then done.
		foreach (TutorialManager.TUTORIAL_STEPS next in new[] { BARRICADE_STEP2, COMPLETED })
		{
			Assert.True(EngineHost.StepUntil(() => enemy.currentState == ENEMY_STATE.IN_BARRICADE, 3600));
			Shoot(enemy);
			Assert.Equal(next, Tut.currentStep);
		}
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL_BARRICADE", false));
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf);
	}

	[Fact]
	public void AFinishedPlayerStaysDisabledThroughTheScreensThatMoveTheLessons()
	{
		FirstLevel();
		Assert.Equal(DISABLED, Tut.currentStep);
		StartBattle();
		EngineHost.Step();
		Shoot(Stage.enemies[0]);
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
			// At 9.5 seconds the lesson still waits. 0.6 more crosses ten seconds and ends it.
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
	public void ThrowLessonFreezesTheGameWithTheHandAtTheThrownObject()
	{
		FirstLevel(() =>
		{
			LevelManager.LevelInfo level = LevelManager.instance.levels[0];
			// Three throwing enemies. The second waypoint of every path hands them the THROW
			// state.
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
		// The freeze comes about two seconds in: at 1.9 s the time scale is still 1, at 2.1 s it
		// is 0.
		EngineHost.StepSeconds(1.9f);
		Assert.Equal(1f, Time.timeScale);
		EngineHost.StepSeconds(0.2f);

		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(THROW_STEP1, Tut.currentStep);
		Assert.Equal(Gameplay.OrderBy(n => n), Covered());
		// On the canvas (centred), a little right of and below the object, which the freezing
		// frame still moved.
		Vector3 onScreen = LevelSettings.instance.gameCamera.WorldToViewportPoint(thrown.position);
		// Viewport to a canvas centred on zero, shifted 128 right and 128 down. Viewport (0.5,
		// 0.5) gives (128, -128).
		Vector3 expected = new Vector3((onScreen.x - 0.5f) * Gui.canvasRect.width + 128f, (onScreen.y - 0.5f) * Gui.canvasRect.height - 128f, 0f);
		Assert.True(Tut.hand.activeSelf && Tut.tutorialCamera.activeSelf);
		Assert.True((expected - Tut.hand.GetComponent<RectTransform>().anchoredPosition3D).magnitude < 10f);
		Vector3 at = thrown.position;
		EngineHost.StepSeconds(3f);
		// With the time scale at 0, the object stays put and the archer survives.
		Assert.Equal(at, thrown.position);
		Assert.False(LevelSettings.instance.characterController.IsDead());

		// Shooting the thrown object down ends the lesson, and the game goes on.
		TouchAt(thrown.position);
		Assert.False(thrown.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(COMPLETED, Tut.currentStep);
		Assert.True(PlayerPrefsX.GetBool("TUTORIAL_THROW", false));
		Assert.Empty(Covered());
		Assert.False(Tut.hand.activeSelf);
	}
}
