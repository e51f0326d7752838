using UnityEngine;
using System;

/// <summary>
/// A short message shown over the screen for a few seconds (prefab Over100/UI/DefaultToast with a
/// label Back/MsgLabel). A new message replaces the one shown.
/// </summary>
public class DefaultToast : MonoBehaviour
{
	private static DefaultToast _instance = null;
	private GameObject objPrefab = null;

	public static DefaultToast Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(DefaultToast)) as DefaultToast;
				if (!_instance)
				{
					GameObject container = new GameObject("DefaultToast");
					_instance = container.AddComponent(typeof(DefaultToast)) as DefaultToast;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Init(string Message, float time = 2f, float x = 0, float y = 0)
	{
		CancelInvoke("Release");
		if (objPrefab != null)
			Destroy(objPrefab);

		objPrefab = Instantiate(Resources.Load("Over100/UI/DefaultToast")) as GameObject;
		GameObject ui_ro = GameObject.Find("UI Root");
		if (ui_ro != null)
			objPrefab.transform.parent = ui_ro.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(x, y, 0f);

		UILabel label = objPrefab.transform.Find("Back/MsgLabel").GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Message;

		Invoke("Release", time);
	}

	// Consent toasts of the terms screen carry the date, as the consent rules ask.
	public void TermsCheckBox(bool check)
	{
		Init(string.Format("{0}\n{1}", DateTime.Now.ToString("yyyy-MM-dd"), check ? "You agreed to the terms of service." : "You withdrew your agreement to the terms of service."));
	}

	public void PushCheckBox(bool check)
	{
		Init(string.Format("{0}\n{1}", DateTime.Now.ToString("yyyy-MM-dd"), check ? "You agreed to receive push notifications." : "You refused push notifications."));
	}

	public void Release()
	{
		if (objPrefab != null)
			Destroy(objPrefab);
		Destroy(gameObject);
	}
}
