/*
 * Drives the main-menu GUI as a single persistent instance: it opens and closes the map,
 * inventory, dark book, quest, shop, equipment, chest and small popup panels, mostly by sliding
 * them between device-specific up, normal and down anchors with DOTween and scaling popups in and
 * out. Every slide turns a panel blocker plus the main blocker on while it runs and off in the
 * tween's completion callback, so taps are ignored mid-transition. Tracked screens write the next
 * screen name, call the analytics screen change, then write the common screen name. Tutorial steps
 * are advanced as the player opens specific panels. It also refreshes the player level bar and
 * runs a timed ad-loading blocker.
 */
using DG.Tweening;
using FyberPlugin;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIManagerMenu : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; any later copy destroys itself, so this field keeps pointing at the
    /// first instance across scene loads.
    /// </summary>
    public static GUIManagerMenu instance;

    public Camera guiCamera;

    public GameObject panelButtons;

    [Header("Panels")]
    public GameObject mainPanel;
    public GameObject inventoryPanel;
    public GameObject darkBookPanel;
    public GameObject shopPanel;
    public GameObject questPanel;
    public GameObject settingsPanel;
    public GameObject chestPanel;
    public GameObject chestUpgradePanel;
    public GameObject creditsPanel;
    [HideInInspector]
    public ChestPanel chestPanelScript;
    [HideInInspector]
    public ShopPanel shopPanelScript;
    [HideInInspector]
    public ChestUpgradePanel chestUpgradePanelScript;
    [HideInInspector]
    public InventoryPanel inventoryPanelScript;
    [HideInInspector]
    public QuestPanel questPanelScript;

    [Header("Loading")]
    public LoadingScreenInit loadingScreen;
    public FadeBlack fadeBlack;
    public GameObject adsBlocker;
    public Transform loadingLabel;
    private Image adsBlockerImage;
    public TextMeshPro noConnection;

    [Header("")]
    public GameObject canUpgradeIcon;
    public Text amountUpgrades;

    public GameObject blockerPanel;

    public ScrollRect scroll;
    public Scrollbar scrollbar;

    public GameObject levelUnlockPanel;
    [HideInInspector]
    public LevelUnlockPanel levelUnlockPanelScript;
    public GameObject levelSelectedPanel;
    [HideInInspector]
    public LevelSelectedPanel levelSelectedPanelScript;
    public GameObject equipmentPanel;
    [HideInInspector]
    public EquipmentPanel equipmentPanelScript;
    public GameObject playerInfoPanel;
    [HideInInspector]
    public PlayerInfoPanel playerInfoPanelScript;
    public GameObject buyMorePanel;
    [HideInInspector]
    public BuyMorePanel buyMorePanelScript;
    public GameObject rateUsPanel;

    [Header("Buttons")]
    public Button inventoryButton;
    public Button darkBookButton;
    public Button shopButton;

    [Header("Player")]
    public Text playerLevel;
    public Image levelBack;
    public Image levelFill;
    public Text starsInfo;
    public StarsSeparator starsSeparator;

    [Header("Transitions")]
    public GameObject playerUI;
    public GameObject settingsUI;
    public GameObject leftUI;
    public GameObject chestUI;
    public Transform upPosIphone;
    public Transform upPosIpad;
    /// <summary>
    /// Chosen in Start from the iPad or iPhone anchor, and used by every slide that moves a panel
    /// or the map up and off screen; it stays null until Start has run.
    /// </summary>
    private Transform upPos;
    public Transform normalPos;
    public Transform downPosIphone;
    public Transform downPosIpad;
    /// <summary>
    /// Chosen in Start like upPos; panels start here and return here before being deactivated.
    /// </summary>
    private Transform downPos;
    public Transform playerPos;
    public Transform playerUpPos;
    public Transform playerInfoPos;
    public Transform playerInfoUpPos;
    public Transform leftPanelPos;
    public Transform leftPanelLeftPos;
    public Transform chestPos;
    public Transform chestRightPos;
    public Transform settingsPos;
    public Transform settingsUpPos;
    public Image chestBackground;
    public Transform comingSoon;

    [Header("Blocker")]
    public GameObject mainBlockerPanel;
    public GameObject darkBookPanelBlocker;
    public GameObject inventoryPanelBlocker;
    public GameObject shopPanelBlocker;
    public GameObject questPanelBlocker;
    public GameObject levelSelectedPanelBlocker;
    public GameObject equipmentPanelBlocker;
    public GameObject levelUnlockPanelBlocker;


    [Header("Sounds")]
    public AudioClip closeSound;
    public AudioClip backSound;
    public AudioClip settingsSound;
    public AudioClip openPanelSound;
    public AudioClip goToBattleSound;
    public AudioClip levelChestSound;
    public AudioClip chestUpgradeSound;

    /// <summary>
    /// Set by outside code; no method here reads it.
    /// </summary>
    [HideInInspector]
    public ChestUpgradePanel.WORLDS chestUpgradeWorld;

    /// <summary>
    /// Handle of the running WaitForTimeout coroutine, kept so CloseAdBlocker can stop the timeout
    /// when the ad finishes first.
    /// </summary>
    private Coroutine timeoutRoutine;

    void Awake()
    {
        Debug.Log("当前界面     GUIManagerMenu");
        // The first instance survives scene changes and caches each panel's component once; a
        // duplicate arriving with a reloaded scene is destroyed so only one manager handles the
        // buttons.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            levelSelectedPanelScript = levelSelectedPanel.GetComponent<LevelSelectedPanel>();
            levelUnlockPanelScript = levelUnlockPanel.GetComponent<LevelUnlockPanel>();
            equipmentPanelScript = equipmentPanel.GetComponent<EquipmentPanel>();
            playerInfoPanelScript = playerInfoPanel.GetComponent<PlayerInfoPanel>();
            chestPanelScript = chestPanel.GetComponent<ChestPanel>();
            buyMorePanelScript = buyMorePanel.GetComponent<BuyMorePanel>();
            shopPanelScript = shopPanel.GetComponent<ShopPanel>();
            chestUpgradePanelScript = chestUpgradePanel.GetComponent<ChestUpgradePanel>();
            inventoryPanelScript = inventoryPanel.GetComponent<InventoryPanel>();
            questPanelScript = questPanel.GetComponent<QuestPanel>();

            adsBlockerImage = adsBlocker.GetComponent<Image>();

            // The dark book and shop buttons start hidden; nothing in this class shows them again.
            darkBookButton.gameObject.SetActive(false);
            shopButton.gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // The anchors must be chosen before any open method runs, since those read upPos and
        // downPos.
        if (GameManager.instance.isIpad)
        {
            upPos = upPosIpad;
            downPos = downPosIpad;
        }
        else
        {
            upPos = upPosIphone;
            downPos = downPosIphone;
        }

        // After the tutorial the map opens without an analytics event and the coming-soon marker
        // bobs forever by yoyoing to y 0.25 over 1s; during the tutorial the map is hidden and the
        // GUI camera turned off.
        if (GameManager.instance.tutorialDone)
        {
            OpenMainPanel(false);
            comingSoon.DOMoveY(0.25f, 1f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {

            ResetPanels();
            DeactivateCamera();
        }
    }

    /// <summary>
    /// Runs before Start on the first enable; OpenMainPanel does not use upPos or downPos, so the
    /// unset anchors do no harm here.
    /// </summary>
    void OnEnable()
    {
        OpenMainPanel(false);
    }

    /// <summary>
    /// Pass false to show the map without recording a screen change, as Start, OnEnable and the
    /// chest close do.
    /// </summary>
    public void OpenMainPanel(bool withEvent = true)
    {
        if (withEvent)
        {
            PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.mapa.ToString());
            AnalyticsManager.instance.ScreenChange();
            PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.mapa.ToString());
        }

        //Reset all panels
        ResetPanels();

        //Activate playerinfo and reactivate camera
        OpenPlayerInfoPanel();
        // Restores the map-view culling mask that OpenChestPanel replaces with its own.
        guiCamera.cullingMask = 288;

        mainPanel.SetActive(true);


        // Map scrolling is only allowed once the tutorial is done, so tutorial steps keep the map
        // in place.
        if (GameManager.instance.tutorialDone)
        {
            scroll.enabled = true;
        }
        else
        {
            scroll.enabled = false;
        }
    }

    /// <summary>
    /// Slides the five side elements off screen over 0.4s with an InBack ease, with no delay, so
    /// they clear before a panel starts its 0.4s-delayed slide.
    /// </summary>
    public void HideMainPanelUI()
    {
        playerUI.transform.DOMove(playerUpPos.position, 0.4f).SetEase(Ease.InBack);
        leftUI.transform.DOMove(leftPanelLeftPos.position, 0.4f).SetEase(Ease.InBack);
        settingsUI.transform.DOMove(settingsUpPos.position, 0.4f).SetEase(Ease.InBack);
        chestUI.transform.DOMove(chestRightPos.position, 0.4f).SetEase(Ease.InBack);
        playerInfoPanel.transform.DOMove(playerInfoUpPos.position, 0.4f).SetEase(Ease.InBack);
    }

    /// <summary>
    /// The 1s delay lets the closing panel finish first: it waits 0.4s and slides for 0.5s, ending
    /// at 0.9s, so the side elements return just after.
    /// </summary>
    public void ShowMainPanelUI()
    {
        playerUI.transform.DOMove(playerPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
        leftUI.transform.DOMove(leftPanelPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
        settingsUI.transform.DOMove(settingsPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
        chestUI.transform.DOMove(chestPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
        playerInfoPanel.transform.DOMove(playerInfoPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
    }

    public void OpenInventoryPanel()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.inventario.ToString());
        AnalyticsManager.instance.ScreenChange();
        PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.inventario.ToString());

        OpenPlayerInfoPanel();

        // Placing the panel at the lower anchor before activating it keeps it from flashing at its
        // last position before the upward slide.
        inventoryPanel.transform.position = downPos.position;
        inventoryPanel.SetActive(true);
        HideMainPanelUI();

        inventoryPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        // At tutorial step 21 opening the inventory records two FTUE steps, each followed by its
        // analytics event, then moves the tutorial on to step 22.
        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP21))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaInventario);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);

            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.CargaInventario);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);

            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP22);
        }

        // The map slides up while the inventory slides up into place, both after 0.4s so the side
        // UI has left; the blockers are lifted only when the inventory arrives.
        mainPanel.transform.DOMove(upPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        inventoryPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            inventoryPanelBlocker.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });
        // The info bar, pushed up by HideMainPanelUI, comes back at 1.4s, after the 0.9s panel
        // slide has ended.
        playerInfoPanel.transform.DOMove(playerInfoPos.position, 0.5f).SetEase(Ease.OutBack).SetDelay(1.4f);

        SoundManager.instance.PlayClip(openPanelSound, false);

    }

    /// <summary>
    /// Mirrors OpenInventoryPanel; the panel is deactivated only in the completion callback so it
    /// stays visible while it slides down.
    /// </summary>
    public void HideInventoryPanel()
    {
        inventoryPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        playerInfoPanel.transform.DOMove(playerInfoUpPos.position, 0.4f).SetEase(Ease.InBack).SetDelay(0.1f);
        mainPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        inventoryPanel.transform.DOMove(downPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            inventoryPanelBlocker.SetActive(false);
            inventoryPanel.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });

        ShowMainPanelUI();
    }

    public void OpenDarkBookPanel()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.darkbook.ToString());
        AnalyticsManager.instance.ScreenChange();
        PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.darkbook.ToString());
        // Unlike the inventory, the dark book hides the info bar outright instead of sliding it
        // back in.
        ClosePlayerInfoPanel();

        darkBookPanel.transform.position = downPos.position;
        darkBookPanel.SetActive(true);
        HideMainPanelUI();

        darkBookPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        mainPanel.transform.DOMove(upPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        darkBookPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            darkBookPanelBlocker.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    public void HideDarkBookPanel()
    {
        darkBookPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        mainPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        darkBookPanel.transform.DOMove(downPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            darkBookPanel.SetActive(false);
            darkBookPanelBlocker.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });

        // The info bar closed when the book opened slides back with the side UI.
        OpenPlayerInfoPanel();
        ShowMainPanelUI();
    }

    /// <summary>
    /// Shows the equipment screen behind a fade and rewires its battle button for this level, its
    /// state and its energy cost.
    /// </summary>
    public void OpenEquipmentPanel(MapElementButton levelButton, LevelManager.LEVEL_STATE lvlState, int energyNeeded)
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.armeria.ToString());
        AnalyticsManager.instance.ScreenChange();
        PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.armeria.ToString());

        equipmentPanelBlocker.SetActive(true);
        levelSelectedPanelBlocker.SetActive(true);

        // The panel is shown and the info bar hidden from the fade's event handler, so the swap
        // happens while the screen is covered.
        FadeBlack.OnFadeBlack += () => {
            equipmentPanel.SetActive(true);
            ClosePlayerInfoPanel();
            equipmentPanelScript.ShowUI();
        };
        fadeBlack.StartFadeBlack();

        // Earlier listeners are cleared so a press only starts the level chosen last, not every
        // level opened before.
        equipmentPanelScript.goToBattleButton.onClick.RemoveAllListeners();
        equipmentPanelScript.goToBattleButton.onClick.AddListener(() => {
            // With too little energy the press does nothing; otherwise it closes the tutorial's
            // go-to-battle step if active, spends the energy, stores the amount in LevelManager
            // and starts the level.
            if (energyNeeded <= UserManager.instance.GetEnergy())
            {
                if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP34))
                {
                    PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaGoToBattle);
                    AnalyticsManager.instance.FtueStepEvent(false, false, false);

                    TutorialManager.instance.FinishStep();
                }

                if (UserManager.instance.GetEnergy() >= energyNeeded)
                {
                    equipmentPanelScript.HideUI();
                    levelSelectedPanel.SetActive(false);
                    blockerPanel.SetActive(false);
                    UserManager.instance.ModifyEnergy(-energyNeeded, false);
                    LevelManager.instance.energySelected = energyNeeded;

                    SoundManager.instance.PlayClip(goToBattleSound, false);

                    LevelManager.instance.StartLevel(levelButton, lvlState);
                }
            }

        });

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    /// <summary>
    /// Hides the equipment UI first, then swaps back to the info bar and deactivates the panel
    /// while the fade covers the screen.
    /// </summary>
    public void CloseEquipmentPanel()
    {
        equipmentPanelScript.HideUI();

        FadeBlack.OnFadeBlack += () => {

            OpenPlayerInfoPanel();
            equipmentPanel.SetActive(false);
        };
        fadeBlack.StartFadeBlack();

        SoundManager.instance.PlayClip(backSound, false);
    }

    public void OpenQuestsPanel()
    {
        // Progress made in battle is shown, since the rows are otherwise refreshed only when a
        // quest completes or changes.
        questPanelScript.UpdateInfo();
        OpenPlayerInfoPanel();

        questPanel.transform.position = downPos.position;
        questPanel.SetActive(true);
        HideMainPanelUI();

        questPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        mainPanel.transform.DOMove(upPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        questPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            questPanelBlocker.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });
        playerInfoPanel.transform.DOMove(playerInfoPos.position, 0.5f).SetEase(Ease.OutBack).SetDelay(1.4f);

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    public void HideQuestsPanel()
    {
        questPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        playerInfoPanel.transform.DOMove(playerInfoUpPos.position, 0.4f).SetEase(Ease.InBack).SetDelay(0.1f);
        mainPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
        questPanel.transform.DOMove(downPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            questPanelBlocker.SetActive(false);
            questPanel.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });

        ShowMainPanelUI();
    }

    /// <summary>
    /// Popup that scales from zero to full size over 0.3s with an OutBack overshoot; blockerPanel
    /// stops taps on the map behind it.
    /// </summary>
    public void OpenSettingsPanel()
    {
        blockerPanel.SetActive(true);
        settingsPanel.transform.localScale = Vector3.zero;
        settingsPanel.SetActive(true);
        settingsPanel.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);


        SoundManager.instance.PlayClip(settingsSound, false);
    }

    public void CloseSettingsPanel()
    {
        blockerPanel.SetActive(false);
        // The blocker is dropped at once but the panel is deactivated only after the 0.3s shrink
        // ends.
        settingsPanel.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
            settingsPanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(closeSound, false);
    }

    /// <summary>
    /// Records which shortcut was used as the GUI interactor before opening the shop at the gold
    /// section.
    /// </summary>
    public void OpenGoldShortcut()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "atajo_softcoin");
        AnalyticsManager.instance.UseGUI();

        OpenShopPanel(ShopPanel.ZONE.GOLD);
    }

    /// <summary>
    /// Same as the gold shortcut, but records its own interactor label and opens the gems section.
    /// </summary>
    public void OpenGemsShortcut()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "atajo_hardcoin");
        AnalyticsManager.instance.UseGUI();

        OpenShopPanel(ShopPanel.ZONE.GEMS);
    }

    /// <summary>
    /// Parameterless entry point that opens the shop at its initial section.
    /// </summary>
    public void OpenShopPanelMenu() {
        OpenShopPanel(ShopPanel.ZONE.INITIAL);
    }

    public void OpenShopPanel(ShopPanel.ZONE zone = ShopPanel.ZONE.INITIAL)
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.tienda.ToString());
        AnalyticsManager.instance.ScreenChange();
        PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.tienda.ToString());

        OpenPlayerInfoPanel();

        shopPanel.transform.position = downPos.position;
        // The zone is stored before the panel becomes active, so the shop already has it when it
        // is enabled.
        shopPanelScript.zone = zone;
        shopPanel.SetActive(true);

        // Opened from the map, the map and side UI move away as for other panels; opened over the
        // inventory, they are already away, so only the info bar is lifted and brought back down
        // at 1.4s.
        if (CameFromMenu()) {
            shopPanelBlocker.SetActive(true);
            mainBlockerPanel.SetActive(true);

            mainPanel.transform.DOMove(upPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
            HideMainPanelUI();
        } else {
            playerInfoPanel.transform.DOMove(playerInfoUpPos.position, 0.4f).SetEase(Ease.InBack);
        }
            
        shopPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            shopPanelBlocker.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });
        playerInfoPanel.transform.DOMove(playerInfoPos.position, 0.5f).SetEase(Ease.OutBack).SetDelay(1.4f);

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    /// <summary>
    /// Reverses OpenShopPanel the same way: the map and side UI return only when the shop was not
    /// opened over the inventory.
    /// </summary>
    public void HideShopPanel()
    {
        shopPanelBlocker.SetActive(true);
        mainBlockerPanel.SetActive(true);

        playerInfoPanel.transform.DOMove(playerInfoUpPos.position, 0.4f).SetEase(Ease.InBack).SetDelay(0.1f);

        if (CameFromMenu()) {
            mainPanel.transform.DOMove(normalPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f);
            ShowMainPanelUI();
        } else {
            playerInfoPanel.transform.DOMove(playerInfoPos.position, 0.4f).SetEase(Ease.OutBack).SetDelay(1f);
        }

        shopPanel.transform.DOMove(downPos.position, 0.5f).SetEase(Ease.InOutQuad).SetDelay(0.4f).OnComplete(() => {
            // Runs once the shop is off screen, putting its scroll bar back to 1 so the next
            // opening starts from that end.
            shopPanelScript.scrollBar.value = 1;
            shopPanelBlocker.SetActive(false);
            shopPanel.SetActive(false);
            mainBlockerPanel.SetActive(false);
        });

    }

    /// <summary>
    /// True when the inventory is not showing, which is how the shop tells a map opening from one
    /// made on top of the inventory.
    /// </summary>
    private bool CameFromMenu() {
        return !inventoryPanel.activeSelf;
    }

    public void OpenChestPanel(GachaManager.CHEST_TYPES chestType, bool shopChest = false)
    {
        // Rolled here, so the analytics that callers record right after this see this chest's rewards.
        GachaManager.instance.RollChest(chestType);
        PersistentDataObject.instance.SetString(STRING_PARAMS.screenNext, SCREENS.cofre.ToString());
        AnalyticsManager.instance.ScreenChange();
        PersistentDataObject.instance.SetString(STRING_PARAMS.commonScreen, SCREENS.cofre.ToString());
        
        // A chest from the shop keeps the shop and the rest open beneath it; any other chest first
        // hides the map and equipment.
        if (!shopChest)
        {
            ResetPanels();
        }

        ClosePlayerInfoPanel();

        // Switches the GUI camera to the chest-view mask; CloseChestPanel puts back the map mask.
        guiCamera.cullingMask = 32;

        chestBackground.gameObject.SetActive(true);
        // The background fades to opaque over 0.3s, and only then is the chest shown and filled in
        // for its type, so the swap happens under full cover.
        chestBackground.DOFade(1f, 0.3f).OnComplete(() => {
            chestPanel.SetActive(true);
            chestBackground.gameObject.SetActive(false);

            chestPanelScript.UpdateChestType(chestType, shopChest);
        });
    }

    public void CloseChestPanel()
    {
        // If the shop is still open the chest returns to it; otherwise the map opens again, with
        // its analytics event.
        if (!shopPanel.activeSelf)
            OpenMainPanel();

        OpenPlayerInfoPanel();
        guiCamera.cullingMask = 288;

        // The background still holds full alpha from the opening fade, so reactivating it covers
        // the screen before it fades out over 0.2s.
        chestBackground.gameObject.SetActive(true);
        chestPanel.SetActive(false);

        chestBackground.DOFade(0f, 0.2f).OnComplete(() => {
            chestBackground.gameObject.SetActive(false);
        });
    }

    public void OpenLevelSelectedPanel(MapElementButton lvlButton)
    {
        // The interactor label is the level name from LevelManager's level list, looked up by the
        // button's index and prefixed with nivel_.
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "nivel_" +
            LevelManager.instance.levels[lvlButton.levelIndex].levelInfoData.levelName
        );
        AnalyticsManager.instance.UseGUI();

        blockerPanel.SetActive(true);
        levelSelectedPanel.transform.position = downPos.position;
        levelSelectedPanel.SetActive(true);
        levelSelectedPanel.transform.position = downPos.position;
        levelSelectedPanel.transform.DOMove(normalPos.position, 0.35f).SetEase(Ease.OutBack);
        // The panel is first preloaded with the pressed button, then refreshed.
        levelSelectedPanelScript.PreChargeInfo(lvlButton, true);
        levelSelectedPanelScript.UpdateInfo();

        // Tapping a level at tutorial step 26 records the first-level FTUE step and moves the
        // tutorial on to step 27.
        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP26))
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaLevel1);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);

            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP27);
        }

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    public void CloseLevelSelectedPanel()
    {
        blockerPanel.SetActive(false);
        levelSelectedPanel.transform.DOMove(downPos.position, 0.35f).SetEase(Ease.InBack).OnComplete(() => {
            levelSelectedPanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(closeSound, false);
    }

    /// <summary>
    /// Slides the unlock panel up from the lower anchor with an OutBack ease over 0.35s, behind
    /// blockerPanel.
    /// </summary>
    public void OpenLevelUnlockPanel()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "unlock_panel");
        AnalyticsManager.instance.UseGUI();

        blockerPanel.SetActive(true);
        levelUnlockPanel.transform.position = downPos.position;
        levelUnlockPanel.SetActive(true);
        levelUnlockPanel.transform.position = downPos.position;
        levelUnlockPanel.transform.DOMove(normalPos.position, 0.35f).SetEase(Ease.OutBack);

        SoundManager.instance.PlayClip(openPanelSound, false);
    }

    public void CloseLevelUnlockPanel()
    {
        blockerPanel.SetActive(false);
        levelUnlockPanel.transform.DOMove(downPos.position, 0.35f).SetEase(Ease.InBack).OnComplete(() => {
            levelUnlockPanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(closeSound, false);
    }

    /// <summary>
    /// The upgrade popup waits 0.25s before growing, and its contents are filled for the given
    /// world at once, so they are ready before it appears.
    /// </summary>
    public void OpenChestUpgradePanel(ChestUpgradePanel.WORLDS world)
    {
        blockerPanel.SetActive(true);
        chestUpgradePanel.transform.localScale = Vector3.zero;
        chestUpgradePanel.SetActive(true);
        chestUpgradePanel.transform.DOScale(1, 0.3f).SetDelay(0.25f).SetEase(Ease.OutBack);
        chestUpgradePanelScript.UpdateElements(world);

        SoundManager.instance.PlayClip(chestUpgradeSound, false);
    }

    public void CloseChestUpgradePanel()
    {
        blockerPanel.SetActive(false);
        chestUpgradePanel.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
            chestUpgradePanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(closeSound, false);
    }

    public void OpenCreditsPanel() {
        creditsPanel.SetActive(true);
    }

    public void CloseCreditsPanel() {
        creditsPanel.SetActive(false);
    }

    public void OpenPlayerInfoPanel()
    {
        playerInfoPanel.SetActive(true);
    }

    public void ClosePlayerInfoPanel()
    {
        playerInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Unlike the other slide-ins, this one neither sets a blocker nor plays a sound on opening.
    /// </summary>
    public void OpenBuyMore()
    {
        buyMorePanel.transform.position = downPos.position;
        buyMorePanel.SetActive(true);
        buyMorePanel.transform.DOMove(normalPos.position, 0.35f).SetEase(Ease.OutBack);
    }

    public void CloseBuyMore()
    {
        buyMorePanel.transform.DOMove(downPos.position, 0.35f).SetEase(Ease.InBack).OnComplete(() => {
            buyMorePanel.SetActive(false);
        });

        SoundManager.instance.PlayClip(closeSound, false);
    }

    public void OpenRateUs()
    {
    }

    public void CloseRateUs()
    {
    }

    public void DeactivateCamera()
    {
        guiCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the map and equipment panels but turns the GUI camera on, so whatever is opened next
    /// can be seen.
    /// </summary>
    public void ResetPanels()
    {
        mainPanel.SetActive(false);
        equipmentPanel.SetActive(false);
        guiCamera.gameObject.SetActive(true);
    }

    public void ActivateLoadingScreen()
    {        
        Utils.Log("ActivateLoadingScreen");
        // The loading-screen FTUE step is recorded only while the first-time flow is unfinished.
        if (!GameManager.instance.ftueDone)
        {
            PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.CargaPantalla);
            AnalyticsManager.instance.FtueStepEvent(false, false, false);
        }

        // A copy is shown, because the loading screen destroys itself once the scene is loaded.
        Instantiate(loadingScreen).gameObject.SetActive(true);
    }

    public void ActivateLevelChest()
    {
            // Loads the main menu scene, then opens the level-completion chest on it with its
            // sound.
            GameManager.instance.LoadSceneNow("1_MainMenu");
            OpenChestPanel(GachaManager.CHEST_TYPES.LEVEL_CHEST);
            SoundManager.instance.PlayClip(levelChestSound, false);
    }

    /// <summary>
    /// lvl is zero-based, so the label shows lvl + 1. From level 1 up, the star count where that
    /// level starts, starLevels[lvl - 1], is taken off both counts. Example: lvl 2, starLevels[1]
    /// 10, minStars 14, maxStars 20 gives label 3, text 4/10 and fill 0.4.
    /// </summary>
    public void UpdatePlayerLevel(int lvl, int minStars, int maxStars) {
        Utils.Log("UpdatePlayerLevel: " + lvl + "Min: " + minStars + "Max: " + maxStars);
        playerLevel.text = (lvl + 1).ToString();
        int substract = 0;

        if (lvl != 0)
        {
            substract = UserManager.instance.starLevels[lvl - 1];
            levelFill.fillAmount = (float)(minStars - substract) / (float)(maxStars - substract);
        }
        else
        {
            levelFill.fillAmount = (float)minStars / (float)maxStars;
        }

        starsInfo.text = (minStars - substract).ToString() + "/" + (maxStars - substract).ToString();

        Utils.Log(levelBack.rectTransform.rect.width.ToString());

        starsSeparator.ResetSeparators();
        starsSeparator.ResetItems();

        // Usable bar width is the back image's width less 9. With a width of 209 and 10 stars in
        // the level, each star gets 20 units.
        float chargeSpace = (levelBack.rectTransform.rect.width - 9f);

        float separatorMargin = chargeSpace / (maxStars - substract);

        // Marks sit at margin times i. Separators go at every step but the last, at 20 to 180 in
        // the example, since the bar's end needs none; an item of this level is placed at the star
        // count it is awarded at, and only the first match per star is used.
        for (int i = 1; i <= maxStars - substract; i++)
        {
            if (i + 1 <= maxStars - substract)
            {
                starsSeparator.UpdateSeparator(separatorMargin * i);
            }
            

            for (int j = 0; j < UserManager.instance.playerLevels[lvl].items.Count; j++)
            {
                if (i == UserManager.instance.playerLevels[lvl].items[j].stars)
                {
                    starsSeparator.UpdateItem(UserManager.instance.playerLevels[lvl].items[j].type, separatorMargin * i);
                    break;
                }
            }
        }

        // The unlock panel is refreshed from the full player level list whenever the bar changes.
        levelUnlockPanelScript.UpdateInfo(UserManager.instance.playerLevels, false);
    }

    /// <summary>
    /// The loading label grows from zero to 90 after 0.2s, then from 0.5s pulses between 90 and 110
    /// endlessly; a 12s timeout starts at the same time.
    /// </summary>
    public void OpenAdBlocker() {
        loadingLabel.localScale = Vector3.zero;
        adsBlocker.SetActive(true);
        loadingLabel.DOScale(90f, 0.3f).SetDelay(0.2f);
        loadingLabel.DOScale(110f, 0.3f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);
        timeoutRoutine = StartCoroutine(WaitForTimeout());
    }

    /// <summary>
    /// When no ad result has closed the blocker within 12s, a no-connection note fades in over 0.3s
    /// and out over 2s after 1s, the pending video is cancelled in AdsManager and the blocker is
    /// closed.
    /// </summary>
    IEnumerator WaitForTimeout() {
        yield return new WaitForSeconds(12f);
        noConnection.gameObject.SetActive(true);
        noConnection.DOFade(1f, 0.3f);
        noConnection.DOFade(0f, 2f).SetDelay(1).OnComplete(() => {
            noConnection.gameObject.SetActive(false);
        });
        AdsManager.instance.cancelVideo = true;
        CloseAdBlocker();
    }

    public void CloseAdBlocker() {
        // Stops a pending timeout so it cannot fire later and close a blocker opened again
        // afterwards.
        if (timeoutRoutine != null) {
            StopCoroutine(timeoutRoutine);
        }
        // The endless pulse ends with the blocker, so the next open starts the label afresh.
        loadingLabel.DOKill();
        adsBlocker.SetActive(false);
    }
        
}
