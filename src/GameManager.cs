/*
 * Keeps one persistent manager alive across scenes. It sets the language from the system setting,
 * loads saved progress from PlayerPrefsX into public fields, seeds analytics parameters in
 * PersistentDataObject and reads a JSON GameData blob. Callers assign a field and then call the
 * matching Update method, which writes only that value back under its key; the level, stars,
 * energy and tutorial setters write immediately. Pausing toggles Time.timeScale, raises OnPause or
 * OnUnPause and hides or restores the tutorial hand. Scene changes start a fade whose end opens
 * the menu's loading screen; other scripts reach all this through the static instance set in
 * Awake.
 */
using DG.Tweening;
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Raised by ChangeLanguage after LanguageManager has switched, and only when something is
    /// subscribed.
    /// </summary>
    public delegate void OnLanguageChangedEvent();
    public static event OnLanguageChangedEvent OnLanguageChanged;
    public bool DebugGame;
    public string currentLanguage;
    public AudioClip menuMusic;
    public float soundVolume, musicVolume;
    /// <summary>
    /// isPaused's inspector value picks the starting timeScale in Awake, and isIpad is recomputed
    /// from the screen ratio on every launch.
    /// </summary>
    public bool isNotificationsOn, isIpad, isCenterConnected, isPaused, oldVersion, gameRuning=false, rateUsShown;

    [Header("Tutorial")]
    public bool ftueDone;
    public bool tutorialDone;
    public bool tutorialBarricadeDone;
    public bool tutorialThrowDone;
    public bool tutorialBracerDone;
    /// <summary>
    /// Keeps its default value when no saved date exists, because Awake only parses it when the
    /// stored string is non-empty.
    /// </summary>
    public DateTime lastFreeChestOpened;

    [Header("Skull Chest")]
    public bool firstSkullChestOpened;
    public bool skullChestUnlocked;
    /// <summary>
    /// When nothing is saved, Awake sets this to 15:00 local time on the launch day.
    /// </summary>
    public DateTime nextSkullChestUnlock;
    public int skullsGained;

    public bool isStarterPackActive = true;
    /// <summary>
    /// On the first launch with the pack active, this is set to two days ahead and saved, so the
    /// deadline survives restarts.
    /// </summary>
    public DateTime timeStarterPack;

    public DateTime lastEnergyCheck;
    /// <summary>
    /// Starts at 12 when no ENERGY key has been saved yet.
    /// </summary>
    public int energy;
    public int level, stars;

    [Header("Analytics")]
    public bool firstSession;
    public int totalVideos;
    public int ftueStep;
    public int progressLevelsCompleted;
    /// <summary>
    /// Filled by LoadData; canLoadData records whether it came from saved JSON (true) or was
    /// freshly created (false).
    /// </summary>
    private GameData gameData;
    public bool canLoadData;

    [Header("Load Default Data")]
    public bool defaultData;

    public delegate void OnPauseEvent();
    public static event OnPauseEvent OnPause;
    
    public delegate void OnUnPauseEvent();
    public static event OnUnPauseEvent OnUnPause;

    /// <summary>
    /// Set when the tutorial hand was visible at the moment of pausing, so unpausing can show it
    /// again.
    /// </summary>
    bool recoverHand;

    public static GameManager instance;

    void Awake()
    {
        // Runs before the singleton check, so a duplicate copy still saves CURRENT_LANGUAGE and
        // raises OnLanguageChanged before it is destroyed. Spanish maps to "es" and every other
        // system language to "en", which overwrites any previously saved choice on each launch.
        if (UnityEngine.Application.systemLanguage.Equals(SystemLanguage.Spanish))
        {

            ChangeLanguage("es");

        }
        else
        {
            ChangeLanguage("en");
        }

        Utils.Log("Current idioma GAMEMANAGER " + LanguageManager.Instance.defaultLanguage);


        // The first copy becomes the persistent instance; any later copy, for example from
        // reloading the scene it lives in, reaches the Destroy branch.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);


            if (isPaused)
            {
                UnityEngine.Time.timeScale = 0;
            }
            else
            {
                UnityEngine.Time.timeScale = 1;
            }

            // Once ConfigurationInitialized equals 1, OLD_VERSION is set true. The else branch
            // writes false only when the flag isn't already true, so a true value is never
            // cleared.
            int myConfigInitialized = PlayerPrefs.GetInt("ConfigurationInitialized", -1);

            if (myConfigInitialized == 1)
            {
                PlayerPrefsX.SetBool("OLD_VERSION", true);
            }
            else if (!PlayerPrefsX.GetBool("OLD_VERSION", false))
            {
                PlayerPrefsX.SetBool("OLD_VERSION", false);
            }

            rateUsShown = PlayerPrefsX.GetBool("RATE_US_SHOWN", false);

            isIpad = IsIpad();

            UnityEngine.Application.targetFrameRate = 60;


            // Routes sound changes raised elsewhere through ChangeSound, which saves both volumes
            // and pauses or resumes the listener.
            EventsManager.OnChangeSound += ChangeSound;


            // A missing key gives 1. SoundManager.instance must already exist at this point, or
            // these calls fail.
            soundVolume = PlayerPrefsX.GetFloat("SOUND_ACTIVE", 1);
            musicVolume = PlayerPrefsX.GetFloat("MUSIC_ACTIVE", 1);
            SoundManager.instance.SetVolumeMusic(musicVolume);
            SoundManager.instance.SetVolumeAll(soundVolume);

            // If parsing the stored date fails, TryParse leaves timeStarterPack at
            // DateTime.MinValue. Dates are written with ToString and read back with TryParse, both
            // in the current culture. Example: a first launch at 10:00 on day D gives an expiry of
            // 10:00 on day D+2.
            isStarterPackActive = PlayerPrefsX.GetBool("STARTER_PACK", true);

            if (isStarterPackActive == true)
            {
                string d = PlayerPrefsX.GetString("TIME_STARTER_PACK", string.Empty);

                if (d.Length > 0)
                {
                    DateTime.TryParse(d, out timeStarterPack);
                }
                else
                {
                    timeStarterPack = DateTime.Now + TimeSpan.FromDays(2);

                    PlayerPrefsX.SetString("TIME_STARTER_PACK", timeStarterPack.ToString());
                }
            }

            skullsGained = PlayerPrefsX.GetInt("SKULLS_GAINED", 0);

            string s = PlayerPrefsX.GetString("LAST_FREE_CHEST_OPENED", string.Empty);

            if (s.Length > 0)
            {
                DateTime.TryParse(s, out lastFreeChestOpened);
                Utils.Log("DateLoaded2: " + lastFreeChestOpened.ToString());
            }

            skullChestUnlocked = PlayerPrefsX.GetBool("SKULL_CHEST_UNLOCKED", false);

            s = PlayerPrefsX.GetString("NEXT_SKULL_CHEST_UNLOCK", string.Empty);

            if (s.Length > 0)
            {
                DateTime.TryParse(s, out nextSkullChestUnlock);
                Utils.Log("DateLoaded4: " + nextSkullChestUnlock.ToString());
            }
            else
            {
                // Example: at a 09:30 launch the first unlock is five and a half hours away; at an
                // 18:00 launch it is already past.
                nextSkullChestUnlock = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0);
            }

            firstSkullChestOpened = PlayerPrefsX.GetBool("FIRST_SKULL_CHEST_OPENED", false);

            s = PlayerPrefsX.GetString("LAST_ENERGY_CHECK", string.Empty);

            if (s.Length > 0)
            {
                DateTime.TryParse(s, out lastEnergyCheck);
                Utils.Log("DateLoaded6: " + lastEnergyCheck.ToString());
            }

            energy = PlayerPrefsX.GetInt("ENERGY", 12);


            level = PlayerPrefsX.GetInt("LEVEL", 0);

            
            stars = PlayerPrefsX.GetInt("STARS", 0);
           

            // Writes the just-loaded volumes back and sets AudioListener.pause from them, so a
            // player who muted both sounds starts muted.
            ChangeSound();

            // The inspector values act as defaults, so they apply only until the flag has been
            // saved once.
            ftueDone = PlayerPrefsX.GetBool("FTUE_DONE", ftueDone);


            tutorialDone = PlayerPrefsX.GetBool("TUTORIAL", tutorialDone);
            tutorialBarricadeDone = PlayerPrefsX.GetBool("TUTORIAL_BARRICADE", tutorialBarricadeDone);
            tutorialThrowDone = PlayerPrefsX.GetBool("TUTORIAL_THROW", tutorialThrowDone);
            tutorialBracerDone = PlayerPrefsX.GetBool("TUTORIAL_BRACER", tutorialBracerDone);

            // ANALYTICS INIT
            firstSession = PlayerPrefsX.GetBool("FIRST_SESSION", true);
            totalVideos = PlayerPrefsX.GetInt("TOTAL_VIDEOS", 0);
            ftueStep = PlayerPrefsX.GetInt("FTUE_STEP", 0);
            progressLevelsCompleted = PlayerPrefsX.GetInt("PROGRESS_LEVELS_COMPLETED", 0);
            // Per-session analytics values are reset to zero or constants on each launch; only the
            // screen name, first-session flag, video count and levels completed come from saved
            // data.
            PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.inicio.ToString());
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.commonFirstSession, firstSession);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.commonJustPaid, false);
            PersistentDataObject.instance.SetInt(INT_PARAMS.commonABTesting, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.commonTotalVideos, totalVideos);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionContinue, false);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionTotalWaves, 3);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionHits, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveStart, 1);
            PersistentDataObject.instance.SetInt(INT_PARAMS.progressLevelsCompleted, progressLevelsCompleted);
            PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGems, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergy, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergyCap, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGold, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.userLevel, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.userXP, 0);
            PersistentDataObject.instance.SetString(STRING_PARAMS.customADType, "VIDEO_REWARD");
            PersistentDataObject.instance.SetString(STRING_PARAMS.clientVersion, Application.version);
            PersistentDataObject.instance.SetString(STRING_PARAMS.transactionServer, "GOOGLE");

            // Runs after the prefs reads, so gameData is ready before any Get...Info call from
            // other scripts' Start.
            LoadData();
            
            // The inspector value of DebugGame is overwritten here by the saved IS_DEBUG flag,
            // which defaults to false.
            DebugGame = PlayerPrefsX.GetBool("IS_DEBUG", false);
            DOTween.Init();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // Localized strings hold a literal backslash followed by n; this turns it into a real line
        // break.
        string notificationTextOverride = SmartLocalization.LanguageManager.Instance.GetTextValue("NOTIFICATION_SKULLS_MISS_YOU").Replace("\\n", "\n");
        // The delay is in seconds: 3 * 24 * 3600 = 259200, that is three days.
        NotificationsManager.CreateNotification("SKULLS_MISS_YOU", "Skull Towers", notificationTextOverride, 3 * 24 * 3600);
    }

    void OnApplicationQuit()
    {
        Utils.Log("QUITGAME1");
        PlayerPrefsX.SetBool("FIRST_SESSION", false);
        Utils.Log("QUITGAME2");
    }

    /// <summary>
    /// An empty or missing GameData string means no save yet: a new GameData is created and
    /// canLoadData is false. Otherwise the JSON is deserialized with JsonUtility.
    /// </summary>
    void LoadData()
    {
        string my = PlayerPrefsX.GetString("GameData", string.Empty);
        Utils.Log("Load: " + my);

        if (my.Length > 0)
        {
            Utils.Log("Data Exist");
            canLoadData = true;
            gameData = JsonUtility.FromJson<GameData>(my);
        }
        else
        {
            Utils.Log("Create Data");
            canLoadData = false;
            gameData = new GameData();
        }
    }

    /// <summary>
    /// ClearData runs before UpdateData on the same object. The JSON is written only when
    /// levelsData holds exactly 18 entries; any other count saves nothing and leaves the previous
    /// GameData string untouched.
    /// </summary>
    void SaveGameData()
    {
        Utils.Log("SAVEDATA");

        gameData.ClearData();
        gameData.UpdateData();

        if (gameData.levelsData.Count == 18)
        {
            string my = JsonUtility.ToJson(gameData, true);

            Utils.Log("Save: " + my);

            if (my.Length > 0)
            {
                PlayerPrefsX.SetString("GameData", my);
            }
        }
    }

    /// <summary>
    /// Saves nothing until the tutorial is done; TutorialDone calls this right after setting the
    /// flag, which produces the first save.
    /// </summary>
    public void UpdateGameInfo()
    {
        if (tutorialDone)
        {
            SaveGameData();
        }
    }

    /// <summary>
    /// These setters assign the field and persist it in one step, unlike the Update...Info methods
    /// below, which only persist a field the caller has already changed.
    /// </summary>
    public void UpdateLevel(int l)
    {
        level = l;
        PlayerPrefsX.SetInt("LEVEL", level);
    }

    public void UpdateStars(int s)
    {
        stars = s;
        PlayerPrefsX.SetInt("STARS", stars);
    }

    public void UpdateEnergy(int e)
    {
        energy = e;
        PlayerPrefsX.SetInt("ENERGY", energy);
    }

    /// <summary>
    /// Writes the current field value only; the caller must set firstSkullChestOpened first.
    /// </summary>
    public void UpdateFirstSkullChest()
    {
        PlayerPrefsX.SetBool("FIRST_SKULL_CHEST_OPENED", firstSkullChestOpened);
    }

    public void UpdateSkullsGainedInfo()
    {
        PlayerPrefsX.SetInt("SKULLS_GAINED", skullsGained);
    }

    public void UpdateProgressLevelsInfo()
    {
        PlayerPrefsX.SetInt("PROGRESS_LEVELS_COMPLETED", progressLevelsCompleted);
    }

    public void UpdateVideosInfo()
    {
        PlayerPrefsX.SetInt("TOTAL_VIDEOS", totalVideos);
    }

    public void UpdateSoundInfo()
    {
        PlayerPrefsX.SetFloat("SOUND_ACTIVE", soundVolume);
        PlayerPrefsX.SetFloat("MUSIC_ACTIVE", musicVolume);
    }

    /// <summary>
    /// The date is stored with ToString and parsed back in Awake; a value that fails to parse loads
    /// as DateTime.MinValue.
    /// </summary>
    public void UpdateEnergyInfo()
    {
        Utils.Log("DateSavedLastEnergyCheck: " + lastEnergyCheck.ToString());
        PlayerPrefsX.SetString("LAST_ENERGY_CHECK", lastEnergyCheck.ToString());
    }

    public void UpdateFreeChestInfo()
    {
        Utils.Log("DateSavedFreeChest: " + lastFreeChestOpened.ToString());
        PlayerPrefsX.SetString("LAST_FREE_CHEST_OPENED", lastFreeChestOpened.ToString());
    }

    public void UpdateSkullChestInfo()
    {
        PlayerPrefsX.SetBool("SKULL_CHEST_UNLOCKED", skullChestUnlocked);
        Utils.Log("DateSavedSkullChest: " + nextSkullChestUnlock.ToString());
        PlayerPrefsX.SetString("NEXT_SKULL_CHEST_UNLOCK", nextSkullChestUnlock.ToString());
    }

    public void UpdateGameStepInfo()
    {
        PlayerPrefsX.SetInt("FTUE_STEP", ftueStep);
    }

    /// <summary>
    /// Returns the list held by gameData itself, not a copy, so changes made by the caller are
    /// visible to later SaveGameData calls.
    /// </summary>
    public List<GameData.LevelInfo> GetLevelsInfo()
    {
        return gameData.levelsData;
    }

    public GameData.ElementsStack GetElementsStoreInfo()
    {
        return gameData.elementsStore;
    }

    public GameData.UserInfo GetUserInfo()
    {
        return gameData.userInfo;
    }

    /// <summary>
    /// Persisting false makes the next Awake skip the starter-pack timer entirely.
    /// </summary>
    public void StarterPackDone()
    {
        isStarterPackActive = false;
        PlayerPrefsX.SetBool("STARTER_PACK", isStarterPackActive);
    }

    /// <summary>
    /// Uses width over height with a 1.55 cutoff. Example: 1920x1080 gives 1.78, so phone;
    /// 2048x1536 gives 1.33, so tablet. In portrait every screen is below 1 and reports tablet.
    /// </summary>
    bool IsIpad()
    {
        float deviceRatio = (float)Screen.width / (float)Screen.height;
        Utils.Log("Ratio: " + deviceRatio);

        if (deviceRatio > 1.55f)
        {
            Utils.Log("Platform: Phone");
            return false;
        }
        else
        {
            Utils.Log("Platform: Tablet");
            return true;
        }
    }

    /// <summary>
    /// Same writes as UpdateSoundInfo. Equals(0) is an exact comparison, so a volume of 0.001 still
    /// counts as sound on.
    /// </summary>
    public void ChangeSound()
    {
        PlayerPrefsX.SetFloat("SOUND_ACTIVE", soundVolume);
        PlayerPrefsX.SetFloat("MUSIC_ACTIVE", musicVolume);

        // The listener is paused when both volumes are zero, and plays again when one is raised.
        if (soundVolume.Equals(0) && musicVolume.Equals(0))
        {
            UnityEngine.AudioListener.pause = true;
        }
        else
        {
            UnityEngine.AudioListener.pause = false;
        }
    }

    public void FtueDone()
    {
        ftueDone = true;
        PlayerPrefsX.SetBool("FTUE_DONE", true);
    }

    public void TutorialDone()
    {
        tutorialDone = true;
        PlayerPrefsX.SetBool("TUTORIAL", true);
        UpdateGameInfo();
    }

    public void TutorialBarricadeDone()
    {
        tutorialBarricadeDone = true;
        PlayerPrefsX.SetBool("TUTORIAL_BARRICADE", true);
    }

    public void TutorialThrowDone()
    {
        tutorialThrowDone = true;
        PlayerPrefsX.SetBool("TUTORIAL_THROW", true);
    }

    public void TutorialBracerDone()
    {
        tutorialBracerDone = true;
        PlayerPrefsX.SetBool("TUTORIAL_BRACER", true);
    }

    /// <summary>
    /// Does nothing while the character is dead. It requires LevelSettings.instance and
    /// TutorialManager.instance, so it can only be called inside a level. timeScale is switched
    /// from the old isPaused value before the flag is flipped.
    /// </summary>
    public void DoPause()
    {
        if (!LevelSettings.instance.characterController.IsDead())
        {
            if (isPaused)
            {
                UnityEngine.Time.timeScale = 1;
            }
            else
            {
                UnityEngine.Time.timeScale = 0;
            }

            isPaused = !isPaused;

            


            if (isPaused)
            {
                OnPause();

                // If the hand was showing, it is hidden for the pause and recoverHand remembers to
                // bring it back.
                if (TutorialManager.instance.hand.activeSelf)
                {
                    recoverHand = true;
                    TutorialManager.instance.DeactivateHand();
                }
            }
            else
            {
                OnUnPause();
                if (recoverHand)
                {
                    recoverHand = false;
                    // The hand is reshown only if this pause hid it, and the flag is cleared first
                    // so a later pause starts fresh.
                    TutorialManager.instance.ActivateHand(0);
                }
            }


            
        }
    }

    public void QuitGame()
    {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// Subscribers run after LanguageManager has switched, so text they fetch is already in the new
    /// language. The loop only logs the supported languages.
    /// </summary>
    public void ChangeLanguage(string lang)
    {

        currentLanguage = lang;
        PlayerPrefsX.SetString("CURRENT_LANGUAGE", lang);
        LanguageManager.Instance.ChangeLanguage(currentLanguage);

        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }


        string systemCode = LanguageManager.Instance.GetSupportedSystemLanguageCode();
        Debug.Log("当前支持的语言    ------------------------>  ChangeLanguage" + currentLanguage);
        Debug.Log("当前支持的语言    ------------------------> 222222222222222 " + systemCode.ToString());

        foreach (SmartCultureInfo sci in SmartLocalization.LanguageManager.Instance.GetSupportedLanguages())
        {
            Debug.Log("当前支持的语言    ------------------------> 333333333 = " + sci.englishName);
        }
    }

    /// <summary>
    /// For the main menu, music is stopped only when a level is loaded (LevelSettings.instance
    /// non-null), then the main panel and menu music start. The actual load happens later: when the
    /// fade ends, ActivateLoadingScreen opens the loading screen with sceneToLoad set here.
    /// GUIManagerMenu.instance must exist.
    /// </summary>
    public void LoadScene(string scene)
    {
        Utils.Log("Load Scene");

        if (scene.Equals("1_MainMenu"))
        {

            if (LevelSettings.instance != null)
            {
                SoundManager.instance.StopMusic();
            }

            GUIManagerMenu.instance.OpenMainPanel(true);
            SoundManager.instance.PlayMusic(menuMusic, true, 1f);
        }
        // The handler runs once: FadeBlack clears its handlers after raising them.
        FadeBlack.OnFadeBlack += GUIManagerMenu.instance.ActivateLoadingScreen;
        GUIManagerMenu.instance.loadingScreen.sceneToLoad = scene;
        GUIManagerMenu.instance.fadeBlack.StartFadeBlack();
    }

    public void LoadSceneNow(string scene)
    {
        // SceneManager.LoadScene finishes in the next frame, so the menu-panel and music calls
        // below act on the GUIManagerMenu and SoundManager instances that exist now.
        SceneManager.LoadScene(scene);

        if (scene.Equals("1_MainMenu"))
        {

            if (LevelSettings.instance != null)
            {
                SoundManager.instance.StopMusic();
            }

            GUIManagerMenu.instance.OpenMainPanel(true);
            SoundManager.instance.PlayMusic(menuMusic, true, 1f);
        }
    }

    /// <summary>
    /// Persisted so that Awake reads rateUsShown as true on every later launch.
    /// </summary>
    public void DoRateUs()
    {
        PlayerPrefsX.SetBool("RATE_US_SHOWN", true);
        rateUsShown = true;
    }
}
