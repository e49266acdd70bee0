using System;
using System.IO;
using System.Linq;
using DeltaDNA;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test has its own save file and starts the game with the example's
/// builders, as `dotnet run --project example` does.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new test instance gets a unique temp file, so saves never carry over between tests.
	/// Dispose deletes it.
	/// </summary>
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".json");

	protected GameTest()
	{
		// These statics outlive test instances, so each test resets them. Clearing Recorded means
		// event asserts see only this test's events.
		EngineHost.Quiet = true;
		DDNA.Recorded.Clear();
		UM_InAppPurchaseManager.TestAnswerPaid = false;
		FyberTestControl.NextAnswer = FyberTestAnswer.Video;
	}

	public void Dispose()
	{
		// Reset here as well, so a paid answer set by a test does not reach the next one.
		UM_InAppPurchaseManager.TestAnswerPaid = false;
		File.Delete(prefs);
	}

	/// <summary>Launches at the title screen.</summary>
	protected void StartTitle() => Scenes.Start(prefs);

	/// <summary>Touches the title once it takes touches and steps until the next scene is up and the loading screen is gone.</summary>
	protected void PassTitle()
	{
		// The title takes touches only after 2.5 s. It then has up to 3600 steps to change scene,
		// and 1.5 s more lets the loading screen go.
		EngineHost.StepSeconds(2.5f);
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Began });
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene != Scenes.Title, 3600));
		EngineHost.StepSeconds(1.5f);
	}

	/// <summary>A player past the tutorial and the barricade lesson, in the main menu with the map.</summary>
	protected void StartMenu()
	{
		// Resets to this test's file before the flags are written, so they land in a fresh save.
		EngineHost.Reset(prefs);
		PlayerPrefsX.SetBool("TUTORIAL", true);
		PlayerPrefsX.SetBool("TUTORIAL_BARRICADE", true);
		StartTitle();
		PassTitle();
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
	}

	/// <summary>A new player, in the tutorial battle.</summary>
	protected void StartTutorialLevel()
	{
		StartTitle();
		PassTitle();
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);
	}

	protected static GameObject Find(string path) => GameObject.Find(path);

	/// <summary>
	/// Calls the listeners directly, so a non-interactable button still fires; tests check
	/// interactable on their own.
	/// </summary>
	protected static void Click(Button b) => b.onClick.Invoke();

	/// <summary>The names of the analytics events recorded so far.</summary>
	protected static string[] Events() => DDNA.Recorded.Select(e => e.Name).ToArray();

	/// <summary>A player past the tutorial, in the battle of the map's first level (easy), as the menu's buttons start it.</summary>
	protected void StartFirstLevel()
	{
		StartMenu();
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(GUIManagerMenu.instance.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(2f);
		Click(GUIManagerMenu.instance.equipmentPanelScript.goToBattleButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
		EngineHost.StepSeconds(2f);
	}

	/// <summary>Presses the quest row's change button until it holds a quest of this kind (and match).</summary>
	protected static Quest Draw(int index, QuestManager.QUEST_TYPES type, Func<Quest, bool> match = null)
	{
		QuestManager quests = QuestManager.instance;
		Func<Quest, bool> wanted = q => q.questType == type && (match == null || match(q));
		// At most 500 presses; the assert fails if none gave a matching quest.
		for (int i = 0; i < 500 && !wanted(quests.activeQuests[index].quest); i++)
			quests.ChangeQuest(index);
		Assert.True(wanted(quests.activeQuests[index].quest));
		return quests.activeQuests[index].quest;
	}

	protected static GUIManager Gui => LevelSettings.instance.guiManager;
	protected static StageInfo Stage => LevelSettings.instance.stageInfo;

	/// <summary>Waits for the start-battle button and starts the wave with it.</summary>
	protected static void StartBattle()
	{
		Assert.True(EngineHost.StepUntil(() => Gui.startBattleButton.gameObject.activeSelf, 600));
		Click(Gui.startBattleButton);
	}

	/// <summary>Touches the screen where the world point shows, for a frame.</summary>
	protected static void TouchAt(Vector3 world)
	{
		// Viewport to pixels. For example, (0.5, 0.5) on an 800×600 screen gives (400, 300).
		Vector3 v = LevelSettings.instance.gameCamera.WorldToViewportPoint(world);
		EngineHost.SetTouches(new Touch { position = new Vector2(v.x * Screen.width, v.y * Screen.height), phase = TouchPhase.Began });
		EngineHost.Step();
	}

	/// <summary>Touches the enemy's body: a shot at it in the action phase.</summary>
	protected static void Shoot(EnemyController e) => TouchAt(e.transform.position + Vector3.up);

	/// <summary>Shoots the wave's enemies with the arrow in hand, a touch on a body each frame, until the wave is over.</summary>
	protected static void KillWave()
	{
		// Each step touches the first active, living enemy, or just steps if there is none, until
		// currentWave passes this value.
		int wave = Stage.currentWave;
		Assert.True(EngineHost.StepUntil(() =>
		{
			EnemyController e = Stage.enemies.FirstOrDefault(e => e.gameObject.activeSelf && !e.IsDead());
			if (e != null)
				Shoot(e);
			return Stage.currentWave > wave;
		}, 3600));
	}
}
