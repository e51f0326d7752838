// The stage map's and the round's jobs as a player runs them, from the program's start: a new guest
// enters the steak grill (A_0003), uses the stage menu, upgrades, plays its stages to the result and
// on, opens master mode, pauses a round and comes back to the game after time away.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageMapTests : IDisposable
	{
		readonly Play play = new Play();

		// A new guest signs up, skips the intro and enters the grill's stage map (with no star yet it has no income).
		public StageMapTests()
		{
			play.SignUp();
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2",
				"touch Shop_A_0003/StarIcon", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
		}

		public void Dispose()
		{
			play.Dispose();
		}

		static UserData User { get { return ModelManager.Instance.GetUserData(); } }

		GameServer.User Saved { get { return play.Record(); } }

		// Plays the stage shown on the start popup (open, or opened by a tap on the stage) for the first time to
		// its result: its picture closed, both guests get a rare steak, on stage 1 the first as its steps ask, as in
		// PlayTests.
		void ServeStage(string tap = null)
		{
			if (tap != null)
				play.Do("touch " + tap, "wait 1");
			play.Do("press StartBtn", "wait 5", "press HintImage");
			Assert.Equal("GAME", Engine.CurrentScene);
			string[] serveOne = { "drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7",
				"drag M_3001_0/S_3002 B_3001", "drag B_3001 C_0001_Prefab" };
			if (tap == "Stage_1")
				play.Do(PlayTests.Taught);
			else
			{
				play.Do("wait 12");
				play.Do(serveOne);
			}
			play.Do("wait 6");
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Out);
			play.Do("wait 5");
		}

		// The quests the stage map's triggers bring, each closed with its OK.
		void CloseQuests()
		{
			for (int i = 0; i < 10 && play.Shows("QuestPopup"); i++)
				play.Do("press QuestPopup/Bg/OkBtn", "wait 1");
			Assert.False(play.Shows("QuestPopup"));
		}

		[Fact]
		public void StageMenuOpensItsPopupsAndExitGoesBackToTheWorld()
		{
			play.Do("press RecipeBtn", "wait 2");
			play.AssertShows("\"Rare steak\"");
			Assert.Equal(1f, Player.Program.Find("cell_1/Name").GetComponent<UILabel>().alpha);
			Assert.Equal(0.2f, Player.Program.Find("cell_2/Name").GetComponent<UILabel>().alpha);   // opens at stage 2
			play.Do("press RecipesPopup/Bg/CloseBtn", "wait 1");
			Assert.False(play.Shows("RecipesPopup"));

			play.Do("press VisitorBtn", "wait 2");
			play.AssertShows("VisitorPopup");
			play.AssertShows("cell_C_0001");
			play.Do("press ScenarioPopup/Bg/CloseBtn", "wait 1");
			Assert.False(play.Shows("ScenarioPopup"));

			play.Do("press InfoBtn", "wait 2");
			Assert.Equal("0/21", Play.Text("LevelUpPopup/Bg/StarCount"));
			play.AssertShows("\"Steak Grill\"");
			play.Do("press LevelUpPopup/Bg/CloseBtn", "wait 1");
			Assert.False(play.Shows("LevelUpPopup"));

			// Master mode stays locked while a normal stage is untried.
			play.Do("press ModeBtn", "wait 1");
			play.AssertShows("\"to open master mode.\"");
			play.Do("press MasterModeNotice/Back/CloseBtn", "wait 1");
			Assert.False(play.Shows("MasterModeNotice"));
			Assert.Equal(GameMode.NORMAL, GameExtern.Instance.m_GameMode);

			play.Do("press SpecialBtn", "wait 2");
			play.AssertShows("SpecialStorePopup");
			play.Do("press SpecialStorePopup/Back/CloseBtn", "wait 1");
			Assert.False(play.Shows("SpecialStorePopup"));

			play.Do("press ExitBtn", "wait 2");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		[Fact]
		public void UpgradesTakeCoinsAndRaiseAKitchenMachineAndAnInteriorItem()
		{
			int coin = User.Coin;
			play.Do("press KitchenBtn", "wait 2");
			Assert.Equal("Grill", Play.Text("cell_M_3001_Slot/Name"));
			Assert.Equal("100", Play.Text("cell_M_3001_Slot/UpgradeBtn_M_3001/coin_count"));
			play.Do("press cell_M_3001_Slot/UpgradeBtn_M_3001", "press BtnYes", "wait 3");
			Assert.Equal(coin - 100, User.Coin);
			Assert.Equal(coin - 100, Saved.coin);
			Assert.Equal(2, Saved.items["A_0003"][((int)UpgradeAttribute.Slot).ToString()]["M_3001"]);
			Assert.Equal(2, ModelManager.Instance.GetItemData().GetSlotLv("M_3001"));
			Assert.Equal("up", Player.Program.Find("cell_M_3001_Slot/Grade/Sprite_1").GetComponent<UISprite>().spriteName);
			Assert.Equal("up2", Player.Program.Find("cell_M_3001_Slot/Grade/Sprite_2").GetComponent<UISprite>().spriteName);
			Assert.Equal("300", Play.Text("cell_M_3001_Slot/UpgradeBtn_M_3001/coin_count"));

			play.Do("press InteriorTapBtn", "wait 1");
			play.Do("press cell_I_3001_PlayTime/UpgradeBtn_I_3001", "press BtnYes", "wait 3");
			Assert.Equal(coin - 200, Saved.coin);
			Assert.Equal(2, Saved.items["A_0003"][((int)UpgradeAttribute.PlayTime).ToString()]["I_3001"]);
			Assert.Equal(2, ModelManager.Instance.GetItemData().GetPlaytimeLv("I_3001"));
			Assert.Equal("up", Player.Program.Find("cell_I_3001_PlayTime/Grade/Sprite_1").GetComponent<UISprite>().spriteName);

			play.Do("press UpgradePopup/Bg/CloseBtn", "wait 2");
			Assert.False(play.Shows("UpgradePopup"));
			Assert.Equal("8%", Play.Text("InteriorPer"));   // one of the twelve interior levels
		}

		[Fact]
		public void FirstResultRaisesTheRestaurantLevelThenTheStageMapGivesAFreeUpgrade()
		{
			ServeStage("Stage_1");
			// Until the worktable is upgraded the result offers only OK.
			Assert.False(Player.Program.Find("NextStageBtn").GetComponent<UIButton>().isEnabled);
			Assert.False(Player.Program.Find("RetryBtn").GetComponent<UIButton>().isEnabled);
			play.Do("press OKBtn", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			play.AssertShows("LevelUpPopup");
			Assert.Equal(3, GameExtern.Instance.GetThemeStar(AreaItems.A_0003));
			play.Do("press LevelUpPopup/Bg/CloseBtn", "wait 1", "press CloseBtn", "wait 1");
			CloseQuests();

			Assert.True(UITutorialManager.Instance.m_IsTutorial);
			play.AssertShows("open the upgrades.");
			int coin = Saved.coin;
			play.Do("press KitchenBtn", "wait 2", "press cell_T_3001_Slot/UpgradeBtn_T_3001", "press BtnYes", "wait 3");
			Assert.Equal(2, Saved.items["A_0003"][((int)UpgradeAttribute.Slot).ToString()]["T_3001"]);
			Assert.Equal(coin, Saved.coin);
			Assert.Equal("up", Player.Program.Find("cell_T_3001_Slot/Grade/Sprite_1").GetComponent<UISprite>().spriteName);
			Assert.False(UITutorialManager.Instance.m_IsTutorial);
			play.Do("press UpgradePopup/Bg/CloseBtn", "wait 2");
			Assert.False(play.Shows("UpgradePopup"));
		}

		[Fact]
		public void NextAndRetryOpenTheStartPopupAgainOnTheStageMap()
		{
			// With the worktable upgraded the result offers Next and Retry.
			play.Do("press KitchenBtn", "wait 2", "press cell_T_3001_Slot/UpgradeBtn_T_3001", "press BtnYes", "wait 3",
				"press UpgradePopup/Bg/CloseBtn", "wait 2");
			CloseQuests();
			ServeStage("Stage_1");
			play.Do("press NextStageBtn", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			play.Do("wait 1");
			if (play.Shows("LevelUpPopup"))
				play.Do("press LevelUpPopup/Bg/CloseBtn", "wait 1", "press CloseBtn", "wait 1");
			CloseQuests();
			Assert.Equal("Stage 2", Play.Text("StartPopup/Back/StageNumber"));

			// Retry opens the upgrades, whose close opens the start popup of the same stage.
			ServeStage();
			play.Do("press RetryBtn", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			play.ClosePopups();
			play.AssertShows("UpgradePopup");
			play.Do("wait 1", "press UpgradePopup/Bg/CloseBtn", "wait 2");
			CloseQuests();
			Assert.Equal("Stage 2", Play.Text("StartPopup/Back/StageNumber"));
			Assert.False(play.Shows("MasterModeOpen"));
		}

		[Fact]
		public void ClearingTheLastStageOpensMasterModeWhoseStageStarts()
		{
			ServeStage("Stage_1");
			play.Do("press OKBtn", "wait 3", "press LevelUpPopup/Bg/CloseBtn", "wait 1", "press CloseBtn", "wait 1");
			CloseQuests();
			// Stages 2 to 6 won too, as earlier play would leave them; the map entered again shows it.
			GameServer.User u = Saved;
			for (int i = 2; i <= 6; i++)
				u.stages["A_0003"][i.ToString()] = new GameServer.Best { score = 100, star = 3 };
			play.Server.Store.Save(u);
			play.Do("press ExitBtn", "wait 2", "touch Shop_A_0003/StarIcon", "wait 1", "press Get/btn", "wait 1");
			CloseQuests();
			play.Do("touch Shop_A_0003/StarIcon", "wait 2", "press LevelUpPopup/Bg/CloseBtn", "wait 1");
			CloseQuests();
			ServeStage("Stage_7");
			play.Do("press OKBtn", "wait 2");
			play.AssertShows("\"Master mode is open!\"");
			play.Do("wait 3", "press MasterModeOpen/Back/OkBtn", "wait 2");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);
			Assert.Equal("Master", Play.Text("ModeBtn/Sprite_Front/Label"));
			Assert.True(Player.Program.Find("Stage_1").GetComponent<MasterStageObj>() != null);

			play.Do("press InfoBtn", "wait 1");
			play.AssertShows("\"Master stages change every day.\"");
			play.Do("press MasterModeInfoPopup/Back/CloseBtn", "wait 1");
			Assert.False(play.Shows("MasterModeInfoPopup"));

			// The mode button turns the wheel to the normal stages and back.
			play.Do("press ModeBtn", "wait 1");
			Assert.Equal(GameMode.NORMAL, GameExtern.Instance.m_GameMode);
			Assert.Equal("Normal", Play.Text("ModeBtn/Sprite_Front/Label"));
			Assert.True(Player.Program.Find("Stage_1").GetComponent<NormalStageObj>() != null);
			play.Do("press ModeBtn", "wait 1");
			Assert.Equal(GameMode.MASTER, GameExtern.Instance.m_GameMode);

			int energy = Saved.energy;
			play.Do("touch Stage_1", "wait 1");
			Assert.Equal("Master 1", Play.Text("StartPopup/Back/StageNumber"));
			Assert.Equal("3", Play.Text("MasterModeRewardInfo/Tiara3"));
			play.Do("press StartBtn");
			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "GAME", 5), "no round:\n" + play.Out);
			Assert.Equal(energy - 1, Saved.energy);
		}

		// The coffee shop's stage 3 opens its second guest, whose figure (with its collider) stands on the stage's
		// icon: a tap there opens the stage's start popup, which shows the new visitor.
		[Fact]
		public void ATapOnAStagesNewGuestOpensItsStartPopupWithTheVisitor()
		{
			using (Play coffee = new Play())
			{
				coffee.EnterStageMap(1, won: 2);
				coffee.Do("touch Stage_3", "wait 1");
				Assert.Equal("Stage 3", Play.Text("StartPopup/Back/StageNumber"));
				Assert.Equal("Guest 0002", Play.Text("StartVisitorInfo/Name"));
			}
		}

		[Fact]
		public void PauseTogglesTheSoundResumesAndQuitsToTheStageMap()
		{
			play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 5", "press HintImage");
			play.Do(PlayTests.Taught);
			play.Do("press PauseBtn", "wait 1");
			string time = Play.Text("PlayTime");
			play.Do("wait 2");
			Assert.Equal(time, Play.Text("PlayTime"));   // the clock stands while paused
			Assert.Equal("Stage 1", Play.Text("PausePopup/Bg/StageNumber"));

			play.Do("press BgmBtn", "press SoundEffectBtn");
			Assert.Equal(0, GameSetting.Instance.Music);
			Assert.Equal(0, GameSetting.Instance.Sound);
			Assert.Equal("music_off", Player.Program.Find("BgmBtn").GetComponent<UISprite>().spriteName);
			Assert.Equal("sound_off", Player.Program.Find("SoundEffectBtn").GetComponent<UISprite>().spriteName);
			play.Do("press BgmBtn");
			Assert.Equal(1, GameSetting.Instance.Music);

			play.Do("press PausePopup/Bg/CloseBtn", "wait 2");
			Assert.False(play.Shows("PausePopup"));
			Assert.NotEqual(time, Play.Text("PlayTime"));

			play.Do("press PauseBtn", "wait 1", "press PausePopup/Bg/ExitBtn", "wait 2");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
		}

		[Fact]
		public void BackFromTenMinutesAwayTheGameStartsAgainAtTheTitle()
		{
			play.Do("touch Stage_1", "wait 1", "press StartBtn", "wait 17");
			// A short time away: the round waits paused.
			Engine.ApplicationPause(true);
			Engine.Step();
			play.AssertShows("PausePopup");
			Engine.ApplicationPause(false);
			play.Do("wait 1");
			Assert.Equal("GAME", Engine.CurrentScene);

			// Ten minutes and more away: the game's clock (the server's time, Extern.GetCurTime) moves on
			// meanwhile, and the game starts again at the title, which signs in and shows the touch screen.
			Engine.ApplicationPause(true);
			Engine.Step();
			Extern.SetServerTime(Extern.GetCurTime().AddSeconds(605).ToString("yyyy-MM-dd HH:mm:ss"));
			Engine.ApplicationPause(false);
			play.Do("wait 1");
			Assert.Contains("scene: RESUME", play.Out.ToString());
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			Assert.Equal("TITLE", Engine.CurrentScene);
		}
	}
}
