using UnityEngine;

/// <summary>
/// Tells a blocked player that the account may not play (the text comes from the caller) in the
/// big message box; OK calls back (the caller quits).
/// </summary>
public class KakaoBlacklistNoticePopup
{
	private static KakaoBlacklistNoticePopup _instance = null;
	public static KakaoBlacklistNoticePopup Instance
	{
		get
		{
			if (_instance == null)
				_instance = new KakaoBlacklistNoticePopup();
			return _instance;
		}
	}

	public void Init(string Message, PopupCallBackFunc CallBack)
	{
		DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
		popup.ShowOkBox(Message, CallBack, true);
	}
}
