using UnityEngine;

/// <summary>
/// A bracer skill that steals from the enemies; each enemy answers OnStoleFromEnemy.
/// </summary>
public class SkillStoleFromEnemy : MonoBehaviour
{
	public delegate void StoleFromEnemyEvent();
	/// <summary>
	/// Static, so subscribers hear it from any instance of the skill.
	/// </summary>
	public static event StoleFromEnemyEvent OnStoleFromEnemy;
}
