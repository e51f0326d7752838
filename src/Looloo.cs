using UnityEngine;
using Spine.Unity;

/// <summary>
/// Looloo on the second world map (secondworld Looloo_Prefab): a tap opens LoolooPopup. She idles,
/// or shows that a free play by ad is ready (FREE) until LoolooPopup sets her back.
/// </summary>
public class Looloo : WorldTouchObject
{
	private SkeletonAnimation m_Ani;
	private WORLD_LOOLOO_MOTION m_CurMotion = WORLD_LOOLOO_MOTION.NONE;

	public void InitWorldLooloo()
	{
		gameObject.name = "Looloo";
		Place(new Vector3(1000f, -550f, -60f));

		m_Ani = GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndLoolooMotion;

		AdvertisementDataForFree free = ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForFree(CompensationAdsType.AD_1003);
		if (GameSetting.Instance.CheckAdsModule() && free != null && free.m_nPass != 0)
			SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.FREE);
		else
			SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_0);
	}

	public void SetWorldLoolooMotion(WORLD_LOOLOO_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (motion)
		{
		case WORLD_LOOLOO_MOTION.WAIT_0: m_Ani.state.SetAnimation(0, "wait_0", false); break;
		case WORLD_LOOLOO_MOTION.WAIT_1: m_Ani.state.SetAnimation(0, "wait_1", false); break;
		case WORLD_LOOLOO_MOTION.WAIT_2: m_Ani.state.SetAnimation(0, "wait_2", false); break;
		case WORLD_LOOLOO_MOTION.FREE: m_Ani.state.SetAnimation(0, "free", true); break;
		}
	}

	private void EndLoolooMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// The three idles follow each other at random; FREE loops.
		if (m_CurMotion != WORLD_LOOLOO_MOTION.FREE)
			SetWorldLoolooMotion((WORLD_LOOLOO_MOTION)Random.Range((int)WORLD_LOOLOO_MOTION.WAIT_0, (int)WORLD_LOOLOO_MOTION.WAIT_2 + 1));
	}

	protected override void ClickObject()
	{
		Sound.Play(SND.SELECT_BT_SND);
		LoolooPopup.Instance.Init();
	}
}
