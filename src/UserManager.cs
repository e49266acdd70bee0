using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: gold, gems, energy, level and stars, the arrows, bows, bracers and towers of the
/// catalogue and the equipment chosen for the next battle. Energy, level and stars are saved
/// through GameManager; gold, gems, the equipment and the arrows through GameData.
/// </summary>
public class UserManager : MonoBehaviour
{
	/// <summary>
	/// An arrow with a count: the player's stock in arrows, or a quiver slot's load in
	/// selectedArrows.
	/// </summary>
	[Serializable]
	public class ArrowAmount
	{
		public Arrow arrow;
		public int amount;
	}

	/// <summary>
	/// An element a player level gives once the player has that many stars within the level.
	/// </summary>
	[Serializable]
	public class PlayerLevelItem
	{
		public ELEMENT_TYPE type;
		/// <summary>
		/// Counted from the start of this level, not from the player's total (see
		/// UnlockLevelItems).
		/// </summary>
		public int stars;
	}

	/// <summary>
	/// A player level: its energy cap and the elements it gives on the way.
	/// </summary>
	[Serializable]
	public class PlayerLevel
	{
		/// <summary>
		/// The energy cap while the player is at this level.
		/// </summary>
		public int energy;
		public List<PlayerLevelItem> items;
	}

	public static UserManager instance;

	[Header("Wallet")]
	public int gold;
	public int gems;
	/// <summary>
	/// The gold one gem buys; GetGemsPerGold divides by it.
	/// </summary>
	public int goldPerGem;
	public int gemsPerEnergy;
	public int recoverArrowsCost;
	// Seconds it takes to recover one point of energy.
	public float energyRecoveryTime;

	[Header("Player Level")]
	public List<PlayerLevel> playerLevels;
	// The total stars that complete each level; reaching starLevels[level] moves to the next one.
	public int[] starLevels;
	[HideInInspector]
	public int level;
	private int stars;
	private int energy;

	[Header("Equipment")]
	// Index 0 is the basic arrow, which never runs out.
	public List<ArrowAmount> arrows;
	public List<ArrowAmount> selectedArrows;
	public List<Bow> bows;
	public List<Bracer> bracers;
	public List<Towers> towers;
	private int selectedBow;
	private int selectedBracer;

	// The amount of each quiver slot when the mission started, which RecoverArrows restores.
	private List<int> missionStartAmounts;

	/// <summary>
	/// Analytics keys for quiver slots 1 to 5, found at index slot - 1. Slot 0, the basic arrow,
	/// has no key.
	/// </summary>
	private static readonly STRING_PARAMS[] slotNames = { STRING_PARAMS.missionQuiverSlot1Name, STRING_PARAMS.missionQuiverSlot2Name, STRING_PARAMS.missionQuiverSlot3Name, STRING_PARAMS.missionQuiverSlot4Name, STRING_PARAMS.missionQuiverSlot5Name };
	private static readonly INT_PARAMS[] slotStartWaveAmounts = { INT_PARAMS.missionQuiverSlot1StartWaveAmount, INT_PARAMS.missionQuiverSlot2StartWaveAmount, INT_PARAMS.missionQuiverSlot3StartWaveAmount, INT_PARAMS.missionQuiverSlot4StartWaveAmount, INT_PARAMS.missionQuiverSlot5StartWaveAmount };
	private static readonly INT_PARAMS[] slotStartAmounts = { INT_PARAMS.missionQuiverSlot1StartAmount, INT_PARAMS.missionQuiverSlot2StartAmount, INT_PARAMS.missionQuiverSlot3StartAmount, INT_PARAMS.missionQuiverSlot4StartAmount, INT_PARAMS.missionQuiverSlot5StartAmount };
	private static readonly INT_PARAMS[] slotAmounts = { INT_PARAMS.missionQuiverSlot1Amount, INT_PARAMS.missionQuiverSlot2Amount, INT_PARAMS.missionQuiverSlot3Amount, INT_PARAMS.missionQuiverSlot4Amount, INT_PARAMS.missionQuiverSlot5Amount };

	/// <summary>
	/// GameManager and PersistentDataObject must be awake: the saved values come from them.
	/// </summary>
	void Awake()
	{
		// Only the first UserManager lives on across scene loads. A later copy, arriving when a
		// scene that holds one loads again, destroys itself, so the values already loaded are
		// kept.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			level = GameManager.instance.level;
			stars = GameManager.instance.stars;
			energy = GameManager.instance.energy;

			// When canLoadData is false, gold, gems, equipment and arrows keep their Inspector
			// values.
			if (GameManager.instance.canLoadData)
			{
				LoadUser(GameManager.instance.GetUserInfo());
			}

			// The scene's quiver is the tutorial battle's. Once the tutorial is done, the quiver is
			// not saved: the equipment room fills it from the basic arrow before each battle.
			if (GameManager.instance.tutorialDone)
			{
				selectedArrows.Clear();
			}

			missionStartAmounts = new List<int>();

			PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGold, gold);
			PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGems, gems);
			PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergy, energy);
			PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergyCap, GetMaxEnergy());
			// Analytics counts levels from 1; level is 0-based.
			PersistentDataObject.instance.SetInt(INT_PARAMS.userLevel, level + 1);
			PersistentDataObject.instance.SetInt(INT_PARAMS.userXP, stars);
		}
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// The menu is awake by now: its player info panel and level bar show the loaded values.
	/// </summary>
	void Start()
	{
		PlayerInfoPanel panel = GUIManagerMenu.instance.playerInfoPanelScript;
		panel.UpdateGoldAmount(gold);
		panel.UpdateGemsAmount(gems);
		UpdateEnergyPanel();
		// The bar always reads starLevels[level], so starLevels needs an entry for every level,
		// including the last.
		GUIManagerMenu.instance.UpdatePlayerLevel(level, stars, starLevels[level]);
	}

	/// <summary>
	/// Below the level's cap, energy comes back one point every energyRecoveryTime seconds of real
	/// time, counted from GameManager.lastEnergyCheck, so time away from the game counts too.
	/// </summary>
	void Update()
	{
		if (energy < GetMaxEnergy())
		{
			double elapsed = (DateTime.Now - GameManager.instance.lastEnergyCheck).TotalSeconds;

			if (elapsed >= energyRecoveryTime)
			{
				// Example: with energyRecoveryTime 300 and 750 s elapsed, 2 points come back. The
				// check moves on by 600 s, and the 150 s left over carry into the next point.
				int points = (int)(elapsed / energyRecoveryTime);
				// Moving the check on by whole points, not to now, keeps the part of a point
				// already waited.
				GameManager.instance.lastEnergyCheck = GameManager.instance.lastEnergyCheck.AddSeconds(points * energyRecoveryTime);
				GameManager.instance.UpdateEnergyInfo();
				// fromTimer keeps SetEnergy from restarting the count. Since overMax is false,
				// points past the cap are lost.
				SetEnergy(energy + points, false, true);
				elapsed -= points * energyRecoveryTime;
			}

			if (energy < GetMaxEnergy())
			{
				// The cast to int on TotalMinutes lets waits over an hour show as 75:00 rather
				// than wrapping.
				TimeSpan left = TimeSpan.FromSeconds(energyRecoveryTime - elapsed);
				GUIManagerMenu.instance.playerInfoPanelScript.timerText.text = string.Format("{0:00}:{1:00}", (int)left.TotalMinutes, left.Seconds);
			}
		}
	}

	void LoadUser(GameData.UserInfo info)
	{
		gold = info.gold;
		gems = info.gems;
		selectedBow = info.selectedBow;
		selectedBracer = info.selectedBracer;

		// A saved list of any other length is ignored as a whole, leaving the Inspector amounts,
		// because index i must mean the same arrow in both lists.
		if (info.arrowsAmount.Count == arrows.Count)
		{
			for (int i = 0; i < arrows.Count; i++)
			{
				arrows[i].amount = info.arrowsAmount[i];
			}
		}
	}

	/// <summary>
	/// Copies the user's values into the saved data.
	/// </summary>
	public void SaveUser(GameData.UserInfo info)
	{
		info.gold = gold;
		info.gems = gems;
		info.selectedBow = selectedBow;
		info.selectedBracer = selectedBracer;

		for (int i = 0; i < arrows.Count; i++)
		{
			// This appends, so info.arrowsAmount must start empty. Otherwise the saved list grows
			// and LoadUser skips it for its length.
			info.arrowsAmount.Add(arrows[i].amount);
		}
	}

	#region Wallet
	public int GetGems()
	{
		return gems;
	}

	public void ModifyGold(int amount)
	{
		gold += amount;
		PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGold, gold);
		GUIManagerMenu.instance.playerInfoPanelScript.UpdateGoldAmount(gold);
		GameManager.instance.UpdateGameInfo();
	}

	public void ModifyGems(int amount)
	{
		gems += amount;
		PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceGems, gems);
		GUIManagerMenu.instance.playerInfoPanelScript.UpdateGemsAmount(gems);
		GameManager.instance.UpdateGameInfo();
	}

	/// <summary>
	/// The gems that buy this much gold.
	/// </summary>
	public int GetGemsPerGold(int gold)
	{
		// This rounds up, so the gems always cover the gold: 250 gold at 100 per gem costs 3 gems.
		return Mathf.CeilToInt((float)gold / goldPerGem);
	}
	#endregion

	#region Energy
	public int GetEnergy()
	{
		return energy;
	}

	int GetMaxEnergy()
	{
		// level indexes playerLevels, so playerLevels needs an entry for every level.
		return playerLevels[level].energy;
	}

	/// <summary>
	/// Adds (or, negative, takes) energy. A gain stops at the level's cap unless overMax.
	/// </summary>
	public void ModifyEnergy(int amount, bool overMax)
	{
		SetEnergy(energy + amount, overMax, false);
	}

	/// <summary>
	/// Sets the energy. A gain stops at the level's cap unless overMax; energy already above the
	/// cap is kept. fromTimer is set by the recovery itself; any other drop from a full cap starts
	/// the recovery count from now.
	/// </summary>
	public void SetEnergy(int e, bool overMax, bool fromTimer)
	{
		int max = GetMaxEnergy();

		if (!overMax && e > energy)
		{
			// Only a gain is clamped, and never below the current energy. With a cap of 20, 15 →
			// 30 gives 20, while 25 → 27 stays 25.
			e = Mathf.Max(energy, Mathf.Min(e, max));
		}
		e = Mathf.Max(0, e);

		// Only a drop from a full cap restarts the count. Below the cap the count keeps running
		// from the last check, so time already waited is not lost.
		if (!fromTimer && energy >= max && e < max)
		{
			GameManager.instance.lastEnergyCheck = DateTime.Now;
			GameManager.instance.UpdateEnergyInfo();
		}

		energy = e;
		GameManager.instance.UpdateEnergy(energy);
		PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergy, energy);
		UpdateEnergyPanel();
	}

	/// <summary>
	/// Shows the energy and, below the cap, the recovery timer with the refill button.
	/// </summary>
	void UpdateEnergyPanel()
	{
		PlayerInfoPanel panel = GUIManagerMenu.instance.playerInfoPanelScript;

		panel.UpdateEnergyAmount(energy, GetMaxEnergy());

		if (energy < GetMaxEnergy())
			panel.ActivateEnergyTimer();
		else
			panel.DeactivateEnergyTimer();
	}
	#endregion

	#region Stars and Level
	/// <summary>
	/// Adds stars; reaching an item's stars gives it and reaching the level's total moves to the
	/// next level.
	/// </summary>
	public void AddStar(int amount)
	{
		stars += amount;
		GameManager.instance.UpdateStars(stars);
		PersistentDataObject.instance.SetInt(INT_PARAMS.userXP, stars);

		UnlockLevelItems();
		// A loop, because one award can pass several levels; each level gives its reached items on
		// entry. The last level is never left, so extra stars pile up there.
		while (level + 1 < playerLevels.Count && stars >= starLevels[level])
		{
			LevelUp();
			UnlockLevelItems();
		}

		GUIManagerMenu.instance.UpdatePlayerLevel(level, stars, starLevels[level]);
	}

	/// <summary>
	/// Gives the items of the current level whose stars, counted from the level's start, are
	/// reached.
	/// </summary>
	void UnlockLevelItems()
	{
		// starLevels is cumulative. With {10, 25}, a player at level 1 with 12 stars has 2 stars
		// into that level.
		int levelStars = stars - (level > 0 ? starLevels[level - 1] : 0);

		for (int i = 0; i < playerLevels[level].items.Count; i++)
		{
			if (playerLevels[level].items[i].stars <= levelStars)
			{
				ElementsStore.instance.UnlockElement(playerLevels[level].items[i].type);
			}
		}
	}

	/// <summary>
	/// A new level raises the energy cap and fills the energy up to it.
	/// </summary>
	void LevelUp()
	{
		level++;
		Utils.Log("LevelUp: " + (level + 1));
		GameManager.instance.UpdateLevel(level);

		PersistentDataObject.instance.SetInt(INT_PARAMS.userLevel, level + 1);
		PersistentDataObject.instance.SetInt(INT_PARAMS.resourceBalanceEnergyCap, GetMaxEnergy());
		PersistentDataObject.instance.SetString(STRING_PARAMS.levelUpName, "LEVEL_" + (level + 1));
		AnalyticsManager.instance.LevelUp();

		// This raises energy to the new cap. overMax is false, so energy already above the cap
		// stays as it is.
		SetEnergy(GetMaxEnergy(), false, false);
	}
	#endregion

	#region Equipment
	public int GetSelectedBow()
	{
		return selectedBow;
	}

	public void SetSelectedBow(int index)
	{
		selectedBow = index;
		GameManager.instance.UpdateGameInfo();
	}

	public int GetSelectedBracer()
	{
		return selectedBracer;
	}

	public void SetSelectedBracer(int index)
	{
		selectedBracer = index;
		GameManager.instance.UpdateGameInfo();
	}

	/// <summary>
	/// Adds arrows of this type to the player's.
	/// </summary>
	public void AddArrows(ELEMENT_TYPE type, int amount)
	{
		for (int i = 0; i < arrows.Count; i++)
		{
			if (arrows[i].arrow.type.Equals(type))
			{
				// Every entry of this type is topped up. A type with no entry is ignored, but the
				// game info is still updated.
				arrows[i].amount += amount;
			}
		}
		GameManager.instance.UpdateGameInfo();
	}

	/// <summary>
	/// Spends one arrow of a quiver slot, and of the player's, for a shot. The basic arrow of slot
	/// 0 is never spent.
	/// </summary>
	public void UseArrow(int slot)
	{
		// Slot 0 is the basic arrow and is never spent, and an empty slot spends nothing. The
		// player's own stock drops too.
		if (slot > 0 && selectedArrows[slot].amount > 0)
		{
			selectedArrows[slot].amount--;
			GetArrowAmount(selectedArrows[slot].arrow).amount--;
			ShowSlotAmount(slot);
		}
	}

	/// <summary>
	/// Shows a quiver slot's arrows on the battle's item bar and in the mission's analytics.
	/// </summary>
	void ShowSlotAmount(int slot)
	{
		LevelSettings.instance.guiManager.UpdateArrowAmount(slot, selectedArrows[slot].amount);
		// Callers pass slot 1 or higher. Analytics tracks slots 1 to 5; any later slot only
		// updates the bar.
		if (slot <= slotAmounts.Length)
		{
			PersistentDataObject.instance.SetInt(slotAmounts[slot - 1], selectedArrows[slot].amount);
		}
	}

	/// <summary>
	/// Arrows are matched by reference: a quiver slot must hold the very Arrow listed in arrows, or
	/// callers get null.
	/// </summary>
	ArrowAmount GetArrowAmount(Arrow arrow)
	{
		for (int i = 0; i < arrows.Count; i++)
		{
			if (arrows[i].arrow == arrow)
			{
				return arrows[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True when the player has the gems to refill the quiver and some slot has spent arrows.
	/// </summary>
	public bool CanRecoverArrows()
	{
		if (gems < recoverArrowsCost)
			return false;

		// This starts at 1 because slot 0 is never spent. Before the first UpdateMissionQuiverSlot
		// the list is empty, so the answer is false.
		for (int i = 1; i < missionStartAmounts.Count; i++)
		{
			if (selectedArrows[i].amount < missionStartAmounts[i])
				return true;
		}
		return false;
	}

	/// <summary>
	/// Pays recoverArrowsCost gems to bring every quiver slot back to the amount it started the
	/// mission with.
	/// </summary>
	public void RecoverArrows()
	{
		// This pays without checking; callers test CanRecoverArrows first.
		ModifyGems(-recoverArrowsCost);

		for (int i = 1; i < missionStartAmounts.Count; i++)
		{
			int missing = missionStartAmounts[i] - selectedArrows[i].amount;
			selectedArrows[i].amount += missing;
			// The player's stock gets back what UseArrow took from it along with the slot.
			GetArrowAmount(selectedArrows[i].arrow).amount += missing;
			ShowSlotAmount(i);
		}

		GameManager.instance.UpdateGameInfo();
		AnalyticsManager.instance.ArrowsRecovered();
	}

	/// <summary>
	/// Fills the quiver with the player's current arrows for the mission about to start and sets
	/// the mission's analytics values: quiver slots 1 to 5 (slot 0 is the basic arrow), equipped
	/// bow and bracer, whether this difficulty was cleared before and which elements the level's
	/// enemies are weak to.
	/// </summary>
	public void UpdateMissionQuiverSlot()
	{
		missionStartAmounts.Clear();
		for (int i = 0; i < selectedArrows.Count; i++)
		{
			// Each slot is loaded with the player's whole stock of its arrow, and that load
			// becomes the mission's start amount.
			selectedArrows[i].amount = GetArrowAmount(selectedArrows[i].arrow).amount;
			missionStartAmounts.Add(selectedArrows[i].amount);
		}

		// All 5 analytics slots are always written. Slots the quiver does not have get an empty
		// name and 0.
		for (int slot = 1; slot <= slotNames.Length; slot++)
		{
			string name = string.Empty;
			int amount = 0;

			if (slot < selectedArrows.Count)
			{
				Arrow arrow = selectedArrows[slot].arrow;
				name = arrow.GetComponent<GachaItem>().level + "-" + arrow.arrowType + "-" + arrow.damage.damageType;
				amount = selectedArrows[slot].amount;
			}

			PersistentDataObject.instance.SetString(slotNames[slot - 1], name);
			PersistentDataObject.instance.SetInt(slotStartWaveAmounts[slot - 1], amount);
			PersistentDataObject.instance.SetInt(slotStartAmounts[slot - 1], amount);
			PersistentDataObject.instance.SetInt(slotAmounts[slot - 1], amount);
		}

		PersistentDataObject.instance.SetString(STRING_PARAMS.missionEquippedBow, bows[selectedBow].type.ToString());
		PersistentDataObject.instance.SetString(STRING_PARAMS.missionEquippedBracer, bracers[selectedBracer].type.ToString());
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionBracer, 0);

		LevelManager.LevelInfo levelInfo = LevelManager.instance.levels[LevelManager.instance.levelSelected];
		// A saved state at or beyond the selected difficulty counts as cleared before.
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionClear, levelInfo.levelInfoData.levelState >= LevelManager.instance.levelStateSelected);

		// The weaknesses are those of the stage's enemy prefabs of the kinds the level sends.
		EnemyController[] enemyPrefabs = levelInfo.stageInfo.GetComponent<StageInfo>().enemyPrefabs;
		List<Damage.DAMAGE_TYPE> weaknesses = new List<Damage.DAMAGE_TYPE>();
		// Repeats in weaknesses do no harm, since only Contains reads the list.
		for (int i = 0; i < levelInfo.enemies.Count; i++)
		{
			for (int j = 0; j < enemyPrefabs.Length; j++)
			{
				if (enemyPrefabs[j].type.Equals(levelInfo.enemies[i].enemy))
				{
					weaknesses.Add(enemyPrefabs[j].sensibleToDamage);
				}
			}
		}

		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakFire, weaknesses.Contains(Damage.DAMAGE_TYPE.FIRE));
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakElectric, weaknesses.Contains(Damage.DAMAGE_TYPE.ELECTRIC));
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakExplosion, weaknesses.Contains(Damage.DAMAGE_TYPE.EXPLOSIVE));
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakIce, weaknesses.Contains(Damage.DAMAGE_TYPE.ICE));
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakPoison, weaknesses.Contains(Damage.DAMAGE_TYPE.POISON));
		PersistentDataObject.instance.SetBool(BOOL_PARAMS.missionEnemiesWeakStun, weaknesses.Contains(Damage.DAMAGE_TYPE.STUN));
	}
	#endregion
}
