/*
 * Controls a medium gladiator's clips with the base state pattern plus a throw attack and a spear
 * attack. Its Awake moves the barricade hit to 1.2 s. It also adds a ThrowAttack event at 3.8 s to
 * its own copy of the gladiator attack clip, which plays in THROWING_ATTACK after THROW lets the
 * controller prepare. At a barricade, the controller's throwableThrowed flag picks the plain
 * attack when set and the spear attack otherwise.
 */
using UnityEngine;

public class GladiadorMedianoAnimationController : EnemyAnimationController {

	[Header ("Gladiador Mediano Animations")]
	public AnimationClip ataqueGladiador;
	public AnimationClip ataqueConLanza;

	private string ataqueGladiadorAnim = "Ataque_Gladiador";
	private string ataqueConLanzaAnim = "Ataque_Con_Lanza";


	private void Awake(){
		base.Awake();

		GetAnimations();

		// The barricade event fires at 1.2 s. The clip keeps a copy of the event that base.Awake
		// added at 1 s, so this enemy's own attack clip gets the event again at the new time.
		barricadeEvent.time = 1.2f;
		enemyAnim[attackAnim].clip.events = null;
		enemyAnim[attackAnim].clip.AddEvent (barricadeEvent);

		AnimationEvent throwAttackEvent = new AnimationEvent();
		throwAttackEvent.functionName = "ThrowAttack";
		// ThrowAttack fires 3.8 s into the clip and reaches the controller's AttackThrow through
		// the base ThrowAttack.
		throwAttackEvent.time = 3.8f;
		// On this enemy's own copy of the shared clip asset, so the event is there once.
		enemyAnim.AddClip(Instantiate(enemyAnim[ataqueGladiadorAnim].clip), ataqueGladiadorAnim);
		enemyAnim[ataqueGladiadorAnim].clip.AddEvent (throwAttackEvent);


	}

	

	protected void GetAnimations(){
		ataqueGladiadorAnim = ataqueGladiador.name;
		ataqueConLanzaAnim = ataqueConLanza.name;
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
			LaunchAnimation (ataqueGladiadorAnim);
			break;
		case ENEMY_STATE.HIT:
			LaunchDamageAnimation();
			// A hit during a hit only relaunches a damage clip; the single pending callback
			// restores the state saved by the first hit.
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
			// Leaving from ATTACK_BARRICADE stops every coroutine this component started, so no
			// earlier wait's callback runs afterwards.
			if (previousState.Equals (ENEMY_STATE.ATTACK_BARRICADE)){
				StopAllCoroutines();
			}
			break;
		case ENEMY_STATE.ATTACK_BARRICADE:
			Utils.Log ("Animation State ATTACK_BARRICADE");
			if (enemyController.throwableThrowed)
				LaunchAnimation (attackAnim);
			else
				LaunchAnimation (ataqueConLanzaAnim);
			break;
		}
	}
	
	protected override void ChooseSpecialMove(){
		LaunchAnimation (specialAnim);
		
		// After the special clip ends the enemy walks on, unless the character was dead when it
		// began, in which case it asks for SPECIAL_MOVE again.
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
