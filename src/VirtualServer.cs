/*
 * Holds outgoing Request objects until a session exists, signs in to get one, and runs a chain of
 * startup checks before sending the queued requests. PushPacket either sends at once or queues the
 * request and starts the guest or social sign-in coroutine. RecvCreateSessionPacket stores the
 * user ID, session key and server time, and may register push settings first. The chain then runs
 * CheckTestServer, CheckUnLink, CheckBlackList, CheckSystemNotice, CheckVersion, CheckGameNotice
 * and finally DoWork. Each step moves on through a popup callback or an Invoke after 0.1 seconds,
 * and outside the title scene CheckTestServer jumps straight to DoWork.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;

public class VirtualServer : MonoBehaviour {
  private static VirtualServer _instance = null;
  public static VirtualServer Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType(typeof(VirtualServer)) as VirtualServer;
        if (_instance == null)
        {
          GameObject obj = new GameObject("VirtualServer");
          _instance = obj.AddComponent(typeof(VirtualServer)) as VirtualServer;
          DontDestroyOnLoad(obj);
        }
      }
      return _instance;
    }
  }

  /// <summary>
  /// m_IsConnected decides in PushPacket whether a request is sent or queued; m_ReqList is the
  /// queue that DoWork drains in order.
  /// </summary>
  bool m_IsConnected = false;
  List<Request> m_ReqList = new List<Request>();
  /// <summary>
  /// Index of the next notice to show from GameNotice; it only increases, so a later pass resumes
  /// after the notices already shown.
  /// </summary>
  int GameNoticeCnt = 0;
  /// <summary>
  /// False while a push change from ChangePushInfo is in flight, so the push reply does not restart
  /// the startup checks; SendMergePushPacket sets it back to true.
  /// </summary>
  bool m_NextProcess = true;
  /// <summary>
  /// Guest sign-in, used by PushPacket when no social ID is set; it sends the payment type and app
  /// hash next to the shared device and client fields.
  /// </summary>
  IEnumerator CreateSessionPacketWithGuest()
  {
    Network.Instance.Loading();

    Dictionary<string, string> header = new Dictionary<string, string>();
    header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

    WWWForm form = new WWWForm();
    string url = Network.Instance.GetNoticeUrl() + "accountv2/sign/guestv2";
    form.AddField("guid", Config.Instance.GUID);
    form.AddField("email", GameSetting.Instance.Email);
    form.AddField("platform", Config.Instance.PLATFORM);
    form.AddField("lang", Config.Instance.LANGUAGE.ToString());
    form.AddField("version", GameSetting.GetVersion().ToString());
    form.AddField("database", JsonParse.Instance.GetSettingValue(SettingType.Database).ToString());
    form.AddField("countrycode", Extern.m_CountryCode);
    form.AddField("device", SystemInfo.deviceModel);
    form.AddField("friend_cnt", 0);
    form.AddField("osVer", GameSetting.GetOSVersion());
    form.AddField("google_account", GameSetting.Instance.GoogleAccount);
    form.AddField("paymenttype", (int)Network.Instance.GetAndroidPaymentType());
    form.AddField("crc", Network.Instance.GetAppHash());

    WWW www = new WWW(url, form.data, header);

    while (!www.isDone)
    {
      yield return null;  // Wait until the download is done
    }
    Network.Instance.DeleteLoading();

    if (string.IsNullOrEmpty(www.error))
    {
      RecvCreateSessionPacket(www.text);
    }
    else
    {
      try
      {
        // The status code is the first run of three digits in the STATUS header; for example
        // "HTTP/1.1 401 Unauthorized" yields 401, since "1.1" has no three digits in a row. A
        // missing STATUS key or an unparsable value ends in the catch and shows the generic
        // exception message.
        string regex = "[0-9]{3}";
        Regex re = new Regex(regex);
        string status = string.Empty;

        if (www.responseHeaders.Count > 0)
          status = re.Match(www.responseHeaders["STATUS"]).ToString();

        if (status.Equals(string.Empty) == true)
          GameExtern.Instance.ExceptionMsg();
        else
        {
          int res_val = Convert.ToInt32(status);
          switch (res_val)
          {
            //STATUS: 400 파라메터 오류 (개발적인 오류)
            case 400:
              GameExtern.OkBox("Error Parameter", ExitApp);
              break;
            //STATUS: 401 인증에러
            case 401:
              GameExtern.OkBox("카카오 인증에러", ExitApp);
              break;
            case 406:
              Extern.GoTitleSceneWithDeleteFile();
              break;
            default:
              string err_msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, res_val);
              GameExtern.OkBox(err_msg, ExitApp);
              break;
          }
        }
      }
      catch
      {
        GameExtern.Instance.ExceptionMsg();
      }
    }
    www.Dispose();
  }

  /// <summary>
  /// Social sign-in: the endpoint and social ID come from the login platform in GameSetting, and
  /// error handling matches the guest version.
  /// </summary>
  IEnumerator CreateSessionPacket()
  {
    Network.Instance.Loading();
  
    Dictionary<string, string> header = new Dictionary<string, string>();
    header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

    WWWForm form = new WWWForm();
    string url = string.Empty;

    if (GameSetting.Instance.m_LoginPlatforms == LOGIN_PLATFORMS.FACEBOOK)
    {
      url = Network.Instance.GetNoticeUrl() + "accountv2/sign/facebook";
      form.AddField("social_platform", "FACEBOOK");
      form.AddField("socialid", FacebookSDKManager.Instance.FacebookID);
      form.AddField("crc", Network.Instance.GetAppHash());
    }
    else if (GameSetting.Instance.m_LoginPlatforms == LOGIN_PLATFORMS.WECHAT)
    {
      url = Network.Instance.GetNoticeUrl() + "accountv2/sign/wechat";
      form.AddField("social_platform", "WECHAT");
      form.AddField("socialid", WechatManager.Instance.WeChatID);
      form.AddField("paymenttype", (int)Network.Instance.GetAndroidPaymentType());
      form.AddField("crc", Network.Instance.GetAppHash());
    }

    form.AddField("platform", Config.Instance.PLATFORM);
    form.AddField("lang", Config.Instance.LANGUAGE.ToString());
    form.AddField("version", GameSetting.GetVersion().ToString());
    form.AddField("database", JsonParse.Instance.GetSettingValue(SettingType.Database).ToString());
    form.AddField("countrycode", Extern.m_CountryCode);
    form.AddField("guid", Config.Instance.GUID);
    form.AddField("device", SystemInfo.deviceModel);
    form.AddField("friend_cnt", 0);
    form.AddField("osVer", GameSetting.GetOSVersion());
    form.AddField("google_account", GameSetting.Instance.GoogleAccount);

    WWW www = new WWW(url, form.data, header);

    while (!www.isDone)
    {
      yield return null;  // Wait until the download is done
    }
    Network.Instance.DeleteLoading();

    if (string.IsNullOrEmpty(www.error))
    {
      RecvCreateSessionPacket(www.text);
    }
    else
    {
      try
      {
        string regex = "[0-9]{3}";
        Regex re = new Regex(regex);
        string status = string.Empty;

        if (www.responseHeaders.Count > 0)
          status = re.Match(www.responseHeaders["STATUS"]).ToString();

        if (status.Equals(string.Empty) == true)
          GameExtern.Instance.ExceptionMsg();
        else
        {
          int res_val = Convert.ToInt32(status);
          switch (res_val)
          {
            //STATUS: 400 파라메터 오류 (개발적인 오류)
            case 400:
              GameExtern.OkBox("Error Parameter", ExitApp);
              break;
            //STATUS: 401 인증에러
            case 401:
              GameExtern.OkBox("카카오 인증에러", ExitApp);
              break;
            case 406:
              Extern.GoTitleSceneWithDeleteFile();
              break;
            default:
              string err_msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, res_val);
              GameExtern.OkBox(err_msg, ExitApp);
              break;
          }
        }
      }
      catch
      {
        GameExtern.Instance.ExceptionMsg();
      }
    }
    www.Dispose();
  }

  void ExitApp()
  {
    Application.Quit();
  }
  void GoTitle()
  {
    Extern.GoTitleScene();
  }

  /// <summary>
  /// Only the listed result codes are handled; any other value does nothing, so queued requests
  /// stay unsent.
  /// </summary>
  void RecvCreateSessionPacket(string data)
  {
    JSONNode node = JSON.Parse(data);
    Errors emError = (Errors)node["result"].AsInt;
    switch (emError)
    {
      case Errors.NO_ERROR:
        GameSetting.Instance.SelectEventShop();
        JsonParse.Instance.LoadShop();
        // Set before the user check, so requests pushed from now on are sent directly instead of
        // queued.
        m_IsConnected = true;

        // The stored user ID is compared with the server's after turning each '-' into '0', e.g.
        // "12-34" compares as "12034". A non-empty stored ID that differs clears postbox data and
        // stage markers, saves the server ID and returns to the title scene without running the
        // checks below.
        if (GameSetting.Instance.UserID.Equals(string.Empty) == false && GameSetting.Instance.UserID.Equals(node["gameserver"]["user_id"].Value.Replace('-', '0')) == false)
        {
          LocalData.Instance.DataReset(HashItems.POSTBOX);

          Config.Instance.ClearFocusStage();
          Config.Instance.ClearUpgradeLookStage();
          GameSetting.Instance.SetUserID(node["gameserver"]["user_id"].Value);
          GameSetting.Instance.ReleaseCheck(false);
          Extern.GoTitleSceneWithMissmatchUserID();
        }
        else
        {
          GameSetting.Instance.SetUserID(node["gameserver"]["user_id"].Value);

          // The session key is only taken when gameserver is a JSON object.
          string nodeType = node["gameserver"].GetType().Name;
          if (nodeType.Equals("JSONClass"))
          {
            ModelManager.Instance.SetSessionKey(node["gameserver"]);
          }

          Extern.SetServerTime(node["gameserver"]["current_datetime"].Value);
          // With a push object the checks resume from the push reply; otherwise they start here.
          // Server push settings are adopted only when TermsLogin is false.
          string pushType = node["push"].GetType().Name;
          if (pushType.Equals("JSONClass"))
          {
            if (GameSetting.Instance.TermsLogin)
            {
              StartCoroutine("SendMergePushPacket", GameSetting.Instance.UserID);
            }
            else
            {
              GameSetting.Instance.SetPush(node["push"]);
              StartCoroutine("SendMergePushPacket", GameSetting.Instance.UserID);
            }
          }
          else
          {
            CheckTestServer();
          }
        }
        break;
      case Errors.NO_ACCOUNT:       // 계정정보가 게임에 없음
        GameSetting.Instance.Email = string.Empty;
        GameSetting.Instance.SaveSetting();
        NewAccountFail();
        break;
      case Errors.BLACK_LIST:       // 블랙리스트 로그인 불가!
        GameSetting.Instance.SetBlackList(node);
        CheckTestServer();
        break;
      case Errors.ID_GEN_FAIL:      // ID Gen err
        GameExtern.OkBox(Extern.GetMsg("ID_GEN_FAIL"), NewAccountFail);
        break;
      case Errors.UNLINK_COMPLETE:
        GameExtern.OkBox("이미 탈퇴되었습니다.", NewAccountFail);
        break;
      case Errors.REQUESTED_UNLINK:
        GameSetting.Instance.SetUnLink(node);
        CheckTestServer();
        break;
      case Errors.REQUIRE_PASSWORD:
        GameSetting.Instance.Email = string.Empty;
        GameSetting.Instance.SaveSetting();
        NewAccountFail();
        break;
      case Errors.MODIFIEDAPP:
        GameExtern.OkBox(Extern.GetMsg("ILLEGEAL_MENT"), ExitApp);
        break;
    }
  }

  void NewAccountFail()
  {
    Extern.GoTitleSceneWithDeleteFile();
  }

  /// <summary>
  /// Entry point of the post-login checks; the test-server popup appears only on the title scene.
  /// </summary>
  void CheckTestServer()
  {
    if (Extern.m_CurScene == SCENE.TITLE)
    {
      if (GameSetting.Instance.TestServer)
        SystemPopup.Instance.Init("테스트 서버로 접속하였습니다.", DoneTestServer);
      else
        CheckUnLink();
    }
    else
      DoWork();
  }
  void DoneTestServer()
  {
    // Invoke and StartCoroutine look methods up by their string names, so renaming any method in
    // this chain breaks it without a compile error.
    Invoke("CheckUnLink", 0.1f);
  }
  void CheckUnLink()
  {
    if (GameSetting.Instance.UnLink == true)
    {
      // The time left until the unlink deadline is shown in the largest fitting units: 2 days 5
      // hours uses the days-and-hours form, 3 hours 20 minutes the hours-and-minutes form, 45
      // minutes the minutes form.
      var date = GameSetting.Instance.UnlinkTime - Extern.GetCurTime();
      string reramin_time = string.Empty;
      
      if (date.Days > 0)
      {
        reramin_time = string.Format("{0}일{1}시간", date.Days, date.Hours);
      }
      else if(date.Hours > 0)
      {
        reramin_time = string.Format("{0}시간{1}분", date.Hours, date.Minutes);
      }
      else
      {
        reramin_time = string.Format("{0}분", date.Minutes);
      }

      string mgs = string.Format("[b][b355ea]탈퇴처리[-][/b]가 진행중입니다.\n탈퇴 취소 기간이 지난 후 신규가입이 가능합니다.\n탈퇴후 [b][b355ea]7일[-][/b] 이전에 [b][b355ea]취소 가능[-][/b]하며,이후에는\n기존 데이터 복구가 불가능합니다.([b][b355ea]{0}[-][/b]남음)\n[b][b355ea]탈퇴를 취소[-][/b]하고 기존데이터로\n로그인 하시겠습니까?", reramin_time);

      KakaoLeaveNoticePopup.Instance.Init(mgs,
        CancelUnLink,
        KeepGoingUnLink
      );
    }
    else
    {
      Invoke("CheckBlackList", 0.1f);
    }
  }

  void CancelUnLink()
  {
    StartCoroutine("SendCancelUnLinkPacket");
  }

  /// <summary>
  /// Asks the server to cancel the pending unlink; on a NO_ERROR reply GameSetting records the
  /// cancel. This path ends at the reply and does not call the later checks.
  /// </summary>
  IEnumerator SendCancelUnLinkPacket()
  {
    string url = Network.Instance.GetNoticeUrl() + "account/unlink/cancel";

    WWWForm form = new WWWForm();
    Dictionary<string, string> header = new Dictionary<string, string>();
    header.Add("Authorization", "Bearer " + "{com.examplestudio.cookingadventureforkakao-" + GameSetting.Instance.UserID + "}");

    form.AddField("unlinkcancel", "unlinkcancel");

    WWW www = new WWW(url, form.data, header);

    while (!www.isDone)
    {
      yield return null;  // Wait until the download is done
    }

    if (string.IsNullOrEmpty(www.error))
    {
      RecvCancelUnLinkPacket(www.text);
    }
    www.Dispose();
  }
  void RecvCancelUnLinkPacket(string data)
  {
    JSONNode node = JSON.Parse(data);
    Errors emError = (Errors)node["result"].AsInt;
    if (emError == Errors.NO_ERROR)
    {
      GameSetting.Instance.CancelUnLink();
    }
  }

  /// <summary>
  /// Runs when the user keeps the unlink: logs out through the SDK manager if it reports a login,
  /// otherwise clears the release check and returns to the title scene.
  /// </summary>
  void KeepGoingUnLink()
  {
    if (KakaoSDKManager.Instance.Login)
      KakaoSDKManager.Instance.KakaLogOut(true);
    else
    {
      GameSetting.Instance.ReleaseCheck(false);
      Extern.GoTitleScene();
    }
  }

  void CheckBlackList()
  {
    if (GameSetting.Instance.BlackList)
    {
      string msg = null;
      msg = Extern.GetMsg("USER_BLOCK_MENT2");

      KakaoBlacklistNoticePopup.Instance.Init(msg, ExitApp);
    }
    else
    {
      Invoke("CheckSystemNotice", 0.1f);
    }
  }

  void CheckSystemNotice()
  {
    // Review mode skips the system notice popup, and CheckGameNotice likewise skips game notices.
    if (GameSetting.Instance.Review)
    {
      Invoke("CheckVersion", 0.1f);
    }
    else
    {
      if (SystemNotice.Instance.Enable)
        SystemPopup.Instance.Init(SystemNotice.Instance.Msg, CheckVersion);
      else
        Invoke("CheckVersion", 0.1f);
    }

  }
  void CheckVersion()
  {
    // PLAY_GAME offers an optional update whose decline continues the checks; UPDATE_SHOP shows
    // only a button that opens the store, so the chain stops there; any other state goes on to
    // game notices.
    UPDATE_STATE emState = GameSetting.Instance.CheckUpdate();
    switch (emState)
    {
      case UPDATE_STATE.PLAY_GAME:
        GameExtern.ConfirmBox(Extern.GetMsg("UPDATE_VERSION"), UpdateApplication, DoneCheckVersion);
        break;
      case UPDATE_STATE.UPDATE_SHOP:
        GameExtern.OkBox(Extern.GetMsg("REQUIRED_UPDATE"), UpdateApplication);
        break;
      default:
        CheckGameNotice();
        break;
    }
  }

  void UpdateApplication()
  {
    Application.OpenURL(GameSetting.Instance.StoreUrl);
  }

  void DoneCheckVersion()
  {
    Invoke("CheckGameNotice", 0.1f);
  }

  void CheckGameNotice()
  {
    if(GameSetting.Instance.Review)
    {
      DoWork();
      return;
    }
     
    // Shows notices one at a time, each popup's close callback advancing through NextGameNotice;
    // when the index passes the last notice GetGameNotice returns null and the queued requests are
    // sent.
    GAME_NOTICE notice = GameNotice.Instance.GetGameNotice(GameNoticeCnt);

    if (notice == null)
      DoWork();
    else
    {
      if (notice.NoticeType == 0)
        StartCoroutine("DownLoadImage", notice);
      else
      {
        bool bOverlap = false;
        // The CHECK view type turns on the overlap flag passed to the popup.
        if (notice.ViewType == NOTICE_VIEW_TYPE.CHECK)
          bOverlap = true;
        GameNoticePopup.Instance.InitText(notice.ID, notice.ViewType, bOverlap, notice.Title, notice.Msg, notice.LinkUrl, NextGameNotice);
      }
    }
  }

  /// <summary>
  /// A failed image download skips that notice rather than stopping the chain.
  /// </summary>
  IEnumerator DownLoadImage(GAME_NOTICE notice)
  {
    WWW www = new WWW(notice.ImgUrl);

    while (!www.isDone)
    {
      yield return null;
    }

    if (string.IsNullOrEmpty(www.error))
    {
      bool bOverlap = false;
      if (notice.ViewType == NOTICE_VIEW_TYPE.CHECK)
        bOverlap = true;
      GameNoticePopup.Instance.InitImage(notice.ID, notice.ViewType, bOverlap, www.texture, notice.LinkUrl, NextGameNotice);
    }
    else
    {
      NextGameNotice();
    }
    www.Dispose();
  }
  void NextGameNotice()
  {
    GameNoticeCnt++;
    Invoke("CheckGameNotice", 0.1f);
  }
  /// <summary>
  /// Each call made while disconnected queues the request and starts another sign-in coroutine; the
  /// guest route is used only when both social IDs are empty.
  /// </summary>
  public void PushPacket(Request request)
  {
    if (m_IsConnected == true)
    {
      request.JsonAsk();
    }
    else
    {
      m_ReqList.Add(request);
      if(FacebookSDKManager.Instance.FacebookID.Equals(string.Empty) && WechatManager.Instance.WeChatID.Equals(string.Empty))
      {
        StartCoroutine("CreateSessionPacketWithGuest");
      }
      else
      {
        StartCoroutine("CreateSessionPacket");
      }
    }
  }
  public void SetConnectStatus(bool connected)
  {
    m_IsConnected = connected;
  }
  public bool GetConnectStatus()
  {
    return m_IsConnected;
  }
  void DoWork()
  {
    // Sends in queue order, first applying ModelManager's session key to each request when that
    // key is not empty.
    while (m_ReqList.Count > 0)
    {
      if (ModelManager.Instance.GetSessionKey().Equals(string.Empty) == false)
      {
        m_ReqList[0].ChangeKey(ModelManager.Instance.GetSessionKey());
      }
      m_ReqList[0].JsonAsk();
      m_ReqList.RemoveAt(0);
    }
  }
  /// <summary>
  /// Re-registers push settings without rerunning the startup checks, because m_NextProcess is
  /// cleared before the coroutine starts.
  /// </summary>
  public void ChangePushInfo( bool game, bool night, string user_id )
  {
    Network.Instance.Loading();
    m_NextProcess = false;
    GameSetting.Instance.Push = game;
    GameSetting.Instance.NightPush = night;
    StartCoroutine("SendMergePushPacket", user_id);
  }
  IEnumerator SendMergePushPacket(string user_id)
  {
    string url = Network.Instance.GetNoticeUrl() + "support/push/regist2";

    WWWForm form = new WWWForm();
    Dictionary<string, string> header = new Dictionary<string, string>();
    header.Add("Authorization", "Bearer " + "{com.examplestudio.cookingadventureforkakao-" + user_id + "}");
    form.AddField("deviceToken", GameSetting.Instance.Token);
    form.AddField("platform", Config.Instance.PLATFORM);
    form.AddField("osVer", GameSetting.GetOSVersion());
    form.AddField("gameVer", GameSetting.VERSION);
    if (GameSetting.Instance.Push == true)
      form.AddField("allowPush", "Y");
    else
      form.AddField("allowPush", "N");

    if (GameSetting.Instance.NightPush == true)
      form.AddField("allowNight", "Y");
    else
      form.AddField("allowNight", "N");

    WWW www = new WWW(url, form.data, header);

    while (!www.isDone)
    {
      yield return null;  // Wait until the download is done
    }
    Network.Instance.DeleteLoading();

    // A failed push request still continues the checks when m_NextProcess is set, so login does
    // not stall on push registration.
    if (string.IsNullOrEmpty(www.error))
    {
      RecvMergePushPacket(www.text);
    }
    else if (m_NextProcess)
    {
      CheckTestServer();
    }
    m_NextProcess = true;
    www.Dispose();
  }

  void RecvMergePushPacket(string date)
  {
    // Saves settings whatever the reply holds; the body is not parsed.
    GameSetting.Instance.SaveSetting();
    if(m_NextProcess)
      CheckTestServer();
  }
}
