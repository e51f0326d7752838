using System;
using UnityEngine;

/// <summary>
/// WeChat sign-in. No WeChat SDK is here, so WeChat counts as not installed and nobody is logged
/// in: Login and GetUserInfo answer through their failure callback.
/// </summary>
public class WechatManager : SingletonObject<WechatManager>
{
	string m_WeChatID = string.Empty;

	public string WeChatID
	{
		get { return m_WeChatID; }
	}

	public void Initialized()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool IsWechatInstalled()
	{
		return false;
	}

	public bool HasLogin()
	{
		return false;
	}

	public void Login(Action<string> success, Action<string> fail)
	{
		if (fail != null)
			fail("WeChat is not installed");
	}

	public void GetUserInfo(Action<string> success, Action<string> fail)
	{
		if (fail != null)
			fail("not logged in");
	}

	public void SetID(string id)
	{
		m_WeChatID = id;
	}

	public void LogOut()
	{
		m_WeChatID = string.Empty;
	}
}
