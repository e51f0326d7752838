using UnityEngine;
using Spine.Unity;

/// <summary>
/// The pancake shop's Ferris wheel, a decoration dressed for its interior upgrade level (skin
/// "1" below level 1, as the item figures are).
/// </summary>
public class FerrisWheel : MonoBehaviour
{
	private static FerrisWheel _instance = null;

	public static FerrisWheel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(FerrisWheel)) as FerrisWheel;
				if (_instance == null)
				{
					GameObject go = new GameObject("FerrisWheel");
					_instance = go.AddComponent(typeof(FerrisWheel)) as FerrisWheel;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void InitFerrisWheel(int lv)
	{
		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FerrisWheel")) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.transform.parent = gameObject.transform;

		SkeletonAnimation ani = obj.GetComponentInChildren<SkeletonAnimation>();
		ani.skeleton.SetSkin(lv <= 0 ? "1" : lv.ToString());
		ani.state.SetAnimation(0, "animation", true);
	}
}
