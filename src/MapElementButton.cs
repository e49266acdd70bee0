/*
 * Shows one level marker on the map, either as a peon button for a level not yet completed or as a
 * flag for a completed one. ResetMapElement hides both buttons and the level number. ActivatePeon
 * and ActivateFlag each call it first, then show one button, number the level and make the button
 * open the level-selected panel with this element. ActivateFlag also sets the flag sprites and lit
 * stars from the level's difficulty state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapElementButton : MonoBehaviour
{
    public enum MAP_ITEM_STATE
    {
        NOT_COMPLETED,
        COMPLETED
    }

    public MAP_ITEM_STATE state;
    public Text levelNumberText;

    [HideInInspector]
    public int levelIndex;

    [Header("Not Completed Button")]
    public Button notCompletedButton;
    public ParticleSystem glowPeon;
    public ParticleSystem smokePeon;
    public ParticleSystem eyesPeon;
    public ParticleSystem dustPeon;

    [Header("Completed Button")]
    public Button completedButton;
    public Sprite easyFlagNormal;
    public Sprite easyFlagPushed;
    public Sprite normalFlagNormal;
    public Sprite normalFlagPushed;
    public Sprite hardFlagNormal;
    public Sprite hardFlagPushed;
    public Image[] stars;
    public ParticleSystem[] starsEffect;
    public Sprite starOn;
    public ParticleSystem dustFlag;
    public ParticleSystem easyFlagParticles;
    public ParticleSystem normalFlagParticles;
    public ParticleSystem hardFlagParticles;

    private void Awake()
    {
        // Elements marked completed in the scene keep their buttons as placed; only not-completed
        // ones start fully hidden.
        if (state.Equals(MAP_ITEM_STATE.NOT_COMPLETED))
        {
            ResetMapElement();
        }
    }

    public void ResetMapElement()
    {
        notCompletedButton.gameObject.SetActive(false);
        completedButton.gameObject.SetActive(false);
        levelNumberText.gameObject.SetActive(false);
    }

    public void ActivateFlag(LevelManager.LevelInfoData levelInfoData)
    {
        ResetMapElement();

        completedButton.gameObject.SetActive(true);

        // Clearing before adding keeps repeated activations from opening the panel several times
        // per click.
        completedButton.onClick.RemoveAllListeners();
        completedButton.onClick.AddListener(() =>
        {
            GUIManagerMenu.instance.OpenLevelSelectedPanel(this);
        });

        levelNumberText.gameObject.SetActive(true);
        // The enum value is shifted by one for display: value 0 shows "1" and value 4 shows "5".
        levelNumberText.text = ((int)levelInfoData.levelName + 1).ToString();

        state = MAP_ITEM_STATE.COMPLETED;

        // A fresh SpriteState carries only the pressed sprite, so any highlighted, selected or
        // disabled sprites on the button are replaced with none.
        SpriteState spriteState = new SpriteState();
        // The number of lit stars follows the difficulty: EASY lights star 0, MEDIUM stars 0 and
        // 1, HARD stars 0 to 2, and only the effect of the highest lit star plays. Stars are only
        // ever turned on here.
        switch (levelInfoData.levelState)
        {
            case LevelManager.LEVEL_STATE.EASY:
                completedButton.image.sprite = easyFlagNormal;
                spriteState.pressedSprite = easyFlagPushed;
                completedButton.spriteState = spriteState;
                stars[0].sprite = starOn;
                starsEffect[0].Play();
                break;

            case LevelManager.LEVEL_STATE.MEDIUM:
                completedButton.image.sprite = normalFlagNormal;
                spriteState.pressedSprite = normalFlagPushed;
                completedButton.spriteState = spriteState;
                stars[0].sprite = starOn;
                stars[1].sprite = starOn;
                starsEffect[1].Play();
                break;

            case LevelManager.LEVEL_STATE.HARD:
                completedButton.image.sprite = hardFlagNormal;
                spriteState.pressedSprite = hardFlagPushed;
                completedButton.spriteState = spriteState;
                stars[0].sprite = starOn;
                stars[1].sprite = starOn;
                stars[2].sprite = starOn;
                starsEffect[2].Play();
                break;
        }
    }

    public void ActivatePeon(LevelManager.LEVEL_NAME lvlName)
    {
        ResetMapElement();

        notCompletedButton.gameObject.SetActive(true);

        notCompletedButton.onClick.RemoveAllListeners();
        notCompletedButton.onClick.AddListener(() =>
        {
            GUIManagerMenu.instance.OpenLevelSelectedPanel(this);
        });

        levelNumberText.gameObject.SetActive(true);
        // Numbered the same way as in ActivateFlag, the enum value plus one.
        levelNumberText.text = ((int)lvlName + 1).ToString();

        state = MAP_ITEM_STATE.NOT_COMPLETED;
    }
}
