/*
 * Shows a promotional in-app purchase offer and runs its purchase. Init stores the shop type and
 * an optional finish callback, then loads two asset bundles one after the other; LoadDoneShopUI
 * picks the offer data for that type, and CreatePopup builds the offer UI from a bundle prefab.
 * Buying goes ClickBuy, SendPayloadPacket, RecvPayloadPacket, then the IAP purchase reporting back
 * to SuccessBuy. _IsWaitServerResponse is held true across these steps so close and buy clicks are
 * ignored meanwhile, and Release tears everything down once, guarded by m_bDestory.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class CheerUpShopPopup : MonoBehaviour
{
    /// <summary>
    /// Instantiated offer UI, separate from this component's own GameObject; Release destroys both.
    /// </summary>
    private GameObject objPrefab;
    private InappShopV3 m_CurShop = null;
    private PurchasingPopup m_PurchasingPopup = null;
    /// <summary>
    /// True while a shop request or store purchase is in flight; ClickClose, ClickBuy and
    /// SendPayloadPacket all return early while it is set.
    /// </summary>
    private bool _IsWaitServerResponse = false;
    private UIButton m_BuyBtn = null;

    private E_CONDITION_SHOP m_shopType = E_CONDITION_SHOP.CHEER_UP_AND_NICE;
    /// <summary>
    /// Set only after a successful purchase, so DoneBuy does not bring the buy button back.
    /// </summary>
    private bool m_SuccessBuy = false;
    /// <summary>
    /// Makes Release run its teardown at most once, since it can be reached both from a close click
    /// and from the delayed Invoke after a purchase.
    /// </summary>
    private bool m_bDestory = false;

    private System.Action m_buyEndCallBack = null;

    private static CheerUpShopPopup _instance = null;
    /// <summary>
    /// Returns the component already in the scene if there is one, otherwise creates a new
    /// GameObject named CheerUpShopPopup to host it.
    /// </summary>
    public static CheerUpShopPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(CheerUpShopPopup)) as CheerUpShopPopup;
                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "CheerUpShopPopup";
                    _instance = obj.AddComponent(typeof(CheerUpShopPopup)) as CheerUpShopPopup;
                }
            }
            return _instance;
        }
    }

    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }

        return true;
    }

    void OnDestroy()
    {
        // Clearing the static field lets Instance and IsCreatedInstance see that no popup exists
        // after this one is destroyed.
        _instance = null;
        objPrefab = null;
    }

    public void Init(E_CONDITION_SHOP type, System.Action buyEndCallBack = null)
    {
        this.m_buyEndCallBack = buyEndCallBack;

        m_shopType = type;
        // The cheerupshop bundle is loaded first and moneyshop second; CreatePopup takes the offer
        // prefab from the first, and the purchasing overlay comes from the second.
        LoadMyAssetBundle.Instance.Load("cheerupshop", () => { LoadDone(); }, true);
    }

    private void LoadDone()
    {
        LoadMyAssetBundle.Instance.Load("moneyshop", () => { LoadDoneShopUI(); }, true);
    }

    private void LoadDoneShopUI()
    {
        // Each type reads its offer from a different source; a type not listed here leaves
        // m_CurShop unchanged.
        switch (m_shopType)
        {
            case E_CONDITION_SHOP.CHEER_UP_AND_NICE:
                {
                    this.m_CurShop = GameExtern.Instance.SpecialPromotion;
                    break;
                }
            case E_CONDITION_SHOP.SEASON:
                {
                    this.m_CurShop = JsonParse.Instance.GetSeasonShopInappShopV3();
                    break;
                }
            case E_CONDITION_SHOP.WELCOME:
                {
                    this.m_CurShop = JsonParse.Instance.GetWelcomeShopInappShopV3();
                    break;
                }
            case E_CONDITION_SHOP.COMEBACK:
                {
                    this.m_CurShop = JsonParse.Instance.GetComeBackInappShopV3();
                    break;
                }
        }

        // The popup manager is cleared before this popup is added.
        PopupUIManager.Instance.Clear();
        PopupUIManager.Instance.AddPopup(gameObject);

        CreatePopup();
    }

    void CreatePopup()
    {
        string prodct_id = m_CurShop.Product_id;

        if (prodct_id.Contains("CPD"))
        {
            prodct_id = prodct_id.Remove(0);
        }

        // The offer prefab inside the cheerupshop bundle is looked up by the product id.
        objPrefab = Instantiate(MyAssetBundle.LoadPrefab("cheerupshop", prodct_id)) as GameObject;

        InappShopV3_Product product = m_CurShop.GetProduct();

        // Labels are filled by matching their names in the prefab; labels with other names only
        // get the font.
        UILabel[] texts = objPrefab.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].trueTypeFont = Config.Instance.FONT;
            if (texts[i].name.Equals("Msg_title"))
            {
                texts[i].text = m_CurShop.Name;
            }
            else if (texts[i].name.Equals("Label_ment"))
            {
                // When the label's parent carries SetTextIconCenter, the description goes through
                // it instead of being set on the label directly.
                SetTextIconCenter iconCenter = texts[i].transform.parent.gameObject.GetComponent<SetTextIconCenter>();
                if (iconCenter != null)
                {
                    iconCenter.SetText(m_CurShop.Description1);
                }
                else
                {
                    texts[i].text = m_CurShop.Description1;
                }
            }
            else if (texts[i].name.Equals("Label_ment_2"))
            {
                texts[i].text = Extern.GetMsg("SALE_CANCEL_INFO");
                texts[i].gameObject.SetActive(false);
            }
            else if (texts[i].name.Equals("Label_Price"))
            {
                texts[i].text = product.GetDisplayPrice();
            }
            else if (texts[i].name.Equals("Label_Free_msg"))
            {
                texts[i].text = Extern.GetMsg("SHOP_TEXT7");
            }
            else if (texts[i].name.Equals("Label_reward_count_0"))
            {
                texts[i].text = Extern.GetByTheThousands(product.GemCount);
            }
            else if (texts[i].name.Equals("Label_reward_count_1"))
            {
                texts[i].text = Extern.GetByTheThousands(product.ConyCount);
            }
            else if (texts[i].name.Equals("Label_reward_count_2"))
            {
                texts[i].text = Extern.GetByTheThousands(product.TiaraCount);
            }
            else if (texts[i].name.Equals("Label_reward_count_3"))
            {
                // Energy time is shown in whole hours from 60 upward, truncated by integer
                // division, so 90 shows 1h and 45 shows 45m.
                if (product.EnergyTime >= 60)
                {
                    texts[i].text = (product.EnergyTime / 60).ToString() + "[EDC848]h[-]";
                }
                else {
                    texts[i].text = (product.EnergyTime % 60).ToString() + "[EDC848]m[-]";
                }
            }
            else if (texts[i].name.Equals("Label_ment_3"))
            {
                texts[i].text = m_CurShop.Description2;
            }
        }

        GameObject rootObj = GameObject.Find("UI Root");
        objPrefab.transform.parent = rootObj.transform;
        objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Only buttons named CloseBtn and BuyBtn are wired; m_BuyBtn is kept so the purchase flow
        // can hide and re-show it.
        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name.Equals("CloseBtn"))
            {
                buttons[i].onClick.Add(new EventDelegate(ClickCloseWithXButton));
            }

            if (buttons[i].name.Equals("BuyBtn"))
            {
                m_BuyBtn = buttons[i];
                buttons[i].onClick.Add(new EventDelegate(ClickBuy));
            }
        }

        Transform particle = objPrefab.transform.Find("SnowEffect2");
        if (particle != null)
        {
            MyAssetBundle.ChangeShader(particle.gameObject);
        }
    }

    private void ClickCloseWithXButton()
    {
        // Only the CHEER_UP_AND_NICE offer asks for confirmation before closing, with ClickClose
        // as the confirm callback; other types close at once.
        if (m_shopType == E_CONDITION_SHOP.CHEER_UP_AND_NICE)
        {
            GameExtern.ConfirmBox(Extern.GetMsg("CHEERUP_SALE2"), new PopupCallBackFunc(ClickClose));
        }
        else
        {
            ClickClose();
        }
    }

    private void ClickClose()
    {
        if (_IsWaitServerResponse)
        {
            return;
        }
        Release();
    }

    /// <summary>
    /// Clears GameExtern's SpecialPromotion whatever the shop type, unregisters from the popup
    /// manager, lets CircleManager check its upgrade popup if it exists, then destroys the offer UI
    /// and this object.
    /// </summary>
    private void Release()
    {
        if (m_bDestory == true)
        {
            return;
        }

        m_bDestory = true;

        if (GameExtern.Instance != null)
            GameExtern.Instance.SpecialPromotion = null;

        if (PopupUIManager.Instance != null)
            PopupUIManager.Instance.RemoveObject(gameObject);

        if (CircleManager.IsCreatedInstance())
        {
            CircleManager.Instance.CheckUpgradePopup();
        }
        Destroy(objPrefab);
        Destroy(gameObject);
    }

    private void ClickBuy()
    {
        if (_IsWaitServerResponse)
        {
            return;
        }

        SendPayloadPacket();
    }

    public void SuccessBuy(SimpleJSON.JSONNode json)
    {
        // The overlay is removed first in every case; a null json returns without touching the
        // wait flag, which DoneBuy clears. Any result other than NO_ERROR counts as a failure.
        DeletePurchasingPopup();

        if (json == null)
            return;

        Errors result = (Errors)json["result"].AsInt;

        if (result != Errors.NO_ERROR)
        {
            GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
        }
        else
        {
            Sound.Play(SND.ITEM_BUY_SND, false, false);
            UserMoneyUI.Instance.UpdateUserMoney(true);
            DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Clear();
            parameters.Add("Current Theme", GameExtern.Instance.GetAreaString());
            GameLog.Instance.LogEvent("CheerUp Store Buy", parameters);

            // The popup closes one second later through Invoke, while the finish callback runs
            // right away.
            m_SuccessBuy = true;
            Invoke("Release", 1f);

            if (this.m_buyEndCallBack != null)
                this.m_buyEndCallBack();
        }
    }

    public void DoneBuy()
    {
        // Ends the wait state after a purchase attempt and, unless the purchase succeeded, shows
        // the buy button that RecvPayloadPacket hid.
        if (m_SuccessBuy == false)
        {
            m_BuyBtn.gameObject.SetActive(true);
        }

        _IsWaitServerResponse = false;
    }

    void SendPayloadPacket()
    {
        if (_IsWaitServerResponse)
        {
            return;
        }

        Cmds cmd = Cmds.SHOP_INFO;
        // Global payments pass, WeChat payments require the app to be installed, and every other
        // payment type is refused; refusals return before the wait flag is set, so the user can
        // still close or retry.
        switch (Network.Instance.GetAndroidPaymentType())
        {
            case ANDROID_PAYMENT_TYPE.GLOBAL:
                break;
            case ANDROID_PAYMENT_TYPE.WECHAT:
                if (SingletonObject<WechatManager>.Instance.IsWechatInstalled() == false)
                {
                    GameExtern.OkBox(Extern.GetMsg("INSTALL_WECHAT"));
                    return;
                }
                break;
            default:
                GameExtern.OkBox(Extern.GetMsg("WECHAT_PAY_FAIL"));
                return;
        }

        // The flag is set before the request is pushed, so repeated buy clicks while waiting are
        // dropped.
        _IsWaitServerResponse = true;

        CreatePurchasingPopup();

        Sound.Play(SND.SELECT_BT_SND, false, false);

        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");

        req.JsonInsertString(m_CurShop.Product_id, "product_id");
        req.JsonInsertInt((int)Extern.GetMarket(), "market");
        req.JsonInsertString(m_CurShop.EventID, "event_id");

        // The server reply is handled in RecvPayloadPacket.
        req.DoneFun = RecvPayloadPacket;
        req.m_nCmd = cmd;

        VirtualServer.Instance.PushPacket(req);

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Clear();
        parameters.Add("Purchase ItemID", m_CurShop.Product_id);
        GameLog.Instance.LogEvent("Purchase Try", parameters);
    }

    void RecvPayloadPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // The flag and overlay from SendPayloadPacket are cleared first; only the success case
        // sets them again, so after an error the popup can be closed or the buy retried.
        _IsWaitServerResponse = false;

        DeletePurchasingPopup();

        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    _IsWaitServerResponse = true;

                    CreatePurchasingPopup();

                    // The store purchase uses the product id returned by the server, not the one
                    // sent in the request.
                    string product_id = response["product_id"].Value;

                    // The buy button stays hidden until DoneBuy runs without a successful
                    // purchase.
                    m_BuyBtn.gameObject.SetActive(false);
                    IAP.Instance.Purchase(m_CurShop, product_id, new IapFunc(SuccessBuy));
                }
                break;
            case Errors.ALREADY_BUY:
                GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"));
                break;
            default:
                GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
                break;
        }
    }

    private void CreatePurchasingPopup()
    {
        GameObject obj = Instantiate(MyAssetBundle.LoadPrefab("moneyshop", "Purchasing")) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        PurchasingPopup popup = obj.AddComponent<PurchasingPopup>();
        this.m_PurchasingPopup = popup;
        popup.Init();
    }

    private void DeletePurchasingPopup()
    {
        // Does nothing when no overlay exists, so every response path can call it.
        if (m_PurchasingPopup != null)
        {
            m_PurchasingPopup.Release();
            this.m_PurchasingPopup = null;
        }
    }

    /// <summary>
    /// Sends a SHOP_TESTER request with a payment code. On success RecvBuyTestPacket runs the
    /// finish callback, refreshes money, shows a toast and closes through ClickClose, which
    /// proceeds because the wait flag is cleared first.
    /// </summary>
    void SendBuyTestPacket(string paymentcode)
    {
        ModelManager model = ModelManager.Instance;

        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(model.GetSessionKey(), "session_key");
        req.JsonInsertString(paymentcode, "paymentcode");

        req.DoneFun = RecvBuyTestPacket;
        req.m_nCmd = Cmds.SHOP_TESTER;

        VirtualServer.Instance.PushPacket(req);
    }

    void RecvBuyTestPacket(SimpleJSON.JSONNode response, Errors error)
    {
        DeletePurchasingPopup();

        _IsWaitServerResponse = false;

        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    if (m_buyEndCallBack != null)
                        m_buyEndCallBack();

                    UserMoneyUI.Instance.UpdateUserMoney(true);
                    DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));
                    ClickClose();
                }
                break;
            default:
                GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
                break;
        }
    }
    
}
