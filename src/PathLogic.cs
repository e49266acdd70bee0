using UnityEngine;

/// <summary>
/// A path the enemies walk, made of stretches. wayPointsInit is the first stretch, from the spawn
/// point to its last waypoint; each stretch ends on a WayPointLogic whose nextWayPoints give the
/// stretch that leaves it.
/// </summary>
public class PathLogic : MonoBehaviour
{
	public Transform[] wayPointsInit;

	/// <summary>
	/// Sets the enemy on the stretch wayPoints from its start.
	/// </summary>
	public void StartPath(ref StageInfo.PathEnemyInfo info, Transform[] wayPoints)
	{
		info.miniPath = wayPoints;
		info.step = 0f;
		// wayPoints needs at least one point; its last one ends the stretch.
		info.wpFinish = wayPoints[wayPoints.Length - 1];
	}

	/// <summary>
	/// Moves the enemy on to the stretch that leaves the waypoint it has reached. At the path's
	/// last waypoint there is none, and the enemy stays where it is.
	/// </summary>
	public void GetNewWayPoint(ref StageInfo.PathEnemyInfo info)
	{
		Transform[] next = info.wpFinish.GetComponent<WayPointLogic>().nextWayPoints;
		if (next.Length > 0)
		{
			// The stretch starts on the waypoint just reached so the curve goes on from where the
			// enemy stands; two next points give a stretch of three.
			Transform[] stretch = new Transform[next.Length + 1];
			stretch[0] = info.wpFinish;
			next.CopyTo(stretch, 1);
			StartPath(ref info, stretch);
		}
	}
}
