/*
 * Controls a path-following enemy that can stop or finish at its path's finish waypoint, depending
 * on that waypoint's exit state. ChangeState keeps the previous state, runs the side effects for
 * barricade, hit, death and finish, and passes each accepted state to the animation controller.
 */
using UnityEngine;
using System;

/// <summary>
/// Vikingo Grande controller
/// </summary>
public class VikingoGrandeController : EnemyController
{
    public override void ChangeState(ENEMY_STATE state)
    {
        // Every state request, including the animator update, is skipped once IsDead() reports
        // true.
        if (!IsDead())
        {
            // The HIT case reads this saved state to stop a barricade wait it interrupted.
            previousState = currentState;
            currentState = state;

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
                    if (previousState.Equals(ENEMY_STATE.IN_BARRICADE))
                    {
                        Utils.Log("Se Para el ataque");
                        StopCoroutine(waitForAttackCoroutine);
                    }

                    break;
                case ENEMY_STATE.STUN:

                    break;
                case ENEMY_STATE.DEAD:
                    DeactiveEnemy();

                    break;
                case ENEMY_STATE.IN_BARRICADE:

                    hasBarricade = true;
                    waitForAttackCoroutine = StartCoroutine(WaitForAttackBarricade());

                    break;
                case ENEMY_STATE.EXIT_BARRICADE:

                    hasBarricade = false;
                    // currentState ends as MOVING. The animator receives MOVING from the nested
                    // call and then EXIT_BARRICADE from this one.
                    ChangeState(ENEMY_STATE.MOVING);

                    break;
                case ENEMY_STATE.ATTACK_BARRICADE:

                    break;
                case ENEMY_STATE.FINISH:

                    FinishEnemy();
                    break;
            }
            animationController.ChangeState(state);
        }
    }

    public override void ChangeWayPoint(WayPointLogic wp)
    {
        // A dead player character suspends all waypoint reactions.
        if (!LevelSettings.instance.characterController.IsDead())
        {
            // Only the path's finish waypoint matters. Any exit state other than STOP or FINISH
            // leaves the state as is, but the next waypoint is still fetched.
            if (wp.transform.Equals(pathEnemyInfo.wpFinish))
            {
                //Handles Exit points to enemy's pathExit
                if (!wp.exitState.Equals(ENEMY_STATE.MOVING))
                {
                    if (wp.exitState.Equals(ENEMY_STATE.STOP))
                    {
                        ChangeState(ENEMY_STATE.STOP);
                    }
                    else if (wp.exitState.Equals(ENEMY_STATE.FINISH))
                    {
                        ChangeState(ENEMY_STATE.FINISH);
                    }
                }
                // The reference parameter lets the path update pathEnemyInfo directly.
                selectedPath.GetNewWayPoint(ref pathEnemyInfo);
            }
        }
    }
}
