using UnityEngine;

/// <summary>
/// Shown when the permissions were refused for good: tells the player to allow them in the
/// device settings (the text is in the prefab Over100/TitleUI/PermissionDetailPopup). Its button
/// Back/BtnSetting closes it and calls back, and the title then opens the settings.
/// </summary>
public class PermissionDetailPopup : MonoBehaviour
{
	private static PermissionDetailPopup _instance = null;
	private PopupCallBackFunc _CallBackFunc;
	private GameObject objPrefab;

	public static PermissionDetailPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PermissionDetailPopup)) as PermissionDetailPopup;
				if (!_instance)
				{
					GameObject container = new GameObject("PermissionDetailPopup");
					_instance = container.AddComponent(typeof(PermissionDetailPopup)) as PermissionDetailPopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Init(PopupCallBackFunc CallBack)
	{
		_CallBackFunc = CallBack;
		PopupUIManager.Instance.AddPopup(this.gameObject);

		objPrefab = (GameObject)Instantiate(Resources.Load("Over100/TitleUI/PermissionDetailPopup"));
		objPrefab.transform.parent = GameObject.Find("UI Root").transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UIButton button = objPrefab.transform.Find("Back/BtnSetting").GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(ClickClose));
		PopupUIManager.Instance.StartOpenShow_GrowEdge(objPrefab.transform.Find("Back").gameObject);
	}

	void ClickClose()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Destroy(objPrefab);
		Destroy(this.gameObject);

		if (_CallBackFunc != null)
			_CallBackFunc();
	}
}
