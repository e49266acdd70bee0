/*
 * Brujo keeps the base animation setup; Start and Update are empty.
 */
using UnityEngine;

public class BrujoAnimationController : EnemyAnimationController {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
