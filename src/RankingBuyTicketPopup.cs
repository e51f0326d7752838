/*
 * Runs the popup for buying ranking tickets with coins or gems. GetClass builds the popup from the
 * "ranking" asset bundle on first use. Awake then fills three buy slots from the product shop list
 * and colors prices the user can't afford in red. A buy goes through a confirm box and a balance
 * check, then sends one request at a time. A reply refreshes the money UI and the price colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingBuyTicketPopup : MonoBehaviour
{
	private static RankingBuyTicketPopup _instance = null;
    /// <summary>
    /// The instance is loaded from the asset bundle and placed at the origin of "UI Root". Awake
    /// runs during Instantiate, so _instance is already set when GetComponent assigns it again.
    /// </summary>
    public static RankingBuyTicketPopup GetClass()
    {
        if (_instance == null)
        {
            //원본 자원 로딩.
            GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingBuyTicketPopup");

            //인스턴스화
            GameObject go = GameObject.Instantiate<GameObject>(prefab);
            _instance = go.GetComponent<RankingBuyTicketPopup>();
            GameObject container = GameObject.Find("UI Root");
            go.transform.parent = container.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1f,1f,1f);
        }
        return _instance;
    }

	/// <summary>
	/// Clearing the reference makes the next GetClass build a new popup.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	//UI들...
	UIButton	m_btnExit;
    UIButton[] m_btnBuy = new UIButton[3];
    UILabel m_labelInfo;

    UISprite[] m_sprMoneyType = new UISprite[3];
    UILabel[] m_labelItemInfo = new UILabel[3];
    UILabel[] m_labelItemPrice = new UILabel[3];
    List<ProductShop> m_shopInfo;
    /// <summary>
    /// Zero-based slot chosen by the last buy click; -1 means none yet.
    /// </summary>
    int m_nNowSelectIndex = -1;
    int m_nBaseTickCount = 0;
    Color m_colorActiveBuy;
    /// <summary>
    /// Blocks a second purchase request until the reply arrives.
    /// </summary>
    bool m_bBuyRunning = false;
    bool bGoCoinShop = false;

    void Awake()
    {
        _instance = this;
        InitData();
    }

    /// <summary>
    /// Assumes the shop list has at least three entries, one per BuySlot_1 to BuySlot_3.
    /// </summary>
    void InitData()
    {
        m_nBaseTickCount = ModelManager.Instance.GetUserData().RankingTicket;
        m_shopInfo = JsonParse.Instance.GetProductShopDisplayV2();
        PopupUIManager.Instance.AddPopup(gameObject);

        // UI 설정!
        UILabel label = transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
        label.trueTypeFont = Config.Instance.FONT;
        label.text = Extern.GetMsg("RANKING_TEXT1");

        m_btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
        m_btnExit.onClick.Add(new EventDelegate(ClickClose));

        for (int idx = 0; idx < m_btnBuy.Length; ++idx)
        {
            m_btnBuy[idx] = transform.Find("BasePanel/BuySlot_" + (idx + 1).ToString() + "/btnBuy").gameObject.GetComponent<UIButton>();
            // Each buy button calls BuyTicket with its slot GameObject, so the slot's name tells
            // which product was picked.
            EventDelegate ed = new EventDelegate(this, "BuyTicket");
            ed.parameters[0] = new EventDelegate.Parameter();
            ed.parameters[0].obj = transform.Find("BasePanel/BuySlot_" + (idx+1).ToString()).gameObject;
            ed.parameters[0].expectedType = typeof(GameObject);
            EventDelegate.Add(m_btnBuy[idx].onClick, ed);
            m_labelItemPrice[idx] = m_btnBuy[idx].transform.Find("Label_Price").gameObject.GetComponent<UILabel>();
            m_labelItemPrice[idx].text = Extern.GetByTheThousands(m_shopInfo[idx].Price.Value);
            // Keeps the prefab's price color for use as the "affordable" color; the value from the
            // last slot is the one kept.
            m_colorActiveBuy = m_labelItemPrice[idx].color;
            m_labelItemInfo[idx] = transform.Find("BasePanel/BuySlot_" + (idx + 1).ToString() + "/Label_item_info").gameObject.GetComponent<UILabel>();
            m_labelItemInfo[idx].trueTypeFont = Config.Instance.FONT;
            // A reward value of 1 gets single-ticket text and icon; any other value gets the
            // second variant.
            if(m_shopInfo[idx].Reward.Value == 1)
            {
                m_labelItemInfo[idx].text = Extern.GetMsg("RANKING_TEXT7");
            }
            else
            {
                m_labelItemInfo[idx].text = Extern.GetMsg("RANKING_TEXT2");
            }
            m_sprMoneyType[idx] = m_btnBuy[idx].transform.Find("Sprite_icon").gameObject.GetComponent<UISprite>();

            switch (m_shopInfo[idx].Price.Type)
            {
                case MoneyTypes.Coin:
                    m_sprMoneyType[idx].spriteName = "charge_icon_cony";
                    break;
                case MoneyTypes.Gem:
                    m_sprMoneyType[idx].spriteName = "charge_icon_gem";
                    // Gem prices shift the icon and label to fit the gem sprite.
                    m_sprMoneyType[idx].transform.localPosition = new Vector3(-13.29f, 0.0f, 0);
                    m_labelItemPrice[idx].transform.localPosition = new Vector3(30.0f, 0.0f, 0);
                    break;
            }
            m_sprMoneyType[idx].MakePixelPerfect();

            UISprite sprITicket = transform.Find("BasePanel/BuySlot_" + (idx + 1).ToString() + "/Sprite_Slot_icon").gameObject.GetComponent<UISprite>();
            if(m_shopInfo[idx].Reward.Value == 1)
            {
                sprITicket.spriteName = "charge_ticket";
            }
            else
            {
                sprITicket.spriteName = "charge_ticket2";
            }            
        }
        m_labelInfo = transform.Find("BasePanel/Label_Info").gameObject.GetComponent<UILabel>();
        m_labelInfo.trueTypeFont = Config.Instance.FONT;
        m_labelInfo.text = Extern.GetMsg("RANKING_SALEPOPUP_MENT1");
        PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject, gameObject);
        UpdatePrice();
    }

    public void ClickClose()
    {
        PopupUIManager.Instance.RemoveObject(gameObject);
        Destroy(gameObject);
        Sound.Play(SND.SELECT_BT_SND);
    }

    void Release()
    {
        ClickClose();
    }


    void BuyTicket(GameObject objCell)
    {
        // "BuySlot_2" becomes index 1.
        m_nNowSelectIndex = System.Convert.ToInt32(objCell.name.Replace("BuySlot_", System.String.Empty)) - 1;
        GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), SendTicket);
    }

    void SendTicket()
    {
        if (m_nNowSelectIndex == -1)
            return;

        int nCurrentMoney = 0;
        // Any price type other than Coin is checked against the gem balance.
        if(m_shopInfo[m_nNowSelectIndex].Price.Type == MoneyTypes.Coin)
        {
            nCurrentMoney = ModelManager.Instance.GetUserData().Coin;
        }
        else
        {
            nCurrentMoney = ModelManager.Instance.GetUserData().Gem;
        }

        if (nCurrentMoney >= m_shopInfo[m_nNowSelectIndex].Price.Value)
        {
            SendBuyPacket(m_nNowSelectIndex);
        }
        else
        {
            DefaultPopup defaultPopup = new GameObject().AddComponent<DefaultPopup>();         
            if (m_shopInfo[m_nNowSelectIndex].Price.Type == MoneyTypes.Coin)
            {
                // Remembers which store tab GoShop should open if the user accepts.
                bGoCoinShop = true;
                GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"), GoShop);
            }
            else
            {
                bGoCoinShop = false;
                GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_GEM"), GoShop);
            }
            Sound.Play(SND.LACK_SND);
        }
    }

    void SendBuyPacket(int idx)
    {
        if (m_bBuyRunning == true)
            return;
        m_bBuyRunning = true;
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        // The server gets the product ID and version of the chosen slot.
        request.JsonInsertString(m_shopInfo[idx].ProductID, "product_id");
        request.JsonInsertString(m_shopInfo[idx].Version, "version");
        request.DoneFun = RecvBuyPacket;
        request.m_nCmd = Cmds.BUY_RANKING_TICKET;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvBuyPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // The ticket count and money are refreshed only on success, but price colors are refreshed
        // and the buy block cleared either way.
        if (error == Errors.NET_OK)
        {
            UserMoneyUI.Instance.UpdateUserMoney(true);
            DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));

            SendLogForBuyTick();
        }
        UpdatePrice(); 
        m_bBuyRunning = false;        
    }

    void SendLogForBuyTick()
    {
        m_nBaseTickCount = ModelManager.Instance.GetUserData().RankingTicket;
    }

    void UpdatePrice()
    {        
        int nCoin = ModelManager.Instance.GetUserData().Coin;
        int nGem = ModelManager.Instance.GetUserData().Gem;
        for (int idx = 0; idx < m_labelItemPrice.Length; ++idx)
        {
            if (m_shopInfo[idx].Price.Type == MoneyTypes.Coin)
            {
                // A price the user can't afford turns red; otherwise the prefab color returns.
                if (nCoin >= m_shopInfo[idx].Price.Value)
                    m_labelItemPrice[idx].color = m_colorActiveBuy;
                else
                    m_labelItemPrice[idx].color = Color.red;
            }
            else
            {
                if (nGem >= m_shopInfo[idx].Price.Value)
                    m_labelItemPrice[idx].color = m_colorActiveBuy;
                else
                    m_labelItemPrice[idx].color = Color.red;
            }
        }
    }
    /// <summary>
    /// Opens the store on the coin or gem tab, matching the currency that was short.
    /// </summary>
    void GoShop()
    {
        if (bGoCoinShop == true)
        {
            StorePopupBase.Instance.Init(StoreTapKind.Coin);
        }
        else
        {
            StorePopupBase.Instance.Init(StoreTapKind.Gem);
        }
    }
}
