/*
 * Evaluates a quadratic Bezier from a start, an end and one control point, gives its derivative in
 * t, and draws both as gizmos.
 */
using UnityEngine;

public static class QuadBez {
	
	//quadratic bezier
	public static Vector3 Interp(Vector3 st, Vector3 en, Vector3 ctrl, float t){
		//get the inverse of the param
		float it = (1.0f - t);
		
		return (it*it * st) + (2f*it*t * ctrl) + (t*t * en);
	}
	
	public static Vector3 Velocity(Vector3 st, Vector3 en, Vector3 ctrl, float t){
		// Expands to 2(1-t)(ctrl-st) + 2t(en-ctrl), so the ends point along the two handles.
		return ( ((2f*st - 4f*ctrl + 2f*en)*t) + 2f*ctrl - 2f*st );
	}
	
	public static void GizmoDraw(Vector3 st, Vector3 en, Vector3 ctrl, float t){
		Gizmos.color = Color.red;
		
		Gizmos.DrawLine(st, ctrl);
		Gizmos.DrawLine(ctrl, en);
		
		Gizmos.color = Color.white;
		Vector3 init = st;
		for(int i=1; i<=20; i++){
			float pc = i/20f;
			Vector3 pos = Interp(st, en, ctrl, pc);
			
			Gizmos.DrawLine(pos, init);
			
			init = pos;
		}
		
		Gizmos.color = Color.blue;
		Vector3 point = Interp(st, en, ctrl, t);
		Gizmos.DrawLine(point, point + Velocity(st, en, ctrl, t));
	}
}
