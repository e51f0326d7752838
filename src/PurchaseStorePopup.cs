/*
 * Shows an in-app store popup with a gem tab and a coin tab, each filling five product cells, and
 * runs a purchase for a tapped cell. Init loads both product lists, builds the prefab under the UI
 * root, selects a tab and starts an open animation, and EndOpen then lets clicks through by
 * clearing isOpenShowing. ClickBuy sets isBuySending and shows a purchasing overlay, then
 * SendPayloadPacket asks the server for a payload and records the store code for the current
 * market. RecvPayloadPacket hands that payload to the store purchase, and SuccessBuy reports the
 * result. ClickClose animates the popup out, and Release destroys both the prefab and this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Purchasing;

public class PurchaseStorePopup : MonoBehaviour
{

	static PurchaseStorePopup _instance = null;
	public static PurchaseStorePopup Instance{
		get{
			// The Unity null check also treats a destroyed instance as missing, so a new one is
			// found or created after Release.
			if(!_instance){
				_instance = FindObjectOfType(typeof (PurchaseStorePopup)) as PurchaseStorePopup;
				if(!_instance) {
					GameObject go = new GameObject();
					go.name ="PurchaseStorePopup";
					_instance = go.AddComponent(typeof(PurchaseStorePopup)) as PurchaseStorePopup;
				}
			}
			return _instance;
		}
	}
	
	GameObject objPrefab = null;
	UIButton btnGemTap = null;
	UIButton btnCoinTap = null;
	UIWidget widgetBg = null;
	/// <summary>
	/// Cells are indexed by the number in their name, so a sprite named "Cell_3" is stored at index
	/// 3; the array holds indexes 0 to 4.
	/// </summary>
	UI2DSprite[] spriteCell = new UI2DSprite[5];

	List<InappShop> cellGemList = null;
	List<InappShop> cellCoinList = null;
	Dictionary<string,object> logParams = new Dictionary<string,object>();

	bool isGemTap = false;
	bool isBuySending = false;
	bool isOpenShowing = false;

	public void Init(bool IsGemTap){
		isOpenShowing = true;
		PopupUIManager.Instance.AddPopup (this.gameObject);
		
		// The lists must be loaded and the cells created before a tab is chosen, because
		// ClickGemTap and ClickCoinTap call InitCellInfo, which reads both.
		SetGemData ();
		SetCoinData ();
		CreatePopup ();
		
		if (IsGemTap) {
			ClickGemTap();
		} else {
			ClickCoinTap();
		}
		
		//open effect
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget> ();
		foreach (UIWidget widget in widgets) {
			// Only the first widget named "Bg" is animated, and ClickClose later uses widgetBg
			// from here.
			if(widget.name.Equals("Bg"))
			{
				widgetBg = widget;
				// "EndOpen" is passed by name as the callback run when the open animation ends.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
				break;
			}
		}
		
		FacebookSDKManager.Instance.LogScene ("Scene", "Shop");
		Sound.Play(SND.MAIL_SND, false);
	}


	private void EndOpen(){
		isOpenShowing = false;
		UIPanel panel = objPrefab.GetComponent<UIPanel> ();
		// Raises the money UI 5 above the popup panel's depth so it draws on top, and disables its
		// buttons while the store is open.
		UserMoneyUI.Instance.ChangeDepth (panel.depth + 5);
		UserMoneyUI.Instance.EnableButton(false);
	}

	InAppPurchaseInfo m_InAppPurchaseInfo = null;
	PurchasingPopup m_PurchasingPopup;
	private void CreatePopup()
	{
		objPrefab = Instantiate (Resources.Load ("Over100/UI/PurchaseStorePopup")) as GameObject;
		GameObject root = GameObject.Find ("UI Root");
		// The prefab is a separate object parented under "UI Root", which is why Release destroys
		// it on its own.
		objPrefab.transform.parent = root.transform;
		objPrefab.transform.localScale = new Vector3 (1, 1, 1);
		
		//btn
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton> ();
		foreach (UIButton btn in btns) {
			if(btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
			else if(btn.name.Equals("GemTapBtn"))
			{
				btnGemTap = btn;
			}
			else if(btn.name.Equals("CoinTapBtn"))
			{
				btnCoinTap = btn;
			}
			else if(btn.name.Contains("Cell_"))
			{
				// Each cell button is bound by method name with its own GameObject as the
				// parameter, so ClickBuy can read the cell index from that object's name.
				EventDelegate temp = new EventDelegate(this, "ClickBuy");
				temp.parameters[0] = new EventDelegate.Parameter();
				temp.parameters[0].obj = btn.gameObject;
				temp.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(btn.onClick, temp);
			}
		}
		
		// These calls need both tab buttons to have been found in the prefab above.
		btnGemTap.onClick.Add(new EventDelegate(ClickGemTap));
		btnCoinTap.onClick.Add(new EventDelegate(ClickCoinTap));


		UI2DSprite[] sprites = objPrefab.GetComponentsInChildren<UI2DSprite> ();
		foreach (UI2DSprite sprite in sprites) {
			if(sprite.name.Contains("Cell_"))
			{
				// The name suffix must be a whole number; for example "Cell_2" gives 2, and any
				// other suffix makes Convert.ToInt32 throw.
				int num = Convert.ToInt32(sprite.name.Replace("Cell_", string.Empty));
				spriteCell[num] = sprite;
			}
		}
	}
	
	private void InitCellInfo(){
		
		List<InappShop> list;
		if (isGemTap) {
			list = cellGemList;
		} else {
			list = cellCoinList;
		}
		
		// All five cells are filled from the active tab's list, so that list needs at least five
		// entries.
		for (int i = 0; i < 5; ++i) {
			InappShop info = list[i];
			UI2DSprite sprite = spriteCell[i];
			
			//Label
			UILabel[] labels = sprite.gameObject.GetComponentsInChildren<UILabel> ();
			foreach (UILabel label in labels) {
				if (label.name.Equals ("Name")) {
					label.trueTypeFont = Config.GetPtr().FONT;
					label.text = info.Name;
				} 
				else if (label.name.Equals ("Name_back")) {
					label.trueTypeFont = Config.GetPtr().FONT;
					label.text = info.Name;
				} 
				else if (label.name.Equals ("Price")) {
					label.trueTypeFont = Config.GetPtr().FONT;
					label.text = ("$" + info.SpcialPrice);
				} 
			}
			
			//Sprite
			UISprite[] sprites = sprite.GetComponentsInChildren<UISprite> (true);
			foreach (UISprite spr in sprites) {
				if (spr.name.Equals ("Icon")) {
					if (isGemTap) {
						// The icon name is a tab prefix plus info.Icon; for example, an Icon of
						// "3" gives "zem_3" on the gem tab and "money_3" on the coin tab.
						spr.spriteName = ("zem_" + info.Icon);
					} else {
						spr.spriteName = ("money_" + info.Icon);
					}
				} else if (spr.name.Equals ("Bonus")) {
					// The bonus badge is shown only when the offer has a bonus. Inactive sprites are
					// included above so a hidden badge can be shown again.
					spr.gameObject.SetActive (info.BonusCount != 0);
				} 
			}
		}
	}

	private void SetGemData(){
		cellGemList = Extern.m_JsonParse.GetGemShopDisplay();
	}
	
	private void SetCoinData(){
		 cellCoinList = Extern.m_JsonParse.GetCoinShopDisplay();
	}
	
	private void ClickGemTap(){
		// The selected tab uses its "_1" sprite and the other tab its "_2" sprite.
		btnGemTap.normalSprite = ("store_tab2_1");
		btnCoinTap.normalSprite = ("store_tab1_2");
		isGemTap = true;
		InitCellInfo ();
	}
	
	private void ClickCoinTap(){
		btnGemTap.normalSprite = ("store_tab2_2");
		btnCoinTap.normalSprite = ("store_tab1_1");
		isGemTap = false;
		InitCellInfo ();
	}
	
	private void ClickBuy(GameObject cellObj)
	{
		// Taps are ignored during the open animation, while a purchase is in flight, or if the
		// purchasing manager is not yet initialized.
		if (isOpenShowing)
			return;
		
		if (isBuySending)
			return;

		if(UnityInAppPurchasingManager.Instance.IsInitialized()==false)
		{
			GameExtern.OkBox ("Please retry purchasing", null);
			return;
		}
		
		string cellTag = cellObj.gameObject.name.Replace ("Cell_", string.Empty);
		int cellNum = Convert.ToInt32(cellTag);
		
		InappShop info = null;

		if (isGemTap) {
			// The cell's index chooses the entry from the active tab's list, the same index
			// InitCellInfo used to draw that cell.
			info = cellGemList [cellNum];
		} else {
			info = cellCoinList [cellNum];
		}
		
		// Set before the request so that more taps are dropped until a reply clears it.
		isBuySending = true;
		
		CreatePurchasingPopup ();
		SendPayloadPacket (info);
	}
	
	private void SendPayloadPacket(InappShop Info){
		Sound.Play (SND.SELECT_BT_SND, false);
		
		ModelManager modelMgr = ModelManager.GetInstance ();
		Request request = new GameObject ("Request").AddComponent<Request> ();
		request.JsonInsertString(modelMgr.GetSessionKey(),"session_key");
		request.JsonInsertString(Info.ProductId, "product_id");
		request.JsonInsertString(Info.Version, "version");
		request.JsonInsertInt((int)Extern.GetMarket(), "market");	
		request.DoneFun = new DoneFunc(RecvPayloadPacket);
		request.m_nCmd = Cmds.SHOP_INFO;
		
		
		// The reply arrives in RecvPayloadPacket, which uses the m_InAppPurchaseInfo filled in
		// below.
		VirtualServer.GetPtr().PushPacket(request);
		
		if (m_InAppPurchaseInfo != null) {
			m_InAppPurchaseInfo = null;
		}
		
		m_InAppPurchaseInfo = new InAppPurchaseInfo();
		m_InAppPurchaseInfo.m_Type = Info.Money;
		// Only these three markets set m_Code; for any other value it keeps its default.
		switch(Extern.GetMarket())
		{
		case MARKET.ANDROID:
			m_InAppPurchaseInfo.m_Code = Info.PlayStore;
			break;
		case MARKET.IOS:
			m_InAppPurchaseInfo.m_Code = Info.AppStore;
			break;
		case MARKET.FACEBOOK:
			m_InAppPurchaseInfo.m_Code = Info.FacebookStore;
			break;
		} 
		
		
		
		logParams.Clear ();
		logParams.Add ("Purchase ItemType", Info.Money.ToString());
		logParams.Add ("Purchase ItemID", Info.ProductId);
		FacebookSDKManager.Instance.LogEvent ("Purchase Try", logParams);
	}
	
	private void RecvPayloadPacket(SimpleJSON.JSONNode response, Errors error){
		
		// The busy flag and overlay are cleared first; on success both are set up again for the
		// store purchase. On an error the popup is removed and no message is shown.
		isBuySending = false;
		DeletePurchasingPopup ();
		
		if (error == Errors.SUCCESS) {
			isBuySending = true;
			
			CreatePurchasingPopup ();
			
			// The server's payload is stored with the product code so the store purchase can send
			// both.
			m_InAppPurchaseInfo.m_PayLoad = response["payload"].Value;

			IAP.GetPtr().Purchase(m_InAppPurchaseInfo.m_Code, m_InAppPurchaseInfo.m_PayLoad, m_InAppPurchaseInfo.m_Type, new IapFunc(SuccessBuy));
			
		}
	}
	
	public void SuccessBuy(SimpleJSON.JSONNode json)
	{
		isBuySending = false;
		DeletePurchasingPopup ();

		// A null json ends the purchase with the overlay removed and no message shown.
		if (json == null)
			return;

		// The outcome comes from the "result" field cast to Errors, not from a transport error
		// argument.
		Errors result = (Errors)json ["result"].AsInt;

		if (result == Errors.SUCCESS) {
			Sound.Play (SND.ITEM_BUY_SND, false);
			UserMoneyUI.Instance.UpdateUserMoney ();
			
			GameExtern.OkBox (Extern.GetMsg ("PURCHASE_SUCCESS"), null);
			
			logParams.Clear ();
			logParams.Add ("Purchase ItemType", m_InAppPurchaseInfo.m_Type.ToString());
			// The success event logs the store code in m_Code, while the try event logged
			// ProductId.
			logParams.Add ("Purchase ItemID", m_InAppPurchaseInfo.m_Code);
			FacebookSDKManager.Instance.LogEvent ("Purchase Success", logParams);
		}
		else
			GameExtern.OkBox (Extern.GetMsg ("PURCHASE_FAIL"), null);
	}

	private void ClickClose(){
		
		if (isOpenShowing)
			return;

		// The money UI's depth and buttons are restored before the close animation, whose
		// "Release" callback then destroys the objects.
		UserMoneyUI.Instance.ResetDepth();
		UserMoneyUI.Instance.EnableButton(true);
		PopupUIManager.Instance.RemoveObject (gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge (widgetBg.gameObject, gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND, false);
	}
	
	private void Release(){
		Destroy (objPrefab);
		Destroy (gameObject);
	}

	private void CreatePurchasingPopup(){
		GameObject obj = Instantiate (Resources.Load ("Over100/UI/Purchasing")) as GameObject;
		m_PurchasingPopup = obj.AddComponent<PurchasingPopup> ();
		m_PurchasingPopup.Init ();
	}
	
	private void DeletePurchasingPopup(){
		// An overlay must already exist from CreatePurchasingPopup, since m_PurchasingPopup is
		// used without a null check.
		m_PurchasingPopup.Release ();
		m_PurchasingPopup = null;
	}
	
	/// <summary>
	/// Sends the payload with the SHOP_TESTER command; its reply clears the busy state in
	/// RecvBuyTestPacket.
	/// </summary>
	private void SendBuyTestPacket(string payload)
	{
		ModelManager modelMgr = ModelManager.GetInstance ();
		Request request = new GameObject ("Request").AddComponent<Request> ();
		request.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
		request.JsonInsertString(payload, "payload");
		request.DoneFun = new DoneFunc(RecvBuyTestPacket);
		request.m_nCmd = Cmds.SHOP_TESTER;
		
		VirtualServer.GetPtr().PushPacket(request);
	}
	
	private void RecvBuyTestPacket(SimpleJSON.JSONNode response, Errors error){
		
		isBuySending = false;
		DeletePurchasingPopup ();

		// Unlike SuccessBuy, success here depends only on the error code passed to the callback.
		if (error != Errors.SUCCESS) {
			GameExtern.OkBox (Extern.GetMsg ("PURCHASE_FAIL"), null);
		} else {
			UserMoneyUI.Instance.UpdateUserMoney ();
			
			GameExtern.OkBox (Extern.GetMsg ("PURCHASE_SUCCESS"), null);
		}
	}
}
