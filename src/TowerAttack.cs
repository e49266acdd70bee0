using UnityEngine;

/// <summary>
/// The attack of a tower: in the action phase, rate times a second, it hits the nearest living
/// enemy within range with its damage, credited to the tower's type.
/// </summary>
public class TowerAttack : MonoBehaviour
{
	public Damage damage;
	public float range = 6f;
	public float rate = 1f;

	float nextShot;

	void Update()
	{
		StageInfo stage = LevelSettings.instance.stageInfo;
		if (stage.IsConstruction() || Time.time < nextShot)
		{
			return;
		}

		EnemyController target = null;
		// Starting from range leaves out farther enemies. Because the test is <=, a tie goes to
		// the later enemy in the list.
		float nearest = range;
		foreach (EnemyController enemy in stage.enemies)
		{
			float distance = (enemy.transform.position - transform.position).magnitude;
			if (enemy.gameObject.activeInHierarchy && !enemy.IsDead() && distance <= nearest)
			{
				target = enemy;
				nearest = distance;
			}
		}
		if (target != null)
		{
			// The cooldown starts only when a shot lands, so with no target the tower looks again
			// next frame. For example, rate 2 gives one shot every 0.5 s.
			nextShot = Time.time + 1f / rate;
			target.GetDamageNormal(damage, GetComponent<Towers>().type);
		}
	}
}
