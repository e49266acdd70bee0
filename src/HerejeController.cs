/*
 * Makes a path-following enemy that explodes when it takes fire damage. Awake builds a physics
 * layer mask from four hit layers. OnEnable builds the explosion damage from the enemy's current
 * level. On fire damage, ApplyDamage plays effects, damages each other enemy within 2 units once,
 * and then kills this enemy. State and waypoint handling follow the common pattern: save the
 * previous state, run the case's side effects and update the animator.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Herejes (enemigo verde)
/// Explots 
/// </summary>
public class HerejeController : EnemyController
{
    /// <summary>
    /// Layer indices of the four hit layers, used only to build hittableLayersMask in Awake.
    /// </summary>
    protected int[] hittableLayers;
    protected int hittableLayersMask;

    /// <summary>
    /// Result of the last overlap query, reused by each explosion.
    /// </summary>
    protected Collider[] objectsInRange;
    /// <summary>
    /// Enemies already damaged by the current explosion. It is emptied after each blast so the next
    /// one starts fresh.
    /// </summary>
    protected List<EnemyController> hittedEnemies = new List<EnemyController>();

    [Header("Hereje Settings")]
    public int[] explosionDamageLevel;//Damage will depend on enemý's level

    //Explosion damage
    private Damage explosionDamage;

    protected override void Awake()
    {
        base.Awake();

        hittedEnemies = new List<EnemyController>();

        // Each named layer contributes one bit to the mask; a layer index of 8, for example, adds
        // 1 << 8 = 256.
        hittableLayers = new int[4];
        hittableLayers[0] = LayerMask.NameToLayer("HitNormal");
        hittableLayers[1] = LayerMask.NameToLayer("HitCritical");
        hittableLayers[2] = LayerMask.NameToLayer("HitHalf");
        hittableLayers[3] = LayerMask.NameToLayer("HitShield");

        foreach (int layer in hittableLayers)
            hittableLayersMask |= (1 << layer);
    }

    /// <summary>
    /// on enableo unity method
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        // The damage object is rebuilt on each enable, so it reflects the level in effect at that
        // moment.
        explosionDamage = new Damage();
        explosionDamage.originDamage = Damage.ORIGIN_DAMAGE.OTHER;
        explosionDamage.damageType = Damage.DAMAGE_TYPE.NORMAL;
        // The array already holds ints, so the rounding leaves the value unchanged.
        explosionDamage.damage = Mathf.RoundToInt(explosionDamageLevel[(int)level]);//Damage will depend on enemý's level
    }

    public override void ChangeState(ENEMY_STATE state)
    {
        // State changes are ignored once IsDead() reports true.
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
                    // The nested call leaves currentState at MOVING. The animator gets MOVING
                    // first and EXIT_BARRICADE last.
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
            // Only the path's finish waypoint triggers a reaction. Unlisted exit states change
            // nothing, yet the next waypoint is always requested.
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

    protected override void ApplyDamage(Damage d, ELEMENT_TYPE type)
    {
        // Normal damage handling runs first. Only fire damage adds the explosion.
        base.ApplyDamage(d, type);
        if(d.damageType.Equals(Damage.DAMAGE_TYPE.FIRE))
        {
            fxManager.PlayOneShot(FX_TYPE.SKULL_EXPLODE_SMALL, this.transform.position);
            fxManager.PlayDuringTime(FX_TYPE.FIRE_EXPLODE_HEREJE, this.transform.position,3f);
            // The blast is applied before this enemy is killed.
            ExplodeEnemy();
            KillEnemy();
        }
    }

    private void ExplodeEnemy(float radius = 2f)
    {
        Utils.Log("ExplodeHereje");
        //Overlap Sphere
        objectsInRange = Physics.OverlapSphere(this.transform.position, radius, hittableLayersMask);
        EnemyController ec = null;

        foreach (Collider col in objectsInRange)
        {
            // The controller is looked up on each collider's root object, so colliders in the same
            // hierarchy resolve to one enemy.
            ec = col.transform.root.GetComponent<EnemyController>();
            // An enemy with several colliders in range, for example both normal and critical hit
            // zones, is damaged only once.
            if (ec != null && ec != this && !hittedEnemies.Contains(ec))//Check if 1. it's an enemy 2. it's not myself 3.If enemy not in list
            {
                Utils.Log("Enemy Hitted By Hereje");
                hittedEnemies.Add(ec);
                ec.GetDamageNormal(explosionDamage);
            }
        }
        hittedEnemies.Clear();
    }
}
