using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Downloads asset bundles by name from the asset server (Network.GetAssetUrl) and hands them to
/// MyAssetBundle; a bundle already there is not fetched again. After three failed tries a box
/// offers to go back to the title.
/// </summary>
public class LoadMyAssetBundle : MonoBehaviour
{
	private static LoadMyAssetBundle _instance = null;
	public static LoadMyAssetBundle Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(LoadMyAssetBundle)) as LoadMyAssetBundle;
				if (!_instance)
				{
					GameObject container = new GameObject("LoadMyAssetBundle");
					_instance = container.AddComponent(typeof(LoadMyAssetBundle)) as LoadMyAssetBundle;
					DontDestroyOnLoad(container);
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	// Nothing is to be prepared before the first download; the title goes on at once.
	public void Init(Action func)
	{
		if (func != null)
			func();
	}

	public void Load(string name, Action func, bool showLoading = false)
	{
		if (MyAssetBundle.IsLoaded(name))
		{
			if (func != null)
				func();
			return;
		}
		StartCoroutine(Download(name, func, showLoading));
	}

	IEnumerator Download(string name, Action func, bool showLoading)
	{
		if (showLoading)
			Network.Instance.AssetLoading();

		for (int errorCnt = 0; errorCnt < 3; errorCnt++)
		{
			WWW www = new WWW(Network.Instance.GetAssetUrl() + name);
			do
			{
				yield return null;
			}
			while (!www.isDone);

			bool success = string.IsNullOrEmpty(www.error);
			if (success)
				MyAssetBundle.AddAssetBundle(name, www.bytes);
			www.Dispose();

			if (success)
			{
				if (showLoading)
					Network.Instance.DeleteAssetLoading();
				if (func != null)
					func();
				yield break;
			}
		}

		if (showLoading)
			Network.Instance.DeleteAssetLoading();
		GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), GoTitle);
	}

	void GoTitle()
	{
		Extern.GoTitleScene();
	}
}
