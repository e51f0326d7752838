/*
 * Wraps the AppsFlyer plugin in a lazily created singleton. Init starts tracking with the package
 * name and dev key, and the other methods pass events and the customer user ID on to the plugin.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerManager : MonoBehaviour {
	static AppsFlyerManager _instance = null;

	private string DevKey = "YOUR_APPSFLYER_DEV_KEY";
	private string AppleID = "YOUR_APPLE_APP_ID";
	private string PackageName = "com.example.cookingadventure";

	public static AppsFlyerManager Instance
	{
		get{
			if(_instance==null)
			{
				_instance = FindObjectOfType(typeof(AppsFlyerManager)) as AppsFlyerManager;

				if(_instance==null){
					GameObject obj = new GameObject("AppsFlyerManager");
					_instance = obj.AddComponent(typeof(AppsFlyerManager)) as AppsFlyerManager;
                    // Only a newly created object is kept across scene loads; one found in the
                    // scene is not.
                    DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

    public void Init()
    {
        AppsFlyer.setAppID(PackageName);
        AppsFlyer.init(DevKey, "AppsFlyerTrackerCallbacks");
    }

	public void SendEventForKakao(string eventName, Dictionary<string, string> dic)
	{
	}
	public void SendEventForGlobal(string eventName, Dictionary<string, string> dic)
	{
		string osName = string.Empty;
		osName = "Android";
		// This changes the caller's dictionary, and Dictionary.Add throws if it already holds a
		// "Platform" key.
		dic.Add("Platform", osName);

		AppsFlyer.trackRichEvent(eventName, dic);
	}

	public void SendPurchaseEvent(Dictionary<string, string> dic)
	{
		AppsFlyer.trackRichEvent("af_revenue", dic);
	}

	public void SetCustomerUserID(string id)
	{
		AppsFlyer.setCustomerUserID(id);
	}
}
