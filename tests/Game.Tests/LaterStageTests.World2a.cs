// The later stages of the spanish tavern (A_0013), the seafood shack (A_0014), the vietnamese kitchen
// (A_0015) and the bakery (A_0016), each played by the machines its later stages open, and a master round
// of the spanish tavern.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Spanish tavern stage 4: the ham stand cuts a slice for a tapas plate and the gambas pot sets out
		// its dishes for the first guest, the sangria jug fills a cup whose glass goes to the second.
		[Fact]
		public void SpanishTavernStage4ServesTapasGambasAndSangria()
		{
			StartStage(13, 3, 4, wait: 3);
			play.Do("touch M_13002", "touch M_13003", "drag Sangria M_13004_0", "touch UI_B_13002", "wait 14");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag S_13010 B_13002", "drag B_13002 C_0001_Prefab", "drag B_13003 C_0001_Prefab",
				"drag B_13004 C_0002_Prefab");
			EndStage(13, 4);
			Assert.DoesNotContain("SetEmptyTable has no receiver", play.Out.ToString());   // a served dish frees its table
		}

		// Seafood shack stage 8: a lobster boiled in the pot and the oysters the box opens go on plates for
		// the first guest, a bowl of stew from the stew pot and a blue wine poured into a glass to the second.
		[Fact]
		public void SeafoodShackStage8ServesLobsterOystersStewAndWine()
		{
			StartStage(14, 7, 8, wait: 3);
			play.Do("touch M_14004", "drag SeaFoodSpineUI M_14005_0", "drag UI_S_14004 M_14002_0", "touch UI_B_14001",
				"touch UI_B_14002", "wait 7", "drag M_14002_0 B_14001", "wait 12");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag S_14016 B_14002", "drag B_14001 C_0001_Prefab", "drag B_14002 C_0001_Prefab",
				"drag M_14005_0/B_0000 C_0002_Prefab", "drag B_0000 C_0002_Prefab");
			EndStage(14, 8);
		}

		// Seafood shack stage 13: the white wine bottle, the older of the two shelves named SeaFoodSpineUI
		// (#1), fills a glass for the first guest; the blue one (#2) fills the other glass for the second.
		[Fact]
		public void SeafoodShackStage13ServesWhiteAndBlueWine()
		{
			StartStage(14, 12, 13, wait: 3);
			play.Do("drag SeaFoodSpineUI#1 M_14005_0", "drag SeaFoodSpineUI#2 M_14005_1", "wait 14");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag M_14005_0/B_0000 C_0001_Prefab", "drag M_14005_1/B_0000 C_0002_Prefab");
			EndStage(14, 13);
		}

		// Vietnamese kitchen stage 4: a pork grilled on the grill goes on a rice plate and the chagio fryer
		// sets out its rolls for the first guest, the sugar cane press squeezes a juice for the second.
		[Fact]
		public void VietnameseKitchenStage4ServesGrilledPorkChagioAndSugarCaneJuice()
		{
			StartStage(15, 3, 4, wait: 3);
			play.Do("drag UI_S_15009 M_15002_0", "touch ChagioMachine", "touch M_15004", "touch UI_B_15002", "wait 8",
				"drag S_15010 B_15002", "wait 6");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_15002 C_0001_Prefab", "drag B_15004 C_0001_Prefab", "drag B_0000 C_0002_Prefab");
			EndStage(15, 4);
		}

		// Bakery stage 4: the tart oven sets out tarts and the croissant oven fills its basket for the first
		// guest; a sponge from the cake oven gets the cream jar's cream and the tea pot pours a cup for the
		// second.
		[Fact]
		public void BakeryStage4ServesTartCroissantCreamCakeAndTea()
		{
			StartStage(16, 3, 4, wait: 3);
			play.Do("touch TartOven", "touch CroissantOven", "drag UI_S_16022 M_16001", "wait 8", "drag M_16001 T_16001_0",
				"drag BakerySpriteUI B_16001", "wait 6");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_16002 C_0001_Prefab", "drag Croissant C_0001_Prefab", "drag B_16001 C_0002_Prefab",
				"drag M_16004/B_0000 C_0002_Prefab");
			EndStage(16, 4);
		}

		// Master mode of the spanish tavern, open once its normal stages are won: master stage 1 played to
		// its result, the gambas to one guest and a sangria to the other; three stars pay the stage's
		// third tiara reward and its gift box.
		[Fact]
		public void SpanishTavernMasterStage1PlaysToItsResult()
		{
			StartStage(13, 4, 1, master: true, wait: 3);
			int tiara = Tiara;
			play.Do("touch M_13003", "drag Sangria M_13004_0", "wait 14");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_13003 C_0001_Prefab", "drag B_13004 C_0002_Prefab");
			EndMasterStage(13, tiara, 2);
		}
	}
}
