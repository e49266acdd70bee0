/*
 * Builds a level scene. The first instance instantiates the stage info, scenario, base elements
 * and character position prefabs: from the level picked in LevelManager once the tutorial is done,
 * otherwise from the tutorial. It then moves the character to the phone or tablet spawn point.
 * Unlike the managers it is not kept across scene loads, so each load of the scene builds its
 * level again.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour 
{
	public CharacterController characterController;
	public GUIManager guiManager;
	public FXManager fxManager;
	public MessageManager messageManager;
	public Camera gameCamera;
	public Camera guiCamera;

	public StageInfo stageInfo;
	public CharacterPosition characterPos;
	public GameObject scenario;
	public GameObject baseElements;
	public DropClick goldChest;

	public static LevelSettings instance;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;

			// Uses LevelManager.instance.levelSelected, which StartLevel set before this scene was
			// loaded.
			if( GameManager.instance.tutorialDone )
			{
				stageInfo = GameObject.Instantiate(LevelManager.instance.levels[LevelManager.instance.levelSelected].stageInfo).GetComponent<StageInfo>();
				scenario = GameObject.Instantiate( LevelManager.instance.levels[LevelManager.instance.levelSelected].scenario );
				baseElements = GameObject.Instantiate( LevelManager.instance.levels[LevelManager.instance.levelSelected].baseElements );
				characterPos = ( GameObject.Instantiate( LevelManager.instance.levels[LevelManager.instance.levelSelected].characterPosition ) as CharacterPosition ).GetComponent<CharacterPosition>();
			}
			else
			{
				stageInfo = GameObject.Instantiate( TutorialManager.instance.tutorial.stageInfo ).GetComponent<StageInfo>();
				scenario = GameObject.Instantiate( TutorialManager.instance.tutorial.scenario );
				baseElements = GameObject.Instantiate( TutorialManager.instance.tutorial.baseElements );
				characterPos = ( GameObject.Instantiate( TutorialManager.instance.tutorial.characterPosition ) as CharacterPosition ).GetComponent<CharacterPosition>();
			}

			PrepareLevel();
		}
		else
			Destroy(gameObject);
	}

	void PrepareLevel()
	{
		// The spawn transform is chosen by GameManager's isIpad flag.
		if (!GameManager.instance.isIpad)
		{
			characterController.transform.position = characterPos.iphonePos.position;
			characterController.transform.rotation = characterPos.iphonePos.rotation;
		}
		else
		{
			characterController.transform.position = characterPos.ipadPos.position;
			characterController.transform.rotation = characterPos.ipadPos.rotation;
		}
	}


}
