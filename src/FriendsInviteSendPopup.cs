/*
 * Builds a popup that lists friends who can be invited, shows the invited count against reward
 * tiers, and handles invite clicks. Init creates the popup and asks FacebookSDKManager for the
 * invitable list, with CompletedList registered as the callback; the scroll wrapper is only wired
 * and filled when that callback fires. Clicking a cell stores the friend ID and the cell, then
 * asks the SDK manager to invite that friend. CompletedServerResponse later marks that friend
 * invited, redraws the gauge and reward icons, shows any reward, and at certain counts requests a
 * social reward whose mail RecvSocialPacket delivers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using SimpleJSON;
using DefaultNamespace;


// 친구 초대하기
public class FriendsInviteSendPopup : MonoBehaviour
{
    /// <summary>
    /// Replaced wholesale in CompletedList. Wrapper indexes map into it directly, with no reversal.
    /// </summary>
    private List<FacebookFriend> invitableFriendsList = new List<FacebookFriend>();

	private GameObject objPrefab;
	private GameObject objInviteSendCell;

	private bool isOpenCompleted;
    private bool isWaitServerResponse;

	private UIScrollView _ScrollView;
	private UIPanel _ScrollViewUIPanel;
	private UIScrollBar _UIScrollBar;

    private ScrollListWrapper wrapper;

    // 무한 스크롤을 위해 Cell 생성 갯수
    private int iCurCellCount;
    // 초대 가능 친구 수
    private int iMaxCellCount;

    /// <summary>
    /// Label showing the invited count; SetCurrentInvitedCount fills it.
    /// </summary>
    private UILabel labelCurInvitedCount;
    private UIProgressBar progressInvitedGage;

    /// <summary>
    /// Filled by the numeric suffix of sprite names. Three slots match reward grades 0 to 2 and
    /// five slots match the mail rewards, one per 10 invites.
    /// </summary>
    private UISprite[] sprRewardIcon    = new UISprite [3];
    private UISprite[] sprRewardBallon  = new UISprite [3];
    private UISprite[] sprMailReward    = new UISprite [5];

	/// <summary>
	/// Only one pending invite is tracked. ClickInvite sets these two fields and
	/// CompletedServerResponse reads them, so a second click before the reply replaces the first.
	/// </summary>
	private string curUserID 			= string.Empty;
	private GameObject objCurrentInviteCell;

	// 리스트뷰 페이지 버튼
	private UIButton btnNextPage;
	private UIButton btnPreviousPage;


	private static FriendsInviteSendPopup _instance = null;

	/// <summary>
	/// Same lazy find-or-create pattern as the gift popup, so it never returns null.
	/// </summary>
	public static FriendsInviteSendPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FriendsInviteSendPopup)) as FriendsInviteSendPopup;

				if (!_instance)
				{
					var obj = new GameObject("FriendsInviteSendPopup");
					_instance = obj.AddComponent(typeof(FriendsInviteSendPopup)) as FriendsInviteSendPopup;
				}
			}

			return _instance;
		}
	}

	/// <summary>
	/// Reads only the static field and never creates an instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		else
			return true;
	}

	private void OnDestroy()
	{
		// Clearing the static field makes IsCreatedInstance report false after destruction.
		_instance 			= null;

		objPrefab			= null;
		objInviteSendCell 	= null;
	}

	// ////////////////////////////////////////
	// Public Function

	public bool IsWait()
	{
		// Busy while the friend list or an invite reply is pending, or before Init.
		if (isWaitServerResponse || isOpenCompleted == false)
			return true;

		return false;
	}

    /// <summary>
    /// Fills a recycled cell from the friend at that index.
    /// </summary>
    private void OnItemRefresh(GameObject cell, int Index)
	{
        FacebookFriend user_info = invitableFriendsList[Index];
        
        // The "cell_" prefix plus the ID lets ClickInvite recover the friend ID from the clicked
        // cell.
        cell.name = "cell_" + user_info.FacebookID;

        UITexture picture   = cell.transform.Find("bg/picture").GetComponent<UITexture>();
        Photo photo         = NGUITools.AddMissingComponent<Photo>(cell);
        photo.SetInfoFromUrl(user_info.PictureUrl, picture, LayerMask.NameToLayer("NGUI"));

        UILabel name        = cell.GetComponentInChildren<UILabel>();
        name.trueTypeFont   = Config.Instance.FONT;
        name.text           = user_info.UserName;

        UIButton btn        = cell.GetComponentInChildren<UIButton>();
        // Friends who do not allow messages get the "icon_no" icon instead of an invite button
        // state.
        if(user_info.ALLOWED_MSG == false)
        {
            // 서버에게 메시지가 허용되지 않을 경우 아이콘 변경
            UISprite iconSpr    = btn.transform.Find("bg/icon").GetComponent<UISprite>();
            iconSpr.spriteName  = "icon_no";
        }
        else
        {
            // The button follows the friend's INVITE state, so a recycled cell keeps showing it.
            ChangeButtonImage(btn, user_info.INVITE);
        }
	}

	// Cell이 Click 될 때 호출된다.
	private void OnItemClick(GameObject go, int index)
	{
		ClickInvite(go);
	}

	// 초대 가능한 친구 리스트를 Facebook으로부터 받는다.
	public void Init()
	{
        // The wait flag stays raised until CompletedList arrives with the friend list.
        isOpenCompleted = true;
        CreatePopup();
        objInviteSendCell = Resources.Load("Over100/SocialUI/FriendsInviteSendCell") as GameObject;
        isWaitServerResponse = true;

        // The callback is registered before the request so the reply finds it.
        FacebookSDKManager.Instance.completeCallFunc = CompletedList;
        FacebookSDKManager.Instance.RequestInvitableFriendsList("?limit=50");
	}

    public void CompletedList(bool flag)
    {
        isWaitServerResponse = false;
        invitableFriendsList.Clear();
        // Copies the SDK manager's dictionary values in their enumeration order.
        invitableFriendsList = FacebookSDKManager.Instance.invitableFriendsList.Values.ToList();

        iCurCellCount       = 0;
        iMaxCellCount       = invitableFriendsList.Count;

        // Wired here rather than in Init because the cell count is only known once the list has
        // arrived.
        wrapper 			= _ScrollView.GetComponentInChildren<ScrollListWrapper>();
		wrapper.SetRefreshCallback(OnItemRefresh);
        wrapper.SetClickCallback(OnItemClick);
        wrapper.SpawnNewList(objInviteSendCell, iMaxCellCount, 0f);
        _ScrollView.ResetPosition();
    }

	// Friend Message Receive Popup을 화면에 보이게 만든다.
	public void Show()
	{
		objPrefab.SetActive(true);
	}

	// Friend Message Receive Popup을 화면에 보이지 않게 만든다.
	public void Hide()
	{
		objPrefab.SetActive(false);
	}

	// ////////////////////////////////////////
	// Create Function - Popup 생성 시작

	// Popup 생성
	private void CreatePopup()
	{
		// Parented under the shared popup background, with local scale and position reset.
		objPrefab						= Instantiate(Resources.Load("Over100/SocialUI/FriendsInviteSendPopup")) as GameObject;

		objPrefab.transform.parent		= FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f);

		_ScrollView						= objPrefab.GetComponentInChildren<UIScrollView>();
		_ScrollViewUIPanel				= _ScrollView.GetComponent<UIPanel>();
		_UIScrollBar 					= objPrefab.GetComponentInChildren<UIScrollBar>();

		// Scratch index reused for each parsed sprite suffix below.
		int i = 0;
        
        // 맘 초대 진행 바
        UIProgressBar[] uiProgressArray = objPrefab.GetComponentsInChildren<UIProgressBar>();

        foreach (UIProgressBar tempProgress in uiProgressArray)
        {
            if(tempProgress.name.Equals("InviteGage"))
            {
                progressInvitedGage = tempProgress;
                break;
            }
        }

		// Sprite 처리
		UISprite[] sprArray					= objPrefab.GetComponentsInChildren<UISprite>();

		foreach (UISprite sprTemp in sprArray)
		{
			// 타이틀
            if(sprTemp.name.Equals("CurInvitedText"))
            {
            	sprTemp.spriteName		= "invite_en";
            }
            // 보상 아이콘
            else if(sprTemp.name.Contains("RewardIcon_"))
            {
                // For example, "RewardIcon_2" goes into slot 2. Names must end in an integer
                // inside the array's range, or the conversion or the store throws.
                i = System.Convert.ToInt32(sprTemp.name.Replace("RewardIcon_", string.Empty));
                sprRewardIcon[i] = sprTemp;
            }
            // 보상 이름표
            else if(sprTemp.name.Contains("RewardBallon_"))
            {
                i = System.Convert.ToInt32(sprTemp.name.Replace("RewardBallon_", string.Empty));
                sprRewardBallon[i] = sprTemp;
            }
            // 메일
            else if(sprTemp.name.Contains("MailReward_"))
            {
                i = System.Convert.ToInt32(sprTemp.name.Replace("MailReward_", string.Empty));
                sprMailReward[i] = sprTemp;
            }
		} // : end foreach (UISprite


		// 라벨 처리
		UILabel[] labels 					= objPrefab.GetComponentsInChildren<UILabel>();

		foreach (UILabel labelTemp in labels)
		{
			if (labelTemp.name.Equals("Explain"))
			{
				labelTemp.trueTypeFont	= Config.Instance.FONT;
				labelTemp.text 			= Extern.GetMsg("KAKAOFRIEND_INVITE_MENT");
			}
            else if(labelTemp.name.Equals("CurInvitedCount"))
            {
                labelCurInvitedCount            = labelTemp;
                labelCurInvitedCount.text 		= string.Empty;
            }
		} // : end foreach (UILabel


		// Runs last because it needs the gauge and count label found above.
		SetCurrentInvitedCount();
	}

    // Cell 버튼 색 변경
    private void ChangeButtonImage(UIButton btn, bool IsInvited)
    {
        UISprite bgSpr      = btn.transform.Find("bg").GetComponent<UISprite>();
        UISprite iconSpr    = btn.transform.Find("bg/icon").GetComponent<UISprite>();

        // An invited friend's button is dimmed, shows a heart and loses its collider so it cannot
        // be invited again; otherwise it is restored.
        if(IsInvited)
        {
            bgSpr.alpha 		= 0.5f;
            iconSpr.spriteName  = "icon_heart";
			btn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
			bgSpr.alpha 		= 1.0f;
            iconSpr.spriteName  = "icon_invite";
			btn.GetComponent<BoxCollider>().enabled = true;
        }

        iconSpr.MakePixelPerfect();
    }

    /// <summary>
    /// Tiers: under 10 gives -1, 10 to 29 gives 0, 30 to 49 gives 1, and 50 or more gives 2. For
    /// example, 35 invites gives grade 1.
    /// </summary>
    private int GetRewardGrade()
    {
        int CurCount = FacebookSDKManager.Instance.m_invitedUserCnt;

        if(CurCount < 10)
            return -1;
        else if(CurCount >= 10 && CurCount < 30)
            return 0;
        else if(CurCount >= 30 && CurCount < 50)
            return 1;

        return 2;
    }

    private void SetCurrentInvitedCount()
    {
        int invitedCount = 0;

        labelCurInvitedCount.text = FacebookSDKManager.Instance.m_invitedUserCnt.ToString();

        invitedCount        = FacebookSDKManager.Instance.m_invitedUserCnt;
        // The gauge fills at 50 invites. For example, 35 gives 0.7 and 60 is clamped to 1.
        float GageCount     = invitedCount / 50.0f;

        if(GageCount > 1.0f)
            GageCount = 1.0f;

        progressInvitedGage.value   = GageCount;
        int rewardGrade 			= GetRewardGrade();

        // Dims every tier reached up to the current grade. At grade -1 the loop does not run.
        for(int i=0; i<=rewardGrade; ++i)
        {
            sprRewardIcon[i].alpha      = 0.5f;
            sprRewardBallon[i].alpha    = 0.5f;
        }

        // One mail per 10 invites. For example, 35 dims the first three mail icons, and the i <= 4
        // check stops at the fifth icon.
        int MailCount               = invitedCount / 10;

        for(int i=0; i<MailCount; ++i)
        {
			if(i <= 4)
				sprMailReward[i].alpha      = 0.5f;
        }
    }

    // 친구 초대하기
    private void ClickInvite(GameObject objCell)
    {
		objCurrentInviteCell = objCell;
        // Recovers the friend ID from the cell name set in OnItemRefresh.
        curUserID = objCell.name.Replace("cell_", string.Empty);
        FacebookSDKManager.Instance.SendInviteFriend(curUserID);
    }

    private void SendInviteFriend()
    {
        // Raises the wait flag, then passes the stored friend ID to KakaoSDKManager.
        isWaitServerResponse = true;
        KakaoSDKManager.Instance.SendInviteFriend(9125, curUserID);
    }

    // 서버에서 성공 응답을 받았다.
    public void CompletedServerResponse(MoneyTypes type, int cnt)
    {
        isWaitServerResponse        = false;

        // Updates the stored cell immediately, then the friend entry, so later refreshes of
        // recycled cells keep it invited.
        UIButton btn = objCurrentInviteCell.GetComponentInChildren<UIButton>();
        ChangeButtonImage(btn, true);

        foreach (FacebookFriend friend in invitableFriendsList)
        {
            // Compares by string against the ID parsed from the cell name.
            if (friend.FacebookID.ToString() == curUserID)
                friend.INVITE = true;
        }
        SetCurrentInvitedCount();

		// The reward effect starts at the current tier's icon, or at the origin when fewer than 10
		// friends are invited.
		if(type != MoneyTypes.None)
		{
			Vector3 rewardPos 		= new Vector3(0, 0, 0);
            int rewardGrade         = GetRewardGrade();

            if(rewardGrade >= 0)
            {
                rewardPos           = sprRewardIcon[rewardGrade].transform.localPosition;
            }

			GameExtern.Instance.CreateInGameMoneyEffect(type, cnt, rewardPos, null);

			// An achievement is reported when the grade is 1, which means 30 to 49 invites.
			if(rewardGrade == 1)
			{
				GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_PLACEHOLDER");
			}
		}

        bool IsEvent = false;

        // Only counts of 10, 20, 30, 40 and 50 on KakaoSDKManager trigger the social reward
        // request; 1 and every other count do not.
        switch(KakaoSDKManager.Instance.m_invitedUserCnt)
        {
            case 1:
                break;

            case 10:
                IsEvent = true;
                break;

            case 20:
                IsEvent = true;
                break;

            case 30:
                IsEvent = true;
                break;

            case 40:
                IsEvent = true;
                break;

            case 50:
                IsEvent = true;
                break;
        }

        if(IsEvent == true)
            SendSocialPacket();
    }

    // 서버에서 실패 응답을 받았다.
    public void ErrorServerResponse(string Error)
    {
        // Only clears the flag; the button and counts are left as they were.
        isWaitServerResponse        = false;
    }

    private void SendSocialPacket()
	{
		ModelManager 	modelMgr			= ModelManager.Instance;
		// Builds a request carrying the session key and the social ID under the SOCIAL command.
		// VirtualServer queues it, and the reply goes to RecvSocialPacket.
		Request 		reqPrefab 			= (new GameObject("Request")).AddComponent< Request >();

        reqPrefab.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
        reqPrefab.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
		reqPrefab.DoneFun					= RecvSocialPacket;
		reqPrefab.m_nCmd 					= Cmds.SOCIAL;

		VirtualServer.Instance.PushPacket(reqPrefab);
	}

    private void RecvSocialPacket(JSONNode response, Errors error)
    {
        // Any non-zero error drops the reply silently.
        if((int)error != 0)
        {
            return;
        }

		JSONArray postArray;
		// The rewarded mails come from gift.post_list and go to the operator mail manager, after a
		// toast is shown.
		postArray	= response["gift"]["post_list"] as JSONArray;

		DefaultToast.Instance.Init(Extern.GetMsg("FRIEND_INVITE_REWARD_INFO"), 2f, 0, 0);
		OperaterMailManager.Instance.Init(postArray);

		// The new-mail badge is refreshed only in the two world scenes, and only if the world menu
		// exists.
		if(Extern.m_CurScene == SCENE.FIRST_WORLD
			|| Extern.m_CurScene == SCENE.SECOND_WORLD)
		{
			if( WorldMenuUI.IsCreatedInstance() == true )
				WorldMenuUI.Instance.CheckNewMail();

		} // : end if(Extern.m_CurScene == SCENE.WORLD)
    }



	//////////////////////////////////
	//
	//
	//////////////////////////////////
	public void Release()
	{
		// Destroys the prefab and this object.
		Destroy(objPrefab);
		Destroy(gameObject);

		objPrefab			= null;
	} //

	public void DisablePrefab()
	{
        // Hides the prefab only when it exists, unlike Hide, which assumes Init has run.
        if(objPrefab != null)
            objPrefab.SetActive(false);
	} // : end DisablePrefab
    
}
