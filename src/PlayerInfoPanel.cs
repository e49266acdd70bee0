/*
 * Shows gold, gems and energy as text and runs the energy refill purchase. OpenBuyMoreEnergy
 * prices a refill as missing energy times gemsPerEnergy and opens the buy-more panel with that
 * cost. The action it attaches either pays the gems and fills energy to the level's maximum or,
 * when gems are short, sends the player to the gems shop. The two timer methods show or hide the
 * buy button together with the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoPanel : MonoBehaviour
{
    public Text goldAmount;
    public Text gemsAmount;
    public Text energyAmount;
    public Button buyEnergyButton;
    public GameObject timerObject;
    public Text timerText;
    public AudioClip buyEnergySound;

    private void Awake()
    {
        // Clearing first leaves OpenBuyMoreEnergy as the only listener added from code.
        buyEnergyButton.onClick.RemoveAllListeners();
        buyEnergyButton.onClick.AddListener(OpenBuyMoreEnergy);

        Debug.Log("当前界面   PlayerInfoPanel   gemsCount = " + gemsAmount.text);

    }

    public void UpdateGoldAmount(int gold)
    {
        goldAmount.text = gold.ToString();
    }
    public void UpdateGemsAmount(int gems)
    {
        gemsAmount.text = gems.ToString();
    }
    public void UpdateEnergyAmount(int energy, int maxEnergy)
    {
        // Shown as current over maximum, so 3 and 20 give "3/20".
        energyAmount.text = energy.ToString() + "/" + maxEnergy.ToString();
    }

    public void OpenBuyMoreEnergy()
    {
        PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "muestra_refillEnergia");
        AnalyticsManager.instance.UseGUI();
        // Only the missing energy is charged: with a level maximum of 20, current energy 14 and 2
        // gems per energy, the cost is (20 - 14) * 2 = 12 gems.
        int cost = (UserManager.instance.playerLevels[UserManager.instance.level].energy - UserManager.instance.GetEnergy()) * UserManager.instance.gemsPerEnergy;

        GUIManagerMenu.instance.buyMorePanelScript.OpenBuyItem("REFILL_ENERGY_LABEL", "REFILL_ENERGY_QUESTION", cost);
        // The cost is fixed when the panel opens; the gem balance is checked only when the action
        // runs.
        GUIManagerMenu.instance.buyMorePanelScript.AddAction(() =>
            {
                GUIManagerMenu.instance.CloseBuyMore();

                if (UserManager.instance.GetGems() >= cost)
                {
                    PersistentDataObject.instance.SetString(STRING_PARAMS.itemType, "ENERGY");
                    PersistentDataObject.instance.SetString(STRING_PARAMS.itemName, "ENERGY");
                    PersistentDataObject.instance.SetInt(INT_PARAMS.productAmount, UserManager.instance.playerLevels[UserManager.instance.level].energy);
                    PersistentDataObject.instance.SetInt(INT_PARAMS.productCost, cost);
                    AnalyticsManager.instance.BuyEnergy();

                    SoundManager.instance.PlayClip(buyEnergySound, false);

                    // Energy is set straight to the level maximum rather than increased, and the
                    // gems are taken after it.
                    UserManager.instance.SetEnergy(UserManager.instance.playerLevels[UserManager.instance.level].energy, false, false);
                    UserManager.instance.ModifyGems(-cost);

                    // Refreshes the level-selected panel only while it is open, so it shows the
                    // new energy.
                    if (GUIManagerMenu.instance.levelSelectedPanel.activeSelf)
                    {
                        GUIManagerMenu.instance.levelSelectedPanelScript.UpdateInfo();
                    }
                }
                else
                {
                    // With too few gems the level panel is closed first, then the shop opens on
                    // its gems zone.
                    if(GUIManagerMenu.instance.levelSelectedPanel.activeSelf)
                    {
                        GUIManagerMenu.instance.CloseLevelSelectedPanel();
                    }

                    GUIManagerMenu.instance.OpenShopPanel(ShopPanel.ZONE.GEMS);
                }
            });
    }

    public void ActivateEnergyTimer()
    {
        buyEnergyButton.gameObject.SetActive(true);
        timerObject.SetActive(true);
    }

    public void DeactivateEnergyTimer()
    {
        buyEnergyButton.gameObject.SetActive(false);
        timerObject.SetActive(false);
    }
}
