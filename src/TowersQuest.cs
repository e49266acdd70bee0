/*
 * Picks a random entry of UserManager's towers list as the counted element.
 */
using UnityEngine;

public class TowersQuest : ItemQuest
{
    public override void StartQuest()
    {
        base.StartQuest();
        itemType = UserManager.instance.towers[Random.Range(0, UserManager.instance.towers.Count)].type;
    }
}
