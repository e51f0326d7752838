// The store's event tab, the special store, the cheer-up offers (Santa's season package, the welcome
// package at the grill's first grade, the comeback package after days away), the restaurant income
// doubled by an ad and an event costume from the beauty salon, as a new player runs them from the
// program's start. A buy asks the server for its product (SHOP_INFO, in the server stand-in's log) and
// billing answers unpaid; the event tab's test approves the product a slot should buy in the billing
// stand-in, so only that one reaches the server's purchase (SHOP_ANDROID, answered unpaid). What earlier
// play or the operators would have left is written into the server's record of the user or the notice
// file the server stand-in reads (GAME_NOTICE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class StoreAndOfferTests : IDisposable
	{
		readonly Play play = new Play();
		// What the server stand-in logs (one line a request).
		readonly StringWriter serverLog = new StringWriter();
		readonly TextWriter console = Console.Out, log;

		public StoreAndOfferTests()
		{
			log = TextWriter.Synchronized(serverLog);
			Console.SetOut(log);
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("GAME_NOTICE", null);
			Advertisement.TestResult = ShowResult.Finished;
			play.Dispose();
		}

		// The notice the server serves from now on has these keys replaced.
		void Notice(JObject keys)
		{
			string file = Path.Combine(play.Dir, "notice.json");
			File.WriteAllText(file, keys.ToString());
			Environment.SetEnvironmentVariable("GAME_NOTICE", file);
		}

		// The server requests of that command so far.
		int Requests(string command)
		{
			lock (log)
				return Regex.Matches(serverLog.ToString(), " " + command + " ").Count;
		}

		// A new player signs up and goes on to the world map.
		void NewPlayerInWorld()
		{
			play.SignUp();
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 3");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		// The player starts again and goes to the world, closing the day's login calendar.
		void ReturnToWorld()
		{
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
			play.Do("touch TouchScreenUI", "wait 1");
			if (Engine.CurrentScene == "FIRST_INTRO")
				play.Do("press BtnSkip");
			Assert.True(Play.RunUntil(() => play.Shows("DailyRewardPopup"), 10f), "no daily reward:\n" + play.Tail());
			play.Do("wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
		}

		// A buy button asks the server for its product (SHOP_INFO), then billing, which answers unpaid.
		void BuyUnpaid(string button)
		{
			int before = Requests("SHOP_INFO");
			play.Do("press " + button, "wait 3");
			Assert.Equal(before + 1, Requests("SHOP_INFO"));
			play.AssertShows(Extern.GetMsg("PURCHASE_FAIL"));
			Assert.True(IAP.Instance.IsClose());
			play.Do("press BtnOk");
		}

		// The store's event tab with the notice's two products: each slot buys its own product.
		[Fact]
		public void EventTabsTwoProductsEachReachThePurchase()
		{
			JArray products = new JArray();
			foreach (string id in new[] { "GEM_0001", "PACK_0001" })
			{
				JObject p = (JObject)GameServer.Server.ConditionShop(id)["slot1"];
				p["event_id"] = "EV_1";
				products.Add(p);
			}
			Notice(new JObject { ["event_shop"] = new JArray(new JObject { ["start_date"] = "2020-01-01 00:00:00", ["end_date"] = "2099-01-01 00:00:00", ["products"] = products }) });
			NewPlayerInWorld();
			play.Do("press BtnStore", "wait 3", "press EventTap", "wait 1");
			play.AssertShows("slot_1");
			UnityPurchasing.TestApprove("PACK_0001");
			BuyUnpaid("EventGrid/slot_1");
			Assert.Equal(1, Requests("SHOP_ANDROID"));
			UnityPurchasing.TestApprove("GEM_0001");
			BuyUnpaid("EventGrid/slot_0");
			Assert.Equal(2, Requests("SHOP_ANDROID"));
		}

		// The special store of the grill's stage map shows its starter package and buys it.
		[Fact]
		public void SpecialStoreSellsTheRestaurantsStarterPackage()
		{
			NewPlayerInWorld();
			play.Do("touch Shop_A_0003/StarIcon", "wait 3", "press SpecialBtn", "wait 2");
			Assert.Equal("Restaurant starter", Play.Text("SpecialStorePopup/Back/Slot/Label_Name"));
			Assert.Equal("$ 1.99", Play.Text("SpecialStorePopup/Back/Slot/Label_Price"));
			BuyUnpaid("SpecialStorePopup/Back/Slot/BuyBtn");
			play.Do("press SpecialStorePopup/Back/CloseBtn", "wait 1");
			Assert.False(play.Shows("SpecialStorePopup"));
		}

		// In the season, Santa stands on the world map; a tap on him offers the season's package.
		[Fact]
		public void SantaOffersTheSeasonPackage()
		{
			Notice(new JObject { ["season_shop"] = GameServer.Server.ConditionShop("SEASON_0001") });
			NewPlayerInWorld();
			play.Do("wait 5", "touch Santa", "wait 3");
			play.AssertShows("Msg_title  \"Season package\"");
			BuyUnpaid("BuyBtn");
			play.Do("press CloseBtn", "wait 1");
			Assert.False(play.Shows("Season package"));
		}

		// The grill's first win, both guests served for three stars, raises it to grade 1; the level-up's close
		// offers the welcome package.
		[Fact]
		public void TheGrillsFirstGradeOffersTheWelcomePackage()
		{
			NewPlayerInWorld();
			play.Do(PlayTests.StartFirstRound);
			play.Do(PlayTests.Taught);
			play.Do("wait 6");
			play.Do(PlayTests.ServeOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5", "press OKBtn", "wait 3");
			Assert.Equal(3, play.Record().stages["A_0003"]["1"].star);
			play.AssertShows("LevelUpPopup");
			play.Do("press LevelUpPopup/Bg/CloseBtn", "wait 3");
			play.AssertShows("Msg_title  \"Welcome package\"");
			BuyUnpaid("BuyBtn");
		}

		// A player back after ten days away gets the comeback stamp card with today's stamp; its close
		// offers the comeback package.
		[Fact]
		public void AReturnAfterDaysAwayStampsTheComebackCardAndOffersItsPackage()
		{
			NewPlayerInWorld();
			play.Record(u => { u.daily_days = 3; u.daily_date = DateTime.UtcNow.Date.AddDays(-10); });
			ReturnToWorld();
			play.AssertShows("ComeBackRewardPopup");
			Assert.Equal(1, play.Record().comeback_day);
			play.Do("wait 3");
			Assert.True(Player.Program.Find("Day_0/Stamp").GetComponent<UISprite>().enabled);
			Assert.False(Player.Program.Find("Day_1/Stamp").GetComponent<UISprite>().enabled);
			play.Do("press ComeBackRewardPopup/Container/CloseBtn", "wait 3");
			play.AssertShows("Msg_title  \"Welcome back package\"");
			BuyUnpaid("BuyBtn");
		}

		// The grill's income with its ad: watched to the end it pays the ad income (grade 1: 20 coins), skipped the
		// normal income (10).
		[Theory]
		[InlineData(ShowResult.Finished, 20)]
		[InlineData(ShowResult.Skipped, 10)]
		public void IncomeWithTheAdPaysTheAdIncomeOnlyWhenWatched(ShowResult result, int income)
		{
			NewPlayerInWorld();
			play.Record(u => u.stages["A_0003"] = new Dictionary<string, GameServer.Best> { { "1", new GameServer.Best { score = 100, star = 3 } } });
			ReturnToWorld();
			int coin = play.Record().coin;
			Advertisement.TestResult = result;
			play.Do("touch Shop_A_0003/StarIcon", "wait 1", "press GetwithAds/btn", "wait 6");
			Assert.Equal(coin + income, play.Record().coin);
			Assert.Equal(coin + income, ModelManager.Instance.GetUserData().Coin);
			Assert.False(play.Shows("AdsBonusPopup"));
		}

		// The beauty salon's event dress: refused without enough tiaras, then bought, worn, and gone from the
		// server's record and the chef once it has expired.
		[Fact]
		public void AnEventCostumeIsBoughtWornAndExpires()
		{
			NewPlayerInWorld();
			string[] buy = { "touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_Event.E1.CUS_1001", "wait 1", "press BuyBtn", "wait 1", "press BtnYes", "wait 2" };
			play.Record(u => u.tiara = 4);
			play.Do(buy);
			play.AssertShows(Extern.GetMsg("NOT_ENOUGH_MONEY"));
			Assert.Empty(play.Record().event_costumes);
			play.Do("press BtnOk", "press BeautyShopPopup/CloseBtn", "wait 2");

			play.Record(u => u.tiara = 20);
			play.Do(buy);
			play.AssertShows(Extern.GetMsg("PURCHASE_SUCCESS"));
			GameServer.EventWear bought = play.Record().event_costumes["0"].Single();
			Assert.Equal("CUS_1001", bought.id);
			Assert.InRange((bought.expire_date - DateTime.UtcNow).TotalDays, 2.9, 3);
			Assert.Equal(15, play.Record().tiara);
			play.Do("press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.Equal(15, ModelManager.Instance.GetUserData().Tiara);
			Assert.Equal("Event.E1.CUS_1001", play.Record().equip["0"]);
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1001_body(Clone)"));

			// Three days on.
			play.Record(u => u.event_costumes["0"][0].expire_date = DateTime.UtcNow.AddMinutes(-1));
			ReturnToWorld();
			Assert.Empty(play.Record().event_costumes["0"]);
			Assert.Equal("CUS_1000", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID);
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1000_body(Clone)"));
		}
	}
}
