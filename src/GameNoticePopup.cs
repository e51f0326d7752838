/*
 * Shows a notice popup in either a text layout or an image layout. The layout is loaded from a
 * Resources prefab and parented under the scene's "UI Root". Callers get the component through
 * Instance and call InitText or InitImage, which store the notice settings, register the host
 * object with PopupUIManager, build and fill the prefab, and start the open effect. The prefab's
 * buttons route to ClickLink, ClickToday and ClickClose. Closing records the notice ID through
 * GameSetting, depending on the check mark and view type, runs the optional callback, and destroys
 * both the prefab instance and the host object.
 */
using UnityEngine;
using System;

public class GameNoticePopup : MonoBehaviour
{
	// Prefab Object
	private GameObject				objPrefab = null;
	
	// Callback function delegate
	private PopupCallBackFunc		_CallBackFunc = null;

    // Label Info
    private UILabel                 labelTitle = null;
    private UILabel                 labelMessage = null;

    private UIWidget				widgetBg = null;
	
	// Label Info
	private UILabel					labelLink = null;

	// SPRITE Info
	private UISprite				sprCheckMark = null;

	// TEXTURE
	private UITexture				texBg = null;

    static GameNoticePopup _instance = null;
	
	// NOCTICE VIEW TYPE
	private NOTICE_VIEW_TYPE		viewType = NOTICE_VIEW_TYPE.ONCE;

	// Today Button
	private bool					isShowTodayButton = false;

	// Link Button
	private bool					isShowLinkButton = false;

	// Link	string
	private string					strLink = string.Empty;

	// ID	string
	private string					strID = string.Empty;

	//------------------------------------
	// Singleton?
	//------------------------------------
	public static GameNoticePopup Instance
	{
		get
		{
			// Unity's overloaded bool test treats a destroyed component as missing, so once
			// Release has torn a popup down, the next access finds another one or creates a new
			// host named "GameNoticePopup".
			if(!_instance)
			{
				_instance = (GameNoticePopup) FindObjectOfType(typeof(GameNoticePopup));
				if(!_instance)
				{
					GameObject container = new GameObject("GameNoticePopup");
					_instance = (GameNoticePopup) container.AddComponent(typeof(GameNoticePopup));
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
	public void InitText(string Id, NOTICE_VIEW_TYPE ViewType, bool TodayShow, string Title, string Message, string Link, PopupCallBackFunc CallBack = null)
	{
		// These fields must be set before CreatePopup, which reads strLink for the link label and
		// reads isShowLinkButton and isShowTodayButton to hide buttons. Link must not be null,
		// because its Length is read.
		_CallBackFunc = CallBack;
		isShowTodayButton = TodayShow;
		isShowLinkButton = true;

		if(0 >= Link.Length)
		{
			isShowLinkButton = false;
		}
		strLink = Link;
		strID = Id;

        viewType = ViewType;

        PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup(true);

        // SetMessage needs the text prefab, whose TitleLabel and MsgLabel children fill labelTitle
        // and labelMessage.
        SetMessage(Title, Message);
        InitEffect();
    }

	//------------------------------------
	// Init
	//------------------------------------
	public void InitImage(string Id, NOTICE_VIEW_TYPE ViewType, bool TodayShow, Texture BgTexture, string Link, PopupCallBackFunc CallBack = null)
	{
		_CallBackFunc = CallBack;
		isShowTodayButton = TodayShow;
		isShowLinkButton = (0 < Link.Length);
		strLink = Link;
		strID = Id;

        viewType = ViewType;

        PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup(false);

        // texBg is the first UITexture found in the image prefab; the image layout sets no title
        // or message.
        texBg.mainTexture = BgTexture;
        InitEffect();
    }

    //------------------------------------
    // Init Effect
    //------------------------------------
    private void InitEffect()
    {
        // Only the first widget named "Back" starts the grow-edge open effect on the host object;
        // if the prefab has none, no open effect starts.
        UIWidget[] widgetLabel = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach( var var in widgetLabel )
        {
            if (var.name.Equals("Back"))
            {
                widgetBg = var;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject);
                break;
            }
        }
    }

    //------------------------------------
    // Create Popup
    //------------------------------------
    private void CreatePopup(bool IsText)
	{
		if (IsText)
		{
			objPrefab = Instantiate(Resources.Load("Over100/UI/GameNoticePopup_Text")) as GameObject;
		}
		else
		{
			objPrefab = Instantiate(Resources.Load("Over100/UI/GameNoticePopup_Image")) as GameObject;
		}

		// The prefab instance lives under "UI Root" rather than under this host object, which is
		// why Release destroys both.
		GameObject goUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = goUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		
		// Texture
		texBg = objPrefab.GetComponentInChildren<UITexture>();

		// Label Setup
		UILabel[] labelLayout = objPrefab.GetComponentsInChildren<UILabel>();
		foreach( var var in labelLayout )
		{
			if (var.name.Equals("TitleLabel"))
			{
				var.trueTypeFont = Config.Instance.FONT;
				labelTitle = var;
			}
			else if (var.name.Equals("MsgLabel"))
			{
				var.trueTypeFont = Config.Instance.FONT;
                labelMessage = var;
            }
			else if (var.name.Equals("LinkBtn"))
			{
				var.trueTypeFont = Config.Instance.FONT;
				labelLink = var;
				labelLink.text = strLink;
			}
			else if (var.name.Equals("TitleText"))
			{
				var.trueTypeFont = Config.Instance.FONT;
				var.text = "Notice";
			}
			else if (var.name.Equals("TodayBtn"))
			{
				var.trueTypeFont = Config.Instance.FONT;
				var.text = "Don't show me only today";
				var.transform.localPosition = new Vector3(-268.7f,-489.29f,0);
			}
		}

		// Sprite Layout
		UISprite[] spriteLayout = objPrefab.GetComponentsInChildren<UISprite>();
		foreach( var var in spriteLayout )
		{
			if (var.name.Equals("CheckMark"))
			{
				sprCheckMark = var as UISprite;
				// The check mark always starts as "check", meaning unticked. ClickToday and
				// ClickClose read this sprite name as the tick state, so the names "check" and
				// "check2" must stay in step across all three methods.
				sprCheckMark.spriteName = "check";
				sprCheckMark.MakePixelPerfect();
			}
		}

        UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (var var in btn)
        {
            if (var.name.Equals("LinkBtn"))
            {
                var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickLink)));
				if (false == isShowLinkButton)
				{
					var.gameObject.SetActive(false);
				}
			}
			else if (var.name.Equals("TodayBtn"))
			{
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickToday)));
				if (false == isShowTodayButton)
				{
					var.gameObject.SetActive(false);
				}
			}
			else if (var.name.Equals("CloseBtn"))
			{
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
            }
			else if (var.name.Equals("Bg"))
			{
				// Tapping the background also calls ClickLink, which does nothing when the link
				// string is empty.
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickLink)));
            }
        }
    }

	//------------------------------------
	// Set Informaion
	//------------------------------------
	private void SetMessage(string Title, string Message)
	{
		labelTitle.text = Title;
		labelMessage.text = Message;
	}

	//------------------------------------
	// Button Callback
	//------------------------------------
	private void ClickLink()
	{
		if (strLink.Length < 1)
			return;

		Application.OpenURL(strLink);
	}

	private void ClickToday()
	{
		// Ticking swaps the sprite to "check2" and closes at once, so the ID is saved. Tapping
		// while ticked only unticks.
		if (sprCheckMark.spriteName.Equals("check"))
		{
			sprCheckMark.spriteName = "check2";
			sprCheckMark.MakePixelPerfect();
			ClickClose();
		}
		else
		{
			sprCheckMark.spriteName = "check";
			sprCheckMark.MakePixelPerfect();
		}
	}

	private void ClickClose()
	{
		// Ticked ("check2"): the ID is always saved. Unticked: it is saved only for the ONCE view
		// type.
		if (sprCheckMark.spriteName.Equals("check"))
		{
			if (NOTICE_VIEW_TYPE.ONCE == viewType)
			{
				GameSetting.Instance.SaveGameNoticeID(strID);
			}
		}
		else
		{
			GameSetting.Instance.SaveGameNoticeID(strID);
		}

        // The callback runs before the popup is unregistered and destroyed.
        Sound.Play(SND.SELECT_BT_SND);

        if (null != _CallBackFunc)
		{
        	_CallBackFunc();
		}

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
