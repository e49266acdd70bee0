using UnityEngine;

/// <summary>
/// Moves along a path of waypoints as a Catmull-Rom curve that passes through every point.
/// </summary>
public static class Spline
{
	/// <summary>
	/// Advances pathPosition (0 at the first point, 1 at the last) by speed world units per second
	/// of scaled time, eases it, and returns the point of the curve there. rotation turns to face
	/// the curve 1/lookAheadAmount of the path further on.
	/// </summary>
	public static Vector3 MoveOnPath(Transform[] path, Vector3 currentPosition, ref float pathPosition, ref Quaternion rotation, float speed, float lookAheadAmount, EasingType ease, bool easeIn, bool easeOut)
	{
		float length = 0f;
		for (int i = 1; i < path.Length; i++)
		{
			length += (path[i].position - path[i - 1].position).magnitude;
		}
		// A single point, or points all in one place, has no length: the mover is put on the last
		// point as finished, and the division below never sees zero.
		if (length <= 0f)
		{
			pathPosition = 1f;
			return path[path.Length - 1].position;
		}

		// A speed of 2 on a path 10 long adds 0.2 of the path per second.
		pathPosition = Mathf.Clamp01(pathPosition + speed * Time.deltaTime / length);
		Vector3[] pts = ControlPoints(path);
		Vector3 position = PointOnPath(pts, pathPosition, ease, easeIn, easeOut);

		// Facing the point ahead; at the end of the path there is none, so the last step's
		// direction is kept.
		Vector3 direction = PointOnPath(pts, Mathf.Clamp01(pathPosition + 1f / lookAheadAmount), ease, easeIn, easeOut) - position;
		if (direction.magnitude <= 0.0001f)
		{
			direction = position - currentPosition;
		}
		// Left unchanged when there is still no direction, since LookRotation needs a non-zero
		// one.
		if (direction.magnitude > 0.0001f)
		{
			rotation = Quaternion.LookRotation(direction);
		}
		return position;
	}

	/// <summary>
	/// The path's points with the first and last repeated, so the curve starts and ends on them.
	/// </summary>
	static Vector3[] ControlPoints(Transform[] path)
	{
		Vector3[] pts = new Vector3[path.Length + 2];
		for (int i = 0; i < path.Length; i++)
		{
			pts[i + 1] = path[i].position;
		}
		// Each Catmull-Rom segment needs a point before and after it; 3 waypoints give 5 control
		// points.
		pts[0] = pts[1];
		pts[pts.Length - 1] = pts[pts.Length - 2];
		return pts;
	}

	static Vector3 PointOnPath(Vector3[] pts, float t, EasingType ease, bool easeIn, bool easeOut)
	{
		float eased;
		if (easeIn && easeOut)
		{
			eased = Easing.EaseInOut(t, ease);
		}
		else if (easeIn)
		{
			eased = Easing.EaseIn(t, ease);
		}
		else if (easeOut)
		{
			eased = Easing.EaseOut(t, ease);
		}
		else
		{
			eased = t;
		}
		return CRSpline.InterpConstantSpeed(pts, eased);
	}
}
