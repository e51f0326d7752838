/*
 * Power-ball variant of the reward-ad button. Its widgets are wired in Init rather than Awake, so
 * Init must run before InitData, and InitData before the polling coroutine or RefreshData can
 * work. A click only raises m_bPlayingAds and then runs the caller's click callback. Nothing in
 * this class starts an ad, so OnAdsReward and OnAdsEnd are public entry points for the code that
 * plays it. Every half second the polling swaps between the btn_3 and btn_2 background sprites and
 * between the cooldown label and the reward info label. RefreshData hides the count badge when the
 * cooldown check fails.
 */
using UnityEngine;
using System.Collections;

using SimpleJSON;

public class AdsViewCtrlViewSlotPowerBall : MonoBehaviour
{
	public float m_fNowGapForAdsCheck = 2.0f;

	UIButton m_btnView;
	UISprite m_sprBg;
	UISprite m_sprRewardIcon;
	UILabel m_textCoolTime;
	UISprite m_sprTv;

	const string active_sprite_name = "btn_3";
	const string deactive_sprite_name = "btn_2";

	CompensationAdsType m_AdsType;

	CommonMoneyFxCtrl m_fxCtrl;

	BoxCollider m_colliderForBtn;

	UserData m_userData;

	System.Action m_callbackForReward;

	public bool m_bPlayingAds;

	UISprite m_spriteCount;

	UILabel m_label_info;

	LocalSaveAdsData localSaveAdsData;

	/// <summary>
	/// OnBtnView is added to onClick before callbackForClick. The callbackForReward stored here is
	/// replaced by the one passed to InitData.
	/// </summary>
	public void Init(EventDelegate.Callback callbackForClick, System.Action callbackForReward = null)
	{
		m_callbackForReward = callbackForReward;
		m_fxCtrl = this.gameObject.AddComponent<CommonMoneyFxCtrl>();

		m_btnView = this.gameObject.GetComponent<UIButton>();

		m_btnView.onClick.Add(new EventDelegate(OnBtnView));
		m_btnView.onClick.Add(new EventDelegate(callbackForClick));

		m_colliderForBtn = m_btnView.gameObject.GetComponent<BoxCollider>();
		m_sprBg = this.gameObject.GetComponent<UISprite>();

		m_textCoolTime = transform.Find("Label_cool_time").GetComponent<UILabel>();
		m_textCoolTime.text = string.Empty;

		m_sprRewardIcon = transform.Find("Sprite_reward_icon").gameObject.GetComponent<UISprite>();
		m_sprTv = transform.Find("Sprite_tv").gameObject.GetComponent<UISprite>();
		m_spriteCount = transform.Find("SpriteCount").GetComponent<UISprite>();
		m_label_info = transform.Find("Label_reward_info").GetComponent<UILabel>();
	}

	public void InitData(CompensationAdsType adsType , System.Action callbackForReward = null)
	{
		m_AdsType = adsType;
		m_userData = ModelManager.Instance.GetUserData();
		m_callbackForReward = callbackForReward;

		localSaveAdsData = AdsLocalTimeManager.Instance.localAdsDatas.Find(delegate (LocalSaveAdsData a) { return a.compensationAdsType == m_AdsType; });
		
		AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
		AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);
		
		if (day != null)
		{
			// Step 1's money type picks the sprite; any other type, no step 1 or no day data hides
			// it. Unlike the shop slot, there is no MakePixelPerfect, so the widget keeps its
			// size.
			if ( day.m_dicMoneyAmount.ContainsKey(1) )
			{
				switch (day.m_dicMoneyType[1])
				{
					case MoneyTypes.Tiara:
						m_sprRewardIcon.spriteName = "shop_btn_icon_t";
						break;
					case MoneyTypes.Energy:
						m_sprRewardIcon.spriteName = "shop_btn_icon_vi";
						break;
					case MoneyTypes.Gem:
						m_sprRewardIcon.spriteName = "shop_btn_icon_g";
						break;
					default:
						m_sprRewardIcon.gameObject.SetActive(false);
						break;
				}
			}
			else
			{
				m_sprRewardIcon.gameObject.SetActive(false);
			}
		}
		else
		{
			m_sprRewardIcon.gameObject.SetActive(false);
		}

		RefreshData();

		m_bInitData = true;
		
		updateRoutine = StartCoroutine(UpdateRoutine());
	}

	Coroutine updateRoutine;
	bool m_bInitData;
	/// <summary>
	/// Deactivating the object stops its coroutines, so polling restarts here. It is skipped until
	/// InitData has set the ad type and local entry.
	/// </summary>
	void OnEnable()
	{
		if (!m_bInitData)
			return;

		if (updateRoutine != null)
			StopCoroutine(updateRoutine);

		updateRoutine = StartCoroutine(UpdateRoutine());
	}

	void OnDestroy()
	{
		if (updateRoutine != null)
			StopCoroutine(updateRoutine);
	}

	IEnumerator UpdateRoutine()
	{
		while (true)
		{
			AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
			AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
			AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);
			if (m_userData == null)
				m_userData = ModelManager.Instance.GetUserData();

			if (m_userData.CheckCoolTimeForCompensationAdsTime(m_AdsType))
			{
				if (localSaveAdsData.IsReady())
				{
					m_sprTv.alpha = 1.0f;
					m_spriteCount.alpha = 1.0f;
					m_spriteCount.GetComponent<TweenPosition>().enabled = true;
					// The chained assignment gives the background and the button's normal state
					// the same sprite name.
					m_btnView.normalSprite = m_sprBg.spriteName = active_sprite_name;
					m_colliderForBtn.enabled = true;
					m_textCoolTime.gameObject.SetActive(false);
					m_label_info.gameObject.SetActive(true);
				}
				else
				{
					m_sprTv.alpha = 0.5f;
					m_spriteCount.alpha = 0.5f;
					m_spriteCount.GetComponent<TweenPosition>().enabled = false;
					m_btnView.normalSprite = m_sprBg.spriteName = deactive_sprite_name;
					m_colliderForBtn.enabled = false;
					m_sprBg.color = Color.white;
					m_btnView.defaultColor = Color.white;
					m_textCoolTime.gameObject.SetActive(true);
					m_label_info.gameObject.SetActive(false);
					m_textCoolTime.text = Extern.GetRemainderTimeFromString(localSaveAdsData.dateTime);
				}

				// The icon refresh runs in both the ready and waiting states. It runs only when
				// the next step key, m_nNowStep + 1, exists in the amount table.
				if (day != null)
				{
					if (day.m_dicMoneyAmount.ContainsKey(day.m_nNowStep + 1))
					{
						switch (day.m_dicMoneyType[1])
						{
							case MoneyTypes.Tiara:
								m_sprRewardIcon.spriteName = "shop_btn_icon_t";
								break;
							case MoneyTypes.Energy:
								m_sprRewardIcon.spriteName = "shop_btn_icon_vi";
								break;
							case MoneyTypes.Gem:
								m_sprRewardIcon.spriteName = "shop_btn_icon_g";
								break;
						}
					}
				}
			}
			else
			{
				// Once the cooldown check fails, the button dims and counts down to the day reset
				// if day data exists, otherwise to the free reset.
				m_sprTv.alpha = 0.5f;
				m_spriteCount.GetComponent<TweenPosition>().enabled = false;
				m_btnView.normalSprite = m_sprBg.spriteName = deactive_sprite_name;
				m_colliderForBtn.enabled = false;
				m_sprBg.color = m_btnView.defaultColor = Color.white;
				m_textCoolTime.gameObject.SetActive(true);
				m_label_info.gameObject.SetActive(false);
				System.TimeSpan time;
				if (day != null)
					time = adInfo.GetResetTimeForDay() - Extern.GetCurTime();
				else
					time = adInfo.GetResetTimeForFree() - Extern.GetCurTime();

				string timeString = string.Empty;
				// For example, 3h 0m 45s left gives "3h 0m", and 4m 9s left gives "4m 9s".
				if ((int)time.TotalHours > 0)
				{
					timeString += ((int)time.TotalHours).ToString() + "h ";
					timeString += (time.Minutes).ToString() + "m";
				}
				else
				{
					timeString += ((int)time.TotalMinutes).ToString() + "m ";
					timeString += (time.Seconds).ToString() + "s";
				}
				m_textCoolTime.text = timeString;
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Only flags playback; nothing in this class requests the ad.
	/// </summary>
	void OnBtnView()
	{
		m_bPlayingAds = true;
	}

	/// <summary>
	/// RefreshData runs before the caller's callback, so the callback sees the count label already
	/// updated.
	/// </summary>
	public void OnAdsReward(SimpleJSON.JSONNode response)
	{
		m_bPlayingAds = false;
		m_fxCtrl.SetRewardInfo(response);
		m_fxCtrl.RunRewardEffect();
		RefreshData();

		if (m_callbackForReward != null)
			m_callbackForReward.Invoke();
	}

	public void OnAdsEnd()
	{
		localSaveAdsData.Reset();
		m_bPlayingAds = false;
	}

	/// <summary>
	/// Reads m_userData, so InitData must have run first. The badge shows m_nLimit minus
	/// m_nNowStep, so 4 minus 1 gives 3. Free data overwrites day data when both exist. When the
	/// cooldown check fails, the badge is hidden instead.
	/// </summary>
	void RefreshData()
	{
		AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
		AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);

		if (m_userData.CheckCoolTimeForCompensationAdsTime(m_AdsType))
		{
			m_spriteCount.gameObject.SetActive(true);
			var countLabel = m_spriteCount.transform.Find("Label").GetComponent<UILabel>();

			if (day != null)
				countLabel.text = (day.m_nLimit - day.m_nNowStep).ToString();
			if (free != null)
				countLabel.text = (free.m_nLimit - free.m_nNowStep).ToString();
		}
		else
		{
			m_spriteCount.gameObject.SetActive(false);
		}
	}
}
