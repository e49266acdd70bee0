/*
 * Keeps the world map's level table as a persistent singleton. On first Awake it overlays saved
 * progress from GameManager onto the inspector-configured levels, then pushes each level's state
 * to its map button and its chest. StartLevel records the level and difficulty the player picked,
 * writes mission parameters to PersistentDataObject and starts the fade to the battle scene, where
 * LevelSettings reads levelSelected back. CompleteLevel upgrades the stored difficulty, clears
 * that difficulty's item reward, unlocks the next level and its chest, moves the map scroll and
 * asks GameManager to save. The levels and chests lists are read by the same index, so chests must
 * hold at least one entry per level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//______________________________________________________________________________________________________
public class LevelManager : MonoBehaviour
{

	#region Serialized Classes 
	//______________________________________________________________________________________________________
	[System.Serializable]
	public class LevelInfo
	{
		public MapElementButton lvlButton;
		public GameObject stageInfo;
		public GameObject scenario;
		public CharacterPosition characterPosition;
		public GameObject baseElements;
		/// <summary>
		/// Name and progress state of the level; together with chest type, chest state and claimed
		/// item rewards, this is what LoadLevels replaces from saved data.
		/// </summary>
		public LevelInfoData levelInfoData;
		public CoinsLevels coinsReward;
		/// <summary>
		/// Per-difficulty item reward. CompleteLevel sets a difficulty's item to NO_ITEM when that
		/// difficulty is first cleared, and LoadLevels restores only those NO_ITEM entries, so
		/// unclaimed rewards keep their inspector values.
		/// </summary>
		public ItemLevels itemsReward;
		public EnergyLevels energyNeeded;
		public List<EnemyInfo> enemies;
		public GachaManager.CHEST_TYPES chestType;
		public CHEST_STATE chestState;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct LevelInfoData
	{
		public LEVEL_NAME levelName;
		public LEVEL_STATE levelState;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct CoinsLevels
	{
		public int easy;
		public int medium;
		public int hard;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct EnergyLevels
	{
		public int easy;
		public int medium;
		public int hard;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct ItemReward
	{
		public ELEMENT_TYPE item;
		public int amount;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct ItemLevels
	{
		public ItemReward easy;
		public ItemReward medium;
		public ItemReward hard;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct EnemyLevels
	{
		public EnemyController.ENEMY_LEVEL easy;
		public EnemyController.ENEMY_LEVEL medium;
		public EnemyController.ENEMY_LEVEL hard;
	}
	//______________________________________________________________________________________________________
	[System.Serializable]
	public struct EnemyInfo
	{
		public ELEMENT_TYPE enemy;
		public EnemyLevels levels;
	}
	#endregion

	#region Level Enums
	//______________________________________________________________________________________________________
	public enum LEVEL_NAME
	{
		LVL01, LVL02, LVL03, LVL04, LVL05, LVL06,
		LVL07, LVL08, LVL09, LVL10, LVL11, LVL12,
		LVL13, LVL14, LVL15, LVL16, LVL17, LVL18,
		LVL19, LVL20, LVL21, LVL22, LVL23, LVL24
	}
	//______________________________________________________________________________________________________
	public enum LEVEL_STATE
	{
		/// <summary>
		/// Declaration order matters: CompleteLevel compares states with &gt;, so LOCKED &lt;
		/// UNCOMPLETED &lt; EASY &lt; MEDIUM &lt; HARD, and StartLevel derives the difficulty
		/// number as (int)state - 2, giving 0, 1 and 2 for EASY, MEDIUM and HARD.
		/// </summary>
		LOCKED, UNCOMPLETED, EASY, MEDIUM, HARD
	}
	//______________________________________________________________________________________________________
	public enum CHEST_STATE
	{
		LOCKED, UNLOCKED, OPENED
	}
	#endregion

	#region Level Variables 
	//____________________________________________________________________________
	public static LevelManager instance;

	/// <summary>
	/// Levels in map order; a level's position in this list is its index everywhere else: button
	/// levelIndex, levelSelected, chests and the saved level list.
	/// </summary>
	public List<LevelInfo> levels;

	[Header("Chests")]
	public List<MapChestButton> chests;
	public Sprite woodenChestSprite;
	public Sprite epicChestSprite;
	public Sprite evilChestSprite;
	public Sprite magicChestSprite;

	[HideInInspector] public ItemReward currentItemReward;
	[HideInInspector] public int currentGoldReward;
	/// <summary>
	/// Index into levels of the level being played, set by StartLevel and read by CompleteLevel and
	/// by LevelSettings in the battle scene.
	/// </summary>
	[HideInInspector] public int levelSelected;
	[HideInInspector] public int energySelected;
	/// <summary>
	/// Difficulty chosen in StartLevel; CompleteLevel treats it as the difficulty just beaten.
	/// </summary>
	[HideInInspector] public LEVEL_STATE levelStateSelected;
	#endregion
	
	#region Awake
	//____________________________________________________________________________
	void Awake()
	{
		// Only the first instance survives and loads levels; later copies destroy themselves, so
		// loaded and updated progress is kept across scene loads.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// Reads GameManager.instance, so GameManager must already be set up before this Awake
			// runs.
			LoadLevels();
		}
		else
			Destroy(gameObject);
	}
	#endregion

	#region Load Level Info
	//______________________________________________________________________________________________________
	void LoadLevels()
	{
		List<GameData.LevelInfo> savedLevels = GameManager.instance.GetLevelsInfo();

		// Saved entries are matched to levels by position, so they are applied only when both
		// lists have the same length; otherwise the inspector defaults are kept, and PrepareLevels
		// still runs.
		if (savedLevels.Count.Equals(levels.Count))
		{
			for (int i = 0; i < levels.Count; i++)
			{
				levels[i].levelInfoData = savedLevels[i].levelInfoData;
				levels[i].chestType = savedLevels[i].chestType;
				levels[i].chestState = savedLevels[i].chestState;
				chests[i].type = levels[i].chestType;
				chests[i].state = levels[i].chestState;

				// Only rewards already claimed (NO_ITEM in the save) are copied; a saved entry
				// that still holds an item leaves the inspector reward in place.
				if (savedLevels[i].itemsReward.easy.item == ELEMENT_TYPE.NO_ITEM)
				{
					levels[i].itemsReward.easy = savedLevels[i].itemsReward.easy;
				}

				if (savedLevels[i].itemsReward.medium.item == ELEMENT_TYPE.NO_ITEM)
				{
					levels[i].itemsReward.medium = savedLevels[i].itemsReward.medium;
				}

				if (savedLevels[i].itemsReward.hard.item == ELEMENT_TYPE.NO_ITEM)
				{
					levels[i].itemsReward.hard = savedLevels[i].itemsReward.hard;
				}
			}
		}

		PrepareLevels();

	}
	#endregion

	#region Prepare Map
	//______________________________________________________________________________________________________
	void PrepareLevels()
	{
		for (int i = 0; i < levels.Count; i++)
		{
			// Each button gets its index so StartLevel can map a pressed button back to its levels
			// entry.
			levels[i].lvlButton.levelIndex = i;

			// UNCOMPLETED shows the peon marker, EASY, MEDIUM or HARD shows a flag, and LOCKED
			// shows neither.
			if (levels[i].levelInfoData.levelState.Equals(LEVEL_STATE.UNCOMPLETED))
				levels[i].lvlButton.ActivatePeon(levels[i].levelInfoData.levelName);
			else if (!levels[i].levelInfoData.levelState.Equals(LEVEL_STATE.LOCKED))
			{
				levels[i].lvlButton.ActivateFlag(levels[i].levelInfoData);
				// The loop runs in ascending order, so the last completed level wins: with levels
				// 0 to 2 completed and level 3 uncompleted, progress ends at 3.
				GameManager.instance.progressLevelsCompleted = i + 1;
				PersistentDataObject.instance.SetInt( INT_PARAMS.progressLevelsCompleted, i + 1 );
			}

			// Chest data is applied here as well because LoadLevels only copies it when the saved
			// list length matches.
			chests[i].type = levels[i].chestType;
			chests[i].state = levels[i].chestState;
			chests[i].InitChest();
		}
	}
	#endregion

	#region Unlock/Complete Level
	//______________________________________________________________________________________________________
	public void UnlockLevel(int nextLevel)
	{
		// Indexes past the last level and levels that are already unlocked are ignored, so calling
		// this again for the same level has no effect.
		if (nextLevel < levels.Count && levels[nextLevel].levelInfoData.levelState.Equals(LEVEL_STATE.LOCKED))
		{
			levels[nextLevel].lvlButton.levelIndex = nextLevel;
			levels[nextLevel].lvlButton.ActivatePeon(levels[nextLevel].levelInfoData.levelName);
			levels[nextLevel].levelInfoData.levelState = LEVEL_STATE.UNCOMPLETED;
			
		}
	}
	//______________________________________________________________________________________________________
	public void CompleteLevel()
	{
		Utils.Log("CompleteLevel");

		// Before the tutorial is done no level progress changes, but the chest panel, analytics
		// and save below still run.
		if (GameManager.instance.tutorialDone)
		{
			// Upgrades only to a harder difficulty than the stored one: with EASY stored and
			// MEDIUM played the state becomes MEDIUM and one star is added, while replaying EASY
			// changes nothing. A level already at HARD is never changed.
			if (!levels[levelSelected].levelInfoData.levelState.Equals(LEVEL_STATE.HARD) && levelStateSelected > levels[levelSelected].levelInfoData.levelState)
			{
				levels[levelSelected].levelInfoData.levelState = levelStateSelected;
				levels[levelSelected].lvlButton.ActivateFlag(levels[levelSelected].levelInfoData);

				UserManager.instance.AddStar(1);

				// The item reward for the difficulty just beaten is marked NO_ITEM so it is not
				// granted again; LoadLevels carries that mark across sessions.
				switch (levelStateSelected){
					case LEVEL_STATE.EASY:
						Utils.Log("EASY");
						levels[levelSelected].itemsReward.easy.item = ELEMENT_TYPE.NO_ITEM;
						break;
					case LEVEL_STATE.MEDIUM:
						Utils.Log("NORMAL");
						levels[levelSelected].itemsReward.medium.item = ELEMENT_TYPE.NO_ITEM;
						break;
					case LEVEL_STATE.HARD:
						Utils.Log("HARD");
						levels[levelSelected].itemsReward.hard.item = ELEMENT_TYPE.NO_ITEM;
						break;
				}

			}


			// Runs only when the stored state is exactly EASY after the update; a level stored as
			// MEDIUM or HARD does not reach this block.
			if (levels[levelSelected].levelInfoData.levelState.Equals(LEVEL_STATE.EASY))
			{
				UnlockLevel(levelSelected + 1);

				if (!levels[levelSelected].chestType.Equals(GachaManager.CHEST_TYPES.NO_CHEST))
				{
					chests[levelSelected].UnlockChest();
				}

				// At certain level indexes the map scrollbar is moved to a fixed value, and at
				// indexes 5 and 11 the chest upgrade world is switched as well.
				if (levelSelected == 5)
				{
					GUIManagerMenu.instance.chestUpgradeWorld = ChestUpgradePanel.WORLDS.WORLD2;
					StartCoroutine( WaitToChangeScroll(0.2f) );
				}
				else if (levelSelected == 9)
				{	
					StartCoroutine( WaitToChangeScroll(0.4f) );
				}
				else if (levelSelected == 11)
				{
					GUIManagerMenu.instance.chestUpgradeWorld = ChestUpgradePanel.WORLDS.WORLD3;
				}
				else if (levelSelected == 13)
				{	
					StartCoroutine( WaitToChangeScroll(0.6f) );
				}
				else if (levelSelected == 16)
				{	
					StartCoroutine( WaitToChangeScroll(0.8f) );
				}
				else if (levelSelected == 17)
				{	
					StartCoroutine( WaitToChangeScroll(1f) );
				}
			}
		}

		GUIManagerMenu.instance.ActivateLevelChest();

		AnalyticsManager.instance.MissionCompleted();

		// Saves after all state changes above have been made.
		GameManager.instance.UpdateGameInfo();
	}

	/// <summary>
	/// Waits half a second, then polls once per frame until the main menu panel is active before
	/// setting the scrollbar, so the value lands once the map is shown again.
	/// </summary>
	IEnumerator WaitToChangeScroll( float val )
	{
		yield return new WaitForSeconds(0.5f);

		while(!GUIManagerMenu.instance.mainPanel.gameObject.activeSelf)
			yield return new WaitForEndOfFrame();

		GUIManagerMenu.instance.scrollbar.value = val;
	}
	#endregion

	#region Start Level
	//______________________________________________________________________________________________________
	public void StartLevel(MapElementButton button, LEVEL_STATE state)
	{

		PersistentDataObject.instance.SetString( STRING_PARAMS.screenNext, SCREENS.batalla.ToString() );
		AnalyticsManager.instance.ScreenChange();

		PersistentDataObject.instance.SetString ( STRING_PARAMS.commonScreen, SCREENS.batalla.ToString() );

		// levelIndex was assigned to the button in PrepareLevels or UnlockLevel.
		levelSelected = button.levelIndex;
		levelStateSelected = state;

		// The mission label is 1-based, so index 0 is reported as 1.
		PersistentDataObject.instance.SetInt (INT_PARAMS.missionLabel, levelSelected + 1);
		// EASY, MEDIUM and HARD (2, 3, 4) become 0, 1 and 2.
		PersistentDataObject.instance.SetInt (INT_PARAMS.missionDifficulty, ((int)state - 2) );

		PersistentDataObject.instance.SetBool( BOOL_PARAMS.isTutorial, false );

		PersistentDataObject.instance.SetBool (BOOL_PARAMS.missionContinue, false);

		// A new GUID identifies each mission start.
		PersistentDataObject.instance.SetString (STRING_PARAMS.missionID, System.Guid.NewGuid().ToString() );

		UserManager.instance.UpdateMissionQuiverSlot();

		// The loading-screen handler is subscribed and sceneToLoad is set before the fade starts,
		// so both are in place when the fade reports completion.
		FadeBlack.OnFadeBlack += GUIManagerMenu.instance.ActivateLoadingScreen;
		GUIManagerMenu.instance.loadingScreen.sceneToLoad = "2_Level";
		GUIManagerMenu.instance.fadeBlack.StartFadeBlack();
		GUIManagerMenu.instance.ResetPanels();
		
		AnalyticsManager.instance.MissionStarted();
		
	}
	#endregion
}
