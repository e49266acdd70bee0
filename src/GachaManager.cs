using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rolls what a chest holds and gives it to the player. RollChest fills currentRewards,
/// goldReward and gemsReward, plus the extras a video can add (extraReward for ITEM_EXTRA,
/// extraGoldReward for MULTIPLY_GOLD); GiveRewards, GiveExtraReward and GiveExtraGold hand them
/// over. The rewards stay readable after they are given, for the analytics of the chest.
/// </summary>
public class GachaManager : MonoBehaviour
{
	public enum CHEST_TYPES
	{
		NO_CHEST,
		FREE_CHEST,
		SKULL_CHEST,
		LEVEL_CHEST,
		WOODEN_CHEST,
		EPIC_CHEST,
		MAGIC_CHEST,
		EVIL_CHEST
	}

	/// <summary>
	/// An item's level. Chests give LVL1 items in the first world, up to LVL2 in the second and
	/// up to LVL3 in the third.
	/// </summary>
	public enum LEVELS
	{
		LVL1,
		LVL2,
		LVL3
	}

	[Serializable]
	public class ItemReward
	{
		public GameObject element;
		public int amount;
	}

	/// <summary>
	/// What a chest of one type holds: how many items and the range of its gold and gems.
	/// </summary>
	[Serializable]
	public class ChestInfo
	{
		public CHEST_TYPES type;
		public int items;
		public int minGold;
		public int maxGold;
		public int minGems;
		public int maxGems;
	}

	public static GachaManager instance;

	// Every item a chest can give: prefabs holding ItemInfo, GachaItem and the item's own
	// component (Arrow, Bow, Bracer, TowerAttack or StrategicObject).
	public List<GameObject> elements;
	public List<ChestInfo> chests;
	// An arrow reward is a bundle of minArrows to maxArrows arrows; other items come one at a time.
	public int minArrows;
	public int maxArrows;

	[HideInInspector]
	public List<ItemReward> currentRewards;
	[HideInInspector]
	public int goldReward;
	[HideInInspector]
	public int gemsReward;
	[HideInInspector]
	public ItemReward extraReward;
	[HideInInspector]
	public int extraGoldReward;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			currentRewards = new List<ItemReward>();
		}
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Rolls the rewards of a chest of this type. A level chest holds the selected level's rewards
	/// (LevelManager.currentItemReward and currentGoldReward), or the tutorial's while the
	/// tutorial is not done.
	/// </summary>
	public void RollChest(CHEST_TYPES type)
	{
		// Cleared so that nothing from the previous chest carries over.
		currentRewards.Clear();
		goldReward = 0;
		gemsReward = 0;

		if (type.Equals(CHEST_TYPES.LEVEL_CHEST))
		{
			if (!GameManager.instance.tutorialDone)
			{
				TutorialManager.TutorialInfo tutorial = TutorialManager.instance.tutorial;

				for (int i = 0; i < tutorial.itemsReward.Length; i++)
				{
					AddReward(tutorial.itemsReward[i]);
				}
				goldReward = tutorial.coinsReward;
			}
			else
			{
				// A reward of NO_ITEM adds no item; AddReward skips it.
				AddReward(LevelManager.instance.currentItemReward);
				goldReward = LevelManager.instance.currentGoldReward;
			}
		}
		else
		{
			// The type must have an entry in chests, or GetChest returns null.
			ChestInfo chest = GetChest(type);

			for (int i = 0; i < chest.items; i++)
			{
				currentRewards.Add(RollItem());
			}
			// Integer Random.Range excludes its upper bound, so the + 1 makes it inclusive: 10 to
			// 20 can roll 20.
			goldReward = UnityEngine.Random.Range(chest.minGold, chest.maxGold + 1);
			gemsReward = UnityEngine.Random.Range(chest.minGems, chest.maxGems + 1);
		}

		// Watching the video doubles the chest's gold.
		extraReward = RollItem();
		extraGoldReward = goldReward;

		Utils.Log("Chest " + type + ": " + currentRewards.Count + " items, " + goldReward + " gold, " + gemsReward + " gems");
	}

	public void GiveRewards()
	{
		// Each call hands everything over again, so call it once per roll.
		for (int i = 0; i < currentRewards.Count; i++)
		{
			GiveItem(currentRewards[i]);
		}

		UserManager.instance.ModifyGold(goldReward);
		UserManager.instance.ModifyGems(gemsReward);
	}

	public void GiveExtraReward()
	{
		GiveItem(extraReward);
	}

	public void GiveExtraGold()
	{
		UserManager.instance.ModifyGold(extraGoldReward);
	}

	/// <summary>
	/// Unlocks the item's element; an arrow reward also adds its arrows to the player's.
	/// </summary>
	void GiveItem(ItemReward reward)
	{
		// Every rewarded element must carry ItemInfo.
		ELEMENT_TYPE type = reward.element.GetComponent<ItemInfo>().previewElementType;

		ElementsStore.instance.UnlockElement(type);

		if (ElementsStore.instance.IsArrow(type))
		{
			UserManager.instance.AddArrows(type, reward.amount);
		}
	}

	void AddReward(LevelManager.ItemReward levelReward)
	{
		if (!levelReward.item.Equals(ELEMENT_TYPE.NO_ITEM))
		{
			ItemReward reward = new ItemReward();
			// The level's item must be in elements, or the reward's element is null.
			reward.element = GetElement(levelReward.item);
			reward.amount = levelReward.amount;
			currentRewards.Add(reward);
		}
	}

	/// <summary>
	/// A random item among those of the current world's levels.
	/// </summary>
	ItemReward RollItem()
	{
		List<GameObject> pool = new List<GameObject>();
		LEVELS maxLevel = GetWorldLevel();

		for (int i = 0; i < elements.Count; i++)
		{
			// Compared in enum order, so LVL1 is below LVL2, and LVL2 is below LVL3.
			if (elements[i].GetComponent<GachaItem>().level <= maxLevel)
			{
				pool.Add(elements[i]);
			}
		}

		ItemReward reward = new ItemReward();
		// elements must hold at least one LVL1 item, or the first world's pool is empty.
		reward.element = pool[UnityEngine.Random.Range(0, pool.Count)];

		if (ElementsStore.instance.IsArrow(reward.element.GetComponent<ItemInfo>().previewElementType))
			reward.amount = UnityEngine.Random.Range(minArrows, maxArrows + 1);
		else
			reward.amount = 1;

		return reward;
	}

	/// <summary>
	/// The second world starts once the sixth level is completed and the third once the twelfth
	/// is.
	/// </summary>
	LEVELS GetWorldLevel()
	{
		int completed = 0;

		for (int i = 0; i < LevelManager.instance.levels.Count; i++)
		{
			// Counts any level whose state is EASY or later in LEVEL_STATE order.
			if (LevelManager.instance.levels[i].levelInfoData.levelState >= LevelManager.LEVEL_STATE.EASY)
			{
				completed++;
			}
		}

		// For example, 7 completed levels give LVL2 and 12 give LVL3.
		if (completed >= 12)
			return LEVELS.LVL3;
		if (completed >= 6)
			return LEVELS.LVL2;
		return LEVELS.LVL1;
	}

	GameObject GetElement(ELEMENT_TYPE type)
	{
		for (int i = 0; i < elements.Count; i++)
		{
			if (elements[i].GetComponent<ItemInfo>().previewElementType.Equals(type))
			{
				return elements[i];
			}
		}
		return null;
	}

	ChestInfo GetChest(CHEST_TYPES type)
	{
		for (int i = 0; i < chests.Count; i++)
		{
			if (chests[i].type.Equals(type))
			{
				return chests[i];
			}
		}
		return null;
	}
}
