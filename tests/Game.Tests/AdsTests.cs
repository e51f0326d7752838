// A rewarded ad through the game's own classes on the ad stand-in: its result reaches the ad button's reward
// callback through the server's ADVERTISEMENT_VIEW answer only when the ad was watched. (The store purchase
// that billing answers unpaid is in WorldTests.)
using System;
using System.Globalization;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
	public class AdsTests : IDisposable
	{
		readonly Play play = new Play();

		public AdsTests()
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

		// An ad's waiting time saved while the phone wrote German dates still loads once the phone writes US ones.
		[Fact]
		public void AWaitSavedInAnotherRegionStillLoads()
		{
			PlayerPrefs.SetString(string.Format(LocalSaveAdsData.PREF_DEFAULT_REMAINING_TO_WATCH_ADS, CompensationAdsType.AD_1001),
				new DateTime(2020, 12, 31, 10, 0, 0).ToString(new CultureInfo("de-DE")));
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			try
			{
				play.Launch();
				Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
				Assert.Contains(AdsLocalTimeManager.Instance.localAdsDatas, a => a.compensationAdsType == CompensationAdsType.AD_1001);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
