/*
 * Shows one costume's icon, name and description in a popup and closes it with an animation.
 * Instance finds an existing component or creates a host object for it. Init stores the costume,
 * registers the popup with the popup manager, builds the prefab, then starts the open animation on
 * the child named Back. ClickClose unregisters the popup and starts the close animation, passing
 * "Release" with this object; Release destroys the prefab and the host.
 */
using UnityEngine;
 
public class CostumeInfoPopup : MonoBehaviour
{
	private static CostumeInfoPopup _instance = null;
	public static CostumeInfoPopup Instance
	{
		get
		{
			if (null == _instance)
			{
				_instance = FindObjectOfType(typeof(CostumeInfoPopup)) as CostumeInfoPopup;
				if (null == _instance)
				{
					GameObject container = new GameObject("CostumeInfoPopup");
					_instance = container.AddComponent(typeof(CostumeInfoPopup)) as CostumeInfoPopup;
				}
			}

			return _instance;
		}
	}

	void OnDestroy()
	{
		// Clearing the static reference makes the next Instance access find or create a new host
		// instead of returning a destroyed one.
		_instance = null;
		objPrefab = null;
	}

	// prefab.
	private GameObject objPrefab = null;

	// popup bg.
	private UIWidget widgetBg = null;

	// CostumeStructV2.
	private CostumeStructV2 curCostumeStruct = null;

	// popup을 생성한다.
	public void Init(CostumeStructV2 CostumeStruct)
	{
		// This must be stored before CreatePopup runs, because CreatePopup reads the costume's ID,
		// Name and Description1.
		curCostumeStruct = CostumeStruct;

		// popup manager에 추가한다.
		PopupUIManager.Instance.AddPopup(this.gameObject);

		// 팝업을 생성한다.
		CreatePopup();

		// 찾은다.
		UIWidget[] arrWidget = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget iter in arrWidget)
		{
			// widgetBg is set only when a widget named Back exists, and ClickClose depends on it.
			if (iter.name.Equals("Back") == true)
			{
				widgetBg = iter;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, null, string.Empty);
				break;
			}
		}
	}

	// 팝업을 생성한다.
	private void CreatePopup()
	{
		// prefab을 생성한다.
		objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("beautyshop", "CostumeInfoPopup"));

		// root 밑에 붙인다.
		GameObject Root = GameObject.Find("UI Root");
		objPrefab.transform.parent = Root.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		// image.
		UITexture texImage = objPrefab.GetComponentInChildren<UITexture>();
		// The texture name is "Icon_" followed by the costume ID, so ID 12 gives "Icon_12".
		Texture myTex = MyAssetBundle.LoadTexture("beautyshop", "Icon_" + curCostumeStruct.ID);
		GameExtern.ChangeUITextures(texImage, myTex, 1.2f, 1.2f);

		// label.
		UILabel[] arrLabel = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel iter in arrLabel)
		{
			if (iter.name.Equals("CostumeName") == true)
			{
				iter.trueTypeFont = Config.Instance.FONT;
				iter.text = curCostumeStruct.Name;
			}
			else if (iter.name.Equals("CostumeExplain") == true)
			{
				iter.trueTypeFont = Config.Instance.FONT;
				iter.text = curCostumeStruct.Description1;
			}
		}

		// button.
		UIButton[] arrButton = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton iter in arrButton)
		{
			if (iter.name.Equals("CloseBtn") == true)
			{
				iter.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	// 종료 icon button click event.
	private void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}

	// 오브젝트를 삭제한다.
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
