using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The overall quest: it mirrors QuestManager's active quests and, once all of them are complete,
/// its claim button gives chestReward.
/// </summary>
public class AllQuestsQuest : MonoBehaviour
{
	public GachaManager.CHEST_TYPES chestReward;

	// Created here because QuestState is not serializable, so nothing else would create the list.
	public List<QuestManager.QuestState> quests = new List<QuestManager.QuestState>();

	public int GetCompletedQuests()
	{
		int completed = 0;
		// An empty list gives zero completed.
		for (int i = 0; i < quests.Count; i++)
		{
			if (quests[i].completed)
			{
				completed++;
			}
		}
		return completed;
	}

	/// <summary>
	/// Handler of the overall quest's claim button, which QuestPanel enables only when every quest
	/// is complete. The chest opens and a fresh set of quests replaces the finished one.
	/// </summary>
	public void ClaimReward()
	{
		GUIManagerMenu.instance.OpenChestPanel(chestReward);
		// The chest panel opens before the quests are reset, so the set being claimed is the one
		// rewarded.
		QuestManager.instance.ResetQuests();
	}
}
