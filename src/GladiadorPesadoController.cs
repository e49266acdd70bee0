using UnityEngine;
using System;
/// <summary>
/// Gladiador Pesado Controller
/// </summary>
public class GladiadorPesadoController : EnemyController
{
    /// <summary>
    /// The visor absorbs qualifying critical hits until its health runs out. visorHealth alone
    /// decides HasVisor.
    /// </summary>
    [Header("Visor")]
    public int visorHealth;
    public VisorEject visorScript;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void ChangeState(ENEMY_STATE state)
    {
        // Once dead, every later change is ignored, including the animation update.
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
            if (visorScript != null && !d.damageType.Equals(sensibleToDamage))
            {			    //1. if enemy it's a visor
                //2. if the bullet is not sensible to visor
                if (HasVisor())
                {
                    // The visor takes such hits until its health runs out, then ejects. With
                    // visorHealth 30 and damage 10 it stays on with 20; once visorScript is null,
                    // later critical hits go to the base.
                    visorHealth -= d.damage;//Update damage
                    if (!HasVisor())
                    {
                        visorScript.Eject();
                        visorScript = null;
                    }
                }
            }
            else
            {
                base.GetDamageCritical(d, type);
            }
        }
    }

    public override bool HasVisor()
    {
        // The visor ejects when a hit leaves visorHealth at zero or below.
        return visorHealth > 0;
    }
}
