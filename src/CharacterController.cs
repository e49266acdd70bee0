using System.Collections;
using UnityEngine;

/// <summary>
/// The archer. He holds the equipped bow and bracer and the quiver chosen for the mission, and he
/// falls when an enemy reaches the end of its path.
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
		bracerScript.skillActived = false;

		// The quiver bar: slot 0 is the default arrow, then the arrows loaded for the mission.
		for (int i = 0; i < UserManager.instance.selectedArrows.Count; i++)
		{
			LevelSettings.instance.guiManager.AddItem(UserManager.instance.selectedArrows[i].arrow.GetComponent<ItemInfo>(), UserManager.instance.selectedArrows[i].amount);
		}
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
			bracerTutorialChecked = true;
			if (GameManager.instance.tutorialDone && !GameManager.instance.tutorialBracerDone && !bracerScript.type.Equals(ELEMENT_TYPE.BRACER_SOFT_LEATHER) &&
				(TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.COMPLETED) || TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.DISABLED)))
			{
				TutorialManager.instance.StartBracerTutorial();
				TutorialManager.instance.StartStepBracer(TutorialManager.TUTORIAL_STEPS.BRACER_STEP0);
			}
		}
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
		if (!dead)
		{
			Utils.Log("Character dead by " + source + " (" + amount + ")");
			dead = true;
			if (OnCharacterDead != null)
			{
				OnCharacterDead();
			}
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

		yield return new WaitForSeconds(bracerScript.skillTime);
		bracerScript.skillActived = false;

		for (float time = 0f; time < bracerScript.rechargeTime; time += Time.deltaTime)
		{
			LevelSettings.instance.guiManager.UpdateBracerSkill(time, bracerScript.rechargeTime);
			yield return null;
		}
		LevelSettings.instance.guiManager.UpdateBracerSkill(bracerScript.rechargeTime, bracerScript.rechargeTime);
		LevelSettings.instance.guiManager.SkillPrepared();
		bracerSkillRunning = false;
	}
}
