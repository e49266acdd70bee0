using UnityEngine;

/// <summary>
/// Vikingo Controller
/// </summary>
public class VikingoController : EnemyController
{
}
