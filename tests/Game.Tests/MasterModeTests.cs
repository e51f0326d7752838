// Master mode of the steak grill (A_0003) as a player runs it, from the program's start: a new guest is
// given what earlier play would have left (the normal stages won, for the reset the master stages too, in
// the server's record); the next start enters the grill's stage map and turns it to master mode, then
// plays a master round to its result, or plays the day's master stage and buys it again with the reset.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MasterModeTests : IDisposable
	{
		readonly Play play = new Play();

		static readonly string[] ServeOne = { "drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7",
			"drag M_3001_0/S_3002 B_3001", "drag B_3001 C_0001_Prefab" };

		public void Dispose()
		{
			play.Dispose();
		}

		GameServer.User Saved { get { return play.Record(); } }

		static float CheckBar { get { return Player.Program.Find("CheckBg").GetComponent<UIProgressBar>().value; } }

		static Dictionary<string, GameServer.Best> Won(int stages)
		{
			var bests = new Dictionary<string, GameServer.Best>();
			for (int i = 1; i <= stages; i++)
				bests[i.ToString()] = new GameServer.Best { score = 100, star = 3, date = DateTime.UtcNow.Date.AddDays(-1) };
			return bests;
		}

		// Signs up with the grill's normal stages won (and master stages won, when asked), starts again,
		// enters the grill's stage map and turns it to master mode. The grill is the only open area, as for a
		// new player, so it is the day's master area on any day (the server's turn goes round the open areas).
		void EnterMasterMode(bool masterWon)
		{
			play.EnterStageMap(3, 7, u =>
			{
				u.areas.RemoveAll(a => a != "A_0003");
				u.stages["A_0003"] = Won(7);
				if (masterWon)
					u.mstages["A_0003"] = Won(2);
			});
			play.Do("press ModeBtn", "wait 1");
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
		}

		// Starts the master stage, serves both guests a rare steak and waits for the result.
		void PlayMasterStage(string stage)
		{
			play.Do("touch " + stage, "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			play.Do(ServeOne);
			play.Do("wait 6");
			play.Do(ServeOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");
		}

		[Fact]
		public void AMasterRoundLosesCheckScoreTillAGuestIsServedAndItsStarsPayTiarasAndTheGiftBox()
		{
			EnterMasterMode(false);
			int tiara = Saved.tiara;
			play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 17");
			Assert.True(Engine.CurrentScene == "GAME", "not in the round:\n" + play.Tail());
			Assert.Equal("2/2", Play.Text("MaxPlayer"));   // both guests are seated
			float check = CheckBar;
			Assert.True(check < 1f);
			play.Do("wait 2");
			Assert.True(CheckBar < check);   // the check bar falls while nobody is served
			play.Do(ServeOne);
			play.Do("wait 1");
			Assert.True(CheckBar > check);   // and rises with a guest served in time
			play.Do("wait 6");
			play.Do(ServeOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5");

			// Three stars: the stage's third tiara reward, and the gift box of its first win.
			Assert.Equal("Master 1", Play.Text("ResultPopup/Back/title_name"));
			int total = int.Parse(Play.Text("TotalScore"));
			Assert.True(total >= 80, "total " + total);
			Assert.Equal("3", Play.Text("TiaraScore"));
			Assert.Equal("3", Play.Text("MasterModeRewardInfo/Tiara3"));
			Assert.Equal(3, Saved.mstages["A_0003"]["1"].star);
			Assert.Equal(tiara + 3 + 2, Saved.tiara);
			Assert.Equal(tiara + 3 + 2, ModelManager.Instance.GetUserData().Tiara);
			Assert.False(play.Shows("OKBtn"));
			play.Do("press GiftBoxBtn", "wait 3");
			Assert.False(play.Shows("GiftBoxBtn"));

			// OK goes back to the master stage map, where the next master stage is open.
			play.Do("press OKBtn", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			play.ClosePopups();
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
			play.Do("touch Stage_2", "wait 1");
			Assert.Equal("Master 2", Play.Text("StartPopup/Back/StageNumber"));
		}

		[Fact]
		public void OnceMasterModeIsClearedTheDaysMasterStageIsWonOnceTillAResetForGems()
		{
			EnterMasterMode(true);
			Assert.False(play.Shows("ResetBtn"));   // nothing played today
			PlayMasterStage("Stage_1");
			Assert.Equal(new List<int> { 1 }, Saved.master["A_0003"].stages);
			Assert.False(play.Shows("NextStageBtn"));
			play.Do("press OKBtn", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			play.ClosePopups();

			// Stage 1 is done for the day; the reset's price is the area's first (reset1).
			play.Do("touch Stage_1", "wait 1");
			Assert.False(play.Shows("StartPopup"));
			Assert.Equal("10", Play.Text("ResetBtn/ResetCount"));
			int gem = Saved.gem;
			play.Do("press ResetBtn", "wait 1");
			AssertShowsConfirm();
			play.Do("press BtnYes", "wait 2");
			Assert.Equal(gem - 10, Saved.gem);
			Assert.Equal(1, Saved.master["A_0003"].reset_count);
			Assert.Empty(Saved.master["A_0003"].stages);
			Assert.False(play.Shows("ResetBtn"));
			Assert.Equal(1, ModelManager.Instance.GetStageModel().ResetCount);   // the next one costs reset2
			play.Do("touch Stage_1", "wait 1");
			Assert.Equal("Master 1", Play.Text("StartPopup/Back/StageNumber"));
		}

		// Master stage 1 won before, master stage 2's first clear goes back to the master stage map: only a normal
		// round opens master mode.
		[Fact]
		public void MasterStage2sFirstClearGoesBackToTheStageMap()
		{
			EnterMasterMode(false);
			GameServer.User u = Saved;
			u.mstages["A_0003"] = Won(1);
			play.Server.Store.Save(u);
			play.Do("press ExitBtn", "wait 3", "touch Shop_A_0003", "wait 3");
			play.ClosePopups();
			play.Do("press ModeBtn", "wait 1");
			PlayMasterStage("Stage_2");
			play.Do("press OKBtn", "wait 3");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not on the stage map:\n" + play.Tail());
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
		}

		void AssertShowsConfirm()
		{
			Assert.True(play.Shows(Extern.GetMsg("MASTER_MODE_RESET")), "no confirm:\n" + play.Tail());
		}
	}
}
