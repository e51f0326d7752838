/*
 * Builds the terms-agreement panel from a prefab and wires its buttons by GameObject name. It
 * keeps three checkbox states (terms, privacy, push) in parallel arrays indexed 0 to 2. Toggling a
 * box swaps its sprites and may raise a toast, while the login button hands off to
 * GlobalTitleManager's Facebook login. Init must run before ShowTerms, since the panel is created
 * there, and it leaves the panel hidden.
 */
using UnityEngine;
using System;

public class KakaoTermsManager : MonoBehaviour 
{
    private GameObject  m_Terms;
    private UIButton    btnTermsLink;
    private UIButton    btnPrivacyLink;
    private UIButton    btnKakaoLogin;
    private UIButton    btnGuestLogin;
    /// <summary>
    /// Index 0 is terms, 1 privacy and 2 push, matching check and sprCheck.
    /// </summary>
    private UIButton[]  btnCheck    = new UIButton[3];
    private bool[]      check       = new bool[3]{false, false, false};
    private UISprite[]  sprCheck    = new UISprite[3];
    
    public  static KakaoTermsManager Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(KakaoTermsManager)) as KakaoTermsManager;
                if (!_Instance)
                {
                    GameObject gameObject = new GameObject();
                    gameObject.name       = "KakaoTermsManager";
                    _Instance             = gameObject.AddComponent(typeof(KakaoTermsManager)) as KakaoTermsManager;
                }
            }

            return _Instance;
        }
    }
    
    void OnDestroy()
    {
        _Instance = null;
    }
    
    public void Init()
    {
        GameObject ui_ro        = GameObject.Find("UI Root");
        m_Terms = (GameObject)Instantiate(Resources.Load("Prefabs/Logo/KakaoTerms"));
        m_Terms.transform.parent = ui_ro.transform;
        m_Terms.transform.localScale = new Vector3(1f, 1f, 1f);
        // Children are matched by exact name; a name missing from the prefab leaves its slot null.
        UISprite[] sprites          = m_Terms.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in sprites)
        {
            if (sp.name.Equals("Terms"))
                sprCheck[0] = sp;
            if (sp.name.Equals("Privacy"))
                sprCheck[1] = sp;
            if (sp.name.Equals("Push"))
                sprCheck[2] = sp;
        }
        UIButton[] buttons = m_Terms.GetComponentsInChildren<UIButton>();
        foreach(UIButton bt in buttons)
        {
            if(bt.name.Equals("TermsCheck"))
            {
                btnCheck[0] = bt;
                btnCheck[0].onClick.Add(new EventDelegate(ClickTermsCheck));
            }
            if (bt.name.Equals("TermsLink"))
            {
                btnTermsLink = bt;
                btnTermsLink.onClick.Add(new EventDelegate(ClickTermsLink));
            }
            if (bt.name.Equals("PrivacyCheck"))
            {
                btnCheck[1] = bt;
                btnCheck[1].onClick.Add(new EventDelegate(ClickPrivacyCheck));
            }
            if (bt.name.Equals("PrivacyLink"))
            {
                btnPrivacyLink = bt;
                btnPrivacyLink.onClick.Add(new EventDelegate(ClickPrivacyLink));
            }
            if (bt.name.Equals("kakaoLogin"))
            {
                btnKakaoLogin = bt;
                btnKakaoLogin.onClick.Add(new EventDelegate(ClickKakaoLogin));
            }
            if (bt.name.Equals("guestLogin"))
            {
                btnGuestLogin = bt;
                btnGuestLogin.onClick.Add(new EventDelegate(ClickGuestLogin));
            }
            if(bt.name.Equals("PushCheck"))
            {
                btnCheck[2] = bt;
                btnCheck[2].onClick.Add(new EventDelegate(ClickPushCheck));
            }
        }       
        for (int i = 0; i < check.Length; i++)
            CheckButtonState(i);
        ShowTerms(false);
        CheckReview();
    }

    /// <summary>
    /// Users who are not new have their checkbox sprites hidden and every box marked agreed.
    /// </summary>
    void CheckReview()
    {
        if(GameSetting.Instance.IsNew == false)
        {
            for(int i=0;i<sprCheck.Length;i++)
            {
                sprCheck[i].gameObject.SetActive(false);
                check[i] = true;
            }
        }

        // Push is always reset to off, whether or not the user is new.
        check[2] = false; //리뷰일 경우와는 상관없이 PUSH는 꺼줌
    }

    /// <summary>
    /// A true state uses the "_1" sprites and false the "_0" sprites, for both the button and its
    /// matching sprite.
    /// </summary>
    void CheckButtonState(int idx)
    {
        if(check[idx])
        {
            btnCheck[idx].normalSprite = "kakao_check_1";
            sprCheck[idx].spriteName   = "kakao_btn_1";
        }
        else
        {
            btnCheck[idx].normalSprite = "kakao_check_0";
            sprCheck[idx].spriteName   = "kakao_btn_0";
        }
    }

    public void ShowTerms(bool show)
    {
        m_Terms.SetActive(show);
    }

    void ClickTermsCheck()
    {
        check[0] = !check[0];
        CheckButtonState(0);
        DefaultToast.Instance.TermsCheckBox(check[0]);
    }

    void ClickTermsLink()
    {
        Application.OpenURL("http://m.gamepublisher.example/policy/");
    }

    void ClickPrivacyCheck()
    {
        check[1] = !check[1];
        CheckButtonState(1);
    }

    void ClickPrivacyLink()
    {
        Application.OpenURL("http://m.gamepublisher.example/policy/#tab3");
    }

    /// <summary>
    /// The login button starts the same flow as Facebook login in GlobalTitleManager after
    /// dismissing any toast.
    /// </summary>
    void ClickKakaoLogin()
    {
        DefaultToast.Instance.Release();
        GlobalTitleManager.Instance.ClickFacebookLoginButton();        
    }

    void ClickGuestLogin()
    {
        DefaultToast.Instance.Release();
    }

    void ClickPushCheck()
    {
        check[2] = !check[2];
        CheckButtonState(2);
        // The push toast appears only when both terms and privacy are checked; otherwise a
        // two-second notice asks the user to agree to the terms first.
        if (check[0] && check[1])
            DefaultToast.Instance.PushCheckBox(check[2]);
        else
            DefaultToast.Instance.Init("게임이용약관 항목을 먼저 동의해주세요.", 2f);
    }

    private static KakaoTermsManager _Instance = null;
}
