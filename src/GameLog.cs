/*
 * Provides a lazily created GameLog singleton that survives scene loads and forwards named events,
 * with their parameters, to FacebookSDKManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLog : MonoBehaviour 
{
	public static GameLog Instance
	{
		get
		{
			// An instance already in the scene is reused before a new one is made.
			if (!_Instance)
			{
				_Instance = FindObjectOfType(typeof(GameLog)) as GameLog;

				if (!_Instance)
				{
					var obj = new GameObject();
					obj.name = "GameLog";

					_Instance = obj.AddComponent(typeof(GameLog)) as GameLog;
					DontDestroyOnLoad(obj);
				}
			}

			return _Instance;
		}
	}

	private static GameLog _Instance = null;

	public void LogEvent(string event_name, Dictionary<string, object> dic)
	{
		FacebookSDKManager.Instance.LogEvent(event_name, dic);
	}
}
