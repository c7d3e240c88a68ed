/*
 * Lists campaign races from the "campaign" sheet in pages of 16 icons, shows the details and
 * rewards of the selected race, and starts it. UpdateUI rebuilds the icons for the page that
 * begins at nPage by cloning firstRaceIcon. An icon click comes back through ClickRaceIcon, which
 * fills the detail texts and the reward strings. ClickSelectRace spends one booster, writes the
 * chosen race's settings into PlayerPrefs and calls the garage manager after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleRacesWindow : MonoBehaviour 
{
	/// <summary>
	/// Number of races, held at -1 until UpdateUI first counts the sheet's index column, then
	/// cached for later calls.
	/// </summary>
	private int nStageCount = -1;

	public GameObject prevButton;
	public GameObject nextButton;

	public GameObject firstRaceIcon;

	public int activeRaceIconIndex;
	public int nPage = 0;

	public Text raceNameText;
	public Text lapText;
	public Text racersText;
	public Text rewardText;
	public Text bestText;
    public Text guideText;

	string strReward1st;
	string strReward2nd;
	string strReward3rd;
	string strRacers;
	string strLaps;

	bool bIsGoRace = false;

	void OnEnable()
	{
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            guideText.text = "이전 렐리에서 1위를 하면 다음 상위 렐리에 참가할수 있습니다.";
        }
        else
        {
            guideText.text = "Previous rally in the first place, you can join the next rally.";
        }

		bIsGoRace = false;

		nPage = 0;
		activeRaceIconIndex = 0;
		UpdateUI ();

		// Selecting the first icon fills the detail texts and the reward strings that
		// ClickSelectRace parses. Race 0 is never locked, so this click is not ignored.
		firstRaceIcon.GetComponent<SingleRaceIcon>().ClickRaceIcon();
	}

	public void UpdateUI()
	{
		if (nPage <= 0)
			prevButton.SetActive (false);
		else
			prevButton.SetActive (true);

		if (nStageCount == -1)
			nStageCount = AutoXmlParser.Instance.getSheetAttributeList ("campaign", "index").Count;

		int nPageStages = nStageCount;

		// nPage holds the first race index of the page, not a page number. Next is hidden on the
		// page that holds the last race: with 16 races on page 0, with 20 races on page 16.
		if (nPage+16 >= nStageCount)
			nextButton.SetActive (false);
		else 
			nextButton.SetActive (true);

		// Every clone from the previous build is destroyed, while firstRaceIcon is kept for reuse.
		// Destroy takes effect at the end of the frame, so childCount does not shrink during the
		// loop.
		Transform iconParent = firstRaceIcon.transform.parent;
		if (iconParent.childCount > 0)
		{
			for (int i=0; i<iconParent.childCount; i++ )
			{
				Transform child = iconParent.GetChild (i);
				if (child != firstRaceIcon.transform)
					Destroy (child.gameObject);
			}
		}



		float raceIconPosX = 0;
		float raceIconPosY = 0;


		// Icons on this page are the races left from nPage, capped at 16; with 20 races and nPage
		// 16 that gives 4.
		nPageStages -= nPage;
		if (nPageStages > 16)
			nPageStages = 16;

		for (int i=0; i<nPageStages; i++)
		{
			int nStage = nPage + i;
			if (nStage >= nStageCount)
				break;
			
			string raceMapName = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", nStage, "trackmap");
			string raceMapImageName = "S_" + AutoXmlParser.Instance.getAttributeFind ("track", "index", raceMapName, "trackname");
			GameObject a_icon = null;
			if (i == 0) 
				a_icon = firstRaceIcon;
			else
				a_icon = Instantiate (firstRaceIcon, firstRaceIcon.transform.parent) as GameObject;
			
			a_icon.name = raceMapImageName;

			SingleRaceIcon a_raceIcon = a_icon.GetComponent<SingleRaceIcon> ();
			a_raceIcon.raceIconImage.sprite = Resources.Load<Sprite> ("RaceIcon/" + raceMapImageName);
			a_raceIcon.nIndex = nStage;
			a_raceIcon.raceWindow = this;

			// Race 0 is always open. Any other race opens once its IsUnLockRace pref is 1, which
			// SingleResultWindow sets after a first place in the race before it.
			if (nStage == 0) 
				a_raceIcon.lockObj.SetActive (false);
			else
			{
				if (PlayerPrefs.GetInt ("IsUnLockRace" + nStage) == 1)
					a_raceIcon.lockObj.SetActive (false);
				else
					a_raceIcon.lockObj.SetActive (true);
			}

			if (activeRaceIconIndex == a_raceIcon.nIndex)
				a_icon.GetComponent<Image> ().color = Color.white;
			else
				a_icon.GetComponent<Image> ().color = Color.black;
			
			// Icons fill rows of four: x steps by 100 and wraps at 400, and each wrap moves y down
			// by 70. The fifth icon therefore lands at (0, -70).
			a_icon.transform.localPosition = new Vector3 (raceIconPosX, raceIconPosY, 0);
			raceIconPosX += 100;
			if (raceIconPosX >= 400)
			{
				raceIconPosX = 0;
				raceIconPosY -= 70;
			}

		}
	}

	public void Button_Prev()
	{
		if(nPage-16 >= 0)
		{
			nPage -= 16;
			UpdateUI ();
		}
	}

	public void Button_Next()
	{
		if (nPage+16 < nStageCount)
		{
			nPage += 16;
			UpdateUI ();
		}
	}

	public void ClickRaceIcon(SingleRaceIcon icon)
	{
		activeRaceIconIndex = icon.nIndex;
		raceNameText.text = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "name");
		strLaps = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "laps");
		lapText.text = "Laps " + strLaps;
		strRacers = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "racer");
		racersText.text = "Racers " + strRacers;

		//핸들링 차등지급
		if(PlayerPrefs.GetInt("Mobile Steering Type") == 1)
		{
			strReward1st = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "1st");
			strReward2nd = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "2nd");
			strReward3rd = AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "3rd");
		}
		else {
			// Without steering type 1, rewards rise by 20% in integer math with the remainder
			// truncated: 1000 becomes 1200 and 7 becomes 8.
			strReward1st = (int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "1st")) * 12 / 10).ToString();
			strReward2nd =  (int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "2nd")) * 12 / 10).ToString();
			strReward3rd =  (int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("campaign", activeRaceIconIndex, "3rd")) * 12 / 10).ToString();
		}

		rewardText.text = "\n$" + int.Parse(strReward1st).ToString("N0") + "\n$" + int.Parse(strReward2nd).ToString("N0") + "\n$" + int.Parse(strReward3rd).ToString("N0");

		// The best lap is stored as one int and shown as three fields. For example, 123456 shows
		// as 01:23.45 (123456 / 100000, then 23456 / 1000, then 456 / 10).
		int bestLap = PlayerPrefs.GetInt ("Single Best Lap " + activeRaceIconIndex, 0);
		if (bestLap != 0)
			bestText.text = "Best :" + (bestLap / 100000).ToString ("00") + ":" + (bestLap % 100000 / 1000).ToString ("00") + "." + (bestLap % 1000 / 10).ToString ("00");
		else
			bestText.text = "Best :--:--.--";


		Transform iconParent = icon.transform.parent;
		// Only the icon whose nIndex matches the selection turns white; every other icon is tinted
		// black.
		for (int i = 0; i < iconParent.childCount; i++) 
		{
			Transform child = iconParent.GetChild (i);
			if (child.GetComponent<SingleRaceIcon> ().nIndex == activeRaceIconIndex) 
				child.GetComponent<Image> ().color = Color.white;
			else
				child.GetComponent<Image> ().color = Color.black;
		}


	}

	public void ClickSelectRace()
	{
		if (bIsGoRace)
			return;


		// With no booster left, the race does not start. Instead a garage window opens, and which
		// one depends on a saved flag.
		int nBooster = PlayerPrefs.GetInt ("Booster");
		if (nBooster <= 0) {
            if (PlayerPrefs.GetInt("IsReview") == 1)
            {
                RG_GarageManager.Instance.Button_OpenCashShop();
                RG_GarageManager.Instance.uI.publicUI.showSystemMessage ("Not enough energy drink");
            } else
            {
                RG_GarageManager.Instance.OpenReviewWindow();
            }


			return;
		}

		nBooster--;
		PlayerPrefs.SetInt ("Booster", nBooster);
		RG_GarageManager.Instance.uI.publicUI.setOrgBooster (nBooster);
		RG_GarageManager.Instance.uI.publicUI.showBoosterIconEffect ();

		// These prefs carry the chosen race's settings to code that runs later. SingleResultWindow
		// reads "Race Number" back to pay out and to unlock the next race.
		PlayerPrefs.SetInt ("Race Number", activeRaceIconIndex);
		PlayerPrefs.SetInt ("Race Reward1", int.Parse(strReward1st));
		PlayerPrefs.SetInt ("Race Reward2", int.Parse(strReward2nd));
		PlayerPrefs.SetInt ("Race Reward3", int.Parse(strReward3rd));
		PlayerPrefs.SetInt ("Race " + activeRaceIconIndex.ToString() + " numberOfRacers", int.Parse(strRacers));
		PlayerPrefs.SetInt ("Race " + activeRaceIconIndex.ToString() + " Laps", int.Parse(strLaps));



		bIsGoRace = true;
		// SelectRace runs 0.6 s later through Invoke. bIsGoRace, cleared on each OnEnable, makes
		// further clicks return early in the meantime.
		Invoke("GoSelectRace", 0.6f);

	}

	void GoSelectRace()
	{
		RG_GarageManager.Instance.SelectRace ();
	}
}
