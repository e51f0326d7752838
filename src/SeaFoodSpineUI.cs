/*
 * Drives a Spine button for one seafood stuff item. Init picks a skin from the item's price level
 * and starts the button locked (ROCK) or open (WAIT). Clicking an open button in WAIT plays CATCH
 * and asks the seafood shop to create the stuff, whose callback plays END on "fail". END plays
 * once, and its completion returns the button to WAIT.
 */
using UnityEngine;

using Spine.Unity;

public class SeaFoodSpineUI : MonoBehaviour
{
	SkeletonAnimation					m_Ani;
	
	////////////////////////////////////////////////////////////////
	// Init
	////////////////////////////////////////////////////////////////
	StuffItems							curStuff;
	bool								m_Open;
	public void InitSeaFoodSpineUI(StuffItems stuff, bool open)
	{
		curStuff = stuff;
		m_Open = open;
		this.gameObject.name = "SeaFoodSpineUI";
		
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		int sellLv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
		m_Ani.state.Complete += CompleteSeaFoodSpineUIMotion;
		// A price level of 0 or below still uses skin "1".
		if (sellLv <= 0)
		{
			m_Ani.skeleton.SetSkin("1");
		}
		else
		{
			m_Ani.skeleton.SetSkin(sellLv.ToString());
		}

		if (m_Open)
		{
			SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.WAIT);
		}
		else
		{
			SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.ROCK);
		}
		MyAssetBundle.ChangeShader(gameObject);
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Set
	////////////////////////////////////////////////////////////////
	SEAFOOD_SPINE_UI_MOTION				m_CurMotion;
	public void SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION motion)
	{
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		
		switch (m_CurMotion)
		{
		case SEAFOOD_SPINE_UI_MOTION.ROCK:
			m_Ani.skeleton.SetToSetupPose();
			m_Ani.state.SetAnimation(0, "0_lock", true); 
			break;
		case SEAFOOD_SPINE_UI_MOTION.WAIT:
			m_Ani.skeleton.SetToSetupPose();
			m_Ani.state.SetAnimation(0, "1_wait", true); 
			break;
		case SEAFOOD_SPINE_UI_MOTION.CATCH:
			m_Ani.skeleton.SetToSetupPose();
			m_Ani.state.SetAnimation(0, "2_catch", true); 
			break;
		// END is the only motion that skips SetToSetupPose, so "3_end" starts from the pose CATCH
		// left.
		case SEAFOOD_SPINE_UI_MOTION.END:
			Sound.Play(SND.SEAFOOD_WINE_SND, false, false);
			m_Ani.state.SetAnimation(0, "3_end", false);
			break;
		}
	}
	void CompleteSeaFoodSpineUIMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case SEAFOOD_SPINE_UI_MOTION.END:
			SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.WAIT);
			break;
		}
	}
	////////////////////////////////////////////////////////////////

	public void ClickSeaFoodSpineUI()
	{
		if (m_Open)
		{
			if (m_CurMotion == SEAFOOD_SPINE_UI_MOTION.WAIT)
			{
				SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.CATCH);
				GameObject stuff = ThemeManager.Instance.m_SeaFoodShop.CreateStuffFromSeaFoodSpineUI(curStuff);
				MyCallBack myCallBack = stuff.AddComponent<MyCallBack>();
				myCallBack.SetCallBack(ReturnSeaFoodSpineUI);
			}
		}
	}

	////////////////////////////////////////////////////////////////
	// MyCallBack
	////////////////////////////////////////////////////////////////
	void ReturnSeaFoodSpineUI(string str)
	{
		// Any other string leaves the button in CATCH, where clicks have no effect.
		if (str.Equals("fail"))
		{
			SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.END);
		}
	}
	////////////////////////////////////////////////////////////////
}
