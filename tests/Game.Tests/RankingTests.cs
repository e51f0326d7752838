// The ranking event's jobs from the program's start, the server stand-in running an event
// (GAME_RANKING_EVENT): a new guest signs up and reaches the world; where a job needs what earlier play
// would have left (the grill's normal stages cleared, a registration, stages won, another player), the
// test writes it into the server's record of the user before the player enters the lobby.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RankingTests
	{
		static Play World(string mode = "on")
		{
			Play play = new Play(mode);
			try
			{
				play.SignUp();
				play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 3");
				Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
				return play;
			}
			catch (Exception)
			{
				play.Dispose();
				throw;
			}
		}

		static string Me { get { return GameSetting.Instance.UserID; } }
		static UserData User { get { return ModelManager.Instance.GetUserData(); } }

		// Registered for the event with that picture, each given area's stages won with those medals (score 20 a medal).
		static void Join(GameServer.User u, int photo, string area = null, params int[] medals)
		{
			u.ranking = new GameServer.Ranking { event_code = GameServer.Game.RankingCode, registered = true, nickname = u.user_id, photo = photo };
			GameServer.RankingArea a = new GameServer.RankingArea();
			for (int i = 0; i < medals.Length; i++)
				a.stages[(i + 1).ToString()] = new GameServer.Best { star = medals[i], score = 20 * medals[i] };
			if (area != null)
				u.ranking.areas[area] = a;
		}

		// Every normal stage of the grill cleared: the grill is open for the event.
		static void ClearGrill(GameServer.User u)
		{
			u.stages["A_0003"] = new Dictionary<string, GameServer.Best>();
			for (int i = 1; i <= JsonParse.Instance.GetNormalStageCount(AreaItems.A_0003); i++)
				u.stages["A_0003"][i.ToString()] = new GameServer.Best { star = 3, score = 90 };
		}

		// One steak grilled, plated and served to the guest seated.
		static void ServeOne(Play play)
		{
			play.Do("drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7", "drag M_3001_0/S_3002 B_3001");
			string guest = "C_0001_Prefab";
			try { Player.Program.Find(guest); }
			catch (ArgumentException) { guest = "C_0002_Prefab"; }
			play.Do("drag B_3001 " + guest, "wait 1");
		}

		[Fact]
		public void NoticeSchedulesTheEventAndRankingInfoAndPoolKeepTheChampions()
		{
			using (Play play = World())
			{
				RankingEvent ranking = RankingEvent.Instance;
				Assert.Equal(RankingRunningState.PLAY, ranking.State);
				Assert.Equal("RK_0001", ranking.EventCode);
				Assert.Equal(new[] { AreaItems.A_0003, AreaItems.A_0004, AreaItems.A_0001 }, ranking.OpenAreaID.ToArray());
				Assert.True(ranking.StartTime <= Extern.GetCurTime() && Extern.GetCurTime() < ranking.FinshTime);
				Assert.Equal(ranking.FinshTime.AddDays(2), ranking.RewardTime);
				Assert.Equal("open", Player.Program.Find("RankingBoard").GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);

				// RANKING_INFO on the way to the lobby: the cleared stages and the champions.
				play.Record(u => { ClearGrill(u); Join(u, 1, "A_0003", 1, 1, 1, 1, 1); u.ranking.areas["A_0003"].champion = DateTime.UtcNow.AddHours(-1); });
				play.Do("touch RankingBoard", "wait 3");
				Assert.Equal("RANKING_LOBBY", Engine.CurrentScene);
				Assert.Equal(JsonParse.Instance.GetNormalStageCount(AreaItems.A_0003), ranking.GetRankingAreaStageClearInfo(AreaItems.A_0003));
				Assert.Equal(-1, ranking.GetRankingAreaStageClearInfo(AreaItems.A_0004));
				Assert.True(ranking.CheckKingArea(AreaItems.A_0003, Me));

				// Another player wins the grill since; two minutes on, RANKING_POOL brings the news to the world.
				play.Do("press ExitBtn", "wait 2");
				GameServer.User other = play.Server.Store.NewUser();
				play.Record(u => { Join(u, 3, "A_0003", 2, 2, 2, 2, 2); u.ranking.areas["A_0003"].champion = DateTime.UtcNow; }, other.user_id);
				// (The two minutes pass in half-second frames: the poll only counts the time.)
				Engine.FrameTime = 0.5f;
				try { Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("RANKING_FIELD_MENT2")), 130f), "no news of the champion:\n" + Player.Program.Look()); }
				finally { Engine.FrameTime = 1f / 30f; }
				Assert.False(ranking.CheckKingArea(AreaItems.A_0003, Me));
				Assert.Equal(other.user_id, ranking.GetRankingWinnerHistory(AreaItems.A_0003).m_strUserID);
			}
		}

		[Fact]
		public void ReturningPlayerIsToldTheEventHasBegun()
		{
			using (Play play = World())
			{
				// A cleared stage makes a returning player, who goes from the title to the world.
				play.Record(ClearGrill);
				play.Launch();
				Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
				play.Do("touch TouchScreenUI");
				Assert.True(Play.RunUntil(() => play.Shows("RankingOpenPopup")), "no announcement:\n" + Player.Program.Look());
				play.AssertShows(Extern.GetMsg("RANKING_ETCPOPUP_MENT5"));
				Assert.False(WorldObjectManager.IsCreatedInstance());
				play.Do("press RankingOpenPopup/Bg/CloseBtn", "wait 3");
				Assert.False(play.Shows("RankingOpenPopup"));
				Assert.Equal("open", Player.Program.Find("RankingBoard").GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
				Assert.True(WorldObjectManager.IsCreatedInstance());   // the map is built once the announcement is closed
			}
		}

		[Fact]
		public void RegisteredPlayerEntersTheLobbyFromTheMenuAndLeaves()
		{
			using (Play play = World())
			{
				play.Record(u => Join(u, 2));
				play.Do("press BtnRanking", "wait 3");
				Assert.Equal("RANKING_LOBBY", Engine.CurrentScene);
				Assert.False(play.Shows("RankingSelectProfilePopup"));
				Assert.Equal("0", Play.Text("LabelTicketNum"));
				// The grill is chosen first; its normal stages are not all cleared, so no stage opens.
				Assert.Equal(AreaItems.A_0003, RankingEvent.Instance.m_nowSelectAreaItem);
				Assert.Equal("stage_icon_0", Player.Program.Find("RankingStageSlot_1/Sprite_Icon").GetComponent<UISprite>().spriteName);
				play.Do("touch Shop_A_0004", "wait 1");
				play.AssertShows(Extern.GetMsg("RANKING_ETCPOPUP_MENT2"));
				play.Do("press BtnOk", "press ExitBtn", "wait 3");
				Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
			}
		}

		[Fact]
		public void FirstVisitRegistersWithTheChosenPicture()
		{
			using (Play play = World())
			{
				play.Do("touch RankingBoard", "wait 3");
				play.AssertShows(Extern.GetMsg("RANKING_ETCPOPUP_MENT3"));
				Assert.False(play.Shows("RankingLobbyMenuLeft"));
				play.Do("press btn_profile_Slot_7");
				Assert.True(Player.Program.Find("btn_profile_Slot_7/Sprite_select").activeInHierarchy);
				Assert.False(Player.Program.Find("btn_profile_Slot_0").transform.Find("Sprite_select").gameObject.activeSelf);
				play.Do("press btn_ok", "wait 2");
				GameServer.Ranking r = play.Record().ranking;
				Assert.True(r.registered);
				Assert.Equal(7, r.photo);
				Assert.Equal(Me, r.nickname);
				Assert.True(RankingEvent.Instance.m_bRegistered);
				Assert.Equal(7, RankingEvent.Instance.m_nPhotoIndex);
				Assert.False(play.Shows("RankingSelectProfilePopup"));
				play.AssertShows("RankingLobbyMenuLeft");
			}
		}

		[Fact]
		public void GrillStageStartsARankingRoundForATicket()
		{
			using (Play play = World())
			{
				play.Record(u => { ClearGrill(u); Join(u, 2); });
				play.Do("touch RankingBoard", "wait 3");
				Assert.Equal("stage_icon_2", Player.Program.Find("RankingStageSlot_1/Sprite_Icon").GetComponent<UISprite>().spriteName);
				play.Do("press RankingStageSlot_1", "wait 1");
				Assert.Equal(Extern.GetMsg("STAGE_START_TEXT2") + " 1", Play.Text("RankingStartPopup/BasePanel/Label_Title_Front"));
				// No ticket yet: the lobby offers the ticket shop.
				play.Do("press btn_start", "wait 2");
				play.AssertShows(Extern.GetMsg("RANKING_SALEPOPUP_MENT3"));
				play.Do("press BtnYes", "wait 1", "press BuySlot_1/btnBuy", "press BtnYes", "wait 2",
					"press RankingBuyTicketPopup/BasePanel/btn_exit", "wait 1");
				Assert.Equal(1, User.RankingTicket);

				play.Do("press RankingStageSlot_1", "wait 1", "press ItemBtn_0", "press btn_start", "wait 3");
				Assert.Equal("GAME", Engine.CurrentScene);
				Assert.Equal(GameMode.RANKING, GameExtern.Instance.m_GameMode);
				Assert.Equal(AreaItems.A_0003, GameExtern.Instance.AreaItem);
				Assert.Equal(1, GameExtern.Instance.RankingStage);
				GameServer.User rec = play.Record();
				Assert.Equal(0, rec.participation_ticket);
				Assert.Equal(1000 - 300 - 100, rec.coin);   // the ticket, then the first booster
				Assert.Equal("A_0003:1", rec.ranking.playing);
				Assert.Equal(600, User.Coin);
				Assert.Equal("ui_17", Player.Program.Find("Star_4").GetComponent<UISprite>().spriteName);   // the goals are medals
			}
		}

		[Fact]
		public void TicketsAreBoughtWithGemsUntilTheGemsRunShort()
		{
			using (Play play = World())
			{
				play.Record(u => Join(u, 2));
				play.Do("touch RankingBoard", "wait 3", "press RankingTicketBtn", "wait 1");
				Assert.Equal("8", Play.Text("BuySlot_3/btnBuy/Label_Price"));
				Assert.Equal("charge_icon_gem", Player.Program.Find("BuySlot_3/btnBuy/Sprite_icon").GetComponent<UISprite>().spriteName);
				play.Do("press BuySlot_3/btnBuy", "press BtnYes", "wait 2");
				play.AssertShows(Extern.GetMsg("PURCHASE_SUCCESS"));
				Assert.Equal(10, play.Record().participation_ticket);
				Assert.Equal(2, play.Record().gem);
				Assert.Equal(10, User.RankingTicket);
				Assert.Equal("10", Play.Text("LabelTicketNum"));
				Assert.Equal(Color.red, Player.Program.Find("BuySlot_3/btnBuy/Label_Price").GetComponent<UILabel>().color);

				// The next pack costs more gems than are left: the store is offered instead.
				play.Do("press BuySlot_3/btnBuy", "press BtnYes", "wait 1");
				play.AssertShows(Extern.GetMsg("NOT_ENOUGH_GEM"));
				play.Do("press YesBtn", "wait 2");
				play.AssertShows("StorePopup");
				Assert.Equal(10, play.Record().participation_ticket);
			}
		}

		[Fact]
		public void LeaderboardRanksThePlayersTheServerHoldsByMedals()
		{
			using (Play play = World())
			{
				GameServer.User other = play.Server.Store.NewUser();
				play.Record(u => Join(u, 3, "A_0003", 3, 3), other.user_id);
				play.Record(u => Join(u, 2, "A_0003", 2));
				play.Do("touch RankingBoard", "wait 3", "press RankAngRewardBtn", "wait 1");
				List<RankingTopInfoRankingSlot> rows = Player.Program.Find("RankingList").GetComponentsInChildren<RankingTopInfoRankingSlot>().ToList();
				Assert.Equal(2, rows.Count);   // the server holds no other registered player
				Assert.Equal("top100_m1", rows[0].transform.Find("Sprite_Ranker_Icon").GetComponent<UISprite>().spriteName);
				Assert.Equal(UtilityEx.MakePrivateNickName(other.user_id), rows[0].transform.Find("Label_user_name").GetComponent<UILabel>().text);
				Assert.Equal("6", rows[0].transform.Find("Label_Medal_Count").GetComponent<UILabel>().text);
				Assert.Equal("profile_3", rows[0].transform.Find("FaceCtrl/PictureIcon").GetComponent<UISprite>().spriteName);
				Assert.Equal(Me, rows[1].transform.Find("Label_user_name").GetComponent<UILabel>().text);
				Assert.Equal("top100_box5", rows[1].GetComponent<UISprite>().spriteName);
				Assert.Equal("2", Play.Text("MyRanking/RankingTopInfoRankingSlot/Label_Medal_Count"));
				Assert.Equal("top100_m2", Player.Program.Find("MyRanking/RankingTopInfoRankingSlot/Sprite_Ranker_Icon").GetComponent<UISprite>().spriteName);
				// The prize brackets; no prize to collect while the event runs.
				Assert.Equal(new[] { "1~1", "2~3", "4~10", "11~" }, Player.Program.Find("RewardList").GetComponentsInChildren<RankingRewardSlot>()
					.Select(s => s.transform.Find("Label_Ranking_Num").GetComponent<UILabel>().text));
				// The last row shows what the server's last bracket pays: 5 gems.
				Transform last = Player.Program.Find("RewardList").GetComponentsInChildren<RankingRewardSlot>().Last().transform;
				Assert.Equal("top100_icon_gem", last.Find("Sprite_icon_1").GetComponent<UISprite>().spriteName);
				Assert.Equal("5", last.Find("Sprite_icon_1/Label_Count").GetComponent<UILabel>().text);
				Assert.False(play.Shows("btn_reward"));
				play.Do("press RankingTopInfoBasePopup/BasePanel/btn_exit", "wait 1");
				Assert.False(play.Shows("RankingTopInfoBasePopup"));
			}
		}

		[Fact]
		public void RulesAndMedalMissionsShowTheirPopups()
		{
			using (Play play = World())
			{
				play.Record(u => { Join(u, 2, "A_0003", 3, 3); u.ranking.steps.AddRange(new[] { 1, 2 }); });
				play.Do("touch RankingBoard", "wait 3", "press InfoBtn", "wait 1");
				foreach (string key in new[] { "RANKING_INFO_MENT1", "RANKING_INFO_MENT2", "RANKING_INFO_MENT5", "RANKING_INFO_MENT7" })
					play.AssertShows(Extern.GetMsg(key));
				play.Do("press RankingInfoPopup/BasePanel/btn_exit", "wait 1", "press MedalMissionBtn", "wait 1");
				Assert.Equal("6", Play.Text("Label_nowMedal"));
				Assert.Equal("5", Play.Text("Sprite_Slot_1/Label_reward_0"));
				Assert.Equal("60", Play.Text("Sprite_Slot_6/Label_reward_0"));
				Transform slots = Player.Program.Find("RankingMedalMissionPopup/BasePanel").transform;
				Assert.True(slots.Find("Sprite_Slot_1/Sprite_Complete_0").gameObject.activeSelf);
				Assert.False(slots.Find("Sprite_Slot_2/Sprite_Complete_0").gameObject.activeSelf);
				play.Do("press RankingMedalMissionPopup/BasePanel/btn_exit", "wait 1");
				Assert.False(play.Shows("RankingMedalMissionPopup"));
				Assert.Equal("RANKING_LOBBY", Engine.CurrentScene);
			}
		}

		[Fact]
		public void FifthStageWonCrownsThePlayerThenScoresAndMedalsLeadBackToTheLobby()
		{
			using (Play play = World())
			{
				play.Record(u => { ClearGrill(u); Join(u, 4, "A_0003", 1, 1, 1, 1); u.participation_ticket = 1; });
				play.Do("touch RankingBoard", "wait 3", "press RankingStageSlot_5", "wait 1", "press btn_start", "wait 3");
				Assert.Equal(5, GameExtern.Instance.RankingStage);
				GameServer.User before = play.Record();
				play.Do("wait 3");
				ServeOne(play);
				Assert.True(Play.RunUntil(() => play.Shows("RankingResultPopup"), 40f), "no result:\n" + Player.Program.Look());
				play.Do("wait 3");
				Assert.Equal("17", Play.Text("TotalScore"));   // a steak of 15 and its tip: one medal

				// RANKING_STAGE_END: the fifth stage won makes the player the grill's champion.
				GameServer.User after = play.Record();
				Assert.NotNull(after.ranking.areas["A_0003"].champion);
				Assert.Equal(new[] { 1, 2 }, after.ranking.steps);   // 5 medals reach the first two missions
				Assert.Equal(before.gem + 5 + 2, after.gem);        // the grill's prize and the second mission's
				Assert.Equal(before.coin + 500 + 100, after.coin);
				Assert.Equal(after.gem, User.Gem);

				play.Do("press btn_ok_big", "wait 1");
				play.AssertShows(Extern.GetMsg("RANKING_ETCPOPUP_MENT1"));
				Assert.Equal(Me, Play.Text("RankingKingFaceSlot_New/Label_Stage_Num"));
				Assert.False(play.Shows("RankingKingFaceSlot_Old"));
				play.Do("wait 2", "press btn_Get_Reward", "wait 2");
				play.AssertShows("RankingEndScorePopup");
				Assert.Equal("17", Play.Text("Label_score_5"));
				Assert.Equal("97", Play.Text("Label_now_total_n"));
				Assert.Equal("97", Play.Text("Label_best_total_n"));
				play.Do("press RankingEndScorePopup/BasePanel/btn_exit", "wait 2");
				play.AssertShows("RankingMedalMissionPopup");
				play.Do("press RankingMedalMissionPopup/BasePanel/btn_exit", "wait 3");
				Assert.Equal("RANKING_LOBBY", Engine.CurrentScene);
				Assert.Equal("medal_1", Player.Program.Find("RankingStageSlot_5/Sprite_Medal").GetComponent<UISprite>().spriteName);
				Assert.Equal(Me, Play.Text("RankingKingFaceSlot_0/Label_Stage_Num"));
			}
		}

		[Fact]
		public void EndedEventPaysTheMedalAndScoreRankingPrizes()
		{
			using (Play play = World("reward"))
			{
				Assert.Equal(RankingRunningState.REWARD, RankingEvent.Instance.State);
				play.Record(u => Join(u, 2, "A_0003", 3, 2));
				GameServer.User before = play.Record();
				// The lobby opens the leaderboard by itself while prizes wait; each press collects one.
				play.Do("touch RankingBoard", "wait 3");
				play.AssertShows("btn_reward");
				Assert.Equal("stage_icon_0", Player.Program.Find("RankingStageSlot_1/Sprite_Icon").GetComponent<UISprite>().spriteName);
				play.Do("press btn_reward", "wait 1");
				Assert.Equal(before.gem + 30, play.Record().gem);    // first by medals: 30 gems and 5 tiaras
				Assert.Equal(before.tiara + 5, play.Record().tiara);
				play.Do("press btn_reward", "wait 1", "press btn_reward", "wait 1", "press btn_reward", "wait 1");
				GameServer.User after = play.Record();
				Assert.Equal(before.gem + 30 + 10, after.gem);      // first by score on the grill; no score elsewhere
				Assert.Equal(new[] { "medal", "A_0003", "A_0004", "A_0001" }, after.ranking.rewarded);
				Assert.Equal(after.gem, User.Gem);
				Assert.True(RankingEvent.Instance.CheckRankingRewardCompleteTotal());
				Assert.False(play.Shows("btn_reward"));
			}
		}
	}
}
