/*
 * Tracks one quest: at start it rolls a gold or gems reward, then reads the target and reward
 * amount from the questProgression row indexed by the user's level. It counts progress until the
 * target is reached and reports completion to QuestManager. The element-type overload lets
 * subclasses filter progress before it reaches the counting overload.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest : MonoBehaviour
{
    public QuestManager.QUEST_TYPES questType;

    public List<QuestProgression> questProgression;

    /// <summary>
    /// This is the chance of a gems reward; because the check uses &lt;=, a roll of exactly 0.2
    /// also pays gems.
    /// </summary>
    private float gemsPerc = 0.2f;

    [HideInInspector]
    public int target;
    [HideInInspector]
    public QuestManager.REWARD_TYPES rewardType;
    [HideInInspector]
    public int rewardAmount;
    [HideInInspector]
    public int progress;
    [HideInInspector]
    public bool completed;

    [System.Serializable]
    public class QuestProgression
    {
        public int target;
        public int gold;
        public int gems;
    }

    public virtual void StartQuest()
    {
        if (Random.Range(0f, 1f) <= gemsPerc)
        {
            rewardType = QuestManager.REWARD_TYPES.GEMS;
            rewardAmount = questProgression[UserManager.instance.level].gems;
        }
        else
        {
            rewardType = QuestManager.REWARD_TYPES.GOLD;
            rewardAmount = questProgression[UserManager.instance.level].gold;
        }
        
        target = questProgression[UserManager.instance.level].target;
    }

    public virtual void AddProgression(int amount)
    {
        progress += amount;
        // Uses the target stored when the quest started, the one the panel shows, so a level change
        // mid-quest does not change when it completes.
        if (target <= progress)
        {
            // Overshoot is clamped, so progress never exceeds target, e.g. target 10, progress 9,
            // amount 3 gives 10.
            progress = target;
            completed = true;
            QuestManager.instance.CompleteQuest(this);
        }
    }

    public virtual void AddProgression(int amount, ELEMENT_TYPE type)
    {
        AddProgression(amount);
    }

    public void DestroyQuest()
    {
        Destroy(this.gameObject);
    }
}
