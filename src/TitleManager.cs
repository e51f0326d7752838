/*
 * Runs the title scene's startup chain, where each step's callback starts the next. Awake starts
 * Facebook initialisation, whose callback loads static data from the CDN; then the general and TW
 * notices are checked, the loading UI is created and the Facebook login choice is offered.
 * Whichever way login goes, the user info, area info and quest requests follow in turn; the last
 * two are skipped when the stored hash matches. Finally the loading UI gives way to a touch
 * prompt, and only then does Update accept a click to move on. A failed server response ends the
 * chain at that step.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleManager : MonoBehaviour {
    private static TitleManager _Instance = null;
    /// <summary>
    /// Lazy singleton: finds the scene instance, or creates a GameObject named TitleManager with
    /// the component.
    /// </summary>
    public static TitleManager Instance
    {
		get
		{
            if (!_Instance)
			{
                _Instance = FindObjectOfType(typeof(TitleManager)) as TitleManager;
                if (!_Instance)
				{
                    GameObject obj = new GameObject();
					obj.name = "TitleManager";
                    _Instance = obj.AddComponent(typeof(TitleManager)) as TitleManager;
				}
			}
            return _Instance;
		}
	}

    private StaticData m_StaticData;
    /// <summary>
    /// Set only by CreateTouchScreen; until then Update ignores clicks.
    /// </summary>
    private bool m_TouchScreen = false;
    private ModelManager m_Model;
    /// <summary>
    /// Created in DoneCheckTWNotice and used for status text by the later request steps, so those
    /// steps depend on CreateLoading having run first.
    /// </summary>
    private Loading m_Loading;

    void Awake()
    {
		Extern.InitVariable ();
		Network.GetPtr ().Loading ();

        FacebookSDKManager.Instance.Init (SuccessFacebookInit);
        Extern.UIRootChange_WebGl();
        Extern.InitPushNotification ();
    }

	// Use this for initialization
	void Start () {
        // The logo prefab is chosen by system language: Japanese or otherwise.
        if(Application.systemLanguage == SystemLanguage.Japanese)
        {
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Logo/logo_jp"));
        }
        else
        {
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Logo/logo_eng"));
        }

        Sound.Play(SND.TITLE_SND, true);
	}

    public void GetCountryCode(string code)
    {
        // Null or empty codes leave Extern.m_CountryCode unchanged.
        if(code == null || code.Length <= 0)
        {
            return;
        }

        Extern.m_CountryCode = code;

		switch (Extern.m_CountryCode) 
        {
            // HK, MO and TW add an extra logo; any other code is only stored.
            case "HK":
            case "MO":
            case "TW":
            {
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Logo/logo_velnetor"));
            }
            break;
		}
    }

	void SuccessFacebookInit(bool str)
	{	
		Network.GetPtr ().DeleteLoading ();
		LoadStaticData ();
	}

    // Update is called once per frame
    void Update () {
        if(Input.GetMouseButtonDown(0))
        {
            if (m_TouchScreen) 
            {
                // New players go to the intro scene, others straight to the world scene.
                if(Config.GetPtr().IsNew)
                {
                    Extern.GoScene(SCENE.INTRO, SCENE.NONE);
                }
                else
                {
				    Extern.GoScene(SCENE.WORLD, SCENE.NONE);
                }
			}
        }
    }

    void FacebookLogin()
    {
        if (FacebookSDKManager.Instance.IsLogin())
        {
            FacebookJoin();
        }
        else
        {
            // Players already logged in skip the prompt; otherwise the box offers to join or to
            // continue without Facebook.
            GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"), FacebookJoin, FacebookDonotJoin);
        }
    }

    void FacebookJoin()
    {
        FacebookSDKManager.Instance.Login(FacebookLoginCallback);
    }

    void FacebookLoginCallback(bool isLogin)
    {
        if (isLogin)
        {
            FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
        }
        else
        {
            // A failed login shows the same prompt again, so the player can retry or decline.
            GameExtern.ConfirmBox(Extern.GetMsg("FB_LOGIN"), FacebookJoin, FacebookDonotJoin);
        }
    }

    private void RequestMyInfoCallback(bool isAutoLogin)
    {
        // True sends user info and fetches friends directly; false first registers the Facebook ID
        // through SendFacebookPacket, whose response runs the same follow-up.
        if(isAutoLogin)
        {
            SendUserInfoPacket();
            FacebookSDKManager.Instance.SetFriendFromMyInfo();
			FacebookSDKManager.Instance.RequestMyFriendsList ("?fields=id,name,picture");
        }
        else
        {
            SendFacebookPacket(FacebookSDKManager.Instance.FacebookID);
        }
    }

    void FacebookDonotJoin()
    {
        // Declining skips Facebook and continues with the user info step.
        SendUserInfoPacket();
    }

    void LoadStaticData()
    {
        GameObject obj = new GameObject("StaticData");
        m_StaticData = obj.AddComponent<StaticData>();
        m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);
    }

    void SuccessStaticData()
    {
        Extern.m_JsonParse = JsonParse.GetInstance();
        // m_Model is set here and used by the area and quest request steps.
        m_Model = ModelManager.GetInstance();

        CheckNotice();
        // Purchase setup is called right after CheckNotice returns, not from the notice callbacks.
        CreatePurchaseObject();
    }

    void CreatePurchaseObject()
    {
        List<string> productIDs = new List<string>();
        List<InappShop> gems = Extern.m_JsonParse.GetGemShopDisplay();
        List<InappShop> coins = Extern.m_JsonParse.GetCoinShopDisplay();

        // Gem IDs come first, then coin IDs, each taken from the store field matching
        // Extern.GetMarket(). E.g. 3 gems and 2 coins on Android give five Play Store IDs; a
        // market not listed adds none.
        for(int i = 0; i < gems.Count; i++)
        {
            switch (Extern.GetMarket())
            {
                case MARKET.ANDROID:
                    productIDs.Add(gems[i].PlayStore);
                    break;
                case MARKET.IOS:
                    productIDs.Add(gems[i].AppStore);
                    break;
                case MARKET.FACEBOOK:
                    productIDs.Add(gems[i].FacebookStore);
                    break;
            }
        }

        for(int i = 0; i < coins.Count; i++)
        {
            switch (Extern.GetMarket())
            {
                case MARKET.ANDROID:
                    productIDs.Add(coins[i].PlayStore);
                    break;
                case MARKET.IOS:
                    productIDs.Add(coins[i].AppStore);
                    break;
                case MARKET.FACEBOOK:
                    productIDs.Add(coins[i].FacebookStore);
                    break;
            }
        }
        UnityInAppPurchasingManager.Instance.InitializePurchasing(productIDs, Extern.GetMarket());
    }

    void CheckNotice()
    {
        GameObject obj = new GameObject ("CheckNotice");
		Notice notice = obj.AddComponent<Notice> ();
		notice.InitNotice (DoneCheckNotice);
    }

    void DoneCheckNotice()
    {
        CheckTWNotice();
    }

    void CheckTWNotice()
    {
        GameObject obj = new GameObject("CheckTWNotice");
        TWNotice notice = obj.AddComponent<TWNotice>();
        notice.InitNotice(DoneCheckTWNotice);
    }

    void DoneCheckTWNotice()
    {
        // CreateLoading must come before FacebookLogin, since the user info step sets the title on
        // m_Loading.
        CreateLoading();
        FacebookLogin();
        m_Loading.SetTitle(Extern.GetMsg("FINISH_DOWNLOAD_FILE"));
    }

    void QuitApp()
    {
        Application.Quit();
    }

    void SendFacebookPacket(string fb_id)
    {
        ModelManager modelManager = ModelManager.GetInstance();

        GameObject obj = new GameObject("Request");
        Request request = obj.AddComponent<Request>();
        request.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        request.JsonInsertString(fb_id, "fb_id");
        request.DoneFun = RecvFacebookPacket;
        request.m_nCmd = Cmds.FACEBOOK;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvFacebookPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.ERROR_NONE)
        {
            return;
        }
		SendUserInfoPacket ();
        FacebookSDKManager.Instance.SetFriendFromMyInfo();
		FacebookSDKManager.Instance.RequestMyFriendsList ("?fields=id,name,picture");
    }

    void SendUserInfoPacket()
    {
        m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));

        ModelManager modelManager = ModelManager.GetInstance();

        GameObject obj = new GameObject("Request");
        Request request = obj.AddComponent<Request>();
        request.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        request.DoneFun = RecvUserInfoPacket;
        request.m_nCmd = Cmds.USER_INFO;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvUserInfoPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.ERROR_NONE)
        {
            return;
        }
        // The server hashes are stored so the next steps can compare them with local ones.
        LocalData.GetInstance().SetServerHashs(response["hash"]);
        SendAreaInfoPacket();
    }

    void ReLoadTitle()
    {
        Extern.GoTitleScene();
    }

    void SendAreaInfoPacket()
    {
        // The area info is requested only when CompareHash reports a mismatch; otherwise the chain
        // goes straight to the quest step.
        if(!LocalData.GetInstance().CompareHash(HashItems.AREAS))
        {
            m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));

            GameObject obj = new GameObject("Request");
            Request request = obj.AddComponent<Request>();
            request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
            request.DoneFun = RecvAreaInfoPacket;
            request.m_nCmd = Cmds.AREA_INFO;
            VirtualServer.GetPtr().PushPacket(request);
        }
        else
        {
            SendQuestPacket();
        }
    }

    void RecvAreaInfoPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.ERROR_NONE)
        {
            return;
        }
        SendQuestPacket();
    }

    void SendQuestPacket()
    {
        // Same check for quests; a match ends the chain at DeleteLoading.
        if (!LocalData.GetInstance().CompareHash(HashItems.QUEST))
        {
            GameObject obj = new GameObject("Request");
            Request request = obj.AddComponent<Request>();
            request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
            request.DoneFun = RecvQuestPacket;
            request.m_nCmd = Cmds.QUEST;
            VirtualServer.GetPtr().PushPacket(request);
        }
        else
        {
            DeleteLoading();
        }
    }

    void RecvQuestPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.ERROR_NONE)
        {
            return;
        }
        DeleteLoading();
    }

    void CreateLoading()
    {
        GameObject obj = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
        m_Loading = obj.AddComponent<Loading>();
        m_Loading.Init(string.Empty, true);
    }

    void DeleteLoading()
    {
        // The touch prompt is created whether or not a loading UI exists.
        if(m_Loading)
        {
            m_Loading.Release();
        }

        CreateTouchScreen();
    }

    void CreateTouchScreen()
    {
        m_TouchScreen = true;
        GameObject obj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
        GameObject targetObj = GameObject.Find("UI Root");
        // The prompt is parented under "UI Root" and its scale is reset to 1 after reparenting.
        obj.transform.parent = targetObj.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);

        UILabel label = obj.GetComponentInChildren<UILabel>();
        // The label uses the font from Config and the localised TOUCH_SCREEN message.
        label.trueTypeFont = Config.GetPtr().FONT;
        label.text = Extern.GetMsg("TOUCH_SCREEN");
    }
}
