/*
 * Plays one enemy's legacy Animation clips for the states its EnemyController sets, and adds a
 * ThrowAttack event at 3 s to the enemy's own copy of the throw clip. ChangeState saves the
 * previous state and crossfades a clip. Timed transitions go back through the controller once
 * WaitForAnimationEnd sees playback stop. A throw is THROW, where the controller prepares, then
 * THROWING_ATTACK, whose event calls AttackThrow.
 */
using UnityEngine;

public class AsesinoAnimationController : EnemyAnimationController {

	[Header ("Asesino Animations")]
	public AnimationClip ataqueAsesino;

	private string ataqueAsesinoAnim = "Ataque_Galo";

	
	/// <summary>
	/// base.Awake must run first: it sets enemyAnim, which the throw clip lookup below reads.
	/// </summary>
	private void Awake(){
		base.Awake();
		
		GetAnimations();

		AnimationEvent throwAttackEvent = new AnimationEvent();
		throwAttackEvent.functionName = "ThrowAttack";
		throwAttackEvent.time = 3;
		// The event goes on this enemy's own copy of the shared clip asset, so it is there once.
		enemyAnim.AddClip(Instantiate(enemyAnim[ataqueAsesinoAnim].clip), ataqueAsesinoAnim);
		enemyAnim[ataqueAsesinoAnim].clip.AddEvent (throwAttackEvent);
	}
	
	
	
	protected void GetAnimations(){
		ataqueAsesinoAnim = ataqueAsesino.name;
	}
	
	public override void ChangeState(ENEMY_STATE state){
		previousState = currentState;
		currentState = state;
		
		switch(state){
		case ENEMY_STATE.IDDLE:
			LaunchAnimation (idleAnim);
			break;
		case ENEMY_STATE.STOP:
			LaunchAnimation (idleAnim);
			// STOP shows idle and moves straight on to SPECIAL_MOVE, leaving previousState STOP
			// and currentState SPECIAL_MOVE.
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
			LaunchAnimation (ataqueAsesinoAnim);
			break;
		case ENEMY_STATE.HIT:
			LaunchDamageAnimation();
			// Only the first hit of a chain saves a return state and starts a wait; for MOVING,
			// HIT, HIT the saved state stays MOVING and one callback restores it.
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
