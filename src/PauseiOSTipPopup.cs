/*
 * Shows a tip popup from a Resources prefab under "UI Root", with one localized message and a
 * close button. Instance finds or creates the host component. Init registers it with
 * PopupUIManager and builds the prefab. The close button unregisters it and destroys both the
 * prefab instance and the host.
 */
using UnityEngine;
using System;

public class PauseiOSTipPopup : MonoBehaviour
{
	// Prefab Object
	private GameObject		    objPrefab = null;
	private UILabel				labelTip = null;
	private UIWidget		    widgetBg = null;

    static PauseiOSTipPopup _instance = null;

	//------------------------------------
	// Singleton?
	//------------------------------------
	public static PauseiOSTipPopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = (PauseiOSTipPopup) FindObjectOfType(typeof(PauseiOSTipPopup));
				if(!_instance)
				{
					GameObject container = new GameObject("PauseiOSTipPopup");
					_instance = (PauseiOSTipPopup) container.AddComponent(typeof(PauseiOSTipPopup));
				}
			}
			return _instance;
		}
	}

	//------------------------------------
	// Destroy object
	//------------------------------------
	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	//------------------------------------
	// Init
	//------------------------------------
	public void Init()
	{
		PopupUIManager.Instance.AddPopup(gameObject);

		CreatePopup();
    }

	//------------------------------------
	// Create Popup
	//------------------------------------
	private void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/GameUI/PauseiOSTipPopup")) as GameObject;

		GameObject goUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = goUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		
		// Label Setup
		UILabel[] labelLayout = objPrefab.GetComponentsInChildren<UILabel>();
		foreach( var var in labelLayout )
		{
			if (var.name.Equals("Tip"))
			{
				var.trueTypeFont = Config.Instance.FONT;
				labelTip = var;
			}
		}
		// A child label named "Tip" must exist, because the text is written after the loop with no
		// null check.
		labelTip.text = Extern.GetMsg("GAME_PAUSE_TIP2");

        // Button Setup
        UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach( var var in btn )
		{
			if (var.name.Equals("CloseBtn"))
			{
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
			}
		}
	}

	//------------------------------------
	// Button Callback
	//------------------------------------
	private void ClickClose()
	{
		// The popup is unregistered first, then both objects are destroyed. OnDestroy clears the
		// static instance, so the next Instance access finds another popup or builds a new one.
		PopupUIManager.Instance.RemoveObject(gameObject);
		Release();
	}

	//------------------------------------
	// Release
	//------------------------------------
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
