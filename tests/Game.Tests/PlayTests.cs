// A round in the first restaurant (A_0003, the steak grill) from the program's start: the world, the
// stage map, stage 1 served by drag and drop (the first guest as its tutorials ask) until everyone is served, the result, and the stage's best
// kept by the server and shown on the stage map.
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		// One guest: a raw steak from its dispenser onto the grill, a plate, the steak (rare from 6 s to 12 s)
		// onto the plate and the plate to the newest guest.
		internal static readonly string[] ServeOne = { "drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7",
			"drag M_3001_0/S_3002 B_3001", "drag B_3001 C_0001_Prefab" };

		// From the world, a new player enters the grill and starts stage 1; its picture is closed.
		internal static readonly string[] StartFirstRound = { "touch Shop_A_0003/StarIcon", "wait 3", "touch Stage_1", "wait 1",
			"press StartBtn", "wait 5", "press HintImage" };

		// The first play of stage 1 once its picture is closed: the scripted tutorial's steps serve the first guest
		// (the steak on the second grill slot, where it waits rare) and a tap ends them (TutorialTests).
		internal static readonly string[] Taught = { "touch PlayTime", "drag UI_S_3001 M_3001_1", "touch UI_B_3001", "wait 15",
			"drag M_3001_1/S_3002 B_3001", "drag B_3001 C_0001_Prefab", "touch PlayTime" };

		[Fact]
		public void NewPlayerServesTheSteakGrillsFirstStage()
		{
			using (Play play = new Play())
			{
				play.SignUp();
				play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2");
				play.Do(StartFirstRound);
				Assert.Equal("GAME", Engine.CurrentScene);
				GameServer.User before = play.Record();

				play.Do(Taught);
				Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 1), "not served:\n" + play.Out);
				// The served guest walks out; then the other one is the only guest left.
				play.Do("wait 6");
				play.Do(ServeOne);
				Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Out);
				play.Do("wait 5");
				int receipts = int.Parse(Play.Text("ReceiptsScore")), tip = int.Parse(Play.Text("TipScore"));
				int bonus = int.Parse(Play.Text("TimeBonusScore")), total = int.Parse(Play.Text("TotalScore"));
				Assert.Equal(30, receipts);   // two steaks at 15: plate 10 and steak 5
				Assert.Equal(4, tip);         // a 10 % tip each, rounded up
				Assert.True(bonus > 0);       // a coin for each second left
				Assert.Equal(receipts + tip + bonus, total);

				play.Do("press OKBtn", "wait 3");
				Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
				GameServer.User user = play.Record();
				Assert.Equal(total, user.stages["A_0003"]["1"].score);
				Assert.Equal(3, user.stages["A_0003"]["1"].star);
				Assert.Equal(before.coin + total, user.coin);
				Assert.Equal(before.gem + 3, user.gem);   // a gem for each new star
				Assert.Equal(3, ModelManager.Instance.GetStageModel().GetNoramlStage(1, AreaItems.A_0003).STAR);
				Assert.True(play.Shows("sprite star_3"));
			}
		}

		// Guests with the aria (guest.json "hurdle" 9) served in time to tip in full sing and pay once each: the
		// coffee shop's stage 1 (RestaurantTests.CoffeeShop) brings its usual receipts and tips.
		[Fact]
		public void AriaGuestsPayOnce()
		{
			using (Play play = new Play(data: dir =>
			{
				string guests = Path.Combine(dir, "guest.json");
				File.WriteAllText(guests, File.ReadAllText(guests).Replace("\"C_0001\",\"gender\":0,\"hurdle\":0", "\"C_0001\",\"gender\":0,\"hurdle\":9"));
			}))
			{
				play.EnterStageMap(1);
				play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 17");
				Assert.Equal((int)CUSTOMER_FEATURE.ARIA_DEBUFF, JsonParse.Instance.GetItemInfo(GuestItems.C_0001).Feature);
				string[] latte = { "touch UI_B_1001", "touch M_1001", "wait 6", "drag M_1001 B_1001" };
				play.Do(latte);
				play.Do("drag B_1001 C_0001_Prefab");
				Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
				play.Do(latte);
				play.Do("drag B_1001 C_0001_Prefab#1");
				Assert.True(Play.RunUntil(() => play.Shows("ResultPopup"), 60), "no result:\n" + play.Tail());
				play.Do("wait 5");
				Assert.Equal(30, int.Parse(Play.Text("ReceiptsScore")));
				Assert.Equal(4, int.Parse(Play.Text("TipScore")));
			}
		}
	}
}
