/*
 * Shows a sangria dispenser that loops "1_wait" and, when clicked, plays "2_start" once and asks
 * the Spanish shop to create the stored stuff. Any callback from that created object plays
 * "3_end", and the first completion of that looped animation returns the dispenser to waiting.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class Sangria : MonoBehaviour 
{
	// VARIABLES
	SkeletonAnimation		m_Ani;
	private enum SANGRIA_MOTION
	{
		NONE = 0,
		WAIT,
		PLAY,
		END,
	}

	SANGRIA_MOTION			m_CurMotion;

	StuffItems curStuff;
	bool m_Open;

	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	public void InitSangria(StuffItems stuff, bool open)
	{
		if (!open)
		{
			// A closed dispenser keeps no animation reference, and ClickSangria does nothing
			// because m_Open stays false.
			return;
		}

		curStuff = stuff;
		m_Open = open;

		gameObject.name = "Sangria";
		gameObject.transform.position = new Vector3 (-800f, -136f, -100f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		int lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());

		m_Ani.state.Complete += CompleteSangriaMotion;
		// The skin name uses the price level, so level 3 gives "lv3".
		m_Ani.skeleton.SetSkin("lv" + lv);

		if (m_Open)
		{
			SetSangriaMotion(SANGRIA_MOTION.WAIT);
		}
	}

	private void SetSangriaMotion(SANGRIA_MOTION motion)
	{
		m_Ani.state.ClearTrack(0);

		m_CurMotion = motion;

		switch(m_CurMotion)
		{
		case SANGRIA_MOTION.WAIT:
			{
				m_Ani.skeleton.SetToSetupPose();
				m_Ani.state.SetAnimation(0, "1_wait", true);
			}
			break;
		case SANGRIA_MOTION.PLAY:
			{
				m_Ani.state.SetAnimation(0, "2_start", false);
			}
			break;
		case SANGRIA_MOTION.END:
			{
				m_Ani.state.SetAnimation(0, "3_end", true);
			}
			break;

		}
	}


	void CompleteSangriaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case SANGRIA_MOTION.END:
			{
				SetSangriaMotion (SANGRIA_MOTION.WAIT);
			}
			break;
		}
	}

	public void ClickSangria()
	{
		if (m_Open) {
			SetSangriaMotion (SANGRIA_MOTION.PLAY);

			GameObject obj = ThemeManager.Instance.m_SpanishShop.CreateStuffFromSangria (curStuff);
			MyCallBack cb = obj.AddComponent<MyCallBack>();
			cb.SetCallBack(new SelectActionFunc(ReturnSangria));
		}
	}

	/// <summary>
	/// Reacts to every callback string, not only "success".
	/// </summary>
	private void ReturnSangria(string str)
	{
		SetSangriaMotion (SANGRIA_MOTION.END);
	}
}
