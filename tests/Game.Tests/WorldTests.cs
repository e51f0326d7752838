// The world map's jobs as a player runs them, from the program's start: a new guest signs up, skips the
// intro and reaches the world, then opens each job from its menu button, currency bar or world object,
// uses it and closes it, against the server stand-in.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests : IDisposable
	{
		readonly Play play = new Play();

		public WorldTests()
		{
			play.SignUp();
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 3");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		public void Dispose()
		{
			play.Dispose();
		}

		static UserData User { get { return ModelManager.Instance.GetUserData(); } }

		void AssertShows(string text)
		{
			Assert.True(play.Shows(text), "not shown: " + text + "\n" + Player.Program.Look() + "\n" + play.Out.ToString().Substring(Math.Max(0, play.Out.ToString().Length - 1500)));
		}

		[Fact]
		public void MailClaimAddsThePostsGift()
		{
			play.Do("press BtnMail", "wait 1");
			AssertShows("Welcome!");
			play.Do("press RecvBtn", "wait 2");
			Assert.Equal(20, User.Gem);
			Assert.False(play.Shows("Welcome!"));
			play.Do("press MailPopup/Bg/CloseBtn", "wait 1");
			Assert.False(play.Shows("MailPopup"));
		}

		[Fact]
		public void DailyRewardOpensByItselfForAReturningPlayerAndPaysTheDay()
		{
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			play.Do("touch TouchScreenUI", "wait 1");
			if (Engine.CurrentScene == "FIRST_INTRO")
				play.Do("press BtnSkip");
			Assert.True(Play.RunUntil(() => play.Shows("DailyRewardPopup"), 10f), "no daily reward:\n" + play.Out);
			play.Do("wait 4");
			Assert.Equal(1100, User.Coin);
			AssertShows("\"1,100\"");
			play.Do("press DailyRewardPopup/Container/CloseBtn", "wait 2");
			Assert.False(play.Shows("DailyRewardPopup"));
			Assert.True(WorldManager.Instance.m_bEnableClick);
		}

		[Fact]
		public void DogPlaysForCoinsAndForAnAdFillTheGaugeAndTheChefMission()
		{
			play.Do("touch Dog", "wait 2", "press NormalBoneBtn", "wait 6");
			Assert.Equal(0, User.Coin);
			Assert.Equal(100, User.Heart);
			AssertShows("\"100/1000\"");
			play.Do("press btn_View", "wait 8");
			Assert.Equal(200, User.Heart);
			play.Do("press DogPopup/Panel/ExitBtn", "wait 1");

			// Two pet plays finish the week's chef mission; its reward comes by mail.
			play.Do("press BtnChefMission", "wait 3");
			AssertShows("\"2/2\"");
			play.Do("press RewardBtn", "wait 3");
			AssertShows(Extern.GetMsg("CME_REWARD_MENT"));
			play.Do("press ChefMissionPopup/CloseBtn", "wait 2", "press BtnMail", "wait 2");
			AssertShows("Chef mission");
		}

		[Fact]
		public void DailyAdsPayTheNextRewardOfTheList()
		{
			play.Do("press BtnAds", "wait 2");
			AssertShows("DailyAdsPopup");
			play.Do("press playBtn", "wait 8");
			Assert.Equal(1100, User.Coin);
			Assert.Equal(1, ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForDay(CompensationAdsType.AD_2003).m_nNowStep);
			Assert.False(play.Shows("DailyAdsPopup"));
		}

		[Fact]
		public void PowerBallSpinBringsAGuestWhoseQuestAnAdSpinCompletes()
		{
			play.Do("touch LuckMan", "wait 3", "press Paper", "wait 1", "press No_1", "press No_2", "press No_3", "press No_4", "wait 1",
				"press TicketBtn", "wait 15");
			Assert.Equal(2, User.Ticket);
			play.Do("press BackGround/ExitBtn", "wait 2");

			// The spin brought a guest with a request: spin once with an ad.
			AssertShows("Spin the power ball once with an ad.");
			play.Do("press OkBtn", "wait 2");
			GameObject icon = Player.Program.Find("QuestIcon");

			play.Do("touch LuckMan", "wait 3", "press Paper", "wait 1", "press No_1", "press No_2", "press No_3", "press No_4", "wait 1",
				"press StoreItemSlotAds_powerball", "wait 20", "press BackGround/ExitBtn", "wait 2");
			Assert.Equal(GuestQuestStatus.Complete, ModelManager.Instance.GetGuestQuestManager().GetQuest(GuestQuestItems.GQ_1022).Status);
			AssertShows("BtnQuest");

			// A tap on the walking guest's mark (while the guest stands still) gives the reward.
			Assert.True(Play.RunUntil(() => { Vector3 at = icon.transform.position; Engine.Step(); return at == icon.transform.position; }));
			int coin = User.Coin, gem = User.Gem;
			play.Do("touch QuestIcon", "wait 2");
			AssertShows("\"1/1\"");
			play.Do("press OkBtn", "wait 3");
			Assert.Equal(coin + 100, User.Coin);
			Assert.Equal(gem + 1, User.Gem);
			Assert.False(play.Shows("BtnQuest"));
		}

		[Fact]
		public void BeautySalonSellsACostumeForTiaras()
		{
			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1001", "wait 1", "press BuyBtn", "wait 1", "press BtnYes", "wait 2");
			Assert.Equal(10, User.Tiara);
			Assert.Contains(ModelManager.Instance.GetCostumeData().GetPossess(CostumeParts.DRESS), c => c.ID == "CUS_1001");
			AssertShows(Extern.GetMsg("PURCHASE_SUCCESS"));
			play.Do("press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.False(play.Shows("BeautyShopPopup"));
		}

		[Fact]
		public void StoreShowsItsTabsAndAPurchaseEndsUnpaid()
		{
			play.Do("press BtnStore", "wait 3");
			AssertShows("PACK_0001");
			AssertShows("\"$ 2.99\"");
			play.Do("press PackageGrid/slot_0", "wait 3");
			AssertShows(Extern.GetMsg("PURCHASE_FAIL"));
			Assert.True(IAP.Instance.IsClose());
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PurchasingPopup)));
			Assert.Equal(10, User.Gem);
			play.Do("press BtnOk", "press StorePopup/Back/Panel/CloseBtn", "wait 2");
			Assert.False(play.Shows("StorePopup"));

			// The currency bar opens the store on its currency's tab.
			play.Do("press Tiara", "wait 3");
			Assert.Equal("shop_tab_select", Player.Program.Find("TiaraTap").GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void LockedRestaurantOpensForCoins()
		{
			play.Do("call WorldManager.CollisionObject Shop_A_0004", "wait 2", "press OpenBtn_2", "wait 1", "press BtnYes");
			Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("OPEN_NEW_STORE")), 2), "no opening message:\n" + play.Out);
			Assert.Equal(0, User.Coin);
			Assert.True(ModelManager.Instance.GetStageModel().GetAreaStars(AreaItems.A_0004) >= 0);
			// When its opening has played, the new restaurant's stage map follows.
			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "CIRCLE_STAGE", 5));
		}

		[Fact]
		public void FriendsWindowForAGuestWithoutFacebook()
		{
			play.Do("press BtnFriends", "wait 2");
			AssertShows("FriendsGiftSendPopup");
			play.Do("press ReceiveBtn", "wait 2");
			AssertShows("FriendsGiftReceivePopup");
			play.Do("press InviteBtn", "wait 2", "press CompetitionFriendBtn", "wait 2");
			AssertShows(Extern.GetMsg("FRIEND_COMPETITION_MENT2"));
			play.Do("press FriendsCompetitionPopup/Back/Panel/OkBtn", "wait 1");
			AssertShows(Extern.GetMsg("FRIEND_COMPETITION_MENT3"));
			play.Do("press BtnOk", "press FriendsPopupBase/Back/CloseBtn", "wait 2");
			Assert.False(play.Shows("FriendsPopupBase"));
		}

		[Fact]
		public void AlbumShowsEpisodesPhotosAndVisitors()
		{
			play.Do("press BtnAlbum", "wait 3");
			AssertShows("A day at the restaurant");
			play.Do("press PhotoTap", "wait 2");
			AssertShows("PhotoPopup");
			play.Do("press VisitorTap", "wait 2");
			AssertShows("cell_C_0001");
			AssertShows("\"" + JsonParse.Instance.GetItemInfo(GuestItems.C_0001).Name + "\"");
			play.Do("press ScenarioPopup/Bg/CloseBtn", "wait 2");
			Assert.False(play.Shows("ScenarioPopup"));
		}

		[Fact]
		public void RankingBoardAndButtonSayNoEventRuns()
		{
			play.Do("touch RankingBoard", "wait 1");
			AssertShows(Extern.GetMsg("RANKING_CLOSE"));
			play.Do("press BtnOk", "wait 1", "press BtnRanking", "wait 1");
			AssertShows(Extern.GetMsg("RANKING_CLOSE"));
			play.Do("press BtnOk");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}
	}
}
