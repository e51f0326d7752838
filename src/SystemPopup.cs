/*
 * Shows one notice popup with a message and a single button, optionally running a callback when it
 * is dismissed. Init stores the callback, registers with PopupUIManager, builds the prefab from
 * Resources, sets the text and plays the opening effect on the Back widget. The button leads to
 * ClickClose, which runs the callback and then tears the popup down.
 */
using UnityEngine;

// 큰 공지용으로 사용하는 메세지 창입니다.
public class SystemPopup : MonoBehaviour {

	private static SystemPopup _instance = null;
	private PopupCallBackFunc _CallBackFunc;
	public static SystemPopup Instance {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(SystemPopup)) as SystemPopup;
				if(!_instance) {
					GameObject container = new GameObject("SystemPopup");
					_instance = container.AddComponent(typeof(SystemPopup)) as SystemPopup;
				}
			}
			return _instance;
		}
	}
	
	private GameObject objPrefab;
	
	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	public void Init(string Message, PopupCallBackFunc CallBack = null)
	{
		_CallBackFunc = CallBack;

		// Bottom popup UI manager 에 넣어준다.
		PopupUIManager.Instance.AddPopup(this.gameObject);
		CreatePopup();
		SetMessage(Message);

		// 열리는 이펙트 넣어준다.
		UIWidget[] WidgetArray = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach( UIWidget Obj in WidgetArray )
		{
			if(Obj.name.Equals("Back")) {
				widgetBg = Obj;
				
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, null, string.Empty);
				
				break;
			}
		}
	}

	void CreatePopup()
	{
		// Calling Init again replaces the existing popup prefab instead of stacking a second one.
		if(objPrefab != null)
			Destroy(objPrefab);
		objPrefab = (GameObject)Instantiate(Resources.Load("Over100/UI/SystemPopup"));
		GameObject UI_ROOT = GameObject.Find("UI Root");
		objPrefab.transform.parent = UI_ROOT.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		labelMessage = objPrefab.transform.Find ("Back/Bg/Scroll View/MsgLabel").gameObject.GetComponent<UILabel>();
		labelMessage.trueTypeFont = Config.Instance.FONT;
		UILabel labelTitle = objPrefab.transform.Find ("Back/Bg/SpriteTitleBg/TitleText").gameObject.GetComponent<UILabel>();
		labelTitle.trueTypeFont = Config.Instance.FONT;
		labelTitle.text = "Notice";

		UIButton button = objPrefab.transform.Find ("Back/Bg/YesBtn").GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(ClickClose));
	}
	
	UILabel labelMessage;
	UIWidget widgetBg;

	public void SetMessage(string Message)
	{
		labelMessage.text = Message;
	}

	void ClickClose()
	{	
		Sound.Play(SND.SELECT_BT_SND, false, false);

		// If the callback opens a new message through Init, objPrefab changes, and returning here
		// keeps that new popup instead of destroying it.
		GameObject shownPopup = objPrefab;
		if(_CallBackFunc != null)
		{
			_CallBackFunc();
		}

		if(objPrefab != shownPopup)
			return;

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Release();
	}
	
	// 클로즈끄려서 제거
	void Release()
	{
		// OnDestroy then resets the static instance.
		Destroy(objPrefab);
		// 자기 자신 클로즈
		Destroy(this.gameObject);
	}
}
