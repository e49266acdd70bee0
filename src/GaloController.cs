/*
 * Drives an enemy that carries a throwable object and follows a path. When it reaches a path's
 * finish waypoint it can stop, enter the throw state or finish. Separately, PrepareToThrowAttack
 * waits a random delay and then switches to THROWING_ATTACK. AttackThrow releases the thrown copy
 * and hides the held one. ChangeState saves the previous state, runs any per-state side effects
 * and forwards each accepted state to the animation controller. Awake must run before AttackThrow,
 * because it sets up both objects.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GaloController : EnemyController
{
    [Header("Throwable Objects")]
    public GameObject staticThrowable;
    public GameObject throwable;

    protected override void Awake()
    {
        base.Awake();

        // Starts with the held copy visible and the flying copy hidden; AttackThrow later swaps
        // them.
        staticThrowable.SetActive(true);
        throwable.SetActive(false);
        // Tags the thrown object with this enemy's type, taken from the base class.
        throwable.GetComponent<ThrowableObject>().enemyType = type;
    }

    public override void ChangeState(ENEMY_STATE state)
    {
        // Only a DEAD current state blocks changes. currentState is assigned below, so the first
        // DEAD request is still processed and every later request is ignored.
        if (!currentState.Equals(ENEMY_STATE.DEAD))
        {
            // previousState is saved first so the HIT case can tell whether the hit interrupted a
            // barricade wait.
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
                    if (waitForAttackCoroutine != null)
                        StopCoroutine(waitForAttackCoroutine);

                    DeactiveEnemy();

                    break;
                case ENEMY_STATE.IN_BARRICADE:

                    hasBarricade = true;
                    waitForAttackCoroutine = StartCoroutine(WaitForAttackBarricade());

                    break;
                case ENEMY_STATE.EXIT_BARRICADE:

                    hasBarricade = false;
                    // The nested call sets previousState to EXIT_BARRICADE and sends MOVING to the
                    // animator. After it returns, the final animator call still sends
                    // EXIT_BARRICADE, while currentState stays MOVING.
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
        // Waypoint handling is skipped entirely while the player character is dead.
        if (!LevelSettings.instance.characterController.IsDead())
        {
            // Only the path's finish waypoint triggers anything. MOVING or any unlisted exit state
            // leaves the state unchanged, but the next waypoint is still fetched.
            if (wp.transform.Equals(pathEnemyInfo.wpFinish))
            {
                //Handles Exit points to enemy's pathExit
                if (!wp.exitState.Equals(ENEMY_STATE.MOVING))
                {
                    if (wp.exitState.Equals(ENEMY_STATE.STOP))
                    {
                        ChangeState(ENEMY_STATE.STOP);
                    }
                    else if (wp.exitState.Equals(ENEMY_STATE.THROW))
                    {
                        ChangeState(ENEMY_STATE.THROW);
                    }
                    else if (wp.exitState.Equals(ENEMY_STATE.FINISH))
                    {
                        ChangeState(ENEMY_STATE.FINISH);
                    }
                }
                // pathEnemyInfo is passed by reference, so the path can replace the enemy's
                // waypoint data in place.
                selectedPath.GetNewWayPoint(ref pathEnemyInfo);
            }
        }
    }

    public override void PrepareToThrowAttack()
    {
        // Random.Range with floats includes both ends, so the wait lasts 1 to 2 seconds, for
        // example 1.4 s before THROWING_ATTACK.
        float randomNumber = UnityEngine.Random.Range(1f, 2f);
        StartCoroutine(WaitToThrowAttack(randomNumber));
    }

    protected override IEnumerator WaitToThrowAttack(float delay)
    {
        yield return new WaitForSeconds(delay);
        // If the enemy died during the wait, the DEAD guard in ChangeState ignores this request.
        ThrowAttack();
    }

    protected override void ThrowAttack()
    {
        ChangeState(ENEMY_STATE.THROWING_ATTACK);
    }

    public override void AttackThrow()
    {
        if (!LevelSettings.instance.characterController.IsDead())
        {//Check if character is alive and ready
            // The throw tutorial is started only while it is not yet done and the tutorial manager
            // sits at COMPLETED or DISABLED.
            if (GameManager.instance.tutorialThrowDone == false)
            {
                if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.COMPLETED) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.DISABLED))
                {
                    TutorialManager.instance.StartThrowTutorial(throwable);
                }
            }

            // Unparenting lets the thrown object move in world space, independently of the enemy's
            // transform.
            throwable.transform.parent = null;
            throwable.SetActive(true);
            staticThrowable.SetActive(false);

            ChangeState(ENEMY_STATE.MOVING);
        }
    }
}
