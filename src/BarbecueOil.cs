/*
 * Shows the oil bottle that hands out a limited number of oil stuff items, tracking the remaining
 * count and displaying it through the skin. A click plays the catch clip and creates an oil item
 * whose callback reports back. Only a "success" report uses up a unit, and any report returns the
 * bottle to the wait clip.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BarbecueOil : MonoBehaviour
{
	private static BarbecueOil _instance = null;

	/// <summary>
	/// The configured OperationTime, also returned by GetOilTime.
	/// </summary>
	public float m_OilTime
	{
		get { return MemEnc.GetFloat(_oiltime); }
		set { _oiltime = MemEnc.SetFloat(value); }
	}
	private byte[] _oiltime;

	private int m_Lv
	{
		get { return MemEnc.GetInt(_lv); }
		set { _lv = MemEnc.SetInt(value); }
	}
	private byte[] _lv;

	/// <summary>
	/// Remaining oil units, starting at SlotCount; nothing shown here raises it.
	/// </summary>
	private int m_CurCnt
	{
		get { return MemEnc.GetInt(_curcnt); }
		set { _curcnt = MemEnc.SetInt(value); }
	}
	private byte[] _curcnt;

	private SkeletonAnimation m_Ani;
	private BARBECUE_OIL_MOTION m_CurMotion;

	public static BarbecueOil Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BarbecueOil)) as BarbecueOil;
				if (_instance == null)
				{
					GameObject obj = new GameObject("BarbecueOil");
					_instance = obj.AddComponent(typeof(BarbecueOil)) as BarbecueOil;
				}
			}
			return _instance;
		}
	}

	public void InitBarbecueOil(MachineStruct info)
	{
		gameObject.transform.position = new Vector3(-580, -304, -120);
		gameObject.name = "UI_S_19032";

		m_Lv = info.SlotLv;
		m_OilTime = info.OperationTime;
		m_CurCnt = info.SlotCount;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		m_CurMotion = BARBECUE_OIL_MOTION.NONE;
		MyAssetBundle.ChangeShader(gameObject);

		SetBarvecueOilMotion(BARBECUE_OIL_MOTION.WAIT);
	}

	public float GetOilTime()
	{
		return m_OilTime;
	}

	public void ClickBarbecueOil()
	{
		if (m_CurCnt <= 0)
		{
			return;
		}

		SetBarvecueOilMotion(BARBECUE_OIL_MOTION.CATCH);

		GameObject oilPrefab = ThemeManager.Instance.m_BarbecueShop.CreateStuffWithBarbecueOil(StuffItems.S_19032);

		MyCallBack cb = oilPrefab.AddComponent<MyCallBack>();
		cb.SetCallBack(ReturnBarbecueOil);
	}

	private void SetBarvecueOilMotion(BARBECUE_OIL_MOTION motion)
	{
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case BARBECUE_OIL_MOTION.WAIT:
				{
					// The skin name pairs level and remaining count; for example, level 2 with 3
					// left gives 2_3, so the bottle shows the new count after each use.
					m_Ani.skeleton.SetSkin(string.Format("{0}_{1}", m_Lv, m_CurCnt));
					m_Ani.state.SetAnimation(0, "1_wait", false);
				}
				break;
			case BARBECUE_OIL_MOTION.CATCH:
				{
					m_Ani.state.SetAnimation(0, "2_catch", false);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Any report other than "success" leaves the count unchanged.
	/// </summary>
	private void ReturnBarbecueOil(string str)
	{
		if (str.Equals("success"))
		{
			m_CurCnt--;
		}

		SetBarvecueOilMotion(BARBECUE_OIL_MOTION.WAIT);
	}
}
