using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A waypoint that ends a stretch of a path. exitState says what an enemy does on reaching it
/// (MOVING, STOP, THROW, FINISH or TUTORIAL_FROZEN) and nextWayPoints is the stretch the enemy
/// walks next (empty at the end of the path).
/// </summary>
public class WayPointLogic : MonoBehaviour
{
	public ENEMY_STATE exitState = ENEMY_STATE.MOVING;
	public Transform[] nextWayPoints;

	/// <summary>
	/// An enemy has reached this waypoint when it is at the end of a stretch that finishes here.
	/// </summary>
	void Update()
	{
		List<EnemyController> enemies = LevelSettings.instance.stageInfo.enemies;
		for (int i = 0; i < enemies.Count; i++)
		{
			EnemyController enemy = enemies[i];
			// step >= 1 means the enemy is at the end of the stretch. Inactive and dead enemies
			// are skipped, and every waypoint checks every enemy each frame.
			if (enemy.gameObject.activeInHierarchy && !enemy.IsDead() && enemy.pathEnemyInfo.wpFinish == transform && enemy.pathEnemyInfo.step >= 1f)
			{
				enemy.ChangeWayPoint(this);
			}
		}
	}
}
