/*
 * Shows a short help message beside a button and removes itself after three seconds, fading its
 * background during the last second. Init builds the prefab and starts the countdown, then Update
 * counts down each frame and calls Release, which destroys the prefab and this component's object.
 */
using UnityEngine;

public class CostumeHelpToast : MonoBehaviour
{
	// prefab.
	private GameObject objPrefab = null;

	// toast를 보여줄 시간.
	private float Duration;

	// bg sprite.
	private UI2DSprite sprBg = null;

	// info label.
	private UILabel labelMsg = null;

	void Update()
	{
		// Init must run before the first Update, because with Duration still at zero that Update
		// would release the toast at once.
		Duration -= Time.deltaTime;
		if (Duration <= 0)
		{
			Release();
		}
		else if (Duration > 0 && Duration < 1)
		{
			sprBg.alpha -= Time.deltaTime;
		}
	}

	// Toast popup을 생성한다.
	public void Init(Transform ButtonTransform, string Message)
	{
		Duration = 3f;

		// prefab을 생성한다.
		objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("beautyshop", "CostumeHelpToast"));

		// root 밑에 붙인다.
		GameObject Root = GameObject.Find("UI Root");
		objPrefab.transform.parent = ButtonTransform.transform.parent;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		// position 조정.
		sprBg = objPrefab.GetComponentInChildren<UI2DSprite>();
		// Places the background half its width to the left of the button's x, in the button's
		// parent space, because the prefab was parented there.
		sprBg.transform.localPosition = new Vector3(ButtonTransform.transform.localPosition.x - sprBg.width / 2, ButtonTransform.transform.localPosition.y, ButtonTransform.transform.localPosition.z);

		// info 메시지를 설정한다.
		labelMsg = objPrefab.GetComponentInChildren<UILabel>();
		labelMsg.trueTypeFont = Config.Instance.FONT;
		labelMsg.text = Message;
	}

	// destory object.
	private void Release()
	{
		Destroy(objPrefab);
		objPrefab = null;

		Destroy(this.gameObject);
	}
}
