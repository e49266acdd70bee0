using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of arrows, towers, strategic objects, bows and bracers, with whether the player
/// has unlocked each one. The lists and their starting states are the scene's; saved states
/// replace them on load.
/// </summary>
public class ElementsStore : MonoBehaviour
{
	[Serializable]
	public class ElementInfo
	{
		public ELEMENT_TYPE type;
		public ELEMENT_STATE state;
	}

	public static ElementsStore instance;

	public List<ElementInfo> arrows;
	public List<ElementInfo> towers;
	public List<ElementInfo> strategics;
	public List<ElementInfo> bows;
	public List<ElementInfo> bracers;

	void Awake()
	{
		// Only the first store survives scene loads. Later copies are destroyed, so their starting
		// states never replace the loaded ones.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// GameManager.instance must already exist when this Awake runs.
			if (GameManager.instance.canLoadData)
			{
				LoadElements(GameManager.instance.GetElementsStoreInfo());
			}
		}
		else
			Destroy(gameObject);
	}

	void LoadElements(GameData.ElementsStack saved)
	{
		for (int i = 0; i < saved.elements.Count; i++)
		{
			// Saved types missing from the catalogue are skipped. Catalogue elements missing from
			// the save keep their scene state.
			ElementInfo element = GetElement(saved.elements[i].type);

			if (element != null)
			{
				element.state = saved.elements[i].state;
			}
		}
	}

	/// <summary>
	/// Copies every element's state into the saved data.
	/// </summary>
	public void SaveElements(GameData.ElementsStack stack)
	{
		// Appends to the stack and never clears it, so the caller must pass an empty one or states
		// are duplicated.
		AddToStack(arrows, stack);
		AddToStack(towers, stack);
		AddToStack(strategics, stack);
		AddToStack(bows, stack);
		AddToStack(bracers, stack);
	}

	void AddToStack(List<ElementInfo> list, GameData.ElementsStack stack)
	{
		for (int i = 0; i < list.Count; i++)
		{
			ElementInfo element = new ElementInfo();
			element.type = list[i].type;
			element.state = list[i].state;
			stack.elements.Add(element);
		}
	}

	public bool IsArrow(ELEMENT_TYPE type)
	{
		return Find(arrows, type) != null;
	}

	public bool IsTower(ELEMENT_TYPE type)
	{
		return Find(towers, type) != null;
	}

	public bool IsStrategic(ELEMENT_TYPE type)
	{
		return Find(strategics, type) != null;
	}

	public bool IsBow(ELEMENT_TYPE type)
	{
		return Find(bows, type) != null;
	}

	public bool IsBracer(ELEMENT_TYPE type)
	{
		return Find(bracers, type) != null;
	}

	public ElementInfo GetArrow(ELEMENT_TYPE type)
	{
		return Find(arrows, type);
	}

	public ElementInfo GetBow(ELEMENT_TYPE type)
	{
		return Find(bows, type);
	}

	public ElementInfo GetBracer(ELEMENT_TYPE type)
	{
		return Find(bracers, type);
	}

	/// <summary>
	/// The element of any kind with this type, or null if the catalogue has none.
	/// </summary>
	public ElementInfo GetElement(ELEMENT_TYPE type)
	{
		// Searched in this order, so a type listed in two lists resolves to the first one.
		ElementInfo element = Find(arrows, type);

		if (element == null)
			element = Find(towers, type);
		if (element == null)
			element = Find(strategics, type);
		if (element == null)
			element = Find(bows, type);
		if (element == null)
			element = Find(bracers, type);

		return element;
	}

	public bool IsUnlocked(ELEMENT_TYPE type)
	{
		ElementInfo element = GetElement(type);

		return element != null && element.state.Equals(ELEMENT_STATE.UNLOCKED);
	}

	/// <summary>
	/// Unlocks an element the player has just won. The first unlock of an element is reported to
	/// analytics.
	/// </summary>
	public void UnlockElement(ELEMENT_TYPE type)
	{
		ElementInfo element = GetElement(type);

		// An element that is already unlocked is neither changed nor reported again.
		if (element != null && !element.state.Equals(ELEMENT_STATE.UNLOCKED))
		{
			element.state = ELEMENT_STATE.UNLOCKED;
			Utils.Log("Element unlocked: " + type);

			PersistentDataObject.instance.SetString(STRING_PARAMS.itemType, GetItemType(type));
			PersistentDataObject.instance.SetString(STRING_PARAMS.itemName, type.ToString());
			AnalyticsManager.instance.ItemUnlocked();
		}
	}

	/// <summary>
	/// The analytics item type of an element, named as AnalyticsManager names them.
	/// </summary>
	string GetItemType(ELEMENT_TYPE type)
	{
		// The order matters: any type not found as an arrow, tower, strategic object or bow is
		// reported as a bracer.
		if (IsArrow(type))
			return "MUNICION";
		if (IsTower(type))
			return "TORRE";
		if (IsStrategic(type))
			return "ESTRATEGICO";
		if (IsBow(type))
			return "ARCO";
		return "BRAZAL";
	}

	/// <summary>
	/// Linear search; the first entry with the type wins.
	/// </summary>
	ElementInfo Find(List<ElementInfo> list, ELEMENT_TYPE type)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].type.Equals(type))
			{
				return list[i];
			}
		}
		return null;
	}
}
