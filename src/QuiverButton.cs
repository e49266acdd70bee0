/*
 * Handles a click on a quiver slot: if an arrow button is linked, it becomes clickable again, the
 * arrow at this slot's index is removed through the equipment panel and the discard sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuiverButton : MonoBehaviour
{
    public Button arrowButton;
    public int index;

    public void OnClickButton()
    {
        if (arrowButton != null)
        {
            arrowButton.interactable = true;
            GUIManagerMenu.instance.equipmentPanelScript.RemoveArrow(index);
            SoundManager.instance.PlayClip(GUIManagerMenu.instance.equipmentPanelScript.discardSound, false);
        }
    }
}
