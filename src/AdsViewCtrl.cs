/*
 * Drives one reward-ad button. CreateClass instantiates a numbered prefab variant, Awake caches
 * its widgets, and InitData binds the button to one CompensationAdsType and starts a coroutine
 * that runs every half second. Each pass reads the advertisement model and user data and shows
 * either a clickable FREE state or a dimmed, unclickable countdown. When UnityAdsManager reports
 * an ad available, a click plays a rewarded ad; its reward callback plays the money effect, calls
 * the caller's callback and refreshes the remaining-count label.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class AdsViewCtrl : MonoBehaviour
{
	public float m_fNowGapForAdsCheck = 2.0f;

	UIPanel m_basePanel;
	UIButton m_btnView;
	UILabel m_labelCoolTimeInfo;
	Transform m_countTrans;
	UILabel m_labelCount;
	CompensationAdsType m_AdsType;
	CommonMoneyFxCtrl m_fxCtrl;
	BoxCollider m_colliderForBtn;
	UserData m_userData;
	UISprite m_sprIcon;
	Color m_colorBaseForCoolTime;
	System.Action m_callbackForReward;

	public bool m_bPlayingAds;

	Coroutine updateRoutine;
	bool m_bInitData;
	LocalSaveAdsData localSaveAdsData;

	/// <summary>
	/// Loads the prefab whose resource name ends in nType and parents it under parent. Sets the
	/// scale back to one. Applies sortOrder and depth only when the root has a UIPanel. The
	/// returned component does nothing until InitData is called.
	/// </summary>
	public static AdsViewCtrl CreateClass( Transform parent, int sortOrder, int depth, int nType)
	{
		AdsViewCtrl basePanel = null;

		GameObject gameObject_ads = Resources.Load("Over100/WorldUI/AdsViewCtrl_" + nType.ToString()) as GameObject;

		GameObject product = Instantiate( gameObject_ads, parent) as GameObject;
		product.transform.localScale = new Vector3( 1.0f, 1.0f);

		basePanel = product.GetComponent<AdsViewCtrl>();

		var uiPanel = product.GetComponent<UIPanel>();
		if( uiPanel != null)
		{
			uiPanel.sortingOrder = sortOrder;
			uiPanel.depth = depth;
		}

		return basePanel;
	}

	/// <summary>
	/// Every child is found by a fixed path, so these paths must match the prefab hierarchy. Each
	/// instance adds its own money effect component.
	/// </summary>
	void Awake()
	{
		m_fxCtrl = this.gameObject.AddComponent<CommonMoneyFxCtrl>();

		m_basePanel = GetComponent<UIPanel>();
		m_btnView = transform.Find("btn_View").gameObject.GetComponent<UIButton>();
		m_labelCoolTimeInfo = transform.Find("btn_View/Label").gameObject.GetComponent<UILabel>();
		m_labelCoolTimeInfo.trueTypeFont = Config.Instance.FONT;

		m_countTrans = transform.Find("btn_View/SpriteCount");
		m_labelCount = m_countTrans.Find("Label").GetComponent<UILabel>();
		m_labelCount.trueTypeFont = Config.Instance.FONT;

		m_btnView.onClick.Add(new EventDelegate(OnBtnView));
		m_colliderForBtn = m_btnView.gameObject.GetComponent<BoxCollider>();
		m_sprIcon = m_btnView.transform.Find("Spritetv").gameObject.GetComponent<UISprite>();
		m_colorBaseForCoolTime = m_labelCoolTimeInfo.color;
	}

	public void InitData(CompensationAdsType adsType, System.Action callbackForReward = null)
	{
		m_AdsType = adsType;
		localSaveAdsData = AdsLocalTimeManager.Instance.localAdsDatas.Find(delegate (LocalSaveAdsData a) { return a.compensationAdsType == m_AdsType; });

		m_userData = ModelManager.Instance.GetUserData();
		m_callbackForReward = callbackForReward;
		RefreshData();

		m_bInitData = true;

		updateRoutine = StartCoroutine(UpdateRoutine());
	}

	void OnEnable()
	{
		// Deactivating the object stops its coroutines, so polling restarts here. Before InitData
		// there is no ad type or local timing entry to poll, hence the early return.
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
		while( true )
		{
			AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
			AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
			AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);
			if (m_userData == null)
				m_userData = ModelManager.Instance.GetUserData();

			// There are three states. If the cooldown check passes and the local entry is ready,
			// the button shows FREE and can be clicked. If the cooldown passes but the entry is
			// not ready, the label shows the entry's remaining time at alpha 0.65. Otherwise the
			// label counts down to the day or free reset time.
			if (m_userData.CheckCoolTimeForCompensationAdsTime(m_AdsType))
			{
				if (localSaveAdsData.IsReady())
				{
					m_colliderForBtn.enabled = true;
					m_basePanel.alpha = 1.0f;
					m_countTrans.GetComponent<TweenPosition>().enabled = true;

					if (day != null)
					{
						// The label previews the next step's amount. At m_nNowStep 2 it looks up
						// key 3; if that key is absent it shows FREE only.
						if (day.m_dicMoneyAmount.ContainsKey(day.m_nNowStep + 1))
							m_labelCoolTimeInfo.text =  "FREE + " + UtilityEx.SetCountComma(day.m_dicMoneyAmount[day.m_nNowStep + 1]);
						else
							m_labelCoolTimeInfo.text = "FREE";
					}
					else
					{
						m_labelCoolTimeInfo.text = "FREE";
					}
				}
				else
				{
					m_countTrans.GetComponent<TweenPosition>().enabled = false;
					m_colliderForBtn.enabled = false;
					m_basePanel.alpha = 0.65f;
					m_labelCoolTimeInfo.text = Extern.GetRemainderTimeFromString(localSaveAdsData.dateTime);
				}
			}
			else
			{
				System.TimeSpan time;
				if (day != null)
					time = adInfo.GetResetTimeForDay() - Extern.GetCurTime();
				else
					time = adInfo.GetResetTimeForFree() - Extern.GetCurTime();

				m_countTrans.GetComponent<TweenPosition>().enabled = false;
				m_colliderForBtn.enabled = false;
				m_basePanel.alpha = 0.65f;
				string timeString = string.Empty;
				// For 2h 5m 30s left, TotalHours is 2.09 and truncates to 2, giving "2h 5m". For
				// 45m 10s left it falls through to "45m 10s".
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
				m_labelCoolTimeInfo.text = timeString;
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	void OnBtnView()
	{
		// When no ad is available, a new GameObject hosts a popup with the AD_EMPTY message
		// instead.
		if (UnityAdsManager.Instance.CheckShowAdForBtnCheck())
		{
			m_bPlayingAds = true;
			UnityAdsManager.Instance.ShowRewardedAdForCompensation(m_AdsType, OnAdsReward , OnAdsEnd);
		}
		else
		{
			DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
			popup.ShowOkBox(Extern.GetMsg("AD_EMPTY"), null);
		}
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

	public void OnAdsEnd()
	{
		localSaveAdsData.Reset();
		m_bPlayingAds = false;
	}

	/// <summary>
	/// The label shows m_nLimit minus m_nNowStep, so limit 5 at step 2 shows 3. Day data is used
	/// first. With neither day nor free data, the label keeps its old text.
	/// </summary>
	void RefreshData()
	{
		AdvertisementInfo adInfo = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForDay day = adInfo.GetAdvertisementDataForDay(m_AdsType);
		AdvertisementDataForFree free = adInfo.GetAdvertisementDataForFree(m_AdsType);
		if (day != null)
		{
			m_labelCount.text = (day.m_nLimit - day.m_nNowStep).ToString();
		}
		else if(free != null)
		{
			m_labelCount.text = (free.m_nLimit - free.m_nNowStep).ToString();
		}
	}
}
