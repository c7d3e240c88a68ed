using System.Collections;
using UnityEngine;

/// <summary>
/// Single race scene: sets the race up from what the race menu stored, keeps the cars in race order
/// by MultiGameManager.IsHigherRank, and opens the results when the player's car ends its last lap.
/// </summary>
public class RCC_SingleGameManager : MonoBehaviour
{
	public static RCC_SingleGameManager Instance;
	public RCC_Camera carCamera;
	public Campain circuit;
	public GameObject aiCar;
	public GameObject resultWindow;
	public AudioClip winBgm;
	public ArrayList listCars = new ArrayList ();
	public int nLaps;
	int nNowRank = 0;

	void Awake ()
	{
		Instance = this;
		int nRaceNumber = PlayerPrefs.GetInt ("Race Number");
		nLaps = PlayerPrefs.GetInt ("Race " + nRaceNumber + " Laps");
		int nRacers = PlayerPrefs.GetInt ("Race " + nRaceNumber + " numberOfRacers");

		// The player's car stands on start position 0; the AI cars take the ones after it.
		for (int i = 1; i < nRacers; i++) {
			GameObject objAI = Instantiate (aiCar) as GameObject;
			objAI.name = aiCar.name + i;
			objAI.transform.position = circuit.startPositions.GetChild (i).position;
		}
		Destroy (aiCar);
	}

	void Update ()
	{
		listCars.Clear ();
		foreach (RCC_CarControllerV3 car in FindObjectsOfType<RCC_CarControllerV3> ()) {
			int i = 0;
			while (i < listCars.Count && !MultiGameManager.IsHigherRank (car, listCars [i] as RCC_CarControllerV3))
				i++;
			listCars.Insert (i, car);
		}
		nNowRank = listCars.IndexOf (carCamera.playerCar.GetComponent<RCC_CarControllerV3> ()) + 1;
	}

	public int GetNowRank ()
	{
		return nNowRank;
	}

	public void PlayWinSound ()
	{
		carCamera.GetComponentInChildren<AudioSource> ().clip = winBgm;
		carCamera.GetComponentInChildren<AudioSource> ().Play ();
	}

	public void OpenResultWindow ()
	{
		Update ();
		resultWindow.SetActive (true);
	}
}
