/*
 * Runs the title screen. It drops the logo in with a bounce, plays the intro sound and blinks the
 * "touch to start" text. The first touch after the first blink starts a fade to black and a
 * loading screen aimed at the main menu. While neither the FTUE nor the tutorial is done, it
 * reports funnel steps to analytics. GameManager, SoundManager, PersistentDataObject and
 * AnalyticsManager instances must already exist.
 */
using DG.Tweening;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class InitDirector : MonoBehaviour
{
    public GameObject logo;
    public Text touchToStart;
    Vector3 logoPos;
    public LoadingScreenInit loadingScreen;
    public FadeBlack fadeBlack;
    public TutorialManager tutorialManager;

    [Header("Sounds")]
    public AudioClip initSound, startGameSound;
    int initSoundChannel;

    bool touched, canTouch;

    void Awake()
    {
        DOTween.Init();
        
        // Two funnel steps are reported back to back, each set in PersistentDataObject just before
        // its event.
        if (!GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.CargaPantallaUnity);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);

            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.CargaPantallaSkull);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);
        }
    }

    void Start ()
    {
        logoPos = logo.transform.position;
        // The logo is moved 1000 units up, then tweened back to its saved y over 2 seconds after a
        // 1-second delay.
        logo.transform.Translate(new Vector3(0, 1000, 0));
		logo.transform.DOMoveY(logoPos.y, 2).SetDelay(1).SetEase(Ease.OutBounce);

        initSoundChannel = SoundManager.instance.PlayClip(initSound, false);
        ChangeTextColorToBlack();

        if (!GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaTocarParaEmpezar);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);
        }
    }

    /// <summary>
    /// canTouch becomes true only here, so touches are ignored until the first blink completes,
    /// about 1.5 seconds in. Each tween's OnComplete starts the other, which keeps the blink
    /// looping.
    /// </summary>
    void ChangeTextColorToWhite()
    {
        canTouch = true;
        touchToStart.DOColor(Color.white, 0.5f).OnComplete(ChangeTextColorToBlack);
    }

    void ChangeTextColorToBlack()
    {
        touchToStart.DOColor(Color.black, 0.5f).SetDelay(1).OnComplete(ChangeTextColorToWhite);
    }

    void Update()
    {
        // touched stops a second touch from starting the game again; break stops at the first
        // touch that began this frame.
        if (canTouch && !touched)
        {
            foreach (Touch t in Input.touches)
            {
                if (t.phase.Equals(TouchPhase.Began))
                {
                    touched = true;
                    StartGame();
                    break;
                }
            }
        }
    }

    void StartGame()
    {
        // The handler is added before the fade starts, so the loading screen opens when the fade
        // finishes.
        FadeBlack.OnFadeBlack += ActivateLoadingScreen;
        loadingScreen.sceneToLoad = "1_MainMenu";
        fadeBlack.StartFadeBlack();

        SoundManager.instance.StopChannel(initSoundChannel);
        SoundManager.instance.PlayClip(startGameSound, false);
    }

    void ActivateLoadingScreen()
    {
        if (!GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.EmpiezaCarga_1);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);
        }

        loadingScreen.gameObject.SetActive(true);
    }
}
