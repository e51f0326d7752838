using UnityEngine;

//! @brief The plain message box: OK, or Yes and No.
//! prefab : Resources/Over100/UI/DefaultPopup (the big box: Over100/UI/DefaultBigPopup), with the
//! message in Back/MsgLabel and the buttons Back/BtnOk, or Back/BtnYes and Back/BtnNo.
public class DefaultPopup : MonoBehaviour
{
	GameObject objPrefab = null;
	UILabel labelMessage = null;
	UIWidget widgetBg = null;

	PopupCallBackFunc YesCallBack = null;
	PopupCallBackFunc NoCallBack = null;

	// Set on the first click, so a second click during the close effect runs no callback again.
	bool m_bDestory = false;

	void OnDestroy()
	{
		objPrefab = null;
	}

	public void ShowYesNoBox(string Message, PopupCallBackFunc YesFunc, PopupCallBackFunc NoFunc, bool big)
	{
		YesCallBack = YesFunc;
		NoCallBack = NoFunc;
		Init(Message, big, false);
	}

	public void ShowOkBox(string Message, PopupCallBackFunc OkFunc, bool big = false)
	{
		YesCallBack = OkFunc;
		Init(Message, big, true);
	}

	void Init(string Message, bool big, bool ok)
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);

		objPrefab = Object.Instantiate(Resources.Load(big ? "Over100/UI/DefaultBigPopup" : "Over100/UI/DefaultPopup")) as GameObject;
		GameObject gamePopupParent = GameObject.Find("UI Root");
		if (gamePopupParent != null)
			objPrefab.transform.parent = gamePopupParent.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		widgetBg = objPrefab.transform.Find("Back").GetComponent<UIWidget>();
		labelMessage = objPrefab.transform.Find("Back/MsgLabel").GetComponent<UILabel>();
		labelMessage.trueTypeFont = Config.Instance.FONT;
		labelMessage.text = Message;

		UIButton btnOk = objPrefab.transform.Find("Back/BtnOk").GetComponent<UIButton>();
		UIButton btnYes = objPrefab.transform.Find("Back/BtnYes").GetComponent<UIButton>();
		UIButton btnNo = objPrefab.transform.Find("Back/BtnNo").GetComponent<UIButton>();
		btnOk.gameObject.SetActive(ok);
		btnYes.gameObject.SetActive(!ok);
		btnNo.gameObject.SetActive(!ok);
		btnOk.onClick.Add(new EventDelegate(this.ClickYes));
		btnYes.onClick.Add(new EventDelegate(this.ClickYes));
		btnNo.onClick.Add(new EventDelegate(this.ClickNo));

		PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject);
	}

	void ClickYes()
	{
		if (m_bDestory == true)
			return;
		m_bDestory = true;

		Sound.Play(SND.SELECT_BT_SND, false, false);

		// The callback runs before the popup starts closing.
		if (YesCallBack != null)
			YesCallBack();

		ClosePopup();
	}

	void ClickNo()
	{
		if (m_bDestory == true)
			return;
		m_bDestory = true;

		Sound.Play(SND.SELECT_BT_SND, false, false);

		if (NoCallBack != null)
			NoCallBack();

		ClosePopup();
	}

	void ClosePopup()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Release runs by name once the close effect ends and destroys both objects.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
	}

	void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
