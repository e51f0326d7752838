using UnityEngine;

/// <summary>
/// Explains why the game asks for the device permissions (the text is in the prefab
/// Over100/TitleUI/PermissionPopup). Its button Back/BtnPermissionOk closes it and calls back,
/// and the title then asks the system for the permissions.
/// </summary>
public class PermissionPopup : MonoBehaviour
{
	private static PermissionPopup _instance = null;
	private PopupCallBackFunc _CallBackFunc;
	private GameObject objPrefab;

	public static PermissionPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PermissionPopup)) as PermissionPopup;
				if (!_instance)
				{
					GameObject container = new GameObject("PermissionPopup");
					_instance = container.AddComponent(typeof(PermissionPopup)) as PermissionPopup;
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

		objPrefab = (GameObject)Instantiate(Resources.Load("Over100/TitleUI/PermissionPopup"));
		objPrefab.transform.parent = GameObject.Find("UI Root").transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UIButton button = objPrefab.transform.Find("Back/BtnPermissionOk").GetComponent<UIButton>();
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
