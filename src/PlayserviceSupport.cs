/*
 * Passes achievement unlocks and leaderboard scores on to the GooglePlayManager singleton.
 */
using UnityEngine;
using SA.Common.Models;
using SA.Common.Pattern;

public class PlayserviceSupport : MonoBehaviour
{


	/// <summary>
	/// The leaderboard that the one-argument SubmitScore overload submits to.
	/// </summary>
	public string strLeaderBoardID;

	// Use this for initialization
	void Start ()
	{
	}

	public void UnlockArchive (string strID)
	{
		Singleton<GooglePlayManager>.Instance.UnlockAchievementById (strID);
	}

	public void SubmitScore (int nScore)
	{
		Singleton<GooglePlayManager>.Instance.SubmitScoreById (strLeaderBoardID, nScore);
	}

	public void SubmitScore (string _strLeaderBoardID, int nScore)
	{
		Singleton<GooglePlayManager>.Instance.SubmitScoreById (_strLeaderBoardID, nScore);
	}


}
