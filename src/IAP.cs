using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The store purchase that follows SHOP_INFO in the store popups (StoreDisplayPopup,
/// CheerUpShopPopup): the product goes to the store of the way the player pays (Google Play or the
/// App Store through UnityInAppPurchasingManager, the Facebook canvas through FacebookSDKManager,
/// WeChat Pay has no SDK here), and the store answers with Confirm, Cancel or Error. A paid receipt
/// goes to the server (SHOP_ANDROID / SHOP_IOS / SHOP_FACEBOOK / SHOP_WECHAT) and the popup's
/// callback gets the server's output; a purchase that ends unpaid gives the callback null. Either
/// way the popups' DoneBuy ends their wait.
/// </summary>
public class IAP : MonoBehaviour
{
	private static IAP _instance = null;

	InappShopV3 m_Shop = null;
	string m_ProductID = string.Empty;
	IapFunc m_Func = null;
	Cmds m_ShopCmd = Cmds.SHOP_ANDROID;
	bool m_bClose = true;

	public static IAP Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(IAP)) as IAP;
				if (!_instance)
				{
					GameObject obj = new GameObject("IAP");
					_instance = obj.AddComponent(typeof(IAP)) as IAP;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	// The name UnityInAppPurchasingManager reports through.
	public static IAP GetPtr()
	{
		return Instance;
	}

	public static bool IsCreatedInstance()
	{
		return _instance != null;
	}

	/// <summary>
	/// True when no purchase is running (the store popup may close).
	/// </summary>
	public bool IsClose()
	{
		return m_bClose;
	}

	public void Purchase(InappShopV3 shop, string productID, IapFunc func)
	{
		m_Shop = shop;
		m_ProductID = productID;
		m_Func = func;
		m_bClose = false;

		MARKET market = Extern.GetMarket();
		if (Network.Instance.GetAndroidPaymentType() == ANDROID_PAYMENT_TYPE.WECHAT)
		{
			m_ShopCmd = Cmds.SHOP_WECHAT;
			Error(string.Empty);
		}
		else if (market == MARKET.FACEBOOK)
		{
			m_ShopCmd = Cmds.SHOP_FACEBOOK;
			FacebookSDKManager.Instance.CanvasPurchase(this, productID, string.Empty);
		}
		else
		{
			market = (market == MARKET.IOS) ? MARKET.IOS : MARKET.ANDROID;
			m_ShopCmd = (market == MARKET.IOS) ? Cmds.SHOP_IOS : Cmds.SHOP_ANDROID;

			UnityInAppPurchasingManager store = UnityInAppPurchasingManager.Instance;
			if (!store.IsInitialized())
				store.InitializePurchasing(GetProductList(productID), market);
			store.BuyProductID(productID);
		}
	}

	/// <summary>
	/// The store takes its catalogue once: every product of the store tabs, and the one bought now.
	/// </summary>
	List<string> GetProductList(string productID)
	{
		List<string> ids = new List<string>();
		JsonParse data = JsonParse.Instance;
		List<InappShopV3>[] tabs = { data.GetGemShopDisplayV3(), data.GetConyShopDisplayV3(), data.GetTiaraShopDisplayV3(), data.GetPackageShopDisplayV3(), data.GetEventShopDisplayV3() };
		foreach (List<InappShopV3> tab in tabs)
			foreach (InappShopV3 shop in tab)
				if (!ids.Contains(shop.Product_id))
					ids.Add(shop.Product_id);
		if (!ids.Contains(productID))
			ids.Add(productID);
		return ids;
	}

	/// <summary>
	/// The store was paid: the receipt goes to the server, which gives the goods.
	/// </summary>
	public void Confirm(string receipt)
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_ProductID, "product_id");
		req.JsonInsertString(m_Shop != null ? m_Shop.EventID : string.Empty, "event_id");
		req.JsonInsertString(receipt, "receipt");
		req.DoneFun = RecvShopPacket;
		req.m_nCmd = m_ShopCmd;
		VirtualServer.Instance.PushPacket(req);
	}

	void RecvShopPacket(JSONNode response, Errors error)
	{
		if (error == Errors.NO_ERROR)
			End(response);
		else
			Error(string.Empty);
	}

	// The player closed the store's dialog: no message.
	public void Cancel(string msg)
	{
		End(null);
	}

	public void Error(string msg)
	{
		End(null);
		GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
	}

	void End(JSONNode result)
	{
		IapFunc func = m_Func;
		m_Func = null;
		m_bClose = true;

		if (func != null)
			func(result);

		if (StoreDisplayPopup.IsCreatedInstance())
			StoreDisplayPopup.Instance.DoneBuy();
		if (CheerUpShopPopup.IsCreatedInstance())
			CheerUpShopPopup.Instance.DoneBuy();
	}
}
