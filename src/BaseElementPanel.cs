using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build panel GUIManager opens at an empty base: one button for each tower (or strategic
/// object) that can stand there. Building one pays its cost in ectoplasm to the stage, puts a copy
/// of it on the base and closes the panel.
/// </summary>
public class BaseElementPanel : MonoBehaviour
{
	[Serializable]
	public class BuildOption
	{
		public Button button;
		// A tower (with Towers and TowerAttack) or a strategic object (with StrategicObject).
		public GameObject prefab;
		public int cost;
	}

	public BuildOption[] options;

	/// <summary>
	/// The base the panel is open at, set by GUIManager
	/// </summary>
	[HideInInspector]
	public BaseElement baseElement;

	void Awake()
	{
		for (int i = 0; i < options.Length; i++)
		{
			// The index is copied so that each listener keeps its own option.
			int index = i;
			// Any listeners already on the button are dropped, so a click calls Build exactly
			// once.
			options[i].button.onClick.RemoveAllListeners();
			options[i].button.onClick.AddListener(() =>
			{
				Build(index);
			});
		}
	}

	/// <summary>
	/// Only what the player has unlocked is offered, and only what the stage's ectoplasm can pay
	/// for can be tapped
	/// </summary>
	void OnEnable()
	{
		for (int i = 0; i < options.Length; i++)
		{
			// Every option's prefab must carry an ItemInfo, since its previewElementType decides
			// whether the option is shown.
			options[i].button.gameObject.SetActive(ElementsStore.instance.IsUnlocked(options[i].prefab.GetComponent<ItemInfo>().previewElementType));
			// Affordability is checked only when the panel is shown. Ectoplasm that changes while
			// it is open does not update the buttons.
			options[i].button.interactable = options[i].cost <= LevelSettings.instance.stageInfo.ectoplasm;
		}
	}

	/// <summary>
	/// Builds the option on the base the panel is open at
	/// </summary>
	/// <param name="index">The option to build</param>
	public void Build(int index)
	{
		BuildOption option = options[index];
		// If the spend is refused, nothing is built and the panel stays open.
		if (!LevelSettings.instance.stageInfo.SpendEctoplasm(option.cost))
			return;

		// The copy is parented to the base, then placed at the base's world position. SetActive
		// covers a prefab that is stored inactive.
		GameObject element = Instantiate(option.prefab, baseElement.transform);
		element.transform.position = baseElement.transform.position;
		element.SetActive(true);
		// The cost is assigned rather than added, because the base was empty before this build.
		baseElement.ectoplasmSpent = option.cost;

		// The base's type, not the prefab's, decides the branch, so a tower base needs a prefab
		// with Towers and TowerAttack.
		if (baseElement.type.Equals(BASE_TYPE.TOWER))
		{
			baseElement.tower = element.GetComponent<Towers>();
			baseElement.towerLevel = 1;

			// These values are stored before TowerConstructed is reported.
			PersistentDataObject.instance.SetString(STRING_PARAMS.towerName, baseElement.tower.type.ToString());
			PersistentDataObject.instance.SetInt(INT_PARAMS.towerPower, element.GetComponent<TowerAttack>().damage.damage);
			PersistentDataObject.instance.SetInt(INT_PARAMS.towerCost, option.cost);
			AnalyticsManager.instance.TowerConstructed();
		}
		else
		{
			baseElement.strategic = element.GetComponent<StrategicObject>();
		}

		// Resetting the panels closes this one.
		LevelSettings.instance.guiManager.ResetPanels();
	}
}
