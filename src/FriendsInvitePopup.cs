/*
 * Shows a paged list of invitable Facebook friends, lets the player tick friends on each page, and
 * sends one invite request for the ticked IDs. Init builds the popup and starts the open
 * animation, and EndOpen then asks FacebookSDKManager for the first page with AddScroll as the
 * completion callback. AddScroll stores each new page under its number in inviteFriendsDic, with
 * an empty tick list in checkedFriendsDic, then clears the grid and starts the CreateScroll
 * coroutine, which builds the cells one at a time. The arrow buttons move curPage and either
 * redraw a stored page or request the next one, and ClickOk gathers ticks from the stored pages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendsInvitePopup : MonoBehaviour
{
    GameObject objPrefab;
    GameObject objFriendsCell;
    /// <summary>
    /// True from Init until EndOpen runs; ClickOk ignores taps while it is set.
    /// </summary>
    bool isOpenShowing = false;
    UIWidget widgetBg;
   
    /// <summary>
    /// Returns the scene's existing FriendsInvitePopup or, if none is found, creates a GameObject
    /// carrying a new one; Release destroys that GameObject, so the next access builds a fresh
    /// instance.
    /// </summary>
    public static FriendsInvitePopup Instance
    {
        get
        {
            if (!_instance) {
                _instance = FindObjectOfType( typeof(FriendsInvitePopup)) as
                FriendsInvitePopup;
                if (!_instance) {
                    GameObject obj = new GameObject();
                    obj.name = "FriendsInvitePopup";
                    _instance = obj.AddComponent( typeof(FriendsInvitePopup)) as
                    FriendsInvitePopup;
                }
            }
       
            return _instance;
        }
    }
   
    static FriendsInvitePopup _instance = null;

    UIScrollView friendsScrollView;
    UIGrid scrollViewGrid;
    UIPanel scrollViewPanel;
    /// <summary>
    /// Index of the cell CreateScroll is building; maxCellCount is the size of the current page,
    /// and cells 0 through maxCellCount - 1 are made.
    /// </summary>
    int curCellCount;
    int maxCellCount;
    UIButton btnSelect;
    /**
     * [PageingNumber, FriendsInvitablePerPage]
     * ["1", FriendsInvitablePerPage]
     * ["2", FriendsInvitablePerPage]
     */
    Dictionary<int,List<FacebookFriend>> inviteFriendsDic = new Dictionary<int, List<FacebookFriend>>();
    /// <summary>
    /// Per page number, the user IDs ticked on that page; AddScroll adds a key here alongside each
    /// new inviteFriendsDic key, so ticks persist while the player moves between pages.
    /// </summary>
    Dictionary<int,List<string>> checkedFriendsDic = new Dictionary<int, List<string>>();
    /// <summary>
    /// 1-based number of the page being shown; it is the key into both dictionaries.
    /// </summary>
    int curPage;
    UIButton btnLeft;
    UIButton btnRight;

    public void Init()
    {
        isOpenShowing = true;
		
		// Clearing both dictionaries and resetting the page makes Init start from an empty page
		// set with page 1 current.
		inviteFriendsDic.Clear();
		checkedFriendsDic.Clear();
		curPage = 1;
		
        PopupUIManager.Instance.AddPopup(gameObject);
        // CreatePopup must run before the Bg search below, since it is what sets objPrefab.
        CreatePopup();

        objFriendsCell = Resources.Load("Over100/UI/FriendsInviteCell") as GameObject;

        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets) {
            if (widget.name.Equals("Bg")) {
                widgetBg = widget;
                // Names EndOpen as the method to run when the grow-edge open show finishes.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
                break;
            }
        }
    }

    void EndOpen()
    {
        isOpenShowing = false;
		curPage = 1;
		
        // AddScroll is set as the completion callback before the request is sent, so the reply is
        // routed to it; the first page asks for a limit of 100.
        FacebookSDKManager.Instance.completeCallFunc = new MyFaceBookFunc(AddScroll);
        FacebookSDKManager.Instance.RequestInvitableFriendsList("?limit=100");
    }
	
    void AddScroll(bool Result)
    {
		// A page is snapshotted only the first time it arrives; revisiting a stored page redraws
		// the saved list instead of reading the SDK's list again.
		if( !inviteFriendsDic.ContainsKey(curPage) ) {
			
			List<FacebookFriend> friendsList = FacebookSDKManager.Instance.invitableFriendsList.Values.ToList<FacebookFriend>();
			List<FacebookFriend> curFriendsList = new List<FacebookFriend>(friendsList);
			inviteFriendsDic.Add(curPage, curFriendsList);
			
			List<string> checked_user = new List<string>();
			checkedFriendsDic.Add(curPage, checked_user);
		}
		
        // Cells from the previously shown page are destroyed before the new page is built.
        for (int i = 0; i < scrollViewGrid.GetChildList().Count; i++) {
			GameObject obj = scrollViewGrid.GetChildList()[i].gameObject;
			Destroy(obj);
        }

        // Stops any cell chain still building the previous page and restarts counting at cell 0;
        // with an empty page no coroutine starts and the grid stays empty.
        StopCoroutine("CreateScroll");
        curCellCount = 0;
        maxCellCount = inviteFriendsDic[curPage].Count;
        if( maxCellCount > 0 ) {
            StartCoroutine ("CreateScroll");
        }
		
		// The right button shows when the next page is stored, or when a next-page link exists and
		// at least 50 friends came back; a shorter page is taken as the last one.
		btnRight.gameObject.SetActive( inviteFriendsDic.ContainsKey(curPage + 1) || (FacebookSDKManager.Instance.NextPage.Length > 0 
		&& FacebookSDKManager.Instance.invitableFriendsList.Count >= 50));
		
		// The left button is only turned on here; ClickLeft hides it again when page 1 is reached.
		if( curPage != 1 ) {
			btnLeft.gameObject.SetActive(true);
		}
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/UI/FriendsInvitePopup")) as GameObject;
        GameObject obj = GameObject.Find("UI Root");
        objPrefab.transform.parent = obj.transform;
        // Setting the parent keeps the world scale, so local scale is reset to 1 afterwards.
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        friendsScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        scrollViewGrid = friendsScrollView.GetComponentInChildren<UIGrid>();
        scrollViewPanel = friendsScrollView.GetComponent<UIPanel>();

        // Buttons are wired by object name; LeftBtn and RightBtn start hidden until AddScroll
        // decides which arrows apply.
        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons) {
            if (button.name.Equals("OkBtn")) {
                button.onClick.Add(new EventDelegate(ClickOk));

                UILabel[] labels = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in labels) {
                    if (label.name.Contains("Name")) {
                        label.trueTypeFont = Config.GetPtr().FONT;
                        label.text = Extern.GetMsg("FRIEND_INVITE_BUTTON");
                    }
                }
            }
            else if (button.name.Equals("CloseBtn")) {
                button.onClick.Add(new EventDelegate(ClickClose));
            }
			else if( button.name.Equals("LeftBtn")) {
				button.onClick.Add( new EventDelegate(ClickLeft));
				btnLeft = button;
				btnLeft.gameObject.SetActive(false);
			}
			else if( button.name.Equals("RightBtn")) {
				button.onClick.Add( new EventDelegate(ClickRight));
				btnRight = button;
				btnRight.gameObject.SetActive(false);
			}
            else if (button.name.Equals("SelectBtn")) {
                button.onClick.Add(new EventDelegate(ClickSelect));
                btnSelect = button;

                UILabel[] labels = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in labels) {
                    if (label.name.Contains("Name")) {
                        label.trueTypeFont = Config.GetPtr().FONT;
                        label.text = Extern.GetMsg("FRIEND_INVITE_SELECT");
                    }
                }
            }
        }

        UILabel[] _labels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in _labels) {
            if (label.name.Equals("Explain")) {
                label.trueTypeFont = Config.GetPtr().FONT;
                label.text = Extern.GetMsg("FriendGiftArrival");
            }
        }
    }

    /// <summary>
    /// Builds one cell, yields a frame, then starts a fresh run of itself for the next index, so
    /// cells appear one per frame. With maxCellCount 3: cell 0, then 0 &lt; 2 so cell 1, then 1
    /// &lt; 2 so cell 2, then 2 &lt; 2 fails and the chain stops.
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
		// An index past the end of the current page builds nothing.
		if( Index >= inviteFriendsDic[curPage].Count ) {
			return true;	
		}
		
		FacebookFriend friend = inviteFriendsDic[curPage][Index];
		
	    GameObject obj = (GameObject)Instantiate(objFriendsCell);
        // The name carries the index that ClickCheck parses back; for example, cell_7 maps to
        // entry 7 of the current page.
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
		}
		
		UIButton btnCheck = obj.GetComponentInChildren<UIButton>();
		
		// The cell's root object is passed as ClickCheck's argument, so the handler can find both
		// the index and the cell's CheckIcon.
		EventDelegate ed = new EventDelegate(this, "ClickCheck");
		ed.parameters[0] = new EventDelegate.Parameter();
		ed.parameters[0].obj = obj;
		ed.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(btnCheck.onClick, ed);

        UISprite[] sprites = btnCheck.gameObject.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites) {
            if (sprite.name.Equals("CheckIcon")) {
                // The tick is drawn from checkedFriendsDic rather than kept on the cell, because
                // cells are destroyed on every page change.
                sprite.enabled = false;

                if (checkedFriendsDic[curPage].Contains(friend.UserID)) {
                    sprite.enabled = true;
                }
                break;
            }
        }
		
		//그리드 리포지션
		scrollViewGrid.Reposition();
		scrollViewPanel.Refresh();
		friendsScrollView.disableDragIfFits = true;
		
        return true;
    }

    void ClickCheck(GameObject objBtn)
    {
		// Strips the cell_ prefix to recover the index into the current page, so cell names must
		// keep the form set in CreateCell.
		int Index = System.Convert.ToInt32(objBtn.name.Replace("cell_",string.Empty));
		
		UISprite uiCheckIcon = null;
        UISprite[] sprites = objBtn.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites) {
            if (sprite.name.Equals("CheckIcon")) {
                uiCheckIcon = sprite;
                break;
            }
        }
		
		// The icon's visibility is the current tick state, and the ID list is updated to match;
		// the Contains check keeps a repeated tick from adding the same ID twice.
		if( uiCheckIcon.enabled ) {
			uiCheckIcon.enabled = false;
			checkedFriendsDic[curPage].Remove(inviteFriendsDic[curPage][Index].UserID);
		}
		else {
			uiCheckIcon.enabled = true;
			
			if( !checkedFriendsDic[curPage].Contains(inviteFriendsDic[curPage][Index].UserID)) {
				checkedFriendsDic[curPage].Add(inviteFriendsDic[curPage][Index].UserID);
			}
		}
    }

    void ClickSelect()
    {
        // The button's sprite doubles as its state: box_2 means the next tap selects all, and
        // box_3 means it clears all. Only the current page's cells and IDs change, so other pages
        // keep their ticks.
        if (btnSelect.normalSprite.Equals("box_2")) {
            btnSelect.normalSprite = "box_3";
            for (int i = 0; i < scrollViewGrid.GetChildList().Count; i++) {
                UISprite[] sprites = scrollViewGrid.GetChildList()[i].gameObject.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites) {
                    if (sprite.name.Equals("CheckIcon")) {
                        sprite.enabled = true;
                        break;
                    }
                }
            }
			
			if( inviteFriendsDic.ContainsKey(curPage) ) {
				for(int i=0; i<inviteFriendsDic[curPage].Count ; i++) {
					if( !checkedFriendsDic[curPage].Contains(inviteFriendsDic[curPage][i].UserID)) {
						checkedFriendsDic[curPage].Add(inviteFriendsDic[curPage][i].UserID);
					}
				}
			}
        }
        else {
            btnSelect.normalSprite = "box_2";
            for (int i = 0; i < scrollViewGrid.GetChildList().Count; i++) {
                UISprite[] sprites = scrollViewGrid.GetChildList()[i].gameObject.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites) {
                    if (sprite.name.Equals("CheckIcon")) {
                        sprite.enabled = false;
                        break;
                    }
                }
            }
			
			if( inviteFriendsDic.ContainsKey(curPage) ) {
				for(int i=0; i<inviteFriendsDic[curPage].Count ; i++) {
					if( checkedFriendsDic[curPage].Contains(inviteFriendsDic[curPage][i].UserID)) {
						checkedFriendsDic[curPage].Remove(inviteFriendsDic[curPage][i].UserID);
					}
				}
			}
        }
    }
	void ClickLeft()
	{
		if( !FacebookSDKManager.Instance.isInvitableFriendListReceived ) {
			return;
		}
		
		// Lower pages were stored on the way up, so this redraws from inviteFriendsDic without a
		// new request.
		curPage--;
		if( curPage == 1 ) {
			btnLeft.gameObject.SetActive(false);
		}
		else {
			btnLeft.gameObject.SetActive(true);
		}
		
		if( inviteFriendsDic.ContainsKey(curPage) ) {
			AddScroll(true);
		}
		
		// Resets the select-all toggle, since the newly shown page starts as not all selected.
		btnSelect.normalSprite = "box_2";
	}
	
	void ClickRight()
	{
		// Paging is ignored until the SDK reports that a friend list has arrived.
		if( !FacebookSDKManager.Instance.isInvitableFriendListReceived ) {
			return;
		}

		curPage++;
		if( inviteFriendsDic.ContainsKey(curPage) ) {
			AddScroll(true);
		}
		else {
			// Both arrows are hidden while the next page loads; AddScroll turns them back on by
			// its own rules when the reply comes in.
			btnRight.gameObject.SetActive(false);
			btnLeft.gameObject.SetActive(false);
			
			FacebookSDKManager.Instance.completeCallFunc = new MyFaceBookFunc(AddScroll);
			// Uri.Query returns the query part of the next-page link with its leading '?', the
			// same form as the first request's "?limit=100".
			Uri uriResult = new Uri(FacebookSDKManager.Instance.NextPage);
			FacebookSDKManager.Instance.RequestInvitableFriendsList(uriResult.Query);
		}
		
		btnSelect.normalSprite = "box_2";
	}

    void ClickOk()
    {
		// Taps during the open animation are ignored, and the ContainsKey check below returns
		// before the current page has been stored.
		if (isOpenShowing) { return; }
		// Pages are numbered from 1 with no gaps, so looping from 1 to the number of stored pages
		// collects ticks from every page visited so far.
		if( !checkedFriendsDic.ContainsKey(curPage)) { return; }
		
		List<string> sendFriendsFbId = new List<string>();
		for( int k=1; k<=checkedFriendsDic.Count; ++k) {
			if( !checkedFriendsDic.ContainsKey(k)) { continue; }
			for (int i = 0; i < checkedFriendsDic[k].Count; i++) {
				sendFriendsFbId.Add(checkedFriendsDic[k][i]);
			}
		}

        // With nothing ticked, the popup stays open and no request is sent.
        if (sendFriendsFbId.Count < 1) { return; }

        // For example, ticks {a} on page 1 and {b, c} on page 2 send three IDs, and the event logs
        // the count 3.
        FacebookSDKManager.Instance.IniviteFriend(sendFriendsFbId);
		
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("Invite Count", sendFriendsFbId.Count);
		FacebookSDKManager.Instance.LogEvent("Friends Invite", eventData);

        ClickClose();
    }

    void ClickClose()
    {
        // Unregisters from PopupUIManager, then plays the close show with Release named as the
        // method to run at its end.
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

        Sound.Play(SND.SELECT_BT_SND);
    }

    void Release()
    {
        // objPrefab sits under UI Root rather than under this object, so both must be destroyed.
        Destroy(objPrefab);
        Destroy(gameObject);
    }
}
