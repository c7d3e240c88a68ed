using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows the Dia, Gold and Booster counts, moving each displayed number toward the value set
/// through its setter.
/// </summary>
public class PublicUI : MonoBehaviour
{

	public int nOrgDia;
	public int nOrgGold;
	public int nOrgBooster;

	public Text diaText;
	public Text goldText;
	public Text boosterText;

	public GameObject boosterIconEffect;

	public Text systemMessage;

	// Use this for initialization
	void Start ()
	{

		// Targets start from PlayerPrefs, each 0 when unset.
		setOrgDia (PlayerPrefs.GetInt ("Dia", 0));
		setOrgGold (PlayerPrefs.GetInt ("Gold", 0));
		setOrgBooster (PlayerPrefs.GetInt ("Booster", 0));
		
	}
	
	// Update is called once per frame
	void Update ()
	{

		//플레이어 prefs 의 데이터가 변경되었을 시, UI 상의 텍스트를 Prefs 와 동일하게 표시하기 위해서 숫자만을 추출하는 과정 입니다.
		//ex) "1000" ==> "x1000" 의 포맷을 "x", "$", "☆" 등으로 특문이 들어 있는 텍스트에서 숫자만 추출해서 실제 ++ 하는 값으로 사용합니다.
		//만일, Text Format 이 변경 될 시 amount 의 값만을 숫자로 표시해줘야 합니다
		string goldTextNumber = goldText.text.Replace ("x", string.Empty);
		float goldTextOrgF = nOrgGold;
		// Each text must stay "x" followed by a number, or float.Parse throws every frame.
		float goldTextF = float.Parse (goldTextNumber);

		string diaTextNumber = diaText.text.Replace ("x", string.Empty);
		float diaTextOrgF = nOrgDia;
		float diaTextF = float.Parse (diaTextNumber);

		string boosterTextNumber = boosterText.text.Replace ("x", string.Empty);
		float boosterTextOrgF = nOrgBooster;
		float boosterTextF = float.Parse (boosterTextNumber);

		if (goldTextF != goldTextOrgF) {

			float gDiffValue = Mathf.Abs (goldTextF - goldTextOrgF);

			if (goldTextF > goldTextOrgF) {
				// The step grows with Time.time, so later in a session the display reaches its
				// target within one frame, and the clamps stop overshoot. Gold moves 10% of the
				// gap times Time.time: a gap of 500 at 2 s steps 100.
				goldTextF -= (gDiffValue * Time.time) * 0.1f;

				if (goldTextF < goldTextOrgF) {
					goldTextF = goldTextOrgF;
				}

			} else if (goldTextF < goldTextOrgF) {

				goldTextF += (gDiffValue * Time.time) * 0.1f;

				if (goldTextF > goldTextOrgF) {
					goldTextF = goldTextOrgF;
				}
			}

			//숫자만 표시할 경우에는 소숫점을 버림
			goldText.text = "x" + (int)goldTextF;
		}

		if (diaTextF != nOrgDia) {

			float dDiffValue = Mathf.Abs (diaTextF - diaTextOrgF);

			// Dia and Booster step by the full gap times Time.time, and a gap of 1 or less snaps
			// straight to the target.
			if (dDiffValue <= 1) {
				diaTextF = diaTextOrgF;

			} else if (diaTextF > diaTextOrgF) {
				diaTextF -= (dDiffValue * Time.time);

				if (diaTextF < diaTextOrgF) {
					diaTextF = diaTextOrgF;
				}

			} else if (diaTextF < nOrgDia) {

				diaTextF += (dDiffValue * Time.time);

				if (diaTextF > diaTextOrgF) {
					diaTextF = diaTextOrgF;
				}
			}

			//숫자만 표시할 경우에는 소숫점을 버림
			diaText.text = "x" + (int)diaTextF;
		}

		if (boosterTextF != nOrgBooster) {

			float bDiffValue = Mathf.Abs (boosterTextF - boosterTextOrgF);

			if (bDiffValue <= 1) {
				boosterTextF = boosterTextOrgF;

			} else if (boosterTextF > boosterTextOrgF) {
				boosterTextF -= (bDiffValue * Time.time);

				if (boosterTextF < boosterTextOrgF) {
					boosterTextF = boosterTextOrgF;
				}

			} else if (boosterTextF < nOrgBooster) {

				boosterTextF += (bDiffValue * Time.time);

				if (boosterTextF > boosterTextOrgF) {
					boosterTextF = boosterTextOrgF;
				}
			}

			//숫자만 표시할 경우에는 소숫점을 버림
			boosterText.text = "x" + (int)boosterTextF;
		}

	}

	public void setOrgDia (int _nOrgDia)
	{
		nOrgDia = _nOrgDia;
	}

	public void setOrgGold (int _nOrgGold)
	{
		nOrgGold = _nOrgGold;
	}

	public void setOrgBooster (int _nOrgBooster)
	{
		nOrgBooster = _nOrgBooster;
	}

	public void showSystemMessage (string strMessage)
	{
		systemMessage.gameObject.SetActive (true);
		systemMessage.text = strMessage;

		// A new message restarts the 0.7 s hide timer.
		CancelInvoke ("hideSystemMessage");
		Invoke ("hideSystemMessage", 0.7f);

	}

	public void showBoosterIconEffect ()
	{
		boosterIconEffect.SetActive (true);
	}

	void hideSystemMessage ()
	{
		systemMessage.gameObject.SetActive (false);
	}
}
