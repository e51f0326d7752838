// The server protocol and the static data through the game's own classes: the Rijndael-256 cipher the
// commands and save files rest on, a command sent through Request, VirtualServer, Network and ModelManager
// changing the user model, an empty reply taken as an unstable network, and the data set the server
// stand-in serves loaded by StaticData and JsonParse.
using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ProtocolTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		[Fact]
		public void CryptRoundTripsWithA256BitBlock()
		{
			Crypt.SetKey("0123456789abcdef0123456789abcdef");
			Crypt.SetIv("00000000000000000000000000000000");
			string json = "{\"session_key\":\"k\",\"area_id\":\"A_0003\",\"text\":\"" + new string('x', 300) + "\"}";
			string sealedText = Crypt.EncryptRJ256(json);
			Assert.NotEqual(json, sealedText);
			Assert.Equal(json, Crypt.DecryptRJ256(sealedText));
		}

		[Fact]
		public void CommandChangesTheUserModel()
		{
			play.SignUp();
			// A star at the grill, which pays income from its first star; the day's login calendar closed.
			GameServer.User u = play.Record();
			u.stages["A_0003"] = new System.Collections.Generic.Dictionary<string, GameServer.Best> { ["1"] = new GameServer.Best { score = 100, star = 1 } };
			play.Server.Store.Save(u);
			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), play.Out.ToString());
			play.Do("touch TouchScreenUI", "wait 1", "press BtnSkip", "wait 2", "wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
			int coin = ModelManager.Instance.GetUserData().Coin;
			bool done = false;

			// In the world, the restaurant income the map asks for: DAILY_INCOME, answered with the coins added.
			WorldObjectManager.Instance.SendDailyInComePacket(AreaItems.A_0003, () => done = true);
			Assert.True(Play.RunUntil(() => done), play.Out.ToString());
			Assert.True(ModelManager.Instance.GetUserData().Coin > coin);
		}

		[Fact]
		public void AnEmptyReplyIsAnUnstableNetwork()
		{
			play.SignUp();
			// A command whose address answers 200 with no body.
			string url = "http://127.0.0.1:" + Play.FreePort() + "/";
			var empty = new System.Net.HttpListener();
			empty.Prefixes.Add(url);
			empty.Start();
			empty.BeginGetContext(r => empty.EndGetContext(r).Response.Close(), null);
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			req.m_nCmd = Cmds.USER_INFO;
			req.JsonAsk();
			req.URL = url;
			Assert.True(Play.RunUntil(() => play.Shows(Extern.GetMsg("UNSTABLE_NETWORK"))), play.Out.ToString());
			empty.Stop();
		}

		[Fact]
		public void StaticDataLoadsEveryDocument()
		{
			play.SignUp();
			foreach (AreaItems area in Enum.GetValues(typeof(AreaItems)))
			{
				if (area != AreaItems.None)
					Assert.NotNull(JsonParse.Instance.GetItemInfo(area));
			}
			Assert.NotNull(JsonParse.Instance.GetItemInfo(StuffItems.S_3001, 1));
			Assert.True(JsonParse.Instance.GetPrivacyPolicyVersion().Length > 0);
			Assert.NotEmpty(JsonParse.Instance.GetIntroScene("scene5"));
		}
	}
}
