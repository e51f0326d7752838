/*
 * Builds and runs a popup where the player ticks Facebook friends to send gifts to, up to a
 * configured limit, and then reports the send to the game server. Init registers the popup, builds
 * the prefab through CreatePopup and starts the open animation, passing the name EndOpen. EndOpen
 * gathers the friends and starts a coroutine that adds one cell per frame. Each cell is named
 * "cell_<index>", and its check sprite is appended to checkFriendsList in the same order as
 * giftFriendsList, so one index names the same friend in both lists. ClickOk sends the gift,
 * RecvGiftPacket applies rewards and closes the popup, and Update refreshes the cooldown display
 * about once a second.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class FriendsSendPopup : MonoBehaviour
{
    /// <summary>
    /// Lazily returns an existing FriendsSendPopup in the scene, or creates a GameObject named
    /// FriendsSendPopup carrying a new one; after Release destroys it, Unity's null check makes the
    /// next access build a fresh one.
    /// </summary>
    public static FriendsSendPopup Instance { get { if( !_instance ) { _instance = FindObjectOfType( typeof(FriendsSendPopup) ) as FriendsSendPopup; if( !_instance ) { GameObject go = new GameObject(); go.name = "FriendsSendPopup"; _instance = go.AddComponent( typeof(FriendsSendPopup) ) as FriendsSendPopup; } } return _instance; } }
    private static FriendsSendPopup _instance = null;
    
    GameObject objPrefab = null;
    GameObject objFriendsCell = null;

    /// <summary>
    /// isOpenShowing blocks ClickOk until the open animation ends; isSending blocks repeat sends
    /// between the request and its reply.
    /// </summary>
    bool isOpenShowing = false;
    bool isSending = false;
    
    UIScrollView friendsScrollView;
    UIGrid scrollViewGrid;
    UIPanel scrollViewPanel;
    UILabel labelMoneyCount;
    UIButton btnSelect;
    UIButton btnOk;
    UISprite sprNomaAsk;
    UIWidget widgetBg;

    /// <summary>
    /// These two lists are parallel by index, as long as every cell prefab holds a CheckIcon
    /// sprite; an enabled sprite means that friend is selected.
    /// </summary>
    List<FacebookFriend> giftFriendsList = new List<FacebookFriend>();
    List<UISprite> checkFriendsList = new List<UISprite>();

    /// <summary>
    /// curCellCount is the index of the cell being built; maxCellCount is the number of friends to
    /// show.
    /// </summary>
    int curCellCount = 0;
    int maxCellCount = 0;

    UILabel labelLimitCount = null;

    float m_Time = 0.0f;
    void Update()
    {
        m_Time += Time.deltaTime;
        // The timer resets to zero instead of subtracting one second, so the leftover fraction of
        // each frame is dropped.
        if(m_Time >= 1.0f)
        {
            m_Time = 0.0f;
            UpdateGiftTime();
        }
    }

    public void Init()
    {
        isOpenShowing = true;
        isSending = false;

        PopupUIManager.Instance.AddPopup( gameObject );

        CreatePopup();

        objFriendsCell = Resources.Load("Over100/UI/FriendsInviteCell") as GameObject;

        // The first widget named Bg is both the animated target here and the target of the close
        // animation in ClickClose.
        UIWidget[] Childs = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach( UIWidget child in Childs )
        {
            if( child.name.Equals("Bg") )
            {
                widgetBg = child;
                PopupUIManager.Instance.StartOpenShow_GrowEdge( child.gameObject , gameObject , "EndOpen" );
                break;
            }
        }
    }

    void EndOpen()
    {
        isOpenShowing = false;
        foreach( KeyValuePair<string , FacebookFriend> item in FacebookSDKManager.Instance.myFriendDic)
        {
            // Entries whose ME flag is set are left out of the list.
            if( item.Value.ME == true ) continue;
            giftFriendsList.Add(item.Value);
        }
        
        
        curCellCount =0;
        maxCellCount = giftFriendsList.Count;

        // With no friends, the NomaAsk message is shown instead of the list.
        if(maxCellCount>0)
            StartCoroutine("CreateScroll");
        else
            sprNomaAsk.gameObject.SetActive(true);
    }

    void CreatePopup()
    {
        objPrefab = Instantiate( Resources.Load("Over100/UI/FriendsSendPopup") ) as GameObject;

        GameObject objUIRoot = GameObject.Find("UI Root");
        // Setting transform.parent keeps the world transform, so the local scale is reset to 1
        // afterwards to match the UI Root's scaling.
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );


        friendsScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        scrollViewGrid = friendsScrollView.GetComponentInChildren<UIGrid>();
        scrollViewPanel = friendsScrollView.GetComponent<UIPanel>();
 
        UIButton[] Buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach( UIButton button in Buttons )
        {
            if( button.name.Equals("OkBtn") )
            {
                btnOk = button;
                btnOk.onClick.Add( new EventDelegate( ClickOk ) );
                // The first label under OkBtn shows either the reward total or the remaining
                // cooldown time.
                labelMoneyCount = button.gameObject.GetComponentInChildren<UILabel>();
            }
            else if( button.name.Equals("InviteBtn") )
            {
                button.onClick.Add( new EventDelegate( ClickInvite ) );
            }
            else if( button.name.Equals("CloseBtn") )
            {
                button.onClick.Add( new EventDelegate( ClickClose ) );
            }
            else if( button.name.Equals("SelectBtn") )
            {
                button.onClick.Add( new EventDelegate( ClickSelect ) );
                btnSelect = button;
                UILabel[] labels = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach( UILabel label in labels )
                {
                    if( label.name.Contains("Name") )
                    {
                        label.trueTypeFont = Config.GetPtr().FONT;
                        label.text = Extern.GetMsg("FRIEND_INVITE_SELECT");
                    }
                }
            }
        }

        UILabel[] labelTexts = objPrefab.GetComponentsInChildren<UILabel>();
        foreach( UILabel label in labelTexts )
        {
            if( label.name.Equals( "Explain" ) )
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = Extern.GetMsg("FRIEND_TICKET_SEND_MENT");
            }
            else if( label.name.Equals( "LimitCount" ) )
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                labelLimitCount = label;
                // SetLimitCount writes labelMoneyCount, so this loop must run after the button
                // loop that assigns it.
                SetLimitCount();
            }
        }

        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach( UISprite sprite in sprites )
        {
            if( sprite.name.Equals( "NomaAsk" ) )
            {
                sprNomaAsk = sprite;
                UILabel label = sprNomaAsk.gameObject.GetComponentInChildren<UILabel>();
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = Extern.GetMsg("FRIEND_INVITE_MENT");
                sprNomaAsk.gameObject.SetActive(false);
            }
        }

        // Needs btnOk and labelMoneyCount, which the button loop above set.
        UpdateGiftTime();
    }

    void SetLimitCount()
    {
        // Worked example: with 3 ticks, a send limit of 10 and a reward setting of 100, the limit
        // label reads "3/10" and the money label shows 300 through GetByTheThousands.
        int nSelCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
        labelLimitCount.text = nSelCount + "/" + JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount);

        int reward = JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendRewardCoin) * nSelCount;
        labelMoneyCount.text = Extern.GetByTheThousands( reward );
    }

    void UpdateGiftTime()
    {
        // While the cooldown runs, the OK button uses btn03 and its label shows the time left,
        // overwriting any reward text SetLimitCount wrote within the last second.
        if( Extern.GetRemainderTimeFromSecond( Config.GetPtr().m_SendGiftTime ) > 0 )
        {
            btnOk.normalSprite = "btn03";
            labelMoneyCount.text = Extern.GetRemainderTimeFromString( Config.GetPtr().m_SendGiftTime , true );
        }
        else
        {
            // The switch back to btn05 and the restored reward text happen only once, when the
            // cooldown ends, not on every tick.
            if(btnOk.normalSprite.Equals("btn05") == false)
            {
                btnOk.normalSprite = "btn05";
                SetLimitCount();
            }
        }
    }
    
    System.Collections.IEnumerator CreateScroll()
    {
        bool load = CreateCell( curCellCount );
        // Yielding a bool waits one frame, so the cells are spread across frames; with 3 friends,
        // indices 0, 1 and 2 are built on three successive frames, each by a newly started
        // coroutine.
        yield return load;
        if( curCellCount < maxCellCount - 1 )
        {
            curCellCount += 1;
            StartCoroutine("CreateScroll");
        }

    }

    bool CreateCell( int Index )
    {

        // Returns true without building anything when the index is past the end of the list.
        if (Index >= giftFriendsList.Count)
            return true;

        FacebookFriend friend= giftFriendsList[Index];

        GameObject objNewCell = GameObject.Instantiate<GameObject>(objFriendsCell);
        objNewCell.name = "cell_" + Index;
        objNewCell.transform.parent = scrollViewGrid.gameObject.transform;
        objNewCell.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );

        UITexture texPhoto = objNewCell.GetComponentInChildren<UITexture>();
        Photo photo = objNewCell.AddComponent(typeof(Photo)) as Photo;
        // Hands the friend's picture URL, the cell's texture and the NGUI layer to a Photo
        // component added to the cell.
        photo.SetInfoFromUrl(friend.PictureUrl, texPhoto, LayerMask.NameToLayer("NGUI"));

        UILabel[] labels = objNewCell.GetComponentsInChildren<UILabel>();
        foreach( UILabel label in labels )
        {
            if( label.name.Equals( "Name" ) )
            {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = friend.UserName;
            }
        }

        UIButton btn = objNewCell.GetComponentInChildren<UIButton>();
        // The click delegate is bound by method name, and its single parameter is the cell
        // GameObject, which ClickCheck turns back into an index.
        EventDelegate.Parameter btnParam = new EventDelegate.Parameter();
        btnParam.obj = objNewCell;
        btnParam.expectedType = typeof(GameObject);
        EventDelegate clickCallback = new EventDelegate(this, "ClickCheck");
        clickCallback.parameters[0] = btnParam;
        EventDelegate.Add(btn.onClick, clickCallback);

        UISprite[] sprites = btn.gameObject.GetComponentsInChildren<UISprite>();
        foreach( UISprite sprite in sprites )
        {
            if( sprite.name.Equals("CheckIcon") )
            {
                // Every cell starts unselected.
                sprite.enabled = false;
                checkFriendsList.Add( sprite );
                break;
            }
        }



        // The grid is re-laid out after each added cell so the list grows in place, and dragging
        // is turned off while all cells fit in view.
        scrollViewGrid.Reposition();
        scrollViewPanel.Refresh();
        friendsScrollView.disableDragIfFits = true;

        return true;
    }

    void ClickCheck( GameObject objBtn )
    {
        // The index comes from the cell name; for example, "cell_4" gives 4, which indexes
        // checkFriendsList.
        int focus = Convert.ToInt32( objBtn.name.Replace( "cell_" , string.Empty ) );

        UISprite sprCheck = checkFriendsList[focus];
        if( sprCheck.enabled == true )
        {
            sprCheck.enabled = false;
        }
        else
        {
            int nSelCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
            // Unticking is always allowed, but ticking is refused once the limit is reached; with
            // a limit of 5 and 5 ticked, the click does nothing and the labels stay unchanged.
            if( nSelCount >= JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount) )
                return;
            sprCheck.enabled = true;
        }

        SetLimitCount();
    }

    void ClickInvite()
    {
        // Unlike ClickClose, this skips the close animation and destroys the popup at once before
        // opening the invite popup.
        PopupUIManager.Instance.RemoveObject( this.gameObject );
        Release();

        FriendsInvitePopup.Instance.Init();
    }

    void ClickSelect()
    {
        // The button's sprite name doubles as its toggle state: box_2 means select, box_3 means
        // clear.
        if( btnSelect.normalSprite.Equals("box_2") )
        {
            btnSelect.normalSprite = "box_3";

            for (int index = 0; index < checkFriendsList.Count; ++index)
            {
                UISprite sprCheck = checkFriendsList[index];
                
                // Worked example: with 12 friends and a limit of 10, cells 0 to 9 are ticked and
                // cells 10 and 11 are cleared.
                if( index < JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendCount) )
                    sprCheck.enabled = true;
                else
                    sprCheck.enabled = false;
            }
        }
        else
        {
            btnSelect.normalSprite = "box_2";

            for (int index = 0; index < checkFriendsList.Count; ++index)
            {
                UISprite sprCheck = checkFriendsList[index];
                sprCheck.enabled = false;
            }
        }

        SetLimitCount();
    }
    
    void ClickOk()
    {
        // A send needs the open animation finished, no reply pending, the cooldown over and at
        // least one friend ticked.
        if (isOpenShowing) return;
        if (isSending) return;

        if( Extern.GetRemainderTimeFromSecond( Config.GetPtr().m_SendGiftTime ) > 0 )
            return;


        int nSelCount = checkFriendsList.FindAll(item => item.enabled == true).Count;
        if (nSelCount < 1) 
        {
            return;
        }

        List<string> sendUserIds = new List<string>();
        // The parallel index maps each ticked sprite to the friend whose UserID is sent.
        for (int index = 0; index < checkFriendsList.Count; ++index)
        {
            UISprite sprCheck = checkFriendsList[index];
            if( sprCheck.enabled == true )
                sendUserIds.Add(giftFriendsList[index].UserID);
        }
        
        FacebookSDKManager.Instance.completeCallFunc = null;
        FacebookSDKManager.Instance.SendGift(sendUserIds);
        // The server packet goes out right after SendGift returns, with the callback field cleared
        // beforehand.
        SendGiftPacket( true );

        Sound.Play(SND.SELECT_BT_SND, false);
    }
    
    void SendGiftPacket( bool isSuccess )
    {
        // Set before the request so that ClickOk ignores clicks until RecvGiftPacket clears it.
        isSending = true;

        int nSelCount = checkFriendsList.FindAll(item => item.enabled == true).Count;


        ModelManager manager = ModelManager.GetInstance();
        // Each request lives on its own new GameObject; action 0 with the selected count is sent,
        // and RecvGiftPacket receives the reply.
        Request request = ( new GameObject("Request")  ).AddComponent<Request>();
        request.JsonInsertString(manager.GetSessionKey(), "session_key");
        request.JsonInsertInt( (int) 0 , "action");
        request.JsonInsertInt(nSelCount, "count");
        request.DoneFun = RecvGiftPacket;
        request.m_nCmd = Cmds.FACEBOOK_SOCIAL;
        VirtualServer.GetPtr().PushPacket(request);

        // Logs an analytics event with the number sent and the number of friends listed.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Send Count", nSelCount);
        parameters.Add("Friend Count", giftFriendsList.Count);
        FacebookSDKManager.Instance.LogEvent("Friends Gift Send", parameters);
    }

    void RecvGiftPacket( JSONNode response, Errors error )
    {
        // Cleared on both success and error.
        isSending = false;

        if ( Errors.OK == error )
        {
            Config.GetPtr().GiftTicket();
            UserMoneyUI.Instance.UpdateUserMoney();

            // The quest count is the coins granted divided by the reward per friend; for example,
            // add_coin 300 with a reward of 100 gives 3.
            int nQuestCount = response["user"]["add_coin"].AsInt / JsonParse.GetInstance().GetSettingValue(SettingType.FaceBookSendRewardCoin);

            ModelManager.GetInstance().GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1001 , nQuestCount);
            WorldManager.GetPtr().SendQuestPacket();
        }
        else
        {
            // On failure, the error's enum name is shown in an OK box.
            GameExtern.OkBox( error.ToString() , null );
        }
        // The popup closes whatever the result.
        ClickClose();
    }

    void ClickClose()
    {
        PopupUIManager.Instance.RemoveObject( this.gameObject );
        // Runs the close animation on the Bg widget found in Init, passing Release as the method
        // name for its end.
        PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject , this.gameObject , "Release" );
    }

    void Release()
    {
        // Both the instantiated prefab and the popup's own object must be destroyed, because the
        // prefab lives under UI Root and not under this object.
        Destroy( objPrefab );
        Destroy( this.gameObject );
    }
}
