/*
 * Runs one networked race scene over Photon: it puts the local car on a grid slot, counts down,
 * then tracks rank, lap, time and wrong-way state until the result window opens and the player
 * leaves. Start sets up the HUD and begins polling, and UpdateControllers keeps refreshing the
 * shared carControllers array that the other methods read. On the master client,
 * UpdateCheckPlayerCount sends the StartReady RPC once enough cars exist. Each client then runs
 * UpdateReadyCount, which at "GO!!!" gives control back and starts RealtimeRankProcess and
 * UpdateTimeText, whose ranked listCars MultiResultWindow also reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Global;
using SA.Common.Models;
using SA.Common.Pattern;
using System;

public class MultiGameManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it stays null until a manager's Start has run.
	/// </summary>
	public static MultiGameManager Instance;
	/// <summary>
	/// UpdateControllers replaces this every 0.05 seconds with every car controller in the scene,
	/// so an index can point to a different car as cars join or leave.
	/// </summary>
	public RCC_CarControllerV3[] carControllers;
	/// <summary>
	/// Name labels match carControllers by index, so there must be at least as many labels as cars.
	/// </summary>
	public Text[] userIDs;
	public Transform[] startingPoints;
	public Text readyText;
	public Text timerText;
	public Text rankText;
	public Text lapText;
	public GameObject cameraButton;
	/// <summary>
	/// Cars ordered from first place to last. RealtimeRankProcess rebuilds it every half second.
	/// </summary>
	public ArrayList listCars = new ArrayList();
	public Text distanceText;
	/// <summary>
	/// Written with DateTime.Now.ToString() at "GO!!!" and parsed back by UpdateTimeText.
	/// </summary>
	public string startGameTime = string.Empty;
	public GameObject resultWindow;
	public GameObject uiWindow;
	public Text textResultrank;
	public Text textReward;
	public Text textReadyTime;
	public GameObject objOver3tab;


	/// <summary>
	/// Countdown value that runs from 3 down to -1 in UpdateReadyCount.
	/// </summary>
	int nReadyCount = 0;
	public int maxLap;
	public FollowTarget miniMap;
	public RCC_Camera carCamera;
	/// <summary>
	/// The player's 1-based place. It stays 0 until ranked, or while the player car is missing from
	/// listCars.
	/// </summary>
	int nNowRank = 0;

	public GameObject exitWindow;

	// Sound
	public AudioClip[] bgms;
	public AudioClip winBgm;
	public AudioSource startSound;

	// Reverse Warning
	public GameObject wrongWayWarning;

	// Use this for initialization
	void Start ()
	{
		Instance = this;
		// With no "Laps" preference saved, the race has one lap.
		maxLap = PlayerPrefs.GetInt ("Laps", 1);
		lapText.text = "Lap 1/" + maxLap;
		lapText.gameObject.SetActive (false);
		readyText.gameObject.SetActive (false);
		timerText.gameObject.SetActive (false);
		rankText.gameObject.SetActive (false);
		cameraButton.SetActive (false);

		// 디버그용 위치 셋팅 
		if (startingPoints [0] == null) {
			// With no grid assigned, the circuit prefab named by the room's "CircuitName" property
			// is loaded and its start positions are used.
			InitStartPos ();
		}

		// Picks a random background track. Random.Range with int bounds leaves out the upper
		// bound, so every index is valid.
		carCamera.transform.GetComponentInChildren<AudioSource> ().clip = bgms [UnityEngine.Random.Range (0, bgms.Length)]; 
		carCamera.transform.GetComponentInChildren<AudioSource> ().Play ();

		// Controllers and name labels refresh every 0.05 s, and the start condition is checked
		// every 5 s.
		InvokeRepeating ("UpdateControllers", 0f, 0.05f);
		InvokeRepeating ("UpdateCheckPlayerCount", 0f, 5f);
	}

	public void InitStartPos ()
	{
		// Maps the room's circuit name to a prefab name through the "mapindex" XML data, creates
		// that prefab from Resources/Circuit, and copies the children of its Campain start
		// positions in child order.
		string strCircuitName = PhotonNetwork.room.customProperties ["CircuitName"] as string;
		string strMapname = AutoXmlParser.Instance.getAttributeFind ("mapindex", "mapname", strCircuitName, "track");
		GameObject objCircuit = Instantiate (Resources.Load ("Circuit/" + strMapname)) as GameObject;

		Transform trStartPos = objCircuit.GetComponent<Campain> ().startPositions; 
		startingPoints = new Transform[trStartPos.childCount];

		for (int i = 0; i < trStartPos.childCount; i++) {
			startingPoints [i] = trStartPos.GetChild (i);
		}
	}

	public void SetInput (float gasInput, float brakeInput, float leftInput, float rightInput, float steeringWheelInput, float gyroInput, float handbrakeInput, float NOSInput)
	{
		for (int i = 0; i < carControllers.Length; i++) {
			// Only cars that accept control and are not AI take this input.
			if (carControllers [i].canControl && !carControllers [i].AIController) {
				carControllers [i].gasInput = gasInput;
				carControllers [i].brakeInput = brakeInput;
				// Steering adds up every source. For example, left 1, right 0, wheel 0 and gyro
				// 0.2 give -0.8, and nothing here clamps it.
				carControllers [i].steerInput = (-leftInput + rightInput + steeringWheelInput + gyroInput);
				carControllers [i].handbrakeInput = handbrakeInput;
				carControllers [i].boostInput = NOSInput;
			}
		}
	}

	void Update ()
	{
		if (Input.GetKey (KeyCode.Escape)) {
			exitWindow.SetActive (true);
		}


		RCC_PlayerCarController playerControl = carCamera.playerCar.GetComponent <RCC_PlayerCarController> ();
		if (playerControl) {
			bool bWrongWay = false;
			Vector3 dir1 = carCamera.playerCar.TransformDirection (Vector3.forward);
			// A negative dot product between the car's forward axis and the offset to its current
			// waypoint means the waypoint is behind the car. For example, forward (0,0,1) and
			// offset (0,0,-5) give -5, so the warning shows.
			Vector3 dir2 = playerControl.getCurrentWaypointpos () - playerControl.transform.position;
			float fDot = Vector3.Dot (dir1, dir2);
			if (fDot < 0.0f) {
				bWrongWay = true;
			} else {
				bWrongWay = false;
			}
			if (bWrongWay) {
				wrongWayWarning.SetActive (true);
			} else {
				wrongWayWarning.SetActive (false);
			}
		}

	}

	public void PlayWinSound ()
	{
		carCamera.transform.GetComponentInChildren<AudioSource> ().clip = winBgm;
		carCamera.transform.GetComponentInChildren<AudioSource> ().Play ();
	}

	public void CloseExitWindow ()
	{
		Debug.Log ("CloseExitWindow");
		exitWindow.SetActive (false);
	}

	void UpdateControllers ()
	{

		// Queried again on every tick so that cars spawned over the network are picked up.
		carControllers = GameObject.FindObjectsOfType<RCC_CarControllerV3> ();

		// Every label is hidden first, so labels past the car count stay hidden.
		for (int i = 0; i < userIDs.Length; i++) {
			userIDs [i].gameObject.SetActive (false);
		}

		for (int i = 0; i < carControllers.Length; i++) {

			userIDs [i].gameObject.SetActive (true);

			for (int j = 0; j < PhotonNetwork.playerList.Length; j++) {
				// The label shows the "playerID" custom property of the Photon player who owns the
				// car's view.
				if (PhotonNetwork.playerList [j].ID == carControllers [i].GetComponent<PhotonView> ().ownerId) {
					userIDs [i].text = PhotonNetwork.playerList [j].customProperties ["playerID"] as string;
				}
			}

			Transform userPos = carControllers [i].GetComponent<RCC_PlayerCarController> ().user_id_pos;
			userIDs [i].transform.position = carCamera.GetCam ().WorldToScreenPoint (userPos.position);

			// A negative screen-space z means the point is behind the camera, so the label is
			// hidden.
			if (userIDs [i].transform.position.z < 0) {
				userIDs [i].gameObject.SetActive (false);
			}

		}
	}

	/// <summary>
	/// 플레이어 숫자 체크루프. 5초마다 체크해서 방장유저일때 차량 수 == 방장이 설정한 플레이어 수 일때 시작하는거.
	/// </summary>
	void UpdateCheckPlayerCount ()
	{

		// Only the master client starts the race, and only once the scene's car count reaches the
		// room maximum. Cancelling first keeps RaceStart from firing again.
		if (PhotonNetwork.isMasterClient && carControllers.Length >= PhotonNetwork.room.maxPlayers) {
			CancelInvoke ("UpdateCheckPlayerCount");
			RaceStart ();
		}

	}

	void UpdateTimeText ()
	{
		if (timerText.IsActive ()) {
			DateTime startDate = DateTime.Parse (startGameTime);
			TimeSpan timeCheck = DateTime.Now - startDate;
			// Only the Minutes and Seconds parts are shown, so a race time of 1:05:03 reads
			// "05:03".
			timerText.text = timeCheck.Minutes.ToString ("00") + ":" + timeCheck.Seconds.ToString ("00");
		}
	}

	/// <summary>
	/// 레이스 시작( 3부터 카운트 )
	/// </summary>
	void RaceStart ()
	{
		// Sent to all clients including this one, so every client runs its own countdown.
		GetComponent<PhotonView> ().RPC ("StartReady", PhotonTargets.All);
	}

	[PunRPC]
	void StartReady (PhotonMessageInfo info)
	{

		// Ends up holding the last car whose PhotonView is owned locally.
		RCC_CarControllerV3 myCar = null;
		for (int i = 0; i < carControllers.Length; i++) {
			if (carControllers [i].GetComponent<PhotonView> ().isMine) {
				myCar = carControllers [i];
			}
		}

		// Sorting by Photon player ID gives every client the same grid order. For example, IDs 1,
		// 2 and 5 put player 5 on startingPoints[2].
		SortedDictionary<int,PhotonPlayer> dicSortPlayers = new SortedDictionary<int,PhotonPlayer> ();
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			dicSortPlayers.Add (PhotonNetwork.playerList [i].ID, PhotonNetwork.playerList [i]);
		}

		int nNowOrder = 0;
		foreach (KeyValuePair<int,PhotonPlayer> item in dicSortPlayers) {
			if (item.Value.ID == PhotonNetwork.player.ID) {
				myCar.transform.position = startingPoints [nNowOrder].position;
				// Control stays off until UpdateReadyCount reaches zero.
				myCar.canControl = false;

				readyText.gameObject.SetActive (true);
				nReadyCount = 3;

				// Start Sound Play!!!
				startSound.Play ();				

				readyText.text = nReadyCount.ToString ();
				// The first tick comes after one second and shows 2.
				InvokeRepeating ("UpdateReadyCount", 1f, 1f);

				// Room Private Setting
				PhotonNetwork.room.visible = false;

				break;
			}
			nNowOrder++;
		}
	}

	/// <summary>
	/// Reals the time rank process.
	/// Update랑 비슷한 개념
	/// </summary>
	public void RealtimeRankProcess ()
	{
		// Builds listCars by insertion: each active car goes in front of the first listed car it
		// outranks, or at the end if it outranks none. For example, with [A, B] and a car C that
		// outranks B but not A, the list becomes [A, C, B].
		listCars.Clear ();

		// 1. find All RCC_CarControllerV3 for Sort
		for (int i = 0; i < carControllers.Length; i++) {

			// Destroyed Unity objects compare equal to null, so they are skipped.
			if (carControllers [i] == null) {
				continue;
			}

			if (carControllers [i].isActiveAndEnabled) {
				if (listCars.Count == 0) {
					listCars.Add (carControllers [i]);
				} else {
					for (int j = 0; j < listCars.Count; j++) {
						if (j == listCars.Count - 1) {
							// 맨 끝까지 왔다. 결정
							if (IsHigherRank (carControllers [i], listCars [j] as RCC_CarControllerV3)) {
								listCars.Insert (j, carControllers [i]);
							} else {
								listCars.Add (carControllers [i]);
							}
							break;

						} else {
							if (IsHigherRank (carControllers [i], listCars [j] as RCC_CarControllerV3)) {
								listCars.Insert (j, carControllers [i]);
								break;
							} else {
								// 계속 loop
							}
						}
					}
				}
			}

		}

		RCC_CarControllerV3 playerCar = carCamera.playerCar.GetComponent<RCC_CarControllerV3> ();

		// 2. Check My Rank
		nNowRank = 0;
		// The rank is the player car's 1-based index in listCars.
		for (int i = 0; i < listCars.Count; i++) {
			if ((listCars [i] as RCC_CarControllerV3) == playerCar) {
				nNowRank = i + 1;
				break;
			}
		}

		rankText.text = nNowRank.ToString () + "/" + listCars.Count.ToString ();


		// 3. Distance Object
		for (int i = 0; i < listCars.Count; i++) {
			// When the player is behind someone, this shows the distance to the car just ahead. In
			// first place with other cars present, it shows the distance to the car behind with a
			// minus sign. Metres are cut to whole numbers.
			if ((listCars [i] as RCC_CarControllerV3) == playerCar) {
				
				RCC_CarControllerV3 distanceObj = null;
				if (i != 0) {
					// 앞에 찾기.
					distanceObj = listCars [i - 1] as RCC_CarControllerV3;
					int nDistance = (int)Vector3.Distance (distanceObj.transform.position, playerCar.transform.position);
					distanceText.text = nDistance.ToString () + "m";
				} else {
					if (listCars.Count > 1) {
						// 뒤에 찾기
						distanceObj = listCars [i + 1] as RCC_CarControllerV3;
						int nDistance = (int)Vector3.Distance (distanceObj.transform.position, playerCar.transform.position);
						distanceText.text = "-" + nDistance.ToString () + "m";
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when obj1 should rank ahead of obj2. The car with more totalWaypointPassed
	/// wins. On a tie, the smaller fNextWaypointMagnitude wins, and equal values also return true.
	/// A car with neither AI nor player controller counts as 0 for both. For example, 12 against 12
	/// with 30 against 45 gives true.
	/// </summary>
	public static bool IsHigherRank (RCC_CarControllerV3 obj1, RCC_CarControllerV3 obj2)
	{
		// 한 바퀴 수 
		int nLap1 = 0;
		if (obj1.GetComponent<RCC_AICarController> ()) {
			nLap1 = obj1.GetComponent<RCC_AICarController> ().totalWaypointPassed;
		} else if (obj1.GetComponent<RCC_PlayerCarController> ()) {
			nLap1 = obj1.GetComponent<RCC_PlayerCarController> ().totalWaypointPassed;
		}

		int nLap2 = 0;
		if (obj2.GetComponent<RCC_AICarController> ()) {
			nLap2 = obj2.GetComponent<RCC_AICarController> ().totalWaypointPassed;
		} else if (obj2.GetComponent<RCC_PlayerCarController> ()) {
			nLap2 = obj2.GetComponent<RCC_PlayerCarController> ().totalWaypointPassed;
		}

		if (nLap1 > nLap2) {
			return true;
		} else if (nLap1 < nLap2) {
			return false;
		} else {

			float fMagnitude1 = 0;
			if (obj1.GetComponent<RCC_AICarController> ()) {
				fMagnitude1 = obj1.GetComponent<RCC_AICarController> ().fNextWaypointMagnitude;
			} else if (obj1.GetComponent<RCC_PlayerCarController> ()) {
				fMagnitude1 = obj1.GetComponent<RCC_PlayerCarController> ().fNextWaypointMagnitude;
			}
			float fMagnitude2 = 0;
			if (obj2.GetComponent<RCC_AICarController> ()) {
				fMagnitude2 = obj2.GetComponent<RCC_AICarController> ().fNextWaypointMagnitude;
			} else if (obj2.GetComponent<RCC_PlayerCarController> ()) {
				fMagnitude2 = obj2.GetComponent<RCC_PlayerCarController> ().fNextWaypointMagnitude;
			}
			
			if (fMagnitude1 <= fMagnitude2) {
				return true;
			} else {
				return false;
			} 
		}
	}


	/// <summary>
	/// Runs once a second. From 3 it shows 2, then 1, then "GO!!!" at 0, and at -1 it hides the
	/// text and stops repeating.
	/// </summary>
	void UpdateReadyCount ()
	{
		nReadyCount--;

		if (nReadyCount == 0) {
			readyText.text = "GO!!!";

			// Only the locally owned car gets control back.
			for (int i = 0; i < carControllers.Length; i++) {
				if (carControllers [i].GetComponent<PhotonView> ().isMine) {
					carControllers [i].canControl = true;
					break;
				} 
			}

		} else if (nReadyCount == -1) {
			readyText.gameObject.SetActive (false);
			CancelInvoke ("UpdateReadyCount");

		} else {
			readyText.text = nReadyCount.ToString ();
		}

		// At zero this records the start time, shows the race HUD, and starts ranking every 0.5 s
		// and the timer every 0.1 s.
		if (nReadyCount == 0) {
			startGameTime = System.DateTime.Now.ToString ();
			timerText.gameObject.SetActive (true);
			rankText.gameObject.SetActive (true);
			lapText.gameObject.SetActive (true);
			cameraButton.SetActive (true);
			distanceText.gameObject.SetActive (true);
			InvokeRepeating ("RealtimeRankProcess", 0f, 0.5f);
			InvokeRepeating ("UpdateTimeText", 0f, 0.1f);
		}
	}

	public void SetPlayerToMiniMap (Transform player)
	{
		miniMap.target = player;
	}

	/// <summary>
	/// Stops the engine of each controllable human car, then swaps the race UI for the result
	/// window, whose OnEnable pays the rewards.
	/// </summary>
	public void OpenResultWindow ()
	{
		// Stop Car
		for (int i = 0; i < carControllers.Length; i++) {
			if (carControllers [i].canControl && !carControllers [i].AIController) {
				carControllers [i].KillEngine ();
			}
		}

		resultWindow.SetActive (true);
		uiWindow.SetActive (false);
	}

	public void UpdateLapText (int nLap)
	{
		lapText.text = nLap.ToString () + "/" + maxLap;
	}


	public void GoToGarage ()
	{
		Debug.Log ("GoToGarage");
		// Stops ranking so that listCars and the rank text are no longer rebuilt while leaving.
		CancelInvoke ("RealtimeRankProcess");
		StartCoroutine (DoSwitchLevel (0));
	}

	public void GotoLobby ()
	{
		Debug.Log ("GoToLobby");
		CancelInvoke ("RealtimeRankProcess");
		StartCoroutine (DoSwitchLevel (2));
	}

	/// <summary>
	/// Waits one frame at a time until Photon reports it is disconnected, then saves nMode to
	/// "GarageMode" (0 from GoToGarage, 2 from GotoLobby) and loads the Garage scene.
	/// </summary>
	IEnumerator DoSwitchLevel (int nMode)
	{
		PhotonNetwork.Disconnect ();
		
		while (PhotonNetwork.connected) {
			yield return null;
		}
		PlayerPrefs.SetInt ("GarageMode", nMode);
		SceneManager.LoadScene ("Garage");
	}

	void OnLeftRoom ()
	{
		// After leaving the room this disconnects fully, and OnDisconnectedFromPhoton then loads
		// the Garage scene.
		Debug.Log ("OnOnLeftRoom");
		PhotonNetwork.Disconnect ();
	}

	public void OnDisconnectedFromPhoton ()
	{
		Debug.Log ("OnDisconnectedFromPhoton");
		SceneManager.LoadScene ("Garage");
	}

	public int GetNowRank ()
	{
		return nNowRank;
	}
}
