using UnityEngine;
using Spine.Unity;

/// <summary>
/// The luck ball on the world map (World/LuckBall, secondworld LuckBall_2): a tap plays its touch,
/// then opens the power ball (PowerBallManager). It shows FREE while the free spin is ready.
/// </summary>
public class LuckMan : WorldTouchObject
{
	private SkeletonAnimation m_Ani;
	private LUCKMAN_MOTION m_CurMotion = LUCKMAN_MOTION.NONE;

	public void InitLuckMan()
	{
		gameObject.name = "LuckMan";
		Place(new Vector3(450f, 150f, -20f));

		m_Ani = GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndLuckManMotion;

		SetLuckManMotion(IdleMotion());
	}

	private LUCKMAN_MOTION IdleMotion()
	{
		if (Extern.GetRemainderTimeFromSecond(ModelManager.Instance.GetUserData().PowerBallSpinTime) <= 0)
			return LUCKMAN_MOTION.FREE;
		return LUCKMAN_MOTION.WAIT;
	}

	public void SetLuckManMotion(LUCKMAN_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (motion)
		{
		case LUCKMAN_MOTION.WAIT: m_Ani.state.SetAnimation(0, "wait", true); break;
		case LUCKMAN_MOTION.FREE: m_Ani.state.SetAnimation(0, "free", true); break;
		case LUCKMAN_MOTION.TOUCH: m_Ani.state.SetAnimation(0, "touch", false); break;
		}
	}

	private void EndLuckManMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if (m_CurMotion != LUCKMAN_MOTION.TOUCH)
			return;

		SetLuckManMotion(IdleMotion());
		PowerBallManager.Instance.Init();
	}

	protected override void ClickObject()
	{
		if (m_CurMotion == LUCKMAN_MOTION.TOUCH)
			return;

		Sound.Play(SND.SELECT_BT_SND);
		SetLuckManMotion(LUCKMAN_MOTION.TOUCH);
	}
}
