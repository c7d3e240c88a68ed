using UnityEngine;

/// <summary>
/// A player's car: its race progress and, on the local player's car, the race camera, the minimap,
/// the lap text and the results.
/// </summary>
public class RCC_PlayerCarController : RCC_RaceProgress
{
	public string strCarName;
	public Transform user_id_pos;

	void Start ()
	{
		if (!IsLocal ())
			return;

		if (MultiGameManager.Instance) {
			MultiGameManager.Instance.carCamera.playerCar = transform;
			MultiGameManager.Instance.SetPlayerToMiniMap (transform);
		} else {
			RCC_SingleGameManager.Instance.carCamera.playerCar = transform;
		}
	}

	// In a multiplayer race only the car whose PhotonView is mine.
	bool IsLocal ()
	{
		PhotonView view = GetComponent<PhotonView> ();
		return !view || view.isMine;
	}

	protected override void OnLapEnd (int nLap, bool bLastLap)
	{
		if (!IsLocal ())
			return;

		if (!bLastLap) {
			if (MultiGameManager.Instance)
				MultiGameManager.Instance.UpdateLapText (nLap + 1);
		} else if (MultiGameManager.Instance) {
			MultiGameManager.Instance.OpenResultWindow ();
		} else {
			RCC_SingleGameManager.Instance.OpenResultWindow ();
		}
	}
}
