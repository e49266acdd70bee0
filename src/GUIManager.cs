/*
 * Runs the in-level HUD. Awake caches the build, upgrade and delete popups. Each popup is placed
 * over a world object by turning its camera viewport point into a canvas offset, and ResetPanels
 * closes all of them before a new one opens. The item bar is filled slot by slot through a running
 * index, the bracer skill charge is tracked, and the resource widgets switch between construction
 * and action layouts by tweening relative to positions saved in Awake. Victory, game over, pause
 * and the start-battle confirmation use DOTween animations whose completion callbacks wire buttons
 * or advance tutorial and FTUE steps, while OnEnable and OnDisable add and remove the
 * construction-phase and pause event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Main GUI panel that contains all the UI of the game
/// </summary>
public class GUIManager : MonoBehaviour
{
    [Header("Panels")]
    public GameObject UIPanel;
    public GameObject buildTowerDown;
    public GameObject buildTowerUp;
    public GameObject buildStrategicDown;
    public GameObject buildStrategicUp;
    public GameObject upgradeTower;
    public GameObject deleteStrategic;
    public GameObject victory;
    public GameObject gameOver;
    public GameObject pause;
    public GameObject buildYourTowers;
    public GameObject videoPanel;
    public GameObject bracerPanel;
    public GameObject quiverBoxPanel;
    public GameObject backgroundChest;

    [Header("UI")]
    public CharacterReticleController characterReticle;
    public Text extoplasmText;
    public Text wavesText;
    public Text gemsText;
    public GameObject gemsObject;
    public Button bracerButton;
    public Image skillImage;
    public ParticleSystem fullIndicator;
    public ParticleSystem skillFX;
    public ParticleSystem EctoplasmFX;
    public Button startBattleButton;
    public Button pauseButton;
    public Button recoverArrowsButton;
    public Text recoverArrowsCost;

    /// <summary>
    /// Cached in Awake from the victory object and faded to half alpha when the victory screen
    /// opens.
    /// </summary>
    Image victoryImage;

    /// <summary>
    /// Component caches for the popup GameObjects, filled in Awake. HasPanelOpened reads these, so
    /// they must be set before it is called.
    /// </summary>
    BaseElementPanel buildTowerPanelDown, buildTowerPanelUp;
    BaseElementPanel buildStrategicPanelDown, buildStrategicPanelUp;
    UpgradeTowerPanel upgradeTowerPanel;
    DeleteStrategicPanel deleteStrategicPanel;

    /// <summary>
    /// RectTransforms of the same popups. Their anchoredPosition3D is set in canvas units whenever
    /// a popup is placed over a world object.
    /// </summary>
    RectTransform buildTowerRectTransformDown, buildTowerRectTransformUp;
    RectTransform buildStrategicRectTransformDown, buildStrategicRectTransformUp;
    RectTransform upgradeTowerRectTransform;
    RectTransform deleteStrategicRectTransform;

    /// <summary>
    /// Item bar slots, filled in order by AddItem. Slot 0 never gets an amount label from AddItem.
    /// </summary>
    public Button[] items;

    [Header("Countdown")]
    public Image countdownImage;
    public Button continueButton;
    public Text noConnection;

    [Header("Game Over")]
    public Text gameOverEnergyText;
    public Button gameOverMenuButton;
    public Button gameOverReplayButton;
    public ParticleSystem gameOverParticles;

    [Header("Victory")]
    public GameObject victoryPanel;
    public Button victoryRewardsButton;
    public Image easyStar;
    public Image mediumStar;
    public Image hardStar;
    public Transform victoryPos;
    public Transform victoryPosOut;
    public Transform rewardPos;
    public Transform rewardPosOut;

    [Header("Pause")]
    public Button menuButton;
    public Transform pauseBackground;
    public Transform pausePos;
    public Transform pauseUpPos;

    [Header("SureStartBattle")]
    public GameObject sureStartBattlePanel;

    /// <summary>
    /// Size of this canvas rect, read once in Awake. Centred viewport offsets are multiplied by its
    /// width and height, so a later resize of the canvas is not picked up.
    /// </summary>
    [HideInInspector]
    public Rect canvasRect;
    [HideInInspector]
    public Vector2 referenceResolution;

    /// <summary>
    /// Amount labels taken from each slot's Amount child. The array stays null until ResetItems
    /// runs; Awake and AddItem both check for null, so the bar is built only once, whichever of
    /// them runs first.
    /// </summary>
    Text[] texts;
    /// <summary>
    /// Next free slot in items. It only grows, so once it reaches items.Length any further item is
    /// dropped.
    /// </summary>
    int index = 0;
    /// <summary>
    /// Scene positions saved in Awake. The layout tweens move to these values or to fixed offsets
    /// from them, so repeated toggles do not drift.
    /// </summary>
    Vector3 posBracerPanel;
    Vector3 posQuiverBoxPanel;
    Vector3 posRecoverArrowsButton;
    Vector3 posGemsObject;
    Vector3 posBuildYourTowersPanel;

    /// <summary>
    /// Countdown tween that RequestContinueVideo pauses and OnVideoSuccess kills.
    /// </summary>
    Tweener countdownTweener;

    [Header("Sounds")]
    public AudioClip victorySound;
    public AudioClip loseSound;
    public AudioClip buttonSound;

    /// <summary>
    /// Handle of the running WaitForTimeout coroutine. It is stopped when the ad succeeds or fails,
    /// or when game over opens.
    /// </summary>
    Coroutine timeoutRoutine;
    /// <summary>
    /// Sound channel returned for the victory clip, kept so that the rewards button can stop it.
    /// </summary>
    int victoryChannel;

    private void Awake()
    {
        Debug.Log("保湿的数量   ---------->  GUIManager   gemsNum = " + gemsText.text);

        // These lookups must finish before any Activate method, ResetPanels or HasPanelOpened
        // runs, because all of them read the cached references.
        buildTowerPanelDown = buildTowerDown.GetComponent<BaseElementPanel>();
        buildTowerPanelUp = buildTowerUp.GetComponent<BaseElementPanel>();
        buildStrategicPanelDown = buildStrategicDown.GetComponent<BaseElementPanel>();
        buildStrategicPanelUp = buildStrategicUp.GetComponent<BaseElementPanel>();
        upgradeTowerPanel = upgradeTower.GetComponent<UpgradeTowerPanel>();
        deleteStrategicPanel = deleteStrategic.GetComponent<DeleteStrategicPanel>();

        buildTowerRectTransformDown = buildTowerDown.GetComponent<RectTransform>();
        buildTowerRectTransformUp = buildTowerUp.GetComponent<RectTransform>();
        buildStrategicRectTransformDown = buildStrategicDown.GetComponent<RectTransform>();
        buildStrategicRectTransformUp = buildStrategicUp.GetComponent<RectTransform>();
        upgradeTowerRectTransform = upgradeTower.GetComponent<RectTransform>();
        deleteStrategicRectTransform = deleteStrategic.GetComponent<RectTransform>();

        // Read once here. ActivateBasePanel, ActivateUpgradePanel and ActivateDeleteStrategicPanel
        // scale their viewport offsets by this width and height.
        canvasRect = GetComponent<RectTransform>().rect;

        victoryImage = victory.GetComponent<Image>();

        // Clears any listeners already on the button, so it only calls PauseUnpauseGame and then
        // loads the main menu scene.
        menuButton.onClick.RemoveAllListeners();
        menuButton.onClick.AddListener(() =>
        {
            PauseUnpauseGame();
            GameManager.instance.LoadScene("1_MainMenu");
        });

        // Before the tutorial is done, the recover arrows button is hidden. Afterwards it is wired
        // to RecoverArrows but starts disabled, and HideActionUI enables it when arrows can be
        // recovered.
        if (GameManager.instance.tutorialDone)
        {
            recoverArrowsButton.gameObject.SetActive(true);
            recoverArrowsButton.onClick.RemoveAllListeners();
            recoverArrowsButton.onClick.AddListener(RecoverArrows);
            recoverArrowsButton.interactable = false;
        }
        else
        {
            recoverArrowsButton.gameObject.SetActive(false);
        }

        UpdateGems(UserManager.instance.GetGems());

        // These positions are read before the banner is shifted below, so posBuildYourTowersPanel
        // holds the banner's on-screen spot.
        posBracerPanel = bracerPanel.transform.position;
        posQuiverBoxPanel = quiverBoxPanel.transform.position;
        posRecoverArrowsButton = recoverArrowsButton.transform.position;
        posGemsObject = gemsObject.transform.position;
        posBuildYourTowersPanel = buildYourTowers.transform.position;

        recoverArrowsCost.text = UserManager.instance.recoverArrowsCost.ToString();

        startBattleButton.gameObject.SetActive(false);

        // Moves the banner 18 world units down out of view. ActivateBuildYourTowers tweens it back
        // up to the saved position.
        buildYourTowers.transform.position -= Vector3.up * 18f;

        referenceResolution = new Vector2(Screen.width, Screen.height);

        // Unlike the other buttons, existing listeners are not cleared first, so any listener
        // already on the start button stays.
        startBattleButton.onClick.AddListener(() =>
        {
            SoundManager.instance.PlayClip(buttonSound, false);
            OnStartBattle();
        });

        // Skipped when AddItem has already built the labels, so slots it filled are not blanked
        // and hidden again.
        if(texts == null)
            ResetItems();
    }

    void OnEnable()
    {
        // These handlers are added on enable and removed in OnDisable, so a disabled HUD stops
        // reacting to construction-phase and pause events.
        StageInfo.OnConstructionPhaseStarted += OnStartConstruction;
        GameManager.OnPause += ActivatePause;
        GameManager.OnUnPause += DeActivatePause;
        // The button is rewired on every enable. Clearing it first prevents DoPause handlers from
        // stacking up when the object is toggled.
        pauseButton.onClick.RemoveAllListeners();
        pauseButton.onClick.AddListener(GameManager.instance.DoPause);

        // While the tutorial runs, the pause button and the bracer panel are hidden.
        if (!GameManager.instance.tutorialDone)
        {
            pauseButton.gameObject.SetActive(false);
            bracerPanel.SetActive(false);
        }
    }

    void OnDisable()
    {
        StageInfo.OnConstructionPhaseStarted -= OnStartConstruction;
        GameManager.OnPause -= ActivatePause;
        GameManager.OnUnPause -= DeActivatePause;
    }

    /// <summary>
    /// Determines if any panel opened of the GUI
    /// </summary>
    /// <returns>True if any panel is active, false if not</returns>
    public bool HasPanelOpened()
    {
        // Checks only the six placement popups. The victory, game over and pause panels are not
        // counted.
        return buildTowerPanelDown.gameObject.activeSelf || buildTowerPanelUp.gameObject.activeSelf ||
                upgradeTowerPanel.gameObject.activeSelf || buildStrategicPanelDown.gameObject.activeSelf
                || buildStrategicPanelUp.gameObject.activeSelf || deleteStrategicPanel.gameObject.activeSelf;
    }

    /// <summary>
    /// Clears the items bar
    /// </summary>
    void ResetItems()
    {
        texts = new Text[items.Length];

        for (int i = 0; i < items.Length; i++)
        {
            // Each slot needs a child named Amount that carries a Text. If Find returns null, the
            // GetComponent call throws.
            texts[i] = items[i].gameObject.transform.Find("Amount").GetComponent<Text>();
            texts[i].text = string.Empty;
            items[i].image.color = Color.white;
            // Slots start hidden here and are shown again only as AddItem fills them.
            items[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds item to the items bar
    /// </summary>
    /// <param name="itemInfo">The item to add info</param>
    /// <param name="amount">The amount of this item</param>
    public void AddItem(ItemInfo itemInfo, int amount)
    {
        if(texts == null)
            ResetItems();

        // Once index reaches items.Length, the item is ignored without any error.
        if (index < items.Length)
        {
            SpriteState state = new SpriteState();
            state.disabledSprite = itemInfo.gameIconDisabled;
            state.pressedSprite = itemInfo.gameIconPushed;
            items[index].image.sprite = itemInfo.gameIcon;
            items[index].spriteState = state;
            // Slot 0 gets no amount label here, though UpdateArrowAmount can still write one into
            // it later.
            if (index != 0)
                texts[index].text = "x" + amount.ToString();
            // Copies index into a local so each lambda keeps its own slot number. For example,
            // after three adds index is 3, but the buttons pass 0, 1 and 2 to ChangeArrow.
            int auxIndex = index;
            items[index].onClick.AddListener(() =>
            {
                LevelSettings.instance.characterController.ChangeArrow(auxIndex);
            });
            items[index].gameObject.SetActive(true);
            index += 1;
        }
    }

    /// <summary>
    /// Selects the add item in the items bar, and unselect the other
    /// </summary>
    /// <param name="index">The index to unselect</param>
    /// <param name="newIndex">The index to select</param>
    public void SelectItem(int index, int newIndex)
    {
        Utils.Log("Index: " + index + " New Index: " + newIndex);
        // The old slot takes its disabled sprite and the new slot its pressed sprite. If both
        // indexes are the same, the pressed sprite wins because it is set second.
        items[index].image.sprite = items[index].spriteState.disabledSprite;
        items[newIndex].image.sprite = items[newIndex].spriteState.pressedSprite;

        // In tutorial step 8, picking any slot other than 0 records the PulsaX5 step, sends the
        // analytics event and moves the tutorial to step 9.
        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP8) && newIndex != 0)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaX5);
            AnalyticsManager.instance.FtueStepEvent();
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP9);
        }
    }

    /// <summary>
    /// Sets up the bracer skill for the panel and stores it in the slot
    /// </summary>
    /// <param name="bracer">The bracer to use</param>
    public void SetBracer(Bracer bracer)
    {
        // The soft leather bracer only hides the bracer panel. Any other bracer gets its ability
        // icon and a listener that calls UseBracerSkill, and starts ready through SkillPrepared.
        if (!bracer.type.Equals(ELEMENT_TYPE.BRACER_SOFT_LEATHER))
        {
            skillImage.sprite = bracer.GetComponent<ItemInfo>().abilityIcon;
            // Added without clearing the listeners already on the button.
            bracerButton.onClick.AddListener(() =>
            {
                LevelSettings.instance.characterController.UseBracerSkill();
            });
            SkillPrepared();
        }
        else
        {
            bracerPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the button to use the bracer skill
    /// </summary>
    public void SkillActivated()
    {
        // Stops emitting but lets the particles already alive finish, so the glow fades out
        // instead of vanishing.
        bracerButton.interactable = false;
        skillFX.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Update the skill energy
    /// </summary>
    /// <param name="time">The timer of the bracer</param>
    /// <param name="totalTime">The total duration of the skill</param>
    public void UpdateBracerSkill(float time, float totalTime)
    {
        // The fill is time divided by totalTime, so 3 of 12 seconds gives 0.25. Image clamps
        // fillAmount to the 0 to 1 range.
        skillImage.fillAmount = time / totalTime;
    }

    /// <summary>
    /// Activates the button to skill used
    /// </summary>
    public void SkillPrepared()
    {
        bracerButton.interactable = true;
        skillFX.Play();
        fullIndicator.Play();
    }

    /// <summary>
    /// Shows the building options panels
    /// </summary>
    /// <param name="type">The type of base</param>
    /// <param name="baseElement">The base element where is the panel showing</param>
    public void ActivateBasePanel(BASE_TYPE type, BaseElement baseElement)
    {
        // Closes any open popup first, so only one placement popup is shown at a time.
        ResetPanels();

        Vector3 pos;

        // With panelUp set, the anchor point is 1.5 world units above the base instead of 0.75
        // before it is projected into viewport space, where 0 to 1 spans the camera view.
        if (!baseElement.panelUp)
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(baseElement.transform.position + new Vector3(0, 0.75f, 0));
        else
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(baseElement.transform.position + new Vector3(0, 1.5f, 0));

        // For any BASE_TYPE other than TOWER or STRATEGIC, no popup opens, and all of them stay
        // closed after the ResetPanels call above.
        switch (type)
        {
            case BASE_TYPE.TOWER:
                if (!baseElement.panelUp)
                {
                    buildTowerDown.SetActive(true);

                    // Shifts viewport coordinates from 0..1 to -0.5..0.5 and then scales them by
                    // the canvas size. For example, viewport (0.75, 0.6) on a 1920 by 1080 canvas
                    // gives (480, 108). This lands on the base when the popup is anchored at the
                    // canvas centre.
                    pos.x -= 0.5f;
                    pos.y -= 0.5f;

                    buildTowerRectTransformDown.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
                                                                        pos.y * canvasRect.height, 0);
                    // Tells the popup which base it serves.
                    buildTowerPanelDown.baseElement = baseElement;
                }
                else
                {
                    buildTowerUp.SetActive(true);

                    pos.x -= 0.5f;
                    pos.y -= 0.5f;

                    buildTowerRectTransformUp.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
                                                                        pos.y * canvasRect.height, 0);
                    buildTowerPanelUp.baseElement = baseElement;
                }
                break;
            case BASE_TYPE.STRATEGIC:
                if (!baseElement.panelUp)
                {
                    buildStrategicDown.SetActive(true);

                    pos.x -= 0.5f;
                    pos.y -= 0.5f;

                    buildStrategicRectTransformDown.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
                                                                        pos.y * canvasRect.height, 0);
                    buildStrategicPanelDown.baseElement = baseElement;
                }
                else
                {
                    buildStrategicUp.SetActive(true);

                    pos.x -= 0.5f;
                    pos.y -= 0.5f;

                    buildStrategicRectTransformUp.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
                                                                        pos.y * canvasRect.height, 0);
                    buildStrategicPanelUp.baseElement = baseElement;
                }
                break;
        }
    }

    /// <summary>
    /// Shows the upgrade tower panel
    /// </summary>
    /// <param name="tower">The tower instance who is binded to the panel</param>
    /// <param name="baseElement">The base element where is the panel showing</param>
    public void ActivateUpgradePanel(Towers tower, BaseElement baseElement)
    {
        Utils.Log("ActivateUpgradePanel");

        ResetPanels();

        Vector3 pos;

        // Unlike the build popups, the anchor is the tower itself. It is raised by 0.75 units only
        // when panelUp is set.
        if (!baseElement.panelUp)
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(tower.transform.position);
        else
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(tower.transform.position + new Vector3(0, 0.75f, 0));

        pos.x -= 0.5f;
        pos.y -= 0.5f;

        // The tower is bound before the popup is activated, so it is already set when the popup
        // becomes active.
        upgradeTowerPanel.towerUpgrade = tower;
        upgradeTower.SetActive(true);
        upgradeTowerRectTransform.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
                                                            pos.y * canvasRect.height, 0);
    }

    /// <summary>
    /// Shows the delete strategic panel
    /// </summary>
    /// <param name="strategic">The strategic instance who is binded to the panel</param>
    /// <param name="baseElement">The base element where is the panel showing</param>
    public void ActivateDeleteStrategicPanel(StrategicObject strategic, BaseElement baseElement)
    {
        ResetPanels();

        Vector3 pos;

        // Uses the same placement rule as the upgrade popup, anchored on the strategic object.
        if (!baseElement.panelUp)
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(strategic.transform.position);
        else
            pos = LevelSettings.instance.gameCamera.WorldToViewportPoint(strategic.transform.position + new Vector3(0, 0.75f, 0));

        pos.x -= 0.5f;
        pos.y -= 0.5f;

        deleteStrategicPanel.strategicDelete = strategic;
        deleteStrategic.SetActive(true);
        deleteStrategicRectTransform.anchoredPosition3D = new Vector3(pos.x * canvasRect.width,
            pos.y * canvasRect.height, 0);
    }

    /// <summary>
    /// Activates the victory panel and hide others
    /// </summary>
    public void ActivateVictoryPanel()
    {
        ResetPanels();

        // The panel and the rewards button start at their off-screen points so that the tweens
        // below slide them in.
        victoryPanel.transform.position = victoryPosOut.position;
        victoryRewardsButton.transform.position = rewardPosOut.position;
        victory.SetActive(true);
        // The channel is kept so that the rewards button can stop this clip.
        victoryChannel = SoundManager.instance.PlayClip(victorySound, false);
        SoundManager.instance.StopMusic();
        // Timeline: the background fades to half alpha by 0.25 s, and the panel slides in from
        // 0.25 s to 1.0 s. The rewards button moves from 1 s to 1.5 s, and only then does
        // VictoryAction show the stars and give the button its listener.
        victoryImage.DOFade(.5f, .25f);
        victoryPanel.transform.DOMove(victoryPos.position, .75f).SetDelay(.25f).SetEase(Ease.OutBack);
        victoryRewardsButton.transform.DOMove(rewardPos.position, .5f).SetDelay(1).SetEase(Ease.OutBack).OnComplete(VictoryAction);
    }

    /// <summary>
    /// Shows the stars and binds the rewards button once the victory panel is in place
    /// </summary>
    void VictoryAction()
    {
        ActivateStars();
        // On a first run with neither the tutorial nor the FTUE done, this records the first
        // reward step and moves the tutorial to step 15. Otherwise, if the saved FTUE step is
        // TerminaOleada_1_3, it records only the second reward step.
        if (!GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.ApareceReward_1);
            AnalyticsManager.instance.FtueStepEvent();
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP15);
        }
        else if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.TerminaOleada_1_3))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.ApareceReward_2);
            AnalyticsManager.instance.FtueStepEvent();
        }

        // Clearing first keeps a single handler on the button.
        victoryRewardsButton.onClick.RemoveAllListeners();
        victoryRewardsButton.onClick.AddListener(() =>
        {
            victory.SetActive(false);
            backgroundChest.SetActive(true);

            // Records the reward tap that matches the step logged when the button appeared, then
            // stops the victory clip and hands control to CompleteLevel.
            if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP15))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaReward_1);
                AnalyticsManager.instance.FtueStepEvent();
            }
            else if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.ApareceReward_2))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaReward_2);
                AnalyticsManager.instance.FtueStepEvent();
            }

            SoundManager.instance.StopChannel(victoryChannel);
            LevelManager.instance.CompleteLevel();
        });
    }

    /// <summary>
    /// Shows the stars for the completed level
    /// </summary>
    void ActivateStars()
    {
        // A star shows if the level's saved state already reaches that difficulty or if the
        // difficulty just played equals it. For example, saved EASY with MEDIUM just played shows
        // the easy and medium stars but not hard. The >= test depends on LEVEL_STATE being ordered
        // EASY, MEDIUM, HARD.
        if (LevelManager.instance.levels[LevelManager.instance.levelSelected].levelInfoData.levelState >= LevelManager.LEVEL_STATE.EASY ||
            LevelManager.instance.levelStateSelected.Equals(LevelManager.LEVEL_STATE.EASY))
        {
            easyStar.transform.localScale = Vector3.zero;
            easyStar.gameObject.SetActive(true);
            // Stars pop in 0.5 s apart: easy at once, medium after 0.5 s and hard after 1 s.
            easyStar.transform.DOScale(1, .5f).SetEase(Ease.OutBack);
        }
        if (LevelManager.instance.levels[LevelManager.instance.levelSelected].levelInfoData.levelState >= LevelManager.LEVEL_STATE.MEDIUM ||
            LevelManager.instance.levelStateSelected.Equals(LevelManager.LEVEL_STATE.MEDIUM))
        {
            mediumStar.transform.localScale = Vector3.zero;
            mediumStar.gameObject.SetActive(true);
            mediumStar.transform.DOScale(1, .5f).SetDelay(.5f).SetEase(Ease.OutBack);
        }
        if (LevelManager.instance.levels[LevelManager.instance.levelSelected].levelInfoData.levelState >= LevelManager.LEVEL_STATE.HARD ||
            LevelManager.instance.levelStateSelected.Equals(LevelManager.LEVEL_STATE.HARD))
        {
            hardStar.transform.localScale = Vector3.zero;
            hardStar.gameObject.SetActive(true);
            hardStar.transform.DOScale(1, .5f).SetDelay(1f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Shows the game over panel
    /// </summary>
    public void ActivateVideoPanel()
    {
            ActivateGameOverPanel();
    }

    /// <summary>
    /// Waits to the timeout ad and shows the game over panel
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitForTimeout()
    {
        // WaitForSeconds runs on scaled time and would never finish while timeScale is 0, so the
        // unscaled wait is used in that case.
        if (Time.timeScale == 0)
        {
            yield return WaitForRealSeconds(12);
        }
        else
        {
            yield return new WaitForSeconds(12);
        }

        // After 12 seconds with no ad result, this shows the no-connection text and fades it out
        // after one second. It then flags the ad as cancelled and opens game over.
        noConnection.gameObject.SetActive(true);
        noConnection.DOFade(1, .3f);
        noConnection.DOFade(0, 2f).SetDelay(1f).OnComplete(() => { noConnection.gameObject.SetActive(false); });
        AdsManager.instance.cancelVideo = true;
        ActivateGameOverPanel();
    }

    /// <summary>
    /// Waits to some seconds without depends from the game time
    /// </summary>
    /// <param name="aTime">The time of wait</param>
    /// <returns>An IEnumerator</returns>
    public IEnumerator _WaitForRealSeconds(float aTime)
    {
        while (aTime > 0)
        {
            // Each frame's unscaled delta is capped at 0.2 s, so a long hitch counts as 0.2 s at
            // most, and a 12 s wait takes at least 60 frames. A zero or negative aTime ends at
            // once.
            aTime -= Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.2f);
            yield return null;
        }
    }

    /// <summary>
    /// Return a reference to the call for call a coroutine
    /// </summary>
    /// <param name="aTime">the secs to wait</param>
    /// <returns>The coroutine</returns>
    public Coroutine WaitForRealSeconds(float aTime)
    {
        // When another coroutine yields the returned Coroutine, it waits until this wait ends.
        return StartCoroutine(_WaitForRealSeconds(aTime));
    }

    /// <summary>
    /// Call on success the ad
    /// </summary>
    public void OnVideoSuccess()
    {
        // Stops the timeout so it cannot open game over after the continue has been granted.
        if (timeoutRoutine != null)
            StopCoroutine(timeoutRoutine);
        countdownTweener.Kill();
        ResetPanels();
        videoPanel.SetActive(false);
        // Revives the character and marks the mission as continued, then lets the stage replay the
        // failed wave through WaveFailed.
        LevelSettings.instance.characterController.dead = false;
        PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionContinue, true);
        AnalyticsManager.instance.MissionStarted();
        LevelSettings.instance.stageInfo.WaveFailed();
    }

    /// <summary>
    /// Called when the ad is failed
    /// </summary>
    public void OnVideoFailed()
    {
        Utils.Log("On Continue Level Video Failed");
        // Stops the timeout before falling through to the game over panel.
        if (timeoutRoutine != null)
            StopCoroutine(timeoutRoutine);
        ActivateVideoPanel();
    }

    /// <summary>
    /// Called when the player lose the game, shows the game over panel
    /// </summary>
    public void ActivateGameOverPanel()
    {
        // Stops any pending timeout so that game over is not opened a second time by
        // WaitForTimeout.
        if (timeoutRoutine != null)
            StopCoroutine(timeoutRoutine);
        ResetPanels();
        gameOverEnergyText.text = LevelManager.instance.energySelected.ToString();
        videoPanel.SetActive(false);
        gameOver.SetActive(true);
        // The channel is held in a local that both button listeners capture, so either button can
        // stop the lose clip.
        int loseSoundChannel = SoundManager.instance.PlayClip(loseSound, false);
        SoundManager.instance.StopMusic();
        gameOverParticles.gameObject.SetActive(true);
        gameOverMenuButton.onClick.RemoveAllListeners();
        gameOverMenuButton.onClick.AddListener(() =>
                {
                    gameOverParticles.gameObject.SetActive(false);
                    SoundManager.instance.StopChannel(loseSoundChannel);
                    GameManager.instance.LoadScene("1_MainMenu");
                });

        gameOverReplayButton.interactable = true;
        gameOverReplayButton.onClick.RemoveAllListeners();
        // Energy is checked when the panel opens, not when the button is tapped. For example, a
        // cost of 5 with 4 energy leaves Replay disabled with no listener. Replay spends the
        // energy, sets a new mission id and reloads the level scene.
        if (LevelManager.instance.energySelected <= UserManager.instance.GetEnergy())
        {
            gameOverReplayButton.onClick.AddListener(() =>
            {
                gameOverParticles.gameObject.SetActive(false);
                SoundManager.instance.StopChannel(loseSoundChannel);
                UserManager.instance.ModifyEnergy(-LevelManager.instance.energySelected, false);
                PersistentDataObject.instance.SetString(STRING_PARAMS.missionID, Guid.NewGuid().ToString());
                GameManager.instance.LoadScene("2_Level");
            });
        }
        else
        {
            gameOverReplayButton.interactable = false;
        }
    }

    /// <summary>
    /// Hide all panels
    /// </summary>
    public void ResetPanels()
    {
        // Closes only the six placement popups. Victory, game over and pause are handled by their
        // own methods.
        buildTowerDown.SetActive(false);
        buildTowerUp.SetActive(false);
        buildStrategicDown.SetActive(false);
        buildStrategicUp.SetActive(false);
        upgradeTower.SetActive(false);
        deleteStrategic.SetActive(false);
    }

    /// <summary>
    /// Renovates the ectoplasm text
    /// </summary>
    /// <param name="ectoplasm"></param>
    public void UpdateEctoplasm(int ectoplasm)
    {
        extoplasmText.text = ectoplasm.ToString();

    }

    /// <summary>
    /// Renovates the gems text
    /// </summary>
    /// <param name="gems"></param>
    public void UpdateGems(int gems)
    {
        gemsText.text = gems.ToString();
    }

    /// <summary>
    /// Updates the wal and total waves text
    /// </summary>
    /// <param name="wave">The curret wave</param>
    /// <param name="totalWaves">The total waves</param>
    public void UpdateWaves(int wave, int totalWaves)
    {
        // For example, wave 2 of 5 shows as 2/5.
        wavesText.text = wave.ToString() + "/" + totalWaves.ToString();
    }

    /// <summary>
    /// Updates the amount of pulses x5
    /// </summary>
    /// <param name="index">The index in the item slot for update the text</param>
    /// <param name="val">The value of the amount</param>
    public void UpdateArrowAmount(int index, int val)
    {
        // Needs texts to be built by Awake or AddItem. A count of zero or less greys out and
        // disables the slot, and any positive count restores it; for example, 0 shows x0 greyed
        // out.
        texts[index].text = "x" + val.ToString();
        if (val <= 0)
        {
            items[index].interactable = false;
            items[index].image.color = Color.grey;
        }
        else
        {
            items[index].interactable = true;
            items[index].image.color = Color.white;
        }
    }

    /// <summary>
    /// Called from OnStartBattle. In tutorial steps 3 and 13, a start tap records its FTUE step and
    /// advances the tutorial; in step 14 it only records the step. After the tutorial but before
    /// the FTUE ends, the saved step decides which of three later start steps is recorded, and any
    /// other step records nothing.
    /// </summary>
    private void CheckTutorialConditions()
    {
        if(TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP3))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_1);
            AnalyticsManager.instance.FtueStepEvent();
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP4);
        }
        else if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP13))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_2);
            AnalyticsManager.instance.FtueStepEvent();
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP14);
        }
        else if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP14))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_3);
            AnalyticsManager.instance.FtueStepEvent();
        }
        else if (GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.ApareceConstruyeTorres_2))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_4);
                AnalyticsManager.instance.FtueStepEvent();
            }
            else if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.TerminaOleada_1_1))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_5);
                AnalyticsManager.instance.FtueStepEvent();
            }
            else if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.TerminaOleada_1_2))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaStartBattle_6);
                AnalyticsManager.instance.FtueStepEvent();
            }
        }
    }

    /// <summary>
    /// Called when the player tap the start battle button
    /// </summary>
    public void OnStartBattle()
    {
        Utils.Log("CURRENTFTUESTEP3: " + PersistentDataObject.instance.GetFtueStep());
        // Does nothing outside the construction phase, so a second tap after the battle has
        // started is ignored. The tutorial check runs before StartPhase, while currentStep still
        // holds the construction step.
        if (LevelSettings.instance.stageInfo.IsConstruction())
        {
            CheckTutorialConditions();
            LevelSettings.instance.stageInfo.StartPhase(PHASE.ACTION);
            ResetPanels();
            startBattleButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the construction phase ui
    /// </summary>
    public void OnStartConstruction()
    {
        // Goes through the guiManager reference in LevelSettings rather than calling this object's
        // methods directly.
        LevelSettings.instance.guiManager.ActivateBuildYourTowers();
        LevelSettings.instance.guiManager.HideActionUI();
    }
    
    /// <summary>
    /// Activates the pause panel
    /// </summary>
    public void PauseUnpauseGame()
    {
        SoundManager.instance.PlayClip(buttonSound, false);
        GameManager.instance.DoPause();
    }

    /// <summary>
    /// Shows the pause panel
    /// </summary>
    public void ActivatePause()
    {
        // Logs the pause use as a GUI interaction for analytics.
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "pausa");
        AnalyticsManager.instance.UseGUI();
        pauseBackground.transform.position = pauseUpPos.position;
        pause.SetActive(true);

        // SetUpdate(true) runs the tween on unscaled time, so it still moves when timeScale is 0.
        pauseBackground.transform.DOMove(pausePos.position, .5f).SetEase(Ease.OutBounce).SetUpdate(true);
    }

    /// <summary>
    /// Hide pause panel
    /// </summary>
    public void DeActivatePause()
    {
        // The panel is deactivated only after the 0.25 s slide-out ends, so it stays visible while
        // it leaves.
        pauseBackground.transform.DOMove(pauseUpPos.position, .25f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() =>
        {
            pause.SetActive(false);
        });
    }

    /// <summary>
    /// Hides the used resources
    /// </summary>
    public void HideActionUI()
    {
        // Construction layout: the bracer panel moves 4 units up, and the recover button and gems
        // return to their saved positions. The recover button is enabled only if UserManager
        // reports that arrows can be recovered.
        bracerPanel.transform.DOMoveY(posBracerPanel.y + 4f, .5f);
        recoverArrowsButton.transform.DOMoveY(posRecoverArrowsButton.y, .5f);
        if (UserManager.instance.CanRecoverArrows())
        {
            recoverArrowsButton.interactable = true;
        }
        else
        {
            recoverArrowsButton.interactable = false;
        }
        gemsObject.transform.DOMoveY(posGemsObject.y, .5f);
    }

    /// <summary>
    /// Shows the used resources
    /// </summary>
    public void ShowActionUI()
    {
        // Action layout, the reverse of HideActionUI: the bracer panel comes back, the recover
        // button drops 6 units and the gems rise 4 units.
        bracerPanel.transform.DOMoveY(posBracerPanel.y, .5f);
        recoverArrowsButton.transform.DOMoveY(posRecoverArrowsButton.y - 6f, .5f);
        gemsObject.transform.DOMoveY(posGemsObject.y + 4f, .5f);
    }

    public void ActivateVignette(bool state)
    {
    }

    /// <summary>
    /// Shows the build your towers panel
    /// </summary>
    public void ActivateBuildYourTowers()
    {
        buildYourTowers.SetActive(true);
        // posBuildYourTowersPanel is the banner's scene position, saved in Awake before it is
        // moved off screen.
        buildYourTowers.transform.DOMoveY(posBuildYourTowersPanel.y, .5f).SetDelay(.5f);
        // Both tweens act on the same transform. The first brings the banner in between 0.5 s and
        // 1 s, and the second drops it 18 units from 2.5 s to 2.8 s, then
        // DeActivateBuildYourTowers runs.
        buildYourTowers.transform.DOMoveY(posBuildYourTowersPanel.y - 18f, .3f).SetDelay(2.5f).OnComplete(DeActivateBuildYourTowers);

        // Records the second build-towers FTUE step only while the saved step is still
        // CargaPantalla, after the tutorial but before the FTUE ends.
        if (GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
        {
            if (PersistentDataObject.instance.GetFtueStep().Equals(FTUE_STEP_NAME.CargaPantalla))
            {
                PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.ApareceConstruyeTorres_2);
                AnalyticsManager.instance.FtueStepEvent();
            }
        }
    }

    /// <summary>
    /// Hide the build your towers panel
    /// </summary>
    void DeActivateBuildYourTowers()
    {
        buildYourTowers.SetActive(false);
        // The start battle button appears only once the banner leaves, which is why Awake hides
        // it.
        startBattleButton.gameObject.SetActive(true);
        // In the main tutorial, steps 0 and 10 advance to 1 and 11. Once the tutorial is done but
        // the barricade tutorial is not, barricade step 0 advances to barricade step 1.
        if (!GameManager.instance.tutorialDone)
        {
            Utils.Log("1");
            if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP0))
            {
                TutorialManager.instance.FinishStep();
                TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP1);
            }
            else if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP10))
            {
                TutorialManager.instance.FinishStep();
                TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP11);
            }
        }
        else if (!GameManager.instance.tutorialBarricadeDone)
        {
            Utils.Log("2");
            if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.BARRICADE_STEP0))
            {
                TutorialManager.instance.FinishStepBarricade();
                TutorialManager.instance.StartStepBarricade(TutorialManager.TUTORIAL_STEPS.BARRICADE_STEP1);
            }
        }
    }

    /// <summary>
    /// Go to main menu for the player to abandon the game
    /// </summary>
    public void AbandonGame()
    {
        // Reports the abandon to analytics before the scene change.
        AnalyticsManager.instance.MissionAbandoned();
        SoundManager.instance.PlayClip(buttonSound, false);
        GameManager.instance.LoadScene("1_MainMenu");
    }

    public void OpenSureStartBattle()
    {
        sureStartBattlePanel.SetActive(true);
        // The close methods shrink the panel to scale 0 before hiding it, so each open grows it
        // from zero to full size.
        sureStartBattlePanel.transform.DOScale(1, .25f).SetEase(Ease.OutBack);
    }

    public void CancelStartBattle()
    {
        SoundManager.instance.PlayClip(buttonSound, false);
        // The panel is hidden only after the 0.25 s shrink finishes.
        sureStartBattlePanel.transform.DOScale(0, .25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            sureStartBattlePanel.SetActive(false);
        });
    }

    public void ConfirmStartBattle()
    {
        SoundManager.instance.PlayClip(buttonSound, false);
        sureStartBattlePanel.transform.DOScale(0, .25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            sureStartBattlePanel.SetActive(false);
        });
        // The battle starts at once, while the panel is still shrinking. It is hidden 0.25 s
        // later.
        OnStartBattle();
    }

    /// <summary>
    /// Recovers all the arrows that was missing by gems
    /// </summary>
    void RecoverArrows()
    {
        UserManager.instance.RecoverArrows();
        // Usable once per construction phase; HideActionUI enables it again if recovery is
        // possible. The gem count is refreshed after the call.
        recoverArrowsButton.interactable = false;
        UpdateGems(UserManager.instance.GetGems());
    }

    public void ForceVictory()
    {
        LevelSettings.instance.stageInfo.ForceVictory();
    }

    /// <summary>
    /// Pauses the countdown, requests the continue level ad and starts the timeout
    /// </summary>
    void RequestContinueVideo()
    {
        // Pauses the countdown while the ad is requested and starts the 12 s timeout, which
        // OnVideoSuccess or OnVideoFailed stops.
        countdownTweener.Pause();
        AdsManager.instance.RequestReward(AD_TYPES.CONTINUE_LEVEL);
        timeoutRoutine = StartCoroutine(WaitForTimeout());
    }
}
