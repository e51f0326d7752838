/*
 * Plays a decorative Spine animation in a random loop. Init hides the mesh while animation "0"
 * plays once, and after each completion one of the animations "1" to "5" is picked and shown.
 */
using UnityEngine;
using Spine.Unity;

public class SeaFoodSpineInterior : MonoBehaviour
{
	SkeletonAnimation			m_Ani;

	////////////////////////////////////////////////////////////////
	// Init
	////////////////////////////////////////////////////////////////
	public void InitSeaFoodSpineInterior()
	{
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndSeaFoodInteriorMotion;
		Vector3 localPos = gameObject.transform.localPosition;
		localPos.y = 0.0f;
		gameObject.transform.localPosition = localPos;
		MyAssetBundle.ChangeShader(gameObject);

		SetSeaFoodInteriorMotion(0);
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Set
	////////////////////////////////////////////////////////////////
	void SetSeaFoodInteriorMotion(int motion)
	{
		// Motion 0 hides the mesh and any other number shows it; the number itself is used as the
		// animation name.
		if (motion == 0)
		{
			m_Ani.GetComponent<MeshRenderer>().enabled = false;
		}
		else
		{
			m_Ani.GetComponent<MeshRenderer>().enabled = true;
		}
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_Ani.state.SetAnimation(0, motion.ToString(), false);
	}	
	void EndSeaFoodInteriorMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Random.Range with int arguments excludes the upper bound, so rand is between 1 and 5.
		int rand = UnityEngine.Random.Range(1, 6);
		SetSeaFoodInteriorMotion(rand);
	}
	////////////////////////////////////////////////////////////////
}
