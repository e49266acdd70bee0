using UnityEngine;
using System.Collections;

using Interpolation;

/// <summary>
/// Moves the object from its start toward an end point while adding a vertical arc from launch
/// speed and a gravity of -9.81.
/// </summary>
public class ParabolicMove : MonoBehaviour {

	//the angle used to shot the next object
	public float throwAngle = 45f;
	//the speed used to calc the time of flight of consequently this distance that will traveled
	public float speedHeight = 9.8f;
	//the speed L of the move
	public float moveSpeed = 1.5f;
	
	public Functions.EaseType easeType;
	
	public bool lookAtDirection;
	
	//--------

	public event System.Action InitMoveAction = () => {};
	/// <summary>
	/// Like InitMoveAction above, this starts with an empty handler, so both events can be invoked
	/// without a null check.
	/// </summary>
	public event System.Action EndMoveAction  = () => {};
	
	float currentPerc = 0f;

	Vector3 currentPos = Vector3.zero;
	Vector3 initPos = Vector3.zero;
	Vector3 endPos  = Vector3.zero;

	float speedY = 0f;
	float speedX = 0f;
	
	float fulltime = 0f;
	
	V3Interpolator moveInterpolator;
	
	Functions.EaseFunction easingFunc;
	
	void Awake(){
		useGUILayout = false;
		moveInterpolator = default(V3Interpolator);
		
		SetEaseFuncs(easeType);
	}
	void SetEaseFuncs(Functions.EaseType type)
	{
		moveInterpolator.SetEaseFunction(type);
		
		easingFunc = Functions.GetEaseFunction(type);
	}
	
	public void Init(){
		PrepareParabolicShot();
		StartCoroutine(ParabolicMoveProcess());
	}
	
	public void Init(Transform target){
		PrepareParabolicShot(target);
		StartCoroutine(ParabolicMoveProcess());
	}
	
	public void Init(Vector3 endPosition){
		PrepareParabolicShot(endPosition);
		StartCoroutine(ParabolicMoveProcess());
	}
	
	void PrepareParabolicShot(){
		currentPerc = 0f;
		
		//the horizontal speed will be static
		speedX = speedHeight * Mathf.Cos(Mathf.Deg2Rad * throwAngle);
		speedY = speedHeight * Mathf.Sin(Mathf.Deg2Rad * throwAngle);
		
		// Time to rise and fall back to launch height, 2·speedY/9.81. With speedHeight 9.8 at 45
		// degrees, speedY is about 6.93 and fulltime about 1.41.
		fulltime = -2 * speedY * 1 / -9.81f;
		
		initPos = transform.position;
		endPos = initPos + new Vector3(speedX * fulltime,
		                     MotionEq.ConstantLinearAccel(speedY, -9.81f, fulltime),
		                     0f);
	}
	
	void PrepareParabolicShot(Transform target){
		currentPerc = 0f;
	
		//the horizontal speed will be static
		speedY = speedHeight * Mathf.Sin(Mathf.Deg2Rad * throwAngle);
		
		fulltime = -2 * speedY * 1 / -9.81f;
		
		initPos = transform.position;
		endPos = target.position;
		
	}
	
	void PrepareParabolicShot(Vector3 endPosition){
		currentPerc = 0f;
		
		//the horizontal speed will be static
		speedY = speedHeight * Mathf.Sin(Mathf.Deg2Rad * throwAngle);
		
		fulltime = -2 * speedY * 1 / -9.81f;
		
		initPos = transform.position;
		endPos = endPosition;
	}
	
	
	IEnumerator ParabolicMoveProcess(){
		float result=0f;
	
		moveInterpolator.Init(ref initPos, ref endPos, moveSpeed, Functions.EaseType.LINEAR);
		
		//Set Linear effect only for calculation of translate on xz
		SetEaseFuncs(easeType);
		
		InitMoveAction();
				
		while(moveInterpolator.NotEnded){
			// Progress grows by moveSpeed per second. With 1.5 it reaches 1 after about 0.67
			// seconds, and stops there, so the last frame lands on the end point.
			currentPerc = Mathf.Clamp01(currentPerc + moveSpeed * Time.deltaTime);
			
			currentPos = moveInterpolator.UpdateClampedPerc(Time.deltaTime);
			
			// Eased progress is scaled to flight time for the height term only.
			result = fulltime * easingFunc((float)currentPerc);
			
			currentPos.y += MotionEq.ConstantLinearAccel(speedY, -9.81f, result);
			
			// Facing the new point before moving there turns the object along its path.
			if (lookAtDirection){
				transform.LookAt(currentPos);
			}
			
			transform.position = currentPos;
			
			yield return null;
		}
		
		EndMoveAction();
	}
	
	//for visualize in editor
	void GizmoPrepareParabolicShot(){
		//the horizontal speed will be static
		speedX = speedHeight * Mathf.Cos(Mathf.Deg2Rad * throwAngle);
		speedY = speedHeight * Mathf.Sin(Mathf.Deg2Rad * throwAngle);
		
		fulltime = -2 * speedY * 1 / -9.81f;
	}

	void OnDrawGizmos(){
		// Speeds are recomputed from inspector values so the preview follows edits.
		GizmoPrepareParabolicShot();
	
		Gizmos.color = Color.blue;
		
		Vector3 init = initPos;
		
		// A bound of 1.1 lets the last sample near t = 1 survive float rounding. Clamp01 keeps the
		// line from passing the end point.
		for( float t=0f; t<(1.0f + 0.1f) ; t +=0.1f ){
			float result = fulltime * t;
			
			Vector3 pos = Vector3.Lerp(initPos, endPos, Mathf.Clamp01(t));
			pos.y += MotionEq.ConstantLinearAccel(speedY, -9.81f, result);
				
			Gizmos.DrawLine(init, pos);
			
			init=pos;
		}
	}
}
