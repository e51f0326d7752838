using UnityEngine;
using Spine.Unity;

/// <summary>
/// The ranking event's board on the world map (World/RankingBoard): open while the event runs or
/// gives its rewards, closed otherwise; a tap enters the ranking lobby (WorldManager.GoRankingLobby).
/// </summary>
public class RankingBoard : WorldTouchObject
{
	private SkeletonAnimation m_Ani;

	public void InitRankingBoard()
	{
		gameObject.name = "RankingBoard";
		Place(new Vector3(750f, 250f, -20f));

		m_Ani = GetComponentInChildren<SkeletonAnimation>();
		UpdateState(false);
	}

	/// <summary>
	/// changed is true when the event's state has just changed (RankingEvent.CheckState): the board
	/// then starts its animation over from the setup pose.
	/// </summary>
	public void UpdateState(bool changed)
	{
		if (changed)
			m_Ani.skeleton.SetToSetupPose();

		RankingRunningState state = RankingEvent.Instance.State;
		if (state == RankingRunningState.PLAY || state == RankingRunningState.REWARD)
			m_Ani.state.SetAnimation(0, "open", true);
		else
			m_Ani.state.SetAnimation(0, "close", true);
	}

	protected override void ClickObject()
	{
		Sound.Play(SND.SELECT_BT_SND);
		WorldManager.Instance.GoRankingLobby();
	}
}
