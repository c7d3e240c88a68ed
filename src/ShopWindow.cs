/*
 * Shows one buyable car from the "shop" sheet: its price in gold or diamonds, whether the player
 * can afford it, and its stats as sliders. The selected row index lives in vehicleNumber.
 * OnEnable, NextCar and PrevCar each get a new index from RG_GarageManager and then redraw with
 * UpdateUI. Buying is handed to the garage manager with the same index, so the window keeps no
 * purchase state of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : MonoBehaviour 
{

	/// <summary>
	/// Row index into the "shop" sheet for the car on display. It is -1 until the first OnEnable,
	/// which replaces it with the return value of ChangeUnHaveCar.
	/// </summary>
	public int vehicleNumber = -1;

	/// <summary>
	/// UpdateUI reads this object's children by position: 0 is the price Text, 1 the gold icon and
	/// 2 the diamond icon. Reordering them in the hierarchy breaks the price display.
	/// </summary>
	public GameObject priceUI;
	Text priceText;
	GameObject goldPriceIcon;
	GameObject diaPriceIcon;

	public Text topSpeedText;
	public Slider topSpeedSlider;
	public Text accelationText;
	public Slider accelationSlider;
	public Text breakPowerText;
	public Slider breakPowerSlider;
	public Text steeringText;
	public Slider steeringSlider;
	public Image absImage;
	public Image espImage;
	public Image tcsImage;

	public GameObject buyButton;

	public Text carName;

	void OnEnable()
	{
		vehicleNumber = RG_GarageManager.Instance.ChangeUnHaveCar(vehicleNumber);
		UpdateUI();
	}

	public void NextCar()
	{
		vehicleNumber = RG_GarageManager.Instance.NextUnHaveCar(vehicleNumber);
        // The return value is dropped here, because vehicleNumber already holds the index from
        // NextUnHaveCar.
        RG_GarageManager.Instance.ChangeUnHaveCar(vehicleNumber);
		UpdateUI();
	}

	public void PrevCar()
	{
		vehicleNumber = RG_GarageManager.Instance.PrevUnHaveCar(vehicleNumber);
        RG_GarageManager.Instance.ChangeUnHaveCar(vehicleNumber);
		UpdateUI();
	}

	public void Button_BuyCar()
	{
		RG_GarageManager.Instance.Button_BuyCar(vehicleNumber);
	}

	public void AcceptPurchase()
	{
		RG_GarageManager.Instance.AcceptPurchase(vehicleNumber);
	}

	public void UpdateUI()
	{

		Text priceText = priceUI.transform.GetChild(0).gameObject.GetComponent<Text>();
		GameObject goldPriceIcon = priceUI.transform.GetChild(1).gameObject;
		GameObject diaPriceIcon = priceUI.transform.GetChild(2).gameObject;

        // The button is shown by default; only the case with neither a gold nor a diamond price
        // hides it again.
        buyButton.SetActive (true);

        // A gold price takes priority. An empty cell is turned into "-1", so the check below
        // treats a missing price and -1 alike and falls through to the diamond price.
        string price = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "purchasepricegold");
        if (price.Length <= 0)
            price = "-1";

		if (!price.Equals("-1"))
		{
			priceText.text = price;
			goldPriceIcon.SetActive (true);
			diaPriceIcon.SetActive (false);

			// Child 1 of the buy button is the shortage label. It shows only when the saved Gold
			// is below the price, for example 1500 gold against a price of 2000.
			Text dontHaveResource = buyButton.transform.GetChild (1).GetComponent<Text> ();
			
			if (PlayerPrefs.GetInt ("Gold") < int.Parse (price)) {
				dontHaveResource.gameObject.SetActive (true);
				dontHaveResource.text = "Not enough Gold.";
			} else {
				dontHaveResource.gameObject.SetActive (false);
			}

		}
		else
		{
			// From here on, price holds the diamond value, so the empty test further down checks
			// the diamond cell, not the gold one.
			price = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "purchasepricedia");
            if (price.Length <= 0)
            {
                priceText.text = string.Empty;
                goldPriceIcon.SetActive(false);
                diaPriceIcon.SetActive(false);

                buyButton.SetActive(false);
            }
            else
            {
                priceText.text = price;
                goldPriceIcon.SetActive(false);
                diaPriceIcon.SetActive(true);

                Text dontHaveResource = buyButton.transform.GetChild(1).GetComponent<Text>();

                if (PlayerPrefs.GetInt("Dia") < int.Parse(price))
                {
                    dontHaveResource.gameObject.SetActive(true);
                    dontHaveResource.text = "Not enough Dia.";
                }
                else
                {
                    dontHaveResource.gameObject.SetActive(false);
                }
            }

		}

        // This is true only when both prices are missing, since the gold branch leaves price
        // non-empty. The stats are zeroed and greyed, and the method returns before it reads any
        // stat cell.
        if (price.Length <= 0)
        {
            carName.text = string.Empty;

            topSpeedText.text = "0Mph";
            topSpeedSlider.maxValue = 0;
            topSpeedSlider.value = 0;

            accelationText.text = "0";
            accelationSlider.maxValue = 0;
            accelationSlider.value = 0;

            breakPowerText.text = "0";
            breakPowerSlider.maxValue = 0;
            breakPowerSlider.value = 0;

            steeringText.text = "0";
            steeringSlider.maxValue = 0;
            steeringSlider.value = 0;

            absImage.color = Color.grey;
            espImage.color = Color.grey;
            tcsImage.color = Color.grey;
            return;
        }

		carName.text = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "carname");
		// Each stat slider is scaled by the same stat in the sheet's last row (count - 1). A top
		// speed of 150 against a last-row value of 200 fills the bar to 150 of 200.
		int count = AutoXmlParser.Instance.getSheetAttributeList ("shop", "index").Count;
		string topSpeed = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "topspeed");
		string maxTopSpeed = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", count - 1, "topspeed");
		topSpeedText.text = topSpeed + "Mph";
		topSpeedSlider.maxValue = int.Parse (maxTopSpeed);
		topSpeedSlider.value = int.Parse (topSpeed);

		string acceleration = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "acceleration");
		string maxAcceleration = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", count - 1, "acceleration");
		accelationText.text = acceleration;
		accelationSlider.maxValue = int.Parse (maxAcceleration);
		accelationSlider.value = int.Parse (acceleration);

		string breakPower = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "brakepower");
		string maxBreakPower = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", count - 1, "brakepower");
		breakPowerText.text = breakPower;
		breakPowerSlider.maxValue = int.Parse (maxBreakPower);
		breakPowerSlider.value = int.Parse (breakPower);

		string steering = AutoXmlParser.Instance.getXmlAttributeIndexItem("shop", vehicleNumber, "tiretraction");
		string maxSteering = AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", count - 1, "tiretraction");
		steeringText.text = steering;
		// Tire traction is parsed as a float; the other three stats are parsed as int, so their
		// cells must hold whole numbers.
		steeringSlider.maxValue = float.Parse(maxSteering);
		steeringSlider.value = float.Parse(steering);

		// A cell of exactly "-1" greys the feature icon; any other value, including empty, shows
		// it white.
		if (AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", vehicleNumber, "abs").Equals ("-1")) 
			absImage.color = Color.grey;
		else
			absImage.color = Color.white;

		if (AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", vehicleNumber, "esp").Equals ("-1")) 
			espImage.color = Color.grey;
		else
			espImage.color = Color.white;

		if (AutoXmlParser.Instance.getXmlAttributeIndexItem ("shop", vehicleNumber, "tcs").Equals ("-1")) 
			tcsImage.color = Color.grey;
		else
			tcsImage.color = Color.white;

	}

}
