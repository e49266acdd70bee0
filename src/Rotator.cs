/*
 * Spins the object around axis each frame at speed degrees per second, in local or world space.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public Vector3 axis;
	public bool	localAxis;
	public float speed;
	public bool random;

	void Awake(){
		useGUILayout = false;
	}
	
	void Start ()
	{
		if (random){
			// Chosen once, between zero and the set speed.
			speed = Random.Range(0.0f, speed);
		}
	}

	void Update ()
	{
		if (localAxis){
			transform.Rotate(axis, (speed * Time.deltaTime), Space.Self);
		}else{
			transform.Rotate(axis, (speed * Time.deltaTime), Space.World);
		}
	}
}
