using UnityEngine;

/// <summary>
/// The archer's aiming reticle on the battle GUI. GUIManager only holds a reference to it; the
/// reticle itself is scene art.
/// </summary>
public class CharacterReticleController : MonoBehaviour
{
}
