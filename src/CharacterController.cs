using System.Collections;
using UnityEngine;

/// <summary>
/// The archer. He holds the equipped bow and bracer and the quiver chosen for the mission, shoots
/// where the player touches in the action phase, and falls when an enemy reaches the end of its
/// path.
/// </summary>
public class CharacterController : MonoBehaviour
{
	public delegate void OnCharacterDeadEvent();
	public static event OnCharacterDeadEvent OnCharacterDead;

	[HideInInspector]
	public Bow bowScript;
	[HideInInspector]
	public Bracer bracerScript;
	[HideInInspector]
	public bool dead;

	int currentArrow;
	bool bracerSkillRunning;
	bool bracerTutorialChecked;

	void Start()
	{
		bowScript = UserManager.instance.bows[UserManager.instance.GetSelectedBow()];
		bracerScript = UserManager.instance.bracers[UserManager.instance.GetSelectedBracer()];
		// Cleared here because a skill cut off mid-run would leave the flag set on the bracer.
		bracerScript.skillActived = false;

		// The quiver bar: slot 0 is the default arrow, then the arrows loaded for the mission.
		for (int i = 0; i < UserManager.instance.selectedArrows.Count; i++)
		{
			LevelSettings.instance.guiManager.AddItem(UserManager.instance.selectedArrows[i].arrow.GetComponent<ItemInfo>(), UserManager.instance.selectedArrows[i].amount);
		}
		// currentArrow starts at 0, so slot 0 is highlighted with 0 as both the old and the new
		// slot.
		if (UserManager.instance.selectedArrows.Count > 0)
		{
			ChangeArrow(0);
		}
		LevelSettings.instance.guiManager.SetBracer(bracerScript);

		// No shot has been fired in this mission yet.
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionShots, 0);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionBasicArrows, 0);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionSkullshots, 0);
	}

	/// <summary>
	/// The first time an action phase starts with a skilled bracer, the bracer lesson is given if
	/// the player has not had it and no other lesson is running.
	/// </summary>
	void Update()
	{
		if (!bracerTutorialChecked && !LevelSettings.instance.stageInfo.IsConstruction())
		{
			// Set before the checks, so the lesson check runs only once per mission even when they
			// fail.
			bracerTutorialChecked = true;
			// BRACER_SOFT_LEATHER counts as a bracer with no skill here, so it gets no lesson.
			if (GameManager.instance.tutorialDone && !GameManager.instance.tutorialBracerDone && !bracerScript.type.Equals(ELEMENT_TYPE.BRACER_SOFT_LEATHER) &&
				(TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.COMPLETED) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.DISABLED)))
			{
				TutorialManager.instance.StartBracerTutorial();
				TutorialManager.instance.StartStepBracer(TutorialManager.TUTORIAL_STEPS.BRACER_STEP0);
			}
		}

		// In the action phase each touch that begins is a shot at the touched point.
		if (!dead && !GameManager.instance.isPaused && !LevelSettings.instance.stageInfo.IsConstruction())
		{
			// Each touch that begins in the same frame fires its own shot.
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					Shoot(touch.position);
				}
			}
		}
	}

	/// <summary>
	/// Fires an arrow of the slot in hand at once at what is under the screen point: a thrown
	/// object falls, an enemy takes the arrow's damage through the call its hit layer names, and
	/// a shot that meets nothing is a lost arrow. An empty slot fires nothing.
	/// </summary>
	void Shoot(Vector2 point)
	{
		UserManager.ArrowAmount slot = UserManager.instance.selectedArrows[currentArrow];
		// Slot 0 is never checked for its amount, so the default arrow always fires.
		if (currentArrow > 0 && slot.amount <= 0)
		{
			return;
		}
		// The shot is spent and counted before the raycast, so lost arrows count as shots too.
		UserManager.instance.UseArrow(currentArrow);
		AddOne(INT_PARAMS.missionShots);
		AddOne(INT_PARAMS.missionWaveShots);
		if (currentArrow == 0)
		{
			AddOne(INT_PARAMS.missionBasicArrows);
		}

		TutorialManager tutorial = TutorialManager.instance;
		RaycastHit hit;
		// Only the four hit layers are tested; a shot at anything else is a lost arrow.
		if (!Physics.Raycast(LevelSettings.instance.gameCamera.ScreenPointToRay(point), out hit, Mathf.Infinity, LayerMask.GetMask("HitNormal", "HitCritical", "HitHalf", "HitShield")))
		{
			Utils.Log("Lost arrow");
			if (tutorial.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP6))
			{
				tutorial.FinishStep();
				tutorial.StartStep(TutorialManager.TUTORIAL_STEPS.STEP7);
			}
			return;
		}

		// A thrown object takes the shot whole: no damage, no tutorial step.
		ThrowableObject thrown = hit.collider.GetComponent<ThrowableObject>();
		if (thrown != null)
		{
			thrown.Fall();
			return;
		}

		// The hit collider sits under the enemy, whose root holds EnemyController. Any non-thrown
		// collider on a hit layer must belong to an enemy.
		EnemyController enemy = hit.collider.transform.root.GetComponent<EnemyController>();
		// Read before the damage is dealt, since the damage can change the enemy's state.
		bool atBarricade = enemy.currentState.Equals(ENEMY_STATE.IN_BARRICADE) || enemy.currentState.Equals(ENEMY_STATE.ATTACK_BARRICADE);
		Arrow arrow = slot.arrow;
		int layer = hit.collider.gameObject.layer;
		if (layer == LayerMask.NameToLayer("HitCritical"))
		{
			AddOne(INT_PARAMS.missionSkullshots);
			enemy.GetDamageCritical(arrow.damage, arrow.type);
		}
		else if (layer == LayerMask.NameToLayer("HitShield"))
		{
			enemy.GetDamageShield(arrow.damage, arrow.type);
		}
		else if (layer == LayerMask.NameToLayer("HitHalf"))
		{
			// A copy, so the arrow's own Damage keeps its value. Integer halving rounds down: 7
			// becomes 3.
			Damage half = new Damage(arrow.damage);
			half.damage /= 2;
			enemy.GetDamageNormal(half);
		}
		else
		{
			enemy.GetDamageNormal(arrow.damage);
		}

		// The lessons that a hit moves on: the shielded enemy hit, the trampling monster caught and
		// an enemy held at the barricade shot.
		if (tutorial.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP5) || tutorial.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP9))
		{
			tutorial.FinishStep();
			// StartStep is given currentStep as it stands after FinishStep.
			tutorial.StartStep(tutorial.currentStep);
		}
		else if (atBarricade && (tutorial.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.BARRICADE_STEP1) || tutorial.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.BARRICADE_STEP2)))
		{
			tutorial.FinishStepBarricade();
			tutorial.StartStepBarricade(tutorial.currentStep);
		}
	}

	void AddOne(INT_PARAMS param)
	{
		PersistentDataObject.instance.SetInt(param, PersistentDataObject.instance.GetInt(param) + 1);
	}

	public bool IsDead()
	{
		return dead;
	}

	public bool HasGoblinBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_GOBLIN);
	}

	public bool HasDragonBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_DRAGON);
	}

	public bool HasElvenBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_ELVEN);
	}

	public bool HasGuardianBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_GUARDIAN);
	}

	public bool HasDarkElvenBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_DARK_ELVEN);
	}

	public bool HasMithrilBow()
	{
		return bowScript.type.Equals(ELEMENT_TYPE.BOW_MITHRIL);
	}

	public bool HasGoblinBracer()
	{
		return bracerScript.type.Equals(ELEMENT_TYPE.BRACER_GOBLIN);
	}

	/// <summary>
	/// Takes the arrows of quiver slot index in hand.
	/// </summary>
	public void ChangeArrow(int index)
	{
		// The GUI needs the old slot as well as the new one, so this runs before currentArrow
		// changes.
		LevelSettings.instance.guiManager.SelectItem(currentArrow, index);
		currentArrow = index;
	}

	/// <summary>
	/// Any hit that gets through to the archer fells him: the enemies stop, the mission is
	/// reported failed in the current wave with the hit's source as the reason, and the
	/// continue/game over panel shows.
	/// </summary>
	public void GetDamage(int amount, string source)
	{
		// Only the first hit counts; later hits neither report nor raise the event again.
		if (!dead)
		{
			Utils.Log("Character dead by " + source + " (" + amount + ")");
			// Set before the event, so a handler that calls GetDamage again does nothing.
			dead = true;
			if (OnCharacterDead != null)
			{
				OnCharacterDead();
			}
			// Stored one above currentWave, e.g. 3 when currentWave is 2.
			PersistentDataObject.instance.SetInt(INT_PARAMS.missionLastWave, LevelSettings.instance.stageInfo.currentWave + 1);
			PersistentDataObject.instance.SetString(STRING_PARAMS.terminationReason, source);
			AnalyticsManager.instance.MissionFailed();
			LevelSettings.instance.guiManager.ActivateVideoPanel();
		}
	}

	/// <summary>
	/// Runs the bracer's skill for its skillTime, then recharges it for its rechargeTime.
	/// </summary>
	public void UseBracerSkill()
	{
		// bracerSkillRunning covers both the run and the recharge, so the skill cannot restart
		// until the recharge ends.
		if (!dead && !bracerSkillRunning)
		{
			StartCoroutine(BracerSkill());
		}
	}

	IEnumerator BracerSkill()
	{
		bracerSkillRunning = true;
		bracerScript.skillActived = true;
		LevelSettings.instance.guiManager.SkillActivated();
		QuestManager.instance.CastUseBracer(bracerScript.type);
		PersistentDataObject.instance.SetInt(INT_PARAMS.missionBracer, PersistentDataObject.instance.GetInt(INT_PARAMS.missionBracer) + 1);
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.BRACER_STEP0))
		{
			TutorialManager.instance.FinishStepBracer();
		}

		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(bracerScript.skillTime);
		bracerScript.skillActived = false;

		// With a rechargeTime of 0 the loop never runs, and only the final update below is made.
		for (float time = 0f; time < bracerScript.rechargeTime; time += Time.deltaTime)
		{
			LevelSettings.instance.guiManager.UpdateBracerSkill(time, bracerScript.rechargeTime);
			yield return null;
		}
		// The loop stops before reporting time equal to rechargeTime, so the full bar is set here.
		LevelSettings.instance.guiManager.UpdateBracerSkill(bracerScript.rechargeTime, bracerScript.rechargeTime);
		LevelSettings.instance.guiManager.SkillPrepared();
		// Cleared last, so UseBracerSkill stays blocked through the whole recharge.
		bracerSkillRunning = false;
	}
}
