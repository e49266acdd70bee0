/*
 * Keeps a two-point world-space line from where PlayTrail was called to the object's current
 * position, hidden until then.
 */
using UnityEngine;

[RequireComponent (typeof(LineRenderer))]
public class TrailReset : MonoBehaviour {

	LineRenderer line;

	void Awake(){
		line = GetComponent<LineRenderer>();
		
		if (line!=null){
			line.enabled = false;
		}
	}
	
	void Update(){
		UpdatePositions();
	}
	
	void UpdatePositions(){
		// Only the end follows the object; point 0 stays where PlayTrail put it.
		line.SetPosition (1, this.transform.position);
	}

	public void PlayTrail(){
		if (line==null){
			return;
		}

		line.useWorldSpace = true;

		line.SetPosition (0, this.transform.position);
		line.SetPosition (1, this.transform.position);
		
		line.enabled = true;
	}

	public void StopTrail(){
		if (line != null){
			line.enabled = false;
		}
	}
}
