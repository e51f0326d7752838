/*
 * Shop-slot variant of the reward-ad button. The slot root is itself the button, and text is laid
 * out through SetTextIconCenter. InitData binds an ad type, picks the reward icon from the first
 * day step's money type, fills the remaining-count label and starts a half-second polling
 * coroutine. That coroutine swaps between a ready look and a dimmed countdown look. A click plays
 * a rewarded ad through UnityAdsManager, after a confirmation box for one ad type. The reward and
 * end callbacks run the money effect, reset the local timing entry and refresh the count.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class AdsViewCtrlViewSlot : MonoBehaviour
{
	public float m_fNowGapForAdsCheck = 2.0f;

	UIButton m_btnView;
	UISprite m_sprBg;
	UISprite m_sprRewardIcon;
	SetTextIconCenter m_textRewardInfo;
	SetTextIconCenter m_textCoolTime;
	UISprite m_sprTv;
	UISprite m_spriteCount;
	CompensationAdsType m_AdsType;
	CommonMoneyFxCtrl m_fxCtrl;
	BoxCollider m_colliderForBtn;
	UserData m_userData;
	System.Action m_callbackForReward;

	public bool m_bPlayingAds;

	LocalSaveAdsData localSaveAdsData;
	Coroutine updateRoutine;
	bool m_bInitData;

	/// <summary>
	/// Caches the button, background and child widgets by fixed hierarchy paths. Blanks both text
	/// containers so nothing shows before the first poll.
	/// </summary>
	void Awake()
	{
		m_fxCtrl = this.gameObject.AddComponent<CommonMoneyFxCtrl>();

		m_btnView = this.gameObject.GetComponent<UIButton>();

		m_btnView.onClick.Add(new EventDelegate(OnBtnView));
		m_colliderForBtn = m_btnView.gameObject.GetComponent<BoxCollider>();
		m_sprBg = this.gameObject.GetComponent<UISprite>();

		m_textCoolTime = transform.Find("Container").gameObject.GetComponent<SetTextIconCenter>();
		m_textCoolTime.SetText(string.Empty, true);

		m_sprRewardIcon = transform.Find("Sprite_btn/Sprite_reward_icon").gameObject.GetComponent<UISprite>();
		m_textRewardInfo = transform.Find("Sprite_btn").gameObject.GetComponent<SetTextIconCenter>();
		m_textRewardInfo.SetText(string.Empty, true);
		m_sprTv = transform.Find("Sprite_tv").gameObject.GetComponent<UISprite>();

		m_spriteCount = transform.Find("SpriteCount").GetComponent<UISprite>();
	}

	public void InitData(CompensationAdsType adsType, System.Action callbackForReward = null)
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
			// Only step 1 decides the icon: Tiara, Energy and Gem each map to a sprite. Any other
			// type, a missing step 1 or no day data hides the icon. MakePixelPerfect resizes the
			// widget to the new sprite.
			if (day.m_dicMoneyAmount.ContainsKey(1))
			{
				switch (day.m_dicMoneyType[1])
				{
					case MoneyTypes.Tiara:
						m_sprRewardIcon.spriteName = "shop_btn_icon_t";
						m_sprRewardIcon.MakePixelPerfect();
						break;
					case MoneyTypes.Energy:
						m_sprRewardIcon.spriteName = "shop_btn_icon_vi";
						m_sprRewardIcon.MakePixelPerfect();
						break;
					case MoneyTypes.Gem:
						m_sprRewardIcon.spriteName = "shop_btn_icon_g";
						m_sprRewardIcon.MakePixelPerfect();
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

	/// <summary>
	/// Deactivating the object stops its coroutines, so polling restarts on re-activation. It stays
	/// off until InitData has set the ad type and local entry.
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
				// In the ready state everything is at full alpha and the count badge's position
				// tween is on. The background uses the box3 sprite, the collider is enabled, and
				// the reward text replaces the cooldown text.
				if (localSaveAdsData.IsReady())
				{
					m_sprTv.alpha = 1.0f;
					m_spriteCount.alpha = 1.0f;
					m_spriteCount.GetComponent<TweenPosition>().enabled = true;
					m_sprBg.spriteName = "shop_box3";
					m_btnView.normalSprite = "shop_box3";
					m_colliderForBtn.enabled = true;
					m_textCoolTime.gameObject.SetActive(false);
					m_textRewardInfo.gameObject.SetActive(true);
					if (day != null)
					{
						// The amount shown is for the next step, m_nNowStep + 1, so step 0 reads
						// key 1. This icon switch has no default, so an unmapped type keeps
						// whatever icon InitData set.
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

							string str = "FREE + " + UtilityEx.SetCountComma(day.m_dicMoneyAmount[day.m_nNowStep + 1]);
							m_textRewardInfo.SetText( str);
						}
						else
						{
							string str = "FREE";
							m_textRewardInfo.SetText(str);
						}
					}
					else
					{
						string str = "FREE";
						m_textRewardInfo.SetText(str);
					}
				}
				else
				{
					// While the local entry is not ready, the count shows its remaining time from
					// dateTime. The button is dimmed to 0.5, unclickable, and uses the plain box
					// sprite with white colors.
					m_sprTv.alpha = 0.5f;
					m_spriteCount.alpha = 0.5f;
					m_spriteCount.GetComponent<TweenPosition>().enabled = false;
					m_colliderForBtn.enabled = false;
					m_sprBg.spriteName = "shop_box";
					m_btnView.normalSprite = "shop_box";
					m_sprBg.color = Color.white;
					m_btnView.defaultColor = Color.white;
					m_textCoolTime.gameObject.SetActive(true);
					m_textRewardInfo.gameObject.SetActive(false);
					m_textCoolTime.SetText( Extern.GetRemainderTimeFromString(localSaveAdsData.dateTime)) ;
				}
			}
			else
			{
				m_sprTv.alpha = 0.5f;
				m_spriteCount.alpha = 0.5f;
				m_spriteCount.GetComponent<TweenPosition>().enabled = false;
				m_colliderForBtn.enabled = false;
				m_sprBg.spriteName = "shop_box";
				m_btnView.normalSprite = "shop_box";
				m_sprBg.color = Color.white;
				m_btnView.defaultColor = Color.white;
				m_textCoolTime.gameObject.SetActive(true);
				m_textRewardInfo.gameObject.SetActive(false);
				System.TimeSpan time;
				if (day != null)
					time = adInfo.GetResetTimeForDay() - Extern.GetCurTime();
				else
					time = adInfo.GetResetTimeForFree() - Extern.GetCurTime();

				string timeString = string.Empty;
				// Hours are truncated. 1h 59m left gives "1h 59m", while 59m 30s gives TotalHours
				// 0.99, truncated to 0, so "59m 30s".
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
				m_textCoolTime.SetText( timeString);
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	void OnBtnView()
	{
		// For AD_2001, if Energy equals the MaxEnergy setting or IsFreeTime is set, ShowAds is
		// passed as the confirm callback of a confirmation box. In every other case the ad plays
		// at once.
		if (m_AdsType == CompensationAdsType.AD_2001)
		{
			int maxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);
			if (ModelManager.Instance.GetUserData().Energy == maxEnergy || ModelManager.Instance.GetUserData().IsFreeTime)
			{
				GameExtern.ConfirmBox(Extern.GetMsg("AD_VITAMIN_MENT1"), ShowAds);
			}
			else
			{
				ShowAds();
			}
		}
		else
		{
			ShowAds();
		}	
	}

	/// <summary>
	/// The flag stays true until UnityAdsManager calls back OnAdsReward or OnAdsEnd.
	/// </summary>
	void ShowAds()
	{
		m_bPlayingAds = true;
		UnityAdsManager.Instance.ShowRewardedAdForCompensation(m_AdsType, OnAdsReward, OnAdsEnd );
	}

	public void OnAdsReward(SimpleJSON.JSONNode response)
	{
		m_bPlayingAds = false;
		m_fxCtrl.SetRewardInfo(response);
		m_fxCtrl.RunRewardEffect();

		if (m_callbackForReward != null)
			m_callbackForReward.Invoke();

		RefreshData();
	}

	/// <summary>
	/// Resets the local timing entry and refreshes the count; the reward path refreshes the count
	/// but leaves the entry untouched.
	/// </summary>
	public void OnAdsEnd()
	{
		localSaveAdsData.Reset();
		m_bPlayingAds = false;
		RefreshData();
	}

	/// <summary>
	/// Both checks run, so when day and free data both exist for the type, the free count
	/// overwrites the day count. Limit 3 at step 1 reads 2.
	/// </summary>
	void RefreshData()
	{
		AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
		AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);

		var countLabel = m_spriteCount.transform.Find("Label").GetComponent<UILabel>();

		if (day != null)
		{
			countLabel.text = (day.m_nLimit - day.m_nNowStep).ToString();
		}

		if (free != null)
		{
			countLabel.text = (free.m_nLimit - free.m_nNowStep).ToString();
		}
	}
}
