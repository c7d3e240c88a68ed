// The game's three scenes, built in code as their scene files would hold them: only the objects that
// the scripts' fields point at, wired as the fields expect.
using System;
using Global;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.Load with Engine.bLoading set, so AddComponent and SetActive
/// wake nothing here. The fields wired after Add are therefore in place before Load wakes the
/// active objects, and Start and Update follow only in later frames.
/// </summary>
public static class Scenes
{
	public static void Register ()
	{
		// A name that is not registered makes Engine.Load throw before it destroys anything, so
		// the scene already in place stays.
		Engine.scenes ["Garage"] = Garage;
		Engine.scenes ["SingleRace"] = SingleRace;
		Engine.scenes ["Multi"] = Multi;
	}

	/// <summary>
	/// An object turned off here keeps itself and its children asleep until a later SetActive(true)
	/// wakes the tree; active objects are woken by Load once the whole scene exists.
	/// </summary>
	static GameObject Obj (string strName, Component parent = null, bool bActive = true)
	{
		GameObject obj = new GameObject (strName);
		obj.transform.parent = parent ? parent.transform : null;
		obj.SetActive (bActive);
		return obj;
	}

	static T Add<T> (string strName, Component parent = null, bool bActive = true) where T : Component, new ()
	{
		return Obj (strName, parent, bActive).AddComponent<T> ();
	}

	static Text Label (string strName, Component parent, string strText = "", bool bActive = true)
	{
		Text label = Add<Text> (strName, parent, bActive);
		label.text = strText;
		return label;
	}

	static void Garage ()
	{
		RG_GarageManager manager = Add<RG_GarageManager> ("GarageManager");
		RG_GarageUI ui = manager.uI = Add<RG_GarageUI> ("GarageUI");

		PublicUI hud = ui.publicUI = Add<PublicUI> ("PublicUI", ui);
		hud.goldText = Label ("Gold", hud, "x0");
		hud.diaText = Label ("Dia", hud, "x0");
		hud.boosterText = Label ("Booster", hud, "x0");
		hud.boosterIconEffect = Label ("BoosterIconEffect", hud, "+", false).gameObject;
		hud.systemMessage = Label ("SystemMessage", hud, "", false);

		SingleRacesWindow races = Add<SingleRacesWindow> ("SingleRacesWindow", ui, false);
		races.prevButton = Label ("Prev", races, "<").gameObject;
		races.nextButton = Label ("Next", races, ">").gameObject;
		SingleRaceIcon icon = Add<SingleRaceIcon> ("RaceIcon", Obj ("RaceIcons", races).transform);
		icon.raceIconImage = icon.gameObject.AddComponent<Image> ();
		icon.gameObject.AddComponent<Text> ();
		icon.lockObj = Label ("Lock", icon, "locked").gameObject;
		races.firstRaceIcon = icon.gameObject;
		races.raceNameText = Label ("RaceName", races);
		races.lapText = Label ("Laps", races);
		races.racersText = Label ("Racers", races);
		races.rewardText = Label ("Reward", races);
		races.bestText = Label ("Best", races);
		races.guideText = Label ("Guide", races);

		ShopWindow shop = ui.shopWindow = Add<ShopWindow> ("ShopWindow", ui, false);
		// No ShopWindow field holds the labels under PriceUI and BuyButton; Host.Show lists them
		// with their parent's name, such as PriceUI/Price or BuyButton/NotEnough.
		shop.priceUI = Obj ("PriceUI", shop);
		Label ("Price", shop.priceUI.transform);
		Label ("GoldIcon", shop.priceUI.transform, "Gold");
		Label ("DiaIcon", shop.priceUI.transform, "Dia");
		shop.buyButton = Obj ("BuyButton", shop);
		Label ("Buy", shop.buyButton.transform, "Buy");
		Label ("NotEnough", shop.buyButton.transform);
		shop.carName = Label ("CarName", shop);
		shop.topSpeedText = Label ("TopSpeed", shop);
		shop.topSpeedSlider = Add<Slider> ("TopSpeedSlider", shop);
		shop.accelationText = Label ("Acceleration", shop);
		shop.accelationSlider = Add<Slider> ("AccelerationSlider", shop);
		shop.breakPowerText = Label ("BrakePower", shop);
		shop.breakPowerSlider = Add<Slider> ("BrakePowerSlider", shop);
		shop.steeringText = Label ("Steering", shop);
		shop.steeringSlider = Add<Slider> ("SteeringSlider", shop);
		shop.absImage = Add<Image> ("ABS", shop);
		shop.espImage = Add<Image> ("ESP", shop);
		shop.tcsImage = Add<Image> ("TCS", shop);

		// These windows are bare objects with no script, so opening one wakes nothing; Host.Show
		// reports each active one by its Window suffix.
		ui.purchaseWindow = Obj ("PurchaseWindow", ui, false);
		ui.cashShopWindow = Obj ("CashShopWindow", ui, false);
		ui.reviewWindow = Obj ("ReviewWindow", ui, false);
		ui.lobbyWindow = Obj ("LobbyWindow", ui, false);
		PublicPopup popup = Add<PublicPopup> ("PublicPopup", ui);
		popup.popupText = Label ("PopupText", popup, "Welcome to the garage!");
		Add<PlayserviceSupport> ("PlayserviceSupport").strLeaderBoardID = "YOUR_LEADERBOARD_ID";
	}

	static void SingleRace ()
	{
		// The manager is the first object built, so Load's wake pass runs its Awake before any
		// car's. That Awake clones the AI template after loading has ended, which wakes each clone
		// at once, and it queues the template's Destroy for the end of the same frame.
		RCC_SingleGameManager manager = Add<RCC_SingleGameManager> ("SingleGameManager");
		manager.carCamera = RaceCamera ();
		manager.winBgm = new AudioClip { name = "Win" };
		manager.circuit = Circuit ("Circuit");
		// Start 0 is the circuit origin, where the last waypoint also lies. The car aims first at
		// waypoint 0, about 76.5 away, so no pass counts at the start.
		Car<RCC_PlayerCarController> ("PlayerCar", manager.circuit.startPositions.GetChild (0).position).strCarName = "Hatchback";
		// The template's own spot never matters, because each clone moves to start position i and
		// the template is then destroyed; with numberOfRacers at 0 or 1 there are no clones and no
		// AI car. AIController set here carries into every clone through Clone's field copy.
		RCC_AICarController ai = Car<RCC_AICarController> ("AICar", Vector3.forward);
		ai.strRacerName = "Kim";
		ai.GetComponent<RCC_CarControllerV3> ().AIController = true;
		manager.aiCar = ai.gameObject;

		// Inactive, so SingleResultWindow wakes only when OpenResultWindow switches it on, after
		// the manager has re-ranked the cars.
		SingleResultWindow result = Add<SingleResultWindow> ("SingleResultWindow", null, false);
		manager.resultWindow = result.gameObject;
		result.textRank = Label ("Rank", result);
		result.textReward = Label ("Reward", result);
		result.RankTabs = RankTabs (result);
	}

	// One room on this machine: the local player (ID 1, the master) and a rival (ID 2).
	static void Multi ()
	{
		// Player 1 is PhotonNetwork.player, so PhotonView.isMine holds only for views with ownerId
		// 1.
		PhotonNetwork.playerList = new[] { Player (1, "Me"), Player (2, "Rival") };
		PhotonNetwork.player = PhotonNetwork.playerList [0];
		PhotonNetwork.isMasterClient = true;
		PhotonNetwork.connected = true;
		PhotonNetwork.room = new Room { maxPlayers = 2 };
		PhotonNetwork.room.customProperties ["CircuitName"] = "Seoul Loop";
		PhotonNetwork.room.customProperties ["reward"] = 500;
		// Registering takes the circuit's tree out of Engine.objects, so FindObjectsOfType and
		// Host.Find miss it; Resources.Load hands back this very object.
		Resources.Register ("Circuit/SeoulCircuit", Circuit ("SeoulCircuit").gameObject);

		MultiGameManager manager = Add<MultiGameManager> ("MultiGameManager");
		manager.gameObject.AddComponent<PhotonView> ();
		manager.startingPoints = new Transform [1];
		manager.carCamera = RaceCamera ();
		manager.bgms = new[] { new AudioClip { name = "Race1" }, new AudioClip { name = "Race2" } };
		manager.winBgm = new AudioClip { name = "Win" };
		manager.startSound = Add<AudioSource> ("StartSound");
		manager.miniMap = Add<FollowTarget> ("MiniMap");
		// FollowTarget keeps its own y, so the minimap stays at height 100.
		manager.miniMap.transform.position = new Vector3 (0, 100, 0);

		GameObject ui = manager.uiWindow = Obj ("UIWindow");
		manager.readyText = Label ("Ready", ui.transform);
		manager.timerText = Label ("Timer", ui.transform);
		manager.rankText = Label ("Rank", ui.transform);
		manager.lapText = Label ("Lap", ui.transform);
		manager.distanceText = Label ("Distance", ui.transform, "", false);
		manager.cameraButton = Label ("CameraButton", ui.transform, "Camera").gameObject;
		manager.wrongWayWarning = Label ("WrongWayWarning", ui.transform, "Wrong Way!", false).gameObject;
		manager.userIDs = new Text [4];
		for (int i = 0; i < manager.userIDs.Length; i++)
			manager.userIDs [i] = Label ("UserID" + i, ui.transform);
		manager.exitWindow = Obj ("ExitWindow", null, false);

		MultiResultWindow result = Add<MultiResultWindow> ("MultiResultWindow", null, false);
		manager.resultWindow = result.gameObject;
		result.textRank = Label ("ResultRank", result);
		result.textReward = Label ("ResultReward", result);
		result.RankTabs = RankTabs (result);

		// Each car waits in the pit, out of control, until its client puts it on the grid and starts it.
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			RCC_PlayerCarController car = Car<RCC_PlayerCarController> ("Car" + player.ID, new Vector3 (10 * player.ID, 0, -60));
			car.strCarName = player.ID == 1 ? "Hatchback" : "Coupe";
			car.GetComponent<RCC_CarControllerV3> ().canControl = false;
			car.user_id_pos = Obj ("UserIdPos", car).transform;
			// Car1, at (10, 0, -60) with view 1001, is the local car; Car2, at (20, 0, -60) with
			// view 2001, is not. IsLocal reads the view in Start, a frame after this build, so
			// adding the view last is enough.
			PhotonView view = car.gameObject.AddComponent<PhotonView> ();
			view.ownerId = player.ID;
			view.viewID = player.ID * 1000 + 1;
		}
	}

	static PhotonPlayer Player (int nID, string strPlayerID)
	{
		PhotonPlayer player = new PhotonPlayer { ID = nID };
		player.customProperties ["playerID"] = strPlayerID;
		return player;
	}

	/// <summary>
	/// The Camera and AudioSource share the RCC_Camera's object, which GetComponentInChildren
	/// checks first, so GetCam and PlayWinSound find them.
	/// </summary>
	static RCC_Camera RaceCamera ()
	{
		RCC_Camera camera = Add<RCC_Camera> ("RCC_Camera");
		camera.gameObject.AddComponent<Camera> ();
		camera.gameObject.AddComponent<AudioSource> ();
		return camera;
	}

	// Eight start positions on the grid behind the line, and eight waypoints on a circle of
	// radius 100 that ends on the line.
	static Campain Circuit (string strName)
	{
		Campain circuit = Add<Campain> (strName);
		circuit.startPositions = Obj ("StartPositions", circuit).transform;
		circuit.waypoints = Obj ("Waypoints", circuit).transform;
		for (int i = 0; i < 8; i++) {
			// Start i sits at (i % 2 * 4, 0, -6i): the origin, then (4, 0, -6), then (0, 0, -12)
			// and so on, two staggered columns running back along -z.
			Obj ("Start" + i, circuit.startPositions).transform.localPosition = new Vector3 (i % 2 * 4, 0, -6 * i);
			// Angles run from 45° to 360° round a circle centred at (-100, 0, 0). For example, i =
			// 0 gives (-29.29, 0, 70.71) and i = 3 gives (-200, 0, 0); i = 7 gives the origin once
			// rounding to two places clears the tiny sine of 2π.
			double fAngle = (i + 1) * Math.PI / 4;
			Obj ("Waypoint" + i, circuit.waypoints).transform.localPosition = new Vector3 ((float)Math.Round (100 * Math.Cos (fAngle) - 100, 2), 0, (float)Math.Round (100 * Math.Sin (fAngle), 2));
		}
		return circuit;
	}

	/// <summary>
	/// RCC_SingleGameManager finds and ranks cars by RCC_CarControllerV3, so every car carries one
	/// beside its progress script.
	/// </summary>
	static T Car<T> (string strName, Vector3 position) where T : RCC_RaceProgress, new ()
	{
		GameObject car = Obj (strName);
		car.transform.position = position;
		car.AddComponent<RCC_CarControllerV3> ();
		return car.AddComponent<T> ();
	}

	// Four tabs of rank, name, car and time.
	static Transform[] RankTabs (Component window)
	{
		Transform[] tabs = new Transform [4];
		for (int i = 0; i < tabs.Length; i++) {
			// Tabs are named RankTab1 to RankTab4; each Rank label starts as its place, 1 to 4,
			// and the other three start empty.
			tabs [i] = Obj ("RankTab" + (i + 1), window).transform;
			Label ("Rank", tabs [i], (i + 1).ToString ());
			Label ("Name", tabs [i]);
			Label ("Car", tabs [i]);
			Label ("Time", tabs [i]);
		}
		return tabs;
	}
}
