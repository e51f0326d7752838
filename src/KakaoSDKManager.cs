using UnityEngine;

/// <summary>
/// Kakao sign-in, friends and invitations. No Kakao SDK is here, so nobody is logged in: Init and
/// KakaoLogin answer false, the ID is empty and there are no friends.
/// </summary>
public class KakaoSDKManager : MonoBehaviour
{
	private static KakaoSDKManager _instance = null;

	public bool Login = false;
	public string KakaoID = string.Empty;
	public int m_invitedUserCnt = 0;

	public static KakaoSDKManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(KakaoSDKManager)) as KakaoSDKManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("KakaoSDKManager");
					_instance = obj.AddComponent(typeof(KakaoSDKManager)) as KakaoSDKManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	public void Init(MyKakaoFunc func)
	{
		if (func != null)
			func(Login);
	}

	public void KakaoLogin(MyKakaoFunc func)
	{
		if (func != null)
			func(false);
	}

	public void KakaLogOut(bool goTitle)
	{
		Login = false;
		KakaoID = string.Empty;
		if (goTitle)
			Extern.GoTitleScene();
	}

	public void SetFriendFromMyInfo()
	{
	}

	public void RequestMyFriendsList()
	{
	}

	public void SendInviteFriend(int templateID, string userID)
	{
		Debug.Log("KakaoSDKManager: invitation to " + userID + " not sent (not logged in)");
	}
}
