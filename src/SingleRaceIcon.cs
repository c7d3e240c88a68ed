/*
 * Passes a click on one race icon to its window, ignoring it while the lock overlay is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleRaceIcon : MonoBehaviour 
{
	public int nIndex;
	public Image raceIconImage;
	public SingleRacesWindow raceWindow;
	public GameObject lockObj;

	public void ClickRaceIcon()
	{
		if (lockObj.activeInHierarchy)
			return;

		raceWindow.ClickRaceIcon (this);
	}
}
