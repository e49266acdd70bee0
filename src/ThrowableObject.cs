using UnityEngine;

/// <summary>
/// What a throwing enemy throws at the archer. Once released (activated) it flies to him on its
/// ParabolicMove, whistling; if it gets there the archer falls.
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
		parabolicMove.EndMoveAction += OnTargetReached;
	}

	void OnEnable()
	{
		flyingSoundChannel = SoundManager.instance.PlayClip(flyingSound, true);
		parabolicMove.Init(LevelSettings.instance.characterController.transform);
	}

	void OnDisable()
	{
		SoundManager.instance.StopChannel(flyingSoundChannel);
	}

	void OnTargetReached()
	{
		LevelSettings.instance.characterController.GetDamage(0, enemyType.ToString());
		gameObject.SetActive(false);
	}
}
