using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The scenes of the start, driven through the host's commands and the engine's frames.
public class GameTest
{
	static GameTest ()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register ();
	}

	// Fresh prefs ("KEY VALUE"), then the scene loaded and started.
	protected static void Load (string strScene, params string[] prefs)
	{
		PlayerPrefs.DeleteAll ();
		Run (prefs.Select (p => "pref " + p).Append ("scene " + strScene).Append ("wait 0.05").ToArray ());
	}

	protected static void Run (params string[] lines)
	{
		foreach (string strLine in lines)
			Host.Run (strLine);
	}

	protected static T Get<T> (string strName)
	{
		return Host.Find (strName).GetComponent<T> ();
	}

	protected static string Text (string strName)
	{
		return Get<Text> (strName).text;
	}

	protected static bool Shown (string strName)
	{
		return Host.Find (strName).activeInHierarchy;
	}

	protected static int Pref (string strKey)
	{
		return PlayerPrefs.GetInt (strKey);
	}

	protected static bool InScene (string strName)
	{
		return Engine.objects.Any (o => o.name == strName);
	}
}
