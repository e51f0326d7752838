/*
 * Shows the gifts friends have sent, totals them on the OK button, and claims that total from the
 * server in one request before closing. Init builds the popup and starts its open animation;
 * EndOpen then reads the SDK's received-gift list, writes the sum into labelTotalArrival and
 * starts CreateScroll to add one cell per friend. ClickOk parses the total back out of that label
 * and either closes directly or calls SendGiftPacket, whose reply arrives in RecvGiftPacket.
 * isSending blocks repeat taps in between.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

public class FriendsReceivePopup : MonoBehaviour
{
    GameObject objPrefab;
    GameObject objFriendsCell;
    bool isOpenShowing = false;
    UILabel labelTotalArrival;
    UIScrollView friendsScrollView;
    UIGrid scrollViewGrid;
    UIPanel scrollViewPanel;
    UIWidget widgetBg;
    int curCellCount;
    int maxCellCount;
    /// <summary>
    /// Set while a claim request is in flight, so ClickOk cannot send a second one.
    /// </summary>
    bool isSending = false;

    /// <summary>
    /// Refers to the SDK's recvGiftList itself, not a copy; it is taken in EndOpen.
    /// </summary>
    List<FacebookFriend> giftFriendsList;
   
    /// <summary>
    /// Finds the scene's FriendsReceivePopup or creates a GameObject carrying one; Release destroys
    /// it, so the next access starts fresh.
    /// </summary>
    public static FriendsReceivePopup Instance
    {
        get
        {
            if (!_instance) {
                _instance = FindObjectOfType( typeof(FriendsReceivePopup)) as
                FriendsReceivePopup;
                if (!_instance) {
                    GameObject obj = new GameObject();
                    obj.name = "FriendsReceivePopup";
                    _instance = obj.AddComponent( typeof(FriendsReceivePopup)) as
                    FriendsReceivePopup;
                }
            }
       
            return _instance;
        }
    }
   
    static FriendsReceivePopup _instance = null;

    public void Init()
    {
        isOpenShowing = true;
        isSending = false;

        PopupUIManager.Instance.AddPopup(gameObject);
        CreatePopup();

        objFriendsCell = Resources.Load("Over100/UI/FriendsGiftCell") as GameObject;

        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets) {
            if (widget.name.Equals("Bg")) {
                widgetBg = widget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
                break;
            }
        }
    }

    void EndOpen()
    {
        isOpenShowing = false;

        giftFriendsList = FacebookSDKManager.Instance.recvGiftList;
        int tot = 0;
        // Sums every friend's Gift; for example, gifts of 2, 1 and 3 show 6, while an empty list
        // shows 0 and builds no cells.
        for (int i = 0; i < giftFriendsList.Count; i++) {
            tot += giftFriendsList[i].Gift;
        }

        labelTotalArrival.text = tot.ToString(); 

        curCellCount = 0;
        maxCellCount = giftFriendsList.Count;
        if( maxCellCount > 0 ) {
            StartCoroutine ("CreateScroll");
        }
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsReceivePopup")) as GameObject;
        GameObject obj = GameObject.Find("UI Root");
        objPrefab.transform.parent = obj.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        friendsScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        scrollViewGrid = friendsScrollView.GetComponentInChildren<UIGrid>();
        scrollViewPanel = friendsScrollView.GetComponent<UIPanel>();

        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons) {
            if (button.name.Equals("OkBtn")) {
                button.onClick.Add(new EventDelegate(ClickOk));
                // The first label under OkBtn holds the total; it is blanked until EndOpen fills
                // it, and ClickOk reads the count back from it.
                labelTotalArrival = button.gameObject.GetComponentInChildren<UILabel>();
                labelTotalArrival.text = string.Empty;
            }
        }

        UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels) {
            if (label.name.Equals("Explain")) {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = Extern.GetMsg("FRIEND_TICKET_ARRIVE_MENT");
            }
        }
    }

    /// <summary>
    /// Builds one cell per frame, chaining a new run for each next index until index maxCellCount -
    /// 1 is built.
    /// </summary>
    IEnumerator CreateScroll()
    {
        bool load = CreateCell(curCellCount);
        yield return load;
        if (curCellCount < maxCellCount -1) {
            curCellCount++;
            StartCoroutine("CreateScroll");
        }
    }

    bool CreateCell(int Index)
    {
		if( Index >= giftFriendsList.Count ) {
			return true;	
		}
		
		FacebookFriend friend = giftFriendsList[Index];
		
	    GameObject obj = (GameObject)Instantiate(objFriendsCell);
        obj.name = ("cell_" + Index);
        obj.transform.parent = scrollViewGrid.gameObject.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);
	            
		UITexture uiTex = obj.GetComponentInChildren<UITexture>();
        Photo photo = obj.AddComponent( typeof(Photo)) as Photo;
        photo.SetInfoFromUrl(friend.PictureUrl, uiTex, LayerMask.NameToLayer("NGUI"));
        
		UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
		foreach( UILabel label in labels ) {
			if (label.name.Equals("Name")) {
				label.trueTypeFont = Config.GetPtr().FONT;
				label.text = friend.UserName;
			}
			else if( label.name.Equals("Count")) {
				label.text = friend.Gift.ToString();
			}
		}
		
		//그리드 리포지션
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		friendsScrollView.disableDragIfFits = true;
		
        return true;
    }

    void ClickOk()
    {
        // Both guards matter: before EndOpen the total label is still empty, and during a request
        // a second tap would start another claim.
        if (isOpenShowing) { return; }
        if (isSending) { return; }

		int CountTicket = System.Convert.ToInt32(labelTotalArrival.text);
        // A total below 1 has nothing to claim, so the popup closes without contacting the server.
        if (CountTicket < 1) {
            PopupUIManager.Instance.RemoveObject(gameObject);
            PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
        }
        else {
            SendGiftPacket(CountTicket);
        }

        Sound.Play(SND.SELECT_BT_SND);
    }

    void SendGiftPacket(int Count)
    {
        isSending = true;

        ModelManager mgr = ModelManager.GetInstance();

        // The request lives on its own GameObject and is handed to VirtualServer with
        // RecvGiftPacket as its completion handler; it carries the session key, action 1 and the
        // ticket total.
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(mgr.GetSessionKey(), "session_key");
        req.JsonInsertInt(1, "action");
        req.JsonInsertInt(Count, "count");
        req.DoneFun = RecvGiftPacket;

        req.m_nCmd = Cmds.FACEBOOK_SOCIAL;

        VirtualServer.GetPtr().PushPacket(req);
		
		// The event is logged as soon as the request is queued, before the server answers.
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("Receive Count", Count);
		eventData.Add("Friend Count", giftFriendsList.Count);
		FacebookSDKManager.Instance.LogEvent("Friends Gift Receive", eventData);
    }

    void RecvGiftPacket(JSONNode response, Errors error)
    {
        isSending = false;

        if (error == Errors.OK) {
            // Gifts are deleted on the SDK side once the server has confirmed the claim.
            FacebookSDKManager.Instance.DeleteGift();
            UserMoneyUI.Instance.UpdateUserMoney();
            WorldMenuUI.Instance.CompleteFriendsGift(false);
			
			// The quest count comes from the add_ticket value in the server's reply, not from the
			// total that was sent.
			int Count = response["user"]["add_ticket"].AsInt;
			ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1002,Count);
			WorldManager.GetPtr().SendQuestPacket();
        }
        else {
            GameExtern.OkBox(error.ToString(), null);
        }

        // The popup closes whether the claim succeeded or failed, after the error box in the
        // failure case.
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
    }

    void ClickClose()
    {
        // Closing runs the same path as OK, so dismissing the popup also claims any waiting gifts.
        ClickOk();
    }

    void Release()
    {
        // objPrefab is parented to UI Root, not to this object, so each is destroyed separately.
        Destroy(objPrefab);
        Destroy(gameObject);
    }
}
