/*
 * Receives animation events on its object and forwards each to the set EnemyAnimationController.
 */
using UnityEngine;

public class EnemyAnimationListener : MonoBehaviour{
	public EnemyAnimationController enemyAnimation;

	public void ThrowAttack(){
		enemyAnimation.ThrowAttack();
	}

	public void BarricadeAttack(){
		enemyAnimation.BarricadeAttack();
	}
}
