using System;
using UnityEngine;
using WeChat;

/// <summary>
/// WeChat sign-in through the WeChat SDK (here its stand-in, which the setting GAME_WECHAT_USER
/// signs in): Login asks WeChat for the sign-in, GetUserInfo answers the user's info as JSON.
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
		return WeChatSDK.IsInstalled();
	}

	public bool HasLogin()
	{
		return WeChatSDK.IsLoggedIn;
	}

	public void Login(Action<string> success, Action<string> fail)
	{
		WeChatSDK.Login(success, fail);
	}

	public void GetUserInfo(Action<string> success, Action<string> fail)
	{
		WeChatSDK.GetUserInfo(success, fail);
	}

	public void SetID(string id)
	{
		m_WeChatID = id;
	}

	public void LogOut()
	{
		m_WeChatID = string.Empty;
		WeChatSDK.LogOut();
	}
}
