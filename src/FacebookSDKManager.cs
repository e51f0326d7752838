/*
 * Wraps the Facebook Unity SDK in a lazily created singleton component. It initializes the SDK,
 * logs in, fetches the player's profile and the paged friend list, and drives the invite, gift,
 * share and Canvas payment dialogs. Results come back through two single callback slots: m_Func
 * for init, login and profile requests, and completeCallFunc for share, invite and gift flows, so
 * a newer call replaces the callback of one still pending. Friend records live in myFriendDic,
 * keyed by Facebook ID, and game-server responses add gift, invite and score data to them. The set
 * of friends whose scores are fetched is kept in PlayerPrefs as a comma-separated string.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookSDKManager : MonoBehaviour
{

    /// <summary>
    /// The one callback slot shared by Init, Join and RequestMyInfo; each of these overwrites it,
    /// and the matching SDK callback invokes whatever is stored when the response arrives.
    /// </summary>
    private MyFaceBookFunc m_Func = null;
    public string StateMsg = string.Empty;

    /// <summary>
    /// Completion callback for share, invitable-list, gift send and gift receive flows; callers
    /// assign it (directly or via Before/AfterInviteableFriendList) before starting the flow.
    /// </summary>
    public MyFaceBookFunc completeCallFunc = null;

    public int m_InviteTodayCnt = 0;
    public int m_invitedUserCnt = 0;
    public int m_GiftTodayCnt = 0;


    public List<string> invitedFriendData = new List<string>();
    public List<string> sendGiftFriendData = new List<string>();
    /// <summary>
    /// Maps a sender's user ID to the gift count reported by the game server; filled by
    /// SetFriendInfoFromServer and emptied after a successful gift-receive packet.
    /// </summary>
    public Dictionary<string, int> recvGiftFriendData = new Dictionary<string, int> ();

    /// <summary>
    /// Set to the UTC date in yyyy-MM-dd form whenever server social data is applied, e.g.
    /// "2024-03-05" style text.
    /// </summary>
    public string m_SocialPacketTime = string.Empty;

    public bool isMyFriendListReceived = false;
    public bool isInvitableFriendListReceived = false;

    public bool isMyInfoReceived = false;

    public string m_BeforeUrl = string.Empty;
    public string m_AfterUrl = string.Empty;
    public string m_InviteUUID = string.Empty;

    public Dictionary<string, FacebookFriend> myFriendDic = new Dictionary<string, FacebookFriend>();
    /// <summary>
    /// Holds senders from the server's received-gift list who are not in myFriendDic, so their gift
    /// counts are still tracked under a placeholder name.
    /// </summary>
    public Dictionary<string, FacebookFriend> myUnknownFriendDic = new Dictionary<string, FacebookFriend> ();

    public Dictionary<string, FacebookFriend> invitableFriendsList = new Dictionary<string, FacebookFriend>();
    public List<FacebookFriend> recvGiftList = new List<FacebookFriend>();
    public List<string> recvApprequetList = new List<string>();
    /// <summary>
    /// Facebook IDs whose scores are requested from the game server; loaded from and saved to the
    /// PREF_FRIENDS_SCORE_LIST PlayerPrefs key.
    /// </summary>
    public List<string> friendsAllowScoreList = new List<string>();

    /// <summary>
    /// Set true by Join when a session already exists and false after a fresh login or logout;
    /// RequestMyInfoCallback passes this value to m_Func.
    /// </summary>
    public bool _login = false;
    private IAP _IAP = null;
    private static FacebookSDKManager _Instance = null;
    private static InitDelegate rh = null;
    private string _FacebookID = string.Empty;
    private static string LINK_URL = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID/";
    public static string PHOTO_URL = "https://cdn.game.example/facebook_share/";

    public Dictionary<string, object> _LogDic = new Dictionary<string, object>();
    public FacebookSDKManager()
    {
    }

    /// <summary>
    /// Returns an existing scene instance if one is found; otherwise creates a new GameObject with
    /// this component and marks it DontDestroyOnLoad. An instance found in the scene is not marked
    /// persistent here.
    /// </summary>
    public static FacebookSDKManager Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(FacebookSDKManager)) as FacebookSDKManager;
                if (!_Instance)
                {
                    GameObject manager = new GameObject();
                    manager.name = "FacebookSDKManager";
                    _Instance = manager.AddComponent(typeof(FacebookSDKManager)) as FacebookSDKManager;
                    DontDestroyOnLoad(manager);
                }
            }

            return _Instance;
        }
    }
    public string FacebookID
    {
        get
        {
            return _FacebookID;
        }
        set
        {
            _FacebookID = value;
        }
    }
    /// <summary>
    /// Resets friend collections and received flags, then either starts SDK initialization (result
    /// reported later through InitCallback) or, if the SDK is already initialized, activates the
    /// app and reports success at once. The score-friend list is reloaded from PlayerPrefs in both
    /// cases, before any async init completes.
    /// </summary>
    public void Init(MyFaceBookFunc Func)
    {
        FB.GraphApiVersion = "v3.0";

        Clear();
        isMyFriendListReceived = false;
        isMyInfoReceived = false;

        m_Func = Func;

        if (FB.IsInitialized == false)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
            if (m_Func != null)
                m_Func(true);
        }

        LoadFriendScoreDic();
    }

    /// <summary>
    /// Callback-free variant: initializes if needed and activates the app either way, without
    /// touching friend state or m_Func.
    /// </summary>
    public void Init()
    {
        if (FB.IsInitialized == false)
        {
            FB.Init(delegate()
            {
                FB.ActivateApp();
            });
        }
        else
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Applies the game server's social snapshot. Today's gift count is the length of
    /// gift.today_sent, and friends in that list get SEND_TICKET = 3. Received gifts update Gift on
    /// known friends or on placeholder entries in myUnknownFriendDic. Each received user_id must
    /// appear once, because Dictionary.Add throws on a repeated key. For the SEND_TICKET and Gift
    /// values to be set, myFriendDic should already be filled.
    /// </summary>
    public void SetFriendInfoFromServer(SimpleJSON.JSONNode json)
    {
        m_SocialPacketTime = DateTime.UtcNow.ToString("yyyy-MM-dd");


        m_InviteTodayCnt = json["invite"]["today"].AsInt;
        m_invitedUserCnt = json["invite"]["invite_total_count"].AsInt;
        m_GiftTodayCnt = json["gift"]["today_sent"].Count;

        invitedFriendData.Clear ();
        for (int i = 0; i < json["invite"]["list"].Count; ++i) {
            invitedFriendData.Add(json["invite"]["list"][i].Value);
        }

        sendGiftFriendData.Clear ();
        for (int i = 0; i < json["gift"]["today_sent"].Count; ++i) {
            string userId = json["gift"]["today_sent"][i].Value;
            sendGiftFriendData.Add(userId);

            if (myFriendDic.ContainsKey (userId)) {
                myFriendDic[userId].SEND_TICKET = 3;
            }
        }

        recvGiftFriendData.Clear ();
        for (int i = 0; i < json["gift"]["received"].Count; ++i) {
            string userId = json["gift"]["received"][i]["user_id"].Value;
            int count = json["gift"]["received"][i]["count"].AsInt;
            recvGiftFriendData.Add (userId, count);

            if (myFriendDic.ContainsKey (userId)) {
                myFriendDic[userId].Gift = count;
            } else if (!myUnknownFriendDic.ContainsKey (userId)) {
                FacebookFriend friend = new FacebookFriend(userId, "Unknown", string.Empty, false);
                friend.Gift = count;
                myUnknownFriendDic.Add (userId, friend);
            } else {
                myUnknownFriendDic[userId].Gift = count;
            }
        }

        // Refreshes the world menu's new-item mark only if that UI exists, so this can run before
        // the menu is built.
        if (WorldMenuUI.IsCreatedInstance ()) {
            WorldMenuUI.Instance.CheckNewMark ();
        }
    }

    /// <summary>
    /// Empties the Facebook-sourced collections only; server-sourced lists such as
    /// invitedFriendData, recvGiftFriendData and myUnknownFriendDic are kept.
    /// </summary>
    public void Clear()
    {
        myFriendDic.Clear();
        invitableFriendsList.Clear();
        recvGiftList.Clear();
        recvApprequetList.Clear();
    }


    #region [FaceCook Init, Login 이벤트]
    /// <summary>
    /// SDK init completion: activates the app and reports true when initialization succeeded, false
    /// otherwise.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            if (m_Func != null)
                m_Func(true);
        }
        else
        {
            if (m_Func != null)
                m_Func(false);
        }
    }

    /// <summary>
    /// Pauses game time while an SDK overlay hides the game (timeScale 0) and resumes it at 1 when
    /// the game is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    #endregion
    /// <summary>
    /// Picks an entry from LocalData.DUMMY_FACEBOOK_IDS by the index stored in PlayerPrefs; a
    /// missing pref reads as 0, the first entry, and an index past the end throws.
    /// </summary>
    private void SetFacebookID()
    {

        KeyValuePair<string, string>[] array = LocalData.DUMMY_FACEBOOK_IDS.ToArray<KeyValuePair<string, string> >();

        this.FacebookID = array[PlayerPrefs.GetInt("PREF_DUMMY_FACE_BOOK_IDS")].Value;
    }

    /// <summary>
    /// If a session already exists, sets _login and reports success immediately without a dialog;
    /// otherwise it requests public_profile, email and user_friends and waits for AuthCallback.
    /// </summary>
    public void Join(MyFaceBookFunc Func)
    {
        m_Func = Func;

        if (FB.IsLoggedIn) {
            _login = true;
            if(m_Func != null)
                m_Func(true);
            return;
        }

        var perms = new List<string>() { "public_profile", "email", "user_friends"};

        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public bool Login { get { return FB.IsLoggedIn; } }

    /// <summary>
    /// On success, copies the token's user ID into FacebookID and Config.PLATFORM_ID before
    /// notifying m_Func, so later Graph and server calls can use it.
    /// </summary>
    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            FacebookID = aToken.UserId;
            Config.Instance.PLATFORM_ID = FacebookID;
            StateMsg = "Login success";
            _login = false;

            if (m_Func != null)
                m_Func(true);
        }
        else
        {
            if (m_Func != null)
                m_Func(false);
        }
    }

    /// <summary>
    /// Ends the SDK session and wipes the stored ID and Facebook-sourced friend data, so
    /// GetFacebookMyInfo returns null until RequestMyInfo runs again.
    /// </summary>
    public void Logout()
    {
        FB.LogOut();
        StateMsg = "Logout!";
        _login = false;

        _FacebookID = string.Empty;
        Clear();
    }

    #region [내 정보를 얻는 내용]
    /// <summary>
    /// Asks the Graph API for the current user's id, name and picture; the answer is handled by
    /// RequestMyInfoCallback.
    /// </summary>
    public void RequestMyInfo(MyFaceBookFunc Func)
    {
        m_Func = Func;
        string query = "me?fields=id,name,picture";
        FB.API(query, HttpMethod.GET, RequestMyInfoCallback);
    }

    private void RequestMyInfoCallback(IGraphResult result)
    {

        isMyInfoReceived = true;
        // An error response, or the empty-body check below, logs out, re-runs FB.Init and returns
        // to the title scene without calling m_Func.
        if (string.IsNullOrEmpty(result.Error) == false)
        {
            isMyInfoReceived = false ;
            Logout();
            FB.Init ();

            Extern.GoTitleScene ();
            return;
        }

        if (result.RawResult.Length < 1)
        {
            isMyInfoReceived = false;
            Logout();
            FB.Init ();

            Extern.GoTitleScene ();
            return;
        }

        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(result.RawResult);

        FacebookFriend friend = new FacebookFriend(json["id"].Value, json["name"].Value, json["picture"]["data"]["url"].Value, true);
        
        // Updates FacebookID from the profile and stores the player in myFriendDic under that ID,
        // which is how GetFacebookMyInfo finds the player later.
        FacebookID = friend.FacebookID;
        Config.Instance.PLATFORM_ID = FacebookID;

        if (myFriendDic.ContainsKey(friend.FacebookID) == false)
            myFriendDic.Add(friend.FacebookID, friend);

        if(m_Func != null)
            m_Func(_login);
    }

    /// <summary>
    /// Rebuilds GameExtern's friend map from the player's own record. If RequestMyInfo has not
    /// stored the player yet, it stops after creating an empty map. For each area except AREA_NONE
    /// that has saved stage data, the map value comes from the first field of the last stage entry,
    /// and scores come from the whole stage list.
    /// </summary>
    public void SetFriendFromMyInfo()
    {
        if (null != GameExtern.Instance.m_FaceBookFriend) {
            GameExtern.Instance.m_FaceBookFriend.Clear ();
            GameExtern.Instance.m_FaceBookFriend = null;
        }

        GameExtern.Instance.m_FaceBookFriend = new FacebookFriendMap();

        LocalData localData = LocalData.Instance;

        FacebookFriend myInfo = GetFacebookMyInfo();
        if (null == myInfo)
            return;

        SimpleJSON.JSONNode json;
        foreach (AreaItems areaItem in Enum.GetValues(typeof(AreaItems))) {

            if (AreaItems.AREA_NONE == areaItem)
                continue;

            json = localData.Load(areaItem, HashItems.STAGES);
            if (json.Count > 0) {
                myInfo.SetMap(areaItem, json[json.Count-1][0].AsInt);
                myInfo.SetScore(areaItem, json);
            }
        }

        myInfo.AddFriend ();
    }

    public FacebookFriend GetFacebookMyInfo()
    {
        if (myFriendDic.ContainsKey(FacebookID))
            return myFriendDic[FacebookID];

        return null;
    }
    #endregion

    #region [친구 리스트를 가저오는 내용]
    /// <summary>
    /// Does nothing when not logged in. Otherwise it clears the received flag and requests one page
    /// of /me/friends; the query must start with "?", as the default and a paging URI's Query do.
    /// </summary>
    public void RequestMyFriendsList(string query = "?fields=id,name,picture.width(150).height(150)")
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        isMyFriendListReceived = false;
        
        FB.API("/me/friends" + query, HttpMethod.GET, RequestMyFriendsListCallback);
    }

    /// <summary>
    /// Loads the friend list from the Resources text asset Data/Friend instead of the Graph API,
    /// then runs the same score-list setup and score request.
    /// </summary>
    public void RequestMyFriendsListFromFile()
    {
        TextAsset file = (TextAsset)Resources.Load("Data/Friend");

        SetMyFriendsList(SimpleJSON.JSONNode.Parse(file.ToString()));
        SetfriendScoreList();
        RequestFriendsScore ();

    }

    #region [친구스코어]

    /// <summary>
    /// Sends the pipe-joined social IDs to the game server. On success, it passes each returned
    /// score entry to the matching friend's InitScore; keys not in myFriendDic are ignored.
    /// </summary>
    private void SendFriendScorePacket(string social_id)
    {
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(social_id, "socialid");
        request.DoneFun = delegate(SimpleJSON.JSONNode response, Errors error)
        {
            if (error == Errors.None)
            {
                foreach (string socialKey in response["scores"].Keys)
                {
                    if (myFriendDic.ContainsKey(socialKey))
                        myFriendDic[socialKey].InitScore(response["scores"][socialKey]);
                }
            }
        };

        request.JsonAskFriend(Cmds.FRIEND_SCORE);
    }

    public void RequestFriendsScore()
    {
        string social_id = string.Empty;
        // Selects the player's own record (ME) plus friends in friendsAllowScoreList. IDs are
        // joined with "|" and the trailing separator is cut, e.g. "a", "b" becomes "a|b|" and then
        // "a|b".
        List<FacebookFriend> lstFriends = myFriendDic.Values.Where(a => (a.ME || friendsAllowScoreList.Contains(a.FacebookID) == true)).ToList();
        if (0 == lstFriends.Count)
            return;

        lstFriends.ForEach(delegate(FacebookFriend friend) {
            social_id += friend.FacebookID + "|";
        });

        SendFriendScorePacket(social_id.Substring(0, social_id.Length - 1));
    }

    /// <summary>
    /// Reloads the saved list, counts how many saved IDs are still friends, and replaces the list
    /// with a fresh default when it is new and empty, when none of its IDs match, or when it lacks
    /// the player's PlatformID. Example: a saved list whose friends all left gives prev_cnt 0 and
    /// is regenerated and saved.
    /// </summary>
    public void SetfriendScoreList()
    {
        LoadFriendScoreDic();

        int prev_cnt = 0;
        friendsAllowScoreList.ForEach(delegate(string a) {
            if (myFriendDic.ContainsKey(a))
                prev_cnt++;
        });

        bool condition = (prev_cnt == 0 || friendsAllowScoreList.Contains(GameSetting.Instance.PlatformID) == false);
       if ((PlayerPrefs.HasKey("PREF_FRIENDS_SCORE_LIST") == false && friendsAllowScoreList.Count == 0) || condition)
        {
            friendsAllowScoreList = GetDefaultfriendScoreList();
            SaveFriendScoreDic();
        }
    }

    /// <summary>
    /// Shuffles the friends and takes IDs other than the player's own while the list holds 50 or
    /// fewer, so up to 51 entries. With ContainMe and 50 or more entries, slot 0 is overwritten
    /// with the player's ID (80 friends gives 51 IDs); otherwise the ID is appended (10 friends
    /// gives 11).
    /// </summary>
    private List<string> GetDefaultfriendScoreList(bool ContainMe = true)
    {
        List<string> lstList = new List<string>();
        List<KeyValuePair<string, FacebookFriend>> lstToList = ShuffleList<KeyValuePair<string, FacebookFriend>>(myFriendDic.ToList());

        lstToList.ForEach(delegate(KeyValuePair<string, FacebookFriend> pair) {
            if (lstList.Count <= 50 && pair.Value.FacebookID != GameSetting.Instance.PlatformID)
                lstList.Add(pair.Value.FacebookID);
        });

        if (ContainMe)
        {
            if (lstList.Count >= 50) {
                lstList[0] = GameSetting.Instance.PlatformID;
            } else {
                lstList.Add(GameSetting.Instance.PlatformID);
            }
        }

        return lstList;
    }

    #endregion

    /// <summary>
    /// Adds each friend on this page to myFriendDic, keeping an existing record when an ID repeats.
    /// The next page is followed when paging.next is a real value node (JSONData). Only the last
    /// page marks the list received and triggers score-list setup and the score request, so those
    /// run once per full fetch.
    /// </summary>
    public void SetMyFriendsList(SimpleJSON.JSONNode json)
    {
        string nextUrl = string.Empty;
        for (int i = 0; i < json["data"].Count; ++i)
        {
            FacebookFriend friend = new FacebookFriend(json["data"][i]["id"].Value, json["data"][i]["name"].Value, json["data"][i]["picture"]["data"]["url"].Value, false);
            if (myFriendDic.ContainsKey(friend.FacebookID) == false)
                myFriendDic.Add(friend.FacebookID, friend);
        }

        if (json["paging"]["next"].GetType().Name == "JSONData")
        {
            // Only the query part of the next-page URL is reused, since RequestMyFriendsList
            // prefixes /me/friends itself.
            Uri uri = new Uri(json["paging"]["next"].Value);
            RequestMyFriendsList(uri.Query);
        }
        else
        {
            isMyFriendListReceived = true;
            StateMsg = "Request Success";

            SetfriendScoreList();
            RequestFriendsScore();
        }
    }

    /// <summary>
    /// Errors and empty bodies are dropped silently, leaving isMyFriendListReceived false.
    /// </summary>
    private void RequestMyFriendsListCallback(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        if (result.RawResult.Length < 1)
        {
            return;
        }

        SetMyFriendsList(SimpleJSON.JSONNode.Parse(result.RawResult));
    }
    #endregion

    #region [피드 공유]
    /// <summary>
    /// Returns without invoking completeCallFunc when not logged in; otherwise it opens the share
    /// dialog for LINK_URL with the caller's text and image URL.
    /// </summary>
    public void FeedShare(string photo_url, string Ment)
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.ShareLink(new Uri(LINK_URL), "#CookingAdventure (Google Play, Apple AppStore)", Ment, new Uri(photo_url), FeedShareCallback);
    }

    private void FeedShareCallback(IShareResult result)
    {
        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(result.RawResult);

        bool bSuccess = false;
        // A share counts as successful only when it is neither cancelled nor errored.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            bSuccess = false;
        }
        else
        {
            bSuccess = true;
        }

        if(completeCallFunc != null)
            completeCallFunc(bSuccess);
    }
	#endregion


	#region [친구초대]
    /// <summary>
    /// Without a login, it reports false at once. Otherwise it clears the paging URLs and invitable
    /// list, then opens a request dialog limited to friends who do not use the app, with no
    /// recipient cap.
    /// </summary>
    public void RequestInvitableFriendsList(string query = "")
    {
        if (!Login)
        {
            if (completeCallFunc != null)
                completeCallFunc(false);
            return;
        }
        m_AfterUrl = string.Empty;
        m_BeforeUrl = string.Empty;
        invitableFriendsList.Clear();
        isInvitableFriendListReceived = false;

        int? to = null;
        FB.AppRequest("Enjoy Together!", filters: new List<object>() { "app_non_users" }, maxRecipients: to, data: "", title: "Invite friends and have fun together!", callback: InvitableFriendsListCallback);
    }

    /// <summary>
    /// Reports true to completeCallFunc on every dialog result; the result's cancel and error
    /// fields are not checked here.
    /// </summary>
    private void InvitableFriendsListCallback(IAppRequestResult result)
    {
        if (completeCallFunc != null)
            completeCallFunc(true);
    }

    /// <summary>
    /// Follows a stored paging URL only when it is longer than 10 characters; otherwise, including
    /// when empty, it reports false.
    /// </summary>
    public void BeforeInviteableFriendList(MyFaceBookFunc func)
    {
        completeCallFunc = func;
        if(m_BeforeUrl.Length > 10)
        {
            Uri uri = new Uri(m_BeforeUrl);
            RequestInvitableFriendsList(uri.Query);
        }
        else
        {
            if (completeCallFunc != null)
                completeCallFunc(false);
        }
    }

    public void AfterInviteableFriendList(MyFaceBookFunc func)
    {
        completeCallFunc = func;
        if (m_AfterUrl.Length > 10)
        {
            Uri uri = new Uri(m_AfterUrl);
            RequestInvitableFriendsList(uri.Query);
        }
        else
        {
            if (completeCallFunc != null)
                completeCallFunc(false);
        }
    }

    /// <summary>
    /// Sends an app request to the given IDs with data "invite"; the result goes to
    /// InviteFriendCallback.
    /// </summary>
    public void IniviteFriend(List<string> inviteList)
    {
        FB.AppRequest("Enjoy Together!", inviteList, null, null, null, "invite", null, InviteFriendCallback);
    }

    private void InviteFriendCallback(IAppRequestResult result)
    {
        if ((result.Cancelled || !String.IsNullOrEmpty(result.Error)))
        {
            // When cancelled without an error, string.Empty plus a null Error gives an empty
            // message to the popup.
            FriendsInviteSendPopup.Instance.ErrorServerResponse(string.Empty + result.Error);
        }
        else
        {
        }
    }
    #endregion

	#region [선물보내기]
    /// <summary>
    /// Does nothing unless logged in. The "ticket" data string is what RecvGiftCallback later looks
    /// for to recognize gift requests.
    /// </summary>
    public void SendGift(List<string> toList)
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.AppRequest("We've send you luckyball tickets. Check out Cooking Adventure!", toList, null, null, null, "ticket", null, SendGiftCallback);
    }
    #endregion

    #region Canvas Payment
    /// <summary>
    /// Stores the IAP handler so the payment callback can report back to it, then starts a Canvas
    /// payment for one unit of PID with the caller's payload.
    /// </summary>
    public void CanvasPurchase(IAP curIAP, string PID, string PayLoad)
    {
        _IAP = curIAP;

        FB.Canvas.Pay(PID, "purchaseitem", 1, null, null, PayLoad, null, null, CanvasPurchaseCallback);
    }

    private void CanvasPurchaseCallback(IPayResult result)
    {
        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(result.RawResult);
        if (result.Cancelled)
        {
            // A cancelled payment is passed to the stored IAP handler's Cancel.
            _IAP.Cancel(string.Empty);
        }
        else
        {

        }
    }

    #endregion
    /// <summary>
    /// Notifies completeCallFunc only on success; a cancelled or failed gift dialog leaves the
    /// callback uncalled.
    /// </summary>
    private void SendGiftCallback(IAppRequestResult result)
    {
        if ((result.Cancelled || !String.IsNullOrEmpty(result.Error)))
        {
            return;
        }

        if (completeCallFunc != null)
            completeCallFunc(true);
    }

    /// <summary>
    /// Clears the received-gift lists, then fetches up to 100 app requests; an extra query is
    /// appended to the limit parameter, so it should begin with "&amp;".
    /// </summary>
    public void RecvGift(string query = "")
    {
        recvGiftList.Clear();
        recvApprequetList.Clear();

        FB.API("/me/apprequests?limit=100" + query, HttpMethod.GET, RecvGiftCallback);
    }

    private void RecvGiftCallback(IGraphResult result)
    {
        if ((result.Cancelled || !String.IsNullOrEmpty(result.Error)))
        {
            return;
        }

        SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(result.RawResult);
        // Counts only requests whose data contains "ticket" and whose sender is in myFriendDic.
        // Each request adds one to that friend's Gift, but the friend is listed once in
        // recvGiftList; e.g. three requests from one friend give Gift +3 and one list entry. Each
        // request ID is kept for DeleteGift.
        for (int i = 0; i < json["data"].Count; ++i)
        {
            if (json["data"][i]["data"].Value.Contains("ticket"))
            {
                string fromId = json["data"][i]["from"]["id"].Value;
                if (myFriendDic.ContainsKey(fromId))
                {
                    FacebookFriend friend = myFriendDic[fromId];
                    friend.Gift++;
                    if (!recvGiftList.Contains(friend))
                        recvGiftList.Add(friend);

                    recvApprequetList.Add(json["data"][i]["id"].Value);
                }
            }
        }

        if (completeCallFunc != null)
            completeCallFunc(true);
    }

    /// <summary>
    /// Issues a Graph DELETE for every recorded request ID; recvApprequetList itself is only
    /// emptied by the next RecvGift.
    /// </summary>
    public void DeleteGift()
    {
        recvGiftList.Clear();
        for (int i = 0; i < recvApprequetList.Count; ++i)
        {
            string requestId = recvApprequetList[i];
            FB.API("/" + requestId, HttpMethod.DELETE, null);
        }
    }

    private void DeleteGiftCallback(IGraphResult result)
    {
        if ((result.Cancelled || !String.IsNullOrEmpty(result.Error)))
        {
            return;
        }
    }

    /// <summary>
    /// Targets only friends whose SEND_TICKET equals 2, pipe-joined without a trailing separator;
    /// an empty selection still sends an empty target. The packet goes through VirtualServer, and
    /// RecvSocialGiftPacket handles the reply.
    /// </summary>
    public void SendSocialGiftPacket(List<FacebookFriend> list)
    {
        string target = string.Empty;

        foreach(FacebookFriend friend in list) {
            if (friend.SEND_TICKET == 2)
                target += friend.FacebookID + "|";
        }

        if (target.Length > 0)
            target = target.Substring(0, target.Length - 1);

        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(Instance.FacebookID, "social_id");
        request.JsonInsertString(target, "target");
        request.DoneFun = new DoneFunc(RecvSocialGiftPacket);
        request.m_nCmd = Cmds.SOCIAL_GIFT_SEND;
        VirtualServer.Instance.PushPacket(request);
    }

    private void RecvSocialGiftPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.None) {
            FriendsGiftSendPopup.Instance.ErrorServerResponse ();
            return;
        }
        
        // The gift count is replaced by the server's today_sent length. New IDs are appended
        // without duplicates and marked SEND_TICKET = 3, matching SetFriendInfoFromServer.
        m_GiftTodayCnt = response["gift"]["today_sent"].Count;
        for (int i = 0; i < m_GiftTodayCnt; ++i)
        {
            string userId = response["gift"]["today_sent"][i].Value;
            if (!sendGiftFriendData.Contains(userId))
            {
                sendGiftFriendData.Add(userId);

                if (myFriendDic.ContainsKey (userId)) {
                    myFriendDic[userId].SEND_TICKET = 3;
                }
             }
        }

        int addAmount = response["user"]["add_coin"].AsInt;

        // Notify complete
        if(FriendsGiftSendPopup.IsCreatedInstance())
            FriendsGiftSendPopup.Instance.CompletedServerResponse(addAmount);
    }

    /// <summary>
    /// Asks the game server to claim received social gifts for this Facebook ID; the reply is
    /// handled by RecvRecvSocialGiftPacket.
    /// </summary>
    public void SendRecvSocialGiftPacket()
    {
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(Instance.FacebookID, "social_id");
        request.DoneFun = new DoneFunc(RecvRecvSocialGiftPacket);
        request.m_nCmd = Cmds.SOCIAL_GIFT_RECIVE;
        VirtualServer.Instance.PushPacket(request);
    }

    private void RecvRecvSocialGiftPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.None) {
            FriendsGiftReceivePopup.Instance.ErrorServerResponse ();
            return;
        }

        // After a successful claim, the locally held received-gift counts are dropped; the tickets
        // granted are shown in the popup if it exists and logged to analytics.
        recvGiftFriendData.Clear ();

        int addTicket = response["user"]["add_ticket"].AsInt;

        if(FriendsGiftReceivePopup.IsCreatedInstance())
            FriendsGiftReceivePopup.Instance.CompletedServerResponse(addTicket);

        GameAnalyticsManager.Instance.GAMoenyGetLog("gift send to friend", "GiftTicket", "Ticket", addTicket);
    }

    /// <summary>
    /// Remembers the UUID and, only if it is in invitableFriendsList, sends an invite dialog to
    /// that entry's _InviteTempID.
    /// </summary>
    public void SendInviteFriend(string uuid)
    {
        m_InviteUUID = uuid;
        if (invitableFriendsList.ContainsKey(uuid))
        {
            List<string> inviteList = new List<string>();
            inviteList.Add(invitableFriendsList[uuid]._InviteTempID);
            IniviteFriend(inviteList);
        }
    }

    /// <summary>
    /// Reports an invite UUID to the game server through VirtualServer; the reply is handled by
    /// RecvInvitePacket.
    /// </summary>
    private void SendInvitePacket(string uuid)
    {
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(uuid, "uuid");
        request.DoneFun = new DoneFunc(RecvInvitePacket);
        request.m_nCmd = Cmds.SOCIAL_INVITE;
        VirtualServer.Instance.PushPacket(request);
    }

    private void RecvInvitePacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.None) {
            FriendsInviteSendPopup.Instance.ErrorServerResponse (string.Empty);
            return;
        }

        // Refreshes invite counters and the invited list from the server, marking matching
        // invitable entries as INVITE.
        m_InviteTodayCnt = response["invite"]["today"].AsInt;
        m_invitedUserCnt = response["invite"]["invite_total_count"].AsInt;

        invitedFriendData.Clear ();
        for (int i = 0; i < response["invite"]["list"].Count; ++i) {
            string userId = response["invite"]["list"][i].Value;

            if (invitableFriendsList.ContainsKey(userId))
            {
                invitableFriendsList[userId].INVITE = true;
            }
            invitedFriendData.Add(userId);
        }

        int addGem = response["user"]["add_gem"].AsInt;
        int addGold = response["user"]["add_coin"].AsInt;
        int addTiara = response["user"]["add_tiara"].AsInt;

        int bonusTiara = response["invite"]["bonus_tiara"].AsInt;

        // Notify complete
        if(FriendsInviteSendPopup.IsCreatedInstance()) {
            // Shows at most one reward, picked in order gem, coin, tiara; e.g. add_gem 0 and
            // add_coin 50 shows 50 coins even if tiara is also granted. The bonus tiara effect
            // plays whenever the popup exists.
            if (addGem > 0) {
                FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Gem, addGem);
            } else if (addGold > 0) {
                FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Coin, addGold);
            } else if (addTiara > 0) {
                FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Tiara, addTiara);
            } else {
                FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.None, 0);
            }

            GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, bonusTiara, new Vector3(210f, -90f, 0f), null);
        }

        // Refreshes the money display whether or not the popup was open.
        UserMoneyUI.Instance.UpdateUserMoney (true);
    }

    /// <summary>
    /// Adds Platform and UserID into the caller's dictionary before logging it, so that dictionary
    /// is changed; passing one that already has either key makes Dictionary.Add throw.
    /// </summary>
    public void LogEvent(string EventName, Dictionary<string, object> ParamsDic)
    {
        string PlatformAgent = string.Empty;
		PlatformAgent = "Android";

        ParamsDic.Add("Platform", PlatformAgent);
        ParamsDic.Add("UserID", GameSetting.Instance.UserID);
        FB.LogAppEvent(EventName, null, ParamsDic);
    }

    public void LogPurchase(float Price, string Currency, string ProductName)
    {
        Dictionary<string, object> ad = new Dictionary<string, object>();
        ad.Add("ProductName", ProductName);
    }

    /// <summary>
    /// Rebuilds friendsAllowScoreList from the comma-separated pref; a missing or empty pref leaves
    /// it empty.
    /// </summary>
    public void LoadFriendScoreDic()
    {
        // load conditions of friend's score from PlayerPrefs.
        friendsAllowScoreList.Clear();
        string saveString = PlayerPrefs.GetString("PREF_FRIENDS_SCORE_LIST");

        if (!string.IsNullOrEmpty(saveString))
        {
            List<string> lstScores = saveString.Split(',').ToList();
            lstScores.ForEach(delegate(string score) {
                friendsAllowScoreList.Add(score);
            });
        }
    }

    /// <summary>
    /// Writes the IDs joined by commas with no trailing comma, e.g. ["a", "b"] becomes "a,b", and
    /// flushes PlayerPrefs to disk.
    /// </summary>
    public void SaveFriendScoreDic()
    {
        string saveString = string.Empty;

        for (int i = 0; i < friendsAllowScoreList.Count; ++i)
            saveString += string.Format("{0}{1}", friendsAllowScoreList[i], (i == friendsAllowScoreList.Count-1) ? "" : ",");

        PlayerPrefs.SetString("PREF_FRIENDS_SCORE_LIST", saveString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shuffles the list in place with count random swaps, using Random.Range's exclusive upper
    /// bound so indices stay within 0..count-1, and returns the same list object; an empty list is
    /// returned unchanged.
    /// </summary>
    public List<T> ShuffleList<T>(List<T> list) {
        int count = list.Count;
        for (int i = 0; i < count; i++) {
            int A = UnityEngine.Random.Range(0, count);
            int B = UnityEngine.Random.Range(0, count);

            T temp = list[A];
            list[A] = list[B];
            list[B] = temp;
        }

        return list;
    }
}
