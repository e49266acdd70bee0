/*
 * Fills the quest panel from QuestManager. Row 0 of every UI list is the overall quest, showing
 * completed over total quests and a chest reward. Rows 1 and up mirror activeQuests shifted by
 * one, so row i shows activeQuests[i - 1]. Every UI list has to be at least as long as questNames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviour
{
    public Text timerText;
    public Sprite goldIcon;
    public Sprite gemsIcon;
    public Sprite freeChestIcon;
    public Sprite woodenChestIcon;
    public Sprite epicChestIcon;

    [Header("Quests")]
    public List<LocalizedAsset> questNames;
    public List<Text> fillTexts;
    public List<Image> fillAmounts;
    public List<Image> icons;
    public List<Text> amounts;
    public List<Button> buttons;

    public void UpdateInfo()
    {
        UpdateAllQuestInfo();

        // Starts at 1 because row 0 belongs to the overall quest; a claimed quest is skipped and
        // its row keeps what it showed before.
        for (int i = 1; i < questNames.Count; i++)
        {
            if (!QuestManager.instance.activeQuests[i - 1].claimed)
            {
                fillTexts[i].text = QuestManager.instance.activeQuests[i - 1].quest.progress + "/" + QuestManager.instance.activeQuests[i - 1].quest.target;
                // Casting both values to float gives a fraction: progress 3 of target 4 fills
                // 0.75, where integer division would give 0.
                fillAmounts[i].fillAmount = (float)QuestManager.instance.activeQuests[i - 1].quest.progress / (float)QuestManager.instance.activeQuests[i - 1].quest.target;

                // Only GOLD and GEMS pick an icon; any other reward type keeps the previous
                // sprite.
                switch (QuestManager.instance.activeQuests[i - 1].quest.rewardType)
                {
                    case QuestManager.REWARD_TYPES.GOLD:
                        icons[i].sprite = goldIcon;
                        break;
                    case QuestManager.REWARD_TYPES.GEMS:
                        icons[i].sprite = gemsIcon;
                        break;
                }

                amounts[i].text = QuestManager.instance.activeQuests[i - 1].quest.rewardAmount.ToString();

                if (QuestManager.instance.activeQuests[i - 1].completed)
                {
                    buttons[i].interactable = true;
                }
                else
                {
                    buttons[i].interactable = false;
                }
            }          
        }
    }

    /// <summary>
    /// The overall row counts completed quests out of all quests: 2 of 5 shows "2/5" and fills 0.4.
    /// </summary>
    private void UpdateAllQuestInfo()
    {
        fillTexts[0].text = QuestManager.instance.allQuests.GetCompletedQuests() + "/" + QuestManager.instance.allQuests.quests.Count;
        fillAmounts[0].fillAmount = (float)QuestManager.instance.allQuests.GetCompletedQuests() / (float)QuestManager.instance.allQuests.quests.Count;

        switch (QuestManager.instance.allQuests.chestReward)
        {
            case GachaManager.CHEST_TYPES.FREE_CHEST:
                icons[0].sprite = freeChestIcon;
                break;
            case GachaManager.CHEST_TYPES.WOODEN_CHEST:
                icons[0].sprite = woodenChestIcon;
                break;
            case GachaManager.CHEST_TYPES.EPIC_CHEST:
                icons[0].sprite = epicChestIcon;
                break;
        }

        // The chest reward has no amount, so its amount text is hidden.
        amounts[0].gameObject.SetActive(false);

        // The chest can be claimed only once every quest in allQuests is complete.
        if(QuestManager.instance.allQuests.GetCompletedQuests() >= QuestManager.instance.allQuests.quests.Count)
        {
            buttons[0].interactable = true;
        }
        else
        {
            buttons[0].interactable = false;
        }
    }
}
