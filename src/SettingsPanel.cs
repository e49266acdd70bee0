/*
 * Sets up the settings panel and switches music and sound volume between full and silent. Each
 * setter writes the volume to GameManager, applies it through SoundManager and then calls
 * UpdateSoundInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public Button closeButton;
    public Button musicOnButton;
    public Button musicOffButton;
    public Button soundsOnButton;
    public Button soundsOffButton;
    public Button privacySettingsButton;
    public Button restoreButton;
    public Button creditsButton;

    private void Awake()
    {
        // GUIManagerMenu.instance must already exist when this Awake runs, because its method is
        // bound to the button here.
        closeButton.onClick.AddListener(GUIManagerMenu.instance.CloseSettingsPanel);
        creditsButton.gameObject.SetActive(false);
        privacySettingsButton.gameObject.SetActive(false);
        // GameObject.Find only returns active objects, so this relies on an active object named
        // PanelDown being present at startup.
        GameObject.Find("PanelDown").SetActive(false);
    }

    public void SetMusic(bool actived)
    {
        // On sets the volume to 1 and off sets it to 0, with no level in between.
        if(actived)
        {
            GameManager.instance.musicVolume = 1f;
        }
        else
        {
            GameManager.instance.musicVolume = 0f;           
        }
        SoundManager.instance.SetVolumeMusic(GameManager.instance.musicVolume);
        GameManager.instance.UpdateSoundInfo();
    }

    public void SetSounds(bool actived)
    {
        if(actived)
        {
            GameManager.instance.soundVolume = 1f;          
        }
        else
        {
            GameManager.instance.soundVolume = 0f;
        }
        SoundManager.instance.SetVolumeAll(GameManager.instance.soundVolume);
        GameManager.instance.UpdateSoundInfo();
    }

    public void ShowCredits()
    {

    }

    public void ShowPrivacySettings()
    {

    }
}
