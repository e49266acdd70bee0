/*
 * Drives a confirm-purchase panel: callers open it with localization keys and a price, then attach
 * the buy action with AddAction; the close button plays a sound and closes it through
 * GUIManagerMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMorePanel : MonoBehaviour
{
    public LocalizedAsset title;
    public LocalizedAsset question;
    public Text cost;
    public Button buyMoreButton;
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.instance.PlayClip(GUIManagerMenu.instance.closeSound, false);
            GUIManagerMenu.instance.CloseBuyMore();
        });
    }

    public void OpenBuyMore(string tit, string quest, int c)
    {
        GUIManagerMenu.instance.OpenBuyMore();

        title.localizedKey = tit;
        title.UpdateText();
        question.localizedKey = quest;
        question.UpdateText();

        // The price is given in gold and shown as its gem equivalent, unlike OpenBuyItem, which
        // shows c unchanged.
        cost.text = UserManager.instance.GetGemsPerGold(c).ToString();    
    }

    public void OpenBuyItem(string tit, string quest, int c)
    {
        GUIManagerMenu.instance.OpenBuyMore();

        title.localizedKey = tit;
        title.UpdateText();
        question.localizedKey = quest;
        question.UpdateText();

        cost.text = c.ToString();
    }

    public void AddAction(System.Action action)
    {
        // Clearing first keeps only the latest action bound, so reopening the panel for another
        // purchase does not run earlier actions too.
        buyMoreButton.onClick.RemoveAllListeners();
        buyMoreButton.onClick.AddListener(() =>
        {
            action();
        }
        );
    }
}
