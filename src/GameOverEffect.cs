using UnityEngine;
using Spine.Unity;

/// <summary>
/// The "time over" / "missed too many guests" banner at the end of a round: plays once, then
/// goes.
/// </summary>
public class GameOverEffect : MonoBehaviour
{
	public void InitGameOverEffect(GAME_OVER_EFFECT type)
	{
		if (type == GAME_OVER_EFFECT.TIME_OVER)
			Sound.Play(SND.TIMEOVER_SND);

		SkeletonAnimation ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndEffect);
		ani.state.SetAnimation(0, "animation", false);
	}

	void EndEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Destroy(gameObject);
	}
}
