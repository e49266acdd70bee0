/*
 * Gives one enemy type its per-state actions and its handling of the path's end waypoints.
 * ChangeState does the barricade bookkeeping, deactivation on DEAD and end-of-path handling, then
 * passes each accepted state to the animation controller.
 */
using System;
using UnityEngine;

public class EscuderoController : EnemyController
{
	public EscuderoController()
	{
	}

	public override void ChangeState(ENEMY_STATE state)
	{
		// After DEAD sets the dead flag, later state changes are ignored.
		if (!this.IsDead())
		{
			this.previousState = this.currentState;
			this.currentState = state;
			switch (state)
			{
			case ENEMY_STATE.IDDLE:
				break;
			case ENEMY_STATE.STOP:
				break;
			case ENEMY_STATE.MOVING:
				break;
			case ENEMY_STATE.SPECIAL_MOVE:
				break;
			case ENEMY_STATE.THROW:
				break;
			case ENEMY_STATE.THROWING_ATTACK:
				break;
			case ENEMY_STATE.HIT:
				// A hit during the barricade wait stops that wait coroutine so no attack follows.
				if (this.previousState.Equals(ENEMY_STATE.IN_BARRICADE))
				{
					Utils.Log("Se Para el ataque");
					base.StopCoroutine(this.waitForAttackCoroutine);
				}
				break;
			case ENEMY_STATE.STUN:
				break;
			case ENEMY_STATE.DEAD:
				this.DeactiveEnemy();
				break;
			case ENEMY_STATE.IN_BARRICADE:
				this.hasBarricade = true;
				this.waitForAttackCoroutine = base.StartCoroutine(this.WaitForAttackBarricade());
				break;
			case ENEMY_STATE.EXIT_BARRICADE:
				this.hasBarricade = false;
				// Leaving a barricade resumes walking at once by a nested state change.
				this.ChangeState(ENEMY_STATE.MOVING);
				break;
			case ENEMY_STATE.ATTACK_BARRICADE:
				break;
			case ENEMY_STATE.FINISH:
				this.FinishEnemy();
				break;
			case ENEMY_STATE.TUTORIAL_FROZEN:
				break;
			}
			this.animationController.ChangeState(state);
		}
	}

	public override void ChangeWayPoint(WayPointLogic wp)
	{
		// Only the waypoint ending the current segment counts, and only while the player is alive.
		if (!LevelSettings.instance.characterController.IsDead() && wp.transform.Equals(this.pathEnemyInfo.wpFinish))
		{
			if (!wp.exitState.Equals(ENEMY_STATE.MOVING))
			{
				if (wp.exitState.Equals(ENEMY_STATE.STOP))
				{
					this.ChangeState(ENEMY_STATE.STOP);
				}
				else if (wp.exitState.Equals(ENEMY_STATE.FINISH))
				{
					this.ChangeState(ENEMY_STATE.FINISH);
				}
				else if (wp.exitState.Equals(ENEMY_STATE.TUTORIAL_FROZEN))
				{
					// The tutorial stop applies only during steps 4 and 5; otherwise the enemy
					// walks on.
					if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP4) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP5))
					{
						this.ChangeState(ENEMY_STATE.STOP);
					}
				}
			}
			// Every matching waypoint then advances to the next one.
			this.selectedPath.GetNewWayPoint(ref this.pathEnemyInfo);
		}
	}
}
