/*
 * A popup with a text field that hides itself on confirm.
 */
using UnityEngine;
using UnityEngine.UI;

public class PublicPopup : MonoBehaviour {

	public Text popupText;

	public void Button_Confirm()
	{
		gameObject.SetActive (false);
	}

}
