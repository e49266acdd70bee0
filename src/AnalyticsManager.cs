/*
 * Reports gameplay, economy, ad and purchase events to the DeltaDNA SDK from one persistent scene
 * object. Awake keeps the first instance alive across scenes and starts the SDK, and any later
 * copy destroys itself. Each public method creates a GameEvent named for one moment in the game
 * and fills it through shared private helpers that read values from PersistentDataObject.instance.
 * Transaction-shaped events also attach Product objects built from GachaManager rewards, shop data
 * or stored amounts. RecordEvent then logs the name and hands the event to DDNA.Instance, so
 * callers must store the relevant values before calling, because each event sends whatever is
 * stored at that moment.
 */
using UnityEngine;
using DeltaDNA;

public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake on the first copy to wake, and kept afterwards. Other code reaches every public
	/// event method through this field.
	/// </summary>
	public static AnalyticsManager instance;
	/// <summary>
	/// Passed to StartSDK in Awake, together with the two URLs below. Changing them changes where
	/// the SDK sends its events.
	/// </summary>
	public const string ENVIRONMENT_KEY = "YOUR_ENVIRONMENT_KEY";
	public const string COLLECT_URL = "https://collect-placeholder.deltadna.net/collect/api";
	public const string ENGAGE_URL = "https://engage-placeholder.deltadna.net";
	
	/// <summary>
	/// Runs the singleton check before any SDK setup, so the SDK is configured and started only by
	/// the copy that becomes the instance.
	/// </summary>
	void Awake()
	{
		if (instance == null) 
		{
			instance = this;
			
			// Keeps this GameObject through scene loads, so the static instance stays valid and
			// the SDK is not started again by a later scene.
			DontDestroyOnLoad(gameObject);
			
			// Logging level and client version are assigned before StartSDK is called. The version
			// reported is Unity's Application.version.
			DeltaDNA.DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
			DeltaDNA.DDNA.Instance.ClientVersion = Application.version;
			DeltaDNA.DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL);
		} 
		else 
		{
			// A second copy, for example one placed in a scene that loads later, removes its whole
			// GameObject. This leaves the original instance and its already started SDK in place.
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// The three getters only forward to PersistentDataObject.instance, so every parameter value
	/// comes from that store as it is at call time.
	/// </summary>
	private bool GetBool(BOOL_PARAMS boolParams)
	{
		return PersistentDataObject.instance.GetBool(boolParams);
	}

	private int GetInt(INT_PARAMS intParams)
	{
		return PersistentDataObject.instance.GetInt(intParams);
	}
	
	private string GetString(STRING_PARAMS stringParams)
	{
		return PersistentDataObject.instance.GetString(stringParams);
	}

	/// <summary>
	/// Attaches the shared context carried by every public event except FtueStepEvent: progress,
	/// resource balances, screen, session flags, video count, test group, user level and XP, and
	/// client version. Each key is the enum member's name via ToString, so renaming an enum member
	/// also renames the parameter sent.
	/// </summary>
	private void AddDefaultParams(ref GameEvent gameEvent)
	{ 
		gameEvent.AddParam(INT_PARAMS.progressLevelsCompleted.ToString(), GetInt(INT_PARAMS.progressLevelsCompleted));
		gameEvent.AddParam(INT_PARAMS.resourceBalanceEnergy.ToString(), GetInt(INT_PARAMS.resourceBalanceEnergy));
		gameEvent.AddParam(INT_PARAMS.resourceBalanceEnergyCap.ToString(), GetInt(INT_PARAMS.resourceBalanceEnergyCap));
		gameEvent.AddParam(INT_PARAMS.resourceBalanceGems.ToString(), GetInt(INT_PARAMS.resourceBalanceGems));
		gameEvent.AddParam(INT_PARAMS.resourceBalanceGold.ToString(), GetInt(INT_PARAMS.resourceBalanceGold));
		
		gameEvent.AddParam(STRING_PARAMS.commonScreen.ToString(), GetString(STRING_PARAMS.commonScreen));
		gameEvent.AddParam(BOOL_PARAMS.commonFirstSession.ToString(), GetBool(BOOL_PARAMS.commonFirstSession));
		gameEvent.AddParam(BOOL_PARAMS.commonJustPaid.ToString(), GetBool(BOOL_PARAMS.commonJustPaid));
		gameEvent.AddParam(INT_PARAMS.commonTotalVideos.ToString(), GetInt(INT_PARAMS.commonTotalVideos));
		gameEvent.AddParam(INT_PARAMS.commonABTesting.ToString(), GetInt(INT_PARAMS.commonABTesting));

		gameEvent.AddParam(INT_PARAMS.userLevel.ToString(), GetInt(INT_PARAMS.userLevel));
		gameEvent.AddParam(INT_PARAMS.userXP.ToString(), GetInt(INT_PARAMS.userXP));

		gameEvent.AddParam(STRING_PARAMS.clientVersion.ToString(), GetString(STRING_PARAMS.clientVersion));
    }

	/// <summary>
	/// Besides attaching mission values, this writes a composite mission name back into
	/// PersistentDataObject as a side effect. For example, clear false, continue true, difficulty 2
	/// and label 5 store "False-True-2-5", because C# prints bools as True or False.
	/// MissionCompleted depends on this write happening before it reads missionName.
	/// </summary>
	private void AddMissionParams(ref GameEvent gameEvent)
	{
		bool missionContinue = GetBool(BOOL_PARAMS.missionContinue);
		gameEvent.AddParam(BOOL_PARAMS.missionContinue.ToString(), missionContinue);
		int missionDif = GetInt(INT_PARAMS.missionDifficulty);
		gameEvent.AddParam(INT_PARAMS.missionDifficulty.ToString(), missionDif);
		bool missionClear = GetBool(BOOL_PARAMS.missionClear);
		gameEvent.AddParam(BOOL_PARAMS.missionClear.ToString(), missionClear);
		int missionLabel = GetInt(INT_PARAMS.missionLabel);
		gameEvent.AddParam(INT_PARAMS.missionLabel.ToString(), missionLabel);
		
		// The order of the four parts is clear, continue, difficulty, label. The stored value is
		// then read back from the store for the parameter on the following line.
		PersistentDataObject.instance.SetString(STRING_PARAMS.missionName, missionClear + "-" + missionContinue + "-" + missionDif + "-" + missionLabel);
		gameEvent.AddParam(STRING_PARAMS.missionName.ToString(), GetString(STRING_PARAMS.missionName));
		gameEvent.AddParam(STRING_PARAMS.missionID.ToString(), GetString(STRING_PARAMS.missionID));
		
		gameEvent.AddParam(INT_PARAMS.missionTotalWaves.ToString(), GetInt(INT_PARAMS.missionTotalWaves));
		gameEvent.AddParam(INT_PARAMS.missionWaveStart.ToString(), GetInt(INT_PARAMS.missionWaveStart));

		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakFire.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakFire));
		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakElectric.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakElectric));
		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakIce.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakIce));
		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakPoison.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakPoison));
		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakExplosion.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakExplosion));
		gameEvent.AddParam(BOOL_PARAMS.missionEnemiesWeakStun.ToString(), GetBool(BOOL_PARAMS.missionEnemiesWeakStun));

		gameEvent.AddParam(STRING_PARAMS.missionQuiverSlot1Name.ToString(), GetString(STRING_PARAMS.missionQuiverSlot1Name));
		gameEvent.AddParam(STRING_PARAMS.missionQuiverSlot2Name.ToString(), GetString(STRING_PARAMS.missionQuiverSlot2Name));
		gameEvent.AddParam(STRING_PARAMS.missionQuiverSlot3Name.ToString(), GetString(STRING_PARAMS.missionQuiverSlot3Name));
		gameEvent.AddParam(STRING_PARAMS.missionQuiverSlot4Name.ToString(), GetString(STRING_PARAMS.missionQuiverSlot4Name));
		gameEvent.AddParam(STRING_PARAMS.missionQuiverSlot5Name.ToString(), GetString(STRING_PARAMS.missionQuiverSlot5Name));

		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot1StartAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot1StartAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot2StartAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot2StartAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot3StartAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot3StartAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot4StartAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot4StartAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot5StartAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot5StartAmount));

		gameEvent.AddParam(STRING_PARAMS.missionEquippedBow.ToString(), GetString(STRING_PARAMS.missionEquippedBow));
		gameEvent.AddParam(STRING_PARAMS.missionEquippedBracer.ToString(), GetString(STRING_PARAMS.missionEquippedBracer));
	}
	
	/// <summary>
	/// Adds the running per-slot quiver amounts and the shot, hit and skullshot counters. The
	/// completed, failed and abandoned mission events use it, and MissionStarted does not.
	/// </summary>
	private void AddMissionSpecialParams(ref GameEvent gameEvent)
	{
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot1Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot1Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot2Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot2Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot3Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot3Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot4Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot4Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot5Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot5Amount));

		gameEvent.AddParam(INT_PARAMS.missionShots.ToString(), GetInt(INT_PARAMS.missionShots));
		gameEvent.AddParam(INT_PARAMS.missionBasicArrows.ToString(), GetInt(INT_PARAMS.missionBasicArrows));
		gameEvent.AddParam(INT_PARAMS.missionBracer.ToString(), GetInt(INT_PARAMS.missionBracer));
		gameEvent.AddParam(INT_PARAMS.missionHits.ToString(), GetInt(INT_PARAMS.missionHits));
		gameEvent.AddParam(INT_PARAMS.missionSkullshots.ToString(), GetInt(INT_PARAMS.missionSkullshots));	
	}

	/// <summary>
	/// Adds the last wave reached and the stored termination reason. Only MissionFailed uses this
	/// helper.
	/// </summary>
	private void AddMissionFailedParams(ref GameEvent gameEvent)
	{
		gameEvent.AddParam(INT_PARAMS.missionLastWave.ToString(), GetInt(INT_PARAMS.missionLastWave));
		gameEvent.AddParam(STRING_PARAMS.terminationReason.ToString(), GetString(STRING_PARAMS.terminationReason));
	}

	/// <summary>
	/// Builds the same clear-continue-difficulty-label name as AddMissionParams. Unlike that
	/// helper, it only attaches the name to the event and does not write it to
	/// PersistentDataObject.
	/// </summary>
	private void AddWavesParams(ref GameEvent gameEvent)
	{
		bool missionContinue = GetBool(BOOL_PARAMS.missionContinue);
		int missionDif = GetInt(INT_PARAMS.missionDifficulty);
		bool missionClear = GetBool(BOOL_PARAMS.missionClear);
		int missionLabel = GetInt(INT_PARAMS.missionLabel);
		// For example, clear true, continue false, difficulty 1 and label 3 sends "True-False-1-3"
		// under the missionName key.
		gameEvent.AddParam(STRING_PARAMS.missionName.ToString(), missionClear + "-" + missionContinue + "-" + missionDif + "-" + missionLabel);
		
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot1StartWaveAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot1StartWaveAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot2StartWaveAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot2StartWaveAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot3StartWaveAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot3StartWaveAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot4StartWaveAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot4StartWaveAmount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot5StartWaveAmount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot5StartWaveAmount));
		
		gameEvent.AddParam(INT_PARAMS.missionWave.ToString(), GetInt(INT_PARAMS.missionWave));
		gameEvent.AddParam(INT_PARAMS.missionWaveEnemyArmySize.ToString(), GetInt(INT_PARAMS.missionWaveEnemyArmySize));
		gameEvent.AddParam(INT_PARAMS.missionWaveBuildingMaterialsAvailable.ToString(), GetInt(INT_PARAMS.missionWaveBuildingMaterialsAvailable));
		gameEvent.AddParam(INT_PARAMS.missionWaveBuildingMaterialsSpare.ToString(), GetInt(INT_PARAMS.missionWaveBuildingMaterialsSpare));
	}
	
	/// <summary>
	/// Adds the current per-slot quiver amounts plus the shots and building materials for the wave.
	/// WaveSuccess and WaveFailed use it, and WaveStarted and ArrowsRecovered do not.
	/// </summary>
	private void AddWavesSpecialParams(ref GameEvent gameEvent)
	{
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot1Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot1Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot2Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot2Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot3Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot3Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot4Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot4Amount));
		gameEvent.AddParam(INT_PARAMS.missionQuiverSlot5Amount.ToString(), GetInt(INT_PARAMS.missionQuiverSlot5Amount));
		
		gameEvent.AddParam(INT_PARAMS.missionWaveShots.ToString(), GetInt(INT_PARAMS.missionWaveShots));
		gameEvent.AddParam(INT_PARAMS.missionWaveBuildingMaterials.ToString(), GetInt(INT_PARAMS.missionWaveBuildingMaterials));
	}
	
	/// <summary>
	/// Adds the stored tower name, power and cost. The three tower events share it, so the caller
	/// must store the tower's values before each call.
	/// </summary>
	private void AddTowerParams(ref GameEvent gameEvent)
	{
		gameEvent.AddParam(STRING_PARAMS.towerName.ToString(), GetString(STRING_PARAMS.towerName));
		gameEvent.AddParam(INT_PARAMS.towerPower.ToString(), GetInt(INT_PARAMS.towerPower));
		gameEvent.AddParam(INT_PARAMS.towerCost.ToString(), GetInt(INT_PARAMS.towerCost));
	}

	/// <summary>
	/// customADScreen is filled from the value stored under commonScreen, so it matches the
	/// commonScreen parameter that AddDefaultParams adds to the same event.
	/// </summary>
	private void AddAdsParams(ref GameEvent gameEvent)
	{
		gameEvent.AddParam(STRING_PARAMS.customADType.ToString(), GetString(STRING_PARAMS.customADType));
		gameEvent.AddParam(STRING_PARAMS.customADScreen.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.commonScreen));
		gameEvent.AddParam(STRING_PARAMS.customADName.ToString(), GetString(STRING_PARAMS.customADName));
	}
	
	/// <summary>
	/// Sent as a REWARD transaction with an empty productsSpent. productsReceived holds every item
	/// in GachaManager.instance.currentRewards plus goldReward, so GachaManager must hold this
	/// mission's rewards before the call.
	/// </summary>
	public void MissionCompleted()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("missionCompleted");
		

		AddDefaultParams(ref gameEvent);
		AddMissionParams(ref gameEvent);
		AddMissionSpecialParams(ref gameEvent);
		
		// Reads the missionName that AddMissionParams stored two calls earlier. Moving this line
		// above that call would send the previously stored name.
		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.missionName));

		// Each reward becomes one item entry through AddProduct. An empty list leaves only the
		// gold entry in productsReceived.
		for (int i = 0; i < GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}

		// Gold is recorded as virtual currency named GOLD of type GRIND. The other gold entries in
		// this class use the same pair.
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward);
		
		gameEvent.AddParam("transactionType", "REWARD");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Adds mission setup values and the stored tutorial flag, but not the running counters from
	/// AddMissionSpecialParams.
	/// </summary>
	public void MissionStarted()
	{
		GameEvent gameEvent = new GameEvent("missionStarted");
		
		AddDefaultParams(ref gameEvent);
		AddMissionParams(ref gameEvent);


		gameEvent.AddParam(BOOL_PARAMS.isTutorial.ToString(), GetBool(BOOL_PARAMS.isTutorial));

		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Adds the most data of the mission events: defaults, mission setup, running counters, last
	/// wave with termination reason, and the tutorial flag.
	/// </summary>
	public void MissionFailed()
	{
		GameEvent gameEvent = new GameEvent("missionFailed");
		
		AddDefaultParams(ref gameEvent);
		AddMissionParams(ref gameEvent);
		AddMissionSpecialParams(ref gameEvent);
		AddMissionFailedParams(ref gameEvent);
		
		gameEvent.AddParam(BOOL_PARAMS.isTutorial.ToString(), GetBool(BOOL_PARAMS.isTutorial));

		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Has the same contents as MissionFailed except for the last wave and termination reason.
	/// </summary>
	public void MissionAbandoned()
	{
		GameEvent gameEvent = new GameEvent("missionAbandoned");

		AddDefaultParams(ref gameEvent);
		AddMissionParams(ref gameEvent);
		AddMissionSpecialParams(ref gameEvent);

		gameEvent.AddParam(BOOL_PARAMS.isTutorial.ToString(), GetBool(BOOL_PARAMS.isTutorial));
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Sends the stored commonScreen through the defaults and the stored screenNext, so both must
	/// be updated before the call.
	/// </summary>
	public void ScreenChange()
	{
		GameEvent gameEvent = new GameEvent("screenChange");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam(STRING_PARAMS.screenNext.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.screenNext));
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Adds the stored guiInteractor value to the default context.
	/// </summary>
	public void UseGUI()
	{
		GameEvent gameEvent = new GameEvent("useGUI");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam(STRING_PARAMS.guiInteractor.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.guiInteractor));
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Builds a short event without the default context. It holds the client version, step number
	/// and step name, and it is recorded only when the stored step number is higher than
	/// GameManager.instance.ftueStep.
	/// </summary>
	public void FtueStepEvent(bool withTries = false, bool withReward = false, bool isWave = false)
	{
        int newGameStep = PersistentDataObject.instance.GetInt(INT_PARAMS.ftueStepNumber);
        GameEvent gameEvent = new GameEvent("ftueLandmark");
        gameEvent.AddParam(STRING_PARAMS.clientVersion.ToString(),GetString(STRING_PARAMS.clientVersion));
		gameEvent.AddParam(INT_PARAMS.ftueStepNumber.ToString(), newGameStep);
		gameEvent.AddParam(STRING_PARAMS.ftueStepName.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.ftueStepName));

		// For example, with GameManager at step 3 and step 4 stored, the event is sent and
		// GameManager moves to 4. A second call with 4 still stored is then only logged. This
		// stops a step from being recorded twice while GameManager keeps its value.
		if (newGameStep > GameManager.instance.ftueStep )
		{
			Utils.Log("FTUE-STEP-SENT: " + PersistentDataObject.instance.GetString(STRING_PARAMS.ftueStepName)); 
			RecordEvent(gameEvent);
			// The step is updated only after RecordEvent, and UpdateGameStepInfo is told of the
			// new value.
			GameManager.instance.ftueStep = newGameStep;
			GameManager.instance.UpdateGameStepInfo();
		} 
		else 
		{
			Utils.Log("FTUE_STEP-FAILED: " + PersistentDataObject.instance.GetString(STRING_PARAMS.ftueStepName));
		}
	}

	/// <summary>
	/// The ad events from request to interrupt carry the same parameters: defaults plus the stored
	/// ad type and name and the current screen. Only the event name tells them apart.
	/// </summary>
	public void CustomADRequest()
	{
		GameEvent gameEvent = new GameEvent("customADRequest");

		AddDefaultParams(ref gameEvent);
		AddAdsParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	public void CustomADFail()
	{
		GameEvent gameEvent = new GameEvent("customADFail");

		AddDefaultParams(ref gameEvent);
		AddAdsParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	public void CustomADServed()
	{
		GameEvent gameEvent = new GameEvent("customADServed");

		AddDefaultParams(ref gameEvent);
		AddAdsParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// The ad type passed in chooses the transaction shape. transactionName comes from the stored
	/// customADName in every branch.
	/// </summary>
	public void CustomADSuccess(AD_TYPES adType)
	{		
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("customADSuccess");

		AddDefaultParams(ref gameEvent);
		AddAdsParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.customADName));

		// Watching an ad to continue a level is recorded as an OTHER transaction in which both
		// product lists are empty.
		if (adType.Equals(AD_TYPES.CONTINUE_LEVEL))
		{
			gameEvent.AddParam("transactionType", "OTHER");
			gameEvent.AddParam("productsSpent", productsSpent);
			gameEvent.AddParam("productsReceived", productsReceived);
		}
		else if (adType.Equals(AD_TYPES.ITEM_EXTRA))
		{
			// The extra item comes from GachaManager.instance.extraReward and is described through
			// AddProduct like other gacha rewards.
			AddProduct(GachaManager.instance.extraReward, ref productsReceived);
			
			gameEvent.AddParam("transactionType", "REWARD");
			gameEvent.AddParam("productsSpent", productsSpent);
			gameEvent.AddParam("productsReceived", productsReceived);			
		}
		else//gold extra
		{
			// Any ad type other than CONTINUE_LEVEL and ITEM_EXTRA lands here and is recorded as
			// extraGoldReward in gold.
			productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.extraGoldReward);
			gameEvent.AddParam("transactionType", "REWARD");
			gameEvent.AddParam("productsSpent", productsSpent);
			gameEvent.AddParam("productsReceived", productsReceived);	
		}
		
		RecordEvent(gameEvent);
	}
	
	public void CustomADInterrupt()
	{
		GameEvent gameEvent = new GameEvent("customADInterrupt");

		AddDefaultParams(ref gameEvent);
		AddAdsParams(ref gameEvent);

		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Sends only the default context. Because it is read at call time, it reflects whatever is
	/// still stored when the call is made.
	/// </summary>
	public void DeleteProgress()
	{
		GameEvent gameEvent = new GameEvent("deleteProgress");

		AddDefaultParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Sends the stored user level and level-up name next to the defaults, so both must be stored
	/// before the call.
	/// </summary>
	public void LevelUp()
	{
		GameEvent gameEvent = new GameEvent("levelUp");
		
		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam(INT_PARAMS.userLevel.ToString(), PersistentDataObject.instance.GetInt(INT_PARAMS.userLevel));
		gameEvent.AddParam(STRING_PARAMS.levelUpName.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.levelUpName));

		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Recorded as a "buy" event. The name is itemType_itemName_productAmount, so type SHOP, name
	/// SMALL and amount 50 give "SHOP_SMALL_50".
	/// </summary>
	public void BuyEnergy()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("buy");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.itemType) + "_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName) + "_" + PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));

		// The energy received equals the stored productAmount, and the gems spent equal the stored
		// productCost.
		productsReceived.AddVirtualCurrency("ENERGY", "ENERGY", PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));
		productsSpent.AddVirtualCurrency("GEM", "PREMIUM", PersistentDataObject.instance.GetInt(INT_PARAMS.productCost));

		gameEvent.AddParam("transactionType", "BUY");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Same shape as BuyEnergy except that the stored productAmount is received as gold instead of
	/// energy.
	/// </summary>
	public void BuyGold()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("buy");
		

        AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.itemType) + "_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName) + "_" + PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));

		productsReceived.AddVirtualCurrency("GOLD", "GRIND", PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));
		productsSpent.AddVirtualCurrency("GEM", "PREMIUM", PersistentDataObject.instance.GetInt(INT_PARAMS.productCost));
		
		gameEvent.AddParam("transactionType", "BUY");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// The transaction name is PACKAGE_ followed by the stored item name. The contents come from
	/// GachaManager's current rewards and gold reward, and the stored productCost is spent in gems.
	/// </summary>
	public void BuyChest()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("buy");

		AddDefaultParams(ref gameEvent);
		
		gameEvent.AddParam("transactionName", "PACKAGE_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName));

		for (int i = 0; i < GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}
		
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward); 
		productsSpent.AddVirtualCurrency("GEM", "PREMIUM", PersistentDataObject.instance.GetInt(INT_PARAMS.productCost));
		
		gameEvent.AddParam("transactionType", "BUY");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	
	
	/// <summary>
	/// A real-money purchase sent as a "transaction" event. The server, receipt, signature,
	/// transaction ID and product ID are all read from values the purchase flow must store first.
	/// </summary>
	public void BuyGems()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("transaction");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.itemType) + "_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName) + "_" + PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));
		gameEvent.AddParam("transactionServer", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionServer));
		gameEvent.AddParam("transactionReceiptSignature", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionReceiptSignature));
		gameEvent.AddParam("transactionID", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionID));
		gameEvent.AddParam("productID", PersistentDataObject.instance.GetString(STRING_PARAMS.productID));
		gameEvent.AddParam("transactionReceipt", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionReceipt));

		productsReceived.AddVirtualCurrency("GEM", "PREMIUM", PersistentDataObject.instance.GetInt(INT_PARAMS.productAmount));
		// Adds an abstract marker item whose name carries the number of completed levels. For
		// example, 12 completed levels gives "IAP-GEMS-12" with quantity 1.
		productsReceived.AddItem("IAP-" + "GEMS-" + PersistentDataObject.instance.GetInt(INT_PARAMS.progressLevelsCompleted), "ABSTRACT", 1);
		
		// The stored integer realCurrencyAmount goes through Product.ConvertCurrency with
		// PurchasesManager's currency code before it is set as the real currency spent.
		productsSpent.SetRealCurrency(PurchasesManager.instance.currencyCode, Product.ConvertCurrency(PurchasesManager.instance.currencyCode, PersistentDataObject.instance.GetInt(INT_PARAMS.realCurrencyAmount)));
		
		gameEvent.AddParam("transactionType", "PURCHASE");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Received products combine the shop panel's starterPackReward gems and gold, GachaManager's
	/// current items, gold and gems, and an abstract "IAP-STARTER_PACK-" marker item. Spent is the
	/// converted real-currency amount.
	/// </summary>
	public void BuyStarterPack()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("transaction");

		AddDefaultParams(ref gameEvent);
		
		gameEvent.AddParam("transactionName", "PACKAGE_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName));
		gameEvent.AddParam("transactionServer", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionServer));
		gameEvent.AddParam("transactionReceiptSignature", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionReceiptSignature));
		gameEvent.AddParam("transactionID", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionID));
		gameEvent.AddParam("productID", PersistentDataObject.instance.GetString(STRING_PARAMS.productID));
		gameEvent.AddParam("transactionReceipt", PersistentDataObject.instance.GetString(STRING_PARAMS.transactionReceipt));
		
		for (int i = 0; i < GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}
		
		// GEM and GOLD entries are each added twice, once from the starter pack reward and once
		// from GachaManager.
		productsReceived.AddVirtualCurrency("GEM", "PREMIUM", GUIManagerMenu.instance.shopPanelScript.starterPackReward.gemsReward);
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GUIManagerMenu.instance.shopPanelScript.starterPackReward.goldReward);
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward);
		productsReceived.AddVirtualCurrency("GEM", "PREMIUM", GachaManager.instance.gemsReward);
		
		productsReceived.AddItem("IAP-" + "STARTER_PACK-" + PersistentDataObject.instance.GetInt(INT_PARAMS.progressLevelsCompleted), "ABSTRACT", 1);
		
		productsSpent.SetRealCurrency(PurchasesManager.instance.currencyCode, Product.ConvertCurrency(PurchasesManager.instance.currencyCode, PersistentDataObject.instance.GetInt(INT_PARAMS.realCurrencyAmount)));
		
		gameEvent.AddParam("transactionType", "PURCHASE");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Recorded as a REWARD with nothing spent. Received holds the gacha items plus GachaManager's
	/// gold and gems rewards.
	/// </summary>
	public void FreeChest()
    {
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("cofre_gratis");		

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", "cofre_gratis");
		
		for (int i = 0; i<GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}
		
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward);
		productsReceived.AddVirtualCurrency("GEM", "PREMIUM", GachaManager.instance.gemsReward);
		
		gameEvent.AddParam("transactionType", "REWARD");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Same contents as FreeChest, differing only in event and transaction name.
	/// </summary>
	public void SkullChest()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("cofre_skull");		

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", "cofre_skull");
		
		for (int i = 0; i<GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}
		
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward);
		productsReceived.AddVirtualCurrency("GEM", "PREMIUM", GachaManager.instance.gemsReward);
		
		gameEvent.AddParam("transactionType", "REWARD");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Unlike the other two chest events, only gold is added next to the gacha items, not gems.
	/// </summary>
	public void MapChest()
    {
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("cofre_mapa");		

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", "cofre_mapa");
		
		for (int i = 0; i < GachaManager.instance.currentRewards.Count; i++) 
		{
			AddProduct(GachaManager.instance.currentRewards[i], ref productsReceived);
		}
		
		productsReceived.AddVirtualCurrency("GOLD", "GRIND", GachaManager.instance.goldReward);

		gameEvent.AddParam("transactionType", "REWARD");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Recorded as an OTHER transaction named itemType_itemName. The unlocked item is added with
	/// quantity 0 and nothing is spent.
	/// </summary>
	public void ItemUnlocked()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("desbloqueo");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.itemType) + "_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName));
		productsReceived.AddItem(PersistentDataObject.instance.GetString(STRING_PARAMS.itemName), PersistentDataObject.instance.GetString(STRING_PARAMS.itemType), 0);
		
		gameEvent.AddParam("transactionType", "OTHER");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Same as ItemUnlocked apart from the event name and a gold entry of 0 in productsSpent.
	/// </summary>
	public void ItemUpgraded()
	{
		Product productsReceived = new Product();
		Product productsSpent = new Product();
		GameEvent gameEvent = new GameEvent("upgrade");

		AddDefaultParams(ref gameEvent);

		gameEvent.AddParam("transactionName", PersistentDataObject.instance.GetString(STRING_PARAMS.itemType) + "_" + PersistentDataObject.instance.GetString(STRING_PARAMS.itemName));
		productsReceived.AddItem(PersistentDataObject.instance.GetString(STRING_PARAMS.itemName), PersistentDataObject.instance.GetString(STRING_PARAMS.itemType), 0);
		productsSpent.AddVirtualCurrency("GOLD", "GRIND", 0);
		
		gameEvent.AddParam("transactionType", "OTHER");
		gameEvent.AddParam("productsSpent", productsSpent);
		gameEvent.AddParam("productsReceived", productsReceived);
		
		RecordEvent(gameEvent);
	}

	#region WAVE

	/// <summary>
	/// Each wave event carries the defaults plus the wave composite name, quiver start amounts,
	/// wave number, enemy army size and building materials.
	/// </summary>
	public void WaveStarted()
	{
		GameEvent gameEvent = new GameEvent("oleada_empieza");

		AddDefaultParams(ref gameEvent);
		AddWavesParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Adds the wave's running quiver amounts, shots and materials on top of what WaveStarted
	/// sends.
	/// </summary>
	public void WaveSuccess()
	{
		GameEvent gameEvent = new GameEvent("oleada_victoria");

		AddDefaultParams(ref gameEvent);
		AddWavesParams(ref gameEvent);
		AddWavesSpecialParams(ref gameEvent);

		RecordEvent(gameEvent);
	}

	/// <summary>
	/// Sends the same contents as WaveSuccess plus the stored termination reason.
	/// </summary>
	public void WaveFailed()
	{
		GameEvent gameEvent = new GameEvent("oleada_derrota");
		
		AddDefaultParams(ref gameEvent);
		AddWavesParams(ref gameEvent);
		AddWavesSpecialParams(ref gameEvent);
		gameEvent.AddParam(STRING_PARAMS.terminationReason.ToString(), GetString(STRING_PARAMS.terminationReason));

		RecordEvent(gameEvent);
	}

	#endregion
	
	#region TOWER

	/// <summary>
	/// The three tower events carry identical parameters, and only the event name tells them apart.
	/// </summary>
	public void TowerConstructed()
	{
		GameEvent gameEvent = new GameEvent("torre_construye");
		
		AddDefaultParams(ref gameEvent);
		AddTowerParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	public void TowerUpgraded()
	{
		GameEvent gameEvent = new GameEvent("torre_upgrade");
		
		AddDefaultParams(ref gameEvent);
		AddTowerParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	public void TowerDestroyed()
	{
		GameEvent gameEvent = new GameEvent("torre_destruye");
		
		AddDefaultParams(ref gameEvent);
		AddTowerParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}
	
	#endregion
	
	/// <summary>
	/// Reuses the wave parameter set without the special wave counters. The current wave's stored
	/// values are the context sent with the arrow recharge.
	/// </summary>
	public void ArrowsRecovered()
	{
		GameEvent gameEvent = new GameEvent("recarga_flechas");
		
		AddDefaultParams(ref gameEvent);
		AddWavesParams(ref gameEvent);
		
		RecordEvent(gameEvent);
	}

	// PRIVATE METHODS
	
	private void RecordEvent(GameEvent gameEvent)
	{
		// Every event in this class passes through here. The name is logged first, and then the
		// event is handed to DDNA.Instance.
		Utils.Log("ANALYTICS: " + gameEvent.Name);
		DDNA.Instance.RecordEvent(gameEvent);
	}
	
	/// <summary>
	/// Describes one gacha reward as a product item. The item's ItemInfo.previewElementType is
	/// checked against ElementsStore categories in a fixed order, and the first match decides the
	/// type label and how the name is formed.
	/// </summary>
	private void AddProduct(GachaManager.ItemReward itemReward, ref Product products)
	{
		string itemName =  string.Empty;
		string itemType =  string.Empty;				
		int amount = 0;
		ItemInfo itemInfo =  itemReward.element.GetComponent<ItemInfo>();
		
		// The name is level_arrowType_damageType. For example, a level-2 arrow gives "2_" followed
		// by its arrow type and damage type.
		if (ElementsStore.instance.IsArrow(itemInfo.previewElementType))
		{
			itemType =  "MUNICION";
			Arrow arrow = itemReward.element.GetComponent<Arrow>();
			itemName =  arrow.GetComponent<GachaItem>().level + "_" + arrow.arrowType + "_" + arrow.damage.damageType;
		}
		else if(ElementsStore.instance.IsTower(itemInfo.previewElementType))
		{
			itemType =  "TORRE";
			TowerAttack towerAttack = itemReward.element.GetComponent<TowerAttack>();
			// Tower names leave out any tower type and join only the GachaItem level and the
			// damage type.
			itemName =  towerAttack.GetComponent<GachaItem>().level + "_" + towerAttack.damage.damageType;
		}
		else if(ElementsStore.instance.IsStrategic(itemInfo.previewElementType))
		{
			itemType =  "ESTRATEGICO";
			StrategicObject element = itemReward.element.GetComponent<StrategicObject>();
			// Strategic objects, bows and bracers all use level_type, taken from their own
			// component's type field.
			itemName =  element.GetComponent<GachaItem>().level + "_" + element.type;
		}
		else if(ElementsStore.instance.IsBow(itemInfo.previewElementType))
		{
			itemType =  "ARCO";
			Bow bow = itemReward.element.GetComponent<Bow>();
			itemName =  bow.GetComponent<GachaItem>().level + "_" + bow.type;
		}
		else if(ElementsStore.instance.IsBracer(itemInfo.previewElementType))
		{
			itemType =  "BRAZAL";
			Bracer bracer = itemReward.element.GetComponent<Bracer>();
			itemName =  bracer.GetComponent<GachaItem>().level + "_" + bracer.type;	
		}
		
		// If no category above matches, itemName and itemType stay empty strings, but the item is
		// still added with the reward's amount.
		amount = itemReward.amount;
		
		products.AddItem(itemName, itemType, amount);
	}
}
