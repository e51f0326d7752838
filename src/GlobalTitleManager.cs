/*
 * Runs the title scene from startup through login to the "touch to start" prompt. Start shows a
 * language-specific logo and a looping Spine title animation, then sets off a chain of callbacks.
 * That chain runs Facebook init, notices, the Android permission check, asset bundle and CDN
 * static data, and stage data. Once DoneLoadStaticFile is invoked, it goes on through the GDPR
 * consent check, terms setup and platform login. Login joins by Facebook, guest or WeChat, then
 * sends user, area and quest requests in turn, skipping area and quest when local hashes match.
 * Update then waits for one tap to send new users to the intro and others to their world.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine;
using SimpleJSON;
using System.Collections.Generic;

public class GlobalTitleManager : MonoBehaviour
{
    private StaticData m_StaticData;
    private bool       m_TouchScreen;
    private Loading    m_Loading;
    private GameObject m_TouchObj;
    private Spine.Unity.SkeletonAnimation m_Ani;
    private bool       m_WechatLoginCallback;
    private bool       m_WechatLoginTry;
    /// <summary>
    /// Lazily resolves the single instance by using the cached field, then searching the scene,
    /// then creating a new GameObject with the component. Unity's overloaded bool test treats a
    /// destroyed cached object as missing, so it is replaced.
    /// </summary>
    public  static GlobalTitleManager Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(GlobalTitleManager)) as GlobalTitleManager;
                if (!_Instance)
                {
                    GameObject gameObject = new GameObject();
                    gameObject.name       = "GlobalTitleManager";
                    _Instance             = gameObject.AddComponent(typeof(GlobalTitleManager)) as GlobalTitleManager;
                }
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Clearing the static reference lets the next Instance access find or create a live object.
    /// </summary>
    private void OnDestroy()
    {
        _Instance = null;
    }

    private void Awake()
    {
    }

    void Start()
    {
        Extern.UIRootChange_WebGl();
        if (UtilityEx.GetCurLanguageEx() == SystemLanguageEx.Japanese)
            Instantiate(Resources.Load("Prefabs/Logo/Title_jp"));
        else
            Instantiate(Resources.Load("Prefabs/Logo/Title_eng"));

        GameObject source_title = Resources.Load("Prefabs/Title/Title") as GameObject;
        GameObject clone_title  = (GameObject)Instantiate(source_title);
        m_Ani                   = clone_title.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // The title animation plays once per call, so each completion starts another random
        // variant, looping the title indefinitely.
        m_Ani.state.Complete   += EndTitleMotion;

        SetTitleMotion();
        Sound.Play(SND.TITLE_SND, true, false);
        Extern.InitVariable();
        // Everything from notices to the touch prompt follows from this callback.
        FacebookSDKManager.Instance.Init(SuccessFacebookInit);
        SingletonObject<WechatManager>.Instance.Initialized();
        SingletonObject<AdsLocalTimeManager>.Instance.Initialized();
    }

    void EndTitleMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SetTitleMotion();
    }

    /// <summary>
    /// Resets to the setup pose before clearing the track so bones posed by the previous variant do
    /// not carry over.
    /// </summary>
    void SetTitleMotion()
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        // Integer Random.Range excludes the upper bound, so this yields 0, 1 or 2, giving "title0"
        // to "title2"; looping is off so Complete fires.
        int training_level = UnityEngine.Random.Range(0, 3);
        m_Ani.state.SetAnimation(0, "title" + training_level, false);
    }

    void Update()
    {
        if (m_TouchScreen)
        {
            // Only the first tap after the prompt appears counts, because the flag is cleared and
            // the prompt destroyed below.
            if (Input.GetMouseButtonDown(0))
            {
                GameAnalyticsManager.Instance.GAGameStartLog("main touch");
                if (GameExtern.Instance.NewUser)
                {
                    if (Config.Instance.m_bSendAgreeGDPR == true)
                    {
                        // The flag is cleared right after starting the coroutine so the agreement
                        // is posted once; the coroutine performs the scene change when the post
                        // finishes.
                        StartCoroutine(SendGDPR_Agree(false));
                        Config.Instance.m_bSendAgreeGDPR = false;
                    }
                    else
                        Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
                }
                else
                {
                    if (Config.Instance.m_bSendAgreeGDPR == true)
                    {
                        StartCoroutine(SendGDPR_Agree(true));
                        Config.Instance.m_bSendAgreeGDPR = false;
                    }
                    else
                        GoWorld();
                }

                m_TouchScreen = false;
                Destroy(m_TouchObj);
            }
        }
    }

    void SuccessFacebookInit(bool str)
    {
        NoticeManager.Instance.Init(DoneCheckNotice);
    }

    void DoneCheckNotice()
    {
        CheckPermission();
    }

    /// <summary>
    /// Runs only when an Android activity is available; with none, nothing further is called from
    /// here.
    /// </summary>
    public void CheckPermission()
    {
        if (Network.Instance.GetActivity() != null)
        {
            bool bResult = Network.Instance.GetActivity().CallStatic<bool>("CheckPermission");
            if (bResult)
                CompleteCheckPermission();
            else
                ShowPermissionExplain();
        }
    }

    public void ShowPermissionExplain()
    {
        PermissionPopup.Instance.Init((ShowPermissionExplainCallback));
    }

    /// <summary>
    /// On the first explanation, permission is requested after 0.1 s and the shown flag is saved.
    /// Later, the native side returns a JSON object of flags. If no key holds true, the detail
    /// popup opens. If any key holds true, permission is requested again. For example,
    /// {"a":false,"b":true} requests again.
    /// </summary>
    void ShowPermissionExplainCallback()
    {
        if (GameSetting.Instance.ShowPermission == false)
        {
            Invoke("RequestPermission", 0.1f);
            GameSetting.Instance.ShowPermission = true;
            GameSetting.Instance.SaveSetting();
        }
        else
        {
            string sResult                   = Network.Instance.GetActivity().CallStatic<string>("CheckPermissionPrvious");
            JSONNode jsonNode                = JSON.Parse(sResult);
            bool     bRequestPermissionAgain = true;
            foreach (string key in jsonNode.Keys)
            {
                if (jsonNode[key].AsBool == true)
                {
                    bRequestPermissionAgain = false;
                    break;
                }
            }

            if (bRequestPermissionAgain == true)
                PermissionDetailPopup.Instance.Init(DonePermissionDetailPopup);
            else
                Invoke("RequestPermission", 0.1f);
        }
    }

    void RequestPermission()
    {
        if (Network.Instance.GetActivity() != null)
            Network.Instance.GetActivity().CallStatic("RequestPermission");
    }

    /// <summary>
    /// Re-running the check lets a granted result continue to data loading and a refused one show
    /// the explanation again.
    /// </summary>
    void ResponsePermission(string str)
    {
        CheckPermission();
    }

    void DonePermissionDetailPopup()
    {
        if (Network.Instance.GetActivity() != null)
            Network.Instance.GetActivity().CallStatic("GoInfo");
        Extern.GoScene(SCENE.LOGO, SCENE.NONE); // 앱을 재시작 시킨다.
    }

    public void CompleteCheckPermission()
    {
        LoadStaticData();
    }

    void LoadStaticData()
    {
        LoadMyAssetBundle.Instance.Init(DoneInitMyAssetBundle);
    }

    /// <summary>
    /// Static data loads from the CDN asynchronously, while the account and advertising ID are read
    /// synchronously from the activity when one exists; GetADIDCallback can later overwrite ADID.
    /// </summary>
    void DoneInitMyAssetBundle()
    {
        GameObject static_go = new GameObject("StaticData");
        m_StaticData         = static_go.AddComponent<StaticData>();
        m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);
        if (Network.Instance.GetActivity() != null)
        {
            GameSetting.Instance.GoogleAccount = Network.Instance.GetActivity().CallStatic<string>("GetGoogleAccount");
            GameSetting.Instance.ADID          = Network.Instance.GetActivity().CallStatic<string>("GetGoogleADID");
        }
    }

    public void GetADIDCallback(string adid)
    {
        GameSetting.Instance.ADID = adid;
    }

    void SuccessStaticData()
    {
        // The loading UI is created without tips; DeleteLoading(false) below closes it without
        // creating the touch prompt.
        CreateLoading(false);
        m_Loading.SetTitle("Data Loading...");
        LoadMyAssetBundle.Instance.Load("stagedata", LoadDoneStageData);
    }

    void LoadDoneStageData()
    {
        DeleteLoading(false);
        JsonParse.Instance.InitJsonParse();
    }

    /// <summary>
    /// In GDPR-enforced countries, the stored agreed version is either cleared or set to the
    /// current policy version with today's date. Then, unless Config reports agreement, popups are
    /// cleared. The GDPR dialog is shown only outside review mode, in an enforced country, with
    /// policy updates not agreed. Every other path goes to StartGlobalTermsManager.
    /// </summary>
    public void DoneLoadStaticFile()
    {
        // GDPR로 인해 변경된 사항에 대한 재동의 체크.
        if (CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry() == true)
        {
            if (CMPGDPRUtils.Instance.checkIfGDPRAgreedPolicyUpdates() == false)
                Config.Instance.AGREE_GDPR_VER = string.Empty;
            else
            {
                Config.Instance.AGREE_GDPR_VER    = JsonParse.Instance.GetPrivacyPolicyVersion();
                Config.Instance.AGREE_TIME_FOR_GDPR = DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        if (Config.Instance.CheckGDPRAgree() == true)
            StartGlobalTermsManager();
        else
        {
            PopupUIManager.Instance.Clear();

            if (GameSetting.Instance.Review == true)
                StartGlobalTermsManager();
            else
            {
                if (CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry() == true)
                {
                    if (CMPGDPRUtils.Instance.checkIfGDPRAgreedPolicyUpdates() == false)
                        CMPGDPRUtils.Instance.showGDPRDialog("CMPGDPRUtils");
                    else
                        StartGlobalTermsManager();
                }
                else
                    StartGlobalTermsManager();
            }
        }
    }

    /// <summary>
    /// Stages are loaded and settings initialised before the terms manager and login, which read
    /// them.
    /// </summary>
    public void StartGlobalTermsManager()
    {
        JsonParse.Instance.LoadStages();
        GameSetting.Instance.Init(SCENE.TITLE);

        GlobalTermsManager.Instance.Init();

        PlatformLogin();
    }

    public void LoadAssetBundle()
    {
        LoadDoneInterface();
    }

    /// <summary>
    /// Creates the loading UI with tips, which later steps update, then joins by the saved
    /// platform. For NONE, the guest flag picks guest or Facebook. Other values only show loading.
    /// </summary>
    void LoadDoneInterface()
    {
        CreateLoading(true);

        switch (GameSetting.Instance.m_LoginPlatforms)
        {
            case LOGIN_PLATFORMS.FACEBOOK:
                FacebookJoin();
                break;
            case LOGIN_PLATFORMS.GUEST:
                SendUserInfoPacket();
                break;
            case LOGIN_PLATFORMS.WECHAT:
                WechatJoin();
                break;
            case LOGIN_PLATFORMS.NONE:
            {
                if (GameSetting.Instance.GuestLogin == true)
                    SendUserInfoPacket();
                else
                    FacebookJoin();
            }
                break;
        }
    }

    /// <summary>
    /// A null or empty code from the device leaves the previous Extern.m_CountryCode unchanged.
    /// </summary>
    void GetCountryCode()
    {
        string sCountryCode = string.Empty;
        if (Network.Instance.GetActivity() != null)
        {
            sCountryCode = Network.Instance.GetActivity().CallStatic<string>("GetCountryCode");
            if (sCountryCode == null || sCountryCode.Length == 0)
                return;

            Extern.m_CountryCode = sCountryCode;
        }
    }

    public void GetCountryCodeCallback(string code)
    {
        if (code == null || code.Length == 0)
            return;

        Extern.m_CountryCode = code;
    }

    public void PushNotificationCallback(string token)
    {
        GameSetting.Instance.SetToken(token);
    }

    /// <summary>
    /// Only configures the guest popup: login mode when the email mismatches, otherwise sign-up. It
    /// does not itself start loading.
    /// </summary>
    public void ClickGuestLoginButton()
    {
        if (GlobalTermsManager.IsCreatedInstance())
            GlobalTermsManager.Instance.ShowTerms(false);
        GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);
        if (GameSetting.Instance.MissMatchEmail == true)
            GuestSignUpPopup.GetClass().SetPopupType(GuestSignUpPopup.E_GUEST_POPUP_TYPE.LOGIN);
        else
            GuestSignUpPopup.GetClass().SetPopupType(GuestSignUpPopup.E_GUEST_POPUP_TYPE.SIGN_UP);

        GameSetting.Instance.SetLoginPlatform(LOGIN_PLATFORMS.GUEST);
    }

    /// <summary>
    /// A new GUID is made only when the previous session was not a guest, so a returning guest
    /// keeps its identity; the user ID is cleared either way.
    /// </summary>
    void GoGuestLogin()
    {
        GetCountryCode();
        SetPushInfo();
        GameSetting.Instance.Init(SCENE.TITLE);
        GameSetting.Instance.ClearUserID();
        if (GameSetting.Instance.GuestLogin == false)
            Config.Instance.NewMakeGUID();
        GameSetting.Instance.GuestLogin = true;
        GameSetting.Instance.SaveSetting();
        if (GlobalTermsManager.IsCreatedInstance())
            GlobalTermsManager.Instance.ShowTerms(false);
        LoadAssetBundle();
    }

    void SetPushInfo()
    {
        Extern.InitPushNotification();
    }

    void DelaySetPushInfo()
    {
        Extern.InitPushNotification();
    }

    /// <summary>
    /// The platform and Facebook ID are saved before LoadAssetBundle, which then runs FacebookJoin
    /// for the FACEBOOK platform.
    /// </summary>
    public void ClickFacebookLoginButton()
    {
        GameSetting.Instance.SetLoginPlatform(LOGIN_PLATFORMS.FACEBOOK);
        GameSetting.Instance.Init(SCENE.TITLE);
        if (GlobalTermsManager.IsCreatedInstance())
            GlobalTermsManager.Instance.ShowTerms(false);
        LoginWithFaceBook();
        LoadAssetBundle();
    }

    public void FacebookDonotJoin()
    {
        SendUserInfoPacket();
    }

    /// <summary>
    /// With platform NONE and an existing Facebook session, the platform is upgraded to FACEBOOK.
    /// GUEST and any unlisted value fall to default, where ShowLoginPlatformButton may still
    /// continue as guest.
    /// </summary>
    void PlatformLogin()
    {
        switch (GameSetting.Instance.m_LoginPlatforms)
        {
            case LOGIN_PLATFORMS.NONE:
            {
                if (FacebookSDKManager.Instance.Login == true)
                {
                    GameSetting.Instance.SetLoginPlatform(LOGIN_PLATFORMS.FACEBOOK);
                    LoginWithFaceBook();
                    LoadAssetBundle();
                }
                else
                    ShowLoginPlatformButton();
            }
                break;
            case LOGIN_PLATFORMS.FACEBOOK:
            {
                if (FacebookSDKManager.Instance.Login == true)
                {
                    LoginWithFaceBook();
                    LoadAssetBundle();
                }
                else
                    ShowLoginPlatformButton();
                break;
            }
            case LOGIN_PLATFORMS.WECHAT:
            {
                if (SingletonObject<WechatManager>.Instance.HasLogin() == true)
                    LoginWithWechat();
                else
                    ShowLoginPlatformButton();

            }
                break;
            default:
                ShowLoginPlatformButton();
                break;
        }
    }

    public void FacebookJoin()
    {
        FacebookSDKManager.Instance.Join(FacebookLoginCallback);
    }

    void LoginWithFaceBook()
    {
        GetCountryCode();
        Config.Instance.PLATFORM_ID = FacebookSDKManager.Instance.FacebookID;
        GameSetting.Instance.SetPlatformID(FacebookSDKManager.Instance.FacebookID);         
        GameSetting.Instance.Email = string.Empty;
        GameSetting.Instance.GuestLogin = false;
        GameSetting.Instance.SaveSetting();
    }

    /// <summary>
    /// On success, the network loading overlay is removed and the profile requested, whose callback
    /// sends the user info request; on failure, the login choice is shown again.
    /// </summary>
    void FacebookLoginCallback(bool isLogin)
    {
        if (isLogin == true)
        {
            Network.Instance.DeleteLoading();

            FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
            SetPushInfo();
        }
        else
            ShowLoginPlatformButton();
    }

    void RequestMyInfoCallback(bool isAutoLogin)
    {
        SendUserInfoPacket();
    }

    /// <summary>
    /// Three cases. With no email or after a logout, the terms panel with login buttons is shown
    /// and LogOut is cleared. On an email mismatch, the same panel appears but LogOut is left as
    /// is. Otherwise it continues silently as guest, with the Facebook ID as platform ID.
    /// </summary>
    public void ShowLoginPlatformButton()
    {
        if (GameSetting.Instance.Email.Equals(string.Empty) == true || GameSetting.Instance.LogOut == true)
        {
            GameSetting.Instance.LogOut = false;
            GameSetting.Instance.TermsLogin = true;
            // touch=false closes loading without creating the touch prompt while the user picks a
            // login.
            DeleteLoading(false);
            if (GlobalTermsManager.IsCreatedInstance() == false)
                GlobalTermsManager.Instance.Init();
            GlobalTermsManager.Instance.ShowTerms(true);
        }
        else if (GameSetting.Instance.MissMatchEmail == true)
        {
            GameSetting.Instance.TermsLogin = true;
            DeleteLoading(false);
            if (GlobalTermsManager.IsCreatedInstance() == false)
                GlobalTermsManager.Instance.Init();
            GlobalTermsManager.Instance.ShowTerms(true);
        }
        else
        {
            GetCountryCode();
            SetPushInfo();
            Config.Instance.PLATFORM_ID = FacebookSDKManager.Instance.FacebookID;
            GameSetting.Instance.GuestLogin = true;
            GameSetting.Instance.SaveSetting();
            LoadAssetBundle();
        }
    }

    /// <summary>
    /// For percent 45 the label reads "45%" and progress is 0.45; nothing happens when no loading
    /// UI exists.
    /// </summary>
    public void UpdateFileLoadPercent(int percent)
    {
        if (m_Loading != null)
            m_Loading.UpdateState(percent + "%", percent / 100f);
    }

    void QuitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Expects m_Loading to exist, since SetTitle is called unchecked. Starts the chain of user
    /// info, area, quest, then DeleteLoading, then the touch prompt.
    /// </summary>
    void SendUserInfoPacket()
    {
        InGameEvent.Instance.Clear();
        m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));
        ModelManager modelMgr = ModelManager.Instance;
        GameObject   go       = new GameObject("Request");
        Request      request  = go.AddComponent<Request>();
        request.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
        request.DoneFun = RecvUserInfoPacket;
        request.m_nCmd  = Cmds.USER_INFO;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvUserInfoPacket(JSONNode response, Errors error)
    {
        // On error the chain stops here and the loading UI stays up; no retry is made in this
        // method.
        if (error != Errors.OK)
            return;

        if (FacebookSDKManager.Instance.Login == true)
        {
            FacebookSDKManager.Instance.SetFriendFromMyInfo();
            FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture.width(150).height(150)");
        }

        // Server hashes are stored before SendAreaInfoPacket so its hash comparisons use this
        // response.
        LocalData.Instance.SetServerHashs(response["hash"]);
        SendAreaInfoPacket();

        JSONClass stageStarInfo = response["user_star_cnt"] as JSONClass;
        // A user with no star-count entries is treated as new, which later sends the first tap to
        // the intro scene.
        if (stageStarInfo.Count <= 0)
        {
            GameAnalyticsManager.Instance.GAGameStartLog("new user");
            GameExtern.Instance.NewUser = true;
        }
        else
            GameExtern.Instance.NewUser = false;

        if (GameSetting.Instance.ShowSecondIntro == false)
        {
            // The second intro is flagged only when the A_0013 star entry is a plain value node,
            // and never reset here once true.
            if (stageStarInfo[AreaItems.A_0013.ToString()].GetType().Name.Equals("JSONData"))
                GameSetting.Instance.ShowSecondIntro = true;
        }
    }

    void ReLoadTitle()
    {
        Extern.GoTitleScene();
    }

    void SendAreaInfoPacket()
    {
        // A matching area hash skips the request and goes straight to quests.
        if (LocalData.Instance.CompareHash(HashItems.AREAS) == false)
        {
            m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));
            GameObject go      = new GameObject("Request");
            Request    request = go.AddComponent<Request>();
            request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
            request.DoneFun = RecvAreaInfoPacket;
            request.m_nCmd  = Cmds.AREA_INFO;
            VirtualServer.Instance.PushPacket(request);
        }
        else
            SendQuestPacket();
    }

    void RecvAreaInfoPacket(JSONNode response, Errors error)
    {
        if (error != Errors.OK)
            return;

        SendQuestPacket();
    }

    void SendQuestPacket()
    {
        // A matching quest hash skips the request and ends loading, which creates the touch
        // prompt.
        if (LocalData.Instance.CompareHash(HashItems.QUEST) == false)
        {
            GameObject go      = new GameObject("Request");
            Request    request = go.AddComponent<Request>();
            request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
            request.DoneFun = RecvQuestPacket;
            request.m_nCmd  = Cmds.QUEST;
            VirtualServer.Instance.PushPacket(request);
        }
        else
            DeleteLoading();
    }

    void RecvQuestPacket(JSONNode response, Errors error)
    {
        if (error != Errors.OK)
            return;

        DeleteLoading();
    }

    void CreateLoading(bool show_tip)
    {
        // Any earlier loading UI is released so only one is on screen.
        if (m_Loading)
            m_Loading.Release();

        GameObject src_go = (GameObject)Instantiate(Resources.Load("Over100/UI/LoadingUI"));
        m_Loading = src_go.AddComponent<Loading>();
        m_Loading.Init(string.Empty, show_tip);
    }

    void DeleteLoading(bool touch = true)
    {
        if (m_Loading)
            m_Loading.Release();

        // With the default touch=true, a Facebook session first logs into Google Play and passes
        // its result to CreateTouchScreen; otherwise the prompt is created directly.
        if (touch == true)
        {
            if (FacebookSDKManager.Instance.Login)
            {
                GooglePlayManager.Instance.Init();
                GooglePlayManager.Instance.Login(CreateTouchScreen);
            }
            else    
                CreateTouchScreen(true);
        }
    }

    /// <summary>
    /// Either result builds the same prompt: it sets the touch flag Update polls, parents the
    /// prompt under UI Root and sets its localized label.
    /// </summary>
    void CreateTouchScreen(bool result)
    {
        if (result == true)
        {
            GameSetting.Instance.ReleaseCheck(true);
            m_TouchScreen    = true;
            m_TouchObj       = (GameObject)Instantiate(Resources.Load("Over100/UI/TouchScreenUI"));
            GameObject ui_ro = GameObject.Find("UI Root");
            m_TouchObj.transform.parent      = ui_ro.transform;
            // Reparenting keeps world scale, so local scale is reset to 1 to match the UI root.
            m_TouchObj.transform.localScale  = new Vector3(1, 1, 1);
            UILabel label                    = m_TouchObj.GetComponentInChildren<UILabel>();
            label.trueTypeFont               = Config.Instance.FONT;
            label.text                       = Extern.GetMsg("TOUCH_SCREEN");
        }
        else
        {
            GameSetting.Instance.ReleaseCheck(true);
            m_TouchScreen    = true;
            m_TouchObj       = (GameObject)Instantiate(Resources.Load("Over100/UI/TouchScreenUI"));
            GameObject ui_ro            = GameObject.Find("UI Root");
            m_TouchObj.transform.parent = ui_ro.transform;
            m_TouchObj.transform.localScale = new Vector3(1, 1, 1);
            UILabel label                    = m_TouchObj.GetComponentInChildren<UILabel>();
            label.trueTypeFont               = Config.Instance.FONT;
            label.text                       = Extern.GetMsg("TOUCH_SCREEN");
        }
    }

    /// <summary>
    /// Posts the agreement form, polls each frame until the request is done, then removes the
    /// overlay and disposes it. The response is not inspected, so the scene change happens whatever
    /// the result.
    /// </summary>
    IEnumerator SendGDPR_Agree(bool bGoWorld)
    {
        Network.Instance.Loading();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

        WWWForm    form = new WWWForm();
        string     url  = Network.Instance.GetNoticeUrl() + "accountv2/privacy_policy/agree";
        form.AddField("user_id", ModelManager.Instance.GetUserData().UserID);
        form.AddField("appversion", GameSetting.GetVersion().ToString());
        form.AddField("policyversion", JsonParse.Instance.GetPrivacyPolicyVersion());
        form.AddField("country_code", Extern.m_CountryCode);
        WWW www = new WWW(url, form.data, header);
        do
        {
            yield return null;
        }
        while (!www.isDone);

        Network.Instance.DeleteLoading();
        www.Dispose();
        if (bGoWorld == true)
            GoWorld();
        else
            Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
    }

    void GoWorld()
    {
        // The ads class is created only on Android, iOS or in the editor.
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.isEditor)
            UnityAdsManager.CreateClass();

        // A CurWorld other than the first or second world causes no scene change.
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
            Extern.GoScene(SCENE.FIRST_WORLD, SCENE.TITLE);
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
            Extern.GoScene(SCENE.SECOND_WORLD, SCENE.TITLE);
    }

    //위챗 로그인 버튼 클릭
    public void ClickWechatLoginButton()
    {
        GameSetting.Instance.SetLoginPlatform(LOGIN_PLATFORMS.WECHAT);
        GameSetting.Instance.Init(SCENE.TITLE);
        LoginWithWechat();
    }

    /// <summary>
    /// m_WechatLoginCallback makes only the first success or failure callback act. If WeChat is not
    /// installed, the platform is reset to NONE and a message is shown.
    /// </summary>
    void LoginWithWechat()
    {
        if (SingletonObject<WechatManager>.Instance.IsWechatInstalled() == true)
        {
            m_WechatLoginCallback = false;
            m_WechatLoginTry      = true;
            SingletonObject<WechatManager>.Instance.Login(
                result_success => {
                    m_WechatLoginTry = false;
                    if (m_WechatLoginCallback == false)
                    {
                        if (GlobalTermsManager.IsCreatedInstance())
                            GlobalTermsManager.Instance.ShowTerms(false);
                        m_WechatLoginCallback = true;
                        GetCountryCode();
                        SetPushInfo();
                        GameSetting.Instance.Email      = string.Empty;
                        GameSetting.Instance.GuestLogin = false;
                        GameSetting.Instance.SaveSetting();
                        LoadAssetBundle();
                    }
                },
                result_fail => {
                    m_WechatLoginTry = false;
                    if (m_WechatLoginCallback == false)
                    {
                        m_WechatLoginCallback = true;
                        ShowLoginPlatformButton();
                    }
                }
            );
        }
        else
        {
            GameSetting.Instance.SetLoginPlatform(LOGIN_PLATFORMS.NONE);
            GameExtern.OkBox(Extern.GetMsg("WECHAT_NOT_INSTALLED"), null);
        }
    }

    /// <summary>
    /// The platform ID comes from platformContent.openid; an empty ID or a failed request logs out
    /// of WeChat and returns to the login choice.
    /// </summary>
    void WechatJoin()
    {
        SingletonObject<WechatManager>.Instance.GetUserInfo(
            result_success => {
                JSONNode json                = JSON.Parse(result_success);
                Config.Instance.PLATFORM_ID = json["platformContent"]["openid"].Value;
                GameSetting.Instance.SetPlatformID(Config.Instance.PLATFORM_ID);
                SingletonObject<WechatManager>.Instance.SetID(Config.Instance.PLATFORM_ID);
                if (Config.Instance.PLATFORM_ID.Equals(string.Empty) == true)
                {
                    SingletonObject<WechatManager>.Instance.LogOut();
                    ShowLoginPlatformButton();
                }
                else
                    SendUserInfoPacket();
            },
            result_fail =>
            {
                SingletonObject<WechatManager>.Instance.LogOut();
                ShowLoginPlatformButton();
            }            
        );
    }

    private static GlobalTitleManager _Instance = null;
}
