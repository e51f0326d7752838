/*
 * Runs the title scene: it plays a title animation that loops over random clips, then drives a
 * chain of callbacks from the notice popup through the Android permission check and Kakao SDK
 * setup to a guest or Kakao login. Every login path ends in LoadStaticData, which starts asset
 * bundles, the CDN static data, JSON parsing and the stage bundle, and then sends the user info,
 * area and quest requests in turn. Area and quest requests are skipped when the local hash matches
 * the server hash. The last step shows a touch screen, and Update waits for a tap to open the
 * first intro or the current world. m_Loading and m_ShowIntro are shared along this chain, so its
 * order matters.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using JsonFx.Json;
using System.Linq;

public class KakaoTitleManager : MonoBehaviour
{
	private StaticData		m_StaticData;
	/// <summary>
	/// Gates Update. It is set only in CreateTouchScreen, so taps do nothing until the loading
	/// chain has finished.
	/// </summary>
	private bool			m_TouchScreen;
	/// <summary>
	/// Holds the current loading UI. SendUserInfoPacket and SendAreaInfoPacket write titles into
	/// it, so CreateLoading must run before them.
	/// </summary>
	private Loading			m_Loading;
	private GameObject		m_TouchObj;
	private Spine.Unity.SkeletonAnimation			m_Ani;
	/// <summary>
	/// Set in RecvUserInfoPacket: true when the user's star count object has no entries, which
	/// sends the first tap to the intro scene instead of a world.
	/// </summary>
	private bool			m_ShowIntro;

	private static KakaoTitleManager _Instance = null;
	/// <summary>
	/// A lazy singleton. It reuses a KakaoTitleManager already in the scene, or else builds a new
	/// GameObject for one. OnDestroy clears the cache so the next access searches again.
	/// </summary>
	public static KakaoTitleManager Instance
	{
		get
		{
			if (!_Instance)
			{
				_Instance = FindObjectOfType(typeof(KakaoTitleManager)) as KakaoTitleManager;

				if (!_Instance) {
					GameObject obj = new GameObject();
					obj.name = "KakaoTitleManager";
					_Instance = obj.AddComponent(typeof(KakaoTitleManager)) as KakaoTitleManager;
				}
			}

			return _Instance;
		}
	}

	void OnDestroy() 
	{
		_Instance = null;
	}

	void Start()
	{
		Extern.UIRootChange_WebGl();

		// 타이틀
		GameObject title = Instantiate(Resources.Load("Prefabs/Logo/Title_kakao")) as GameObject;

		// 타이틀 모션.
		GameObject titleAni = Resources.Load("Prefabs/Title/Title") as GameObject;
		GameObject go = Instantiate(titleAni) as GameObject;
		m_Ani = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// Each finished clip calls SetTitleMotion again, so the title keeps playing a fresh random
		// clip with no loop flag set.
		m_Ani.state.Complete += EndTitleMotion;  
		SetTitleMotion();


		Sound.Play( SND.TITLE_SND );

		//최초 공지
		NoticeManager.Instance.Init(DoneCheckNotice);

		FacebookSDKManager.Instance.Init();


		SingletonObject<AdsLocalTimeManager>.Instance.Initialized();
	}

	private void EndTitleMotion( Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		SetTitleMotion();
	}

	private void SetTitleMotion()
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		// The int overload of Range excludes its upper bound, so rnd is 0, 1 or 2 and the clip is
		// "title0" to "title2".
		int rnd = UnityEngine.Random.Range(0, 3);
		m_Ani.state.SetAnimation (0, "title" + rnd, false);
	}

	private void DoneCheckNotice()
	{
		CheckPermission();
	}

	/// <summary>
	/// After the touch screen is up, a tap chooses the intro or the scene for the current world.
	/// Any other world value changes no scene, but the touch UI is still destroyed.
	/// </summary>
	void Update()
	{
		if(!m_TouchScreen)
			return;

		if( Input.GetMouseButtonDown(0) )
		{
			if(m_ShowIntro)
				Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
			else
			{
				if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
					Extern.GoScene(SCENE.FIRST_WORLD, SCENE.TITLE);
				else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
					Extern.GoScene(SCENE.SECOND_WORLD, SCENE.TITLE);
			}

			Destroy( m_TouchObj );
		}
	}

	/// <summary>
	/// Asks the Android activity for the country code. A null or empty result, or no activity at
	/// all, leaves Extern.m_CountryCode as it was.
	/// </summary>
	private void GetCountryCode()
	{
		string countryCode = string.Empty;

		if (Network.Instance.GetActivity() != null)
		{
			countryCode = Network.Instance.GetActivity().CallStatic<string>("GetCountryCode");
			if (countryCode != null)
			{
				if(countryCode.Length <= 0)
					return;

				Extern.m_CountryCode = countryCode;
			}
		}
	}

	/// <summary>
	/// Same rule as GetCountryCode: a null or empty code keeps the existing value.
	/// </summary>
	public void GetCountryCodeCallback(string code)
	{
		if(code != null)
		{
			if (code.Length <= 0)
				return;
			
			Extern.m_CountryCode = code;
		}
	}
		
	public void PushNotificationCallback(string token)
	{
		GameSetting.Instance.SetToken(token);
	}

	public void ClickGuestLoginButton()
	{
		GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);

		GameExtern.ConfirmBox("게스트 플레이 하시면 게임 삭제나 디바이스 변경, 탈퇴 시 모든 플레이 데이터가 삭제될 수 있습니다.(카카오 계정 연동 시 기존 연동된 데이터가 존재하면 게스트 계정 데이터는 삭제됩니다.)",
			GoGuestLogin);
	}

	/// <summary>
	/// Passed as the confirm box callback. GuestLogin is read before it is set to true, so a new
	/// GUID is made only on the first guest login. Settings are saved before the terms close and
	/// loading begins.
	/// </summary>
	private void GoGuestLogin()
	{
		GetCountryCode();
		Extern.InitPushNotification();
		Extern.InitVariable();
		GameSetting.Instance.Init(SCENE.TITLE);
		GameSetting.Instance.ClearUserID();

		// 최초 로그인 이면 GUID 만들어 준다.
		if(!GameSetting.Instance.GuestLogin)
			Config.Instance.NewMakeGUID();
		
		GameSetting.Instance.GuestLogin = true;
		GameSetting.Instance.SaveSetting();

		KakaoTermsManager.Instance.ShowTerms(false);
		LoadStaticData();
	}

	public void ClickKakaoLoginButton()
	{
		GameSetting.Instance.Init(SCENE.TITLE);
		GameSetting.Instance.SaveSetting();
		KakaoTermsManager.Instance.ShowTerms(false);
		KakaoSDKManager.Instance.KakaoLogin(KakaoCallBack);
	}

	/// <summary>
	/// Handles both the manual Kakao login and the SDK init started in CompleteCheckPermission. The
	/// platform ID is stored even on failure. On failure the terms show only when neither terms nor
	/// privacy is checked. For example, CheckTerms true with CheckPrivacy false goes straight to
	/// LoadStaticData.
	/// </summary>
	private void KakaoCallBack(bool success)
	{
		Network.Instance.DeleteLoading();
		GetCountryCode();
		Extern.InitPushNotification();
		Extern.InitVariable();

		Config.Instance.PLATFORM_ID = KakaoSDKManager.Instance.KakaoID;
		GameSetting.Instance.SetPlatformID(KakaoSDKManager.Instance.KakaoID);

		if(success)
		{
			GameSetting.Instance.GuestLogin = false;
			GameSetting.Instance.SaveSetting();

			LoadStaticData();

			//Appsflyer 확인용
			Dictionary<string, string> eventValue = new Dictionary<string, string>();
			eventValue.Add("Login", "Kakao");
			AppsFlyerManager.Instance.SendEventForKakao("kakao_connect_success", eventValue);
		}
		else
		{
			if(!GameSetting.Instance.CheckTerms && !GameSetting.Instance.CheckPrivacy)
			{
				GameSetting.Instance.TermsLogin = true;
				KakaoTermsManager.Instance.ShowTerms(true);
			}
			else
			{
				LoadStaticData();
			}
		}
	}

	/// <summary>
	/// A stored platform ID that is not empty and differs from the current Kakao ID wipes the
	/// settings and reloads the title. An empty stored ID passes this check. Otherwise it applies
	/// the same terms rule as KakaoCallBack and carries on as a guest login.
	/// </summary>
	public void ShowKakaoButton(string str)
	{
		if(!GameSetting.Instance.PlatformID.Equals(string.Empty) && 
			!GameSetting.Instance.PlatformID.Equals(KakaoSDKManager.Instance.KakaoID))
		{
			GameSetting.Instance.Clear();
			Extern.GoTitleScene();
			return;
		}

		Network.Instance.DeleteLoading();

		if(!GameSetting.Instance.CheckTerms && !GameSetting.Instance.CheckPrivacy)
		{
			GameSetting.Instance.TermsLogin = true;
			KakaoTermsManager.Instance.ShowTerms(true);
		}
		else
		{
			GetCountryCode();
			Extern.InitPushNotification();
			Extern.InitVariable();
			
			Config.Instance.PLATFORM_ID = KakaoSDKManager.Instance.KakaoID;		
			GameSetting.Instance.GuestLogin = true;
			GameSetting.Instance.SaveSetting();

			LoadStaticData();
		}
	}

	/// <summary>
	/// The shared entry point of every login path. The rest of the loading goes on in the callbacks
	/// below.
	/// </summary>
	private void LoadStaticData()
	{
        LoadMyAssetBundle.Instance.Init(DoneInitMyAssetBundle);
	}

	/// <summary>
	/// Opens the static data load from the CDN, which calls back SuccessStaticData. On Android it
	/// also reads the Google account and ADID here. GetADIDCallback can later overwrite the ADID.
	/// </summary>
	private void DoneInitMyAssetBundle()
	{
		KakaoTermsManager.Instance.ShowTerms(false);

		GameObject obj = new GameObject("StaticData");
		m_StaticData = obj.AddComponent<StaticData>();
		m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);

		if (Network.Instance.GetActivity() != null)
		{
			GameSetting.Instance.GoogleAccount = Network.Instance.GetActivity().CallStatic<string>("GetGoogleAccount");
			GameSetting.Instance.ADID = Network.Instance.GetActivity().CallStatic<string>("GetGoogleADID");
		}
	}

	public void GetADIDCallback(string adid)
	{
		GameSetting.Instance.ADID = adid;
	}

	/// <summary>
	/// Opens a loading UI without a tip and starts JSON parsing. UpdateFileLoadPercent reports
	/// progress into this UI.
	/// </summary>
	private void SuccessStaticData()
	{
		CreateLoading(false);
		m_Loading.SetTitle("Data Loading...");
		JsonParse.Instance.InitJsonParse();
	}

	/// <summary>
	/// Closes the loading UI with touch false, so no touch screen is made yet, and then loads the
	/// stagedata bundle.
	/// </summary>
	public void DoneLoadStaticFile()
	{
		DeleteLoading(false);
		LoadMyAssetBundle.Instance.Load("stagedata", LoadDoneStageData);
	}

	private void LoadDoneStageData()
	{
		JsonParse.Instance.LoadStages();
		LoadDoneInterface();
	}

	/// <summary>
	/// Needs a fresh loading UI because SendUserInfoPacket writes its title into m_Loading.
	/// </summary>
	private void LoadDoneInterface()
	{		
		CreateLoading(true);
		SendUserInfoPacket();
	}

	/// <summary>
	/// For example, 45 shows "45%" with progress 0.45. It is ignored while there is no loading UI.
	/// </summary>
	public void UpdateFileLoadPercent(int percent)
	{
		if(m_Loading != null)
		{
			m_Loading.UpdateState(percent + "%", percent/100.0f);
		}
	}

	private void QuitApp()
	{
		Application.Quit();
	}

	/// <summary>
	/// Builds a Request on a new GameObject with the session key and queues it on VirtualServer.
	/// The reply goes to RecvUserInfoPacket.
	/// </summary>
	public void SendUserInfoPacket()
	{
		InGameEvent.Instance.Clear();

		m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));

		ModelManager mng = ModelManager.Instance;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(mng.GetSessionKey(), "session_key");
		req.DoneFun = RecvUserInfoPacket;
		req.m_nCmd = Cmds.USER_INFO;
		VirtualServer.Instance.PushPacket(req);
	}

	/// <summary>
	/// On error nothing more happens and the loading UI stays. The server hashes are stored before
	/// SendAreaInfoPacket, because it compares against them. The A_0013 check tests for the key by
	/// node type, because in SimpleJSON a missing key does not yield a JSONData node.
	/// </summary>
	private void RecvUserInfoPacket(JSONNode response, Errors error)
	{
		if(error == Errors.NONE)
		{
			if(KakaoSDKManager.Instance.Login)
			{
				KakaoSDKManager.Instance.SetFriendFromMyInfo();
				KakaoSDKManager.Instance.RequestMyFriendsList();
			}

			LocalData.Instance.SetServerHashs(response["hash"]);

			SendAreaInfoPacket();

			JSONClass star_cnt = response["user_star_cnt"] as JSONClass;

			if(star_cnt.Count <= 0)
				m_ShowIntro = true;
			else
				m_ShowIntro = false;

			if(GameSetting.Instance.ShowSecondIntro == false)
			{
				if(star_cnt[AreaItems.A_0013.ToString()].GetType().Name.Equals("JSONData"))
					GameSetting.Instance.ShowSecondIntro = true;
			}
		}
	}

	private void ReLoadTitle()
	{
		Extern.GoTitleScene();
	}

	/// <summary>
	/// Requests area info only when the local AREAS hash differs. Both paths go on to
	/// SendQuestPacket.
	/// </summary>
	private void SendAreaInfoPacket()
	{
		if(LocalData.Instance.CompareHash(HashItems.AREAS) == false)
		{
			m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));

			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			req.DoneFun = RecvAreaInfoPacket;
			req.m_nCmd = Cmds.AREA_INFO;
			VirtualServer.Instance.PushPacket(req);
		}
		else
		{
			SendQuestPacket();
		}
	}

	private void RecvAreaInfoPacket(JSONNode response, Errors error)
	{
		if(error == Errors.NONE)
		{
			SendQuestPacket();
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// The last request in the chain. With a matching QUEST hash it goes straight to the touch
	/// screen step.
	/// </summary>
	private void SendQuestPacket()
	{
		if(LocalData.Instance.CompareHash(HashItems.QUEST) == false)
		{
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			req.DoneFun = RecvQuestPacket;
			req.m_nCmd = Cmds.QUEST;
			VirtualServer.Instance.PushPacket(req);
		}
		else
		{
			DeleteLoading(true);
		}
	}

	private void RecvQuestPacket(JSONNode response, Errors error)
	{
		if(error == Errors.NONE)
		{
			DeleteLoading(true);
		}
	}

	/// <summary>
	/// Releases any earlier UI first, so only one loading UI exists at a time.
	/// </summary>
	private void CreateLoading(bool show_tip)
	{
		if(m_Loading)
			m_Loading.Release();

		GameObject obj = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
		m_Loading = obj.AddComponent<Loading>();
		m_Loading.Init( string.Empty , show_tip);
	}

	/// <summary>
	/// When touch is true, a Kakao-logged-in user goes through Google Play login, whose result
	/// reaches CreateTouchScreen. Others get CreateTouchScreen(true) directly.
	/// </summary>
	private void DeleteLoading(bool touch = true)
	{
		if(m_Loading)
			m_Loading.Release();

		if(touch)
		{
			if (KakaoSDKManager.Instance.Login)
			{
				GooglePlayManager.Instance.Init();
				GooglePlayManager.Instance.Login(CreateTouchScreen);
			}
			else
				CreateTouchScreen(true);
		}
	}

	/// <summary>
	/// Both branches build the same touch UI under "UI Root" with unit scale. Only a successful
	/// result also sends the AppsFlyer event.
	/// </summary>
	private void CreateTouchScreen(bool result)
	{
		if(result)
		{
			GameSetting.Instance.ReleaseCheck(true);
			m_TouchScreen = true;
			m_TouchObj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
			GameObject targetRoot = GameObject.Find("UI Root");
			m_TouchObj.transform.parent = targetRoot.transform;
			m_TouchObj.transform.localScale = new Vector3(1f, 1f, 1f);
			UILabel label = m_TouchObj.GetComponentInChildren<UILabel>();
			label.trueTypeFont = Config.Instance.FONT;
			label.text = Extern.GetMsg("TOUCH_SCREEN");

			//AppsFlyer
			Dictionary<string, string> eventValue = new Dictionary<string, string>();
			eventValue.Add("Login", "GooglePlay");
			AppsFlyerManager.Instance.SendEventForKakao("google_connect_success", eventValue);
		}
		else
		{
			GameSetting.Instance.ReleaseCheck(true);
			m_TouchScreen = true;
			m_TouchObj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
			GameObject targetRoot = GameObject.Find("UI Root");
			m_TouchObj.transform.parent = targetRoot.transform;
			m_TouchObj.transform.localScale = new Vector3(1f, 1f, 1f);
			UILabel label = m_TouchObj.GetComponentInChildren<UILabel>();
			label.trueTypeFont = Config.Instance.FONT;
			label.text = Extern.GetMsg("TOUCH_SCREEN");
		}
	}

	/// <summary>
	/// Without an Android activity nothing happens, so the login chain does not start.
	/// ResponsePermission calls this again after the system request.
	/// </summary>
	public void CheckPermission()
	{
		if (Network.Instance.GetActivity() != null)
		{
			bool permission = Network.Instance.GetActivity().CallStatic<bool>("CheckPermission");
			if(permission)
			{
				CompleteCheckPermission();
			}
			else
			{
				ShowPermissionExplain();
			}
		}
	}

	public void ShowPermissionExplain()
	{
		PermissionPopup.Instance.Init(ShowPermissionExplainCallback);
	}

	/// <summary>
	/// The first time, it asks for permissions after 0.1 s and saves that the explanation was
	/// shown. On later runs, any true value in the activity's JSON asks again. All false, or no
	/// keys at all, opens the detail popup.
	/// </summary>
	void ShowPermissionExplainCallback()
	{
		if (!GameSetting.Instance.ShowPermission)
		{
			Invoke("RequestPermission", 0.1f);
			GameSetting.Instance.ShowPermission = true;
			GameSetting.Instance.SaveSetting();
		}
		else
		{
			string jsonResult = Network.Instance.GetActivity().CallStatic<string>("CheckPermissionPrvious");
			var results = JSONNode.Parse(jsonResult);

			bool isUnPermission = true;
			foreach (string key in results.Keys)
			{
				if (results[key].AsBool)
				{
					// 아직 설정안된 권한이 있다.
					isUnPermission = false;
					break;
				}
			}

			if (isUnPermission)
			{
				PermissionDetailPopup.Instance.Init(DonePermissionDetailPopup);
			}
			else
			{
				Invoke("RequestPermission", 0.1f);
			}
		}
	}

	void RequestPermission()
	{
		if (Network.Instance.GetActivity() != null)
			Network.Instance.GetActivity().CallStatic("RequestPermission");
	}

	void ResponsePermission(string str)
	{
		CheckPermission();
	}

	/// <summary>
	/// The Kakao SDK init reports through KakaoCallBack, so an automatic login result takes the
	/// same path as a manual one.
	/// </summary>
	public void CompleteCheckPermission()
	{
		GameSetting.Instance.Init(SCENE.TITLE);
		KakaoTermsManager.Instance.Init();
		KakaoSDKManager.Instance.Init(KakaoCallBack);
	}

	/// <summary>
	/// Opens the app info screen through the activity and then returns to the logo scene.
	/// </summary>
	void DonePermissionDetailPopup()
	{

		if (Network.Instance.GetActivity() != null)
			Network.Instance.GetActivity().CallStatic("GoInfo");

		Extern.GoScene(SCENE.LOGO, SCENE.NONE);
	}
}
