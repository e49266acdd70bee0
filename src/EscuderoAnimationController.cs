/*
 * Escudero's variant plays its own idle and walk clips, uses the base attack, damage, stun and
 * death clips, and has no throw. Its special move is tied to the tutorial: reaching it at STEP4
 * moves the tutorial to STEP5, and in STEP5 the enemy returns to idle instead of asking the
 * controller for a new state.
 */
using UnityEngine;

public class EscuderoAnimationController : EnemyAnimationController {

	[Header ("Escudero Animations")]
	public AnimationClip idleEscudero;
	public AnimationClip amagoAtaqueEscudero;
	public AnimationClip walkEscudero;
	public AnimationClip rascarseMirarEscudero;
	public AnimationClip saludarRascarseEscudero;
	public AnimationClip tropiezoEscudero;

	private string iddleEscuderoAnim = "Iddle_Escudero";
	private string amagoAtaqueEscuderoAnim = "Amago_Ataque_Escudero";
	private string walkEscuderoAnim = "Ciclo_Caminar_Escudero";
	private string rascarseMirarEscuderoAnim = "Rascarse_Mirar_Escudero";
	private string saludarRascarseEscuderoAnim = "Saludar_Rascarse_Escudero";
	private string tropiezoEscuderoAnim = "Tropiezo_Escudero";


	private void Awake(){
		base.Awake();

		GetAnimations();
	}


	protected void GetAnimations(){
		iddleEscuderoAnim = idleEscudero.name;
		amagoAtaqueEscuderoAnim = amagoAtaqueEscudero.name;
		walkEscuderoAnim = walkEscudero.name;
		rascarseMirarEscuderoAnim = rascarseMirarEscudero.name;
		saludarRascarseEscuderoAnim = saludarRascarseEscudero.name;
		tropiezoEscuderoAnim = tropiezoEscudero.name;
	}

	public override void ChangeState(ENEMY_STATE state){
		previousState = currentState;
		currentState = state;

		switch(state){
		case ENEMY_STATE.IDDLE:
			LaunchAnimation(iddleEscuderoAnim);
			break;
		case ENEMY_STATE.STOP:
			LaunchAnimation(iddleEscuderoAnim);
			ChangeState(ENEMY_STATE.SPECIAL_MOVE);
			break;
		case ENEMY_STATE.MOVING:
			LaunchAnimation(walkEscuderoAnim);
			break;
		case ENEMY_STATE.SPECIAL_MOVE:
			ChooseSpecialMove();
			break;
		// THROW and THROWING_ATTACK only record the state; no clip changes.
		case ENEMY_STATE.THROW:
			break;
		case ENEMY_STATE.THROWING_ATTACK:
			break;
		case ENEMY_STATE.HIT:
			LaunchDamageAnimation();
			// Repeated hits keep the first saved state: MOVING, HIT, HIT restores MOVING when
			// playback stops.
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
			LaunchAnimation (iddleEscuderoAnim);
			break;
		// Leaving a barricade attack stops every coroutine here, so a pending callback from an
		// earlier wait never runs.
		case ENEMY_STATE.EXIT_BARRICADE:
			Utils.Log ("Animation State EXIT_BARRICADE");
			if (previousState.Equals (ENEMY_STATE.ATTACK_BARRICADE)){
				StopAllCoroutines();
			}
			break;
		case ENEMY_STATE.ATTACK_BARRICADE:
			Utils.Log ("Animation State ATTACK_BARRICADE");
			LaunchAnimation (attackAnim);
			break;
		// Like STOP, this shows idle and chains straight into SPECIAL_MOVE, so the state ends as
		// SPECIAL_MOVE with previousState TUTORIAL_FROZEN.
		case ENEMY_STATE.TUTORIAL_FROZEN:
			LaunchAnimation (iddleEscuderoAnim);
			ChangeState(ENEMY_STATE.SPECIAL_MOVE);
			break;
		}
	}

	protected override void ChooseSpecialMove(){
		float rand = Random.Range (0.0f, 1.0f);

		string an = string.Empty;
		an = specialAnim;
		LaunchAnimation(an);

		// The tutorial is advanced before the step check below, which reads currentStep afresh.
		if (TutorialManager.instance.currentStep.Equals (TutorialManager.TUTORIAL_STEPS.STEP4)){
			TutorialManager.instance.FinishStep();
			TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP5);
		}

		// In STEP5 the enemy goes back to idle after the special and stays in SPECIAL_MOVE;
		// otherwise a living character sends it MOVING and a dead one makes it request
		// SPECIAL_MOVE again.
		if (TutorialManager.instance.currentStep.Equals (TutorialManager.TUTORIAL_STEPS.STEP5)){
			StartCoroutine(WaitForAnimationEnd(enemyAnim,
				() =>
				{
					LaunchAnimation(iddleEscuderoAnim);
				})
			);
		}
		else{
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

}
