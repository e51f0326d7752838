using UnityEngine;
using Spine.Unity;

/// <summary>
/// The daily reward bench on the world map (World/DailyReward, secondworld DailyReward_2): a tap
/// plays its touch, then opens the login calendar (DailyRewardPopup, as from a button).
/// </summary>
public class FacebookBench : WorldTouchObject
{
	private SkeletonAnimation m_Ani;
	private BENCH_MOTION m_CurMotion = BENCH_MOTION.NONE;

	public void InitFacebookBench()
	{
		gameObject.name = "DailyReward";
		Place(new Vector3(1450f, 100f, -20f));

		m_Ani = GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndBenchMotion;

		SetFacebookBenchMotion(BENCH_MOTION.WAIT);
	}

	public void SetFacebookBenchMotion(BENCH_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (motion)
		{
		case BENCH_MOTION.WAIT: m_Ani.state.SetAnimation(0, "wait", true); break;
		case BENCH_MOTION.TOUCH: m_Ani.state.SetAnimation(0, "touch", false); break;
		}
	}

	private void EndBenchMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if (m_CurMotion != BENCH_MOTION.TOUCH)
			return;

		SetFacebookBenchMotion(BENCH_MOTION.WAIT);
		DailyRewardPopup.Instance.Init(true);
	}

	protected override void ClickObject()
	{
		if (m_CurMotion == BENCH_MOTION.TOUCH)
			return;

		Sound.Play(SND.SELECT_BT_SND);
		SetFacebookBenchMotion(BENCH_MOTION.TOUCH);
	}
}
