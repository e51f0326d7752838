// Stage 1 of each restaurant after the steak grill (PlayTests), from the program's start: a new guest signs
// up and is given what earlier play would have left (the grill's first stage won and every restaurant up
// to this one opened, in the server's record); the next start goes to the restaurant's world (world 2 by
// the limousine, its intro skipped), enters the restaurant by its star (in world 1 the first touch
// collects its income), starts stage 1, serves both guests by drag and drop, and sees the round's result
// and then the stage's best on the stage map.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RestaurantTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		// Plays stage 1 of the area: serveOne serves the newest guest (the served guest walks out before
		// the next one is served); receipts and tips as given, a coin for each second left, the total kept
		// as the stage's best by the server, and back on the stage map the stage's three stars.
		void PlayStageOne(int area, int receipts, int tip, params string[] serveOne)
		{
			string id = string.Format("A_{0:0000}", area);
			play.EnterStageMap(area);
			// Both guests are seated 17 s after the start.
			play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal("2/2", Play.Text("MaxPlayer"));

			GameServer.User before = play.Record();
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6");
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal(receipts, int.Parse(Play.Text("ReceiptsScore")));
			Assert.Equal(tip, int.Parse(Play.Text("TipScore")));   // a 10 % tip each, rounded up
			int bonus = int.Parse(Play.Text("TimeBonusScore")), total = int.Parse(Play.Text("TotalScore"));
			Assert.True(bonus > 0);
			Assert.Equal(receipts + tip + bonus, total);

			play.Do("press OKBtn", "wait 3");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not back on the stage map:\n" + play.Tail());
			GameServer.User user = play.Record();
			Assert.Equal(total, user.stages[id]["1"].score);
			Assert.Equal(3, user.stages[id]["1"].star);
			Assert.Equal(before.coin + total, user.coin);
			Assert.Equal(3, ModelManager.Instance.GetStageModel().GetNoramlStage(1, (AreaItems)area).STAR);
			Assert.True(play.Shows("sprite star_3"));
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}

		// A cup on a table, an espresso brewed (5 s) and its shot on the cup, the cup to the guest.
		[Fact]
		public void CoffeeShop()
		{
			PlayStageOne(1, 30, 4, "touch UI_B_1001", "touch M_1001", "wait 6", "drag M_1001 B_1001", "drag B_1001 C_0001_Prefab");
		}

		// A plate; oil sauce and boiled noodles into a pan on the stove, cooked 5 s; the pan onto the plate.
		[Fact]
		public void PastaShop()
		{
			PlayStageOne(2, 40, 4, "touch UI_B_2001", "drag UI_S_2002 M_2002_0", "drag S_2011 M_2002_0", "wait 6",
				"drag M_2002_0 B_2001", "drag B_2001 C_0001_Prefab");
		}

		// Rice from the cooker's basket and a slice of fish onto the plate; the belt carries it to the guests.
		[Fact]
		public void SushiBar()
		{
			PlayStageOne(4, 40, 4, "drag RiceBasket B_4001", "drag UI_S_4005 B_4001", "wait 3", "drag B_4001 M_4003");
		}

		// Dough into the fryer, fried 5 s; the donut onto a plate.
		[Fact]
		public void DonutShop()
		{
			PlayStageOne(5, 30, 4, "drag UI_S_5001 M_5001_0", "wait 6", "drag S_5003 B_5001", "drag B_5001 C_0001_Prefab");
		}

		// A plate; meat into a wok, stir-fried; the wok onto the plate.
		[Fact]
		public void ChineseRestaurant()
		{
			PlayStageOne(6, 30, 4, "touch UI_B_6001", "drag UI_S_6001 M_6001_0", "wait 8", "drag M_6001_0 B_6001", "drag B_6001 C_0001_Prefab");
		}

		// Naan dough into the tandoor, a plate, the baked naan onto the plate.
		[Fact]
		public void CurryShop()
		{
			PlayStageOne(7, 30, 4, "drag UI_S_7001 M_7001_0", "wait 7", "touch UI_B_7001", "drag M_7001_0/S_7002 B_7001", "drag B_7001 C_0001_Prefab");
		}

		// A taco shell and a topping on it.
		[Fact]
		public void TacoShop()
		{
			PlayStageOne(8, 30, 4, "touch UI_B_8001", "drag UI_S_8009 B_8001", "drag B_8001 C_0001_Prefab");
		}

		// A bowl and a ladle of stock from the open pot.
		[Fact]
		public void RamenShop()
		{
			PlayStageOne(9, 30, 4, "touch UI_B_9001", "drag Soup B_9001", "drag B_9001 C_0001_Prefab");
		}

		// A bowl of rice from the cauldron and a topping on it.
		[Fact]
		public void KoreanShop()
		{
			PlayStageOne(10, 40, 4, "touch KoreanRice", "drag UI_S_10003 B_10001", "drag B_10001 C_0001_Prefab");
		}

		// A scoop from the holder into the first tub, a cup, the scooped ball into the cup.
		[Fact]
		public void IcecreamShop()
		{
			PlayStageOne(11, 30, 4, "drag ScoopHolder M_11003_1", "wait 7", "touch UI_B_11001", "drag S_11011 B_11001", "drag B_11001 C_0001_Prefab");
		}

		// A patty onto the grill, a bun on a table, the patty (cooked on both sides) onto the bun.
		[Fact]
		public void BurgerJoint()
		{
			PlayStageOne(12, 30, 4, "drag UI_S_12001 M_12001_1", "touch UI_B_12001", "wait 8",
				"drag M_12001_1/S_12002 B_12001", "drag B_12001 C_0001_Prefab");
		}

		// A paella pan on the burner, a shrimp and the lid into it; the covered pan cooks and goes out.
		[Fact]
		public void SpanishTavern()
		{
			PlayStageOne(13, 50, 5, "touch UI_B_13001", "drag UI_S_13002 B_13001_0", "drag UI_S_13064 B_13001_0", "wait 9",
				"drag M_13001_0 C_0001_Prefab");
		}

		// A fish onto the grill, a plate on a table, the grilled fish onto the plate.
		[Fact]
		public void SeafoodShack()
		{
			PlayStageOne(14, 30, 4, "drag UI_S_14001 M_14001_0", "touch UI_B_14001", "wait 8",
				"drag M_14001_0/S_14002 B_14001", "drag B_14001 C_0001_Prefab");
		}

		// A soup bowl on a table and the noodles the pot has cooked from the basket into it.
		[Fact]
		public void VietnameseKitchen()
		{
			PlayStageOne(15, 30, 4, "touch UI_B_15001", "drag NoodleBasket B_15001", "drag B_15001 C_0001_Prefab");
		}

		// Batter into an oven (which adds the flour); its sponge onto a cake table, where the cake is made.
		[Fact]
		public void Bakery()
		{
			PlayStageOne(16, 40, 4, "drag UI_S_16022 M_16001", "wait 8", "drag M_16001 T_16001_0", "drag B_16001 C_0001_Prefab");
		}

		// A dough bowl with mozzarella into the oven (5 s to bake, 7 s before it burns) and out to the guest.
		[Fact]
		public void Pizzeria()
		{
			PlayStageOne(17, 40, 4, "touch UI_S_17001", "drag UI_S_17009 B_17001_0", "drag B_17001_0 Corver_0", "wait 7",
				"drag B_17001_0 C_0001_Prefab");
		}

		// A plate, batter onto a pan (both sides in 7 s), the pancake onto the plate.
		[Fact]
		public void PancakeHouse()
		{
			PlayStageOne(18, 30, 4, "touch UI_B_18001", "drag PanCakeMixer M_18001_0", "wait 8", "drag M_18001_0 B_18001", "drag B_18001 C_0001_Prefab");
		}

		// A plate on the counter, meat onto a grill place, the meat onto the plate.
		[Fact]
		public void Teppanyaki()
		{
			PlayStageOne(19, 30, 4, "touch UI_B_19001", "drag UI_S_19001 M_19001_0", "wait 8",
				"drag M_19001_0/S_19002 B_19001", "drag B_19001 C_0001_Prefab");
		}

		// A bowl and the shaved ice the ice maker has ready.
		[Fact]
		public void DessertHouse()
		{
			PlayStageOne(20, 30, 4, "touch UI_B_20001", "drag Ice_0 B_20001", "drag B_20001 C_0001_Prefab");
		}

		// A plate, batter onto the griddle (7 s), the okonomiyaki onto the plate.
		[Fact]
		public void FoodTruck()
		{
			PlayStageOne(21, 30, 4, "touch UI_B_21001", "drag FoodTruckUI M_21001_0", "wait 8",
				"drag M_21001_0/S_21002 B_21001", "drag B_21001 C_0001_Prefab");
		}
	}
}
