using UnityEngine;

/// <summary>
/// What a throwing enemy throws at the archer. Once released (activated) it flies to him on its
/// ParabolicMove, whistling; if it gets there the archer falls, unless he shoots it down first.
/// </summary>
[RequireComponent(typeof(ParabolicMove))]
public class ThrowableObject : MonoBehaviour
{
	public AudioClip flyingSound;

	[HideInInspector]
	public ELEMENT_TYPE enemyType;
	[HideInInspector]
	public int flyingSoundChannel;

	ParabolicMove parabolicMove;

	void Awake()
	{
		parabolicMove = GetComponent<ParabolicMove>();
		// This is subscribed once in Awake, not in OnEnable, so an object that is enabled again
		// and again never gets the handler twice.
		parabolicMove.EndMoveAction += OnTargetReached;
	}

	void OnEnable()
	{
		// The looping whistle's channel is kept so that OnDisable can stop it, whether the object
		// was shot down or hit.
		flyingSoundChannel = SoundManager.instance.PlayClip(flyingSound, true);
		parabolicMove.Init(LevelSettings.instance.characterController.transform);
	}

	void OnDisable()
	{
		SoundManager.instance.StopChannel(flyingSoundChannel);
	}

	/// <summary>
	/// Shot down by the archer: it drops out of the air and never reaches him. In the throw lesson
	/// this is the shot the lesson waits for, so the lesson ends and the frozen game goes on.
	/// </summary>
	public void Fall()
	{
		// Disabling the object stops the whistle through OnDisable.
		gameObject.SetActive(false);
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.THROW_STEP0))
		{
			TutorialManager.instance.FinishStepThrow();
		}
		if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.THROW_STEP1))
		{
			Time.timeScale = 1;
			TutorialManager.instance.FinishStepThrow();
		}
	}

	void OnTargetReached()
	{
		// The hit carries 0 damage, and the thrower's type as the name of what hit him.
		LevelSettings.instance.characterController.GetDamage(0, enemyType.ToString());
		gameObject.SetActive(false);
	}
}
