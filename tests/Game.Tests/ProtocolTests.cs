// The server protocol and the static data through the game's own classes: the Rijndael-256 cipher the
// commands and save files rest on, a command sent through Request, VirtualServer, Network and ModelManager
// changing the user model, and the data set the server stand-in serves loaded by StaticData and JsonParse.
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
