/*
 * Heavy gladiator's controller: base states, no throw, and a special move that picks between the
 * shared special clip and a laugh at even odds. Its barricade hit time is set to 0.6 s.
 */
using UnityEngine;

public class GladiadorPesadoAnimationController : EnemyAnimationController {

	[Header ("Gladiador Pesado Animations")]
	public AnimationClip risa;

	private string risaAnim = "Risa_Gladiador_Pesado";


	private void Awake(){
		base.Awake();

		GetAnimations();

		// Only the event object changes here; the copy that base.Awake put on the clip keeps 1 s
		// until BarricadeAttack clears it and WaitForAddEvent adds the event back at 0.6 s.
		barricadeEvent.time = 0.6f;
	}

	protected void GetAnimations(){
		risaAnim = risa.name;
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
		// The throw states only record the state here.
		case ENEMY_STATE.THROW:
			break;
		case ENEMY_STATE.THROWING_ATTACK:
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

		// Integer Range(0, 2) returns 0 or 1, so each clip has half the chance: 0 plays the
		// special and 1 the laugh.
		if (UnityEngine.Random.Range (0, 2) < 1){
			LaunchAnimation (specialAnim);
		}
		else{
			LaunchAnimation (risaAnim);
		}
		
		// Whichever clip played, the living-or-dead check decides between MOVING and another
		// SPECIAL_MOVE request once it ends.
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
