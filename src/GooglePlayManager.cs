using UnityEngine;

/// <summary>
/// Google Play Games sign-in and achievements. No Play Games client is set up, so the player is
/// never signed in: Login answers false and achievements are only logged.
/// </summary>
public class GooglePlayManager : MonoBehaviour
{
	private static GooglePlayManager _instance = null;

	public static GooglePlayManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GooglePlayManager)) as GooglePlayManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("GooglePlayManager");
					_instance = obj.AddComponent(typeof(GooglePlayManager)) as GooglePlayManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	public void Init()
	{
	}

	public void Login(MyGooglePlayFunc func)
	{
		if (func != null)
			func(false);
	}

	public void Achievements(string id)
	{
		Debug.Log("GooglePlayManager: achievement " + id + " not sent (not signed in)");
	}

	// Restaurant grade 1.
	public void Achievements(AreaItems area)
	{
		Achievements(area.ToString());
	}

	// Last stage of a restaurant cleared in a mode.
	public void Achievements(AreaItems area, GameMode mode)
	{
		Achievements(area + " " + mode);
	}
}
