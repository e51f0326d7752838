// The later stages of the donut shop, the chinese kitchen, the curry house and the taco stand (A_0005 to
// A_0008), each played with the machines its later stages open, and a master round of the donut shop.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// The donut shop's stage 3: a press on the muffin oven bakes muffins onto their tables, one to the
		// second guest; the coffee machine's cup to the first.
		[Fact]
		public void DonutShopStage3ServesAMuffinAndACoffee()
		{
			StartWorld1bStage(5, 3);
			play.Do("touch M_5003", "wait 6", "drag B_0000 C_0001_Prefab");
			AssertWorld1bServed();
			play.Do("wait 6", "drag M_5002/B_0000 C_0001_Prefab");
			AssertWorld1bResult(5, 3, 10);
		}

		// The chinese kitchen's stage 3: a kettle's tea to the second guest; the first gets a roast duck from
		// the oven and dim sum steamed in a basket of the steamer.
		[Fact]
		public void ChineseKitchenStage3ServesTeaDuckAndDimSum()
		{
			StartWorld1bStage(6, 3);
			play.Do("drag B_0000 C_0001_Prefab");
			AssertWorld1bServed();
			play.Do("drag UI_S_6013 DimsumSlot", "wait 8", "touch M_6003", "wait 7", "drag B_0000 C_0001_Prefab",
				"drag DimsumSlot/B_0000 C_0001_Prefab");
			AssertWorld1bResult(6, 3, 15);
		}

		// The curry house's stage 3: the second guest gets samosas from the fryer and a plate on the side table
		// with the cooker's rice and curry; the first a lassi from a mixer.
		[Fact]
		public void CurryHouseStage3ServesSamosasCurryRiceAndLassi()
		{
			StartWorld1bStage(7, 3);
			play.Do("touch M_7003", "wait 7", "touch UI_B_7002", "drag RiceBasket B_7002", "drag UI_S_7013 B_7002",
				"drag B_7002 C_0001_Prefab", "drag B_0000 C_0001_Prefab");
			AssertWorld1bServed();
			play.Do("wait 6", "drag M_7004/B_0000 C_0001_Prefab");
			AssertWorld1bResult(7, 3, 30);
		}

		// The taco stand's stage 3: a beer from the fridge into a mixer's glass for the second guest; the first
		// gets a taco with the fryer's potatoes and a dish of nachos from the nacho box.
		[Fact]
		public void TacoStandStage3ServesAMicheladaAPotatoTacoAndNachos()
		{
			StartWorld1bStage(8, 3);
			play.Do("drag BeerFrige M_8004/B_8005", "drag M_8004/B_8005 C_0001_Prefab");
			AssertWorld1bServed();
			play.Do("touch M_8002", "touch UI_B_8001", "touch UI_B_8004", "drag NachoBasket B_8004", "wait 8",
				"drag S_8008 B_8001", "drag UI_S_8009 B_8001", "drag B_8001 C_0001_Prefab", "drag B_8004 C_0001_Prefab");
			AssertWorld1bResult(8, 3, 55);
		}

		// Master mode of the donut shop once its normal stages are won: master stage 1, a coffee and a donut,
		// to its result and its tiaras.
		[Fact]
		public void DonutShopMasterRoundPlaysToItsResult()
		{
			play.EnterStageMap(5, won: 3);
			play.Do("press ModeBtn", "wait 1", "touch Stage_1", "wait 1", "press StartBtn", "wait 17");
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do("drag M_5002/B_0000 C_0001_Prefab");
			AssertWorld1bServed();
			play.Do("wait 6", "drag UI_S_5001 M_5001_0", "wait 6", "drag S_5003 B_5001", "drag B_5001 C_0001_Prefab");
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal("Master 1", Play.Text("ResultPopup/Back/title_name"));
			GameServer.User user = play.Server.Store.Load(GameSetting.Instance.UserID);
			Assert.True(user.mstages["A_0005"]["1"].star > 0);
			// A tiara for each star (the stage's tara_reward is 1, 2, 3).
			Assert.Equal(Play.Text("TiaraScore"), user.mstages["A_0005"]["1"].star.ToString());
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}

		// A new guest with the area's stages before this one won starts it; both guests are seated 17 s later.
		void StartWorld1bStage(int area, int stage)
		{
			play.EnterStageMap(area, won: stage - 1);
			play.Do("touch Stage_" + stage, "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
		}

		void AssertWorld1bServed()
		{
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
		}

		// Both guests served: the result shows what they paid, the last normal stage's first clear opens master
		// mode, and back on the stage map the server keeps the round's total as the stage's best.
		void AssertWorld1bResult(int area, int stage, int receipts)
		{
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal(receipts, int.Parse(Play.Text("ReceiptsScore")));
			int total = int.Parse(Play.Text("TotalScore"));
			play.Do("press OKBtn", "wait 3");
			Assert.True(play.Shows("Master mode is open!"), "master mode not opened:\n" + play.Tail());
			play.Do("press MasterModeOpen/Back/OkBtn", "wait 2");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not back on the stage map:\n" + play.Tail());
			GameServer.User user = play.Server.Store.Load(GameSetting.Instance.UserID);
			Assert.Equal(total, user.stages[string.Format("A_{0:0000}", area)][stage.ToString()].score);
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}
	}
}
