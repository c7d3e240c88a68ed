/*
 * Pins the rules the job tests rest on: reward scaling by steering type, placings and best-lap
 * saving, booster gating, and shop pricing with owned-car skipping and wrap-around. It also covers
 * ranking by waypoints and distance, multiplayer rewards and data-sheet lookups. FinishSingleRace
 * sets up the result-screen cases by loading the race scene directly from seeded prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests : GameTest
{
	// Race 0 with one lap; the AI cars named drive past the line before the player's car ends it.
	static void FinishSingleRace (int nRacers, string strBest, params string[] winners)
	{
		Load ("SingleRace", "Race 0 Laps 1", "Race 0 numberOfRacers " + nRacers, "Single Best Lap 0 " + strBest, "Mobile Steering Type 1");
		// The player finishes one place behind the named AI cars, so one winner gives rank 2 and
		// three give rank 4.
		Run (winners.Select (w => "drive " + w + " 9").Append ("drive PlayerCar 8").ToArray ());
	}

	[Fact]
	public void SteeringType1PaysTheSheetRewardAndASecondPlaceUnlocksNothingAndSavesOnlyABetterLap ()
	{
		Load ("Garage", "Mobile Steering Type 1");
		Run ("open SingleRacesWindow");
		// Steering type 1 lowers the payouts to $1,000/$500/$333, against $1,500/$750/$499 without
		// it.
		Assert.Equal ("\n$1,000\n$500\n$333", Text ("Reward"));

		FinishSingleRace (2, "1", "AICar1");
		Assert.Equal ("2", Text ("Rank"));
		Assert.Equal ("$ 500", Text ("Reward"));
		Assert.Equal (500, Pref ("Gold"));
		// A second place unlocks nothing. A stored best of 1 is kept because the lap just driven
		// is not better, while a stored 9999999 is replaced by the new lap time.
		Assert.Equal (0, Pref ("IsUnLockRace1"));
		Assert.Equal (1, Pref ("Single Best Lap 0"));
		FinishSingleRace (2, "9999999", "AICar1");
		Assert.Equal (Get<RCC_PlayerCarController> ("PlayerCar").nLapTime, Pref ("Single Best Lap 0"));
	}

	[Fact]
	public void FourthPlaceGetsItsOwnRowAndNoReward ()
	{
		// Fourth place earns nothing and fills the fourth row with the player's rank, name and
		// car.
		FinishSingleRace (4, "0", "AICar1", "AICar2", "AICar3");
		Assert.Equal ("$ 0", Text ("Reward"));
		Assert.Equal (0, Pref ("Gold"));
		Assert.True (Shown ("RankTab4"));
		Assert.Equal (new[] { "4", "You", "Hatchback" }, new[] { "Rank:5", "Name:4", "Car:4" }.Select (Text));
	}

	[Fact]
	public void WithoutABoosterTheCashShopOrTheReviewOpens ()
	{
		// With IsReview at 1 and no booster, the select click opens the cash shop with the
		// energy-drink message. With the pref unset, the review window opens within a second
		// instead and the garage stays loaded.
		Load ("Garage", "IsReview 1");
		Run ("open SingleRacesWindow", "click SingleRacesWindow ClickSelectRace");
		Assert.True (Shown ("CashShopWindow"));
		Assert.Equal ("Not enough energy drink", Text ("SystemMessage"));
		Assert.False (Shown ("ReviewWindow"));

		Load ("Garage");
		Run ("open SingleRacesWindow", "click SingleRacesWindow ClickSelectRace", "wait 1");
		Assert.True (Shown ("ReviewWindow"));
		Assert.False (Shown ("CashShopWindow"));
		Assert.True (InScene ("GarageManager"));
	}

	[Fact]
	public void ShopPricesInGoldInDiaOrNoneSkippingAndWrappingOwnedCars ()
	{
		// Tracing NextCar from 0: owned car 1 is skipped and car 2 has no gold price, so the buy
		// button and price are hidden. Car 3 is affordable, car 4 costs 200 Dia, and the next step
		// wraps to 0. PrevCar from 0 wraps back to 4.
		Load ("Garage", "Gold 5000", "IsHaveCar1 1");
		Run ("open ShopWindow");
		Assert.False (Shown ("NotEnough"));
		Run ("click ShopWindow NextCar");
		Assert.Equal (2, Get<ShopWindow> ("ShopWindow").vehicleNumber);
		Assert.False (Shown ("BuyButton"));
		Assert.Equal ("", Text ("Price"));
		Run ("click ShopWindow NextCar");
		Assert.True (Shown ("BuyButton"));
		Assert.False (Shown ("NotEnough"));
		Run ("click ShopWindow NextCar");
		Assert.Equal ("200", Text ("Price"));
		Assert.True (Shown ("DiaIcon"));
		Assert.Equal ("Not enough Dia.", Text ("NotEnough"));
		Run ("click ShopWindow NextCar");
		Assert.Equal (0, Get<ShopWindow> ("ShopWindow").vehicleNumber);
		Run ("click ShopWindow PrevCar");
		Assert.Equal (4, Get<ShopWindow> ("ShopWindow").vehicleNumber);
	}

	[Fact]
	public void PurchaseIsRefusedWhenTheBalanceIsShort ()
	{
		Load ("Garage", "Dia 10");
		// Car 1 is priced in Dia above the 10 held, so the purchase leaves Dia and ownership
		// unchanged.
		Run ("open ShopWindow", "click ShopWindow NextCar", "click ShopWindow AcceptPurchase");
		Assert.Equal ("Not enough Dia.", Text ("SystemMessage"));
		Assert.Equal (10, Pref ("Dia"));
		Assert.Equal (0, Pref ("IsHaveCar1"));
	}

	[Fact]
	public void RankGoesByWaypointsThenNearnessWithTheDistanceAheadOrBehind ()
	{
		Load ("Multi");
		Run ("wait 3.05", "drive Car1 1", "drive Car2 1");
		Transform car1 = Host.Find ("Car1").transform, car2 = Host.Find ("Car2").transform;
		// Moving Car2 halfway toward its current waypoint leaves the waypoint counts level but
		// puts Car2 nearer. Car1 therefore ranks second and shows a positive gap. After Car1
		// drives further it leads, and the gap turns negative.
		car2.position = car2.position + (Get<RCC_PlayerCarController> ("Car2").getCurrentWaypointpos () - car2.position) * 0.5f;
		Run ("wait 0.5");
		Assert.Equal ("2/2", Text ("Rank"));
		Assert.Equal ((int)Vector3.Distance (car1.position, car2.position) + "m", Text ("Distance"));
		Run ("drive Car1 1", "wait 0.5");
		Assert.Equal ("1/2", Text ("Rank"));
		Assert.Equal ("-" + (int)Vector3.Distance (car1.position, car2.position) + "m", Text ("Distance"));
	}

	[Fact]
	public void OnlyTheMultiplayerWinnerIsRewarded ()
	{
		Load ("Multi");
		// Car2 finishes first, so Car1's second place pays nothing and leaves the win count at 0.
		Run ("wait 3.05", "drive Car2 8", "wait 0.5", "drive Car1 8");
		Assert.Equal ("2", Text ("ResultRank"));
		Assert.Equal ("$ 0", Text ("ResultReward"));
		Assert.Equal (0, Pref ("Gold"));
		Assert.Equal (0, Pref ("MultiWinCount"));
	}

	[Fact]
	public void DataSheetLookUps ()
	{
		AutoXmlParser data = AutoXmlParser.Instance;
		Assert.Equal ("Grand Final", data.getXmlAttributeIndexItem ("campaign", 31, "name"));
		// Shop row 2 has an empty gold price, which matches the blank price and hidden buy button
		// for car 2.
		Assert.Equal ("", data.getXmlAttributeIndexItem ("shop", 2, "purchasepricegold"));
		Assert.Equal ("Jeju", data.getAttributeFind ("track", "index", "2", "trackname"));
		Assert.Equal (new[] { "Hatchback", "Coupe", "Prototype", "Roadster", "Hypercar" }, data.getSheetAttributeList ("shop", "carname"));
	}
}
