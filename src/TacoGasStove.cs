/*
 * Shows a gas stove at a given position and scale, playing the looping "range_fire" Spine clip for
 * both OFF and ON.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class TacoGasStove : MonoBehaviour
{
	private SkeletonAnimation m_Ani;
	private TACO_GASSTOVE_MOTION m_CurMotion;
	
	public void InitTacoGasStove(Vector3 pos, Vector3 scale)
	{
		// pos is a Vector3 copy, so raising z here leaves the caller's vector unchanged.
		pos.z += 2;
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_CurMotion = TACO_GASSTOVE_MOTION.NONE;
		MyAssetBundle.ChangeShader(gameObject);

		SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION.OFF);
	}

	public void SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch(m_CurMotion)
		{
		case TACO_GASSTOVE_MOTION.OFF:
			m_Ani.state.SetAnimation(0, "range_fire", true);
			break;
		case TACO_GASSTOVE_MOTION.ON:
			m_Ani.state.SetAnimation(0, "range_fire", true);
			break;
		}
	}
}
