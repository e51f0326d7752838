// A player signed in with Facebook (the Facebook stand-in's GAME_FB_USER and GAME_FB_FRIENDS) from the
// program's start: the title's Facebook login and the next start, the friends window's tabs with
// friends, select-all kept to the day's sends, gift tickets sent to a friend who plays here too and
// taken on the friend's phone, and the friends chosen for the competition with their scores on the
// start and result popups.
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SocialTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			FB.LogOut();
			Environment.SetEnvironmentVariable("GAME_FB_USER", null);
			Environment.SetEnvironmentVariable("GAME_FB_FRIENDS", null);
			play.Dispose();
		}

		static UserData User { get { return ModelManager.Instance.GetUserData(); } }

		// A phone (its save folder) and who is signed in to Facebook on it, with their friends.
		void Phone(string folder, string user, string friends)
		{
			FB.LogOut();
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(play.Dir, folder));
			Environment.SetEnvironmentVariable("GAME_FB_USER", user);
			Environment.SetEnvironmentVariable("GAME_FB_FRIENDS", friends);
		}

		// From the start: the terms (agreed once), the Facebook login, the session and the user sync.
		void SignIn()
		{
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("BtnFacebookLogin") || play.Shows("BtnAgree")), "no terms screen:\n" + play.Out);
			if (play.Shows("BtnAgree"))
				play.Do("press BtnAgree");
			play.Do("press BtnFacebookLogin");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
		}

		// The touch screen to the world (a new player skips the intro), the day's reward closed.
		void ToWorld()
		{
			play.Do("touch TouchScreenUI", "wait 1");
			if (Engine.CurrentScene == "FIRST_INTRO")
				play.Do("press BtnSkip");
			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "FIRST_WORLD" && (WorldManager.Instance.m_bEnableClick || play.Shows("DailyRewardPopup")), 10f), "no world:\n" + play.Out);
			if (play.Shows("DailyRewardPopup"))
				play.Do("wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
			Assert.True(WorldManager.Instance.m_bEnableClick);
		}

		[Fact]
		public void FacebookLoginSignsInAndTheNextStartSignsInAtOnce()
		{
			Phone("save", "100:Ann", "200:Bob");
			SignIn();
			string id = GameSetting.Instance.UserID;
			Assert.Equal(id, play.Server.Store.Linked("facebook:100"));
			Assert.Equal(LOGIN_PLATFORMS.FACEBOOK, GameSetting.Instance.m_LoginPlatforms);
			Assert.Equal("100", FacebookSDKManager.Instance.FacebookID);
			Assert.Equal("Bob", FacebookSDKManager.Instance.myFriendDic["200"].UserName);
			ToWorld();

			// The next start: the Facebook session is live, so the title signs in without the login screen.
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			Assert.False(play.Shows("BtnFacebookLogin"));
			Assert.Equal(id, GameSetting.Instance.UserID);
			Assert.Equal("100", FacebookSDKManager.Instance.FacebookID);
		}

		[Fact]
		public void FriendsWindowShowsTheFacebookFriendsOnItsTabs()
		{
			Phone("save", "100:Ann", "200:Bob,300:Cid");
			SignIn();
			ToWorld();
			play.Do("press BtnFriends", "wait 2");
			play.AssertShows("cell_200");
			play.AssertShows("\"Cid\"");
			Assert.Equal("0/2", Play.Text("SendLimitCount"));

			play.Do("press ReceiveBtn", "wait 2");
			play.AssertShows("FriendsGiftReceivePopup");
			Assert.False(play.Shows("cell_0"));   // no gift waits

			// Inviting goes through Facebook's own request dialog (to friends who don't play); the
			// invite page is made and put away for it.
			play.Do("press InviteBtn", "wait 1");
			Assert.True(FriendsInviteSendPopup.IsCreatedInstance());
			Assert.False(FriendsInviteSendPopup.Instance.IsWait());
			Assert.False(play.Shows("FriendsInviteSendPopup"));

			play.Do("press CompetitionFriendBtn", "wait 2");
			play.AssertShows("FriendsCompetitionPopup");
			Assert.Equal("2/50", Play.Text("LabelCount"));
			play.Do("press FriendsPopupBase/Back/CloseBtn", "wait 2");
			Assert.False(play.Shows("FriendsPopupBase"));
		}

		[Fact]
		public void SelectAllChecksNoMoreFriendsThanTheDaysSendsLeave()
		{
			// Six friends; the setting facebookgiftcount allows five sends a day.
			Phone("save", "100:Ann", "200:Bob,300:Cid,400:Dan,500:Eve,600:Fay,700:Gus");
			SignIn();
			ToWorld();
			play.Do("press BtnFriends", "wait 2", "press AllCheckBtn");
			Assert.Equal("5/6", Play.Text("SendLimitCount"));
		}

		[Fact]
		public void GiftTicketsSentToFriendsReachTheOneWhoPlaysHere()
		{
			// Bob plays on his own phone.
			Phone("bob", "200:Bob", "100:Ann");
			SignIn();
			string bob = GameSetting.Instance.UserID;

			// Ann sends a ticket to each friend: Bob, and Cid who doesn't play here.
			Phone("save", "100:Ann", "200:Bob,300:Cid");
			SignIn();
			ToWorld();
			string ann = GameSetting.Instance.UserID;
			int coin = User.Coin;
			play.Do("press BtnFriends", "wait 2", "press AllCheckBtn");
			Assert.Equal("2/2", Play.Text("SendLimitCount"));
			play.Do("press OkBtn", "wait 2");
			play.AssertShows(Extern.GetMsg("FRIEND_TICKET_OKMENT"));
			Assert.Equal(coin + 200, User.Coin);   // 100 coins a gift
			Assert.False(Player.Program.Find("cell_200").GetComponent<BoxCollider>().enabled);
			Assert.Equal(new[] { "200", "300" }, play.Server.Store.Load(ann).gift_sent);
			Assert.Equal(1, play.Server.Store.Load(bob).gifts["100"]);

			// On Bob's phone the ticket waits among his received gifts.
			Phone("bob", "200:Bob", "100:Ann");
			SignIn();
			ToWorld();
			Assert.True(Play.RunUntil(() => FacebookSDKManager.Instance.recvGiftFriendData.Count > 0, 5), "no gifts:\n" + play.Out);
			Assert.True(Player.Program.Find("BtnFriends/NewMark").activeInHierarchy);
			play.Do("press BtnFriends", "wait 2", "press ReceiveBtn", "wait 2");
			play.AssertShows("\"Ann\"");
			Assert.Equal("1", Play.Text("count"));
			int tickets = User.Ticket;
			play.Do("press FriendsGiftReceivePopup/Back/OkBtn", "wait 2");
			Assert.Equal(tickets + 1, User.Ticket);
			Assert.False(play.Shows("\"Ann\""));
			Assert.Empty(play.Server.Store.Load(bob).gifts);
		}

		[Fact]
		public void FriendsChosenForTheCompetitionShowTheirScoresOnTheStartAndResultPopups()
		{
			// Ann, Bob and Cid have played the steak grill's stage 1 here.
			foreach (string[] p in new[] { new[] { "100", "40" }, new[] { "200", "5000" }, new[] { "300", "3000" } })
			{
				GameServer.User u = play.Server.Store.Load(play.Server.Store.UserFor("facebook:" + p[0]));
				u.stages["A_0003"] = new System.Collections.Generic.Dictionary<string, GameServer.Best> { ["1"] = new GameServer.Best { score = int.Parse(p[1]), star = 3 } };
				play.Server.Store.Save(u);
			}
			Phone("save", "100:Ann", "200:Bob,300:Cid");
			SignIn();
			ToWorld();

			// Ann leaves Cid out of the competition.
			play.Do("press BtnFriends", "wait 2", "press CompetitionFriendBtn", "wait 2", "press cell_300");
			Assert.Equal("1/50", Play.Text("LabelCount"));
			play.Do("press FriendsCompetitionPopup/Back/Panel/OkBtn", "wait 1");
			play.AssertShows(Extern.GetMsg("FRIEND_COMPETITION_MENT3"));
			play.Do("press BtnOk", "press FriendsPopupBase/Back/CloseBtn", "wait 2");
			Assert.DoesNotContain("300", PlayerPrefs.GetString("PREF_FRIENDS_SCORE_LIST").Split(','));

			play.Do("touch Shop_A_0003/StarIcon", "wait 1", "press Get/btn", "wait 1", "touch Shop_A_0003/StarIcon", "wait 2",
				"touch Stage_1", "wait 2");
			play.AssertShows("UserRankScrollView");
			play.AssertShows("\"Bob\"");
			play.AssertShows("\"5,000\"");
			play.AssertShows("\"Ann\"");
			Assert.False(play.Shows("\"Cid\""));

			string[] serveOne = { "drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7",
				"drag M_3001_0/S_3002 B_3001", "drag B_3001 C_0001_Prefab" };
			play.Do("press StartBtn", "wait 17");
			play.Do(serveOne);
			play.Do("wait 6");
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Out);
			play.Do("wait 5");
			play.AssertShows("UserRankScrollView");
			Assert.Equal("Bob", Play.Text("cell_0/name"));
			Assert.Equal("Ann", Play.Text("cell_1/name"));
			Assert.False(play.Shows("\"Cid\""));
		}
	}
}
