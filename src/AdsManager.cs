/*
 * Drives rewarded video ads through the Fyber SDK as a scene-persistent singleton. RequestReward
 * records the ad type, opens a blocking overlay and asks the SDK for a video. An available video
 * is stored, and ShowReward plays it. ShowReward attaches one finish handler matched to adType,
 * and that handler grants the reward and counts the view. Failure callbacks store an analytics
 * name for adType and report a failure. The callbacks share state only through adType,
 * rewardedVideoAd and cancelVideo.
 */
using System;
using UnityEngine;
using FyberPlugin;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later copies destroy themselves, so callers reach
	/// the one live manager through this field.
	/// </summary>
	public static AdsManager instance;

	/// <summary>
	/// Public fields are serialized by Unity, so the value set in the Inspector replaces this
	/// initializer before Awake passes it to Fyber.
	/// </summary>
	public string appId = "YOUR_FYBER_APP_ID";
	public string securityToken = "YOUR_FYBER_SECURITY_TOKEN";
	
	/// <summary>
	/// Holds what Fyber's Start call returned in Awake; nothing else in this class reads it.
	/// </summary>
	private Settings settings;

	/// <summary>
	/// Non-null only between an ad becoming available and its playback starting; ShowReward and
	/// OnAdStarted both clear it so one ad is never started twice.
	/// </summary>
	private Ad rewardedVideoAd;

	/// <summary>
	/// Created in Start, so RequestReward must not be called before this component's Start has run.
	/// </summary>
	private RewardedVideoRequester rewardedVideoRequester;

    /// <summary>
    /// Chosen by the latest RequestReward; the failure callbacks and ShowReward read it to pick the
    /// analytics name and the finish handler.
    /// </summary>
    private AD_TYPES adType;

    /// <summary>
    /// Set from outside this class; if it is true when a video becomes available, OnAdAvailable
    /// discards the video, reports a failure and resets the flag.
    /// </summary>
    [HideInInspector]
    public bool cancelVideo;

    /// <summary>
    /// Only the first instance keeps itself across scene loads and starts the SDK, so reloading a
    /// scene that holds another copy neither starts Fyber twice nor duplicates the callbacks.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            settings = Fyber.With(appId).WithSecurityToken(securityToken).Start();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start ()
    {
        rewardedVideoRequester = RewardedVideoRequester.Create();
    }

    #region Listeners

    /// <summary>
    /// The SDK events are static, so they keep a reference to this object; OnDisable removes each
    /// handler added here. AdFinished is left out because ShowReward attaches it once per playback.
    /// </summary>
    private void OnEnable()
    {
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdStarted += OnAdStarted;
    }

    private void OnDisable()
    {
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
    }

    public void OnNativeExceptionReceivedFromSDK(string message)
    {
        Utils.Log("Native Exception: " + message);
    }

    /// <summary>
    /// Ads of other formats are only logged.
    /// </summary>
    private void OnAdAvailable(Ad ad)
    {
        Utils.Log("OnAdAvailable: " + ad);
        if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
        {
            // On the normal path the overlay is closed and the video is shown at once, with no
            // further user step between availability and playback.
            if (!cancelVideo)
            {
                this.rewardedVideoAd = ad;
                GUIManagerMenu.instance.CloseAdBlocker();
                ShowReward ();
            }
            else
            {
                AnalyticsManager.instance.CustomADFail();
                cancelVideo = false;
                rewardedVideoAd = null;
            }
        }
    }

    /// <summary>
    /// The analytics name for adType is stored before CustomADFail so the failure is reported under
    /// that name. An adType that matches no case leaves the previously stored name in place.
    /// </summary>
    private void OnAdNotAvailable(AdFormat adFormat)
    {
        Utils.Log("OnAdNotAvailable: " + adFormat);
        
        if (adFormat == AdFormat.REWARDED_VIDEO)
        {
            rewardedVideoAd = null;
            switch (adType)
            {
                case AD_TYPES.CONTINUE_LEVEL:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "continue");
                    break;
                case AD_TYPES.ITEM_EXTRA:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraCard");
                    break;
                case AD_TYPES.MULTIPLY_GOLD:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraGold");
                    break;
                case AD_TYPES.REFILL_ENERGY:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "refillEnergy");
                    break;
            }
            AnalyticsManager.instance.CustomADFail();
        }
    }

    /// <summary>
    /// Unlike OnAdNotAvailable, this does not check the ad format; it records the name and reports
    /// a failure for any failed request.
    /// </summary>
    private void OnRequestFail(RequestError error)
    {
        Utils.Log("OnRequestError: " + error.Description);
        switch (adType)
        {
            case AD_TYPES.CONTINUE_LEVEL:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "continue");
                break;
            case AD_TYPES.ITEM_EXTRA:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraCard");
                break;
            case AD_TYPES.MULTIPLY_GOLD:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraGold");
                break;
            case AD_TYPES.REFILL_ENERGY:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "refillEnergy");
                break;
        }
        AnalyticsManager.instance.CustomADFail();
    }

    /// <summary>
    /// Clearing the stored ad once playback begins means a second ShowReward call while the video
    /// runs does nothing.
    /// </summary>
    private void OnAdStarted(Ad ad)
    {
        Utils.Log("OnAdStarted: " + ad);

        if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
        {
            rewardedVideoAd = null;
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// adType is set before the request goes out because the availability and failure callbacks
    /// read it to decide how to react.
    /// </summary>
    public void RequestReward (AD_TYPES type)
    {
        Utils.Log("RequestReward: " + type);

        GUIManagerMenu.instance.OpenAdBlocker();

        adType = type;
        // A new request starts uncancelled: a timeout that saw no video must not drop this one.
        cancelVideo = false;

        // The answer arrives later through the callbacks subscribed in OnEnable, not as a return
        // value.
        rewardedVideoRequester.NotifyUserOnCompletion(false).Request();
        switch (type)
        {
            case AD_TYPES.CONTINUE_LEVEL:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "continue");
                break;
            case AD_TYPES.ITEM_EXTRA:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraCard");
                break;
            case AD_TYPES.MULTIPLY_GOLD:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraGold");
                break;
            case AD_TYPES.REFILL_ENERGY:
                PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "refillEnergy");
                break;
        }
        AnalyticsManager.instance.CustomADRequest();
    }

    #endregion

    #region Boosters

    /// <summary>
    /// Shortcut for requesting the energy-refill video with no argument.
    /// </summary>
    public void EnergyVideo()
    {
        RequestReward(AD_TYPES.REFILL_ENERGY);
    }

    #endregion

    #region Show Video

    /// <summary>
    /// Does nothing when no video is stored, for example when it is called before OnAdAvailable or
    /// after OnAdStarted.
    /// </summary>
    public void ShowReward ()
	{
		Utils.Log("Show Reward");
		if (rewardedVideoAd != null)
        {
            switch (adType)
            {
                case AD_TYPES.CONTINUE_LEVEL:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "continue");
                    AnalyticsManager.instance.CustomADServed();
                    // The finish handler is attached before Start so the AdFinished event cannot
                    // fire before anything listens for it.
                    FyberCallback.AdFinished += OnContinueLevelFinished;
                    rewardedVideoAd.Start();
                    break;
                case AD_TYPES.ITEM_EXTRA:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraCard");
                    AnalyticsManager.instance.CustomADServed();
                    FyberCallback.AdFinished += OnItemExtraFinished;
                    rewardedVideoAd.Start();
                    break;
                case AD_TYPES.MULTIPLY_GOLD:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraGold");
                    AnalyticsManager.instance.CustomADServed();
                    FyberCallback.AdFinished += OnMultiplyGoldFinished;
                    rewardedVideoAd.Start();
                    break;
                case AD_TYPES.REFILL_ENERGY:
                    PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "refillEnergy");
                    AnalyticsManager.instance.CustomADServed();
                    FyberCallback.AdFinished += OnRefillEnergyFinished;
                    rewardedVideoAd.Start();
                    break;
            }
            // Cleared even when adType matches no case; in that case no video is started and no
            // handler is attached.
            rewardedVideoAd = null;
        }
    }

    /// <summary>
    /// Reports the result of the continue-level video to the in-level GUI.
    /// </summary>
    private void OnContinueLevelFinished(AdResult result)
    {
        // Removed first, so this handler runs once and does not react when a later video of
        // another type finishes.
        FyberCallback.AdFinished -= OnContinueLevelFinished;
        PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "continue");

        Utils.Log("Continue Level video closed with result: " + result.Status + "and message: " + result.Message);

        // A non-OK status logs no success or interrupt, but the UI is told that the video failed.
        if (result.Status == AdStatus.OK)
        {
            // An OK status with any other message, such as an early close, counts as an interrupt
            // and grants no reward.
            if (result.Message.Equals("CLOSE_FINISHED"))
            {
                // The in-memory counter is increased, the display is refreshed and the new total
                // is saved, in that order, so the saved value matches the one shown.
                GameManager.instance.totalVideos++;
                GameManager.instance.UpdateVideosInfo();
                PersistentDataObject.instance.SetInt(INT_PARAMS.commonTotalVideos, GameManager.instance.totalVideos);

                LevelSettings.instance.guiManager.OnVideoSuccess();
                AnalyticsManager.instance.CustomADSuccess(AD_TYPES.CONTINUE_LEVEL);
            }
            else
            {
                LevelSettings.instance.guiManager.OnVideoFailed();
                AnalyticsManager.instance.CustomADInterrupt();
            }
        }
        else
        {
            LevelSettings.instance.guiManager.OnVideoFailed();
        }
    }

    /// <summary>
    /// Same flow as OnContinueLevelFinished, but the result goes to the chest panel and is reported
    /// as an extra item.
    /// </summary>
    private void OnItemExtraFinished(AdResult result)
    {
        FyberCallback.AdFinished -= OnItemExtraFinished;
        PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraCard");

        Utils.Log("Item Extra video closed with result: " + result.Status + "and message: " + result.Message);

        if (result.Status == AdStatus.OK)
        {
            if (result.Message.Equals("CLOSE_FINISHED"))
            {
                GameManager.instance.totalVideos++;
                GameManager.instance.UpdateVideosInfo();
                PersistentDataObject.instance.SetInt(INT_PARAMS.commonTotalVideos, GameManager.instance.totalVideos);

                GUIManagerMenu.instance.chestPanelScript.OnVideoSuccess();
                AnalyticsManager.instance.CustomADSuccess(AD_TYPES.ITEM_EXTRA);
            }
            else
            {
                GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
                AnalyticsManager.instance.CustomADInterrupt();
            }
        }
        else
        {
            GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
        }
    }

    /// <summary>
    /// Same flow as OnItemExtraFinished; only the log text and the analytics type differ.
    /// </summary>
    private void OnMultiplyGoldFinished(AdResult result)
    {
        FyberCallback.AdFinished -= OnMultiplyGoldFinished;
        PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "extraGold");

        Utils.Log("Multiply Gold video closed with result: " + result.Status + "and message: " + result.Message);

        if (result.Status == AdStatus.OK)
        {
            if (result.Message.Equals("CLOSE_FINISHED"))
            {
                GameManager.instance.totalVideos++;
                GameManager.instance.UpdateVideosInfo();
                PersistentDataObject.instance.SetInt(INT_PARAMS.commonTotalVideos, GameManager.instance.totalVideos);

                GUIManagerMenu.instance.chestPanelScript.OnVideoSuccess();
                AnalyticsManager.instance.CustomADSuccess(AD_TYPES.MULTIPLY_GOLD);
            }
            else
            {
                GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
                AnalyticsManager.instance.CustomADInterrupt();
            }
        }
        else
        {
            GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
        }
    }

    /// <summary>
    /// Success sets the energy instead of notifying a panel. Failures are still sent to the chest
    /// panel.
    /// </summary>
    private void OnRefillEnergyFinished(AdResult result)
    {
        FyberCallback.AdFinished -= OnRefillEnergyFinished;
        PersistentDataObject.instance.SetString(STRING_PARAMS.customADName, "refillEnergy");

        Utils.Log("Refill Energy video closed with result: " + result.Status + "and message: " + result.Message);

        if (result.Status == AdStatus.OK)
        {
            if (result.Message.Equals("CLOSE_FINISHED"))
            {
                GameManager.instance.totalVideos++;
                GameManager.instance.UpdateVideosInfo();
                PersistentDataObject.instance.SetInt(INT_PARAMS.commonTotalVideos, GameManager.instance.totalVideos);

                // The new energy is the energy field of the player's current level entry; for
                // example, if that entry's energy is 20, the energy becomes 20 whatever it was
                // before.
                UserManager.instance.SetEnergy(UserManager.instance.playerLevels[UserManager.instance.level].energy, false, false);
                AnalyticsManager.instance.CustomADSuccess(AD_TYPES.REFILL_ENERGY);
            }
            else
            {
                GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
                AnalyticsManager.instance.CustomADInterrupt();
            }
        }
        else
        {
            GUIManagerMenu.instance.chestPanelScript.OnVideoFailed();
        }
    }

    #endregion
}
