/*
 * Runs the shop popup as a singleton that is found or created on first use. Init stores the
 * requested tab and, unless the popup is already built, loads the moneyshop asset bundle and then
 * the language bundle named shop_ plus the lowercased language. Only when both loads finish does
 * LoadShopDone register the popup, build it, highlight the tab and ask StoreDisplayPopup to show
 * that tab's goods. Tab clicks go through SetTapAndGoods, and the close button tears everything
 * down in Release, after which OnDestroy clears the static instance.
 */
using UnityEngine;

public class StorePopupBase : MonoBehaviour {

	private static StorePopupBase _instance = null;
	/// <summary>
	/// Looks for an existing StorePopupBase in the scene first, and creates a new GameObject only
	/// when none is found.
	/// </summary>
	public static StorePopupBase Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(StorePopupBase)) as StorePopupBase;
				if(!_instance)
				{
					GameObject container = new GameObject("StorePopupBase");
					_instance = container.AddComponent(typeof(StorePopupBase)) as StorePopupBase;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reports whether an instance is cached without triggering the creation that Instance
	/// performs.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(_instance == null) 
			return false;
		else
			return true;
	}
	
	GameObject objPrefab;

	public GameObject GetBasePrefab()
	{
		return objPrefab;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	public UIPanel _UIPanel;

	bool event_time;

	void Start()
	{
	}
	
	void Update () {
		SetEventTime();
	}

	StoreTapKind curTapKind;
	
	/// <summary>
	/// Indexed by tab as filled in CreatePopup: 0 energy, 1 gem, 2 coin, 3 tiara, 4 package, 5
	/// event; ChangeTapButton compares these indices with (int)curTapKind, so they must match
	/// StoreTapKind's values.
	/// </summary>
	UIButton[] btnTap = new UIButton[6];
	UISprite[] sprTap = new UISprite[6];
	UILabel[] labelTabNone = new UILabel[6];
	UILabel[] labelTabSelect = new UILabel[6];

	UI2DSprite[] spriteCell = new UI2DSprite[5];

	public void Init(StoreTapKind Kind)
	{
		// Once the popup is built, further calls do nothing, and the requested tab is ignored as
		// well.
		if(objPrefab != null)
			return;
			
		curTapKind = Kind;
		LoadMyAssetBundle.Instance.Load("moneyshop", LoadDoneShopUI, true);
	}

	/// <summary>
	/// Second loading stage: the language bundle is requested only after moneyshop has finished
	/// loading.
	/// </summary>
	void LoadDoneShopUI() {
		LoadMyAssetBundle.Instance.Load("shop_"+Config.Instance.LANGUAGE.ToString().ToLower(), LoadShopDone, true);
	}
	
	void LoadShopDone() {
		PopupUIManager.Instance.AddPopup(this.gameObject);

		CreatePopup();
		ChangeTapButton();

		StoreDisplayPopup.Instance.Display(curTapKind);

		Sound.Play(SND.MAIL_SND, false, false);

		GameAnalyticsManager.Instance.GAPurchaseNormalLog("shop page");
	}
	
	void CreatePopup()
	{
		//프리팹 생성
		objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("moneyshop", "StorePopup"));
		MyAssetBundle.ChangeShader(objPrefab);

		GameObject UI_ROOT = GameObject.Find("UI Root");
		objPrefab.transform.parent = UI_ROOT.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		
		UIPanel[] panel = objPrefab.GetComponentsInChildren<UIPanel>();
		UIPanel ReturnObj = System.Array.Find(panel, (UIPanel a) => a.name.Equals("Panel"));
		if(ReturnObj != null)
		{
			_UIPanel = ReturnObj;
		}

		// Read before the buttons are set up, because it decides whether the event tab exists and
		// where the other tabs sit.
		event_time = JsonParse.Instance.IsEventDate();
	
		UIButton[] Btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach( UIButton Obj in Btn )
		{
			if(Obj.name.Equals("CloseBtn"))
				Obj.onClick.Add(new EventDelegate(ClickClose));
			else if(Obj.name.Equals("EnergyTap"))
			{
				btnTap[0] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickEnergyTap));
				sprTap[0] = btnTap[0].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT1");
				labelTabNone[0] = label;

				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT1");
				labelTabSelect[0] = label;

				// 이벤트 기간이 아닐 경우, 이벤트 탭이 없으므로 자리이동.
				if(!event_time)
				{
					Vector3 pos = Obj.transform.localPosition;
					pos.y += 114f;
					Obj.transform.localPosition = pos;
				}
			}
			else if(Obj.name.Equals("CoinTap"))
			{
				btnTap[2] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickCoinTap));
				sprTap[2] = btnTap[2].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT3");
				labelTabNone[2] = label;
				
				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT3");
				labelTabSelect[2] = label;
				
				if(!event_time)
				{
					Vector3 pos = Obj.transform.localPosition;
					pos.y += 114f;
					Obj.transform.localPosition = pos;
				}
			}
			else if(Obj.name.Equals("GemTap"))
			{
				btnTap[1] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickGemTap));
				sprTap[1] = btnTap[1].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT2");
				labelTabNone[1] = label;
				
				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT2");
				labelTabSelect[1] = label;
				
				if(!event_time)
				{
					Vector3 pos = Obj.transform.localPosition;
					pos.y += 114f;
					Obj.transform.localPosition = pos;
				}
			}
			else if(Obj.name.Equals("TiaraTap"))
			{
				btnTap[3] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickTiaraTap));
				sprTap[3] = btnTap[3].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT4");
				labelTabNone[3] = label;
				
				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT4");
				labelTabSelect[3] = label;
				
				if(!event_time)
				{
					Vector3 pos = Obj.transform.localPosition;
					pos.y += 114f;
					Obj.transform.localPosition = pos;
				}
			}
			else if(Obj.name.Equals("PackageTap"))
			{
				btnTap[4] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickPackageTap));
				sprTap[4] = btnTap[4].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT5");
				labelTabNone[4] = label;
				
				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT5");
				labelTabSelect[4] = label;
				
				if(!event_time)
				{
					Vector3 pos = Obj.transform.localPosition;
					pos.y += 114f;
					Obj.transform.localPosition = pos;
				}
			}
			else if(Obj.name.Equals("EventTap"))
			{
				btnTap[5] = Obj;
				Obj.onClick.Add(new EventDelegate(ClickEventTap));
				sprTap[5] = btnTap[5].GetComponent<UISprite>();

				UILabel label = null;
				label = Obj.transform.Find ("Label_none").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT6");
				labelTabNone[5] = label;
				
				label = Obj.transform.Find ("Label_select").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT6");
				labelTabSelect[5] = label;
				
				if(!event_time)
				{
					Obj.gameObject.SetActive(false);
				}
				else
				{
				
				}
			}
		}

		// 캐릭터 구매시 터치 방지 뜨도록 하는 글씨.
		UILabel backLabel = null;
		backLabel = objPrefab.transform.Find ("Back/Panel/Label_Warning").gameObject.GetComponent<UILabel>();
		backLabel.trueTypeFont = Config.Instance.FONT;
		backLabel.text = Extern.GetMsg("SALE_CANCEL_INFO");
		// The warning label starts hidden.
		backLabel.gameObject.SetActive(false);

		// event_time starts false, so the per-frame SetEventTime calls from Update do nothing
		// until this label has been found here.
		labelEventTime = objPrefab.transform.Find ("Back/Panel/EventTap/Sprite_Icon/Label_time").gameObject.GetComponent<UILabel>();
		labelEventTime.trueTypeFont = Config.Instance.FONT;
		if(!event_time)
			labelEventTime.gameObject.SetActive(false);
		else
			SetEventTime();
	}

	UILabel labelEventTime;
	
	public void SetBuySuccessAction()
	{
		return;
	}
	
	/// <summary>
	/// Every one of the six slots is used, so all six tab buttons must have been found; the tab
	/// whose index equals curTapKind gets the selected sprite and label, and the rest get the plain
	/// ones.
	/// </summary>
	void ChangeTapButton()
	{
		for(int i=0; i<6; i++)
		{
			if(i == (int)curTapKind)
			{
				btnTap[i].normalSprite = "shop_tab_select";
				sprTap[i].spriteName = "shop_tab_select";
				sprTap[i].MakePixelPerfect();
				labelTabNone[i].gameObject.SetActive(false);
				labelTabSelect[i].gameObject.SetActive(true);
			}
			else
			{
				btnTap[i].normalSprite = "shop_tab_box";
				sprTap[i].spriteName = "shop_tab_box";
				sprTap[i].MakePixelPerfect();
				labelTabNone[i].gameObject.SetActive(true);
				labelTabSelect[i].gameObject.SetActive(false);
			}
		}
	}

	// 탭과 그에 해당하는 제품들 설정
	void SetTapAndGoods(StoreTapKind Kind)
	{
		// Clicks are ignored while StoreDisplayPopup reports it is waiting; otherwise the new tab
		// is highlighted before its goods are displayed.
		if(StoreDisplayPopup.Instance.IsWait())
			return;
		
		curTapKind = Kind;
		ChangeTapButton();

		StoreDisplayPopup.Instance.Display(curTapKind);

		Sound.Play(SND.SELECT_BT_SND, false, false);

	}
	
	public void ClickEnergyTap()
	{
		SetTapAndGoods(StoreTapKind.Energy);
	}
	
	public void ClickGemTap()
	{
		SetTapAndGoods(StoreTapKind.Gem);
	}
	
	public void ClickCoinTap()
	{
		SetTapAndGoods(StoreTapKind.Coin);
	}
	
	public void ClickTiaraTap()
	{
		SetTapAndGoods(StoreTapKind.Tiara);
	}
	
	void ClickPackageTap()
	{
		SetTapAndGoods(StoreTapKind.Package);
	}

	void ClickEventTap()
	{
		SetTapAndGoods(StoreTapKind.Event);
	}
	
	void ClickClose()
	{
		// Closing is refused while an IAP instance exists and does not report itself closed.
		if(IAP.IsCreatedInstance() && !IAP.Instance.IsClose()) {
			return;
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);

		// Only the first of these popups that exists, checked in this order, has its price colours
		// refreshed.
		if(BeautyShopPopup.IsCreatedInstance()) {
			BeautyShopPopup.Instance.UpdatePriceColor();
		}
		else if(UpgradePopup.IsCreatedInstance()) {
			UpgradePopup.Instance.UpdatePriceColor();
		}
		else if(DogPopup.IsCreatedInstance()) {
			DogPopup.Instance.UpdatePriceColor();
		}

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Release();
	}
	
	// 클로즈끄려서 제거
	void Release()
	{
		// Destroys the built prefab and this object; OnDestroy then clears the static instance, so
		// the next use of Instance finds or creates a fresh one.
		UserMoneyUI.Instance.ResetPosition(true);

		StoreDisplayPopup.Instance.Release();

		Destroy(objPrefab);
		// 자기 자신 클로즈
		Destroy(this.gameObject);
	}

	void SetEventTime()
	{
		if(event_time)
		{
			// Remaining time is split into truncated TotalHours and the minutes part, e.g. 1 day,
			// 2 hours and 5 minutes shows as 26h 5m.
			System.TimeSpan remainTime = GameSetting.Instance.EventEndDate - Extern.GetCurTime();
			string RemainTimeStr = ((int)remainTime.TotalHours).ToString() + "h " + remainTime.Minutes.ToString() + "m";
			
			labelEventTime.text = RemainTimeStr;
		}
	}
}
