/*
 * Keeps one persistent set of three active quests, each wrapped in a QuestState that records
 * completion and claiming. Game events such as arrow, bow and tower deaths or bracer use go
 * through the Cast methods to uncompleted quests of the matching type. Quests report back through
 * CompleteQuest, and the quest panel is refreshed after changes. GiveReward pays each QuestState's
 * reward once.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    public enum QUEST_TYPES
    {
        ARROWS,
        BOWS,
        TOWERS,
        BRACERS
    }
    public enum REWARD_TYPES
    {
        GOLD,
        GEMS
    }

    public AllQuestsQuest allQuests;
    public List<Quest> quests;
    public List<QuestState> activeQuests;
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static QuestManager instance;

    public class QuestState
    {
        public Quest quest;
        public bool completed;
        public bool claimed;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Quests are instantiated as children of this transform, so they survive scene loads
            // along with it.
            DontDestroyOnLoad(this.gameObject);
            activeQuests = new List<QuestState>();
            // ResetQuests needs activeQuests created first, and it also dereferences allQuests and
            // the GUIManagerMenu instance.
            ResetQuests();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void ResetQuests()
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            activeQuests[i].quest.DestroyQuest();
        }
        activeQuests.Clear();
        allQuests.quests.Clear();
        // With activeQuests just cleared, each call sees index equal to Count and takes the append
        // branch, so activeQuests[i] exists when it is added to allQuests.
        for (int i = 0; i < 3; i++)
        {
            GenerateNewQuest(i);
            allQuests.quests.Add(activeQuests[i]);
        }
        GUIManagerMenu.instance.questPanelScript.UpdateInfo();
    }

    public void GenerateNewQuest(int index)
    {
        if (index >= activeQuests.Count)
        {
            QuestState newQuest = new QuestState();

            newQuest.quest = Instantiate(quests[Random.Range(0, quests.Count)], transform);
            newQuest.completed = false;
            newQuest.claimed = false;
            newQuest.quest.StartQuest();
            activeQuests.Add(newQuest);
        }
        else
        {
            // The existing QuestState is reused rather than replaced, so the same object held in
            // allQuests.quests sees the new quest and reset flags.
            RemoveQuest(index);
            activeQuests[index].quest = Instantiate(quests[Random.Range(0, quests.Count)], transform);
            activeQuests[index].completed = false;
            activeQuests[index].claimed = false;
            activeQuests[index].quest.StartQuest();
        }
    }

    public void RemoveQuest(int index)
    {
        activeQuests[index].quest.DestroyQuest();
    }

    public void ChangeQuest(int index)
    {
        GenerateNewQuest(index);
        GUIManagerMenu.instance.questPanelScript.UpdateInfo();
    }

    public void CompleteQuest(Quest quest)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            // Matches by reference to the Quest instance, so only the quest that called in is
            // flagged.
            if(quest == activeQuests[i].quest)
            {
                activeQuests[i].completed = true;
                GUIManagerMenu.instance.questPanelScript.UpdateInfo();
            }
        }
    }

    public void ClaimReward(int index)
    {
        GiveReward(index);
    }

    /// <summary>
    /// A reward already claimed is not given again.
    /// </summary>
    public void GiveReward(int index)
    {
        if (activeQuests[index].claimed)
        {
            return;
        }
        // The flag lives on the QuestState and is reset only when GenerateNewQuest puts a new
        // quest in that slot.
        activeQuests[index].claimed = true;
        switch (activeQuests[index].quest.rewardType)
        {
            case REWARD_TYPES.GOLD:
                UserManager.instance.ModifyGold(activeQuests[index].quest.rewardAmount);
                break;
            case REWARD_TYPES.GEMS:
                UserManager.instance.ModifyGems(activeQuests[index].quest.rewardAmount);
                break;
        }
    }

    public void CastDeadArrow(ELEMENT_TYPE arrow)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            // Completed quests are skipped; ItemQuest subclasses also drop events whose element
            // differs from their itemType.
            if(!activeQuests[i].completed && activeQuests[i].quest.questType.Equals(QUEST_TYPES.ARROWS))
            {
                activeQuests[i].quest.AddProgression(1, arrow);
            }
        }
    }

    public void CastDeadBow(ELEMENT_TYPE bow)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            if (!activeQuests[i].completed && activeQuests[i].quest.questType.Equals(QUEST_TYPES.BOWS))
            {
                activeQuests[i].quest.AddProgression(1, bow);
            }
        }
    }

    public void CastDeadTower(ELEMENT_TYPE tower)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            if (!activeQuests[i].completed && activeQuests[i].quest.questType.Equals(QUEST_TYPES.TOWERS))
            {
                activeQuests[i].quest.AddProgression(1, tower);
            }
        }
    }

    public void CastUseBracer(ELEMENT_TYPE bracer)
    {
        for (int i = 0; i < activeQuests.Count; i++)
        {
            if (!activeQuests[i].completed && activeQuests[i].quest.questType.Equals(QUEST_TYPES.BRACERS))
            {
                activeQuests[i].quest.AddProgression(1, bracer);
            }
        }
    }
}
