/*
 * Controls an armoured path-following enemy with a shield and a visor. Each piece absorbs its own
 * kind of hit before the base class is reached. Critical hits reduce visorHealth, and the visor is
 * ejected once that health reaches zero. The first qualifying shield hit breaks the shield. Both
 * damage paths also advance the tutorial from STEP7 to STEP8. Waypoint handling adds a tutorial
 * freeze, and deactivation also turns off the shield collider.
 */
using UnityEngine;
using System;

/// <summary>
/// Guerrero Medieval Controller 
/// </summary>
public class MedievalController : EnemyController
{
    [Header("Enemy Sounds")]
    public AudioClip damageShieldSound;
    public AudioClip brokenShieldSound;

    [Header("Shield")]
    public int shieldHealth;
    public EjectParts shieldEjectScript;
    /// <summary>
    /// Disabled in DeactiveEnemy so the shield takes no more hits after deactivation.
    /// </summary>
    public Collider shieldCollider;//Check wich is shield

    [Header("Visor")]
    public int visorHealth;
    public VisorEject visorScript;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void ChangeState(ENEMY_STATE state)
    {
        // State requests, including the animator update, are ignored once IsDead() reports true.
        if (!IsDead())
        {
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
                    // The nested call sets currentState to MOVING. The animator gets MOVING and
                    // then EXIT_BARRICADE.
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
        if (!LevelSettings.instance.characterController.IsDead())
        {
            // Only the finish waypoint triggers a reaction, and the next waypoint is requested
            // whatever the exit state.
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
                    else if (wp.exitState.Equals(ENEMY_STATE.TUTORIAL_FROZEN))
                    {
                        // The frozen exit stops the enemy only during tutorial steps 6 and 7. At
                        // any other step it keeps its current state.
                        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP6) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP7))
                        {
                            ChangeState(ENEMY_STATE.STOP);
                        }
                    }
                }
                selectedPath.GetNewWayPoint(ref pathEnemyInfo);
            }
        }
    }

    /// <summary>
    /// Get critical visor
    /// </summary>
    /// <param name="d"></param>
    /// <param name="type"></param>
    public override void GetDamageCritical(Damage d, ELEMENT_TYPE type)
    {
        Utils.Log("Get Damage Critical Visor");
        if (!IsDead())
        {

            // Critical hits of the sensible damage type, or those arriving after the visor is
            // gone, go to the base handler. With visorHealth 30, a 10-damage hit leaves 20 and the
            // visor stays on.
            if (visorScript != null && !d.damageType.Equals(sensibleToDamage))
            {			    //1. if enemy it's a visor
                //2. if the bullet is not sensible to visor
                if (HasVisor())
                {
                    visorHealth -= d.damage;//Update damage
                    if (!HasVisor())
                    {
                        visorScript.Eject();
                        // Clearing the reference sends later critical hits to the base handler.
                        visorScript = null;
                    }
                }
            }
            else
            {
                base.GetDamageCritical(d, type);
            }
        }
        //TUTORIAL triggers
        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP7))
        {
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP8);
        }
    }

    public override void GetDamageShield(Damage d, ELEMENT_TYPE type)
    {
        Utils.Log("Get Damage Shield");
        if (!IsDead())
        {
            if (shieldEjectScript != null)
            {			    //1. if enemy it's a shield
                if (HasShield())//2. if ejectScript not null
                {
                    // A single hit breaks the shield whatever health remains. Once the reference
                    // is cleared, later shield hits go to the base handler.
                    shieldHealth -= d.damage;
                    shieldEjectScript.EjectBroken(false);//Check if shield is broken
                    SoundManager.instance.PlayClip(brokenShieldSound, false);
                    shieldEjectScript = null;
                }
            }
            else
            {
                base.GetDamageShield(d, type);
            }
        }
        //TUTORIAL triggers
        if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP7))
        {
            TutorialManager.instance.FinishStep();
            TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP8);
        }
    }

    public override bool HasShield()
    {
        // A shield hit can leave this positive. After that, a null shieldEjectScript is what
        // routes hits to the base handler.
        return shieldHealth > 0;
    }

    public override bool HasVisor()
    {
        return visorHealth > 0;
    }

    protected override void DeactiveEnemy()
    {
        base.DeactiveEnemy();
        // Runs after the base deactivation so the shield collider stops registering hits.
        shieldCollider.enabled = false;
    }
}
