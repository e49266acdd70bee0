using UnityEngine;

/// <summary>
/// Adds nothing of its own. All behaviour comes from EnemyController.
/// </summary>
public class SamuraiController : EnemyController
{
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
}
