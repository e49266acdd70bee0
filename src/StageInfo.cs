using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage's wave director. Each wave starts with a construction phase, where the player spends
/// ectoplasm on towers and strategic objects, and goes on with an action phase, where the wave's
/// enemies walk the stage's paths. Clearing the last wave wins the level.
/// </summary>
public class StageInfo : MonoBehaviour
{
	/// <summary>
	/// Where an enemy is on its path: the stretch it walks, how far along it (0 to 1) and the
	/// waypoint that ends it.
	/// </summary>
	[Serializable]
	public class PathEnemyInfo
	{
		public Transform[] miniPath;
		public float step;
		public Transform wpFinish;
	}

	/// <summary>
	/// Counters of the current wave for the first-time flow analytics.
	/// </summary>
	[Serializable]
	public class WaveAnalytics
	{
		public int zombiesMatadosConFlecha;
	}

	public delegate void OnConstructionPhaseStartedEvent();
	public static event OnConstructionPhaseStartedEvent OnConstructionPhaseStarted;

	// The level's enemy list is shared out in order among the waves, as evenly as it goes.
	[Header("Waves")]
	public int totalWaves = 3;
	public float timeBetweenEnemies = 2f;
	public int initialEctoplasm;
	// Ectoplasm earned for each wave cleared.
	public int ectoplasmPerWave;

	// Enemies take the paths in turn.
	[Header("Paths")]
	public PathLogic[] paths;

	// One prefab per enemy kind, found by its EnemyController.type.
	[Header("Enemies")]
	public EnemyController[] enemyPrefabs;

	[HideInInspector]
	public WaveAnalytics waveAN = new WaveAnalytics();
	[HideInInspector]
	public int currentWave;
	[HideInInspector]
	public int ectoplasm;
	// The enemies of the current wave spawned so far.
	[HideInInspector]
	public List<EnemyController> enemies = new List<EnemyController>();

	PHASE phase = PHASE.CONSTRUCTION;
	/// <summary>
	/// Parallel to enemyTypes: entry i of each list is the same enemy.
	/// </summary>
	List<ELEMENT_TYPE> enemyTypes = new List<ELEMENT_TYPE>();
	List<EnemyController.ENEMY_LEVEL> enemyLevels = new List<EnemyController.ENEMY_LEVEL>();
	int enemiesLeft;
	bool waveInProgress;
	int ectoplasmAvailable;

	void Start()
	{
		// After the main tutorial the level picked on the map sets the enemies, each at the level
		// of the chosen difficulty; before that the tutorial's own list is used.
		if (GameManager.instance.tutorialDone)
		{
			LevelManager.LevelInfo levelInfo = LevelManager.instance.levels[LevelManager.instance.levelSelected];
			foreach (LevelManager.EnemyInfo enemyInfo in levelInfo.enemies)
			{
				enemyTypes.Add(enemyInfo.enemy);
				switch (LevelManager.instance.levelStateSelected)
				{
					case LevelManager.LEVEL_STATE.MEDIUM:
						enemyLevels.Add(enemyInfo.levels.medium);
						break;
					case LevelManager.LEVEL_STATE.HARD:
						enemyLevels.Add(enemyInfo.levels.hard);
						break;
					default:
						enemyLevels.Add(enemyInfo.levels.easy);
						break;
				}
			}
		}
		else
		{
			foreach (TutorialManager.EnemyInfo enemyInfo in TutorialManager.instance.tutorial.enemies)
			{
				enemyTypes.Add(enemyInfo.enemy);
				enemyLevels.Add(enemyInfo.level);
			}
		}

		PersistentDataObject.instance.SetInt(INT_PARAMS.missionTotalWaves, totalWaves);
		currentWave = 0;
		ectoplasm = initialEctoplasm;
		// currentWave and ectoplasm are set before this call because the construction phase shows
		// both.
		StartPhase(PHASE.CONSTRUCTION);

		// The barricade lesson comes once after the main tutorial, in the first battle where the
		// player can build a barricade, unless another lesson is running.
		TutorialManager.TUTORIAL_STEPS step = TutorialManager.instance.currentStep;
		if (GameManager.instance.tutorialDone && !GameManager.instance.tutorialBarricadeDone && (step.Equals(TutorialManager.TUTORIAL_STEPS.COMPLETED) || step.Equals(TutorialManager.TUTORIAL_STEPS.DISABLED)) &&
			Array.Exists(LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>(), b => b.type.Equals(BASE_TYPE.STRATEGIC)) &&
			ElementsStore.instance.strategics.Exists(s => s.state.Equals(ELEMENT_STATE.UNLOCKED)))
		{
			TutorialManager.instance.StartBarricadeTutorial();
			TutorialManager.instance.StartStepBarricade(TutorialManager.TUTORIAL_STEPS.BARRICADE_STEP0);
		}
	}

	void OnEnable()
	{
		// Unsubscribed on disable so the static event never reaches a destroyed stage.
		CharacterController.OnCharacterDead += StopSpawning;
	}

	void OnDisable()
	{
		CharacterController.OnCharacterDead -= StopSpawning;
	}

	/// <summary>
	/// Once the archer has fallen no more enemies come.
	/// </summary>
	void StopSpawning()
	{
		// This also ends the spawning coroutine, the only coroutine this class starts.
		StopAllCoroutines();
	}

	public bool IsConstruction()
	{
		return phase.Equals(PHASE.CONSTRUCTION);
	}

	public void StartPhase(PHASE newPhase)
	{
		Utils.Log("StartPhase: " + newPhase + " Wave: " + (currentWave + 1));
		phase = newPhase;
		if (newPhase.Equals(PHASE.CONSTRUCTION))
		{
			// What the player holds when construction starts; the wave's analytics compare it with
			// what is left to tell spent from spare.
			ectoplasmAvailable = ectoplasm;
			LevelSettings.instance.guiManager.UpdateWaves(currentWave + 1, totalWaves);
			LevelSettings.instance.guiManager.UpdateEctoplasm(ectoplasm);
			// Null when nothing has subscribed.
			if (OnConstructionPhaseStarted != null)
			{
				OnConstructionPhaseStarted();
			}
		}
		else
		{
			StartWave();
		}
	}

	/// <summary>
	/// Pays for a construction; false, and nothing spent, when there is not enough ectoplasm.
	/// </summary>
	public bool SpendEctoplasm(int amount)
	{
		if (amount > ectoplasm)
		{
			return false;
		}
		ectoplasm -= amount;
		LevelSettings.instance.guiManager.UpdateEctoplasm(ectoplasm);
		return true;
	}

	public void AddEctoplasm(int amount)
	{
		ectoplasm += amount;
		LevelSettings.instance.guiManager.UpdateEctoplasm(ectoplasm);
	}

	void StartWave()
	{
		// Integer shares: 7 enemies over 3 waves give indices 0-2, 2-4 and 4-7, so 2, 2 and 3
		// enemies, and the last wave always ends at the list's end.
		int first = enemyTypes.Count * currentWave / totalWaves;
		int last = enemyTypes.Count * (currentWave + 1) / totalWaves;
		enemiesLeft = last - first;
		// Set before CheckEnemiesLeft below, which ignores a wave not in progress.
		waveInProgress = true;
		waveAN = new WaveAnalytics();

		// Stored one-based: currentWave 0 is wave 1.
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWave, currentWave + 1);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveEnemyArmySize, enemiesLeft);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveBuildingMaterialsAvailable, ectoplasmAvailable);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveBuildingMaterialsSpare, ectoplasm);
		// Available 10 and spare 4 record 6 spent on building.
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveBuildingMaterials, ectoplasmAvailable - ectoplasm);
		// The archer has shot nothing yet in this wave.
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionWaveShots, 0);

		LevelSettings.instance.guiManager.ShowActionUI();
		AnalyticsManager.instance.WaveStarted();
		StartCoroutine(SpawnEnemies(first, last));
		// A wave left without enemies (fewer enemies than waves) is over at once.
		CheckEnemiesLeft();
	}

	IEnumerator SpawnEnemies(int first, int last)
	{
		for (int i = first; i < last; i++)
		{
			// Enemy i takes path i modulo the path count, so with 2 paths the enemies alternate;
			// paths needs at least one entry.
			SpawnEnemy(enemyTypes[i], enemyLevels[i], paths[i % paths.Length]);
			yield return new WaitForSeconds(timeBetweenEnemies);
		}
	}

	void SpawnEnemy(ELEMENT_TYPE type, EnemyController.ENEMY_LEVEL level, PathLogic path)
	{
		EnemyController prefab = null;
		// With several prefabs of one type, the last one listed is used.
		foreach (EnemyController enemyPrefab in enemyPrefabs)
		{
			if (enemyPrefab.type.Equals(type))
			{
				prefab = enemyPrefab;
			}
		}
		Utils.Log("SpawnEnemy: " + type + " " + level);

		// The copy is set up while inactive, so that OnEnable takes its health and damage from the
		// level it is given here and Start finds its path.
		GameObject enemyObject = Instantiate(prefab.gameObject);
		enemyObject.SetActive(false);
		EnemyController enemy = enemyObject.GetComponent<EnemyController>();
		enemy.level = level;
		enemy.selectedPath = path;
		// Starts on the first point of the path's first stretch.
		enemyObject.transform.position = path.wayPointsInit[0].position;
		enemies.Add(enemy);
		enemyObject.SetActive(true);
	}

	public void DecreaseEnemyCounter()
	{
		// Only counts down; the wave ends when CheckEnemiesLeft is next called.
		enemiesLeft--;
	}

	/// <summary>
	/// Ends the wave once none of its enemies is left, unless the archer has died.
	/// </summary>
	public void CheckEnemiesLeft()
	{
		// waveInProgress makes the wave end only once, even if more enemies are counted off after
		// it ended.
		if (waveInProgress && enemiesLeft <= 0 && !LevelSettings.instance.characterController.IsDead())
		{
			WaveCompleted();
		}
	}

	void WaveCompleted()
	{
		waveInProgress = false;
		AnalyticsManager.instance.WaveSuccess();

		// After the tutorial, the first-time flow records the end of each wave of its first level.
		if (GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
		{
			FTUE_STEP_NAME step = PersistentDataObject.instance.GetFtueStep();
			if (step.Equals(FTUE_STEP_NAME.PulsaStartBattle_4))
			{
				PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.TerminaOleada_1_1);
				// PulsaStartBattle_4, _5 and _6 become TerminaOleada_1_1, _1_2 and _1_3; any other
				// step records nothing.
				AnalyticsManager.instance.FtueStepEvent(false, false, true);
			}
			else if (step.Equals(FTUE_STEP_NAME.PulsaStartBattle_5))
			{
				PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.TerminaOleada_1_2);
				AnalyticsManager.instance.FtueStepEvent(false, false, true);
			}
			else if (step.Equals(FTUE_STEP_NAME.PulsaStartBattle_6))
			{
				PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.TerminaOleada_1_3);
				AnalyticsManager.instance.FtueStepEvent(false, false, true);
			}
		}

		ClearEnemies();
		// The reward comes before StartPhase so the next construction counts it as available.
		AddEctoplasm(ectoplasmPerWave);
		currentWave++;
		if (currentWave < totalWaves)
		{
			StartPhase(PHASE.CONSTRUCTION);
		}
		else
		{
			Victory();
		}
	}

	/// <summary>
	/// The archer fell in this wave and was revived: the wave is played again from its
	/// construction phase.
	/// </summary>
	public void WaveFailed()
	{
		waveInProgress = false;
		// Spawning stops before the enemies are cleared, so none of the failed wave appears
		// afterwards; currentWave is kept, so the same share of enemies comes again.
		StopAllCoroutines();
		AnalyticsManager.instance.WaveFailed();
		ClearEnemies();
		StartPhase(PHASE.CONSTRUCTION);
	}

	/// <summary>
	/// Wins the level at once, whatever wave is being played.
	/// </summary>
	public void ForceVictory()
	{
		waveInProgress = false;
		StopAllCoroutines();
		ClearEnemies();
		Victory();
	}

	void Victory()
	{
		Utils.Log("Victory");
		// ACTION keeps IsConstruction false once the level is won.
		phase = PHASE.ACTION;

		// The level's rewards at the difficulty played, which the level chest holds (the
		// tutorial's chest holds the tutorial's own rewards).
		if (GameManager.instance.tutorialDone)
		{
			LevelManager.LevelInfo levelInfo = LevelManager.instance.levels[LevelManager.instance.levelSelected];
			switch (LevelManager.instance.levelStateSelected)
			{
				case LevelManager.LEVEL_STATE.MEDIUM:
					LevelManager.instance.currentGoldReward = levelInfo.coinsReward.medium;
					LevelManager.instance.currentItemReward = levelInfo.itemsReward.medium;
					break;
				case LevelManager.LEVEL_STATE.HARD:
					LevelManager.instance.currentGoldReward = levelInfo.coinsReward.hard;
					LevelManager.instance.currentItemReward = levelInfo.itemsReward.hard;
					break;
				default:
					LevelManager.instance.currentGoldReward = levelInfo.coinsReward.easy;
					LevelManager.instance.currentItemReward = levelInfo.itemsReward.easy;
					break;
			}
		}

		LevelSettings.instance.guiManager.ActivateVictoryPanel();
	}

	void ClearEnemies()
	{
		foreach (EnemyController enemy in enemies)
		{
			Destroy(enemy.gameObject);
		}
		// Leaves enemies empty for the next wave.
		enemies.Clear();
	}
}
