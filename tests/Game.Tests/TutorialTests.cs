// The round's tutorials from the program's start: a new player's first round of the steak grill's stage 1
// shows its picture tutorial once the round opens and its scripted tutorial's steps; a returning player's
// round shows neither; the sushi bar's and the seafood shack's later stages show their pictures.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		static string Step { get { return Play.Text("DefaultToast/Back/MsgLabel"); } }

		// A new player starts stage 1: the grill's first picture over the standing round, closed; then each step's
		// text while the clock stands and one guest comes, a tap going on from a told step and only the object an
		// action step names going on from it; a steak dropped off the grill is taken again; the last tap ends it.
		[Fact]
		public void ANewPlayersFirstGrillRoundShowsThePictureThenTheStepsThatServeTheFirstGuest()
		{
			using (Play play = new Play())
			{
				play.SignUp();
				play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2",
					"touch Shop_A_0003/StarIcon", "wait 3", "touch Stage_1", "wait 1", "press StartBtn");
				Assert.True(Play.RunUntil(() => play.Shows("HintImage")), "no picture:\n" + play.Tail());
				Assert.True(play.Shows("Label_A_0003_1"));
				Assert.Equal("Welcome to your steak grill! A guest wants a rare steak.", Step);
				play.Do("wait 2", "press HintImage", "wait 1");
				Assert.False(play.Shows("HintImage"));
				Assert.Equal("01:30", Play.Text("PlayTime"));

				play.Do("touch PlayTime");
				Assert.Equal("Take a raw steak.", Step);
				play.Do("touch UI_B_3001");
				Assert.Equal("Take a raw steak.", Step);
				Assert.Throws<ArgumentException>(() => Player.Program.Find("B_3001"));
				play.Do("drag UI_S_3001 M_3001_0");
				Assert.Equal("Put it on the grill.", Step);
				play.Do("drag UI_S_3001 M_3001_1");
				Assert.Equal("Set out a plate.", Step);
				play.Do("touch UI_B_3001");
				Assert.Equal("The steak is rare: put it on the plate.", Step);
				Assert.True(Play.RunUntil(() => play.Shows("Order_UI")), "no guest:\n" + play.Tail());
				play.Do("wait 10");
				Assert.Equal("01:30", Play.Text("PlayTime"));
				Assert.Equal(1, CustomerManager.Instance.m_CustomerCnt);   // one guest while the steps run
				play.Do("drag M_3001_1/S_3002 B_3001");
				Assert.Equal("Serve the plate to the guest.", Step);
				play.Do("drag B_3001 C_0001_Prefab");
				Assert.Equal("Serve every guest before the time runs out!", Step);
				Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 1), "not served:\n" + play.Tail());

				play.Do("touch PlayTime", "wait 2");
				Assert.False(TutorialManager.Instance.m_IsTutorial);
				Assert.False(play.Shows("DefaultToast"));
				Assert.NotEqual("01:30", Play.Text("PlayTime"));
			}
		}

		// A player who has won stage 1 starts it again: no picture, no steps, the clock runs.
		[Fact]
		public void AReturningPlayersRoundHasNoTutorial()
		{
			using (Play play = new Play())
			{
				play.EnterStageMap(3);
				play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 5");
				Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
				Assert.False(play.Shows("HintImage"));
				Assert.False(play.Shows("DefaultToast"));
				Assert.NotEqual("01:30", Play.Text("PlayTime"));
			}
		}

		// The first play of the sushi bar's stage 12 and of the seafood shack's stage 7 (as its stage 12) opens the shop's
		// picture for that stage once the round opens, and the clock stands under it.
		[Theory]
		[InlineData(4, 12)]
		[InlineData(14, 7)]
		public void ALaterStagesFirstPlayShowsItsPicture(int area, int stage)
		{
			using (Play play = new Play())
			{
				play.EnterStageMap(area, stage - 1);
				play.Do("touch Stage_" + stage, "wait 1", "press StartBtn");
				Assert.True(Play.RunUntil(() => play.Shows("HintImage")), "no picture:\n" + play.Tail());
				Assert.True(play.Shows(string.Format("Label_A_{0:0000}_{1}", area, stage)));
				string time = Play.Text("PlayTime");
				play.Do("wait 3");
				Assert.Equal(time, Play.Text("PlayTime"));
				play.Do("press HintImage", "wait 2");
				Assert.False(play.Shows("HintImage"));
				Assert.NotEqual(time, Play.Text("PlayTime"));
			}
		}
	}
}
