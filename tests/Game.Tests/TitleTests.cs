// The title from the program's start: the guest popup's labels, the GDPR consent given in the game's popup,
// the Android permission explanation, a WeChat sign-in, an account's deletion cancelled and a game notice
// hidden for the day. Settings the device and the SDK stand-ins read (GAME_COUNTRY, GAME_GDPR_CONSENT,
// GAME_PERMISSIONS, GAME_WECHAT_USER) and the server stand-in's notice file (GAME_NOTICE) are set for one test and
// cleared after it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			foreach (string setting in new[] { "GAME_COUNTRY", "GAME_GDPR_CONSENT", "GAME_PERMISSIONS", "GAME_WECHAT_USER", "GAME_NOTICE" })
				Environment.SetEnvironmentVariable(setting, null);
			play.Dispose();
		}

		// The guest popup: the sign-up panel is titled "Sign up" and leads to "Log in", the login panel the other way round.
		[Fact]
		public void TheGuestPopupsPanelsAreTitledAsTheyDo()
		{
			play.Launch();
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
			play.Do("press BtnAgree", "press BtnGuestLogin");
			Assert.Equal("Sign up", Play.Text("PanelSignUp/Sprite_title/Label_info_0"));
			Assert.Equal("Log in", Play.Text("PanelSignUp/BtnGoLogin/Label"));
			play.Do("press BtnGoLogin");
			Assert.Equal("Log in", Play.Text("PanelLogin/Sprite_title/Label_info_0"));
			Assert.Equal("Sign up", Play.Text("PanelLogin/BtnGoSignUp/Label"));
		}

		// Where the GDPR applies: the game's popup shows the policy's link and opens its FAQ; declined, the title starts
		// again and asks again (though the plug-in's own dialog said agreed); agreed, the terms follow.
		[Fact]
		public void DecliningTheConsentAsksAgainThenAgreeingGoesOnToTheTerms()
		{
			Environment.SetEnvironmentVariable("GAME_COUNTRY", "DE");
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("GDPRPopup")), "no consent:\n" + play.Tail());
			Assert.True(play.Shows("\"Privacy policy\""));
			play.Do("press btn_view_evdalin_gdpr");
			Assert.Contains("open url " + JsonParse.Instance.GetPrivacyPolicyFaq(), play.Out.ToString());
			Assert.StartsWith("https://", JsonParse.Instance.GetPrivacyPolicyFaq());

			play.Do("press btn_no", "wait 1");
			Assert.True(Play.RunUntil(() => play.Shows("GDPRPopup")), "not asked again:\n" + play.Tail());
			Assert.False(GlobalTermsManager.IsCreatedInstance());
			play.Do("press btn_yes");
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
		}

		// The plug-in's dialog said declined, the game's popup agreed: the next start goes on without asking.
		[Fact]
		public void AgreeingInTheGamesPopupLasts()
		{
			Environment.SetEnvironmentVariable("GAME_COUNTRY", "DE");
			Environment.SetEnvironmentVariable("GAME_GDPR_CONSENT", "declined");
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("GDPRPopup")), "no consent:\n" + play.Tail());
			play.Do("press btn_yes");
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
			play.Do("press BtnAgree", "press BtnGuestLogin", "type PanelSignUp/text_input_id eu@example.com",
				"type PanelSignUp/text_input_password secret12", "press btn_sign_up", "press BtnYes", "wait 1", "press BtnOk");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());

			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI") || play.Shows("GDPRPopup")), "no start:\n" + play.Tail());
			Assert.False(play.Shows("GDPRPopup"));
		}

		// The device refuses the permissions: the explanation, the system's ask refused, the explanation again, then the
		// detail popup, whose settings button opens the app's settings and starts again at the logo; granted there, the
		// start goes on to the terms.
		[Fact]
		public void RefusedPermissionsAreExplainedThenTheDetailLeadsToTheSettings()
		{
			Environment.SetEnvironmentVariable("GAME_PERMISSIONS", "refused");
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("PermissionPopup")), "no explanation:\n" + play.Tail());
			play.Do("press BtnPermissionOk", "wait 1");
			Assert.Contains("android: RequestPermission", play.Out.ToString());
			Assert.True(play.Shows("PermissionPopup"));
			Assert.False(play.Shows("PermissionDetailPopup"));
			play.Do("press BtnPermissionOk", "wait 1");
			Assert.True(play.Shows("PermissionDetailPopup"));
			Assert.False(GlobalTermsManager.IsCreatedInstance());

			Environment.SetEnvironmentVariable("GAME_PERMISSIONS", null);
			play.Do("press BtnSetting");
			Assert.Contains("android: GoInfo", play.Out.ToString());
			Assert.Equal("LOGO", Engine.CurrentScene);
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
		}

		// In China the terms offer WeChat, not Facebook; WeChat signs the user in with the server as its openid, and the new
		// player goes through the intro to the world.
		[Fact]
		public void AWeChatSignInGoesToTheWorld()
		{
			Environment.SetEnvironmentVariable("GAME_COUNTRY", "CN");
			Environment.SetEnvironmentVariable("GAME_WECHAT_USER", "wx01:Wei");
			play.Launch();
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
			play.Do("press BtnAgree");
			Assert.False(play.Shows("BtnFacebookLogin"));
			play.Do("press BtnWechatLogin");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
			Assert.Equal(play.Server.Store.UserFor("wechat:wx01"), GameSetting.Instance.UserID);
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		// The account's deletion was asked: the title's notice offers to cancel it; Yes cancels it with the server and the
		// start goes on to sign in, to the touch screen.
		[Fact]
		public void CancellingTheAccountsDeletionGoesOnToTheTouchScreen()
		{
			play.SignUp();
			GameServer.User u = play.Record();
			u.unlink_time = DateTime.UtcNow.AddDays(3);
			play.Server.Store.Save(u);
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("DefaultBigPopup")), "no deletion notice:\n" + play.Tail());
			play.Do("press BtnYes");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
			Assert.Null(play.Server.Store.Load(u.user_id).unlink_time);
		}

		// A game notice hidden with "don't show me today" stays hidden on a start the same day and shows on the next day's.
		[Fact]
		public void ANoticeHiddenForTodayShowsAgainTheNextDay()
		{
			play.SignUp();
			string file = Path.Combine(play.Dir, "notice.json");
			File.WriteAllText(file, "{\"game_notice\":[{\"id\":\"N2\",\"notice_type\":1,\"content\":{\"Default\":\"Steaks cost half today.\"},\"cafe_link\":\"\","
				+ "\"title\":\"Steak day\",\"view_mothod\":1,\"start_date\":\"" + GameServer.Game.Stamp(DateTime.UtcNow.AddDays(-1))
				+ "\",\"end_date\":\"" + GameServer.Game.Stamp(DateTime.UtcNow.AddDays(3)) + "\"}]}");
			Environment.SetEnvironmentVariable("GAME_NOTICE", file);
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("Steak day")), "no notice:\n" + play.Tail());
			play.Do("press TodayBtn");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());

			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI") || play.Shows("Steak day")), "no start:\n" + play.Tail());
			Assert.False(play.Shows("Steak day"));
			try
			{
				Extern.SetServerTime(GameServer.Game.Stamp(DateTime.UtcNow.AddDays(1)));
				play.Launch();
				Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI") || play.Shows("Steak day")), "no start:\n" + play.Tail());
				Assert.True(play.Shows("Steak day"));
			}
			finally
			{
				Extern.SetServerTime(GameServer.Game.Stamp(DateTime.UtcNow));
			}
		}
	}
}
