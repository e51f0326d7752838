// The later stages of the ramen shop, the korean kitchen, the ice cream parlour and the burger joint.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests
	{
		// Starts stage `stage` of the area (the stages before it won) and waits till both guests are seated.
		void StartWorld1cStage(int area, int stage)
		{
			play.EnterStageMap(area, won: stage - 1);
			play.Do("touch Stage_" + stage, "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal("2/2", Play.Text("MaxPlayer"));
		}

		// Serves the newest guest, waits till it has left, serves the other and sees the round's result. The
		// stage is the last normal one, so its first win opens master mode; then the stage map shows it won.
		void ServeWorld1c(int area, int stage, string[] first, string[] second)
		{
			play.Do(first);
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6");
			play.Do(second);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5", "press OKBtn", "wait 3");
			Assert.True(play.Shows("Master mode is open!"), "master mode not opened:\n" + play.Tail());
			play.Do("press MasterModeOpen/Back/OkBtn", "wait 3");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not back on the stage map:\n" + play.Tail());
			Assert.Equal(3, play.Server.Store.Load(GameSetting.Instance.UserID).stages[string.Format("A_{0:0000}", area)][stage.ToString()].star);
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}

		// Ramen stage 4: noodles boiled in the boiler's basket go into a bowl of stock, rice fried in a pan goes
		// onto a side plate, and the beer tap pours a beer by itself.
		[Fact]
		public void RamenShopStage4()
		{
			StartWorld1cStage(9, 4);
			play.Do("touch UI_S_9003", "drag UI_S_9011 M_9002_0", "touch UI_B_9001", "drag Soup B_9001", "touch UI_B_9002", "wait 7");
			ServeWorld1c(9, 4,
				new[] { "drag M_9001/RamenNoodle_0/S_9004 B_9001", "drag B_9001 C_0001_Prefab", "drag B_0000 C_0001_Prefab" },
				new[] { "drag M_9002_0 B_9002", "drag B_9002 C_0001_Prefab" });
		}

		// Korean stage 4: bulgogi fried in a pan and a galbi grilled on a brazier go onto side plates, and the
		// black drink poured into a juicer fills a cup.
		[Fact]
		public void KoreanShopStage4()
		{
			StartWorld1cStage(10, 4);
			play.Do("drag UI_S_10013 M_10002_0", "drag UI_S_10019 M_10003_1", "drag KoreanSpineUI M_10004_0", "touch UI_B_10002", "wait 7",
				"drag M_10002_0 B_10002", "touch UI_B_10002", "drag S_10020 B_10002");
			ServeWorld1c(10, 4,
				new[] { "drag B_10002 C_0001_Prefab", "drag B_10003 C_0001_Prefab" },
				new[] { "drag B_10002 C_0001_Prefab" });
		}

		// Ice cream stage 3: a scoop and the milk make a shake in the blender; the waffle iron bakes two waffles
		// into the holder, and a waffle with cream goes onto a waffle plate.
		[Fact]
		public void IcecreamShopStage3()
		{
			StartWorld1cStage(11, 3);
			play.Do("drag ScoopHolder M_11003_1", "touch M_11001", "touch UI_B_11003", "wait 7",
				"drag S_11011 M_11002_1", "drag S_11018 M_11002_1", "touch M_11001", "wait 2",
				"drag WaffleHolder B_11003", "drag S_11030 B_11003", "wait 4");
			ServeWorld1c(11, 3,
				new[] { "drag B_0000 C_0001_Prefab" },
				new[] { "drag B_11003 C_0001_Prefab" });
		}

		// Burger stage 4: a patty from the grill and bacon fried in a pan go onto a bun, the drink machine turns a
		// side into a combo, and the fryer plates fries on the fries tables.
		[Fact]
		public void BurgerJointStage4()
		{
			StartWorld1cStage(12, 4);
			play.Do("drag UI_S_12001 M_12001_1", "drag UI_S_12011 M_12002_0", "touch M_12003", "drag UI_S_12018 M_12004_0",
				"touch UI_B_12001", "wait 8", "drag M_12001_1/S_12002 B_12001", "drag M_12002_0 B_12001");
			ServeWorld1c(12, 4,
				new[] { "drag B_12001 C_0001_Prefab", "drag B_12003 C_0001_Prefab" },
				new[] { "drag B_12002 C_0001_Prefab" });
		}

		// Burger master stage 1, once the normal stages are won: master mode builds every machine of the joint
		// (the pans, the fryer, the drink machines, the sauces set out); both guests are served a burger and
		// the result pays the stage's tiaras.
		[Fact]
		public void BurgerJointMasterStage1()
		{
			play.EnterStageMap(12, won: 4);
			play.Do("press ModeBtn", "wait 1", "touch Stage_1", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
			Assert.NotNull(Player.Program.Find("M_12002_1"));
			Assert.NotNull(Player.Program.Find("M_12003"));
			Assert.NotNull(Player.Program.Find("M_12004_1"));
			int tiara = play.Server.Store.Load(GameSetting.Instance.UserID).tiara;
			string[] serveOne = { "drag UI_S_12001 M_12001_1", "touch UI_B_12001", "wait 8", "drag M_12001_1/S_12002 B_12001", "drag B_12001 C_0001_Prefab" };
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6");
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal("Master 1", Play.Text("ResultPopup/Back/title_name"));
			Assert.Equal("3", Play.Text("TiaraScore"));
			Assert.Equal(tiara + 3 + 2, play.Server.Store.Load(GameSetting.Instance.UserID).tiara);   // and the gift box's 2
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}
	}
}
