using UnityEngine;

/// <summary>
/// Terms and login screen of the title (prefab Over100/TitleUI/GlobalTerms). PanelAgree holds the
/// agree button for the terms of service and the privacy policy; once they are agreed (now or
/// before), PanelLogin shows the login buttons: guest, and Facebook or, in China, WeChat.
/// </summary>
public class GlobalTermsManager : MonoBehaviour
{
	private GameObject m_Terms;
	private GameObject m_PanelAgree;
	private GameObject m_PanelLogin;

	public static GlobalTermsManager Instance
	{
		get
		{
			if (!_Instance)
			{
				_Instance = FindObjectOfType(typeof(GlobalTermsManager)) as GlobalTermsManager;
				if (!_Instance)
				{
					GameObject gameObject = new GameObject();
					gameObject.name = "GlobalTermsManager";
					_Instance = gameObject.AddComponent(typeof(GlobalTermsManager)) as GlobalTermsManager;
				}
			}

			return _Instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_Instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_Instance = null;
	}

	/// <summary>
	/// Builds the screen hidden; ShowTerms shows it. A second call keeps the screen already built.
	/// </summary>
	public void Init()
	{
		if (m_Terms != null)
			return;

		GameObject ui_ro = GameObject.Find("UI Root");
		m_Terms = (GameObject)Instantiate(Resources.Load("Over100/TitleUI/GlobalTerms"));
		m_Terms.transform.parent = ui_ro.transform;
		m_Terms.transform.localScale = new Vector3(1f, 1f, 1f);
		m_PanelAgree = m_Terms.transform.Find("PanelAgree").gameObject;
		m_PanelLogin = m_Terms.transform.Find("PanelLogin").gameObject;

		bool china = Network.Instance.CheckCountryChina();
		UIButton[] buttons = m_Terms.GetComponentsInChildren<UIButton>();
		foreach (UIButton bt in buttons)
		{
			if (bt.name.Equals("BtnAgree"))
				bt.onClick.Add(new EventDelegate(ClickAgree));
			if (bt.name.Equals("BtnGuestLogin"))
				bt.onClick.Add(new EventDelegate(ClickGuestLogin));
			if (bt.name.Equals("BtnFacebookLogin"))
			{
				bt.onClick.Add(new EventDelegate(ClickFacebookLogin));
				bt.gameObject.SetActive(!china);
			}
			if (bt.name.Equals("BtnWechatLogin"))
			{
				bt.onClick.Add(new EventDelegate(ClickWechatLogin));
				bt.gameObject.SetActive(china);
			}
		}

		ShowTerms(false);
	}

	public void ShowTerms(bool show)
	{
		m_Terms.SetActive(show);
		if (show)
			ShowPanel();
	}

	void ShowPanel()
	{
		bool agreed = GameSetting.Instance.CheckTerms && GameSetting.Instance.CheckPrivacy;
		m_PanelAgree.SetActive(!agreed);
		m_PanelLogin.SetActive(agreed);
	}

	void ClickAgree()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		GameSetting.Instance.CheckTerms = true;
		GameSetting.Instance.CheckPrivacy = true;
		GameSetting.Instance.SaveSetting();
		ShowPanel();
	}

	void ClickGuestLogin()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		GlobalTitleManager.Instance.ClickGuestLoginButton();
	}

	void ClickFacebookLogin()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		GlobalTitleManager.Instance.ClickFacebookLoginButton();
	}

	void ClickWechatLogin()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		GlobalTitleManager.Instance.ClickWechatLoginButton();
	}

	private static GlobalTermsManager _Instance = null;
}
