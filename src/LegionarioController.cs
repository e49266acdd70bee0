using UnityEngine;

/// <summary>
/// Legionario (enemigo cuadrilatero)
/// </summary>
public class LegionarioController : EnemyController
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
