/*
 * Evaluates a cubic Bezier curve and its derivative from a start, an end and two control points,
 * and draws it as a gizmo.
 */
using UnityEngine;

public static class CubicBez {
	
	public static Vector3 Interp(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t){
		float it = (1f-t);
		
		return (it*it*it * st) + (3f*it*it*t * ctrl1) + (3f*it*t*t * ctrl2) + (t*t*t * en);
	}
	
	public static Vector3 Velocity(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t){
		// Derivative of Interp with respect to t; at t=0 it is 3*(ctrl1-st), along the first
		// handle.
		return (((-3f*st + 9f*ctrl1 - 9f*ctrl2 + 3f*en) * t*t) + 
		       ((6f*st - 12f*ctrl1 + 6f*ctrl2)*t)
		       - 3f*st + 3f*ctrl1
		       );
	}
	
	public static void GizmoDraw(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2, float t){
		Gizmos.color = Color.red;
		
		// Red lines show the two handles.
		Gizmos.DrawLine(st, ctrl1);
		Gizmos.DrawLine(ctrl2, en);
		
		Gizmos.color = Color.white;
		Vector3 init = st;
		for(int i=1; i<=20; i ++){
			float pc = i/20f;
			Vector3 pos = Interp(st, en, ctrl1, ctrl2, pc);
			
			Gizmos.DrawLine(pos, init);
			
			init = pos;
		}
		
		Gizmos.color = Color.blue;
		Vector3 point = Interp(st, en, ctrl1, ctrl2, t);
		Gizmos.DrawLine(point, point + Velocity(st, en, ctrl1, ctrl2, t));
	}
}
