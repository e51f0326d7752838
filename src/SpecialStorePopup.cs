using UnityEngine;
using SimpleJSON;

/// <summary>
/// Special store of the stage map (StageMenuUI's special button): the current area's starter
/// package, the shop display entry kept per area (shop_display "4",
/// JsonParse.GetStarterShopDisplayV3) that nothing else in the game shows. The slot shows its
/// name, text and price; Buy asks the server for the product (SHOP_INFO) and pays it through IAP,
/// like the store's slots. With no package for the area the popup shows no slot. The popup is the
/// "SpecialStorePopup" prefab of the "moneyshop" bundle.
/// </summary>
public class SpecialStorePopup : MonoBehaviour
{
	private static SpecialStorePopup _instance = null;

	public static SpecialStorePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(SpecialStorePopup)) as SpecialStorePopup;
				if (!_instance)
				{
					GameObject obj = new GameObject("SpecialStorePopup");
					_instance = obj.AddComponent(typeof(SpecialStorePopup)) as SpecialStorePopup;
				}
			}
			return _instance;
		}
	}

	GameObject objPrefab = null;
	InappShopV3 m_Shop = null;
	UIButton m_btnBuy = null;
	bool m_bWait = false;

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	public void Init()
	{
		// A second tap while the store is open does nothing.
		if (objPrefab != null)
			return;

		m_Shop = JsonParse.Instance.GetStarterShopDisplayV3(GameExtern.Instance.AreaItem);
		LoadMyAssetBundle.Instance.Load("moneyshop", CreatePopup, true);
	}

	void CreatePopup()
	{
		PopupUIManager.Instance.AddPopup(gameObject);

		objPrefab = Instantiate(MyAssetBundle.LoadPrefab("moneyshop", "SpecialStorePopup")) as GameObject;
		MyAssetBundle.ChangeShader(objPrefab);
		objPrefab.transform.parent = GameObject.Find("UI Root").transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UILabel title = objPrefab.transform.Find("Back/Label_Title").gameObject.GetComponent<UILabel>();
		title.trueTypeFont = Config.Instance.FONT;
		title.text = Extern.GetMsg("STAGE_SCREEN_TEXT9");

		Transform slot = objPrefab.transform.Find("Back/Slot");
		if (m_Shop == null)
		{
			slot.gameObject.SetActive(false);
		}
		else
		{
			SetLabel(slot, "Label_Name", m_Shop.Name);
			SetLabel(slot, "Label_Desc", m_Shop.Description1);
			InappShopV3_Product product = m_Shop.GetProduct();
			SetLabel(slot, "Label_Price", product != null ? product.GetDisplayPrice() : string.Empty);

			m_btnBuy = slot.Find("BuyBtn").gameObject.GetComponent<UIButton>();
			m_btnBuy.onClick.Add(new EventDelegate(ClickBuy));
		}

		UIButton btnClose = objPrefab.transform.Find("Back/CloseBtn").gameObject.GetComponent<UIButton>();
		btnClose.onClick.Add(new EventDelegate(ClickClose));

		PopupUIManager.Instance.StartOpenShow_GrowEdge(objPrefab.transform.Find("Back").gameObject);
		Sound.Play(SND.MAIL_SND);
	}

	static void SetLabel(Transform parent, string name, string text)
	{
		UILabel label = parent.Find(name).gameObject.GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = text;
	}

	void ClickBuy()
	{
		if (m_bWait)
			return;
		m_bWait = true;
		Sound.Play(SND.SELECT_BT_SND);

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_Shop.Product_id, "product_id");
		req.JsonInsertInt((int)Extern.GetMarket(), "market");
		req.JsonInsertString(m_Shop.EventID, "event_id");
		req.DoneFun = RecvPayloadPacket;
		req.m_nCmd = Cmds.SHOP_INFO;
		VirtualServer.Instance.PushPacket(req);
	}

	void RecvPayloadPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
			case Errors.NO_ERROR:
				IAP.Instance.Purchase(m_Shop, response["product_id"].Value, SuccessBuy);
				break;
			case Errors.ALREADY_BUY:
				m_bWait = false;
				GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"));
				break;
			default:
				m_bWait = false;
				GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
				break;
		}
	}

	// IAP's answer: null when nothing was paid (IAP has said why).
	void SuccessBuy(JSONNode json)
	{
		m_bWait = false;
		if (json == null)
			return;

		Sound.Play(SND.ITEM_BUY_SND);
		UserMoneyUI.Instance.UpdateUserMoney(true);
		DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));
		m_btnBuy.gameObject.SetActive(false);
	}

	void ClickClose()
	{
		if (m_bWait)
			return;
		Sound.Play(SND.SELECT_BT_SND);
		PopupUIManager.Instance.RemoveObject(gameObject);
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
