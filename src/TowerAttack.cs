using UnityEngine;

/// <summary>
/// The attack of a tower: the damage each of its shots does.
/// </summary>
public class TowerAttack : MonoBehaviour
{
	public Damage damage;
}
