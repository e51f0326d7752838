// The later stages of the second world's last five restaurants (A_0017 to A_0021): in each a stage whose
// guests order what the machines of its later stages make, played by drag and drop to the result.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Plays normal stage `won` + 1 (the area's last, but for the pancake house's stage 4): serveLast serves
		// the guest who came last (the newest guest object), serveFirst then the other; the result's receipts
		// as given.
		void PlayWorld2bStage(int area, int won, int receipts, string[] serveLast, string[] serveFirst)
		{
			StartStage(area, won, won + 1);
			Assert.True(Play.Text("MaxPlayer") == "2/2", "the guests not seated:\n" + play.Tail());
			ServeBoth(serveLast, serveFirst);
			EndStage(area, won + 1, receipts);
		}

		// Pizzeria stage 3: the fryer sets out two baskets of fries, one goes to a guest; a drink machine
		// pours a glass into the other, which goes to the other guest.
		[Fact]
		public void PizzeriaFryerAndDrinks()
		{
			PlayWorld2bStage(17, won: 2, 20,
				new[] { "touch M_17002", "wait 6", "drag B_17003 C_0001_Prefab" },
				new[] { "touch M_17003_0", "wait 6", "drag M_17003_0 B_17003", "drag B_17003 C_0001_Prefab" });
		}

		// Pancake house stage 4: ice cream and the coffee a coffee machine brews into an affogato glass for
		// one guest; the other orders a pancake with sugar caramelised by the torch, and cookies baked in an
		// oven.
		[Fact]
		public void PancakeHouseTorchOvenAndAffogato()
		{
			PlayWorld2bStage(18, won: 3, 55,
				new[] { "drag UI_S_18023 B_18003", "touch M_18003_0", "wait 6", "drag M_18003_0 B_18003", "drag B_18003 C_0001_Prefab" },
				new[] { "touch UI_B_18001", "drag PanCakeMixer M_18001_0", "drag UI_S_18015 M_18002", "wait 8", "drag M_18001_0 B_18001",
					"drag UI_S_18013 B_18001", "drag TorchUI B_18001", "touch M_18002", "wait 2", "touch UI_B_18002", "drag M_18002 B_18002",
					"drag B_18001 C_0001_Prefab", "drag B_18002 C_0001_Prefab" });
		}

		// Pancake house stage 5: of the two batter bowls named PanCakeMixer, the first (#1) gives the batter of
		// the plain pancake for the guest who came last, the second (#2) the chocolate batter for the other.
		[Fact]
		public void PancakeHouseSecondBatter()
		{
			PlayWorld2bStage(18, won: 4, 30,
				new[] { "touch UI_B_18001", "drag PanCakeMixer#1 M_18001_0", "wait 8", "drag M_18001_0 B_18001", "drag B_18001 C_0001_Prefab" },
				new[] { "touch UI_B_18001", "drag PanCakeMixer#2 M_18001_0", "wait 8", "drag M_18001_0 B_18001", "drag B_18001 C_0001_Prefab" });
		}

		// Teppanyaki stage 4: the miso pot sets out a soup for one guest; the other orders meat cooked
		// with oil from the oil bottle (ready in 3 s instead of 7) and topped with wasabi from its pot, and
		// an egg roll from the egg roll maker.
		[Fact]
		public void TeppanyakiOilWasabiEggAndMiso()
		{
			PlayWorld2bStage(19, won: 3, 30,
				new[] { "touch M_19002", "wait 6", "drag B_0000 C_0001_Prefab" },
				new[] { "touch M_19003", "touch UI_B_19001", "drag UI_S_19001 M_19001_0", "drag UI_S_19032 M_19001_0", "wait 3",
					"drag M_19001_0/S_19002 B_19001", "drag UI_S_19027 B_19001", "drag B_19001 C_0001_Prefab", "wait 5",
					"drag B_0000 C_0001_Prefab" });
		}

		// Dessert house stage 4: the milk machine has set out pudding cups, one goes to a guest; the other
		// orders a shaved ice topped with chocolate from the fondue machine, and a pastry from a toaster
		// on a dessert plate.
		[Fact]
		public void DessertHouseFondueMilkAndToaster()
		{
			PlayWorld2bStage(20, won: 3, 50,
				new[] { "drag B_20005 C_0001_Prefab" },
				new[] { "touch M_20004", "touch UI_B_20001", "drag Ice_0 B_20001", "drag S_20011 B_20001", "touch UI_B_20004", "wait 8",
					"drag M_20004 B_20004", "drag B_20001 C_0001_Prefab", "drag B_20004 C_0001_Prefab" });
		}

		// The food truck's guests: one orders fries from the fryer, a cup of sake the warmers have ready and
		// a soda from the cooler; the other takoyaki on a boat, a skewer grilled on the brazier and kept on
		// the shelf on another boat, and fish cake from the pot.
		static readonly string[] FoodTruckServeLast = { "touch M_21006", "wait 7", "drag B_0000 C_0001_Prefab",
			"drag M_21007/B_0000 C_0001_Prefab", "drag RamuneSoda C_0001_Prefab" };
		static readonly string[] FoodTruckServeFirst = { "drag FoodTruckUI M_21002_0", "drag UI_S_21007 M_21003_Machine/M_21003_0",
			"drag UI_S_21022 M_21005_Machine/M_21003_0", "wait 8",
			"touch UI_B_21002", "drag M_21002_0/S_21005 B_21002", "drag B_21002 C_0001_Prefab",
			"drag M_21003_0/S_21008 M_21004_0", "touch UI_B_21002", "drag M_21004_0/S_21008 B_21002", "drag B_21002 C_0001_Prefab",
			"drag M_21005_Machine/M_21003_0 C_0001_Prefab" };

		// Food truck stage 6, where every stall of the truck serves.
		[Fact]
		public void FoodTruckEveryStall()
		{
			PlayWorld2bStage(21, won: 5, 50, FoodTruckServeLast, FoodTruckServeFirst);
		}

		// The food truck's master stage 1 once its six normal stages are won: master mode sets up every
		// stall, and the same orders are served to the result.
		[Fact]
		public void FoodTruckMasterRound()
		{
			StartStage(21, 6, 1, master: true);
			int tiara = Tiara;
			ServeBoth(FoodTruckServeLast, FoodTruckServeFirst);
			EndMasterStage(21, tiara, 0);
		}
	}
}
