/*
 * Tests the game's start sequence and the GameManager services around it, driven through
 * EngineHost, which steps frames or seconds, injects touches, and records the active scene and a
 * log. Each test starts from a start helper and then checks state in three places:
 * GameManager.instance (Game), PlayerPrefs keys, and the analytics events in DDNA.Recorded.
 * Several tests start twice in one run, so the second StartTitle sees what the first session
 * saved. Within those tests, the order of calls matters.
 */
using System;
using System.Globalization;
using System.Linq;
using DeltaDNA;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start (title, loading screen, next scene) and GameManager's jobs: the save, the language,
/// the notification, the progress save, pause, scene loads, rate-us and quit.
/// </summary>
public class StartTests : GameTest
{
	/// <summary>
	/// Expression-bodied, so it reads GameManager.instance on every access and follows the instance
	/// that exists after a new start.
	/// </summary>
	static GameManager Game => GameManager.instance;

	[Fact]
	public void TitleDropsLogoBlinksPromptAndTakesTouchesOnlyAfterFirstBlink()
	{
		StartTitle();
		InitDirector title = Find("Title").GetComponent<InitDirector>();
		Image black = Find("FadeBlack").GetComponent<FadeBlack>().blackImage;
		// One frame after the start, the logo is still high at 1300, well above its resting height
		// of 300.
		EngineHost.Step();
		Assert.Equal(1300f, title.logo.transform.position.y, 1);

		EngineHost.StepSeconds(1f);
		// This touch lands about a second in, before the prompt's first blink has finished, so the
		// scene must stay on Title.
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Began });
		EngineHost.StepSeconds(1.2f);
		Assert.False(black.gameObject.activeSelf);
		Assert.Equal(Color.white, title.touchToStart.color);

		// Keeps the lowest red value seen over 120 frames, starting from 1. A minimum of 0 means
		// the prompt fades fully to black, and it must still end back at white.
		float darkest = 1f;
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Step();
			darkest = Math.Min(darkest, title.touchToStart.color.r);
		}
		Assert.Equal(0f, darkest, 2);
		Assert.Equal(Color.white, title.touchToStart.color);
		Assert.Equal(300f, title.logo.transform.position.y, 1);
		Assert.Equal(Scenes.Title, EngineHost.ActiveScene);
	}

	[Fact]
	public void NewPlayerGoesFromTitleThroughLoadingTipToTutorialBattle()
	{
		StartTitle();
		LoadingScreenInit loading = Find("Title").GetComponent<InitDirector>().loadingScreen;
		// Waiting 2.5 seconds gets past the first blink, so this touch is taken.
		EngineHost.StepSeconds(2.5f);
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Began });
		Assert.True(EngineHost.StepUntil(() => loading.gameObject.activeSelf, 120));

		// Parses the tip key from its fourth character on. For example, a key ending in "17" gives
		// 17, which must lie in the range 1 to 26.
		int tip = int.Parse(loading.tipsText.localizedKey.Substring(3));
		Assert.InRange(tip, 1, 26);
		Assert.False(string.IsNullOrEmpty(loading.tipsText.GetComponent<Text>().text));
		Assert.StartsWith("Icon_", loading.enemyIcon.sprite.name);

		// The scene change can take up to 3600 frames. The extra 1.5 seconds afterwards lets the
		// loading screen leave.
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene != Scenes.Title, 3600));
		EngineHost.StepSeconds(1.5f);
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);
		// The check uses == rather than Assert.Null because Unity's overloaded equality makes a
		// destroyed object compare equal to null.
		Assert.True(loading == null);
		Assert.NotNull(LevelSettings.instance);
		Assert.False(Game.tutorialDone);
		// Takes the most recent missionStarted event, because earlier ones could also exist in the
		// log.
		Assert.Equal(true, DDNA.Recorded.Last(e => e.Name == "missionStarted").Parameters["isTutorial"]);
	}

	[Fact]
	public void PlayerPastTutorialGoesFromTitleToMenuMap()
	{
		StartMenu();
		Assert.True(GUIManagerMenu.instance.mainPanel.activeSelf);
		Assert.True(LevelSettings.instance == null);
		Assert.DoesNotContain("missionStarted", Events());
	}

	[Fact]
	public void FreshSaveStartsWithTheDefaults()
	{
		StartTitle();
		Assert.Equal((1f, 1f), (Game.soundVolume, Game.musicVolume));
		Assert.Equal((1f, 1f), (SoundManager.instance.soundVolume, SoundManager.instance.musicVolume));
		Assert.Equal(1f, PlayerPrefsX.GetFloat("MUSIC_ACTIVE", 0));
		// A fresh save gives 12 energy, level 0 and 0 stars.
		Assert.Equal((12, 0, 0), (Game.energy, Game.level, Game.stars));
		Assert.False(Game.tutorialDone || Game.tutorialBarricadeDone || Game.tutorialThrowDone || Game.tutorialBracerDone || Game.ftueDone);
		Assert.True(Game.firstSession && Game.isStarterPackActive);
		Assert.False(Game.canLoadData);
		// The starter pack deadline is computed at the start as now plus two days, so it must fall
		// within the last minute before that.
		Assert.InRange(Game.timeStarterPack, DateTime.Now.AddDays(2).AddMinutes(-1), DateTime.Now.AddDays(2));
		Assert.Equal(Game.timeStarterPack.ToString(), PlayerPrefsX.GetString("TIME_STARTER_PACK", ""));
		// The first skull chest unlock is today at 15:00.
		Assert.Equal(DateTime.Today.AddHours(15), Game.nextSkullChestUnlock);
		// The default here is true, so false proves the start wrote false for a fresh save.
		Assert.False(PlayerPrefsX.GetBool("OLD_VERSION", true));
	}

	[Fact]
	public void SavedSettingsAndProgressAreLoadedAtStart()
	{
		DateTime deadline = new DateTime(2030, 1, 2, 3, 4, 5), chest = new DateTime(2025, 6, 7, 8, 9, 10);
		// Prefs are reset and then filled by hand, so the start must load these values instead of
		// the defaults.
		EngineHost.Reset(prefs);
		PlayerPrefs.SetInt("ConfigurationInitialized", 1);
		PlayerPrefsX.SetFloat("SOUND_ACTIVE", 0);
		PlayerPrefsX.SetFloat("MUSIC_ACTIVE", 0);
		PlayerPrefsX.SetInt("ENERGY", 5);
		// The check is stamped with the current time, and the saved energy of 5 is expected back
		// unchanged.
		PlayerPrefsX.SetString("LAST_ENERGY_CHECK", DateTime.Now.ToString());
		PlayerPrefsX.SetInt("LEVEL", 1);
		PlayerPrefsX.SetInt("STARS", 4);
		PlayerPrefsX.SetString("LAST_FREE_CHEST_OPENED", chest.ToString());
		PlayerPrefsX.SetString("NEXT_SKULL_CHEST_UNLOCK", deadline.ToString());
		PlayerPrefsX.SetBool("SKULL_CHEST_UNLOCKED", true);
		PlayerPrefsX.SetString("TIME_STARTER_PACK", deadline.ToString());
		// TUTORIAL_BARRICADE is left unwritten, so it must load as false, unlike the three
		// tutorial flags written here.
		PlayerPrefsX.SetBool("TUTORIAL", true);
		PlayerPrefsX.SetBool("TUTORIAL_THROW", true);
		PlayerPrefsX.SetBool("FTUE_DONE", true);
		PlayerPrefsX.SetInt("FTUE_STEP", 9);

		StartTitle();
		Assert.Equal((0f, 0f), (SoundManager.instance.soundVolume, SoundManager.instance.musicVolume));
		Assert.True(AudioListener.pause);
		Assert.Equal((5, 1, 4), (UserManager.instance.GetEnergy(), UserManager.instance.level, Game.stars));
		Assert.Equal((chest, deadline, deadline), (Game.lastFreeChestOpened, Game.nextSkullChestUnlock, Game.timeStarterPack));
		Assert.True(Game.skullChestUnlocked && Game.tutorialDone && Game.tutorialThrowDone && Game.ftueDone);
		Assert.False(Game.tutorialBarricadeDone);
		Assert.Equal(9, Game.ftueStep);
		// An existing save sets OLD_VERSION to true, whereas a fresh save writes false.
		Assert.True(PlayerPrefsX.GetBool("OLD_VERSION", false));
		// Loading a save records no analytics events at all.
		Assert.Empty(Events());
	}

	[Fact]
	public void SoundSettingsChangedInMenuAreLoadedNextStart()
	{
		StartMenu();
		SettingsPanel settings = GUIManagerMenu.instance.settingsPanel.GetComponent<SettingsPanel>();
		Click(settings.musicOffButton);
		// With both music and sound off, the audio listener is paused.
		Click(settings.soundsOffButton);
		Assert.True(AudioListener.pause);
		// Music on again plays again; off, both are off once more.
		Click(settings.musicOnButton);
		Assert.False(AudioListener.pause);
		Click(settings.musicOffButton);
		Assert.Equal(0f, SoundManager.instance.musicVolume);

		// A second start in the same test reads the volumes the menu just saved.
		StartTitle();
		Assert.Equal((0f, 0f), (Game.soundVolume, Game.musicVolume));
		Assert.Equal((0f, 0f), (SoundManager.instance.soundVolume, SoundManager.instance.musicVolume));
		Assert.True(AudioListener.pause);
	}

	[Fact]
	public void RateUsAndQuitAreRememberedNextStart()
	{
		StartMenu();
		Click(GUIManagerMenu.instance.rateUsPanel.transform.Find("RateButton").GetComponent<Button>());
		Assert.True(Game.rateUsShown);
		// During the first run, firstSession is still true. It only turns false on the next start.
		Assert.True(Game.firstSession);
		Game.QuitGame();
		// EngineHost logs the quit call, so the test can check it without the process actually
		// exiting.
		Assert.Contains("Application.Quit", EngineHost.Log);

		StartTitle();
		Assert.True(Game.rateUsShown);
		Assert.False(Game.firstSession);
		// The persistent copy of the first-session flag must be false as well.
		Assert.False(PersistentDataObject.instance.GetBool(BOOL_PARAMS.commonFirstSession));
	}

	[Theory]
	[InlineData("es-ES", "es", "¡Las calaveras te echan de menos!")]
	[InlineData("en-US", "en", "The skulls miss you!")]
	public void LanguageFollowsTheMachineLocale(string locale, string language, string notification)
	{
		// The machine culture is swapped for the start only. The finally block restores it even if
		// the start throws, so later tests keep their culture.
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(locale);
		try
		{
			StartTitle();
			// This extra step is needed because the notification is only scheduled one frame after
			// the start.
			EngineHost.Step();
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}
		Assert.Equal(language, Game.currentLanguage);
		Assert.Equal(language, PlayerPrefsX.GetString("CURRENT_LANGUAGE", ""));
		// The message begins with the localized text followed by a newline.
		Assert.StartsWith(notification + "\n", Singleton<UM_NotificationController>.Instance.Scheduled.Single().message);
	}

	[Fact]
	public void ChangingLanguageUpdatesTheShownTexts()
	{
		StartMenu();
		Click(GUIManagerMenu.instance.inventoryButton);
		EngineHost.StepSeconds(1f);
		InventoryPanel inventory = GUIManagerMenu.instance.inventoryPanel.GetComponent<InventoryPanel>();
		Click(inventory.cards[0]);
		Text name = inventory.preview.objectName.GetComponent<Text>();
		Assert.Equal("Arrow", name.text);

		// The already shown name updates without reopening the card, and the choice is saved to
		// prefs.
		Game.ChangeLanguage("es");
		Assert.Equal("Flecha", name.text);
		Assert.Equal("es", PlayerPrefsX.GetString("CURRENT_LANGUAGE", ""));
	}

	[Fact]
	public void NotificationIsScheduledForThreeDaysAtStart()
	{
		StartTitle();
		Assert.Empty(Singleton<UM_NotificationController>.Instance.Scheduled);
		// Right after the start nothing is scheduled yet; one step later there is exactly one
		// notification.
		EngineHost.Step();
		UM_NotificationController.Notification n = Singleton<UM_NotificationController>.Instance.Scheduled.Single();
		Assert.NotEmpty(n.title);
		// 3 × 24 × 3600 = 259200 seconds, which is three days.
		Assert.Equal(3 * 24 * 3600, n.seconds);
		Assert.DoesNotContain("\\n", n.message);
		// The scheduled id is stored under this key. The default of -1 would fail the match.
		Assert.Equal(n.id, PlayerPrefs.GetInt("LocalNotification_SKULLS_MISS_YOU", -1));
	}

	[Fact]
	public void ProgressIsSavedOnlyOnceTheTutorialIsDoneAndLoadedNextStart()
	{
		StartTutorialLevel();
		// A gold change during the tutorial writes no GameData.
		UserManager.instance.ModifyGold(50);
		Assert.False(PlayerPrefs.HasKey("GameData"));

		// Marking the tutorial done saves GameData as JSON with all 18 levels.
		Game.TutorialDone();
		GameData saved = JsonUtility.FromJson<GameData>(PlayerPrefsX.GetString("GameData", ""));
		Assert.Equal(18, saved.levelsData.Count);
		Assert.Equal(UserManager.instance.gold, saved.userInfo.gold);

		StartTitle();
		// On the next start, canLoadData is true and the saved gold comes back.
		Assert.True(Game.canLoadData && Game.tutorialDone);
		Assert.Equal(saved.userInfo.gold, UserManager.instance.gold);
	}

	[Fact]
	public void ProgressIsSavedOnlyWithExactly18Levels()
	{
		StartMenu();
		LevelManager.LevelInfo last = LevelManager.instance.levels[17];
		// Removing the last level leaves 17, so the following gold change must not save.
		LevelManager.instance.levels.RemoveAt(17);
		UserManager.instance.ModifyGold(10);
		Assert.False(PlayerPrefs.HasKey("GameData"));

		// With all 18 levels back, the same kind of gold change saves.
		LevelManager.instance.levels.Add(last);
		UserManager.instance.ModifyGold(10);
		Assert.Equal(18, JsonUtility.FromJson<GameData>(PlayerPrefsX.GetString("GameData", "")).levelsData.Count);
	}

	[Fact]
	public void PauseButtonPausesAndResumesTheBattle()
	{
		StartFirstLevel();
		GUIManager gui = LevelSettings.instance.guiManager;
		Click(gui.pauseButton);
		Assert.True(Game.isPaused);
		// Pausing sets the time scale to 0.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(gui.pause.activeSelf);
		// The last analytics event records the pause button under guiInteractor.
		Assert.Equal("pausa", DDNA.Recorded.Last().Parameters["guiInteractor"]);

		Click(gui.pause.transform.Find("ResumeButton").GetComponent<Button>());
		EngineHost.StepSeconds(1f);
		Assert.False(Game.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(gui.pause.activeSelf);
	}

	[Fact]
	public void PauseIsIgnoredOnceTheArcherIsDead()
	{
		StartFirstLevel();
		// After this hit, the test expects the pause button to do nothing.
		LevelSettings.instance.characterController.GetDamage(0, "ESCUDERO");
		Click(LevelSettings.instance.guiManager.pauseButton);
		Assert.False(Game.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(LevelSettings.instance.guiManager.pause.activeSelf);
	}

	[Fact]
	public void MenuButtonLoadsTheMenuThroughTheFadeAndLoadingScreen()
	{
		StartFirstLevel();
		GUIManager gui = LevelSettings.instance.guiManager;
		Click(gui.pauseButton);
		Click(gui.menuButton);
		// Leaving through the menu button restores the time scale from 0 to 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GUIManagerMenu.instance.fadeBlack.blackImage.gameObject.activeSelf);
		// The loading screen clone appears while the Level scene is still active.
		Assert.True(EngineHost.StepUntil(() => Find("LoadingScreenInit(Clone)") != null, 120));
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);

		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Menu, 3600));
		EngineHost.StepSeconds(1.5f);
		Assert.True(LevelSettings.instance == null);
		Assert.True(Find("LoadingScreenInit(Clone)") == null);
		Assert.True(GUIManagerMenu.instance.mainPanel.activeSelf);
		Assert.False(GUIManagerMenu.instance.fadeBlack.blackImage.gameObject.activeSelf);
	}

	[Fact]
	public void LoadSceneNowSwitchesAtTheEndOfTheFrameWithoutFade()
	{
		StartTutorialLevel();
		// Saving the log count means only lines written after this call are searched.
		int logged = EngineHost.Log.Count;
		Game.LoadSceneNow(Scenes.Menu);
		// The scene stays Level until the frame ends, even though the menu panel is already active
		// and the menu music stop has been logged.
		Assert.Equal(Scenes.Level, EngineHost.ActiveScene);
		Assert.True(GUIManagerMenu.instance.mainPanel.activeSelf);
		Assert.Contains("Music stopped: menuMusic", EngineHost.Log.Skip(logged));

		// A single step is enough to switch scenes, and the fade image stays off.
		EngineHost.Step();
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.True(LevelSettings.instance == null);
		Assert.False(GUIManagerMenu.instance.fadeBlack.blackImage.gameObject.activeSelf);
	}
}
