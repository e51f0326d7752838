using UnityEngine;
using Spine.Unity;

/// <summary>
/// The dog on the first world map (World/Dog_Prefab): a tap opens DogPopup. He idles, or shows
/// that a free play by ad is ready (FREE) until DogPopup sets him back.
/// </summary>
public class Dog : WorldTouchObject
{
	private SkeletonAnimation m_Ani;
	private WORLD_DOG_MOTION m_CurMotion = WORLD_DOG_MOTION.NONE;

	public void InitDog()
	{
		gameObject.name = "Dog";
		Place(new Vector3(1000f, -550f, -60f));

		m_Ani = GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndDogMotion;

		AdvertisementDataForFree free = ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForFree(CompensationAdsType.AD_1002);
		if (GameSetting.Instance.CheckAdsModule() && free != null && free.m_nPass != 0)
			SetDogMotion(WORLD_DOG_MOTION.FREE);
		else
			SetDogMotion(WORLD_DOG_MOTION.WAIT_0);
	}

	public void SetDogMotion(WORLD_DOG_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (motion)
		{
		case WORLD_DOG_MOTION.WAIT_0: m_Ani.state.SetAnimation(0, "wait_0", false); break;
		case WORLD_DOG_MOTION.WAIT_1: m_Ani.state.SetAnimation(0, "wait_1", false); break;
		case WORLD_DOG_MOTION.FREE: m_Ani.state.SetAnimation(0, "free", true); break;
		}
	}

	private void EndDogMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// The idles follow each other at random; FREE loops.
		if (m_CurMotion == WORLD_DOG_MOTION.WAIT_0 || m_CurMotion == WORLD_DOG_MOTION.WAIT_1)
			SetDogMotion(Random.Range(0, 2) == 0 ? WORLD_DOG_MOTION.WAIT_0 : WORLD_DOG_MOTION.WAIT_1);
	}

	protected override void ClickObject()
	{
		Sound.Play(SND.SELECT_BT_SND);
		DogPopup.Instance.Init();
	}
}
