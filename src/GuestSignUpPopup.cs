/*
 * Runs a popup where a guest player either registers an email and password or links to an existing
 * account, with one panel for each mode. GetClass loads the popup from Resources and places it
 * under "UI Root". Awake looks up both panels and wires their buttons and localized labels. Submit
 * handlers check the inputs with two regexes, then a coroutine posts a form to the server and
 * turns the JSON result code into a message box or into finishing the flow. m_bSendPacket stays
 * true while a request runs, and it blocks closing, switching panels and sending again.
 */
using JsonFx.Json;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuestSignUpPopup : MonoBehaviour
{   
    /// <summary>
    /// Holds the single live popup; Awake sets it and OnDestroy clears it, so GetClass builds a new
    /// one after the popup is destroyed.
    /// </summary>
    private static GuestSignUpPopup s_instance;

    private UIButton    m_btnExit;

    private UIPanel     m_panelSignUp;
    private UIPanel     m_panelLogin;
    
    public enum E_GUEST_POPUP_TYPE
    {
        NONE = 0,
        SIGN_UP,
        LOGIN,
    }
    /// <summary>
    /// Starts as NONE, so the first SetPopupType call with SIGN_UP or LOGIN also plays the open
    /// animation.
    /// </summary>
    private E_GUEST_POPUP_TYPE m_nowPopupType;

    /// <summary>
    /// Becomes true once a request is about to start and goes back to false at the end of its
    /// coroutine, whatever the outcome.
    /// </summary>
    private bool m_bSendPacket;

    System.Text.RegularExpressions.Regex m_regexEmail       = new System.Text.RegularExpressions.Regex(@"^[\u0021-\u007e]+@([\w-]+\.)+[\w-]+$");
    /// <summary>
    /// The pattern has no anchors, so IsMatch is true when any run of 8 to 12 printable non-space
    /// ASCII characters appears anywhere in the value.
    /// </summary>
    System.Text.RegularExpressions.Regex m_regexPassWord    = new System.Text.RegularExpressions.Regex(@"[\u0021-\u007e]{8,12}");

    //login
    private UILabel     m_labelLoginInfo_0;
    private UILabel     m_labelLoginInfo_1;
    private UIInput     m_inputLoginID;
    private UIInput     m_inputLoginPassword;
    private UIButton    m_btnLogin;
    private BoxCollider m_colliderBtnLogin;
    private UIButton    m_btnGoLogin;

    //signup
    private UILabel     m_labelSignUpInfo_0;
    private UILabel     m_labelSignUpInfo_1;
    private UIInput     m_inputSignUpID;
    private UIInput     m_inputSignUpPassword;
    private UIButton    m_btnSignUp;
    private BoxCollider m_colliderBtnSignUp;
    private UIButton    m_btnGoSignUp;


    /// <summary>
    /// Creates the popup on first use from the "Over100/TitleUI/GuestSignUpPopup" prefab and
    /// centres it under "UI Root". Later calls return the existing instance until it is destroyed.
    /// </summary>
    public static GuestSignUpPopup GetClass()
    {
        if (s_instance == null)
        {
            var prefab = Resources.Load("Over100/TitleUI/GuestSignUpPopup") as GameObject;
            var obj = Instantiate(prefab);

            s_instance = obj.GetComponent<GuestSignUpPopup>();

            var parentObject = GameObject.Find("UI Root");
            obj.transform.parent = parentObject.transform;
            obj.transform.localPosition = Vector3.zero;
        }

        return s_instance;
    }


    /// <summary>
    /// Clearing the static here lets GetClass create a fresh popup after ClickClose or
    /// CompleteSignUpOrLogin destroys this one.
    /// </summary>
    void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Clears the busy flag and registers with PopupUIManager only when that manager already
    /// exists. Every child is looked up by a fixed path, so renaming a node in the prefab breaks
    /// this setup.
    /// </summary>
    void Awake()
    {
        m_bSendPacket = false;

        s_instance = this;

        if (PopupUIManager.IsCreatedInstance() == true)
        {
            PopupUIManager.Instance.AddPopup(this.gameObject);
        }

        m_panelSignUp   = transform.Find("PanelSignUp").gameObject.GetComponent<UIPanel>();
        m_panelLogin    = transform.Find("PanelLogin").gameObject.GetComponent<UIPanel>();

        m_btnExit = transform.Find("PanelBack/btn_exit").gameObject.GetComponent<UIButton>();
        // The exit button goes through ClickClose, which does nothing while a request is in
        // flight.
        m_btnExit.onClick.Add(new EventDelegate(this.ClickClose));



        ////////////////////////////////////////////////////
        //SIGN UP
        m_labelSignUpInfo_0     = transform.Find("PanelSignUp/Label_info_0").gameObject.GetComponent<UILabel>();
        m_labelSignUpInfo_1     = transform.Find("PanelSignUp/Label_info_1").gameObject.GetComponent<UILabel>();
        m_inputSignUpID         = transform.Find("PanelSignUp/text_input_id").gameObject.GetComponent<UIInput>();
        m_inputSignUpPassword   = transform.Find("PanelSignUp/text_input_password").gameObject.GetComponent<UIInput>();

        m_btnSignUp         = transform.Find("PanelSignUp/btn_sign_up").gameObject.GetComponent<UIButton>();
        m_colliderBtnSignUp = m_btnSignUp.gameObject.GetComponent<BoxCollider>();
        // Sign-up only validates the input and opens a confirmation box; the request itself starts
        // in SendSignUp.
        m_btnSignUp.onClick.Add(new EventDelegate(this.OnBtnSignUp));

        m_btnGoLogin = transform.Find("PanelSignUp/BtnGoLogin").gameObject.GetComponent<UIButton>();
        m_btnGoLogin.onClick.Add(new EventDelegate(this.OnBtnGoLogin));

        //폰트 적용.
        if (Config.Instance.FONT != null)
        {
            // Fonts and localized texts are applied only when a font is configured; otherwise the
            // labels keep the text stored in the prefab.
            m_labelSignUpInfo_0.trueTypeFont        = Config.Instance.FONT;
            m_labelSignUpInfo_1.trueTypeFont        = Config.Instance.FONT;
            m_inputSignUpID.label.trueTypeFont      = Config.Instance.FONT;
            m_inputSignUpPassword.label.trueTypeFont = Config.Instance.FONT;

            m_labelSignUpInfo_0.text = Extern.GetMsg("GUEST_SIGNUP_INFO1");
            m_labelSignUpInfo_1.text = Extern.GetMsg("GUEST_SIGNUP_INFO2");
            m_inputSignUpID.label.text = Extern.GetMsg("GUEST_SIGNUP_ID");
            m_inputSignUpPassword.label.text = Extern.GetMsg("GUEST_SIGNUP_PW");

            //버튼, 기타 텍스트 적용. (_locaTxt를 SetTrasnform으로 달지 않고 3개 텍스트에 한꺼번에 폰트 처리.)
            UILabel tempLabel = null;

            // The three button and title labels are set by path here instead of through a
            // per-label component.
            tempLabel = transform.Find("PanelSignUp/btn_sign_up/Label").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont = Config.Instance.FONT;
            tempLabel.text = Extern.GetMsg("LOGIN_TEXT4");

            tempLabel = transform.Find("PanelSignUp/BtnGoLogin/Label").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont = Config.Instance.FONT;
            tempLabel.text = Extern.GetMsg("LOGIN_TEXT1");
            
            tempLabel = transform.Find("PanelSignUp/Sprite_title/Label_info_0").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont = Config.Instance.FONT;
            tempLabel.text = Extern.GetMsg("LOGIN_TEXT2");

        }



        ///////////////////////////////////////////////
        //LOGIN
        m_labelLoginInfo_0      = transform.Find("PanelLogin/Label_info_0").gameObject.GetComponent<UILabel>();
        m_labelLoginInfo_1      = transform.Find("PanelLogin/Label_info_1").gameObject.GetComponent<UILabel>();
        m_inputLoginID          = transform.Find("PanelLogin/text_input_id").gameObject.GetComponent<UIInput>();
        m_inputLoginPassword    = transform.Find("PanelLogin/text_input_password").gameObject.GetComponent<UIInput>();

        m_btnLogin = transform.Find("PanelLogin/btn_login").gameObject.GetComponent<UIButton>();
        m_colliderBtnLogin = m_btnLogin.gameObject.GetComponent<BoxCollider>();
        // Login validates the input and starts the link request at once, with no confirmation
        // step.
        m_btnLogin.onClick.Add(new EventDelegate(this.OnBtnLogin));

        m_btnGoSignUp = transform.Find("PanelLogin/BtnGoSignUp").gameObject.GetComponent<UIButton>();
        m_btnGoSignUp.onClick.Add(new EventDelegate(this.OnBtnGoSignUp));

        //폰트 적용.
        if (Config.Instance.FONT != null)
        {                        
            // Uses the same font rule as the sign-up panel; the ID and password hints share the
            // sign-up message keys.
            m_labelLoginInfo_0.trueTypeFont         = Config.Instance.FONT;
            m_labelLoginInfo_1.trueTypeFont         = Config.Instance.FONT;
            m_inputLoginID.label.trueTypeFont       = Config.Instance.FONT;
            m_inputLoginPassword.label.trueTypeFont = Config.Instance.FONT;

            m_labelLoginInfo_0.text         = Extern.GetMsg("GUEST_LOADING_INFO1");
            m_labelLoginInfo_1.text         = Extern.GetMsg("GUEST_LOADING_INFO2");
            m_inputLoginID.label.text       = Extern.GetMsg("GUEST_SIGNUP_ID");
            m_inputLoginPassword.label.text = Extern.GetMsg("GUEST_SIGNUP_PW");


            //버튼, 기타 텍스트 적용. (_locaTxt를 SetTrasnform으로 달지 않고 3개 텍스트에 한꺼번에 폰트 처리.)
            UILabel tempLabel = null;

            tempLabel                   = transform.Find("PanelLogin/btn_login/Label").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont      = Config.Instance.FONT;
            tempLabel.text              = Extern.GetMsg("LOGIN_TEXT3");

            tempLabel                   = transform.Find("PanelLogin/BtnGoSignUp/Label").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont      = Config.Instance.FONT;
            tempLabel.text              = Extern.GetMsg("LOGIN_TEXT2");

            tempLabel                   = transform.Find("PanelLogin/Sprite_title/Label_info_0").gameObject.GetComponent<UILabel>();
            tempLabel.trueTypeFont      = Config.Instance.FONT;
            tempLabel.text              = Extern.GetMsg("LOGIN_TEXT1");
        }
    }


    /// <summary>
    /// Shows the terms screen again when its manager exists, then unregisters the popup and
    /// destroys it.
    /// </summary>
    public void ClickClose()
    {
        if (m_bSendPacket == true)
        {
            return;
        }

        if (GlobalTermsManager.IsCreatedInstance())
        {
            GlobalTermsManager.Instance.ShowTerms(true);
        }

        PopupUIManager.Instance.RemoveObject(this.gameObject);

        Destroy(this.gameObject);
    }


    /// <summary>
    /// Ignores a repeat of the current type. SIGN_UP and LOGIN each show their own panel and hide
    /// the other.
    /// </summary>
    public void SetPopupType(E_GUEST_POPUP_TYPE type)
    {
        if (type == m_nowPopupType)
        {
            return;
        }

        // Only the change away from NONE plays the grow animation, so later switches between
        // panels do not replay it.
        if (m_nowPopupType == E_GUEST_POPUP_TYPE.NONE)
        {
            PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject, gameObject, null);
        }

        m_nowPopupType = type;
        switch (m_nowPopupType)
        {
            // Setting NONE leaves both panels as they are, but resets the state, so the next
            // non-NONE call plays the animation again.
            case E_GUEST_POPUP_TYPE.NONE:
                break;
            case E_GUEST_POPUP_TYPE.SIGN_UP:
                m_panelSignUp.gameObject.SetActive(true);
                m_panelLogin.gameObject.SetActive(false);
                break;
            case E_GUEST_POPUP_TYPE.LOGIN:
                m_panelSignUp.gameObject.SetActive(false);
                m_panelLogin.gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// Shared success path. It saves the guest-login flag, starts the asset bundle load and then
    /// destroys the popup.
    /// </summary>
    private void CompleteSignUpOrLogin()
    {
        GameSetting.Instance.GuestLogin = true;
        GameSetting.Instance.SaveSetting();
        GlobalTitleManager.Instance.LoadAssetBundle();
                
        Destroy(this.gameObject);
    }

    
    private void OnBtnGoLogin()
    {
        if (m_bSendPacket == true)
        {
            return;
        }

        SetPopupType(E_GUEST_POPUP_TYPE.LOGIN);
    }

    
    /// <summary>
    /// Validation runs before the busy check, so an error box can still appear while a request is
    /// running. A valid input starts GuestLoginPacket.
    /// </summary>
    private void OnBtnLogin()
    {
        string strID = m_inputLoginID.value;
        string strPassWord = m_inputLoginPassword.value;
        
        bool bResult = m_regexEmail.IsMatch(strID);
        if (bResult == false)
        {
            GameExtern.OkBox(Extern.GetMsg("GUEST_MSG1"), null);
            return;
        }

        bResult = m_regexPassWord.IsMatch(strPassWord);
        if (bResult == false)
        {
            GameExtern.OkBox(Extern.GetMsg("GUEST_MSG2"), null);
            return;
        }
        
        if (m_bSendPacket == true)
        {
            return;
        }
        
        // Set before the coroutine starts so a second tap in the same frame cannot start another
        // request.
        m_bSendPacket = true;
        StartCoroutine(GuestLoginPacket());
    }


    public void OnChangeInputLogin()
    {
        string str =            m_inputLoginID.value;
        string strPassWord =    m_inputLoginPassword.value;

        str = str.Replace(" ", string.Empty);
        strPassWord = strPassWord.Replace(" ", string.Empty);

        m_inputLoginID.value =          str;
        m_inputLoginPassword.value =    strPassWord;
    }


    /// <summary>
    /// Posts to "accountv2/signup/link" with the same fields the sign-up request uses. It shows the
    /// loading indicator until the response arrives and then dispatches on success or HTTP error.
    /// </summary>
    private IEnumerator GuestLoginPacket()
    {
        // Reads the fields again when the request is sent instead of reusing the values OnBtnLogin
        // checked.
        string strID            = m_inputLoginID.value;
        string strPassWord      = m_inputLoginPassword.value;

        Network.Instance.Loading();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

        WWWForm form = new WWWForm();
        string url = Network.Instance.GetNoticeUrl() + "accountv2/signup/link";

        form.AddField("guid",       Config.Instance.GUID);
        form.AddField("email",      strID);
        form.AddField("password",   strPassWord);
        form.AddField("platform",   Config.Instance.PLATFORM);
        form.AddField("lang",       Config.Instance.LANGUAGE.ToString());
        form.AddField("version",    GameSetting.GetVersion().ToString());
        form.AddField("countrycode", Extern.m_CountryCode);
        form.AddField("device",     SystemInfo.deviceModel);

        WWW www = new WWW(url, form.data, header);
        
        // Polls once per frame; the do-while always yields at least one frame, even if the request
        // is already done.
        do
        {
            yield return null;
        }
        while (www.isDone == false);

        // The loading indicator is removed before any result box opens, on both success and error.
        Network.Instance.DeleteLoading();

        if (string.IsNullOrEmpty(www.error))
        {
            // With no transport error, the body is treated as JSON and handled by
            // RecvGuestLoginPacket.
            RecvGuestLoginPacket(www.text);
        }
        else
        {            
            try
            {
                // Takes the first run of three digits from the STATUS header. For example,
                // "HTTP/1.1 406 Not Acceptable" gives "406".
                string pattern = @"[0-9]{3}";
                var regex = new System.Text.RegularExpressions.Regex(pattern);
                string errorNumber = string.Empty;

                //resonseHeader에 "Status" 키로 값이 있는 경우에만 유효.
                if (www.responseHeaders.Count > 0)
                {
                    // If headers exist but have no "STATUS" key, the dictionary indexer throws,
                    // and the catch below shows the generic exception message.
                    errorNumber = regex.Match(www.responseHeaders["STATUS"]).ToString();
                }

                // An empty match, including when there are no headers at all, falls back to the
                // generic exception message.
                if (errorNumber.Equals(string.Empty) == true)
                {
                    GameExtern.Instance.ExceptionMsg();
                }
                else
                {
                    // 400 shows a parameter error and quits the app when confirmed. 406 returns to
                    // the title scene through Extern.GoTitleSceneWithDeleteFile. Any other code
                    // shows the network-trouble text with user ID, version and code, then quits.
                    int iErrorCode = Convert.ToInt32(errorNumber);
                    switch (iErrorCode)
                    {

                        case 400:
                            GameExtern.OkBox("Error Parameter", this.ExitApp);
                            break;

                        case 406:
                            Extern.GoTitleSceneWithDeleteFile();
                            break;

                        default:
                            string msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, iErrorCode);
                            GameExtern.OkBox(msg, this.ExitApp);
                            break;
                    }
                }
            }
            catch
            {
                GameExtern.Instance.ExceptionMsg();
            }
        }

        // The flag is cleared only after the result has been handled, so the buttons stay locked
        // until the message box has been opened.
        www.Dispose();
        www = null;

        m_bSendPacket = false;
    }


    /// <summary>
    /// Casts the JSON "result" integer to Errors. A code outside the listed cases shows nothing and
    /// leaves the popup open.
    /// </summary>
    private void RecvGuestLoginPacket(string data)
    {
        var jsonData = SimpleJSON.JSONNode.Parse(data);

        switch ((Errors)jsonData["result"].AsInt)
        {
            case Errors.NO_ERROR:
                // The stored email comes from the input field when the response arrives.
                GameSetting.Instance.Email = m_inputLoginID.value;
                GameSetting.Instance.SaveSetting();

                CompleteSignUpOrLogin();
                break;

            //WWW 결과값으로 처리.
            case Errors.NO_ACCOUNT:
                GameExtern.OkBox(Extern.GetMsg("GUEST_MSG6"), null);
                break;

                //WWW 결과값으로 처리.
            case Errors.SIGNTOFB:
                GameExtern.OkBox(Extern.GetMsg("FACEBOOK_GUEST_ALREADY"), null);
                break;

                //WWW 결과값으로 처리.
            case Errors.WRONG_PASSWORD:
                GameExtern.OkBox(Extern.GetMsg("GUEST_MSG7"), null);
                break;




            // These codes are treated as fatal on the link path: the message carries user ID,
            // version and code, and confirming it quits the app.
            case Errors.REQUIRE_FIELD:
            case Errors.EXIST_EMAIL:
            case Errors.UNKNOWN:
            case Errors.REQUIRE_PASSWORD:
            case Errors.ID_GEN_FAIL:            

                var msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, (Errors)jsonData["result"].AsInt);
                GameExtern.OkBox(msg, this.ExitApp);
                break;
        }

    }


    /// <summary>
    /// Switching panels is refused while a request runs, so the panel that sent the request stays
    /// visible.
    /// </summary>
    private void OnBtnGoSignUp()
    {
        if (m_bSendPacket == true)
        {
            return;
        }

        SetPopupType(E_GUEST_POPUP_TYPE.SIGN_UP);
    }

    /// <summary>
    /// Uses the same email and password checks as login, then asks the player to confirm. Only the
    /// OK callback of the confirm box reaches SendSignUp.
    /// </summary>
    private void OnBtnSignUp()
    {        
        string strID            = m_inputSignUpID.value;
        string strPassWord      = m_inputSignUpPassword.value;

        bool bResult = m_regexEmail.IsMatch(strID);
        if (bResult == false)
        {
            GameExtern.OkBox(Extern.GetMsg("GUEST_MSG1"), null);
            return;
        }

        bResult = m_regexPassWord.IsMatch(strPassWord);
        if (bResult == false)
        {
            GameExtern.OkBox(Extern.GetMsg("GUEST_MSG2"), null);
            return;
        }

        ////// 확인창으로
        string notice = strID + "\n" + strPassWord + "\n\n";
        // The confirmation text shows the email and the password in plain form above the localized
        // notice.
        notice += Extern.GetMsg("GUEST_MSG4");
        GameExtern.ConfirmBox(notice, this.SendSignUp, null);
      
    }

    /// <summary>
    /// Same space removal as OnChangeInputLogin, applied to the sign-up fields.
    /// </summary>
    public void OnChangeInputSignUp()
    {
        string str =            m_inputSignUpID.value;
        string strPassWord =    m_inputSignUpPassword.value;

        str =           str.Replace(" ", string.Empty);
        strPassWord =   strPassWord.Replace(" ", string.Empty);

        m_inputSignUpID.value =         str;
        m_inputSignUpPassword.value =   strPassWord;
    }


    /// <summary>
    /// The busy check is here rather than in OnBtnSignUp, because several confirm boxes could be
    /// accepted one after another.
    /// </summary>
    private void SendSignUp()
    {
        if (m_bSendPacket == true)
        {
            return;
        }

        m_bSendPacket = true;
        // Started by name as a string, so renaming SignUpPacket would stop this call from finding
        // the coroutine.
        StartCoroutine("SignUpPacket");
    }


    /// <summary>
    /// Same flow as GuestLoginPacket, but it posts to "accountv2/signup/regist" and hands a
    /// successful body to RecvSignUpPacket.
    /// </summary>
    private IEnumerator SignUpPacket()
    {
        string strID = m_inputSignUpID.value;
        string strPassWord = m_inputSignUpPassword.value;
        
        Network.Instance.Loading();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

        WWWForm form = new WWWForm();
        string url = Network.Instance.GetNoticeUrl() + "accountv2/signup/regist";

        form.AddField("guid", Config.Instance.GUID);
        form.AddField("email",      strID);
        form.AddField("password",   strPassWord);
        form.AddField("platform",   Config.Instance.PLATFORM);
        form.AddField("lang",       Config.Instance.LANGUAGE.ToString());
        form.AddField("version",    GameSetting.GetVersion().ToString());
        form.AddField("countrycode", Extern.m_CountryCode);
        form.AddField("device",     SystemInfo.deviceModel);

        WWW www = new WWW(url, form.data, header);

        do
        {
            yield return null;
        }
        while (www.isDone == false);

        Network.Instance.DeleteLoading();

        if (string.IsNullOrEmpty(www.error))
        {
            RecvSignUpPacket(www.text);
        }
        else
        {
            try
            {
                string pattern = @"[0-9]{3}";
                var regex = new System.Text.RegularExpressions.Regex(pattern);
                string errorNumber = string.Empty;

                //resonseHeader에 "Status" 키로 값이 있는 경우에만 유효.
                if (www.responseHeaders.Count > 0)
                {
                    // The same STATUS header parsing and missing-key behaviour as the login
                    // coroutine apply here.
                    errorNumber = regex.Match(www.responseHeaders["STATUS"]).ToString();
                }

                if (errorNumber.Equals(string.Empty) == true)
                {
                    GameExtern.Instance.ExceptionMsg();
                }
                else
                {
                    // Maps HTTP codes exactly as the login path does: 400 quits, 406 returns to
                    // the title, and any other code shows a message and quits.
                    int iErrorCode = Convert.ToInt32(errorNumber);
                    switch (iErrorCode)
                    {
                        case 400:                            
                            GameExtern.OkBox("Error Parameter", this.ExitApp);
                            break;

                        case 406:
                            Extern.GoTitleSceneWithDeleteFile();
                            break;

                        default:
                            string msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, iErrorCode);
                            GameExtern.OkBox(msg, this.ExitApp);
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
        www = null;

        // Cleared last so the panel and close buttons unlock only after the response has been
        // handled.
        m_bSendPacket = false;
    }

    #region Exit_App
    /// <summary>
    /// Passed as the OK callback of the fatal error boxes, so confirming them closes the
    /// application.
    /// </summary>
    void ExitApp()
    {
        Application.Quit();
    }
    #endregion Exit_App

    /// <summary>
    /// On success it saves the email, and finishing only runs when the player dismisses the success
    /// box. A code outside the listed cases shows nothing.
    /// </summary>
    private void RecvSignUpPacket(string data)
    {
        var jsonData = SimpleJSON.JSONNode.Parse(data);

        switch ((Errors)jsonData["result"].AsInt)
        {
            case Errors.NO_ERROR:
                GameSetting.Instance.Email = m_inputSignUpID.value;
                GameSetting.Instance.SaveSetting();

                GameExtern.OkBox(Extern.GetMsg("GUEST_MSG5"), this.CompleteSignUpOrLogin);
                break;


            case Errors.ID_GEN_FAIL:
                // Unlike the login path, ID_GEN_FAIL here shows its own message and keeps the app
                // running.
                GameExtern.OkBox(Extern.GetMsg("ID_GEN_FAIL"), null);
                break;



            //WWW 결과값으로 처리.
            case Errors.EXIST_EMAIL:
                GameExtern.OkBox(Extern.GetMsg("GUEST_MSG3"), null);
                break;

            //WWW 결과값으로 처리.
            case Errors.SIGNTOFB:
                GameExtern.OkBox(Extern.GetMsg("FACEBOOK_GUEST_ALREADY"), null);
                break;




            // These codes are fatal on the sign-up path: confirming the network-trouble message
            // quits the app.
            case Errors.REQUIRE_FIELD:
            case Errors.WRONG_PASSWORD:
            case Errors.UNKNOWN:
            case Errors.REQUIRE_PASSWORD:
            case Errors.NO_ACCOUNT:

                var msg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GameSetting.Instance.UserID, GameSetting.VERSION, (Errors)jsonData["result"].AsInt);
                GameExtern.OkBox(msg, this.ExitApp);
                break;
        }
    }
}
