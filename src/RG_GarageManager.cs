using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Garage scene: the car shop's ownership and purchases, the windows that the menus open, and the
/// race scene load. A car is owned once "IsHaveCar" + its index is 1.
/// </summary>
public class RG_GarageManager : MonoBehaviour
{
	public static RG_GarageManager Instance;
	public RG_GarageUI uI;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		// MultiGameManager.GotoLobby sets GarageMode 2 to come back to the lobby.
		if (PlayerPrefs.GetInt ("GarageMode") == 2)
			uI.lobbyWindow.SetActive (true);
	}

	// -1 means from the start.
	public int ChangeUnHaveCar (int nIndex)
	{
		return FindUnHaveCar (nIndex < 0 ? 0 : nIndex, 1);
	}

	public int NextUnHaveCar (int nIndex)
	{
		return FindUnHaveCar (nIndex + 1, 1);
	}

	public int PrevUnHaveCar (int nIndex)
	{
		return FindUnHaveCar (nIndex - 1, -1);
	}

	// Steps from nFrom by nStep, wrapping, to the first car not owned.
	int FindUnHaveCar (int nFrom, int nStep)
	{
		int nCount = AutoXmlParser.Instance.getSheetAttributeList ("shop", "index").Count;
		for (int i = 0; i < nCount; i++) {
			int n = (nFrom + nStep * i + nCount) % nCount;
			if (PlayerPrefs.GetInt ("IsHaveCar" + n) != 1)
				return n;
		}
		return (nFrom + nCount) % nCount;
	}

	public void Button_BuyCar (int nIndex)
	{
		uI.purchaseWindow.SetActive (true);
	}

	// The price is paid in gold, or in dia when the car has no gold price.
	public void AcceptPurchase (int nIndex)
	{
		string strCurrency = "Gold";
		string strPrice = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", nIndex, "purchasepricegold");
		if (strPrice.Length <= 0) {
			strCurrency = "Dia";
			strPrice = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", nIndex, "purchasepricedia");
		}

		int nBalance = PlayerPrefs.GetInt (strCurrency) - int.Parse (strPrice);
		if (nBalance < 0) {
			uI.publicUI.showSystemMessage ("Not enough " + strCurrency + ".");
			return;
		}

		PlayerPrefs.SetInt (strCurrency, nBalance);
		PlayerPrefs.SetInt ("IsHaveCar" + nIndex, 1);
		uI.publicUI.setOrgGold (PlayerPrefs.GetInt ("Gold"));
		uI.publicUI.setOrgDia (PlayerPrefs.GetInt ("Dia"));
		uI.purchaseWindow.SetActive (false);
		uI.shopWindow.NextCar ();
	}

	public void Button_OpenCashShop ()
	{
		uI.cashShopWindow.SetActive (true);
	}

	public void OpenReviewWindow ()
	{
		uI.reviewWindow.SetActive (true);
	}

	public void SelectRace ()
	{
		SceneManager.LoadScene ("SingleRace");
	}
}
