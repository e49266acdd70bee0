/*
 * Picks a random entry of UserManager's bracers list as the counted element.
 */
using UnityEngine;

public class BracersQuest : ItemQuest
{
    public override void StartQuest()
    {
        base.StartQuest();
        itemType = UserManager.instance.bracers[Random.Range(0, UserManager.instance.bracers.Count)].type;
    }
}
