using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel GUIManager opens at a built tower. Upgrading pays the next level's cost in ectoplasm
/// and raises the tower's damage; destroying takes the tower off its base, leaving the base free.
/// </summary>
public class UpgradeTowerPanel : MonoBehaviour
{
	public Button upgradeButton;
	public Button destroyButton;
	public Text upgradeCostText;
	// The cost of each upgrade in turn: the first entry takes a tower from level 1 to 2. A tower
	// upgraded as many times as there are entries is at its top level.
	public int[] upgradeCosts;
	// How much each upgrade adds to the tower's damage, in percent.
	public float upgradeDamagePercentage = 50f;

	/// <summary>
	/// The tower the panel is open at, set by GUIManager before the panel shows
	/// </summary>
	[HideInInspector]
	public Towers towerUpgrade;

	void Awake()
	{
		upgradeButton.onClick.RemoveAllListeners();
		upgradeButton.onClick.AddListener(UpgradeTower);
		destroyButton.onClick.RemoveAllListeners();
		destroyButton.onClick.AddListener(DestroyTower);
	}

	/// <summary>
	/// Shows the next upgrade's cost; the upgrade can be tapped only when there is one and the
	/// stage's ectoplasm pays for it
	/// </summary>
	void OnEnable()
	{
		int level = GetBase().towerLevel;
		// towerLevel starts at 1, so upgradeCosts[level - 1] is the next upgrade. With 3 costs, a
		// level-4 tower has no upgrade left.
		if (level <= upgradeCosts.Length)
		{
			upgradeCostText.text = upgradeCosts[level - 1].ToString();
			// This is decided only when the panel opens; ectoplasm gained while it is open does
			// not enable the button.
			upgradeButton.interactable = upgradeCosts[level - 1] <= LevelSettings.instance.stageInfo.ectoplasm;
		}
		else
		{
			upgradeCostText.text = string.Empty;
			upgradeButton.interactable = false;
		}
	}

	/// <summary>
	/// Takes the tower to its next level
	/// </summary>
	public void UpgradeTower()
	{
		BaseElement baseElement = GetBase();
		if (baseElement.towerLevel > upgradeCosts.Length)
			return;

		int cost = upgradeCosts[baseElement.towerLevel - 1];
		// A failed spend leaves the tower and its level unchanged.
		if (!LevelSettings.instance.stageInfo.SpendEctoplasm(cost))
			return;

		TowerAttack towerAttack = towerUpgrade.GetComponent<TowerAttack>();
		// Each upgrade adds a share of the current damage, rounded, so the gains compound: at 50%,
		// damage 20 becomes 30, then 45.
		towerAttack.damage.damage += Mathf.RoundToInt(towerAttack.damage.damage * upgradeDamagePercentage * 0.01f);
		baseElement.towerLevel += 1;
		// The total paid on this base, which DestroyTower reports as the tower's cost.
		baseElement.ectoplasmSpent += cost;

		// This runs after the damage rise, so the analytics read the new power.
		SetTowerParams(towerAttack, cost);
		AnalyticsManager.instance.TowerUpgraded();

		LevelSettings.instance.guiManager.ResetPanels();
	}

	/// <summary>
	/// Takes the tower off its base
	/// </summary>
	public void DestroyTower()
	{
		BaseElement baseElement = GetBase();

		// The analytics values are set before the event is sent and before the base is cleared.
		SetTowerParams(towerUpgrade.GetComponent<TowerAttack>(), baseElement.ectoplasmSpent);
		AnalyticsManager.instance.TowerDestroyed();

		baseElement.Clear();
		LevelSettings.instance.guiManager.ResetPanels();
	}

	/// <summary>
	/// The base the tower stands on: towers are built as children of their base
	/// </summary>
	BaseElement GetBase()
	{
		// towerUpgrade must be set and must be a child of a BaseElement; otherwise every caller
		// fails on a null.
		return towerUpgrade.transform.parent.GetComponent<BaseElement>();
	}

	/// <summary>
	/// The tower keys the Tower* analytics events read
	/// </summary>
	void SetTowerParams(TowerAttack towerAttack, int cost)
	{
		PersistentDataObject.instance.SetString(STRING_PARAMS.towerName, towerUpgrade.type.ToString());
		PersistentDataObject.instance.SetInt(INT_PARAMS.towerPower, towerAttack.damage.damage);
		PersistentDataObject.instance.SetInt(INT_PARAMS.towerCost, cost);
	}
}
