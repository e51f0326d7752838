/// <summary>
/// Tells a player whose account deletion is pending how long it can still be cancelled (the text
/// comes from the caller) in the big message box: Yes cancels the deletion, No keeps it.
/// </summary>
public class KakaoLeaveNoticePopup
{
	private static KakaoLeaveNoticePopup _instance = null;
	public static KakaoLeaveNoticePopup Instance
	{
		get
		{
			if (_instance == null)
				_instance = new KakaoLeaveNoticePopup();
			return _instance;
		}
	}

	public void Init(string Message, PopupCallBackFunc CancelUnLink, PopupCallBackFunc KeepGoingUnLink)
	{
		GameExtern.ConfirmBigBox(Message, CancelUnLink, KeepGoingUnLink);
	}
}
