/*
 * Shows the preview child whose type matches an item and sets the localized name and description
 * from that item, hiding all other children.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreviewElementContainer : MonoBehaviour
{
    public GameObject iphoneCamera;
    public GameObject ipadCamera;
    public Transform elementsParent;
    public LocalizedAsset objectName;
    public LocalizedAsset description;

    private List<PreviewElement> elements;

    private void Awake()
    {
        elements = new List<PreviewElement>();
        // Every direct child of elementsParent needs a PreviewElement, because UpdateElementInfo
        // reads the type of each entry.
        foreach(Transform child in elementsParent)
        {
            elements.Add(child.GetComponent<PreviewElement>());
        }
    }

    public void UpdateElementInfo(ItemInfo itemInfo)
    {
        for(int i = 0; i < elements.Count; i++)
        {
            // The texts change only when a child matches; with no match all children are hidden
            // and the old texts stay.
            if(elements[i].type.Equals(itemInfo.previewElementType))
            {
                objectName.localizedKey = itemInfo.objectName;
                objectName.UpdateText();
                description.localizedKey = itemInfo.description;
                description.UpdateText();

                elements[i].gameObject.SetActive(true);
            }
            else
            {
                elements[i].gameObject.SetActive(false);
            }
        }
    }
}
