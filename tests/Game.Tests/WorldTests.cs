// The world map's jobs as a player runs them, from the program's start: a new guest signs up, skips the
// intro and reaches the world, then opens each job from its menu button, currency bar or world object,
// uses it and closes it, against the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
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

		// What earlier play would have left, written into the server's record; the player starts again and
		// goes to the map, closing the day's login calendar when it opens by itself.
		void Restart(Action<GameServer.User> change)
		{
			GameServer.User u = play.Record();
			change(u);
			play.Server.Store.Save(u);
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			play.Do("touch TouchScreenUI", "wait 1");
			if (Engine.CurrentScene == "FIRST_INTRO")
				play.Do("press BtnSkip");
			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "FIRST_WORLD"), "not in the world:\n" + play.Out);
			if (Play.RunUntil(() => play.Shows("DailyRewardPopup"), 5f))
				play.Do("wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
		}

		static void WinGrillStage(GameServer.User u, int stars)
		{
			u.stages["A_0003"] = new Dictionary<string, GameServer.Best> { ["1"] = new GameServer.Best { score = 100, star = stars } };
		}

		// The mailbox counts its posts and shows each post's reward icon; a claim adds the post's gift.
		[Fact]
		public void MailClaimAddsThePostsGift()
		{
			Restart(u => u.posts.Add(new GameServer.Post { post_id = "2", title = "Coins", content = "Spend them well.",
				expire_date = DateTime.UtcNow.AddDays(30), reward = { [1] = 100 } }));
			play.Do("press BtnMail", "wait 1");
			play.AssertShows("Welcome!");
			Assert.Equal("2", Play.Text("Label_mail_count"));
			Assert.Equal("icon_0", Player.Program.Find("cell_1/ReceiveIcon").GetComponent<UISprite>().spriteName);   // gems
			Assert.Equal("icon_1", Player.Program.Find("cell_2/ReceiveIcon").GetComponent<UISprite>().spriteName);   // coins
			play.Do("press cell_1/RecvBtn", "wait 2");
			Assert.Equal(20, User.Gem);
			Assert.False(play.Shows("Welcome!"));
			Assert.Equal("1", Play.Text("Label_mail_count"));
			play.Do("press MailPopup/Bg/CloseBtn", "wait 1");
			Assert.False(play.Shows("MailPopup"));
		}

		// A post past its date is not listed, and one that passes it while the mailbox is open pays nothing.
		[Fact]
		public void AnExpiredPostIsNotListedAndPaysNothing()
		{
			Restart(u => u.posts.Add(new GameServer.Post { post_id = "2", title = "Old coins", content = "Spend them well.",
				expire_date = DateTime.UtcNow.AddMinutes(-1), reward = { [1] = 100 } }));
			play.Do("press BtnMail", "wait 1");
			Assert.Equal("1", Play.Text("Label_mail_count"));
			Assert.False(play.Shows("Old coins"));
			play.Record(u => u.posts[0].expire_date = DateTime.UtcNow.AddMinutes(-1));
			play.Do("press cell_1/RecvBtn", "wait 2");
			Assert.Equal(10, User.Gem);
			Assert.Equal(10, play.Record().gem);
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
			play.AssertShows("\"1,100\"");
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
			play.AssertShows("\"100/1000\"");
			play.Do("press btn_View", "wait 8");
			Assert.Equal(200, User.Heart);
			play.Do("press DogPopup/Panel/ExitBtn", "wait 1");

			// Two pet plays finish the week's chef mission; its reward comes by mail.
			play.Do("press BtnChefMission", "wait 3");
			play.AssertShows("\"2/2\"");
			play.Do("press RewardBtn", "wait 3");
			play.AssertShows(Extern.GetMsg("CME_REWARD_MENT"));
			play.Do("press ChefMissionPopup/CloseBtn", "wait 2", "press BtnMail", "wait 2");
			play.AssertShows("Chef mission");
		}

		[Fact]
		public void DailyAdsPayTheNextRewardOfTheList()
		{
			play.Do("press BtnAds", "wait 2");
			play.AssertShows("DailyAdsPopup");
			play.Do("press playBtn", "wait 8");
			Assert.Equal(1100, User.Coin);
			Assert.Equal(1, ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForDay(CompensationAdsType.AD_2003).m_nNowStep);
			Assert.False(play.Shows("DailyAdsPopup"));
		}

		// The fourth ad of the list pays energy; below the maximum it plays at once.
		[Fact]
		public void DailyAdsPayEnergyBelowTheMaximum()
		{
			Restart(u => { u.energy = 1; u.energy_charge_time = DateTime.UtcNow; u.ads_date = DateTime.UtcNow.Date; u.ads["AD_2003"] = 3; });
			play.Do("press BtnAds", "wait 2", "press playBtn", "wait 8");
			Assert.Equal(2, User.Energy);
			Assert.Equal(4, ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForDay(CompensationAdsType.AD_2003).m_nNowStep);
		}

		[Fact]
		public void PowerBallSpinBringsAGuestWhoseQuestAnAdSpinCompletes()
		{
			play.Do("touch LuckMan", "wait 3", "press Paper", "wait 1", "press No_1", "press No_2", "press No_3", "press No_4", "wait 1",
				"press TicketBtn", "wait 15");
			Assert.Equal(2, User.Ticket);
			play.Do("press BackGround/ExitBtn", "wait 2");

			// The spin brought a guest with a request: spin once with an ad.
			play.AssertShows("Spin the power ball once with an ad.");
			play.Do("press OkBtn", "wait 2");
			GameObject icon = Player.Program.Find("QuestIcon");

			play.Do("touch LuckMan", "wait 3", "press Paper", "wait 1", "press No_1", "press No_2", "press No_3", "press No_4", "wait 1",
				"press StoreItemSlotAds_powerball", "wait 20", "press BackGround/ExitBtn", "wait 2");
			Assert.Equal(GuestQuestStatus.Complete, ModelManager.Instance.GetGuestQuestManager().GetQuest(GuestQuestItems.GQ_1022).Status);
			play.AssertShows("BtnQuest");

			// A tap on the walking guest's mark (while the guest stands still) gives the reward.
			Assert.True(Play.RunUntil(() => { Vector3 at = icon.transform.position; Engine.Step(); return at == icon.transform.position; }));
			int coin = User.Coin, gem = User.Gem;
			play.Do("touch QuestIcon", "wait 2");
			play.AssertShows("\"1/1\"");
			play.Do("press OkBtn", "wait 3");
			Assert.Equal(coin + 100, User.Coin);
			Assert.Equal(gem + 1, User.Gem);
			Assert.False(play.Shows("BtnQuest"));
		}

		// Tries on a dress, then a hair on its own tab: Undo puts both back to what the chef wears.
		[Fact]
		public void BeautySalonUndoTakesOffTheTryOnsOfTwoTabs()
		{
			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1001", "wait 1", "press HairTap", "wait 2", "press cell_CUS_2001", "wait 1");
			NormaSkinManager chef = GameExtern.Instance.m_Norma;
			Assert.Equal("CUS_1001", chef.GetCurWearID(CostumeParts.DRESS));
			Assert.Equal("CUS_2001", chef.GetCurWearID(CostumeParts.HAIR));
			play.Do("press UndoBtn", "wait 1");
			Assert.Equal("CUS_1000", chef.GetCurWearID(CostumeParts.DRESS));
			Assert.Equal("CUS_2000", chef.GetCurWearID(CostumeParts.HAIR));
		}

		// The name help tells the chosen costume's name and what it is; once it and the salon are closed, the
		// map takes taps again.
		[Fact]
		public void BeautySalonNameHelpTellsTheCostumeAndCloses()
		{
			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1001", "wait 1", "press NameHelpBtn", "wait 1");
			play.AssertShows("CostumeName  \"Party dress\"");
			play.AssertShows("CostumeExplain  \"A festive outfit.\"");
			play.Do("press CostumeInfoPopup/Back/CloseBtn", "wait 1", "press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.False(play.Shows("CostumeInfoPopup"));
			Assert.False(PopupUIManager.Instance.IsShowPopup());
			Assert.True(WorldManager.Instance.m_bEnableClick);
		}

		[Fact]
		public void BeautySalonSellsACostumeForTiaras()
		{
			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1001", "wait 1", "press BuyBtn", "wait 1", "press BtnYes", "wait 2");
			Assert.Equal(10, User.Tiara);
			Assert.Contains(ModelManager.Instance.GetCostumeData().GetPossess(CostumeParts.DRESS), c => c.ID == "CUS_1001");
			play.AssertShows(Extern.GetMsg("PURCHASE_SUCCESS"));
			play.Do("press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.False(play.Shows("BeautyShopPopup"));
		}

		[Fact]
		public void StoreShowsItsTabsAndAPurchaseEndsUnpaid()
		{
			play.Do("press BtnStore", "wait 3");
			play.AssertShows("PACK_0001");
			play.AssertShows("\"$ 2.99\"");
			play.Do("press PackageGrid/slot_0", "wait 3");
			play.AssertShows(Extern.GetMsg("PURCHASE_FAIL"));
			Assert.True(IAP.Instance.IsClose());
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PurchasingPopup)));
			Assert.Equal(10, User.Gem);
			play.Do("press BtnOk", "press StorePopup/Back/Panel/CloseBtn", "wait 2");
			Assert.False(play.Shows("StorePopup"));

			// The currency bar opens the store on its currency's tab.
			play.Do("press Tiara", "wait 3");
			Assert.Equal("shop_tab_select", Player.Program.Find("TiaraTap").GetComponent<UISprite>().spriteName);
		}

		// On a phone that writes decimals with a comma the store still reads the data's prices right.
		[Fact]
		public void StorePricesReadRightWhereDecimalsTakeAComma()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Restart(u => { });
				play.Do("press BtnStore", "wait 3");
				play.AssertShows("\"$ 2,99\"");
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		// A tap on a restaurant's building enters that restaurant: the sushi bar's, then back on the map the grill's.
		[Fact]
		public void TapOnABuildingEntersThatRestaurant()
		{
			Restart(u => u.areas.Add("A_0004"));
			play.Do("touch Shop_A_0004", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			Assert.Equal(AreaItems.A_0004, GameExtern.Instance.AreaItem);
			play.Do("press ExitBtn", "wait 3", "touch Shop_A_0003", "wait 3");
			Assert.Equal("CIRCLE_STAGE", Engine.CurrentScene);
			Assert.Equal(AreaItems.A_0003, GameExtern.Instance.AreaItem);
		}

		// A tap on the locked sushi bar offers the one way to open it that the grill's stars reach: gems at 1
		// star (refused without gems), coins at 2, free at 3 (the top offer takes the place of the first);
		// each opens it and its stage map follows.
		[Fact]
		public void LockedRestaurantOffersTheOpeningItsStarsReach()
		{
			Restart(u => { WinGrillStage(u, 1); u.gem = 0; });
			play.Do("touch Shop_A_0004", "wait 2", "press OpenBtn_1", "wait 1");
			play.AssertShows(Extern.GetMsg("NOT_ENOUGH_GEM"));
			foreach (int stars in new[] { 1, 2, 3 })
			{
				Restart(u => { WinGrillStage(u, stars); u.areas.Remove("A_0004"); u.gem = 10; u.coin = 1000; });
				play.Do("touch Shop_A_0004", "wait 2");
				Assert.Equal(new[] { stars < 3, stars == 1, stars == 2, stars == 3 },
					Enumerable.Range(0, 4).Select(i => Player.Program.Find("OpenBtn_" + i).GetComponent<UIButton>().enabled));
				play.Do("press OpenBtn_" + stars, "wait 1", "press BtnYes");
				Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("OPEN_NEW_STORE")), 2), "no opening message:\n" + play.Out);
				Assert.Equal(stars == 1 ? 0 : 10, User.Gem);
				Assert.Equal(stars == 2 ? 0 : 1000, User.Coin);
				Assert.True(Play.RunUntil(() => Engine.CurrentScene == "CIRCLE_STAGE", 5));
				Assert.Equal(AreaItems.A_0004, GameExtern.Instance.AreaItem);
			}
		}

		// Option 0 opens a locked restaurant for its gems at any star count: short of them, the not-enough-gems box.
		[Fact]
		public void OptionZeroAsksItsGemsWhateverTheStars()
		{
			Restart(u => { WinGrillStage(u, 2); u.gem = 29; });
			play.Do("touch Shop_A_0004", "wait 2");
			Assert.Equal("30", Play.Text("OpenBtn_0/GemCount"));
			play.Do("press OpenBtn_0", "wait 1");
			play.AssertShows(Extern.GetMsg("NOT_ENOUGH_GEM"));
			Assert.DoesNotContain("A_0004", play.Record().areas);
		}

		[Fact]
		public void FriendsWindowForAGuestWithoutFacebook()
		{
			play.Do("press BtnFriends", "wait 2");
			play.AssertShows("FriendsGiftSendPopup");
			play.Do("press ReceiveBtn", "wait 2");
			play.AssertShows("FriendsGiftReceivePopup");
			play.Do("press InviteBtn", "wait 2", "press CompetitionFriendBtn", "wait 2");
			play.AssertShows(Extern.GetMsg("FRIEND_COMPETITION_MENT2"));
			play.Do("press FriendsCompetitionPopup/Back/Panel/OkBtn", "wait 1");
			play.AssertShows(Extern.GetMsg("FRIEND_COMPETITION_MENT3"));
			play.Do("press BtnOk", "press FriendsPopupBase/Back/CloseBtn", "wait 2");
			Assert.False(play.Shows("FriendsPopupBase"));
		}

		[Fact]
		public void AlbumShowsEpisodesPhotosAndVisitors()
		{
			play.Do("press BtnAlbum", "wait 3");
			play.AssertShows("A day at the restaurant");
			play.Do("press PhotoTap", "wait 2");
			play.AssertShows("PhotoPopup");
			play.Do("press VisitorTap", "wait 2");
			play.AssertShows("cell_C_0001");
			play.AssertShows("\"" + JsonParse.Instance.GetItemInfo(GuestItems.C_0001).Name + "\"");
			play.AssertShows("Explain  \"A neighbour who drops in for a good meal.\"");
			play.Do("press ScenarioPopup/Bg/CloseBtn", "wait 2");
			Assert.False(play.Shows("ScenarioPopup"));
		}

		[Fact]
		public void RankingBoardAndButtonSayNoEventRuns()
		{
			play.Do("touch RankingBoard", "wait 1");
			play.AssertShows(Extern.GetMsg("RANKING_CLOSE"));
			play.Do("press BtnOk", "wait 1", "press BtnRanking", "wait 1");
			play.AssertShows(Extern.GetMsg("RANKING_CLOSE"));
			play.Do("press BtnOk");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}
	}
}
