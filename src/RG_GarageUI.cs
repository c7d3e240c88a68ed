using UnityEngine;

/// <summary>
/// The garage's UI that RG_GarageManager opens and updates: the currency HUD and the menu windows.
/// </summary>
public class RG_GarageUI : MonoBehaviour
{
	public PublicUI publicUI;
	public ShopWindow shopWindow;
	public GameObject purchaseWindow;
	public GameObject cashShopWindow;
	public GameObject reviewWindow;
	public GameObject lobbyWindow;
}
