/*
 * Holds the chest's scene references; UpdateChainsMaterial assigns one material to every chain
 * renderer, and an empty array leaves nothing changed.
 */
using DG.Tweening;
using UnityEngine;

public class ChestModel : MonoBehaviour {

    public ParticleSystem auraParticles;
    public Animation chestAnim;
    public LightAnimation lightAnimation;
    public EjectParts ejectParts;
    public SkinnedMeshRenderer model;
    public MeshRenderer[] chains;
    
    public void UpdateChainsMaterial(Material m)
    {
        for (int i = 0; i < chains.Length; i++)
        {
            chains[i].material = m;
        }
    }
}
