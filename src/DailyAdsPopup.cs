/*
 * Shows a popup of seven reward slots for the AD_2003 rewarded-ad type, lets the player watch one
 * ad per step, and closes itself shortly after a reward arrives. Init reads the current step,
 * registers the popup and calls CreatePopup, which loads the prefab, binds labels, sprites and
 * buttons by child name, then calls SetButtonState to draw each slot from m_nNowStep and m_nLimit.
 * ClickAds checks that an ad is available, may ask for confirmation, then ShowAds starts the ad
 * with OnAdsReward and OnAdsEnd as callbacks. Update polls every 0.1 s to enable or gray the play
 * button and to show either the cooldown or the time until the daily reset. ClickClose does
 * nothing until the open animation ends, while a server reply is pending or while an ad plays;
 * Release then destroys the prefab and this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class DailyAdsPopup : MonoBehaviour
{
	/// <summary>
	/// Cached singleton; OnDestroy clears it so the Instance getter finds or creates a fresh one
	/// next time.
	/// </summary>
	private static DailyAdsPopup _instance = null;

	/// <summary>
	/// Sizes the four per-slot arrays and bounds the SetButtonState loop; prefab child suffixes
	/// such as "Icon_3" index these arrays, so they must run from 0 to 6.
	/// </summary>
	private const int MAX_DAILY_ADS = 7;
	private GameObject objPrefab = null;
	UIWidget widgetBg = null;

	/// <summary>
	/// Set by EndOpen, the callback of the grow-edge open animation; ClickClose returns early while
	/// this is false.
	/// </summary>
	private bool isOpenCompleted = false;
	/// <summary>
	/// True from ShowAds until OnAdsReward or OnAdsEnd runs, so the popup cannot close while the ad
	/// result is pending.
	/// </summary>
	private bool isWaitServerResponse = false;

	private UIButton btnPlay = null;

	/// <summary>
	/// Slot that the next reward effect starts from; OnAdsReward uses it before advancing it to the
	/// model's new step.
	/// </summary>
	private int iWatchingCompleted = 0;

	/// <summary>
	/// Filled by CreatePopup from child names; slot index i shows step i+1 of the money
	/// dictionaries.
	/// </summary>
	private UISprite [] sprIcon = new UISprite[MAX_DAILY_ADS];
	private UISprite [] sprCheck = new UISprite[MAX_DAILY_ADS];
	private UISprite [] sprSlot = new UISprite[MAX_DAILY_ADS];
	private UILabel [] labelCount = new UILabel[MAX_DAILY_ADS];
	private UILabel	label_cool_time = null;

	/// <summary>
	/// Local cooldown record for AD_2003: Update asks IsReady and reads dateTime for the remaining
	/// time, and OnAdsEnd resets it.
	/// </summary>
	private LocalSaveAdsData localSaveAdsData = null;

	/// <summary>
	/// Returns the cached component, else one already in the scene, else adds a new one to a fresh
	/// GameObject named "DailyAdsPopup".
	/// </summary>
	public static DailyAdsPopup Instance
	{
		get
		{
			if( _instance == null)
			{
				_instance = FindObjectOfType(typeof(DailyAdsPopup)) as DailyAdsPopup;
				if (_instance == null)
				{
					GameObject go = new GameObject("DailyAdsPopup");
					_instance = go.AddComponent(typeof(DailyAdsPopup)) as DailyAdsPopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this only reports whether the cache is set and never creates an instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(_instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}
	
	public void Init()
	{
		AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
		AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);

		localSaveAdsData = AdsLocalTimeManager.Instance.localAdsDatas.Find(a => 
			a.compensationAdsType == CompensationAdsType.AD_2003);

		// With no AD_2003 data for the day, effects start from slot 0.
		iWatchingCompleted = AD_2003 != null ? AD_2003.m_nNowStep : 0;
		isOpenCompleted = false;
		isWaitServerResponse = false;

		// The popup is registered before its UI is built.
		PopupUIManager.Instance.AddPopup(this.gameObject);

		CreatePopup();

		// The widget named "Back" is the target of both the open animation and, in ClickClose, the
		// close animation, so the prefab must contain it; EndOpen is named as the callback.
		UIWidget [] lisSprite = objPrefab.GetComponentsInChildren<UIWidget>();
		for(int i=0; i<lisSprite.Length; i++)
		{
			if(lisSprite[i].name.Equals("Back"))
			{
				widgetBg = lisSprite[i];
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
	}

	void EndOpen()
	{
		isOpenCompleted = true;
	}

	void CreatePopup()
	{
		// The prefab is parented under "UI Root" and reset to unit scale so NGUI sizes it in
		// screen space.
		objPrefab	= Instantiate(Resources.Load("Over100/WorldUI/DailyAdsPopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f,1f,1f);

		AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
		AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);

		UILabel [] lisLabel = objPrefab.GetComponentsInChildren<UILabel>();
		for(int i=0; i<lisLabel.Length; i++)
		{
			if(lisLabel[i].name.Equals("VitaminExplain"))
			{
				lisLabel[i].trueTypeFont = Config.Instance.FONT;
				SetTextIconCenter setText = lisLabel[i].gameObject.GetComponent("SetTextIconCenter") as SetTextIconCenter;
				setText.SetText(string.Format(Extern.GetMsg("ENERGY_SHOP_EXPLANATION"), JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy)), false);
			}
			else if(lisLabel[i].name.Equals("Label_title"))
			{
				lisLabel[i].trueTypeFont = Config.Instance.FONT;
				lisLabel[i].text = Extern.GetMsg("WORLD_OBJECT_TEXT4");
			}
			else if(lisLabel[i].name.Contains("count_"))
			{
				// A label "count_N" shows the amount for step N+1; for example "count_0" reads
				// m_dicMoneyAmount[1], and a missing key leaves the prefab text.
				int index = Convert.ToInt32(lisLabel[i].name.Replace("count_",string.Empty));
				lisLabel[i].trueTypeFont = Config.Instance.FONT;

				if(AD_2003.m_dicMoneyAmount.ContainsKey((index+1)))
					lisLabel[i].text = Extern.GetByTheThousands(AD_2003.m_dicMoneyAmount[(index+1)]);
			}
			else if(lisLabel[i].name.Equals("label_cool_time"))
			{
				// Starts hidden; Update shows it only while the play button is disabled.
				label_cool_time = lisLabel[i];
				label_cool_time.gameObject.SetActive (false);
			}
		}
		
		UISprite [] lisSprite = objPrefab.GetComponentsInChildren<UISprite>();
		for(int i=0; i<lisSprite.Length; i++)
		{
			// Names are matched with Contains in this order, so a name holding more than one
			// prefix takes the first branch that matches.
			if(lisSprite[i].name.Contains("sprCheck_"))
			{
				int index = Convert.ToInt32(lisSprite[i].name.Replace("sprCheck_",string.Empty));
				sprCheck[index] = lisSprite[i];
			}
			else if(lisSprite[i].name.Contains("Icon_"))
			{
				int index = Convert.ToInt32(lisSprite[i].name.Replace("Icon_",string.Empty));
				sprIcon[index] = lisSprite[i];

				// Picks the icon for step index+1; other money types, such as Ticket, keep the
				// prefab sprite.
				if(AD_2003.m_dicMoneyType.ContainsKey((index+1)))
				{
					switch (AD_2003.m_dicMoneyType[(index+1)]) {
					case MoneyTypes.Coin:
						lisSprite[i].spriteName = "daily_ads_icon_c";
						break;
					case MoneyTypes.Energy:
						lisSprite[i].spriteName = "daily_ads_icon_v";
						break;
					case MoneyTypes.Gem:
						lisSprite[i].spriteName = "daily_ads_icon_g";
						break;
					case MoneyTypes.Tiara:
						lisSprite[i].spriteName = "daily_ads_icon_t";
						break;
					default:
						break;
					}
				}
				lisSprite[i].MakePixelPerfect();
			}
			else if(lisSprite[i].name.Contains("Slot_"))
			{
				int index = Convert.ToInt32(lisSprite[i].name.Replace("Slot_",string.Empty));
				sprSlot[index] = lisSprite[i];
				lisSprite[i].MakePixelPerfect();
			}
		}

		// The close button gets a direct delegate, while the play button is found by Contains and
		// bound to ClickAds by method name.
		UIButton [] lisButton = objPrefab.GetComponentsInChildren<UIButton>();
		for(int i=0; i<lisButton.Length; i++)
		{
			if(lisButton[i].name.Equals("CloseBtn"))
			{
				lisButton[i].onClick.Add(new EventDelegate(ClickClose));
				continue;
			}
			else if(lisButton[i].name.Contains("playBtn"))
			{
				btnPlay = lisButton[i];
				
				EventDelegate ed = new EventDelegate(this, "ClickAds");
				EventDelegate.Add(lisButton[i].onClick, ed);
				continue;
			}
		}

		// Needs btnPlay and the slot and check arrays filled above.
		SetButtonState();
	}

	/// <summary>
	/// Draws each slot from the model. State 0 is upcoming (dim, no check), 1 is current (full
	/// alpha, "ing" sprite) and 2 is done (dim, check shown). For example, with m_nNowStep 3 and
	/// m_nLimit 7, slots 0 to 2 are done and moved to y 0.59, slot 3 is current and dropped to y
	/// -4, and slots 4 to 6 stay upcoming at their prefab y.
	/// </summary>
	void SetButtonState()
	{
		Action<UISprite, UISprite, int> ButtonState = delegate (UISprite sprSlot, UISprite sprCheck, int index) {

			switch(index) {
			case 0:
				sprSlot.alpha = 0.6f;
				sprSlot.spriteName = "daily_ads_film_done";
				sprCheck.gameObject.SetActive(false);
				break;
			case 1:
				sprSlot.alpha = 1f;
				sprSlot.spriteName = "daily_ads_film_ing";
				sprCheck.gameObject.SetActive(false);
				break;
			case 2:
				sprSlot.alpha = 0.6f;
				sprSlot.spriteName = "daily_ads_film_done";
				sprCheck.gameObject.SetActive(true);
				break;
			default:
				break;
			}

			sprSlot.MakePixelPerfect();
		};

		AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
		AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);

		// show ads limit.
		if (AD_2003.m_nNowStep == AD_2003.m_nLimit)
			btnPlay.GetComponent<BoxCollider> ().enabled = false;

		for(int i=0; i<MAX_DAILY_ADS; i++) {

			Vector3 v3 = sprSlot[i].transform.localPosition;
		
			if(AD_2003.m_nNowStep > i) {
				ButtonState(sprSlot[i], sprCheck[i], 2);
				v3.y = 0.59f;
			}
			else if(AD_2003.m_nNowStep == i) {
				sprSlot[i].enabled = true;
				// When the step has reached the limit, the slot at that index is drawn done with
				// its check; for example, with limit 5 and step 5, slot 5 shows checked.
				if(AD_2003.m_nNowStep == AD_2003.m_nLimit) {
					ButtonState(sprSlot[i], sprCheck[i], 2);
					v3.y = 0.59f;
				}
				else {
					ButtonState(sprSlot[i], sprCheck[i], 1);
					v3.y = -4f;
				}
			}
			else {
				ButtonState(sprSlot[i], sprCheck[i], 0);
			}

			sprSlot[i].transform.localPosition = v3;
		}

	}

	/// <summary>
	/// Asks the ad manager whether an ad can be shown; if not, an "AD_EMPTY" OK box opens instead.
	/// The reward type checked is for the next step, so step 2 reads key 3.
	/// </summary>
	void ClickAds()
	{
		if(global::UnityAdsManager.Instance.CheckShowAdForBtnCheck()) 
		{
			AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
			AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);

			if(AD_2003.m_dicMoneyType.ContainsKey((AD_2003.m_nNowStep+1))) 
			{
				if(AD_2003.m_dicMoneyType[(AD_2003.m_nNowStep+1)] == MoneyTypes.Energy) 
				{
					int maxEnergy = JsonParse.Instance.GetSettingValue (SettingType.MaxEnergy);
					// When energy is full or free, a confirmation comes first; in every other
					// energy case the ad plays directly.
					if(ModelManager.Instance.GetUserData().Energy == maxEnergy || ModelManager.Instance.GetUserData().IsFreeTime)
					{
						// ShowAds is passed as the confirm box's callback rather than being called
						// here.
						GameExtern.ConfirmBox(Extern.GetMsg("AD_VITAMIN_MENT1"), new PopupCallBackFunc(ShowAds), null);
					}
					else {
						ShowAds();
					}
				}
				else {
					ShowAds();
				}
			}
			else {
				ShowAds();
			}
		}
		else 
		{
			DefaultPopup confirmBox = new GameObject().AddComponent<DefaultPopup>();
			confirmBox.ShowOkBox(Extern.GetMsg("AD_EMPTY"), null, false);
		}
	}

	/// <summary>
	/// The loading indicator shown here is removed by whichever callback runs, OnAdsReward or
	/// OnAdsEnd.
	/// </summary>
	void ShowAds()
	{
		Network.Instance.Loading();

		isWaitServerResponse = true;
		global::UnityAdsManager.Instance.ShowRewardedAdForCompensation (CompensationAdsType.AD_2003, OnAdsReward, OnAdsEnd);
	}
	
	/// <summary>
	/// Reads the granted amounts under node["user"] and spawns a money effect, 70 units above the
	/// current slot's icon and parented to its slot, for each positive gem, coin, tiara or energy
	/// amount. It then reads the step back from the model, redraws the slots and schedules the
	/// close.
	/// </summary>
	public void OnAdsReward(JSONNode node)
	{
		Network.Instance.DeleteLoading();

		// The null check skips the effects when no icon was bound for that slot.
		if(sprIcon[iWatchingCompleted] != null) 
		{
			Vector3 v3 = sprIcon[iWatchingCompleted].transform.localPosition;
			v3.y = v3.y + 70;

			int gem = node ["user"]["add_gem"].AsInt;
			int coin = node ["user"]["add_coin"].AsInt;
			int ticket = node ["user"]["add_ticket"].AsInt;
			int tiara = node ["user"]["add_tiara"].AsInt;
			int energy = node ["user"]["add_energy"].AsInt;

			if(gem > 0) {
				GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, gem, v3, sprSlot[iWatchingCompleted].transform);
			}
			if(coin > 0) {
				GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, coin, v3, sprSlot[iWatchingCompleted].transform);
			}
			if(tiara > 0) {
				GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, tiara, v3, sprSlot[iWatchingCompleted].transform);
			}
			if(energy > 0) {
				GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Energy, energy, v3, sprSlot[iWatchingCompleted].transform);
			}
		}

		AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
		AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);
		// The model's step is read after the reward, so the logged "Count" is the new step.
		iWatchingCompleted = AD_2003.m_nNowStep;

		SetButtonState();
		// Cleared before the delayed close so the isWaitServerResponse guard in ClickClose does
		// not block it.
		isWaitServerResponse = false;
		Invoke("ClickClose", 1.2f);
		
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		dicParam.Clear();
		dicParam.Add("Count", iWatchingCompleted);
		GameLog.Instance.LogEvent("Daily Ads", dicParam);
		
		/* appsflyer custom event */
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
		AppsFlyerManager.Instance.SendEventForGlobal("Ads Watch", eventValue);
	}

	/// <summary>
	/// Resets the local cooldown and hides the label; Update re-evaluates the button on its next
	/// check.
	/// </summary>
	public void OnAdsEnd()
	{
		Network.Instance.DeleteLoading();
		isWaitServerResponse = false;

		localSaveAdsData.Reset ();
		label_cool_time.gameObject.SetActive (false);
	}
	
	// 닫기 버튼 클릭
	void ClickClose()
	{
		if(!isOpenCompleted) {
			return;
		}

		if(isWaitServerResponse) {
			return;
		}

		// IsCreatedInstance is checked first so closing does not create an ad manager just to ask
		// whether it is playing.
		if (global::UnityAdsManager.IsCreatedInstance () && global::UnityAdsManager.Instance.IsPlay ())
			return;

		// The popup is deregistered before the close animation, which calls Release by name when
		// done.
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	/// <summary>
	/// Runs as the close animation's callback; StopAds is called only when an ad manager already
	/// exists.
	/// </summary>
	void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);

		if (UnityAdsManager.IsCreatedInstance ()) 
		{
			UnityAdsManager.Instance.StopAds ();
		}
	}

	void Update()
	{
		// Throttles the button check to every 0.1 s; while an ad plays the check returns early and
		// the button keeps its last state.
		m_fNowGapForAdsCheck += Time.deltaTime;
		if (m_fNowGapForAdsCheck >= 0.1f) 
		{
			m_fNowGapForAdsCheck = 0;

			if (global::UnityAdsManager.Instance.IsPlay ())
				return;

			AdvertisementInfo adsInfo = ModelManager.Instance.GetAdvertisementInfo ();
			AdvertisementDataForDay AD_2003 = adsInfo.GetAdvertisementDataForDay (CompensationAdsType.AD_2003);

			bool is_have_ads = AD_2003.m_nNowStep < AD_2003.m_nLimit;

			// The button is enabled only when the cooldown is over and steps remain; otherwise it
			// is grayed and the cooldown label is shown.
			if (localSaveAdsData.IsReady () && is_have_ads == true) 
			{
				btnPlay.defaultColor = Color.white;
				btnPlay.hover = Color.white;
				btnPlay.pressed = Color.white;

				btnPlay.GetComponent<BoxCollider> ().enabled = true;
				label_cool_time.gameObject.SetActive (false);
			} else 
			{
				btnPlay.defaultColor = Color.gray;
				btnPlay.hover = Color.gray;
				btnPlay.pressed = Color.gray;

				btnPlay.GetComponent<BoxCollider> ().enabled = false;
				label_cool_time.gameObject.SetActive (true);

				// With steps left, the label shows the local cooldown, and a "0" result is shown
				// blank. At the limit it shows seconds until the daily reset, for example 3600
				// formatted by GetStringTime, or blank once that reaches 0 or less.
				if (is_have_ads == true) 
				{
					string time = Extern.GetRemainderTimeFromString (localSaveAdsData.dateTime, true);
					label_cool_time.text = time.Equals ("0") ? string.Empty : time;
				} else {
					int time_sec = ((int)(adsInfo.GetResetTimeForDay () - Extern.GetCurTime ()).TotalSeconds);
					if (time_sec > 0) {
						label_cool_time.text = Extern.GetStringTime (time_sec, true);
					} else {
						label_cool_time.text = string.Empty;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts at 2.0, above the 0.1 s threshold, so the first Update runs the check at once.
	/// </summary>
	float m_fNowGapForAdsCheck = 2.0f;
}
