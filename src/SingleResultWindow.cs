/*
 * Pays out and shows the result of a single race when the window opens. OnEnable reads the race
 * index saved by the race menu and the player's rank, then adds the gold reward. For a first place
 * it also unlocks the next race and an achievement. A coroutine then fills the rank tabs with the
 * first three listed cars ordered by lap time, plus a fourth tab for the player when placed fourth
 * or lower, and saves the player's best lap for the race.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SingleResultWindow : MonoBehaviour 
{
	/// <summary>
	/// Tab 3 shows the player when ranked fourth or lower. Each tab's Text children are read by
	/// position: 0 rank, 1 racer, 2 car, 3 lap time.
	/// </summary>
	public Transform[] RankTabs;

	public Text textRank;
	public Text textReward;	

	int nRaceNumber;

	void OnEnable()
	{
		// Index of the race just run, as written by SingleRacesWindow.ClickSelectRace.
		nRaceNumber = PlayerPrefs.GetInt ("Race Number");
		int nRank = RCC_SingleGameManager.Instance.GetNowRank();
		textRank.text = nRank.ToString ();

		int nReward = 0;
		// Only ranks 1 to 3 are paid from the campaign sheet; any other rank keeps a reward of 0,
		// so no gold is added.
		if(nRank == 1)
		{
			nReward = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("campaign", nRaceNumber, "1st"));

			// Lets SingleRacesWindow show race nRaceNumber + 1 as unlocked. The pref is written on
			// every win, so a repeated win leaves it unchanged.
			PlayerPrefs.SetInt ("IsUnLockRace" + (nRaceNumber+1), 1);
			// Races 0 to 27 each map to one achievement; higher indices unlock none.
			switch (nRaceNumber) 
			{
			case 0:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_01");
				break;
			case 1:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_02");
				break;
			case 2:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_03");
				break;
			case 3:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_04");
				break;
			case 4:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_05");
				break;
			case 5:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_06");
				break;
			case 6:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_07");
				break;
			case 7:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_08");
				break;
			case 8:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_09");
				break;
			case 9:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_10");
				break;
			case 10:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_11");
				break;
			case 11:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_12");
				break;
			case 12:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_13");
				break;
			case 13:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_14");
				break;
			case 14:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_15");
				break;
			case 15:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_16");
				break;
			case 16:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_17");
				break;
			case 17:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_18");
				break;
			case 18:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_19");
				break;
			case 19:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_20");
				break;
			case 20:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_21");
				break;
			case 21:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_22");
				break;
			case 22:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_23");
				break;
			case 23:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_24");
				break;
			case 24:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_25");
				break;
			case 25:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_26");
				break;
			case 26:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_27");
				break;
			case 27:
				SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_28");
				break;
			}

		}
		else if (nRank == 2)
		{
			nReward = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("campaign", nRaceNumber, "2nd"));
		}
		else if (nRank == 3)
		{
			nReward = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("campaign", nRaceNumber, "3rd"));
		}

		//핸들링 차등지급
		if(PlayerPrefs.GetInt("Mobile Steering Type") != 1)
		{
			// This is the same 20% uplift the race menu shows, so the amount paid matches its
			// reward text: 500 becomes 600.
			nReward = nReward * 12 / 10;
		}

		if (nReward > 0) 
		{
			int gold = PlayerPrefs.GetInt ("Gold");
			PlayerPrefs.SetInt ("Gold", gold + nReward);
		}

		textReward.text = "$ " + nReward;

		RCC_SingleGameManager.Instance.PlayWinSound ();
		// The tabs are filled in a coroutine, which waits until the car list has entries.
		StartCoroutine(SetRankTabs ());
	}

	IEnumerator SetRankTabs()
	{
		// Checks once per frame until the game manager's car list has at least one entry.
		while (RCC_SingleGameManager.Instance.listCars.Count <= 0) 
		{
			yield return null;
		}
		ArrayList listCars = RCC_SingleGameManager.Instance.listCars;
		// Only the first three cars of the list are ranked; with fewer cars, fewer tabs are
		// filled.
		int nCount = listCars.Count;
		if (nCount >= 3)
			nCount = 3;
		RCC_CarControllerV3[] cars = new RCC_CarControllerV3[nCount];
		for (int i = 0; i < nCount; i++) 
		{
			cars [i] = listCars [i] as RCC_CarControllerV3;
		}

		// Sorts the cars, at most three, by nLapTime with the lowest first. Times 300, 100, 200
		// become 100, 300, 200 on the first pass and 100, 200, 300 on the second.
		for (int j=0; j<cars.Length-1; j++)
		{
			for(int i=1; i<cars.Length; i++)
			{
				// The player's car is identified by comparing its transform with the camera's
				// playerCar, and its time comes from RCC_PlayerCarController. Every other car's
				// time comes from RCC_AICarController.
				int iTime = 0;
				if(cars[i].transform == RCC_SingleGameManager.Instance.carCamera.playerCar)
				{
					iTime = cars[i].GetComponent<RCC_PlayerCarController>().nLapTime;
				}
				else
				{
					iTime = cars[i].GetComponent<RCC_AICarController>().nLapTime;
				}

				int jTime = 0;
				if(cars[j].transform == RCC_SingleGameManager.Instance.carCamera.playerCar)
				{
					jTime = cars[j].GetComponent<RCC_PlayerCarController>().nLapTime;
				}
				else
				{
					jTime = cars[j].GetComponent<RCC_AICarController>().nLapTime;
				}

				if (jTime > iTime)
				{
					RCC_CarControllerV3 temp = cars[i];
					cars[i] = cars[j];
					cars[j] = temp;
				}
			}
		}

		for(int i=0; i<nCount; i++)
		{
			// The player's tab is drawn in red with "You"; AI tabs are drawn in black with the
			// AI's racer name.
			if(cars[i].transform == RCC_SingleGameManager.Instance.carCamera.playerCar)
			{
				RCC_PlayerCarController playerControl = cars[i].GetComponent<RCC_PlayerCarController>();
				RankTabs[i].GetChild(0).GetComponent<Text>().color = Color.red;
				RankTabs[i].GetChild(1).GetComponent<Text>().text = "You";
				RankTabs[i].GetChild(1).GetComponent<Text>().color = Color.red;
				RankTabs[i].GetChild(2).GetComponent<Text>().text = playerControl.name;
				RankTabs[i].GetChild(2).GetComponent<Text>().color = Color.red;
				RankTabs[i].GetChild(3).GetComponent<Text>().text = playerControl.strLapTime;
				RankTabs[i].GetChild(3).GetComponent<Text>().color = Color.red;
			}
			else
			{
				RCC_AICarController enemyControl = cars[i].GetComponent<RCC_AICarController>();
				RankTabs[i].transform.localScale = Vector3.one * 1f;
				RankTabs[i].GetChild(0).GetComponent<Text>().color = Color.black;
				RankTabs[i].GetChild(1).GetComponent<Text>().text = enemyControl.strRacerName;
				RankTabs[i].GetChild(1).GetComponent<Text>().color = Color.black;
				RankTabs[i].GetChild(2).GetComponent<Text>().text = enemyControl.name;
				RankTabs[i].GetChild(2).GetComponent<Text>().color = Color.black;
				RankTabs[i].GetChild(3).GetComponent<Text>().text = enemyControl.strLapTime;
				RankTabs[i].GetChild(3).GetComponent<Text>().color = Color.black;
			}
		}

		// Saves the lap at any rank, only when no best exists (0) or the new time is lower; the
		// encoding is the same as in the race menu.
		int nPlayerLapTime = RCC_SingleGameManager.Instance.carCamera.playerCar.GetComponent<RCC_PlayerCarController> ().nLapTime;
		int nBestLap = PlayerPrefs.GetInt ("Single Best Lap " + nRaceNumber , 0);
		if(nBestLap == 0 || nPlayerLapTime < nBestLap)
			PlayerPrefs.SetInt ("Single Best Lap " + nRaceNumber, nPlayerLapTime);

		// At rank 4 or lower the player is outside the three tabs, so tab 3 shows them with their
		// rank number; otherwise tab 3 is hidden.
		if (RCC_SingleGameManager.Instance.GetNowRank () >= 4) 
		{
			RankTabs[3].transform.localScale = Vector3.one * 1f;
			RankTabs[3].gameObject.SetActive (true);

			RCC_PlayerCarController playerControl = RCC_SingleGameManager.Instance.carCamera.playerCar.GetComponent<RCC_PlayerCarController> ();
			RankTabs[3].GetChild(0).GetComponent<Text>().text = RCC_SingleGameManager.Instance.GetNowRank().ToString();
			RankTabs [3].GetChild (0).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (1).GetComponent<Text> ().text = "You";
			RankTabs [3].GetChild (1).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (2).GetComponent<Text> ().text = playerControl.strCarName;
			RankTabs [3].GetChild (2).GetComponent<Text> ().color = Color.red;
			RankTabs [3].GetChild (3).GetComponent<Text> ().text = playerControl.strLapTime;
			RankTabs [3].GetChild (3).GetComponent<Text> ().color = Color.red;
		} 
		else 
		{
			RankTabs[3].gameObject.SetActive (false);
		}


	}
}
