/*
 * Drives each player-facing flow from start to finish through the base class helpers. Load wipes
 * the prefs, seeds them and starts a scene. Run passes host commands such as open, click, wait,
 * drive, key and send. The assertions then read UI text, visibility, component fields, stored
 * prefs and singletons. Every test begins with its own Load, and because prefs, scenes and
 * singletons are shared, the base file's assembly attribute keeps the tests from running in
 * parallel.
 */
using System.Globalization;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of shared/JOBS.md.
public class JobTests : GameTest
{
	[Fact]
	public void CampaignMenuOpensOnItsFirstPage ()
	{
		Load ("Garage", "IsUnLockRace1 1");
		// The guide text is read when the window opens, so the Korean text appears first. Closing
		// and reopening after switching back to the invariant culture is what lets the English
		// assertion at the end hold.
		CultureInfo.CurrentUICulture = new CultureInfo ("ko-KR");
		Run ("open SingleRacesWindow");
		Assert.StartsWith ("이전 렐리에서", Text ("Guide"));
		CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		Run ("close SingleRacesWindow", "open SingleRacesWindow");

		// A page holds 16 icons, and the child at index 5 sitting at (100, -70, 0) pins the grid
		// layout.
		Transform icons = Host.Find ("RaceIcons").transform;
		Assert.Equal (16, icons.childCount);
		Assert.Equal (new[] { "S_Seoul", "S_Busan", "S_Jeju" }, Enumerable.Range (0, 3).Select (i => icons.GetChild (i).name));
		// With IsUnLockRace1 set, the first two icons show no lock and the third, S_Jeju, is still
		// locked.
		Assert.Equal (new[] { false, false, true }, Enumerable.Range (0, 3).Select (i => icons.GetChild (i).GetComponent<SingleRaceIcon> ().lockObj.activeSelf));
		Assert.Equal (new Vector3 (100, -70, 0), icons.GetChild (5).localPosition);
		// On page 0 only the forward arrow is visible.
		Assert.False (Shown ("Prev"));
		Assert.True (Shown ("Next"));
		Assert.Equal ("Rookie Cup", Text ("RaceName"));
		Assert.StartsWith ("Previous rally", Text ("Guide"));
	}

	[Fact]
	public void RaceDetailsFollowTheClickedIcon ()
	{
		// Jeju is still locked under this pref, so clicking it leaves Busan selected. The name,
		// laps, racers, rewards and race 1's best lap all stay on Busan, Busan is highlighted
		// white and the others turn black. The stored 123456 is displayed as "Best :01:23.45".
		Load ("Garage", "IsUnLockRace1 1", "Single Best Lap 1 123456");
		Run ("open SingleRacesWindow", "click S_Busan ClickRaceIcon", "click S_Jeju ClickRaceIcon");
		Assert.Equal ("City Sprint", Text ("RaceName"));
		Assert.Equal ("Laps 2", Text ("Laps"));
		Assert.Equal ("Racers 4", Text ("Racers"));
		// These are the first, second and third place payouts with the default steering type.
		Assert.Equal ("\n$1,500\n$750\n$499", Text ("Reward"));
		Assert.Equal ("Best :01:23.45", Text ("Best"));
		Assert.Equal (Color.white, Get<Image> ("S_Busan").color);
		Assert.Equal (Color.black, Get<Image> ("S_Seoul").color);
	}

	[Fact]
	public void PagingStopsAtTheLastPage ()
	{
		Load ("Garage");
		// Pages step by 16, the icon count per page, so one Next from page 0 reaches page 16,
		// which is the last page. Next then hides, a further Next leaves nPage at 16, and Prev
		// goes straight back to 0.
		Run ("open SingleRacesWindow", "click SingleRacesWindow Button_Next");
		SingleRacesWindow races = Get<SingleRacesWindow> ("SingleRacesWindow");
		Assert.Equal (16, races.nPage);
		Assert.Equal (16, Host.Find ("RaceIcons").transform.childCount);
		Assert.True (Shown ("Prev"));
		Assert.False (Shown ("Next"));
		Run ("click SingleRacesWindow Button_Next");
		Assert.Equal (16, races.nPage);
		Run ("click SingleRacesWindow Button_Prev");
		Assert.Equal (0, races.nPage);
		Assert.False (Shown ("Prev"));
	}

	[Fact]
	public void SelectingARaceSpendsABoosterAndLoadsTheRace ()
	{
		// With two boosters, two select clicks spend only one, so the pref and the shown counter
		// both drop to 1. The first race's settings are written to prefs: number 0, first reward
		// 1200, 4 racers and 2 laps. The race scene replaces the garage between 0.45 and 0.55
		// seconds later.
		Load ("Garage", "Booster 2");
		Run ("open SingleRacesWindow", "click SingleRacesWindow ClickSelectRace", "click SingleRacesWindow ClickSelectRace");
		Assert.Equal (1, Pref ("Booster"));
		Assert.Equal (1, Get<PublicUI> ("PublicUI").nOrgBooster);
		Assert.True (Shown ("BoosterIconEffect"));
		Assert.Equal (new[] { 0, 1200, 4, 2 }, new[] { "Race Number", "Race Reward1", "Race 0 numberOfRacers", "Race 0 Laps" }.Select (Pref));
		Run ("wait 0.45");
		Assert.False (InScene ("SingleGameManager"));
		Run ("wait 0.1");
		Assert.True (InScene ("SingleGameManager"));
	}

	[Fact]
	public void ShopShowsACarNotOwned ()
	{
		// Cars 1 and 2 are owned, so the shop opens on car 0, Hatchback, priced 1000 gold. With
		// only 500 gold, the shortfall message is shown. NextCar skips both owned cars and lands
		// on car 3, Roadster.
		Load ("Garage", "Gold 500", "IsHaveCar1 1", "IsHaveCar2 1");
		Run ("open ShopWindow");
		Assert.Equal ("Hatchback", Text ("CarName"));
		Assert.Equal ("1000", Text ("Price"));
		Assert.True (Shown ("GoldIcon"));
		Assert.False (Shown ("DiaIcon"));
		Assert.Equal ("Not enough Gold.", Text ("NotEnough"));
		Assert.True (Shown ("NotEnough"));
		Assert.Equal ("120Mph", Text ("TopSpeed"));
		Assert.Equal ((220f, 120f), (Get<Slider> ("TopSpeedSlider").maxValue, Get<Slider> ("TopSpeedSlider").value));
		Assert.Equal (Color.grey, Get<Image> ("ABS").color);
		Run ("click ShopWindow NextCar");
		Assert.Equal ("Roadster", Text ("CarName"));
		Assert.Equal (Color.white, Get<Image> ("ESP").color);
	}

	[Fact]
	public void BuyingACarPaysItsPriceAndOwnsIt ()
	{
		// Gold goes from 1500 to 500 after the 1000 price is paid. The car is marked owned, and
		// the shop moves on to the next car, 1.
		Load ("Garage", "Gold 1500");
		Run ("open ShopWindow", "click ShopWindow Button_BuyCar");
		Assert.True (Shown ("PurchaseWindow"));
		Run ("click ShopWindow AcceptPurchase");
		Assert.Equal (500, Pref ("Gold"));
		Assert.Equal (1, Pref ("IsHaveCar0"));
		Assert.Equal (500, Get<PublicUI> ("PublicUI").nOrgGold);
		Assert.False (Shown ("PurchaseWindow"));
		Assert.Equal (1, Get<ShopWindow> ("ShopWindow").vehicleNumber);
	}

	[Fact]
	public void CurrencyCountersRunToTheStoredValues ()
	{
		// After ten seconds the gold counter reads x1000, the value passed to setOrgGold, while
		// Dia and Booster read their pref values. The system message is gone by 0.6 seconds later.
		Load ("Garage", "Gold 300", "Dia 5", "Booster 2");
		Run ("click PublicUI setOrgGold 1000", "wait 10");
		Assert.Equal (new[] { "x1000", "x5", "x2" }, new[] { "Gold", "Dia", "Booster" }.Select (Text));
		Run ("click PublicUI showSystemMessage Hello", "click PublicUI showBoosterIconEffect");
		Assert.Equal ("Hello", Text ("SystemMessage"));
		Assert.True (Shown ("BoosterIconEffect"));
		Run ("wait 0.6");
		Assert.False (Shown ("SystemMessage"));
	}

	[Fact]
	public void PopupConfirmClosesIt ()
	{
		Load ("Garage");
		// The popup is already visible as soon as the garage loads.
		Assert.True (Shown ("PublicPopup"));
		Run ("click PublicPopup Button_Confirm");
		Assert.False (Shown ("PublicPopup"));
	}

	[Fact]
	public void PlayServicesReachGooglePlay ()
	{
		Load ("Garage");
		// SubmitScore with only a score goes to "YOUR_LEADERBOARD_ID", while with a board id first
		// it goes to that board.
		Run ("click PlayserviceSupport UnlockArchive ACH_TEST", "click PlayserviceSupport SubmitScore 42", "click PlayserviceSupport SubmitScore LB_TEST 7");
		GooglePlayManager play = Singleton<GooglePlayManager>.Instance;
		Assert.Contains ("ACH_TEST", play.achievements);
		Assert.Equal (42, play.scores ["YOUR_LEADERBOARD_ID"]);
		Assert.Equal (7, play.scores ["LB_TEST"]);
	}

	[Fact]
	public void WinningASingleRaceShowsTheResults ()
	{
		Load ("Garage", "Booster 1");
		Run ("open SingleRacesWindow", "click SingleRacesWindow ClickSelectRace", "wait 0.7");
		// Race 0 has 4 racers, so 3 AI cars join the player's car.
		Assert.Equal (3, Object.FindObjectsOfType<RCC_AICarController> ().Length);
		Run ("drive PlayerCar 15");
		Assert.False (Shown ("SingleResultWindow"));
		// A drive of 15 does not yet finish the race, and one more finishes it in first place. The
		// first reward of 1200 is paid into empty gold, race 1 unlocks and the first achievement
		// is granted.
		Run ("drive PlayerCar 1");
		Assert.True (Shown ("SingleResultWindow"));
		Assert.Equal ("1", Text ("Rank"));
		Assert.Equal ("$ 1200", Text ("Reward"));
		Assert.Equal (1200, Pref ("Gold"));
		Assert.Equal (1, Pref ("IsUnLockRace1"));
		Assert.Contains ("YOUR_ACHIEVEMENT_ID_01", Singleton<GooglePlayManager>.Instance.achievements);
		RCC_PlayerCarController player = Get<RCC_PlayerCarController> ("PlayerCar");
		Assert.Equal (new[] { "You", "Kim", "Kim" }, new[] { "Name:1", "Name:2", "Name:3" }.Select (Text));
		Assert.Equal (player.strLapTime, Text ("Time:1"));
		Assert.Equal (player.nLapTime, Pref ("Single Best Lap 0"));
		// With the player first, the fourth rank row stays hidden.
		Assert.False (Shown ("RankTab4"));
	}

	[Fact]
	public void MultiplayerRaceCountsDownAndStarts ()
	{
		Load ("Multi");
		MultiGameManager manager = Get<MultiGameManager> ("MultiGameManager");
		// The HUD stays hidden and the cars stay locked during the countdown. The room is hidden,
		// and the player's car starts on the first of the 8 starting points.
		Assert.False (Shown ("Lap"));
		Assert.Contains (Get<AudioSource> ("RCC_Camera").clip, manager.bgms);
		Assert.True (Get<AudioSource> ("RCC_Camera").isPlaying);
		Assert.Equal (8, manager.startingPoints.Length);
		Assert.Equal (manager.startingPoints [0].position, Host.Find ("Car1").transform.position);
		Assert.False (Get<RCC_CarControllerV3> ("Car1").canControl);
		Assert.False (PhotonNetwork.room.visible);
		Assert.Equal ("3", Text ("Ready"));
		// The count shows 3 on load and steps down each second. Control switches on only at
		// "GO!!!", and the Ready label hides a second after that.
		Run ("wait 1.05");
		Assert.Equal ("2", Text ("Ready"));
		Run ("wait 1");
		Assert.Equal ("1", Text ("Ready"));
		Assert.False (Get<RCC_CarControllerV3> ("Car1").canControl);
		Run ("wait 1");
		Assert.Equal ("GO!!!", Text ("Ready"));
		Assert.True (Get<RCC_CarControllerV3> ("Car1").canControl);
		Assert.True (Shown ("Timer") && Shown ("Rank") && Shown ("Lap") && Shown ("Distance"));
		Run ("wait 1");
		Assert.False (Shown ("Ready"));
	}

	[Fact]
	public void InTheRaceTheHudFollowsThePlayersCar ()
	{
		Load ("Multi", "Laps 2");
		// SetInput's first and fourth values set Car1's gas and steering to 1, while Car2's gas
		// stays at 0.
		Run ("wait 3.05", "click MultiGameManager SetInput 1 0 0 1 0 0 0 0");
		Assert.Equal (new[] { "Me", "Rival" }, new[] { "UserID0", "UserID1" }.Select (Text));
		Assert.Equal ((1f, 1f), (Get<RCC_CarControllerV3> ("Car1").gasInput, Get<RCC_CarControllerV3> ("Car1").steerInput));
		Assert.Equal (0f, Get<RCC_CarControllerV3> ("Car2").gasInput);
		Run ("drive Car1 8");
		// With "Laps 2" seeded, the lap counter reads "2/2" after a drive of 8. The minimap
		// follows Car1 and matches its z position.
		Assert.Equal ("2/2", Text ("Lap"));
		Assert.Equal (Host.Find ("Car1").transform, Get<Global.FollowTarget> ("MiniMap").target);
		Assert.Equal (Host.Find ("Car1").transform.position.z, Host.Find ("MiniMap").transform.position.z);
		Assert.False (Shown ("WrongWayWarning"));
		Run ("drive Car1 -1");
		// A negative drive shows the wrong-way warning, and driving forward again hides it.
		Assert.True (Shown ("WrongWayWarning"));
		Run ("drive Car1 1");
		Assert.False (Shown ("WrongWayWarning"));
	}

	[Fact]
	public void EscapeOpensTheExitWindow ()
	{
		Load ("Multi");
		Run ("key Escape");
		Assert.True (Shown ("ExitWindow"));
		Run ("click MultiGameManager CloseExitWindow");
		Assert.False (Shown ("ExitWindow"));
	}

	[Fact]
	public void WinningAMultiplayerRaceShowsTheResults ()
	{
		// Winning raises MultiWinCount from 2 to 3 and submits 3 to the default leaderboard. It
		// also pays 500 gold, stops the engine, hides the race UI and switches the camera music to
		// the win clip.
		Load ("Multi", "MultiWinCount 2");
		Run ("wait 3.05", "drive Car1 8");
		Assert.True (Shown ("MultiResultWindow"));
		Assert.False (Shown ("UIWindow"));
		Assert.False (Get<RCC_CarControllerV3> ("Car1").engineRunning);
		Assert.Equal ("1", Text ("ResultRank"));
		Assert.Equal ("$ 500", Text ("ResultReward"));
		Assert.Equal (500, Pref ("Gold"));
		Assert.Equal (3, Pref ("MultiWinCount"));
		Assert.Equal (3, Singleton<GooglePlayManager>.Instance.scores ["YOUR_LEADERBOARD_ID"]);
		Assert.Equal ("Win", Get<AudioSource> ("RCC_Camera").clip.name);
		Assert.Equal (new[] { "You", "2001" }, new[] { "Name:1", "Name:2" }.Select (Text));
	}

	[Fact]
	public void LeavingTheRaceGoesBackToTheGarage ()
	{
		Load ("Multi");
		// GotoLobby disconnects and sets GarageMode 2, so the garage opens on the lobby window.
		// GoToGarage sets GarageMode 0 and leaves the lobby closed.
		Run ("click MultiGameManager GotoLobby", "wait 0.05");
		Assert.False (PhotonNetwork.connected);
		Assert.Equal (2, Pref ("GarageMode"));
		Assert.True (Shown ("LobbyWindow"));

		Load ("Multi");
		Run ("click MultiGameManager GoToGarage", "wait 0.05");
		Assert.Equal (0, Pref ("GarageMode"));
		Assert.False (Shown ("LobbyWindow"));

		Load ("Multi");
		// Receiving OnLeftRoom also disconnects and returns to the garage scene.
		Run ("send OnLeftRoom");
		Assert.False (PhotonNetwork.connected);
		Assert.True (InScene ("GarageManager"));
	}
}
