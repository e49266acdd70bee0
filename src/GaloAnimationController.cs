/*
 * Maps Galo's states to clips and turns them into timed calls on its EnemyController. Throwing is
 * two states: THROW idles while the controller prepares, then THROWING_ATTACK plays the throw
 * clip, whose ThrowAttack event at 4.3 s calls AttackThrow. Hits, death and the special move wait
 * for playback to stop before telling the controller what comes next.
 */
using UnityEngine;

public class GaloAnimationController : EnemyAnimationController {

	[Header ("Galo Animations")]
	public AnimationClip ataqueGalo;

	private string ataqueGaloAnim = "Ataque_Galo";


	/// <summary>
	/// base.Awake must run first: it sets enemyAnim, which the throw clip lookup below reads.
	/// </summary>
	private void Awake(){
		base.Awake();

		GetAnimations();

		AnimationEvent throwAttackEvent = new AnimationEvent();
		throwAttackEvent.functionName = "ThrowAttack";
		throwAttackEvent.time = 4.3f; // tarda en llegar la piedra tanto
		// On this enemy's own copy of the shared clip asset, so the event is there once.
		enemyAnim.AddClip(Instantiate(enemyAnim[ataqueGaloAnim].clip), ataqueGaloAnim);
		enemyAnim[ataqueGaloAnim].clip.AddEvent (throwAttackEvent);
	}
		
		
	
	protected void GetAnimations(){
		ataqueGaloAnim = ataqueGalo.name;
	}

	public override void ChangeState(ENEMY_STATE state){
		previousState = currentState;
		currentState = state;

		switch(state){
		case ENEMY_STATE.IDDLE:
			LaunchAnimation(idleAnim);
			break;
		case ENEMY_STATE.STOP:
			LaunchAnimation (idleAnim);
			ChangeState(ENEMY_STATE.SPECIAL_MOVE);
			break;
		case ENEMY_STATE.MOVING:
			LaunchAnimation (walkAnim);
			break;
		case ENEMY_STATE.SPECIAL_MOVE:
			ChooseSpecialMove();
			break;
		case ENEMY_STATE.THROW:
			LaunchAnimation (idleAnim);
			enemyController.PrepareToThrowAttack();
			break;
		case ENEMY_STATE.THROWING_ATTACK:
			LaunchAnimation (ataqueGaloAnim);
			break;
		case ENEMY_STATE.HIT:
			LaunchDamageAnimation();
			if (!previousState.Equals (ENEMY_STATE.HIT)){
				previousHitState = previousState;
				StartCoroutine(WaitForAnimationEnd(enemyAnim,
					() =>
					{
						 enemyController.ChangeState(previousHitState);
					})
				);
			}
			break;
		case ENEMY_STATE.STUN:
			LaunchAnimation (stunAnim);
			break;
		// StopAllCoroutines drops pending waits, such as the return from a hit, so only KillEnemy
		// follows the death clip.
		case ENEMY_STATE.DEAD:
			StopAllCoroutines();
			LaunchDeadAnimation();
			StartCoroutine(WaitForAnimationEnd(enemyAnim,
				() =>
				{
					enemyController.KillEnemy();
				})
			);
			break;
		case ENEMY_STATE.IN_BARRICADE:
			LaunchAnimation (idleAnim);
			break;
		case ENEMY_STATE.EXIT_BARRICADE:
			if (previousState.Equals (ENEMY_STATE.ATTACK_BARRICADE)){
				StopAllCoroutines();
			}
			break;
		case ENEMY_STATE.ATTACK_BARRICADE:
			Utils.Log ("Animation State ATTACK_BARRICADE");
			LaunchAnimation (attackAnim);
			break;
		}
	}
	
	protected override void ChooseSpecialMove(){
		LaunchAnimation (specialAnim);
		
		// Checked when the special starts: a living character leads to MOVING after the clip, and
		// a dead one leads to another SPECIAL_MOVE request, which repeats the special.
		if (!LevelSettings.instance.characterController.IsDead()){
			StartCoroutine(WaitForAnimationEnd(enemyAnim,
				() =>
				{
					enemyController.ChangeState(ENEMY_STATE.MOVING);
				})
			);
		}
		else{
			StartCoroutine(WaitForAnimationEnd(enemyAnim,
				() =>
				{
					enemyController.ChangeState(ENEMY_STATE.SPECIAL_MOVE);
				})
			);
		}
	}

}
