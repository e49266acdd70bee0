using System;
using UnityEngine;

/// <summary>
/// Starts the game at the title screen with the save in playerprefs.json (or the file GAME_PREFS
/// names), touches the screen once the prompt takes touches and runs the game's own flow until
/// the next scene is up: the tutorial battle on a first start, the main menu's map once the
/// tutorial is done.
/// </summary>
internal static class Program
{
	public static int Main()
	{
		// An unset or empty variable falls back to playerprefs.json.
		string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
		if (string.IsNullOrEmpty(prefs))
			prefs = "playerprefs.json";

		Scenes.Start(prefs);
		Console.WriteLine("== " + EngineHost.ActiveScene + ": tutorial done " + GameManager.instance.tutorialDone + ", save " + prefs);

		// The prompt takes touches once its first blink has ended.
		EngineHost.StepSeconds(2.5f);
		Console.WriteLine("== touch");
		// A single touch in its began phase is all the prompt needs to move on.
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Began });

		// The title gets 60 * 60 = 3600 steps to hand over; if it never does, the run exits with
		// 1.
		if (!EngineHost.StepUntil(() => EngineHost.ActiveScene != Scenes.Title, 60 * 60))
		{
			Console.WriteLine("== the title never left");
			return 1;
		}
		// The new scene's first frame, then the loading screen finishing.
		EngineHost.StepSeconds(1f);

		Console.WriteLine("== " + EngineHost.ActiveScene + ": " + Summary());
		Application.Quit();
		return 0;
	}

	/// <summary>
	/// A battle scene has a LevelSettings instance; without one, the line describes the menu map.
	/// </summary>
	static string Summary()
	{
		UserManager user = UserManager.instance;
		string wallet = "gold " + user.gold + ", gems " + user.gems + ", energy " + user.GetEnergy();

		if (LevelSettings.instance != null)
		{
			StageInfo stage = LevelSettings.instance.stageInfo;
			// levelSelected counts from 0, so it is shown from 1.
			return (GameManager.instance.tutorialDone ? "level " + (LevelManager.instance.levelSelected + 1) : "tutorial battle")
				+ ", wave " + LevelSettings.instance.guiManager.wavesText.text + ", " + stage.enemyPrefabs.Length + " enemy kinds, tutorial step "
				+ TutorialManager.instance.currentStep + ", " + wallet;
		}

		int open = 0, done = 0;
		foreach (LevelManager.LevelInfo level in LevelManager.instance.levels)
		{
			// A level is open once it is no longer LOCKED.
			if (level.levelInfoData.levelState != LevelManager.LEVEL_STATE.LOCKED)
				open++;
			// This counts every state from EASY upward as completed, so it depends on the order of
			// LEVEL_STATE.
			if (level.levelInfoData.levelState >= LevelManager.LEVEL_STATE.EASY)
				done++;
		}
		// The player level counts from 0 and is shown from 1.
		return "map of " + LevelManager.instance.levels.Count + " levels (" + open + " open, " + done + " completed), main panel "
			+ (GUIManagerMenu.instance.mainPanel.activeSelf ? "shown" : "hidden") + ", " + QuestManager.instance.activeQuests.Count + " quests, "
			+ wallet + ", player level " + (user.level + 1);
	}
}
