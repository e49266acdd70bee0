/*
 * Fraile adds nothing to the base controller; Start and Update do nothing.
 */
using UnityEngine;

public class FraileAnimationController : EnemyAnimationController {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
