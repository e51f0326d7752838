// Billing and ads through the game's own classes on the stand-ins: a store purchase through IAP that the
// billing service answers unpaid (the store popup's failure path), and a rewarded ad whose result reaches the
// ad button's reward callback through the server's ADVERTISEMENT_VIEW answer.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
	public class BillingAndAdsTests : IDisposable
	{
		readonly Play play = new Play();

		public BillingAndAdsTests()
		{
			play.SignUp();
		}

		public void Dispose()
		{
			Advertisement.TestResult = ShowResult.Finished;
			play.Dispose();
		}

		static void RunUntil(Func<bool> done, float seconds)
		{
			Play.RunUntil(done, seconds);
		}

		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		[Fact]
		public void StorePurchaseEndsUnpaid()
		{
			int gem = ModelManager.Instance.GetUserData().Gem;

			// A gem product on the gem tab (made here: the static data has no in-app products), bought as its
			// slot's button does (ClickGoods): SHOP_INFO to the server, then IAP.Purchase with the product the
			// server names, which the billing service declines.
			var text = new Dictionary<string, Dictionary<string, string>>
			{
				{ "GEM_TEST", new Dictionary<string, string> { { "name", "Gems" }, { "description1", "" }, { "description2", "" } } },
			};
			InappShopV3 product = new InappShopV3(JSON.Parse("{\"product_id\":\"GEM_TEST\",\"Android\":{\"product_id\":\"GEM_TEST\",\"gemcount\":10,\"display_price\":\"1\"}}"), 1, text);
			StoreDisplayPopup popup = StoreDisplayPopup.Instance;
			typeof(StoreDisplayPopup).GetField("curDisplayKind", Private).SetValue(popup, StoreTapKind.Gem);
			typeof(StoreDisplayPopup).GetField("m_CurShop", Private).SetValue(popup, product);
			typeof(StoreDisplayPopup).GetMethod("SendPayloadPacket", Private).Invoke(popup, null);
			Assert.True(popup.IsWait(), "the buy button sent nothing");
			RunUntil(() => !popup.IsWait(), 5f);
			Engine.Step();

			Assert.True(IAP.IsCreatedInstance(), "the store purchase was not started");
			Assert.True(IAP.Instance.IsClose());
			Assert.False(popup.IsWait());
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PurchasingPopup)));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(DefaultPopup)));
			Assert.Equal(gem, ModelManager.Instance.GetUserData().Gem);
		}

		[Theory]
		[InlineData(ShowResult.Finished, true)]
		[InlineData(ShowResult.Skipped, false)]
		public void RewardedAdRewardsOnlyWhenWatched(ShowResult result, bool rewarded)
		{
			Advertisement.TestResult = result;
			// What the world sets up: the ads manager and the day's ad info (free views of AD_1002 left).
			UnityAdsManager.CreateClass();
			ModelManager.Instance.GetAdvertisementInfo().SetAdvertisementInfo(JSON.Parse("{\"free\":{\"AD_1002\":{\"count\":0,\"limit\":3},\"resettime\":\"2099-01-01 00:00:00\"}}"));

			bool gotReward = false;
			AdsViewCtrl ads = AdsViewCtrl.CreateClass(GameObject.Find("UI Root").transform, 0, 0, 1);
			ads.InitData(CompensationAdsType.AD_1002, () => gotReward = true);
			// The local ad timer started at the title counts on the server's clock, which has whole
			// seconds: the button is ready within a second of the login.
			UIButton button = ads.transform.Find("btn_View").GetComponent<UIButton>();
			for (DateTime until = DateTime.Now.AddSeconds(3); !button.isEnabled && DateTime.Now < until; Thread.Sleep(50))
				Engine.Step();

			button.gameObject.SendMessage("OnClick");
			Assert.True(ads.m_bPlayingAds, "the ad button did not start an ad");
			RunUntil(() => !ads.m_bPlayingAds, 10f);

			Assert.False(ads.m_bPlayingAds);
			Assert.Equal(rewarded, gotReward);
			Assert.False(UnityAdsManager.Instance.IsPlay());
		}
	}
}
