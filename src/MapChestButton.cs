/*
 * Drives one chest icon on the map through locked, unlocked and opened states. InitChest hides the
 * object for NO_CHEST, takes the sprite from LevelManager by chest type and applies the current
 * state. UnlockChest starts an endless shake and glow and wires the button to OpenChest. OpenChest
 * stops both, hides the button, marks the chest opened and opens the chest panel for this type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapChestButton : MonoBehaviour
{
    public LevelManager.CHEST_STATE state;
    public GachaManager.CHEST_TYPES type;

    /// <summary>
    /// Holds the looping shake so that UnlockChest and OpenChest can stop it later.
    /// </summary>
    private Tweener shakeTween;

    private Image image;
    private Button openButton;
    public ParticleSystem glowChest;
    private ParticleSystem.EmissionModule emission;

    private void Awake()
    {
        image = this.GetComponent<Image>();
        openButton = this.GetComponent<Button>();
        emission = glowChest.emission;
    }

    public void InitChest()
    {
        // Fetches the components again if Awake has not run yet, as when the object has never been
        // active.
        if (image == null)
        {
            image = this.GetComponent<Image>();
        }
        if (openButton == null)
        {
            openButton = this.GetComponent<Button>();
        }

        if (type.Equals(GachaManager.CHEST_TYPES.NO_CHEST))
        {
            this.gameObject.SetActive(false);

            return;
        }

        // A chest type without a case here keeps its current sprite.
        switch (type)
        {
            case GachaManager.CHEST_TYPES.WOODEN_CHEST:
                image.sprite = LevelManager.instance.woodenChestSprite;
                break;

            case GachaManager.CHEST_TYPES.EPIC_CHEST:
                image.sprite = LevelManager.instance.epicChestSprite;
                break;

            case GachaManager.CHEST_TYPES.EVIL_CHEST:
                image.sprite = LevelManager.instance.evilChestSprite;
                break;

            case GachaManager.CHEST_TYPES.MAGIC_CHEST:
                image.sprite = LevelManager.instance.magicChestSprite;
                break;
        }
        
        switch (state)
        {
            case LevelManager.CHEST_STATE.LOCKED:
                glowChest.gameObject.SetActive(false);

                break;

            case LevelManager.CHEST_STATE.UNLOCKED:
                UnlockChest();

                break;

            case LevelManager.CHEST_STATE.OPENED:
                glowChest.gameObject.SetActive(false);
                openButton.gameObject.SetActive(false);

                break;
        }
    }

    public void UnlockChest()
    {
        Utils.Log("UnlockChest");

        // Shake loops forever until OpenChest kills it; a shake from an earlier unlock ends first.
        shakeTween.Kill(true);
        shakeTween = transform.DOShakePosition(3, 5, 30, 90, false, true).SetLoops(-1).SetEase(Ease.InOutExpo);
        
        glowChest.gameObject.SetActive(true);

        state = LevelManager.CHEST_STATE.UNLOCKED;

        // Clearing first keeps repeated unlocks from stacking several OpenChest listeners on one
        // button.
        openButton.onClick.RemoveAllListeners();
        openButton.onClick.AddListener(OpenChest);
    }

    public void OpenChest()
    {
        Utils.Log("OpenChest");

        // Unhooks OpenChest, so the chest cannot be opened again without another UnlockChest.
        openButton.onClick.RemoveAllListeners();

        glowChest.gameObject.SetActive(false);

        state = LevelManager.CHEST_STATE.OPENED;

        openButton.gameObject.SetActive(false);

        GUIManagerMenu.instance.OpenChestPanel(type, false);

        // Kill(true) completes the shake before killing it, so the icon is not left at a mid-shake
        // offset.
        shakeTween.Kill(true);
        
        AnalyticsManager.instance.MapChest();
    }
}
