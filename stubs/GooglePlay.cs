// Stand-in for Google Play Games through Stan's Assets' plug-in, a sign-in service: it keeps and logs
// what was unlocked and submitted.
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public class Singleton<T> where T : class, new ()
	{
		static T instance;

		public static T Instance { get { return instance ?? (instance = new T ()); } }
	}
}

// The scripts import this namespace but call nothing in it.
namespace SA.Common.Models
{
	class Result { }
}

public class GooglePlayManager
{
	public readonly List<string> achievements = new List<string> ();
	public readonly Dictionary<string, long> scores = new Dictionary<string, long> ();

	public void UnlockAchievementById (string strID)
	{
		achievements.Add (strID);
		Debug.Log ("Achievement unlocked: " + strID);
	}

	public void SubmitScoreById (string strLeaderboardID, long nScore)
	{
		scores [strLeaderboardID] = nScore;
		Debug.Log ("Score submitted: " + strLeaderboardID + " " + nScore);
	}
}
