/*
 * Quest that counts only progress whose element type equals itemType, which the shown subclasses
 * pick in StartQuest.
 */
using UnityEngine;

public class ItemQuest : Quest
{
    [HideInInspector]
    public ELEMENT_TYPE itemType;

    public override void StartQuest()
    {
        base.StartQuest();
    }

    public override void AddProgression(int amount, ELEMENT_TYPE type)
    {
        if (type == itemType)
        {
            base.AddProgression(amount, type);
        }
    }
}
