/*
 * Fills in the result screen when it is enabled. It reads the player's rank from MultiGameManager,
 * and for first place it pays the room reward and records a win. It then lists up to three cars
 * from listCars, and for rank 4 or lower it adds a fourth row for the player. Each tab's children
 * 0 to 3 hold the rank, name, car name and lap time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SA.Common.Models;
using SA.Common.Pattern;

public class MultiResultWindow : MonoBehaviour
{

	/// <summary>
	/// At least four tabs are needed, because index 3 is always used.
	/// </summary>
	public Transform[] RankTabs;
	public Text textRank;
	public Text textReward;

	void OnEnable ()
	{
		int nRank = MultiGameManager.Instance.GetNowRank ();
		textRank.text = nRank.ToString ();
		int nReward = 0;
		// Only first place earns money: the room's "reward" custom property is added to the saved
		// Gold. The local win count also goes up by one and is submitted as a leaderboard score.
		if (nRank == 1) {
			nReward = (int)PhotonNetwork.room.customProperties ["reward"];
			int nWinCount = PlayerPrefs.GetInt ("MultiWinCount", 0);
			nWinCount++;
			PlayerPrefs.SetInt ("MultiWinCount", nWinCount);
			Singleton<GooglePlayManager>.Instance.SubmitScoreById ("YOUR_LEADERBOARD_ID", nWinCount);
		} 

		if (nReward > 0) {
			int nGold = PlayerPrefs.GetInt ("Gold");
			PlayerPrefs.SetInt ("Gold", nGold + nReward);
		}
		textReward.text = "$ " + nReward;

		MultiGameManager.Instance.PlayWinSound ();

		StartCoroutine (SetRankTabs ());
	}

	IEnumerator SetRankTabs ()
	{
		// Waits frame by frame until the ranking has produced at least one car.
		while (MultiGameManager.Instance.listCars.Count <= 0) {
			yield return null;
		}
		ArrayList listCars = MultiGameManager.Instance.listCars;
		int nCount = listCars.Count;
		// Shows the top three cars at most.
		if (nCount >= 3) {
			nCount = 3;
		}

		RCC_CarControllerV3[] carObjects = new RCC_CarControllerV3[nCount];

		for (int i = 0; i < nCount; i++) {
			carObjects [i] = listCars [i] as RCC_CarControllerV3;
		}

		// Reorders these entries by nLapTime, swapping entries i and j whenever entry i's time is
		// larger.
		for (int i = 0; i < carObjects.Length - 1; i++) {
			for (int j = 1; j < carObjects.Length; j++) {
				int jTime = carObjects [j].GetComponent<RCC_PlayerCarController> ().nLapTime;
				int iTime = carObjects [i].GetComponent<RCC_PlayerCarController> ().nLapTime;
				if (iTime > jTime) {
					RCC_CarControllerV3 temp = carObjects [j];
					carObjects [j] = carObjects [i];
					carObjects [i] = temp;
				}
			}
		}


		for (int i = 0; i < nCount; i++) {
			RCC_PlayerCarController playerControl = carObjects [i].GetComponent<RCC_PlayerCarController> ();

			RankTabs [i].GetChild (0).GetComponent<Text> ().color = Color.red;
			// The local player's row reads "You" in red, and other rows show their PhotonView ID
			// in black.
			if (carObjects [i].transform == MultiGameManager.Instance.carCamera.playerCar) {
				RankTabs [i].transform.localScale = Vector3.one * 1.0f;
				RankTabs [i].GetChild (1).GetComponent<Text> ().text = "You";
				RankTabs [i].GetChild (0).GetComponent<Text> ().color = Color.red;
				RankTabs [i].GetChild (1).GetComponent<Text> ().color = Color.red;
				RankTabs [i].GetChild (2).GetComponent<Text> ().color = Color.red;
				RankTabs [i].GetChild (3).GetComponent<Text> ().color = Color.red;
			} else {
				RankTabs [i].transform.localScale = Vector3.one * 1.0f;
				RankTabs [i].GetChild (1).GetComponent<Text> ().text = playerControl.GetComponent<PhotonView> ().viewID.ToString ();
				RankTabs [i].GetChild (0).GetComponent<Text> ().color = Color.black;
				RankTabs [i].GetChild (1).GetComponent<Text> ().color = Color.black;
				RankTabs [i].GetChild (2).GetComponent<Text> ().color = Color.black;
				RankTabs [i].GetChild (3).GetComponent<Text> ().color = Color.black;
			}


			RankTabs [i].GetChild (2).GetComponent<Text> ().text = playerControl.strCarName;

			RankTabs [i].GetChild (3).GetComponent<Text> ().text = playerControl.strLapTime;
		}

		// A player ranked fourth or lower fills the fourth tab, slightly enlarged, with their own
		// rank, car name and lap time. Otherwise that tab is hidden.
		if (MultiGameManager.Instance.GetNowRank () >= 4) {
			RankTabs [3].transform.localScale = Vector3.one * 1.1f;
			RankTabs [3].gameObject.SetActive (true);
			RCC_PlayerCarController playerControl = MultiGameManager.Instance.carCamera.playerCar.GetComponent<RCC_PlayerCarController> ();

			RankTabs [3].GetChild (0).GetComponent<Text> ().text = MultiGameManager.Instance.GetNowRank ().ToString ();
			RankTabs [3].GetChild (0).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (1).GetComponent<Text> ().text = "You";
			RankTabs [3].GetChild (1).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (2).GetComponent<Text> ().text = playerControl.strCarName;
			RankTabs [3].GetChild (2).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (3).GetComponent<Text> ().text = playerControl.strLapTime;
			RankTabs [3].GetChild (3).GetComponent<Text> ().color = Color.red;
		} else {
			RankTabs [3].gameObject.SetActive (false);
		}
	}
}
