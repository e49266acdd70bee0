/*
 * Tags a preview object with the ELEMENT_TYPE that PreviewElementContainer matches against.
 */
using UnityEngine;

public class PreviewElement : MonoBehaviour
{
    public ELEMENT_TYPE type;   
}
