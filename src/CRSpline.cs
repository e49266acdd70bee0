/*
 * Evaluates a Catmull-Rom spline whose first and last points only shape the ends, so the curve
 * runs from pts[1] to pts[Length-2] and needs at least four points. Interp and Velocity spread t
 * in [0,1] evenly over the Length-3 sections, InterpConstantSpeed picks the section by accumulated
 * chord length, and GizmoDraw samples Interp to draw the curve.
 */
using UnityEngine;

public static class CRSpline {

	public static Vector3 Interp(Vector3[] pts, float t){
		int numSections = pts.Length - 3;
		// Clamping to the last section makes t=1 land on that section with u=1 instead of indexing
		// past the array; with 6 points, t=0.5 gives 1.5, so section 1 with u=0.5, using pts[1] to
		// pts[4].
		int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
		
		float u = t * numSections - currPt;
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		// At u=0 this returns b and at u=1 it returns c, so neighbouring sections meet at the
		// shared point.
		return 0.5f * ( (-a + 3f*b - 3f*c + d) * (u*u*u) 
				+ (2f*a - 5f*b + 4f*c -d) * (u*u) 
				+ (-a + c) * u 
				+ 2f*b);
	}
	
	public static Vector3 InterpConstantSpeed(Vector3[] pts, float t){
		int  numSections = pts.Length - 3;
		
		float totalLength = 0f;
		
		float[] cache = new float[pts.Length -1];		
		for (int i=0; i<pts.Length-1; i++){
			Vector3 diff = pts[i+1] - pts[i];
			float distance = diff.magnitude;
			cache[i] = distance;
			
			totalLength+=distance;
		}
	
			
		int currPt = 1;
		float accumLength = 0;
		double u = 0;
		double start, end;
				
		// Walks segments from pts[1] until t falls inside a segment's share of the summed chord
		// lengths; u is then t's fraction within that share.
		do{			
			start = accumLength / totalLength;
			end = (accumLength + cache[currPt]) / totalLength;
						
			u = (t-start) / (end-start);
			
			if (!(u<0 || u>1)){
				break;
			}else{
				accumLength += cache[currPt];
				currPt++;
			}
			
		}while(currPt < numSections+1);
		
		currPt = Mathf.Min(currPt, numSections);
		
		u=Mathf.Clamp01((float)u);
		
		Vector3 a = pts[currPt-1];
		Vector3 b = pts[currPt];
		Vector3 c = pts[currPt+1];
		Vector3 d = pts[currPt+2];
		
		return 0.5f * ( (-a + 3f*b - 3f*c + d) * (float)(u*u*u) 
				+ (2f*a - 5f*b + 4f*c -d) * (float)(u*u) 
				+ (-a + c) * (float)u 
				+ 2f*b);
	}
	
	public static Vector3 Velocity(Vector3[] pts, float t){
		int numSections = pts.Length - 3;
		int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
		
		float u = t * numSections - currPt;
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		
		return 1.5f*(-a + 3f*b - 3f*c + d) * (u*u) + 
			(2f*a - 5f*b + 4f*c - d) * u + 
			0.5f*c - 0.5f * a;
	}
	
	public static void GizmoDraw(Vector3[] pts, float t){
		Gizmos.color = Color.white;
		Vector3 start = Interp(pts, 0);
		for(int i=1; i<=20; i++){
			float pc = i/20f;
			Vector3 pos = Interp(pts, pc);
			
			Gizmos.DrawLine(pos, start);
			
			start = pos;
			
		}
		
		Gizmos.color = Color.blue;
		Vector3 p = Interp(pts, t);
		Gizmos.DrawLine(p, p+Velocity(pts, t));
	}
}
