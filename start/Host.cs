// The start: a console host that plays Unity's part for the game's scripts. It loads the Garage
// scene, then carries out one typed command a line from standard input, each followed by a frame.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	const float fFrameTime = 0.05f;

	public static void Main ()
	{
		Scenes.Register ();
		Run ("scene Garage");
		for (string strLine; (strLine = Console.ReadLine ()) != null;)
			Run (strLine);
	}

	public static void Run (string strLine)
	{
		string[] words = strLine.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		try {
			switch (words [0]) {
			case "scene": SceneManager.LoadScene (words [1]); break;
			case "pref": PlayerPrefs.SetInt (string.Join (' ', words [1..^1]), int.Parse (words [^1])); break;
			case "open": Find (words [1]).SetActive (true); break;
			case "close": Find (words [1]).SetActive (false); break;
			case "click": Click (Find (words [1]), words [2], words.Skip (3).ToArray ()); break;
			case "key": Input.held.Add (Enum.Parse<KeyCode> (words [1])); break;
			case "drive": Drive (Find (words [1]).GetComponent<RCC_RaceProgress> (), int.Parse (words [2])); break;
			case "send": Engine.Broadcast (words [1]); break;
			case "wait":
				for (float fTime = float.Parse (words [1]); fTime > fFrameTime / 2; fTime -= fFrameTime)
					Engine.Frame (fFrameTime);
				return;
			case "show": Show (); return;
			default: throw new ArgumentException ("no such command");
			}
			Engine.Frame (fFrameTime);
		} catch (Exception e) {
			Console.WriteLine ("cannot: " + strLine + " (" + e.Message + ")");
		}
	}

	// NAME:k is the k-th object of that name.
	public static GameObject Find (string strName)
	{
		string[] parts = strName.Split (':');
		int nPlace = parts.Length > 1 ? int.Parse (parts [1]) : 1;
		return Engine.objects.Where (o => o.name == parts [0]).ElementAt (nPlace - 1);
	}

	// A button: the public method of that name and argument count on one of the object's scripts.
	static void Click (GameObject obj, string strMethod, string[] args)
	{
		(MonoBehaviour target, MethodInfo method) = obj.GetComponents<MonoBehaviour> ()
			.SelectMany (b => b.GetType ().GetMethods ().Select (m => (b, m)))
			.First (found => found.m.Name == strMethod && found.m.GetParameters ().Length == args.Length);
		object[] values = method.GetParameters ().Select ((p, i) => Convert.ChangeType (args [i], p.ParameterType)).ToArray ();
		Engine.Run (() => method.Invoke (target, values));
	}

	// Physics' part: the car goes onto its next waypoint, facing its way, a frame for each; driven
	// backwards it goes 10 m away from it.
	static void Drive (RCC_RaceProgress car, int nCount)
	{
		for (int i = 0; i < Math.Abs (nCount); i++) {
			Vector3 step = car.getCurrentWaypointpos () - car.transform.position;
			if (nCount < 0)
				step = step.normalized * -10;
			car.transform.forward = step.normalized;
			car.transform.position = car.transform.position + step;
			Engine.Frame (fFrameTime);
		}
	}

	static void Show ()
	{
		foreach (GameObject obj in Engine.objects.Where (o => o.activeInHierarchy)) {
			Text text = obj.GetComponent<Text> ();
			if (text)
				Console.WriteLine ((obj.transform.parent ? obj.transform.parent.name + "/" : "") + obj.name + ": " + text.text);
			if (obj.name.EndsWith ("Window") || obj.name.EndsWith ("Popup"))
				Console.WriteLine ("open " + obj.name);
		}
	}
}
