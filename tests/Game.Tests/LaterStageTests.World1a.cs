// The later stages of the first world's first four restaurants (A_0001-A_0004) and a master round of the
// coffee shop: each plays the stage in which the restaurant's remaining machines make what its guests
// order, to the result.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Coffee shop, stage 5: one guest orders a latte (a shot and milk from the steamer in a cup) and a
		// cookie (dough baked in a toast oven, which a press opens), the other a smoothie (the mixer blends
		// at a press and sets the drinks on its tables).
		[Fact]
		public void CoffeeShopStage5()
		{
			StartStage(1, 4, 5);
			play.Do("touch UI_B_1001", "touch M_1001", "drag S_1004 M_1002", "drag UI_S_1009 M_1003", "touch M_1004", "wait 7",
				"drag M_1001 B_1001", "drag M_1002/S_1005 B_1001", "drag B_1001 C_0001_Prefab",
				"touch M_1003", "wait 2", "drag M_1003/B_0000 C_0001_Prefab", "drag B_0000 C_0002_Prefab");
			EndStage(1, 5);
		}

		// Pasta shop, stage 4: one guest orders white wine (a bottle poured by a pourer) and a pizza (the
		// oven bakes at a press and sets the pizzas on its tables), the other red wine.
		[Fact]
		public void PastaShopStage4()
		{
			StartStage(2, 3, 4);
			play.Do("touch M_2003", "drag S_2010 M_2004_1", "drag S_2009 M_2004_0", "wait 6",
				"drag M_2004_1/B_0000 C_0001_Prefab", "drag B_0000 C_0001_Prefab", "drag M_2004_0/B_0000 C_0002_Prefab");
			EndStage(2, 4);
		}

		// Steak grill, stage 4: one guest orders a medium steak (left longer on the grill) and a glass of
		// wine (the wine machines pour by themselves), the other a rare steak and fried onions (the fryer
		// fries at a press and sets them on its table).
		[Fact]
		public void GrillStage4()
		{
			StartStage(3, 3, 4);
			play.Do("touch M_3003", "drag UI_S_3001 M_3001_0", "drag UI_S_3001 M_3001_1", "touch UI_B_3001", "wait 7",
				"drag M_3001_1/S_3002 B_3001", "drag B_3001 C_0002_Prefab", "drag B_0000 C_0002_Prefab", "drag M_3002/B_0000 C_0001_Prefab",
				"touch UI_B_3001", "wait 5", "drag M_3001_0/S_3003 B_3001", "drag B_3001 C_0001_Prefab");
			EndStage(3, 4);
		}

		// Sushi bar, stage 7: one guest orders a steamed egg (the steamer steams at a press) and green tea
		// (the urn pours by itself), the other fried shrimp (a press fries, a press when done takes them
		// out); each goes onto the belt, which carries it to the guest.
		[Fact]
		public void SushiBarStage7()
		{
			StartStage(4, 6, 7);
			play.Do("touch M_4004", "touch M_4005", "wait 7", "touch M_4005", "drag B_0000 M_4003", "wait 4",
				"drag B_0000 M_4003", "wait 4", "drag B_0000 M_4003");
			EndStage(4, 7);
		}

		// The grill's stage 3, untried: the booster guide opens over the start popup on the first booster,
		// and its close leaves the start popup.
		[Fact]
		public void GrillStage3OpensTheBoosterGuide()
		{
			play.EnterStageMap(3, won: 2);
			play.Do("touch Stage_3", "wait 1");
			Assert.True(play.Shows("BoosterGuidePopup"), "no booster guide:\n" + play.Tail());
			Assert.True(Player.Program.Find("BoosterGuidePopup/Sprite_Check_0").activeInHierarchy);
			Assert.Equal(Extern.GetMsg("PLAY_ITEM_TUTO_1"), Play.Text("BoosterGuidePopup/Label_msg"));
			play.Do("press BoosterGuidePopup/Alpha", "wait 1");
			Assert.False(play.Shows("BoosterGuidePopup"));
			Assert.Equal("Stage 3", Play.Text("StartPopup/Back/StageNumber"));
		}

		// The grill's kitchen upgrades as a new player first sees them: every cell names its item, and the
		// cells of what stage 2 opens (the wine machines, the onion fryer, sauces and sides) say so.
		[Fact]
		public void GrillUpgradeCellsNameEachItemAndTheStageThatOpensIt()
		{
			play.SignUp();
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2", "touch Shop_A_0003/StarIcon", "wait 3",
				"press KitchenBtn", "wait 2");
			string[] cells = play.Tail().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("cell_")).ToArray();
			Assert.Equal(16, cells.Length);
			foreach (string cell in cells)
				Assert.False(string.IsNullOrEmpty(Play.Text(cell + "/Name")), cell + " has no name");
			foreach (string cell in new[] { "cell_M_3002_Slot", "cell_M_3003_OperationTime", "cell_S_3006_Price", "cell_S_3011_Price", "cell_S_3013_Price" })
				Assert.Equal(string.Format(Extern.GetMsg("OPEN_STAGE"), 2), Play.Text(cell + "/Explain"));
			Assert.DoesNotContain(string.Format(Extern.GetMsg("OPEN_STAGE"), 0), play.Tail());
		}

		// A master round of the coffee shop, once its normal stages are won: two guests each get an
		// espresso; three stars pay the stage's tiaras and its gift box.
		[Fact]
		public void CoffeeShopMasterRound()
		{
			StartStage(1, 5, 1, master: true);
			int tiara = Tiara;
			string[] serveOne = { "touch UI_B_1001", "touch M_1001", "wait 6", "drag M_1001 B_1001", "drag B_1001 C_0001_Prefab" };
			play.Do(serveOne);
			play.Do("wait 6");
			play.Do(serveOne);
			EndMasterStage(1, tiara, 2);
		}
	}
}
