using UnityEngine;

/// <summary>
/// One T at a time: Instance finds it, or makes a GameObject named after T that holds it. It lives
/// in the current scene unless T keeps itself (DontDestroyOnLoad).
/// </summary>
public class SingletonObject<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance = null;

	public static T Instance
	{
		get
		{
			if (HasInstance() == false)
			{
				_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return _instance;
		}
	}

	public static bool HasInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(T)) as T;
		}
		return _instance != null;
	}
}
