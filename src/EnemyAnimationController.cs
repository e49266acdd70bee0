/*
 * Base for per-enemy animation controllers: it caches the EnemyController and the Animation on the
 * "Model" child, maps each clip field to the state name it is played by, and offers helpers that
 * subclasses call from their ChangeState overrides. Damage and death clips are chosen from
 * controller fields, and WaitForAnimationEnd runs a callback once playback stops. The
 * BarricadeAttack event on the attack clip calls the controller once per swing, then clears itself
 * and comes back half a second later.
 */
using UnityEngine;
using System.Collections;

public class EnemyAnimationController : MonoBehaviour {

	protected EnemyController enemyController;
	protected Animation enemyAnim;
	public ENEMY_STATE currentState;
	protected ENEMY_STATE previousState;
	protected ENEMY_STATE previousHitState;

	[Header ("General Enemy Animations")]
	public AnimationClip idle;
	public AnimationClip walk;
	public AnimationClip attack;
	public AnimationClip damage1;
	public AnimationClip damage2;
	public AnimationClip damageCritic;
	public AnimationClip damageTower;
	public AnimationClip stun;
	public AnimationClip dead1;
	public AnimationClip dead2;
	public AnimationClip dead3;
	public AnimationClip special;
	public AnimationClip fatalityElectric;
	public AnimationClip fatalityFire;
	public AnimationClip fatalityIce;
	
	
	protected Coroutine waitForThrowCoroutine;
	protected AnimationEvent barricadeEvent;

	protected string idleAnim = "Iddle_General_Small";
	protected string walkAnim = "Ciclo_Caminar_General_Small";
	protected string attackAnim = "Ataque_01_General_Small";
	protected string damage1Anim = "Danios_01_General_Small";
	protected string damage2Anim = "Danios_02_General_Small";
	protected string damageCriticAnim = "Danios_Critico_General_Small";
	protected string damageTowerAnim = "Danio_Torre_General_Small";
	protected string stunAnim = "Iddle_Stun_General_Small";
	protected string dead1Anim = "Muerte_01_General_Small";
	protected string dead2Anim = "Muerte_02_General_Small";
	protected string dead3Anim = "Muerte_03_General_Small";
	protected string specialAnim = "Especial_General_Small";
	protected string fatalityElectricAnim = "Fatality_Electric_Small";
	protected string fatalityFireAnim = "Fatality_Fire_Small";
	protected string fatalityIceAnim = "Fatality_Ice_Small";


	/// <summary>
	/// Subclasses that define Awake call this first; every clip field must be assigned, since
	/// GetAnimations reads each name.
	/// </summary>
	protected void Awake(){
		enemyController = GetComponent<EnemyController>();
		enemyAnim = transform.Find("Model").GetComponent<Animation>();
		
		GetAnimations();

		barricadeEvent = new AnimationEvent();
		barricadeEvent.functionName = "BarricadeAttack";
		// A subclass may change this time after base.Awake: the clip keeps a copy of the event, so
		// the subclass adds it again, and WaitForAddEvent re-adds it with the new time.
		barricadeEvent.time = 1; 
		// Every enemy of a kind shares the clip asset, so each plays its own copy: the event is
		// added to it once here, and cleared and added again by this enemy's own hits.
		enemyAnim.AddClip(Instantiate(enemyAnim[attackAnim].clip), attackAnim);
		enemyAnim[attackAnim].clip.AddEvent (barricadeEvent);
	}

	protected void GetAnimations(){
		idleAnim = idle.name;
		walkAnim = walk.name;
		attackAnim = attack.name;
		damage1Anim = damage1.name;
		damage2Anim = damage2.name;
		damageCriticAnim = damageCritic.name;
		damageTowerAnim = damageTower.name;
		stunAnim = stun.name;
		dead1Anim = dead1.name;
		dead2Anim = dead2.name;
		dead3Anim = dead3.name;
		specialAnim = special.name;
		fatalityElectricAnim = fatalityElectric.name;
		fatalityFireAnim = fatalityFire.name;
		fatalityIceAnim = fatalityIce.name;
	}

	public virtual void ChangeState(ENEMY_STATE state){

	}
	
	/// <summary>
	/// Sets the state's speed on every call, so a clip slowed earlier plays at 1 unless asked
	/// otherwise, then blends to it over fadeLength seconds (0.3 by default).
	/// </summary>
	protected void LaunchAnimation(string an, float fadeLength = 0.3f, float speed = 1.0f){
		enemyAnim[an].speed = speed;
		enemyAnim.CrossFade(an,fadeLength);
	}

	protected void LaunchDamageAnimation(){
		string an = string.Empty;

		// The tower flag is consumed here: it is reset, so the next hit without it draws damage1
		// or damage2 at even odds.
		if (enemyController.damagedByTower){
			an = damageTowerAnim;
			enemyController.damagedByTower = false;
		}
		else{
			float rand = Random.Range(0.0f, 1.0f);
			
			if (rand < 0.5f){
				an = damage1Anim;
			}
			else{
				an = damage2Anim;
			}
		}

		LaunchAnimation(an);


	}

	protected void LaunchDeadAnimation(){
		string an = string.Empty;
		float rand = Random.Range(0.0f, 1.0f);
		// Fire, ice and electric killing damage pick the matching fatality; any other type splits
		// by rand, for example 0.2 gives dead1, 0.5 dead2 and 0.8 dead3.
		if (enemyController.deadDamage.damageType.Equals(Damage.DAMAGE_TYPE.FIRE)){
			an = fatalityFireAnim;
		}
		else if (enemyController.deadDamage.damageType.Equals(Damage.DAMAGE_TYPE.ICE)){
			an = fatalityIceAnim;
		}
		else if (enemyController.deadDamage.damageType.Equals(Damage.DAMAGE_TYPE.ELECTRIC)){
			an = fatalityElectricAnim;
		}
		else{
			if (rand < 0.33f){
				an = dead1Anim;
			}
			else if (rand >= 0.33f && rand < 0.66f){
				an = dead2Anim;
			}
			else{
				an = dead3Anim;
			}
		}
		
		LaunchAnimation(an);
	}

	/// <summary>
	/// Polls every 0.1 s while any clip on the component is playing, so the callback runs up to 0.1
	/// s after the end; a new clip started meanwhile extends the wait.
	/// </summary>
	protected IEnumerator WaitForAnimationEnd(Animation anim, System.Action callback) {
		while (anim.isPlaying){
			yield return new WaitForSeconds(0.1f);
		}
		callback();
	}

	protected virtual void ChooseSpecialMove(){
		
	}
	

	/// <summary>
	/// Target of the ThrowAttack animation event that subclasses add to their throw clips.
	/// </summary>
	public void ThrowAttack(){
		enemyController.AttackThrow();
	}

	public void BarricadeAttack(){

		// Clears every event on this enemy's attack clip so the hit lands once per cycle; this also
		// removes any other events on that clip.
		enemyAnim[attackAnim].clip.events = null;
		enemyController.AttackBarricade();
		StartCoroutine(WaitForAddEvent());
	}

	/// <summary>
	/// Adds the event back 0.5 s after a hit, with whatever time barricadeEvent holds by then.
	/// </summary>
	IEnumerator WaitForAddEvent(){
		yield return new WaitForSeconds (0.5f);
		enemyAnim[attackAnim].clip.AddEvent (barricadeEvent);
	}
}
