using UnityEngine;

/// <summary>
/// A circuit: its start positions and the waypoints that the cars follow, each a Transform whose
/// children are the points.
/// </summary>
public class Campain : MonoBehaviour
{
	public Transform startPositions;
	public Transform waypoints;
}
