using UnityEngine;

/// <summary>
/// A car's race progress over the circuit's waypoints, for the player's and the AI's controllers.
/// Passing the current waypoint moves on to the next; a lap is all the waypoints. The race time
/// runs from the race start until the car ends its last lap, as minutes*100000 + seconds*1000 +
/// milliseconds in nLapTime and as mm:ss.ff in strLapTime.
/// </summary>
public class RCC_RaceProgress : MonoBehaviour
{
	const float fPassRadius = 5f;

	public int totalWaypointPassed;
	public float fNextWaypointMagnitude;

	Transform waypoints;
	float fStartTime = -1f;
	float fEndTime = -1f;

	public int nLapTime {
		get {
			float fTime = fStartTime < 0 ? 0 : (fEndTime < 0 ? Time.time : fEndTime) - fStartTime;
			return (int)(fTime / 60) * 100000 + (int)(fTime % 60) * 1000 + (int)(fTime * 1000 % 1000);
		}
	}

	public string strLapTime {
		get {
			int nTime = nLapTime;
			return (nTime / 100000).ToString ("00") + ":" + (nTime % 100000 / 1000).ToString ("00") + "." + (nTime % 1000 / 10).ToString ("00");
		}
	}

	public Vector3 getCurrentWaypointpos ()
	{
		if (!waypoints) {
			Campain[] circuits = FindObjectsOfType<Campain> ();
			if (circuits.Length == 0)
				return transform.position;
			waypoints = circuits [0].waypoints;
		}
		return waypoints.GetChild (totalWaypointPassed % waypoints.childCount).position;
	}

	protected void Update ()
	{
		// A multiplayer race starts at its GO; a single race at once.
		if (fStartTime < 0 && (!MultiGameManager.Instance || MultiGameManager.Instance.startGameTime != string.Empty))
			fStartTime = Time.time;

		fNextWaypointMagnitude = (getCurrentWaypointpos () - transform.position).magnitude;
		if (!waypoints || fNextWaypointMagnitude >= fPassRadius)
			return;

		totalWaypointPassed++;
		fNextWaypointMagnitude = (getCurrentWaypointpos () - transform.position).magnitude;
		if (fEndTime >= 0 || totalWaypointPassed % waypoints.childCount != 0)
			return;

		int nLap = totalWaypointPassed / waypoints.childCount;
		int nMaxLap = MultiGameManager.Instance ? MultiGameManager.Instance.maxLap : RCC_SingleGameManager.Instance.nLaps;
		if (nLap >= nMaxLap)
			fEndTime = Time.time;
		OnLapEnd (nLap, fEndTime >= 0);
	}

	protected virtual void OnLapEnd (int nLap, bool bLastLap)
	{
	}
}
