using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A barricade on the enemies' way. An enemy that comes within radius of it stops there and
/// attacks it; once its health is gone it falls and the enemies held there walk on.
/// </summary>
public class BarricadeLogic : MonoBehaviour
{
	public int health = 100;
	public float radius = 1f;

	List<EnemyController> enemiesIn = new List<EnemyController>();

	void Update()
	{
		List<EnemyController> enemies = LevelSettings.instance.stageInfo.enemies;
		for (int i = 0; i < enemies.Count; i++)
		{
			EnemyController enemy = enemies[i];
			// Each enemy is taken in at most once. Inactive or dead enemies are ignored, and the
			// distance is measured in 3D.
			if (!enemiesIn.Contains(enemy) && enemy.gameObject.activeInHierarchy && !enemy.IsDead() && (enemy.transform.position - transform.position).magnitude <= radius)
			{
				enemiesIn.Add(enemy);
				enemy.EnterInBarricade(this);
			}
		}
	}

	public void GetDamage(int damage)
	{
		health -= damage;
		Utils.Log("Barricade damaged: " + damage + " health: " + health);
		if (health <= 0)
		{
			// Health is clamped at zero so it never reads below that after the fall.
			health = 0;
			foreach (EnemyController enemy in enemiesIn)
			{
				// A held enemy that has been destroyed compares equal to null, so it is skipped.
				if (enemy != null && !enemy.IsDead())
				{
					enemy.ExitFromBarricade(this);
				}
			}
			enemiesIn.Clear();
			Destroy(gameObject);
		}
	}
}
