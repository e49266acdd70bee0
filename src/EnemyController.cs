/*
 * Drives one enemy through its life: it takes a path from the stage, walks it each frame, takes
 * and scales hits, runs timed poison, freeze and stun effects, fights barricades and dies or
 * reaches the end. Subclasses override ChangeState to act on each state, and the base methods lean
 * on that override for barricade, hit, stun and death handling. Awake must run before OnEnable,
 * which reads the damage object Awake creates and sets health and attack from the level tables.
 * Element effects share one ten-second timer in Update that returns the enemy to normal. OnEnable
 * and OnDisable pair their event subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
	/// <summary>
	/// Each value's underlying integer is the index into healthLevel and damageLevel, so LVL1 reads
	/// entry 0 and LVL20 reads entry 19.
	/// </summary>
	public enum ENEMY_LEVEL
	{
		LVL1,
		LVL2,
		LVL3,
		LVL4,
		LVL5,
		LVL6,
		LVL7,
		LVL8,
		LVL9,
		LVL10,
		LVL11,
		LVL12,
		LVL13,
		LVL14,
		LVL15,
		LVL16,
		LVL17,
		LVL18,
		LVL19,
		LVL20
	}

	public enum COSTUME_TYPE
	{
		CLOTH,
		METAL
	}

	/// <summary>
	/// Read in OnEnable to pick the starting health and attack values, so a change takes effect the
	/// next time the object is enabled.
	/// </summary>
	public EnemyController.ENEMY_LEVEL level;

	public EnemyController.COSTUME_TYPE costume;

	public ELEMENT_TYPE type;

	public ENEMY_STATE currentState;

	/// <summary>
	/// Set by the subclass ChangeState before each switch, and restored by GetNormal when a stun
	/// ends.
	/// </summary>
	protected ENEMY_STATE previousState;

	protected ENEMY_STATE previousHitState;

	public Damage.DAMAGE_TYPE sensibleToDamage;

	/// <summary>
	/// OnEnable indexes this by level, so it needs an entry at the level's index or enabling
	/// throws.
	/// </summary>
	public int[] healthLevel;

	private int[] damageLevel;

	[HideInInspector]
	public int health;

	[HideInInspector]
	public int maxHealth;

	[HideInInspector]
	public Damage damage;

	public HealthBar healthBar;

	public GameObject headShot;

	protected bool dead;

	[HideInInspector]
	public bool damagedByTower;

	protected EnemyAnimationController animationController;

	protected Collider enemyCollider;

	protected Collider headCollider;

	public PathLogic selectedPath;

	protected BarricadeLogic barricadeLogic;

	/// <summary>
	/// Set and cleared by the subclass on IN_BARRICADE and EXIT_BARRICADE; while true, Update does
	/// not move the enemy.
	/// </summary>
	protected bool hasBarricade;

	protected FXManager fxManager;

	protected Transform[] miniPath;

	[SerializeField]
	public EasingType easingType = EasingType.QUADRATIC;

	protected Coroutine waitForAttackCoroutine;

	[Header("General Sounds")]
	public AudioClip[] deadSounds;

	[HideInInspector]
	public Damage deadDamage;

	private FXSettings fxDeath;

	[Header("Materials")]
	public Material normalMaterial;

	public Material poisonMaterial;

	public Material iceMaterial;

	public SkinnedMeshRenderer skinnedMeshRenderer;

	public MeshRenderer[] meshRenderers;

	[Range(1f, 4f)]
	public float damagePlus = 1.5f;

	public float attackMultiplier = 1f;

	public float speedMoving = 1f;

	[SerializeField]
	public StageInfo.PathEnemyInfo pathEnemyInfo = new StageInfo.PathEnemyInfo();

	/// <summary>
	/// Scales speedMoving in Move: 1 normally, 0.75 while frozen, 0 while stunned.
	/// </summary>
	private float offsetMovement = 1f;

	protected float speed = 1f;

	/// <summary>
	/// Counts up every frame in Update and is reset to zero by GetNormal.
	/// </summary>
	private float timeEffect;

	/// <summary>
	/// Once timeEffect reaches this many seconds, Update calls GetNormal, which clears any poison,
	/// freeze or stun and restarts the count.
	/// </summary>
	private float timeTotalEffect = 10f;

	private bool isStunned;

	private bool isPoisoned;

	public float timeAttackBarricade = 2f;

	private Coroutine poisonEffectRoutine;

	[HideInInspector]
	public bool throwableThrowed;

	protected virtual void Awake()
	{
		// Attack values by level; OnEnable reads entry (int)level, for example LVL3 gives 27.
		this.damageLevel = new int[20];
		this.damageLevel[0] = 16;
		this.damageLevel[1] = 20;
		this.damageLevel[2] = 27;
		this.damageLevel[3] = 35;
		this.damageLevel[4] = 46;
		this.damageLevel[5] = 59;
		this.damageLevel[6] = 77;
		this.damageLevel[7] = 100;
		this.damageLevel[8] = 130;
		this.damageLevel[9] = 169;
		this.damageLevel[10] = 220;
		this.damageLevel[11] = 286;
		this.damageLevel[12] = 372;
		this.damageLevel[13] = 484;
		this.damageLevel[14] = 629;
		this.damageLevel[15] = 818;
		this.damageLevel[16] = 1064;
		this.damageLevel[17] = 1384;
		this.damageLevel[18] = 1799;
		this.damageLevel[19] = 2339;
		this.animationController = base.GetComponent<EnemyAnimationController>();
		this.enemyCollider = base.GetComponent<Collider>();
		// headShot must be assigned in the inspector, or this line throws before the damage object
		// below is created.
		this.headCollider = this.headShot.GetComponent<Collider>();
		this.fxManager = LevelSettings.instance.fxManager;
		this.damage = new Damage();
	}

	protected void Start()
	{
		// Places the enemy at the first initial waypoint before StartPath fills pathEnemyInfo,
		// which Move then follows.
		base.transform.position = this.selectedPath.wayPointsInit[0].position;
		this.selectedPath.StartPath(ref this.pathEnemyInfo, this.selectedPath.wayPointsInit);
		this.ChangeState(ENEMY_STATE.MOVING);
	}

	protected virtual void OnEnable()
	{
		this.health = this.healthLevel[(int)this.level];
		this.maxHealth = this.health;
		this.damage.originDamage = Damage.ORIGIN_DAMAGE.OTHER;
		this.damage.damageType = Damage.DAMAGE_TYPE.NORMAL;
		// Attack is the level's table value times attackMultiplier, rounded; for LVL3 with a
		// multiplier of 2 that is 27 * 2 = 54.
		this.damage.damage = Mathf.RoundToInt((float)this.damageLevel[(int)this.level] * this.attackMultiplier);
		CharacterController.OnCharacterDead += new CharacterController.OnCharacterDeadEvent(this.StopEnemy);
		SkillStoleFromEnemy.OnStoleFromEnemy += new SkillStoleFromEnemy.StoleFromEnemyEvent(this.StoleFromEnemy);
	}

	protected virtual void OnDisable()
	{
		CharacterController.OnCharacterDead -= new CharacterController.OnCharacterDeadEvent(this.StopEnemy);
		SkillStoleFromEnemy.OnStoleFromEnemy -= new SkillStoleFromEnemy.StoleFromEnemyEvent(this.StoleFromEnemy);
	}

	protected void Update()
	{
		// The timer runs whether or not an effect is active, so GetNormal fires about every ten
		// seconds even when nothing needs clearing.
		this.timeEffect += Time.deltaTime;
		if (this.timeEffect >= this.timeTotalEffect)
		{
			this.GetNormal();
		}
		if (!this.IsDead() && !this.hasBarricade && !this.IsStopped() && !this.IsHitted())
		{
			this.Move();
		}
		else
		{
			// Stunned enemies are not in IsStopped, so they fall through here without turning;
			// they stand still only because offsetMovement is 0.
			if (this.IsStopped())
			{
				this.LookToPlayer();
			}
		}
	}

	public bool HasCloth()
	{
		return this.costume.Equals(EnemyController.COSTUME_TYPE.CLOTH);
	}

	public bool HasMetal()
	{
		return this.costume.Equals(EnemyController.COSTUME_TYPE.METAL);
	}

	public virtual bool HasShield()
	{
		return false;
	}

	public virtual bool HasVisor()
	{
		return false;
	}

	public bool IsStopped()
	{
		return this.currentState.Equals(ENEMY_STATE.STOP) || this.currentState.Equals(ENEMY_STATE.SPECIAL_MOVE) || this.currentState.Equals(ENEMY_STATE.THROW) || this.currentState.Equals(ENEMY_STATE.THROWING_ATTACK);
	}

	public bool IsHitted()
	{
		return this.currentState.Equals(ENEMY_STATE.HIT);
	}

	public bool IsDead()
	{
		return this.dead;
	}

	public virtual void ChangeState(ENEMY_STATE state)
	{
	}

	private void Move()
	{
		this.miniPath = this.pathEnemyInfo.miniPath;
		Quaternion localRotation = base.transform.localRotation;
		Vector3 position = base.transform.position;
		Vector3 vector = position;
		this.speed = this.speedMoving * this.offsetMovement;
		// The spline call advances pathEnemyInfo.step along the current mini path and returns the
		// new position and a facing rotation.
		vector = Spline.MoveOnPath(this.pathEnemyInfo.miniPath, position, ref this.pathEnemyInfo.step, ref localRotation, this.speed, 100f, this.easingType, true, true);
		// Zeroing x and z before blending keeps the rotation to a turn about the vertical axis;
		// the slerp at ten times deltaTime smooths the turn over several frames.
		localRotation.x = 0f;
		localRotation.z = 0f;
		base.transform.localRotation = Quaternion.Slerp(base.transform.localRotation, localRotation, Time.deltaTime * 10f);
		base.transform.localPosition = vector;
	}

	private void LookToPlayer()
	{
		base.transform.LookAt(LevelSettings.instance.gameCamera.transform.position);
	}

	public virtual void ChangeWayPoint(WayPointLogic wp)
	{
	}

	public void GetDamageNormal(Damage d, ELEMENT_TYPE? type = null)
	{
		Utils.Log("Get Damage Normal Base");
		if (!this.IsDead())
		{
			// Works on a copy so the bonus below never changes the caller's damage object.
			Damage damage = new Damage(d);
			if (damage.originDamage.Equals(Damage.ORIGIN_DAMAGE.OTHER) && LevelSettings.instance.characterController.HasGoblinBracer() && LevelSettings.instance.characterController.bracerScript.skillActived)
			{
				// Non-arrow damage gets the bracer bonus while its skill is active; 100 damage
				// with a 20 percent bonus becomes 100 + 20 = 120.
				damage.damage += Mathf.RoundToInt((float)damage.damage * (LevelSettings.instance.characterController.bracerScript.skillImproveTowerDamage.percentage * 0.01f));
			}
			// With no element given, the enemy's own type is used for the quest counts on death.
			this.ApplyDamage(damage, type ?? this.type);
		}
	}

	public virtual void GetDamageCritical(Damage d, ELEMENT_TYPE type)
	{
		Utils.Log("Get Damage Critical Base");
		if (!this.IsDead())
		{
			// Only the bone crusher bow adds its percentage to critical hits, again on a copy of
			// the damage.
			if (LevelSettings.instance.characterController.bowScript.type.Equals(ELEMENT_TYPE.BOW_BONE_CRUSHER))
			{
				Damage d2 = new Damage(d);
				d2.damage += Mathf.RoundToInt((float)d2.damage * LevelSettings.instance.characterController.bowScript.percentageEffect * 0.01f);
				this.ApplyDamage(d2, type);
			}
			else
			{
				this.ApplyDamage(d, type);
			}
		}
	}

	public virtual void GetDamageShield(Damage d, ELEMENT_TYPE type)
	{
		Utils.Log("Get Damage Shield Base");
		if (!this.IsDead())
		{
			this.ApplyDamage(d, type);
		}
	}

	private void CheckDamageTutorial()
	{
		// Runs on every hit, so each hit during the matching tutorial step records the FTUE step
		// again and hitting during step 7 moves the tutorial to step 8.
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP4) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP5))
		{
			PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.GolpeaZombie_1);
			AnalyticsManager.instance.FtueStepEvent(true, false, false);
		}
		else if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP9))
		{
			PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.GolpeaZombie_2);
			AnalyticsManager.instance.FtueStepEvent(true, false, false);
		}
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP7))
		{
			TutorialManager.instance.FinishStep();
			TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP8);
		}
	}

	protected virtual void ApplyDamage(Damage d, ELEMENT_TYPE type)
	{
		this.CheckDamageTutorial();
		Utils.Log("ApplyDamage");
		// Health is reduced before the bar is updated, so the bar shows the ratio after this hit.
		this.ApplyDamageWithPlus(d);
		this.healthBar.gameObject.SetActive(true);
		this.healthBar.SetLife((float)this.health / (float)this.maxHealth);
		// The lethal branch picks the death effect by damage type; explosive kills remove the
		// enemy at once, the others go to DEAD and leave removal to other code.
		if (this.health <= 0)
		{
			SoundManager.instance.PlayClip(this.deadSounds[UnityEngine.Random.Range(0, this.deadSounds.Length)], false);
			this.health = 0;
			if (GameManager.instance.tutorialDone && !GameManager.instance.ftueDone)
			{
				if (d.originDamage.Equals(Damage.ORIGIN_DAMAGE.ARROW))
				{
					LevelSettings.instance.stageInfo.waveAN.zombiesMatadosConFlecha++;
				}
			}
			if (d.damageType.Equals(Damage.DAMAGE_TYPE.EXPLOSIVE))
			{
				this.fxManager.PlayOneShot(FX_TYPE.SKULL_EXPLODE_SMALL, base.transform.position);
				this.KillEnemy();
			}
			else if (d.damageType.Equals(Damage.DAMAGE_TYPE.FIRE))
			{
				// Fire, electric and ice store their looping effect in fxDeath so KillEnemy can
				// stop it later.
				this.fxDeath = this.fxManager.Play(FX_TYPE.FATALITY_FIRE, base.transform.position);
				this.fxManager.PlayDelayed(FX_TYPE.SMOKE_FIRE, base.transform.position, 1.5f);
				this.deadDamage.damageType = Damage.DAMAGE_TYPE.FIRE;
				this.ChangeState(ENEMY_STATE.DEAD);
			}
			else if (d.damageType.Equals(Damage.DAMAGE_TYPE.ELECTRIC))
			{
				this.fxDeath = this.fxManager.Play(FX_TYPE.FATALITY_ELECTRIC, base.transform.position);
				this.fxManager.PlayDelayed(FX_TYPE.SMOKE_ELECTRIC, base.transform.position, 1.5f);
				this.deadDamage.damageType = Damage.DAMAGE_TYPE.ELECTRIC;
				this.ChangeState(ENEMY_STATE.DEAD);
			}
			else if (d.damageType.Equals(Damage.DAMAGE_TYPE.ICE))
			{
				this.fxDeath = this.fxManager.Play(FX_TYPE.FATALITY_ICE, base.transform.position);
				this.deadDamage.damageType = Damage.DAMAGE_TYPE.ICE;
				this.ChangeState(ENEMY_STATE.DEAD);
			}
			else
			{
				this.ChangeState(ENEMY_STATE.DEAD);
			}
			// Quest credit goes to arrow or tower by origin, and the selected bow is credited on
			// every kill.
			this.deadDamage.originDamage = d.originDamage;
			if (this.deadDamage.originDamage.Equals(Damage.ORIGIN_DAMAGE.ARROW))
			{
				QuestManager.instance.CastDeadArrow(type);
			}
			else if (this.deadDamage.originDamage.Equals(Damage.ORIGIN_DAMAGE.OTHER))
			{
				QuestManager.instance.CastDeadTower(type);
			}
			QuestManager.instance.CastDeadBow(UserManager.instance.bows[UserManager.instance.GetSelectedBow()].type);
		}
		else
		{
			if (d.originDamage.Equals(Damage.ORIGIN_DAMAGE.OTHER))
			{
				// Any non-arrow damage marks the enemy as hit by a tower and the flag is not
				// cleared here.
				this.damagedByTower = true;
			}
			if (d.damageType.Equals(Damage.DAMAGE_TYPE.POISON))
			{
				this.GetPoisoned(d);
				this.ChangeState(ENEMY_STATE.HIT);
			}
			else if (d.damageType.Equals(Damage.DAMAGE_TYPE.ICE))
			{
				this.GetFrozen();
				this.ChangeState(ENEMY_STATE.HIT);
			}
			else if (d.damageType.Equals(Damage.DAMAGE_TYPE.STUN))
			{
				// Stun leaves the state to GetStunned, which sets STUN instead of HIT.
				this.GetStunned();
			}
			else if (!this.isPoisoned)
			{
				this.ChangeState(ENEMY_STATE.HIT);
			}
		}
	}

	protected void ApplyDamageWithPlus(Damage d)
	{
		int num = 0;
		if (d.originDamage.Equals(Damage.ORIGIN_DAMAGE.ARROW))
		{
			// An arrow whose damage type matches the equipped bow's element gets the bow's
			// percentage bonus before the weakness check.
			if ((LevelSettings.instance.characterController.HasGoblinBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.EXPLOSIVE)) || (LevelSettings.instance.characterController.HasDragonBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.FIRE)) || (LevelSettings.instance.characterController.HasElvenBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.ELECTRIC)) || (LevelSettings.instance.characterController.HasGuardianBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.ICE)) || (LevelSettings.instance.characterController.HasDarkElvenBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.POISON)) || (LevelSettings.instance.characterController.HasMithrilBow() && d.damageType.Equals(Damage.DAMAGE_TYPE.STUN)))
			{
				Damage damage = new Damage(d);
				damage.damage += Mathf.RoundToInt((float)damage.damage * LevelSettings.instance.characterController.bowScript.percentageEffect * 0.01f);
				if (damage.damageType.Equals(this.sensibleToDamage))
				{
					// With damagePlus 1.5, a 40 damage arrow from a bow with a 25 percent bonus
					// becomes 50, then 75 if the type matches sensibleToDamage; the last argument
					// flags the message as a weakness hit.
					num = Mathf.RoundToInt((float)damage.damage * this.damagePlus);
					this.health -= num;
					LevelSettings.instance.messageManager.ShowMessage(MESSAGE_TYPE.DAMAGE, null, base.transform.position, num, true);
				}
				else
				{
					num = damage.damage;
					this.health -= num;
					LevelSettings.instance.messageManager.ShowMessage(MESSAGE_TYPE.DAMAGE, null, base.transform.position, num, false);
				}
				// Returning here keeps the bonused hit from also being applied by the plain path
				// below.
				return;
			}
		}
		// The plain path: weakness multiplies by damagePlus, anything else is subtracted as is.
		if (d.damageType.Equals(this.sensibleToDamage))
		{
			num = Mathf.RoundToInt((float)d.damage * this.damagePlus);
			this.health -= num;
			LevelSettings.instance.messageManager.ShowMessage(MESSAGE_TYPE.DAMAGE, null, base.transform.position, num, true);
		}
		else
		{
			num = d.damage;
			this.health -= num;
			LevelSettings.instance.messageManager.ShowMessage(MESSAGE_TYPE.DAMAGE, null, base.transform.position, num, false);
		}
	}

	protected virtual void DeactiveEnemy()
	{
		// Setting dead makes IsDead true, which blocks further damage and, in the subclass,
		// further state changes.
		this.dead = true;
		this.enemyCollider.enabled = false;
		this.headCollider.enabled = false;
		this.healthBar.gameObject.SetActive(false);
		Utils.Log("EnemyToDummy");
	}

	public void KillEnemy()
	{
		Utils.Log("KillEnemy");
		// The enemy counter drops and the stage checks for remaining enemies before the object is
		// disabled.
		LevelSettings.instance.stageInfo.DecreaseEnemyCounter();
		LevelSettings.instance.stageInfo.CheckEnemiesLeft();
		if (this.fxDeath != null)
		{
			this.fxManager.Stop(this.fxDeath);
			this.fxDeath = null;
		}
		LevelSettings.instance.fxManager.PlayOneShot(FX_TYPE.FATALITY_DEAD, base.transform.position + Vector3.up);
		LevelSettings.instance.goldChest.ShowGold(base.transform.position);
		this.DeactiveEnemy();
		// Disabling the object runs OnDisable, which unsubscribes the event handlers.
		base.gameObject.SetActive(false);
	}

	protected void FinishEnemy()
	{
		// Reaching the end hurts the player only while the player is alive; otherwise the enemy is
		// just disabled.
		if (!LevelSettings.instance.characterController.IsDead())
		{
			LevelSettings.instance.characterController.GetDamage(0, this.type.ToString());
			base.StopAllCoroutines();
			LevelSettings.instance.stageInfo.DecreaseEnemyCounter();
		}
		base.gameObject.SetActive(false);
	}

	public void AttackBarricade()
	{
		Utils.Log("Attack Barricade");
		if (this.barricadeLogic != null)
		{
			this.barricadeLogic.GetDamage(this.damage.damage);
		}
		// Re-entering IN_BARRICADE makes the subclass start a new wait, so attacks repeat every
		// timeAttackBarricade seconds until the barricade is gone.
		if (this.barricadeLogic)
		{
			this.ChangeState(ENEMY_STATE.IN_BARRICADE);
		}
	}

	public void ExitFromBarricade(BarricadeLogic b)
	{
		Utils.Log("Exit Barricade");
		this.barricadeLogic = null;
		this.ChangeState(ENEMY_STATE.EXIT_BARRICADE);
	}

	public void EnterInBarricade(BarricadeLogic b)
	{
		Utils.Log("Enter Barricade");
		// Entering the same barricade again is ignored, so a second trigger does not start a
		// second wait.
		if (this.barricadeLogic != b)
		{
			this.barricadeLogic = b;
			this.ChangeState(ENEMY_STATE.IN_BARRICADE);
		}
	}

	public IEnumerator WaitForAttackBarricade()
	{
		Utils.Log("WaitForAttackBarricade");
		yield return new WaitForSeconds(this.timeAttackBarricade);
		// The barricade may have been left or the enemy killed during the wait, so both are
		// checked before attacking.
		if (this.barricadeLogic && !this.dead)
		{
			Utils.Log("Cambiando a Ataque Barricada");
			this.ChangeState(ENEMY_STATE.ATTACK_BARRICADE);
		}
		yield break;
	}

	public virtual void PrepareToThrowAttack()
	{
	}

	protected virtual IEnumerator WaitToThrowAttack(float delay)
	{
		yield return null;
		yield break;
	}

	protected virtual void ThrowAttack()
	{
	}

	public virtual void AttackThrow()
	{
	}

	public void GetPoisoned(Damage d)
	{
		// Clearing first restarts the ten-second timer and stops any earlier poison routine, so
		// poisons do not stack.
		this.GetNormal();
		this.skinnedMeshRenderer.material = this.poisonMaterial;
		for (int i = 0; i < this.meshRenderers.Length; i++)
		{
			if (this.meshRenderers[i] != null)
			{
				this.meshRenderers[i].material = this.poisonMaterial;
			}
		}
		this.isPoisoned = true;
		Damage damage = new Damage();
		damage.originDamage = d.originDamage;
		damage.damageType = Damage.DAMAGE_TYPE.NORMAL;
		// Each tick deals a tenth of the hit as normal damage; a 50 damage poison hit ticks for 5
		// once per second.
		damage.damage = Mathf.RoundToInt((float)d.damage * 0.1f);
		this.poisonEffectRoutine = base.StartCoroutine(this.PoisonEffect(damage));
	}

	public void GetFrozen()
	{
		this.GetNormal();
		this.skinnedMeshRenderer.material = this.iceMaterial;
		for (int i = 0; i < this.meshRenderers.Length; i++)
		{
			if (this.meshRenderers[i] != null)
			{
				this.meshRenderers[i].material = this.iceMaterial;
			}
		}
		// Freezing only slows movement to three quarters; it clears at the next GetNormal.
		this.offsetMovement = 0.75f;
	}

	public void GetStunned()
	{
		this.GetNormal();
		// A zero offset makes Move's speed zero, which holds the stunned enemy in place.
		this.offsetMovement = 0f;
		this.isStunned = true;
		this.ChangeState(ENEMY_STATE.STUN);
	}

	public void GetNormal()
	{
		this.timeEffect = 0f;
		if (this.isStunned)
		{
			// Ending a stun returns the enemy to the state it had before STUN was set.
			this.ChangeState(this.previousState);
		}
		this.isStunned = false;
		this.isPoisoned = false;
		if (this.poisonEffectRoutine != null)
		{
			base.StopCoroutine(this.poisonEffectRoutine);
			this.poisonEffectRoutine = null;
		}
		this.skinnedMeshRenderer.material = this.normalMaterial;
		for (int i = 0; i < this.meshRenderers.Length; i++)
		{
			if (this.meshRenderers[i] != null)
			{
				this.meshRenderers[i].material = this.normalMaterial;
			}
		}
		this.offsetMovement = 1f;
	}

	private IEnumerator PoisonEffect(Damage d)
	{
		// The loop ends once GetNormal clears isPoisoned or stops this routine directly.
		while (this.isPoisoned)
		{
			yield return new WaitForSeconds(1f);
			// Ticks go through GetDamageNormal, so they can kill the enemy and run the full death
			// handling.
			this.GetDamageNormal(d);
		}
		yield break;
	}

	private void StopEnemy()
	{
		// Subscribed in OnEnable to the character's death, so every active enemy halts and turns
		// to face the camera.
		this.ChangeState(ENEMY_STATE.STOP);
	}

	private void StoleFromEnemy()
	{
	}
}
