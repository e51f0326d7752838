/*
 * Shows a popup of the current master-mode stage's three tiara rewards, held by one shared
 * component that is found in the scene or created on demand. Callers take Instance, call Init with
 * a parent and local position to build the popup, then call Release to remove both the popup and
 * its host.
 */
using UnityEngine;

public class MasterModeRewardInfo : MonoBehaviour
{
	private GameObject objPrefab;

	private Transform _ParentTranform;

	private Vector3 vecLocalPosition;

	public static MasterModeRewardInfo Instance
	{
		get
		{
			// Unity's bool conversion treats a destroyed component as false, so a destroyed
			// instance is looked up again or recreated.
			if (!(bool)_instance)
			{
				_instance = (Object.FindObjectOfType(typeof(MasterModeRewardInfo)) as MasterModeRewardInfo);
				if (!(bool)_instance)
				{
					GameObject gameObject = new GameObject("MasterModeRewardInfo");
					_instance = (gameObject.AddComponent(typeof(MasterModeRewardInfo)) as MasterModeRewardInfo);
				}
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	public void Init(Transform Parent, Vector3 LocalPosition)
	{
		_ParentTranform = Parent;
		vecLocalPosition = LocalPosition;
		CreatePopup();
	}

	private void CreatePopup()
	{
		objPrefab = (Object.Instantiate(Resources.Load("Over100/StageUI/MasterModeRewardInfo")) as GameObject);
		GameObject gameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = _ParentTranform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = vecLocalPosition;
		// Tiaras needs at least three entries, because labels named Tiara1 to Tiara3 take entries
		// 0 to 2.
		StageStruct masterStageSetting = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.GetStage());
		UILabel[] componentsInChildren = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel uILabel in componentsInChildren)
		{
			if (uILabel.name.Equals("Tiara1"))
			{
				uILabel.text = masterStageSetting.Tiaras[0].ToString();
			}
			else if (uILabel.name.Equals("Tiara2"))
			{
				uILabel.text = masterStageSetting.Tiaras[1].ToString();
			}
			else if (uILabel.name.Equals("Tiara3"))
			{
				uILabel.text = masterStageSetting.Tiaras[2].ToString();
			}
		}
	}

	public void Release()
	{
		if (objPrefab != null)
		{
			objPrefab.SetActive(false);
		}
		// Destroy takes effect at frame end, so deactivating first hides both objects at once;
		// destroying the host also runs OnDestroy, which clears the static.
		base.gameObject.SetActive(false);
		Object.Destroy(objPrefab);
		Object.Destroy(base.gameObject);
	}

	private static MasterModeRewardInfo _instance = null;
}
