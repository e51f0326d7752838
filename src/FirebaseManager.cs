/*
 * Lazily provides one messaging component that persists across scene loads and, once dependencies
 * are confirmed, listens for messages and tokens and subscribes to a topic. Init starts the
 * asynchronous dependency check. Only an Available result leads to InitializeFirebase attaching
 * the handlers and subscribing. Received tokens are stored through GameSetting.
 */
using System;
using UnityEngine;
using Firebase;
using Firebase.Messaging;

public class FirebaseManager : MonoBehaviour
{
	static FirebaseManager _Instance=null;
	
	/// <summary>
	/// Starts as not available, so the status reads as unresolved until Init's check completes.
	/// </summary>
	Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private void InitializeFirebase(String topic) {
		FirebaseMessaging.MessageReceived += OnMessageReceived;
		FirebaseMessaging.TokenReceived += OnTokenReceived;

		// Subscribe the application to the given topic.
		FirebaseMessaging.Subscribe(topic);
	}

	public static FirebaseManager Instance {
		get {
			// Lookup order is the cached field, then an existing scene object, then a newly
			// created object.
			if(!_Instance){
				_Instance = FindObjectOfType(typeof(FirebaseManager)) as FirebaseManager;
			}
			
			if(!_Instance)
			{
				GameObject obj = new GameObject("FirebaseManager");
				_Instance = obj.AddComponent(typeof(FirebaseManager)) as FirebaseManager;

				// single instance
				DontDestroyOnLoad(obj);
			}
			
			return _Instance;
		}
	}
	
	public void Init(String topic) {
		Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
			dependencyStatus = task.Result;
			// Any status other than Available is only logged, so no handlers are attached and no
			// topic is subscribed.
			if (dependencyStatus == Firebase.DependencyStatus.Available) {
				InitializeFirebase(topic);
			} else {
				Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
				// Firebase Unity SDK is not safe to use here.
			}
		});
	}

    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
    }

    /// <summary>
    /// Virtual so a subclass can replace the handling; the default passes the new token to
    /// GameSetting.
    /// </summary>
    public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
        GameSetting.Instance.SetToken(token.Token);
		if(Network.Instance.GetCompileType() != COMPILE.PRODUCT){
		}
    }
}
