// The later stages of the spanish tavern (A_0013), the seafood shack (A_0014), the vietnamese kitchen
// (A_0015) and the bakery (A_0016), each played by the machines its later stages open, and a master round
// of the spanish tavern.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Starts normal stage `stage` of the area with the stages before it won; the round has opened
		// (its clock runs) when this returns, the guests are still on their way in.
		void World2aStart(int area, int stage)
		{
			play.EnterStageMap(area, won: stage - 1);
			play.Do("touch Stage_" + stage, "wait 1", "press StartBtn", "wait 3");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
		}

		// Waits for the result of a round whose guests were all served and goes back to the stage map
		// (after the last normal stage through the popup that opens master mode), where the server keeps
		// the stage won with three stars; no script threw and no message (a table freed for the next dish)
		// went unheard on the way.
		void World2aResult(int area, int stage)
		{
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.True(int.Parse(Play.Text("TimeBonusScore")) > 0);
			play.Do("press OKBtn", "wait 3");
			if (play.Shows("MasterModeOpen"))
				play.Do("press MasterModeOpen/Back/OkBtn", "wait 2");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not back on the stage map:\n" + play.Tail());
			GameServer.User user = play.Server.Store.Load(GameSetting.Instance.UserID);
			Assert.Equal(3, user.stages[string.Format("A_{0:0000}", area)][stage.ToString()].star);
			Assert.DoesNotContain("Exception in", play.Out.ToString());
			Assert.DoesNotContain("has no receiver", play.Out.ToString());
		}

		// Spanish tavern stage 4: the ham stand cuts a slice for a tapas plate and the gambas pot sets out
		// its dishes for the first guest, the sangria jug fills a cup whose glass goes to the second.
		[Fact]
		public void SpanishTavernStage4ServesTapasGambasAndSangria()
		{
			World2aStart(13, 4);
			play.Do("touch M_13002", "touch M_13003", "drag Sangria M_13004_0", "touch UI_B_13002", "wait 14");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag S_13010 B_13002", "drag B_13002 C_0001_Prefab", "drag B_13003 C_0001_Prefab",
				"drag B_13004 C_0002_Prefab");
			World2aResult(13, 4);
		}

		// Seafood shack stage 8: a lobster boiled in the pot and the oysters the box opens go on plates for
		// the first guest, a bowl of stew from the stew pot and a blue wine poured into a glass to the second.
		[Fact]
		public void SeafoodShackStage8ServesLobsterOystersStewAndWine()
		{
			World2aStart(14, 8);
			play.Do("touch M_14004", "drag SeaFoodSpineUI M_14005_0", "drag UI_S_14004 M_14002_0", "touch UI_B_14001",
				"touch UI_B_14002", "wait 7", "drag M_14002_0 B_14001", "wait 12");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag S_14016 B_14002", "drag B_14001 C_0001_Prefab", "drag B_14002 C_0001_Prefab",
				"drag M_14005_0/B_0000 C_0002_Prefab", "drag B_0000 C_0002_Prefab");
			World2aResult(14, 8);
		}

		// Vietnamese kitchen stage 4: a pork grilled on the grill goes on a rice plate and the chagio fryer
		// sets out its rolls for the first guest, the sugar cane press squeezes a juice for the second.
		[Fact]
		public void VietnameseKitchenStage4ServesGrilledPorkChagioAndSugarCaneJuice()
		{
			World2aStart(15, 4);
			play.Do("drag UI_S_15009 M_15002_0", "touch ChagioMachine", "touch M_15004", "touch UI_B_15002", "wait 8",
				"drag S_15010 B_15002", "wait 6");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_15002 C_0001_Prefab", "drag B_15004 C_0001_Prefab", "drag B_0000 C_0002_Prefab");
			World2aResult(15, 4);
		}

		// Bakery stage 4: the tart oven sets out tarts and the croissant oven fills its basket for the first
		// guest; a sponge from the cake oven gets the cream jar's cream and the tea pot pours a cup for the
		// second.
		[Fact]
		public void BakeryStage4ServesTartCroissantCreamCakeAndTea()
		{
			World2aStart(16, 4);
			play.Do("touch TartOven", "touch CroissantOven", "drag UI_S_16022 M_16001", "wait 8", "drag M_16001 T_16001_0",
				"drag BakerySpriteUI B_16001", "wait 6");
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_16002 C_0001_Prefab", "drag Croissant C_0001_Prefab", "drag B_16001 C_0002_Prefab",
				"drag M_16004/B_0000 C_0002_Prefab");
			World2aResult(16, 4);
		}

		// Master mode of the spanish tavern, open once its normal stages are won: master stage 1 played to
		// its result, the gambas to one guest and a sangria to the other; three stars pay the stage's
		// third tiara reward and its gift box.
		[Fact]
		public void SpanishTavernMasterStage1PlaysToItsResult()
		{
			play.EnterStageMap(13, won: 4);
			play.Do("press ModeBtn", "wait 1");
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
			int tiara = play.Server.Store.Load(GameSetting.Instance.UserID).tiara;
			play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 3", "touch M_13003", "drag Sangria M_13004_0", "wait 14");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
			play.Do("drag B_13003 C_0001_Prefab", "drag B_13004 C_0002_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal("Master 1", Play.Text("ResultPopup/Back/title_name"));
			Assert.Equal("3", Play.Text("TiaraScore"));
			GameServer.User user = play.Server.Store.Load(GameSetting.Instance.UserID);
			Assert.Equal(3, user.mstages["A_0013"]["1"].star);
			Assert.Equal(tiara + 3 + 2, user.tiara);
			Assert.DoesNotContain("Exception in", play.Out.ToString());
		}
	}
}
