// The album's stories and photos, the story toasts, wearing costumes (an event costume running out), an
// operator mail's detail and the server's notices at the title, as a player runs them from the program's
// start. What earlier play or the server's operators would have left (a story opened, a costume owned, a
// notice, an account held back) is written into the server's record of the user, or into the notice file
// the server stand-in reads (GAME_NOTICE), before the player gets to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StoryAndNoticeTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			// Only GAME_NOTICE is cleared here. The GDPR test clears GAME_COUNTRY in its own
			// finally block.
			Environment.SetEnvironmentVariable("GAME_NOTICE", null);
			play.Dispose();
		}

		// From the touch screen to the world map, closing the day's login calendar when it opens by itself.
		void EnterWorld()
		{
			// Starts from the touch screen. Relaunch, or the sign-up before it, must already have
			// brought it up.
			play.Do("touch TouchScreenUI", "wait 1");
			// The intro is shown only on some starts, so skip is pressed only when that scene is
			// actually up.
			if (Engine.CurrentScene == "FIRST_INTRO")
				play.Do("press BtnSkip");
			Assert.True(Play.RunUntil(() => Engine.CurrentScene == "FIRST_WORLD"), "not in the world:\n" + play.Tail());
			// RunUntil gives up after 5 s and returns false, so a start without the login calendar
			// goes straight on.
			if (Play.RunUntil(() => play.Shows("DailyRewardPopup"), 5f))
				play.Do("wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
		}

		// The player starts again and waits for the touch screen.
		void Relaunch()
		{
			// Launch starts the client again, so it reads whatever was written into the server's
			// record since the last start.
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
		}

		// The notice the server serves from now on has these keys replaced (a file beside holds its images).
		void Notice(JObject keys)
		{
			// The notice file sits in the test's own directory, so each test's notice is separate.
			// Calling this again overwrites the whole file, so keys from an earlier call are gone.
			string file = Path.Combine(play.Dir, "notice", "notice.json");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, keys.ToString());
			File.WriteAllBytes(Path.Combine(play.Dir, "notice", "sale.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			// The variable is set only after both files exist, so the server never sees a path to
			// a half-written notice.
			Environment.SetEnvironmentVariable("GAME_NOTICE", file);
		}

		/// <summary>
		/// Reads the story's state from the client's model, not from the server's record, so it
		/// shows what the game itself now holds.
		/// </summary>
		static StoryStruct Story(StoryTypes id)
		{
			return ModelManager.Instance.GetScenarioData().GetStoryStruct(id);
		}

		[Fact]
		public void AnOpenStoryPlaysItsScriptThenShowsItsPhotoAndMailsItsGift()
		{
			play.SignUp();
			// In this file's records, 0 marks a story still closed, 2 one opened but not yet
			// watched, and 1 one watched. Here the first story is open and the second closed.
			play.Record(u => { u.scenario["ST_0001"] = 2; u.scenario["ST_0002"] = 0; });
			EnterWorld();
			play.Do("press BtnAlbum", "wait 3");
			play.AssertShows("\"The first guest\"");

			// The third story waits for the second.
			play.Do("press episode_story_ST_0003", "wait 1");
			// Since the second story is still closed, the third is locked, and the message names
			// the second story's title. The expected text writes the line break as backslash-n,
			// the way the dump prints it.
			play.AssertShows(Extern.GetMsg("STORY_KEYWORD_0054") + "\\n" + Story(StoryTypes.ST_0002).Title);

			play.Do("press episode_story_ST_0001", "wait 5");
			play.AssertShows("LabelStoryTitle  \"The first guest\"");
			play.Do("press btnTouch", "wait 4");
			play.AssertShows("\"Hello! Is the steak grill open yet?\"");
			play.Do("press TextBox_Friend_Right/btn_next", "wait 1");
			play.AssertShows("\"It opens today!\\nCome in, you are our very first guest.\"");
			// Skip ends the script early. The photo and the gift still follow, the same as for a
			// full play.
			play.Do("press btn_skip", "wait 5");

			// Watching moves the record from 2 to 1, and the client's status from NEW to OPEN.
			Assert.Equal(1, play.Record().scenario["ST_0001"]);
			Assert.Equal(StoryStatus.OPEN, Story(StoryTypes.ST_0001).STATUS);
			play.AssertShows("LabelTitle  \"Opening day\"");
			// The story's gift is checked in the client's operator-mail list, with no need to open
			// the mailbox.
			Assert.Contains(OperaterMailManager.Instance.m_OperaterMail, m => m.title == "Story gift");
			play.Do("wait 3", "press btn_exit", "wait 1");
			// Exit must close both the photo player and the cut player, not just the one on top.
			Assert.False(play.Shows("ScenarioPhotoPlayer"));
			Assert.False(play.Shows("ScenarioEventCutPlayer"));
		}

		// A new player's first round won opens the first story (its condition in the story data): the stage map
		// toasts it, and the album plays it.
		[Fact]
		public void TheFirstRoundWonOpensTheFirstStoryWhichTheAlbumPlays()
		{
			// Serves the first guest one rare steak. The steak is taken onto the grill, a plate is
			// set out, the cooked steak goes onto the plate, and the plate goes to the guest.
			string[] serveOne = { "drag UI_S_3001 M_3001_0", "touch UI_B_3001", "wait 7", "drag M_3001_0/S_3002 B_3001", "drag B_3001 C_0001_Prefab" };
			play.SignUp();
			EnterWorld();
			// A new player's first story starts closed. Only the win below opens it.
			Assert.Equal(StoryStatus.CLOSE, Story(StoryTypes.ST_0001).STATUS);
			play.Do(PlayTests.StartFirstRound);
			play.Do(PlayTests.Taught);
			play.Do("wait 6");
			play.Do(serveOne);
			Assert.True(Play.RunUntil(() => play.Shows("ResultPopup")), "no result:\n" + play.Tail());
			play.Do("wait 5", "press OKBtn", "wait 3");
			// The toast shows when the stage map opens after the result popup.
			play.AssertShows(Extern.GetMsg("STORY_KEYWORD_0053"));
			Assert.Equal(StoryStatus.NEW, Story(StoryTypes.ST_0001).STATUS);

			play.Do("press ExitBtn", "wait 3", "press BtnAlbum", "wait 3", "press episode_story_ST_0001", "wait 5",
				"press btnTouch", "wait 4", "press btn_skip", "wait 5");
			Assert.Equal(1, play.Record().scenario["ST_0001"]);
			play.AssertShows("LabelTitle  \"Opening day\"");
		}

		[Fact]
		public void TheAlbumsPhotosShowAWatchedStorysPhoto()
		{
			play.SignUp();
			// A watched story (1) puts its photo in the album's photo tab as Photo_0.
			play.Record(u => u.scenario["ST_0001"] = 1);
			EnterWorld();
			play.Do("press BtnAlbum", "wait 3", "press PhotoTap", "wait 2", "press Photo_0", "wait 4");
			play.AssertShows("LabelTitle  \"Opening day\"");
			play.AssertShows("LabelInfo  \"The grill's very first guest.\"");
			play.Do("press btn_exit", "wait 1");
			Assert.False(play.Shows("ScenarioPhotoPlayer"));
		}

		[Fact]
		public void AStoryThatOpensWhilePlayingIsToasted()
		{
			play.SignUp();
			// A star at the grill, so its income can be collected.
			play.Record(u => { u.scenario["ST_0001"] = 0; u.stages["A_0003"] = new Dictionary<string, GameServer.Best> { ["1"] = new GameServer.Best { score = 100, star = 1 } }; });
			// Relaunch makes the client load the star written above. Without it, the shop would
			// have no income to collect.
			Relaunch();
			EnterWorld();
			// The story is opened in the record only after the world has loaded. So the toast can
			// only come from the collect below, which goes to the server.
			play.Record(u => u.scenario["ST_0001"] = 2);
			play.Do("touch Shop_A_0003/StarIcon", "wait 1", "press Get/btn", "wait 1");
			play.AssertShows(Extern.GetMsg("STORY_KEYWORD_0053"));
			Assert.Equal(StoryStatus.NEW, Story(StoryTypes.ST_0001).STATUS);
			// The dump lists NewMark indented under BtnAlbum, so this checks that the mark is the
			// album button's child.
			play.AssertShows("BtnAlbum  [button]\n      NewMark");
		}

		[Fact]
		public void WearingADressPutsItOnTheChefOnTheMapAndTakingItOffPutsTheDefaultBack()
		{
			play.SignUp();
			// costumes["0"] holds the owned dresses and equip["0"] the one worn. CUS_1000 is the
			// default that taking a dress off puts back.
			play.Record(u => u.costumes["0"].Add("CUS_1001"));
			Relaunch();
			EnterWorld();
			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1001", "wait 1", "press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.Equal("CUS_1001", play.Record().equip["0"]);
			// The worn dress is checked on the map's chef model, not only in the record.
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1001_body(Clone)"));

			play.Do("touch BeautySalon", "wait 3", "press BeautyShopInfoPopup/Back/CloseBtn", "wait 1",
				"press cell_CUS_1000", "wait 1", "press BeautyShopPopup/CloseBtn", "wait 2");
			Assert.Equal("CUS_1000", play.Record().equip["0"]);
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1000_body(Clone)"));
		}

		[Fact]
		public void AnEventDressRunsOutWhilePlayingAndTheChefChangesBack()
		{
			play.SignUp();
			// Ten seconds gives the world time to load before the event dress runs out.
			DateTime expire = DateTime.UtcNow.AddSeconds(10);
			play.Record(u =>
			{
				u.event_costumes["0"] = new List<GameServer.EventWear> { new GameServer.EventWear { id = "CUS_1001", event_code = "E1", expire_date = expire } };
				// An event dress is worn under a name made from "Event", the event code and the
				// costume id.
				u.equip["0"] = "Event.E1.CUS_1001";
			});
			Relaunch();
			EnterWorld();
			CostumeData costumes = ModelManager.Instance.GetCostumeData();
			Assert.Equal("CUS_1001", costumes.GetWear(CostumeParts.DRESS).ID);
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1001_body(Clone)"));

			// Its timer checks every 3 s of play against the clock.
			DateTime until = DateTime.UtcNow.AddSeconds(30);
			while (costumes.GetWear(CostumeParts.DRESS).ID != "CUS_1000" && DateTime.UtcNow < until)
			{
				// Steps the engine frame by frame and sleeps a little, so the real clock moves on
				// between checks.
				Engine.Step();
				Thread.Sleep(2);
			}
			// One more second lets the change reach the server's record and the chef's model
			// before they are checked.
			play.Do("wait 1");
			Assert.Equal("CUS_1000", costumes.GetWear(CostumeParts.DRESS).ID);
			Assert.Empty(costumes.GetEventPossess(CostumeParts.DRESS));
			Assert.Equal("CUS_1000", play.Record().equip["0"]);
			Assert.NotNull(GameObject.Find("WorldManager/NormaSkin/CUS_1000_body(Clone)"));
		}

		[Fact]
		public void AnOperatorMailOpensInFull()
		{
			play.SignUp();
			EnterWorld();
			// cell_1 is the welcome mail every new sign-up has in its mailbox.
			play.Do("press BtnMail", "wait 1", "press cell_1/MoreBtn", "wait 1");
			play.AssertShows("TitleLabel  \"Welcome!\"");
			play.AssertShows("MsgLabel  \"A gift to start your restaurants.\"");
			play.Do("press MailDetailPopup/Back/CloseBtn", "wait 1");
			Assert.False(play.Shows("MailDetailPopup"));
			play.AssertShows("MailPopup");
		}

		[Fact]
		public void TheTitleShowsAMaintenanceNoticeAndOffersAnUpdateThenRequiresOne()
		{
			play.SignUp();
			Notice(new JObject
			{
				["system_notice"] = new JObject { ["enable"] = 1, ["content"] = "The kitchen is cleaned from 10:00 to 11:00." },
				["latest_version"] = GameSetting.GetVersion() + 1,
				["store_url"] = "https://store.example/cook",
			});
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("The kitchen is cleaned")), "no system notice:\n" + play.Tail());
			play.Do("press YesBtn", "wait 1");
			play.AssertShows(Extern.GetMsg("UPDATE_VERSION"));
			play.Do("press BtnNo");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());

			Notice(new JObject { ["required_version"] = GameSetting.GetVersion() + 1, ["store_url"] = "https://store.example/cook" });
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("REQUIRED_UPDATE"))), "no update box:\n" + play.Tail());
			play.Do("press BtnOk", "wait 2");
			Assert.Contains("open url https://store.example/cook", play.Out.ToString());
			// After the required update, the title never goes on to the touch screen.
			Assert.False(play.Shows("TouchScreenUI"));
		}

		[Fact]
		public void GameNoticesShowAnImageAndATextThatCanBeHiddenForToday()
		{
			play.SignUp();
			// Both notices run from yesterday to tomorrow, so they are live on any start today.
			string day = GameServer.Game.Stamp(DateTime.UtcNow.AddDays(-1)), next = GameServer.Game.Stamp(DateTime.UtcNow.AddDays(1));
			Notice(new JObject
			{
				["game_notice"] = new JArray
				{
					new JObject { ["id"] = "N1", ["notice_type"] = 0, ["content"] = new JObject { ["Default"] = "http://notice.example/notice/sale.png" },
						["cafe_link"] = "", ["title"] = "", ["view_mothod"] = 2, ["start_date"] = day, ["end_date"] = next },
					new JObject { ["id"] = "N2", ["notice_type"] = 1, ["content"] = new JObject { ["Default"] = "Steaks cost half today." },
						["cafe_link"] = "", ["title"] = "Steak day", ["view_mothod"] = 1, ["start_date"] = day, ["end_date"] = next },
				},
			});
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("GameNoticePopup_Image")), "no image notice:\n" + play.Tail());
			Assert.False(play.Shows("TodayBtn"));
			play.Do("press CloseBtn", "wait 1");
			play.AssertShows("TitleLabel  \"Steak day\"");
			play.AssertShows("MsgLabel  \"Steaks cost half today.\"");
			// TodayBtn hides only the text notice for today. The image notice still shows on the
			// next start.
			play.Do("press TodayBtn");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());

			// Started again the same day, only the image comes back.
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("GameNoticePopup_Image")), "no image notice:\n" + play.Tail());
			play.Do("press CloseBtn");
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
			// Only the output after the last title scene is searched, because the first start's
			// output does contain the text notice.
			Assert.DoesNotContain("Steak day", play.Out.ToString().Substring(play.Out.ToString().LastIndexOf("scene: TITLE")));
		}

		[Fact]
		public void AnAccountBeingDeletedCanCancelItAndABlockedOneCannotPlay()
		{
			play.SignUp();
			// Three days ahead, taken a moment later, is expected to read as 2일 in the deletion
			// notice.
			play.Record(u => u.unlink_time = DateTime.UtcNow.AddDays(3));
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("DefaultBigPopup")), "no deletion notice:\n" + play.Tail());
			play.AssertShows("2일");
			play.Do("press BtnYes", "wait 1");
			// Yes cancels the deletion on the server, so the following start has no notice and
			// reaches the touch screen.
			Assert.Null(play.Record().unlink_time);
			Relaunch();

			// A held-back account gets only the block notice. Its OK asks the engine to quit, and
			// the title never goes on.
			play.Record(u => u.blacklisted = true);
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("USER_BLOCK_MENT2"))), "no block notice:\n" + play.Tail());
			play.Do("press BtnOk");
			Assert.True(Engine.QuitRequested);
			Assert.False(play.Shows("TouchScreenUI"));
		}


		[Fact]
		public void WhereTheGDPRAppliesTheConsentComesBeforeTheTermsAndIsSentAtTheTouch()
		{
			// A country where the GDPR applies brings up the game's own consent popup before the
			// terms. The finally block clears it even if an assert fails.
			Environment.SetEnvironmentVariable("GAME_COUNTRY", "DE");
			try
			{
				play.Launch();
				Assert.True(Play.RunUntil(() => play.Shows("GDPRPopup")), "no consent:\n" + play.Tail());
				play.AssertShows(JsonParse.Instance.GetPrivacyPolicyPolicy());
				// The terms are created only after consent, never alongside it.
				Assert.False(GlobalTermsManager.IsCreatedInstance());
				play.Do("press btn_yes");
				Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms:\n" + play.Tail());
				Assert.False(play.Shows("GDPRPopup"));
				play.Do("press BtnAgree", "press BtnGuestLogin", "type PanelSignUp/text_input_id eu@example.com",
					"type PanelSignUp/text_input_password secret12", "press btn_sign_up", "press BtnYes", "wait 1", "press BtnOk");
				Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Tail());
				// The consent reaches the server at the touch, not when it is given. So the record
				// holds the policy's version only after this.
				play.Do("touch TouchScreenUI", "wait 2");
				Assert.Equal(JsonParse.Instance.GetPrivacyPolicyVersion(), play.Record().privacy_policy);

				// Agreed once, the next start goes on without asking.
				Relaunch();
				// Once the record holds the agreed version, a fresh start skips the popup.
				Assert.False(play.Shows("GDPRPopup"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_COUNTRY", null);
			}
		}
	}
}
