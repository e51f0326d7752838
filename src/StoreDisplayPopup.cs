/*
 * Runs the store's tabbed item lists and the purchase flow behind them. Display hides every tab
 * grid and shows the chosen one; on first use it builds that tab by filling a grid found under the
 * base store prefab, and it binds each slot button to ClickGoods. Energy items are bought with
 * gems after a confirm box and a VITAMIN_SHOP request. The other tabs send a SHOP_INFO request and
 * then hand the returned product id to IAP. _IsWaitServerResponse blocks tab changes and new
 * purchases from a SHOP_INFO send until a failed reply, the test reply or DoneBuy, and a
 * Purchasing overlay is shown meanwhile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class StoreDisplayPopup : MonoBehaviour
{
	static StoreDisplayPopup _instance = null;
	public static StoreDisplayPopup Instance
	{
		get
		{
			// This uses Unity's object truth test, so a destroyed instance also counts as missing
			// and leads to a new lookup or a new host.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(StoreDisplayPopup)) as StoreDisplayPopup;

				if (!_instance)
				{
					GameObject container = new GameObject("StoreDisplayPopup");
					_instance = container.AddComponent(typeof(StoreDisplayPopup)) as StoreDisplayPopup;
				}
			}

			return _instance;
		}
	}

	/// <summary>
	/// Checks the static reference without creating a host, unlike Instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	public bool IsWait()
	{
		if (_IsWaitServerResponse)
			return true;
		return false;
	}

	/// <summary>
	/// This is the tab currently shown. CreateItemSlot reads it instead of taking a parameter, so
	/// Display sets it before calling CreatePopup.
	/// </summary>
	StoreTapKind curDisplayKind;

	// EnergyGrid, GemGrid.
	GameObject[] objPrefab = new GameObject[6];

	// EnergyGrid, GemGrid.
	GameObject[] objGrid = new GameObject[6];

	Dictionary<StoreTapKind, List<StoreItemSlot>> m_dicStoreItemSlot = new Dictionary<StoreTapKind, List<StoreItemSlot>>();

	/// <summary>
	/// Set while a SHOP_INFO request or a store purchase is in progress. Display, ClickGoods and
	/// SendPayloadPacket return early while it is true.
	/// </summary>
	bool _IsWaitServerResponse;

	/// <summary>
	/// Holds the slot buttons of the most recently built tab, indexed from 1. slot_0 is stored at
	/// index 1, so the array holds the item count plus one, with index 0 unused.
	/// </summary>
	UIButton[] btnGoods;

	InappShopV3 m_CurShop;
	/// <summary>
	/// The one-based slot index of the last click, which the energy purchase path reads again
	/// later.
	/// </summary>
	int iCurClickIndex;

	// Purchasing popup.
	PurchasingPopup m_PurchasingPopup;

	// ipad 등 slot 갯수가 동일 할 경우 position을 옮기지 않는 현상 수정.
	private UIPanel m_scrollViewPanel = null;

	public void Display(StoreTapKind Kind)
	{
		// Tab switches are ignored while a purchase is pending, so the current tab stays on
		// screen.
		if (_IsWaitServerResponse)
			return;

		// The panel is looked up once, on the first Display. CreateItemSlot calls Refresh on it,
		// so it must exist before any tab is built.
		if (m_scrollViewPanel == null)
		{
			GameObject objStorePopup = StorePopupBase.Instance.GetBasePrefab();
			m_scrollViewPanel = objStorePopup.transform.Find("Back/ScrollView").gameObject.GetComponent<UIPanel>();
		}

		curDisplayKind = Kind;

		_IsWaitServerResponse = false;
		// Hides every built grid so that only the selected tab stays active.
		for (int i = 0; i < 6; ++i)
		{
			if (objPrefab[i] != null)
				objPrefab[i].SetActive(false);
		}

		// The first visit to a tab builds its slots. Later visits only reactivate the existing
		// grid and keep the slots from that first build.
		if (objPrefab[(int)Kind] == null)
		{
			CreatePopup(Kind);
		}
		else
		{
			objPrefab[(int)Kind].SetActive(true);
		}

		// 스크롤뷰 시작 위치 고정.
		UIScrollView uiScrollView = m_scrollViewPanel.GetComponent<UIScrollView>();
		if (uiScrollView != null)
		{
			UIProgressBar uiProgressBar = uiScrollView.verticalScrollBar;
			if (uiProgressBar != null)
			{
				// Setting the vertical scroll bar to 0 moves the list back to its start each time
				// a tab is shown.
				uiProgressBar.Set(0.0f, true);
			}
		}
	}

	private void CreatePopup(StoreTapKind Kind)
	{
		GameObject objStorePopup = StorePopupBase.Instance.GetBasePrefab();
		// Each tab maps to a fixed child path under Back/ScrollView; the Coin tab uses ConyGrid.
		switch (Kind)
		{
			case StoreTapKind.Energy: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/EnergyGrid").gameObject; break;
			case StoreTapKind.Gem: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/GemGrid").gameObject; break;
			case StoreTapKind.Coin: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/ConyGrid").gameObject; break;
			case StoreTapKind.Tiara: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/TiaraGrid").gameObject; break;
			case StoreTapKind.Package: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/PackageGrid").gameObject; break;
			case StoreTapKind.Event: objPrefab[(int)Kind] = objStorePopup.transform.Find("Back/ScrollView/EventGrid").gameObject; break;
		}

		// Fills the grid and recreates btnGoods at this tab's size before the loop below stores
		// the buttons.
		CreateItemSlot();


		// GetComponents<UIButton>().
		UIButton[] arrButton = objPrefab[(int)Kind].GetComponentsInChildren<UIButton>();
		foreach (UIButton iter in arrButton)
		{
			// pop up function.
			if (iter.name.Contains("slot_"))
			{
				// Gets the slot's list position from its name and shifts it by one, so slot_2
				// becomes index 3. A non-numeric suffix makes Convert.ToInt32 throw.
				int Index = Convert.ToInt32(iter.name.Replace("slot_", "")) + 1;
				btnGoods[Index] = iter;

				// Only event packages are checked for sold-out state. Their disabled buttons still
				// receive the click handler below.
				if (Kind == StoreTapKind.Event)
				{
					if (IsSoldOut(Index))
					{
						DisableEventButton(Index);
					}
				}

				// Binds ClickGoods by name with the button's GameObject as its only argument, so
				// the handler can read which slot was pressed.
				EventDelegate eventHelp = new EventDelegate(this, "ClickGoods");
				eventHelp.parameters[0] = new EventDelegate.Parameter();
				eventHelp.parameters[0].obj = iter.gameObject;
				eventHelp.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(iter.onClick, eventHelp);
			}
		}
	}

	// Grid내에 Slot 생성.
	void CreateItemSlot()
	{
		int nMaxCnt = 0;

		// Each case creates one slot prefab per display entry under the current grid and names it
		// slot_ plus its list position. nMaxCnt records the entry count for sizing btnGoods.
		switch (curDisplayKind)
		{
			case StoreTapKind.Energy:
				// 광고 모듈 실행 여부

				if (GameSetting.Instance.CheckAdsModule())
				{
					// AdsViewCtrlPopup.
					GameObject objSlotAds = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotAds");
					// When the ads module is on, an ad slot goes into the grid before the item
					// slots, and it is not renamed to slot_ like the item slots.
					GameObject objTempAds = GameObject.Instantiate(objSlotAds) as GameObject;
					objTempAds.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTempAds.transform.localScale = new Vector3(1, 1, 1);

					AdsViewCtrlViewSlot adsViewCtrlAdsSlot = objTempAds.GetComponent<AdsViewCtrlViewSlot>();
					if (adsViewCtrlAdsSlot != null) adsViewCtrlAdsSlot.InitData(CompensationAdsType.AD_2001);
				}

				// Star slot.
				GameObject objEnergySlot = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotEnergy");

				List<EnergyShop> Energylist = JsonParse.Instance.GetEnergyShopDisplayV2();
				for (int i = 0; i < Energylist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objEnergySlot) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					// Energy slots get the EnergyShop entry as the second argument, while the
					// money tabs pass their InappShopV3 entry as the first argument.
					script.InitData(null, Energylist[i]);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = Energylist.Count;

				// Inform slot.
				GameObject objEnergyInfo = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotEnergyInfo");
				// An info slot goes after the energy items, and its explanation text includes the
				// maximum energy setting.
				GameObject objInfo = GameObject.Instantiate(objEnergyInfo) as GameObject;
				objInfo.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
				objInfo.transform.localScale = new Vector3(1, 1, 1);

				SetTextIconCenter script1 = objInfo.GetComponent<SetTextIconCenter>();
				if (script1 != null)
					script1.SetText(Extern.GetMsg("ENERGY_SHOP_TEXT1"), true);

				UILabel labelSetting = objInfo.transform.Find("Label_info").gameObject.GetComponent<UILabel>();
				labelSetting.trueTypeFont = Config.Instance.FONT;
				labelSetting.text = string.Format(Extern.GetMsg("ENERGY_SHOP_EXPLANATION"), JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy));

				break;
			case StoreTapKind.Gem:
				GameObject objMoneyShop = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotMoney");
				List<InappShopV3> Gemlist = JsonParse.Instance.GetGemShopDisplayV3();
				for (int i = 0; i < Gemlist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objMoneyShop) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					script.InitData(Gemlist[i], null);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = Gemlist.Count;
				break;
			case StoreTapKind.Coin:
				objMoneyShop = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotMoney");
				List<InappShopV3> Conylist = JsonParse.Instance.GetConyShopDisplayV3();
				for (int i = 0; i < Conylist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objMoneyShop) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					script.InitData(Conylist[i], null);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = Conylist.Count;
				break;
			case StoreTapKind.Tiara:
				// 광고 모듈 실행 여부

				if (GameSetting.Instance.CheckAdsModule())
				{
					// AdsViewCtrlPopup.
					GameObject objSlotAds = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotAds");
					GameObject objTempAds = GameObject.Instantiate(objSlotAds) as GameObject;
					objTempAds.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTempAds.transform.localScale = new Vector3(1, 1, 1);

					AdsViewCtrlViewSlot adsViewCtrlAdsSlot = objTempAds.GetComponent<AdsViewCtrlViewSlot>();
					// The Tiara tab passes a different ad compensation type from the Energy tab's
					// AD_2001.
					if (adsViewCtrlAdsSlot != null) adsViewCtrlAdsSlot.InitData(CompensationAdsType.AD_2002);
				}

				GameObject objTiaraShop = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotMoney");
				List<InappShopV3> Tiaralist = JsonParse.Instance.GetTiaraShopDisplayV3();
				for (int i = 0; i < Tiaralist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objTiaraShop) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					script.InitData(Tiaralist[i], null);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = Tiaralist.Count;
				break;
			case StoreTapKind.Package:
				GameObject objSpecial = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotEventPackage");
				List<InappShopV3> Speciallist = JsonParse.Instance.GetPackageShopDisplayV3();
				for (int i = 0; i < Speciallist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objSpecial) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					script.InitData(Speciallist[i], null);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = Speciallist.Count;
				break;
			case StoreTapKind.Event:
				GameObject objEventPackage = MyAssetBundle.LoadPrefab("moneyshop", "StoreItemSlotEventPackage");
				List<InappShopV3> EventPackagelist = JsonParse.Instance.GetEventShopDisplayV3();
				for (int i = 0; i < EventPackagelist.Count; ++i)
				{
					GameObject objTemp = GameObject.Instantiate(objEventPackage) as GameObject;

					// script 가져오기.
					StoreItemSlot script = objTemp.gameObject.GetComponent<StoreItemSlot>();
					script.InitData(EventPackagelist[i], null);
					objTemp.name = "slot_" + i;

					objTemp.transform.parent = objPrefab[(int)curDisplayKind].gameObject.transform;
					objTemp.transform.localScale = new Vector3(1, 1, 1);
				}

				nMaxCnt = EventPackagelist.Count;
				break;
		}

		// Reposition lays out the new children, and Refresh updates the scroll panel so the list
		// bounds match the new slot count.
		objPrefab[(int)curDisplayKind].GetComponent<UIGrid>().Reposition();
		m_scrollViewPanel.Refresh();

		// The array has one extra entry because button indices start at 1; for example, 5 items
		// give an array of length 6.
		btnGoods = new UIButton[nMaxCnt + 1];
	}

	/// <summary>
	/// Returns a slot's icon name, or an empty string when the lookup returns null or, for events,
	/// throws. The Energy case indexes the list directly, while the other cases pass Index to their
	/// lookup.
	/// </summary>
	private string GetIconName(StoreTapKind Kind, int Index)
	{
		string IconName = string.Empty;

		switch (Kind)
		{
			case StoreTapKind.Energy:
				List<EnergyShop> Energylist = JsonParse.Instance.GetEnergyShopDisplayV2();
				IconName = Energylist[Index].Icon;
				break;
			case StoreTapKind.Gem:
				InappShopV3 m_GemShopV3 = JsonParse.Instance.GetGemShopDisplayV3(Index);
				if (m_GemShopV3 != null)
				{
					IconName = m_GemShopV3.Icon;
				}
				break;
			case StoreTapKind.Coin:

				InappShopV3 Conylist = JsonParse.Instance.GetConyShopDisplayV3(Index);
				if (Conylist != null)
				{
					IconName = Conylist.Icon;
				}
				break;
			case StoreTapKind.Tiara:
				InappShopV3 Tiaralist = JsonParse.Instance.GetTiaraShopDisplayV3(Index);
				if (Tiaralist != null)
				{
					IconName = Tiaralist.Icon;
				}
				break;
			case StoreTapKind.Package:
				InappShopV3 Speciallist = JsonParse.Instance.GetSpcialShopDisplayV3(Index);
				if (Speciallist != null)
				{
					IconName = Speciallist.Icon;
				}
				break;
			case StoreTapKind.Event:
				try
				{
					InappShopV3 EventPackagelist = JsonParse.Instance.GetEventShopDisplayV3(Index);
					if (EventPackagelist != null)
					{
						IconName = EventPackagelist.Icon;
					}
				}
				catch (System.Exception)
				{
				}
				break;
		}
		return IconName;
	}

	/// <summary>
	/// Any exception during the lookup or the sold-out check is treated as not sold out, so the
	/// button stays enabled.
	/// </summary>
	private bool IsSoldOut(int Index)
	{
		try
		{
			InappShopV3 EventPackagelist = JsonParse.Instance.GetEventShopDisplayV3(Index);
			return ModelManager.Instance.GetUserData().IsSoldOutSpecialEvent(EventPackagelist.EventID, EventPackagelist.Product_id);
		}
		catch (System.Exception)
		{
		}
		return false;
	}

	public void DisableEventButton(int Index)
	{
		// Disabling the UIButton component stops further clicks on this slot. The slot's
		// StoreItemSlot, if present, then shows the sold-out text.
		btnGoods[Index].enabled = false;

		// soldout text.
		StoreItemSlot script = btnGoods[Index].GetComponent<StoreItemSlot>();
		if (script != null)
			script.ShowSoldOut();
	}

	private void ClickGoods(GameObject objButton)
	{
		if (_IsWaitServerResponse)
			return;

		// Uses the same mapping as CreatePopup, so slot_0 gives 1.
		iCurClickIndex = Convert.ToInt32(objButton.name.Replace("slot_", "")) + 1;

		switch (curDisplayKind)
		{
			case StoreTapKind.Energy:
				// Energy purchases go through a confirm box first, with BuyOk passed as its
				// callback.
				GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), BuyOk, null);
				break;
			case StoreTapKind.Gem:
				m_CurShop = JsonParse.Instance.GetGemShopDisplayV3(iCurClickIndex);
				SendPayloadPacket();
				break;
			case StoreTapKind.Coin:
				m_CurShop = JsonParse.Instance.GetConyShopDisplayV3(iCurClickIndex);
				SendPayloadPacket();
				break;
			case StoreTapKind.Tiara:
				m_CurShop = JsonParse.Instance.GetTiaraShopDisplayV3(iCurClickIndex);
				SendPayloadPacket();
				break;
			case StoreTapKind.Package:

				m_CurShop = JsonParse.Instance.GetSpcialShopDisplayV3(iCurClickIndex);
				SendPayloadPacket();
				break;
			case StoreTapKind.Event:
				{
					// If the event lookup throws, the click is dropped and no request is sent.
					try
					{
						m_CurShop = JsonParse.Instance.GetEventShopDisplayV3(iCurClickIndex);
					}
					catch (System.Exception)
					{
						return;
					}
					SendPayloadPacket();
				}
				break;
		}
	}


	void BuyOk()
	{
		// Compares the user's gems with the clicked entry's price. For example, 40 gems against a
		// price of 50 shows the shortage message and stops.
		if (ModelManager.Instance.GetUserData().Gem < JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex).Price)
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
			return;
		}

		int MaxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);

		// If energy already equals the maximum setting, or a free-time period is active, an
		// explanation is shown instead of buying.
		if ((ModelManager.Instance.GetUserData().Energy == MaxEnergy) || ModelManager.Instance.GetUserData().IsFreeTime == true)
		{
			GameExtern.OkBox(Extern.GetMsg("ENERGY_SHOP_EXPLANATION_FULL"), null);
		}
		else
		{
			BuyEnergy();
		}
	}


	void BuyEnergy()
	{
		// Reads iCurClickIndex when the purchase is confirmed, so the entry bought is the one
		// clicked last.
		EnergyShop data = JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex);

		// send packet.
		SendBuyVitaminPacket(data.ProductId, data.Version);
	}

	public void Release()
	{
		// Destroys each built tab grid before destroying the host object.
		for (int i = 0; i < 6; ++i)
		{
			if (objPrefab[i] != null)
				Destroy(objPrefab[i]);
		}

		Destroy(this.gameObject);
	}

	// VITAMIN_SHOP
	void SendBuyVitaminPacket(string product_id, string version)
	{
		Sound.Play(SND.SELECT_BT_SND);

		// Each request lives on its own new GameObject and reports back through DoneFun after
		// VirtualServer processes it.
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(product_id, "product_id");
		req.JsonInsertString(version, "version");
		req.DoneFun = RecvBuyVitaminPacket;
		req.m_nCmd = Cmds.VITAMIN_SHOP;
		VirtualServer.Instance.PushPacket(req);
	}

	void RecvBuyVitaminPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
			// On success this refreshes the displayed money, triggers the store's success action
			// and shows a toast. A gem shortage shows a box, and other errors show nothing here.
			case Errors.NO_ERROR:
				UserMoneyUI.Instance.UpdateUserMoney(true);
				StorePopupBase.Instance.SetBuySuccessAction();

				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

				EnergyShop data = JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex);

				break;
			case Errors.NOT_ENOUGHT_GEM:
				GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
				break;
		}
	}


	/// <summary>
	///  구매 시도.
	/// </summary>
	void SendPayloadPacket()
	{
		if (_IsWaitServerResponse)
			return;

		Cmds shopCmd = Cmds.SHOP_INFO;

		// Only the GLOBAL payment type always proceeds. WECHAT needs the app installed, and any
		// other type shows a failure box without sending anything.
		switch(Network.Instance.GetAndroidPaymentType())
		{
		case ANDROID_PAYMENT_TYPE.GLOBAL: break;
		case ANDROID_PAYMENT_TYPE.WECHAT:

			// 인스톨이 필요하다고 알려줌.
			if( SingletonObject<WechatManager>.Instance.IsWechatInstalled() == false )
			{
				GameExtern.OkBox( Extern.GetMsg("INSTALL_WECHAT"), null );
				return;
			}

			break;
		default:
			{
				GameExtern.OkBox( Extern.GetMsg("WECHAT_PAY_FAIL"), null );
				return;
			}
		}

		// The flag is set before the request goes out, so repeated clicks return early until the
		// reply arrives.
		_IsWaitServerResponse = true;

		CreatePurchasingPopup();

		Sound.Play(SND.SELECT_BT_SND);

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_CurShop.Product_id, "product_id");
		// Sends the market as an integer together with the product id and event id of the entry
		// chosen in ClickGoods.
		req.JsonInsertInt((int)Extern.GetMarket(), "market");
		req.JsonInsertString(m_CurShop.EventID, "event_id");
		req.DoneFun = RecvPayloadPacket;
		req.m_nCmd = shopCmd;
		VirtualServer.Instance.PushPacket(req);

		GameAnalyticsManager.Instance.GAPurchaseNormalLog("click purchase");

		// GameLog
		Dictionary<string, object> Props = new Dictionary<string, object>();
		Props.Clear();
		Props.Add("Purchase ItemID", m_CurShop.Product_id);
		GameLog.Instance.LogEvent("Purchase Try", Props);
	}

	void RecvPayloadPacket(JSONNode response, Errors error)
	{
		// Every reply clears the wait state and the overlay. A successful reply then restores both
		// for the store purchase that follows.
		_IsWaitServerResponse = false;

		DeletePurchasingPopup();

		switch (error)
		{
			case Errors.NO_ERROR:

				_IsWaitServerResponse = true;

				CreatePurchasingPopup();

				// The store purchase uses the product id returned by the server, with SuccessBuy
				// as its callback.
				string str = response["product_id"].Value;

				IAP.Instance.Purchase(m_CurShop, str, SuccessBuy);

				break;
			case Errors.ALREADY_BUY:
				GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"), null);
				break;
			default:
				GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"), null);
				break;
		}
	}

	public void SuccessBuy(JSONNode json)
	{
		// The overlay is removed first, so a null result still clears it. _IsWaitServerResponse is
		// not reset here; DoneBuy does that.
		DeletePurchasingPopup();

		if (json == null)
			return;

		Sound.Play(SND.ITEM_BUY_SND);
		UserMoneyUI.Instance.UpdateUserMoney(true);
		StorePopupBase.Instance.SetBuySuccessAction();
		DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

		// GA
		GameAnalyticsManager.Instance.GAPurchaseNormalSuccess(curDisplayKind, m_CurShop.Product_id);
		GameAnalyticsManager.Instance.GAPurchaseNormalLog("purchase succeed");

		// GameLog
		Dictionary<string, object> Props = new Dictionary<string, object>();
		Props.Clear();
		Props.Add("Purchase Kind", curDisplayKind.ToString());
		GameLog.Instance.LogEvent("Purchase Success", Props);
	}

	/// <summary>
	/// Ends the wait started for a store purchase, so Display and ClickGoods respond to input
	/// again.
	/// </summary>
	public void DoneBuy()
	{
		_IsWaitServerResponse = false;
	}

	/// <summary>
	/// Sends a SHOP_TESTER request with a payment code instead of going through the store flow, and
	/// RecvBuyTestPacket handles the reply.
	/// </summary>
	void SendBuyTestPacket(string paymentcode)
	{
		ModelManager modelManager = ModelManager.Instance;

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(modelManager.GetSessionKey(), "session_key");
		req.JsonInsertString(paymentcode, "paymentcode");
		req.DoneFun = RecvBuyTestPacket;
		req.m_nCmd = Cmds.SHOP_TESTER;
		VirtualServer.Instance.PushPacket(req);
	}

	void RecvBuyTestPacket(JSONNode response, Errors error)
	{
		DeletePurchasingPopup();

		_IsWaitServerResponse = false;
		switch (error)
		{
			case Errors.NO_ERROR:
				UserMoneyUI.Instance.UpdateUserMoney(true);
				StorePopupBase.Instance.SetBuySuccessAction();

				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

				// GA
				GameAnalyticsManager.Instance.GAPurchaseNormalSuccess(curDisplayKind, m_CurShop.Product_id);
				GameAnalyticsManager.Instance.GAPurchaseNormalLog("purchase succeed");

				JSONClass maxthemestage = response["try_stage"].AsObject;
				// Walks ThemeSeq from its last entry down to index 1, reports the first theme that
				// has a stage value in try_stage, and then stops.
				for (int i = GameExtern.Instance.ThemeSeq.Count - 1; i > 0; --i)
				{
					// 플레이한 테마 중 가장 최근 테마.
					string theme = GameExtern.Instance.ThemeSeq[i].ToString();

					// In SimpleJSON a missing key returns a placeholder node rather than JSONData,
					// so this type-name test skips themes that are absent from try_stage.
					if (maxthemestage[theme].GetType().Name.Equals("JSONData"))
					{
						int stage = maxthemestage[theme].AsInt;
						GameAnalyticsManager.Instance.GAPurchaseUserInfo(theme, stage, m_CurShop.Product_id);

						Dictionary<string, string> Teststa = new Dictionary<string, string>();
						Teststa.Add("idfa_id", GameSetting.Instance.ADID);
						Teststa.Add("theme", theme);
						Teststa.Add("stage", stage.ToString());
						Teststa.Add("product_id", m_CurShop.Product_id);

						AppsFlyerManager.Instance.SendEventForGlobal("purchase user info", Teststa);

						break;
					}
				}
				break;
			default:
				GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"), null);
				break;
		}
	}

	// Purchasing popup.
	private void CreatePurchasingPopup()
	{
		// Loads and instantiates the overlay, applies the bundle's shader change, then attaches
		// PurchasingPopup, whose Init moves the overlay under UI Root.
		GameObject objLoadPrefab = MyAssetBundle.LoadPrefab("moneyshop", "Purchasing");
		GameObject objTempPrefab = Instantiate(objLoadPrefab) as GameObject;
		MyAssetBundle.ChangeShader(objTempPrefab);

		// This overwrites the stored reference, so DeletePurchasingPopup can only remove the most
		// recent overlay.
		m_PurchasingPopup = objTempPrefab.AddComponent<PurchasingPopup>();
		m_PurchasingPopup.Init();
	}

	private void DeletePurchasingPopup()
	{
		// Does nothing when no overlay is stored. The reference is cleared afterwards, so a second
		// call does nothing.
		if (m_PurchasingPopup != null)
		{
			m_PurchasingPopup.Release();
			m_PurchasingPopup = null;
		}
	}
}
