/*
 * Shows a loading screen that survives the scene change, picks a random tip and enemy icon, then
 * loads sceneToLoad in the background with a short pause before and after. When the tutorial is
 * done the held background load is let through. Otherwise it writes a fixed tutorial mission setup
 * into PersistentDataObject and loads the "2_Level" scene directly. After a final pause it
 * restarts the menu music and destroys its own root object. Each pause counts real time when
 * timeScale is zero, because scaled waits would never finish then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreenInit : MonoBehaviour
{
    public LocalizedAsset tipsText;
    public Image enemyIcon;
    public Sprite[] enemies;

    public string sceneToLoad;

    void OnEnable()
    {
        // Keeps the whole root hierarchy alive across the scene load so this coroutine can keep
        // running; BeginLoading destroys the same object at its end.
        DontDestroyOnLoad(transform.root.gameObject);

        Utils.Log("LoadingScreenInit Enabled");

        // Integer Random.Range excludes its upper bound, so the key is one of TIP1 through TIP26.
        tipsText.localizedKey = "TIP" + UnityEngine.Random.Range(1, 27);
        tipsText.UpdateText();

        // Picks an index from 0 to Length - 1, so the enemies array needs at least one sprite.
        enemyIcon.sprite = enemies[UnityEngine.Random.Range(0, enemies.Length)];

        StartCoroutine(BeginLoading());
    }

    /// <summary>
    /// Each yield resumes on a later frame or after the given wait, so the stages below run in
    /// order over several frames.
    /// </summary>
    IEnumerator BeginLoading()
    {
        // faux loading
        WaitForSeconds waitForSeconds = new WaitForSeconds(0.5f);
        // WaitForSeconds counts scaled time and never elapses with timeScale at zero, so the
        // unscaled helper is used instead.
        if (Time.timeScale == 0f)
        {
            yield return WaitForRealSeconds(0.5f);
        }
        else
        {
            yield return waitForSeconds;
        }

        // real loading
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneToLoad);
        // Holding activation back lets the pause and the tutorial branch below run before the new
        // scene takes over.
        ao.allowSceneActivation = false;

        // While activation is held, Unity stops progress at 0.9 and isDone stays false, so in
        // practice the 0.9 check ends this loop.
        while (!ao.isDone && ao.progress < 0.9f)
        {
            yield return null;
        }

        if (Time.timeScale == 0f)
        {
            yield return WaitForRealSeconds(0.5f);
        }
        else
        {
            yield return waitForSeconds;
        }

        // Only this branch sets allowSceneActivation; the other branch switches scenes with the
        // synchronous LoadScene call at its end.
        if (GameManager.instance.tutorialDone)
        {
            ao.allowSceneActivation = true;
        }
        else
        {
            // Records the first-time-flow step only when ftueDone is still false.
            if (!GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.TerminaCarga_1);
                AnalyticsManager.instance.FtueStepEvent(false, false, false);
            }
            // Fills the tutorial mission: quiver slot 1 gets 5 arrows in all three counts, slots 2
            // to 5 get zero and empty names, and enemies are weak only to fire and electric.
            PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.batalla.ToString());
            AnalyticsManager.instance.ScreenChange();
            PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.batalla.ToString());
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionLabel, 0);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.isTutorial, true);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionLabel, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionDifficulty, 0);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionClear, false);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot1StartWaveAmount, 5);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot2StartWaveAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot3StartWaveAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot4StartWaveAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot5StartWaveAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot1StartAmount, 5);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot2StartAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot3StartAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot4StartAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot5StartAmount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot1Amount, 5);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot2Amount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot3Amount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot4Amount, 0);
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionQuiverSlot5Amount, 0);
            // The slot name joins the level, arrow type and damage type with hyphens, using each
            // enum value's name as text.
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionQuiverSlot1Name, GachaManager.LEVELS.LVL1 + "-" + Arrow.ARROW_TYPES.ELEMENTAL + "-" + Damage.DAMAGE_TYPE.ELECTRIC);
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionQuiverSlot2Name, string.Empty);
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionQuiverSlot3Name, string.Empty);
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionQuiverSlot4Name, string.Empty);
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionQuiverSlot5Name, string.Empty);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakFire, true);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakElectric, true);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakExplosion, false);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakIce, false);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakPoison, false);
            PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakStun, false);
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionEquippedBow, ELEMENT_TYPE.BOW_BONE.ToString());
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionEquippedBracer, ELEMENT_TYPE.BRACER_SOFT_LEATHER.ToString());
            PersistentDataObject.instance.SetInt(INT_PARAMS.missionBracer, 0);

            // A new GUID gives this mission run its own id before MissionStarted is sent.
            PersistentDataObject.instance.SetString(STRING_PARAMS.missionID, Guid.NewGuid().ToString());
            AnalyticsManager.instance.MissionStarted();
            SceneManager.LoadScene("2_Level");
        }

        if (Time.timeScale == 0f)
        {
            yield return WaitForRealSeconds(0.5f);
        }
        else
        {
            yield return waitForSeconds;
        }

        // Music is stopped first only when a LevelSettings instance exists; the menu music is then
        // played in both cases.
        if (LevelSettings.instance != null)
        {
            SoundManager.instance.StopMusic();
        }
        SoundManager.instance.PlayMusic(GameManager.instance.menuMusic, true, 1f);

        // Destroys the object kept alive in OnEnable, which ends the loading screen.
        Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// Counts down with unscaled frame time capped at 0.2 s per frame, so a long hitch cannot end
    /// the wait at once; 0.5 s with 0.3 s frames goes 0.3, 0.1, -0.1 and takes three frames.
    /// </summary>
    public IEnumerator _WaitForRealSeconds(float aTime)
    {
        while (aTime > 0)
        {
            aTime -= Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.2f);
            yield return null;
        }
    }

    /// <summary>
    /// Starts the countdown as its own coroutine; a caller that yields the returned Coroutine waits
    /// until the countdown ends.
    /// </summary>
    public Coroutine WaitForRealSeconds(float aTime)
    {
        return StartCoroutine(_WaitForRealSeconds(aTime));
    }
}
