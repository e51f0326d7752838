/*
 * Shows the costumes picked in the beauty shop that the user does not yet own, totals their coin
 * and gem prices, and sends one purchase request for them. Init opens the popup and calls
 * CreatePopup, which finds the prefab's widgets by child name and stores them in arrays indexed by
 * CostumeParts; SetInfo then fills those widgets and the totals. ClickBuy checks the totals
 * against the user's money before SendPaymentPacket runs, and RecvPaymentPacket handles the
 * server's answer. Close clicks are ignored until the open animation has called AddScroll, and the
 * close animation ends in Release.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class BeautyPaymentPopup : MonoBehaviour {
	
	private GameObject objPrefab;
	
	UIWidget widgetBg = null;
	
	/// <summary>
	/// Looks for an existing component in the scene and creates a new GameObject with one only if
	/// none is found. The cast to Object uses Unity's null comparison, so a destroyed component
	/// also counts as missing.
	/// </summary>
	public static BeautyPaymentPopup Instance
	{
		get{
			if(null == (Object)_instance)
			{
				_instance = GameObject.FindObjectOfType(typeof(BeautyPaymentPopup)) as BeautyPaymentPopup;
				
				if(null == (Object)_instance) {
					//다른 스크립트에서 인스턴스가 GameObject에 스크립트가 존재하지 않는 경우.
					GameObject obj = new GameObject ();
					obj.name = "BeautyPaymentPopup";
					
					//오브젝트를 추가해주고 Awake 한번 호출
					_instance = (BeautyPaymentPopup)obj.AddComponent(typeof(BeautyPaymentPopup));                   
				}
			}
			return _instance;
		}
	}
	static BeautyPaymentPopup _instance = null;
	
	
	
	
	/// <summary>
	/// Set to true in Init and cleared only by AddScroll. ClickClose returns early while it is
	/// true, so the popup cannot start closing during its open animation.
	/// </summary>
	private bool isOpenShowing;
	
	
	
	
	/// <summary>
	/// Must run before any button click. CreatePopup has to come before the Bg search because
	/// objPrefab is null until CreatePopup instantiates it. The shop panel's sorting order is set
	/// to 0 here, and ClickClose sets it back to 2.
	/// </summary>
	public void Init()
	{
		isOpenShowing = true;
		isSending = false;
		
		
		BeautyShopPopup.Instance.mainPanel.sortingOrder = 0;
		
		
		//하단 팝업 추가
		PopupUIManager.Instance.AddPopup( this.gameObject );
		
		UserMoneyUI.Instance.UpdateUserMoney();
		
		
		CreatePopup();
		
		
		UIWidget [] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			if(widget.name.Equals("Bg") == true)
			{
				widgetBg = widget;
				// "AddScroll" is passed by name as the method to call when the open show ends.
				// Nothing in this class calls it otherwise, so if the prefab has no child named
				// Bg, isOpenShowing stays true and widgetBg stays null.
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widget.gameObject, this.gameObject, "AddScroll");
				
				break;
			}
		}
	}
	
	
	void AddScroll()
	{
		isOpenShowing = false;
	}
	
	
	
	
	
	/// <summary>
	/// Each array has one slot per part, indexed by (int)CostumeParts and filled by CreatePopup.
	/// SetInfo reads every enum value, so every slot must be found in the prefab. Otherwise SetInfo
	/// throws on the missing one.
	/// </summary>
	private UITexture[] texCostumeIcon = new UITexture[4];
	private UISprite[] sprEffectIcon = new UISprite[4];
	private UISprite[] sprPriceIcon = new UISprite[4];
	private UISprite[] sprInvenCheck = new UISprite[4];
	
	private UILabel[] labelEffect = new UILabel[4];
	private UILabel[] labelPrice = new UILabel[4];
	
	/// <summary>
	/// Loads the prefab from Resources and parents it under the "UI Root" object. Local scale is
	/// set after parenting so the instance keeps a scale of 1 under the root. Buttons, textures,
	/// sprites and labels are then bound by their exact child names.
	/// </summary>
	private void CreatePopup()
	{
		objPrefab = Instantiate (Resources.Load("Over100/UI/BeautyPaymentPopup")) as GameObject;
		GameObject uiRoot = GameObject.Find ("UI Root");
		objPrefab.transform.parent = uiRoot.transform;
		objPrefab.transform.localScale = new Vector3 (1f, 1f, 1f);
		
		
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in buttons)
		{
			if(btn.name.Equals("CloseBtn") == true)
			{
				btn.onClick.Add(new EventDelegate(this.ClickClose));
			}
			else if(btn.name.Equals("BuyBtn") == true)
			{
				btn.onClick.Add(new EventDelegate(this.ClickBuy));
				
				
				// The two total labels are looked up only when a BuyBtn exists. If the prefab has
				// no BuyBtn, labelBuyCoin and labelBuyGem stay null and SetInfo fails when it
				// writes the totals.
				UILabel [] labels_1 = objPrefab.GetComponentsInChildren<UILabel>();
				foreach(UILabel label in labels_1)
				{
					if(label.name.Equals("coin_count") == true)
					{
						labelBuyCoin = label;
					}
					else if(label.name.Equals("gem_count") == true)
					{
						labelBuyGem = label;
					}
				}
			}
		}
		
		
		
		UITexture [] textures = objPrefab.GetComponentsInChildren<UITexture>();
		foreach(UITexture texture in textures)
		{
			if(texture.name.Equals("HairSelectIcon") == true)
			{
				texCostumeIcon[(int)CostumeParts.HAIR] = texture;
			}
			else if(texture.name.Equals("EyeSelectIcon") == true)
			{
				texCostumeIcon[(int)CostumeParts.EYE] = texture;
			}
			else if(texture.name.Equals("DressSelectIcon") == true)
			{
				texCostumeIcon[(int)CostumeParts.DRESS] = texture;
			}
			else if(texture.name.Equals("DollSelectIcon") == true)
			{
				// Widgets whose names start with "Doll" fill the FACE slot, as they do for sprites
				// and labels below.
				texCostumeIcon[(int)CostumeParts.FACE] = texture;
			}
			
		}
		
		UISprite [] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("HairEffectIcon") == true)
			{
				sprEffectIcon[(int)CostumeParts.HAIR] = sprite;
			}
			else if(sprite.name.Equals("EyeEffectIcon") == true)
			{
				sprEffectIcon[(int)CostumeParts.EYE] = sprite;
			}
			else if(sprite.name.Equals("DressEffectIcon") == true)
			{
				sprEffectIcon[(int)CostumeParts.DRESS] = sprite;
			}
			else if(sprite.name.Equals("DollEffectIcon") == true)
			{
				sprEffectIcon[(int)CostumeParts.FACE] = sprite;
			}
			
			
			
			else if(sprite.name.Equals("HairPriceIcon") == true)
			{
				sprPriceIcon[(int)CostumeParts.HAIR] = sprite;
			}
			else if(sprite.name.Equals("EyePriceIcon") == true)
			{
				sprPriceIcon[(int)CostumeParts.EYE] = sprite;
			}
			else if(sprite.name.Equals("DressPriceIcon") == true)
			{
				sprPriceIcon[(int)CostumeParts.DRESS] = sprite;
			}
			else if(sprite.name.Equals("DollPriceIcon") == true)
			{
				sprPriceIcon[(int)CostumeParts.FACE] = sprite;
			}
			
			
			else if(sprite.name.Equals("HairInvenCheck") == true)
			{
				sprInvenCheck[(int)CostumeParts.HAIR] = sprite;
			}
			else if(sprite.name.Equals("EyeInvenCheck") == true)
			{
				sprInvenCheck[(int)CostumeParts.EYE] = sprite;
			}
			else if(sprite.name.Equals("DressInvenCheck") == true)
			{
				sprInvenCheck[(int)CostumeParts.DRESS] = sprite;
			}
			else if(sprite.name.Equals("DollInvenCheck") == true)
			{
				sprInvenCheck[(int)CostumeParts.FACE] = sprite;
			}
		}
		
		
		
		UILabel [] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			if(label.name.Equals("HairEffectValue") == true)
			{
				labelEffect[(int)CostumeParts.HAIR] = label;
			}
			else if(label.name.Equals("EyeEffectValue") == true)
			{
				labelEffect[(int)CostumeParts.EYE] = label;
			}
			else if(label.name.Equals("DressEffectValue") == true)
			{
				labelEffect[(int)CostumeParts.DRESS] = label;
			}
			else if(label.name.Equals("DollEffectValue") == true)
			{
				labelEffect[(int)CostumeParts.FACE] = label;
			}
			
			
			
			else if(label.name.Equals("HairPriceValue") == true)
			{
				labelPrice[(int)CostumeParts.HAIR] = label;
			}
			else if(label.name.Equals("EyePriceValue") == true)
			{
				labelPrice[(int)CostumeParts.EYE] = label;
			}
			else if(label.name.Equals("DressPriceValue") == true)
			{
				labelPrice[(int)CostumeParts.DRESS] = label;
			}
			else if(label.name.Equals("DollPriceValue") == true)
			{
				labelPrice[(int)CostumeParts.FACE] = label;
			}
		}
		
		
		
		SetInfo();
	}
	
	private UILabel labelBuyGem;
	private UILabel labelBuyCoin;
	
	private int buyCostumeCount = 0;
	private int buyCoin = 0;
	private int buyGem = 0;
	
	/// <summary>
	/// For each part, the widgets are first cleared. The part is then skipped if nothing is
	/// selected for it or if the user already owns the selected item. If no display data is found,
	/// the part keeps its icon and effect but shows "-" as its price and is not counted. Example: a
	/// hair item costing 1000 coins and a dress costing 30 gems give buyCoin 1000, buyGem 30 and
	/// buyCostumeCount 2. The totals are computed only once, when the popup opens.
	/// </summary>
	private void SetInfo()
	{
		int setGem = 0;
		int setCoin = 0;
		buyCostumeCount = 0;
		
		foreach(CostumeParts parts in System.Enum.GetValues(typeof(CostumeParts)))
		{
			labelEffect[(int)parts].text = string.Empty;
			labelPrice[(int)parts].text = string.Empty;
			
			sprInvenCheck[(int)parts].enabled = false;
			sprEffectIcon[(int)parts].enabled = false;
			sprPriceIcon[(int)parts].enabled = false;
			
			// Parts that are skipped later keep this "-" as their price text.
			labelPrice[(int)parts].text = "-";
			
			CostumeStruct CostumeTempData = BeautyShopPopup.Instance.buyCostumeData[(int)parts];
			
			if(CostumeTempData == null)
			{
				continue;
			}
			
			List< CostumeStruct > list_costume = ModelManager.GetInstance().GetCostumeData().GetPossess(parts);
			
			CostumeStruct inven_costume_struct = list_costume.Find(
				delegate (CostumeStruct item)
				{
				return item.ID.Equals(CostumeTempData.ID);
			}
			);
			
			if(inven_costume_struct != null)
			{
				continue;
			}
			
			Texture tex = MyAssetBundle.LoadTexture("normaskin", "icon_" + CostumeTempData.ID);
			
			GameExtern.ChangeUITextures(texCostumeIcon[(int)parts], tex);
			
			//특수스킬 분류
			if(CostumeTempData.FunctionId == 3)
			{
				sprEffectIcon[(int)parts].enabled = true;
				sprEffectIcon[(int)parts].spriteName = "icon_time";
			}
			else
			{
				sprEffectIcon[(int)parts].enabled = true;
				sprEffectIcon[(int)parts].spriteName = "icon_guest";
			}
			
			// 지속시간을 약자로 표시
			labelEffect[(int)parts].text = Extern.GetByTheThousands(CostumeTempData.Value);
			
			CostumeDisplay costumeTempDisplay = JsonParse.GetInstance().GetCostumeDisplay(parts, CostumeTempData.ID);
			
			if(costumeTempDisplay == null)
			{
				continue;
			}
			
			// A positive coin price makes the item a coin purchase. Otherwise the gem price is
			// used even when it is 0, so an item with no price in either currency still counts
			// toward buyCostumeCount.
			if(costumeTempDisplay.CoinPrice > 0)
			{
				sprPriceIcon[(int)parts].enabled = true;
				sprPriceIcon[(int)parts].spriteName = "icon_price2";
				labelPrice[(int)parts].text = Extern.GetByTheThousands(costumeTempDisplay.CoinPrice);
				
				setCoin += costumeTempDisplay.CoinPrice;
			}
			else
			{
				sprPriceIcon[(int)parts].enabled = true;
				sprPriceIcon[(int)parts].spriteName = "icon_price";
				labelPrice[(int)parts].text = Extern.GetByTheThousands(costumeTempDisplay.GemPrice);
				
				
				setGem += costumeTempDisplay.GemPrice;
			}
			
			buyCostumeCount++;
		}
		
		labelBuyCoin.text = Extern.GetByTheThousands(setCoin);
		buyCoin = setCoin;
		
		labelBuyGem.text = Extern.GetByTheThousands(setGem);
		buyGem = setGem;
	}
	
	/// <summary>
	/// Clicks are dropped while a request is in flight and when nothing is left to buy. The user's
	/// balances are compared with the totals SetInfo stored, and the request is sent only if both
	/// coins and gems are enough.
	/// </summary>
	void ClickBuy()
	{
		if(isSending)
		{
			return;
		}
		
		if(buyCostumeCount < 1)
		{
			return;
		}
		
		if(ModelManager.GetInstance().GetUserData().Coin < buyCoin
		   || ModelManager.GetInstance().GetUserData().Gem < buyGem)
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"), null);
			
			return;
		}
		
		
		SendPaymentPacket();
	}



	private bool isSending = false;
	
	/// <summary>
	/// isSending is set before the request goes out, so repeated clicks are ignored until
	/// RecvPaymentPacket clears it. The filters are the same as in SetInfo, so the products sent
	/// match the items that were counted and priced.
	/// </summary>
	void SendPaymentPacket()
	{
		Sound.Play(SND.SELECT_BT_SND, false);
		
		isSending = true;
		
		// The format is "ID:partIndex:Version," for each part that is selected, not owned and has display data, and
		// it keeps a trailing comma.
		string costume_data = string.Empty;
		
		foreach( CostumeParts parts in System.Enum.GetValues(typeof(CostumeParts)))
		{
			CostumeStruct CostumeTempData = BeautyShopPopup.Instance.buyCostumeData[(int)parts];
			
			if(CostumeTempData == null)
			{
				continue;
			}
			
			List< CostumeStruct > list_costume = ModelManager.GetInstance().GetCostumeData().GetPossess(parts);
			
			CostumeStruct inven_costume_struct = list_costume.Find(
				delegate (CostumeStruct item)
				{
				return item.ID.Equals(CostumeTempData.ID);
			}
			);
			
			if(inven_costume_struct != null)
			{
				continue;
			}
			
			// Like SetInfo, a part with no display data is skipped.
			CostumeDisplay costumeTempDisplay = JsonParse.GetInstance().GetCostumeDisplay(parts, CostumeTempData.ID);
			
			if(costumeTempDisplay == null)
			{
				continue;
			}
			
			costume_data += string.Format("{0}:{1}:{2},",
			                              CostumeTempData.ID,
			                              (int)parts,
			                              costumeTempDisplay.Version);
		}
		
		
		
		ModelManager modelMgr = ModelManager.GetInstance();
		
		// The reply comes back through DoneFun. RecvPaymentPacket therefore runs later, and it is
		// the only place that clears isSending.
		GameObject reqObj = new GameObject ("Request");
		Request req = reqObj.AddComponent<Request>();
		req.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
		req.JsonInsertString(costume_data, "products");
		req.DoneFun = RecvPaymentPacket;
		req.m_nCmd = Cmds.COSTUME_BUY;
		VirtualServer.GetPtr().PushPacket(req);
		
	}	
	
	/// <summary>
	/// On success, the user's money display is refreshed and a success box is shown that closes the
	/// popup when confirmed. Every selected part is then put on, including parts that were already
	/// owned, and the shop's inventory marks are updated. Any error other than OK shows the
	/// not-enough-money message and then closes the popup.
	/// </summary>
	void RecvPaymentPacket(JSONNode response, Errors error)
	{
		isSending = false;
		
		if( error == Errors.OK )
		{
			Sound.Play(SND.COSTUME_BUY_SND, false);
			
			UserMoneyUI.Instance.UpdateUserMoney();
			
			
			GameExtern.OkBox(Extern.GetMsg("PURCHASE_SUCCESS"), ClickClose);
			
			
			foreach( CostumeParts parts in System.Enum.GetValues(typeof(CostumeParts)))
			{
				CostumeStruct CostumeTempData = BeautyShopPopup.Instance.buyCostumeData[(int)parts];
				
				if(CostumeTempData != null)
				{
					ModelManager.GetInstance().GetCostumeData().PutOn(parts, CostumeTempData);
				}
			}
			
			
			BeautyShopPopup.Instance.UpdateInvenCheck();


			Dictionary <string, object>dic = new Dictionary<string, object>(); 
			dic.Clear();
			
			int count = 0;
			
			// This logging loop uses the same ownership filter as SetInfo, but it reads the owned
			// list after PutOn has run.
			foreach( CostumeParts parts in System.Enum.GetValues(typeof(CostumeParts)))
			{
				CostumeStruct CostumeTempData = BeautyShopPopup.Instance.buyCostumeData[(int)parts];
				
				if(CostumeTempData == null)
				{
					continue;
				}
				
				List< CostumeStruct > list_costume = ModelManager.GetInstance().GetCostumeData().GetPossess(parts);
				
				CostumeStruct inven_costume_struct = list_costume.Find(
					delegate (CostumeStruct item)
					{
					return item.ID.Equals(CostumeTempData.ID);
				}
				);
				
				if(inven_costume_struct != null)
				{
					continue;
				}
				
				
				CostumeDisplay costumeTempDisplay = JsonParse.GetInstance().GetCostumeDisplay(parts, CostumeTempData.ID);

				// Adds one key per part, named "ID_" plus the enum name (for example "ID_HAIR").
				// Count holds the number of ID entries added.
				dic.Add("ID_" + parts.ToString(), CostumeTempData.ID);
				count++;
			}
			dic.Add("Count" , count);

			FacebookSDKManager.Instance.LogEvent("BeautyShop Payment",dic);
			
		}
		else
		{
			Sound.Play(SND.LACK_SND, false);
			
			
			
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"), ClickClose);
		}
	}
	
	
	
	/// <summary>
	/// Sets the shop panel's sorting order back to 2 after Init lowered it to 0. The popup is
	/// removed from the popup manager before the close show starts, and the close show calls
	/// Release by name when it ends.
	/// </summary>
	void ClickClose()
	{
		if(isOpenShowing)
		{
			return;
		}
		BeautyShopPopup.Instance.mainPanel.sortingOrder = 2;
		
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, this.gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND, false);
	}
	
	/// <summary>
	/// The prefab instance is parented under UI Root, not under this GameObject, so it has to be
	/// destroyed on its own.
	/// </summary>
	void Release()
	{
		Destroy (objPrefab);
		Destroy (this.gameObject);
	}
	
	
}
