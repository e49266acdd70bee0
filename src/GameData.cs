using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress as saved in JSON: the map's levels, the unlocked elements and the
/// user's wallet and equipment. ClearData and UpdateData rebuild it from the live game.
/// </summary>
[Serializable]
public class GameData
{
	[Serializable]
	public class LevelInfo
	{
		public LevelManager.LevelInfoData levelInfoData;
		public GachaManager.CHEST_TYPES chestType;
		public LevelManager.CHEST_STATE chestState;
		public LevelManager.ItemLevels itemsReward;
	}

	[Serializable]
	public class ElementsStack
	{
		public List<ElementsStore.ElementInfo> elements = new List<ElementsStore.ElementInfo>();
	}

	[Serializable]
	public class UserInfo
	{
		public int gold;
		public int gems;
		public int selectedBow;
		public int selectedBracer;
		public List<int> arrowsAmount = new List<int>();
	}

	public List<LevelInfo> levelsData = new List<LevelInfo>();
	public ElementsStack elementsStore = new ElementsStack();
	public UserInfo userInfo = new UserInfo();

	/// <summary>
	/// UpdateData only appends to levelsData, so without this first a second save would list every
	/// level twice.
	/// </summary>
	public void ClearData()
	{
		levelsData.Clear();
		elementsStore.elements.Clear();
		userInfo.arrowsAmount.Clear();
	}

	/// <summary>
	/// Takes the levels from the map (a level's chest state is its map chest's), the element
	/// states from the store and the user's values.
	/// </summary>
	public void UpdateData()
	{
		List<LevelManager.LevelInfo> levels = LevelManager.instance.levels;

		for (int i = 0; i < levels.Count; i++)
		{
			LevelInfo level = new LevelInfo();
			level.levelInfoData = levels[i].levelInfoData;
			level.chestType = levels[i].chestType;
			// The chest is read by the level's own index, so chests needs an entry for every
			// level.
			level.chestState = LevelManager.instance.chests[i].state;
			level.itemsReward = levels[i].itemsReward;
			levelsData.Add(level);
		}

		ElementsStore.instance.SaveElements(elementsStore);
		UserManager.instance.SaveUser(userInfo);
	}
}
