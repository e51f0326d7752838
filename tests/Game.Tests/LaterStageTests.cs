// The later normal stages and the master stages of each restaurant, from the program's start: a new guest
// is given what earlier play would have left (Play.EnterStageMap: the stages before won), starts the stage
// on the stage map and plays it by drag and drop to its result, with the machines that stage opens. The
// restaurants' cases are in the files LaterStageTests.*.cs.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public partial class LaterStageTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		// Starts stage `stage` of the area with its first `won` normal stages won (a master stage when `master`);
		// `wait` seconds later (17: both guests are seated) the round runs.
		void StartStage(int area, int won, int stage, bool master = false, float wait = 17)
		{
			play.EnterStageMap(area, won);
			if (master)
				play.Do("press ModeBtn", "wait 1");
			play.Do("touch Stage_" + stage, "wait 1", "press StartBtn", "wait " + wait);
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal(master ? GameMode.MASTER : GameMode.NORMAL, GameExtern.Instance.m_GameMode);
		}

		// Serves the newest guest, waits till it has gone, then serves the other.
		void ServeBoth(string[] newest, string[] other)
		{
			play.Do(newest);
			Assert.True(Play.RunUntil(() => play.Shows("Thank you!"), 10), "not served:\n" + play.Tail());
			play.Do("wait 6");
			play.Do(other);
		}

		// The normal round's result (its receipts as given, unless -1), its OK back to the stage map (the last
		// normal stage's first win through the popup that opens master mode), where the server keeps the round's
		// total as the stage's best, with a star; no script threw on the way.
		void EndStage(int area, int stage, int receipts = -1)
		{
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			Assert.False(CustomerManager.Instance.IsNotService(), "a guest left unserved:\n" + play.Tail());
			play.Do("wait 5");
			if (receipts >= 0)
				Assert.Equal(receipts, int.Parse(Play.Text("ReceiptsScore")));
			int total = int.Parse(Play.Text("TotalScore"));
			play.Do("press OKBtn", "wait 3");
			if (play.Shows("MasterModeOpen"))
				play.Do("press MasterModeOpen/Back/OkBtn", "wait 3");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not back on the stage map:\n" + play.Tail());
			GameServer.Best best = play.Record().stages[string.Format("A_{0:0000}", area)][stage.ToString()];
			Assert.Equal(total, best.score);
			Assert.True(best.star > 0, "no star for " + total);
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}

		// A master round's result: master stage 1 won with three stars pays its third tiara reward and the
		// gift box of its first win (`gift` tiaras).
		void EndMasterStage(int area, int tiara, int gift)
		{
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
			Assert.Equal("Master 1", Play.Text("ResultPopup/Back/title_name"));
			Assert.Equal("3", Play.Text("TiaraScore"));
			GameServer.User user = play.Record();
			Assert.Equal(3, user.mstages[string.Format("A_{0:0000}", area)]["1"].star);
			Assert.Equal(tiara + 3 + gift, user.tiara);
			Assert.DoesNotContain("Exception", play.Out.ToString());
		}

		int Tiara { get { return play.Record().tiara; } }
	}
}
