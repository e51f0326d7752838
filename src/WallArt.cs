/*
 * Changes a wall picture as the round progresses. Update turns play time into a whole percent of
 * the maximum; at 20, 40 and 60 percent it swaps between ART_A and ART_B through a one-shot
 * transition, and at 80 percent it moves to ART_C. Each threshold fires once through the flags in
 * m_ChangeMotion, and EndWallArtMotion settles each transition into its looping target picture.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class WallArt : MonoBehaviour 
{
	const int ART_TIME = 20;

	SkeletonAnimation		m_Ani;
	private enum WALLART_MOTION
	{
		NONE = 0,
		ART_A,
		ART_B,
		ART_C,
		ART_A_TO_B,
		ART_A_TO_C,
		ART_B_TO_A,
		ART_B_TO_C,
	}

	WALLART_MOTION			m_CurMotion;
	Dictionary<int, bool>	m_ChangeMotion = new Dictionary<int, bool>();
	private byte[] _timescale;
	private float m_TimeScale
	{
		get { return MemEnc.GetFloat(_timescale); }
		set { _timescale = MemEnc.SetFloat(value); }
	}
	private byte[] _oldtimescale;
	private float m_OldTimeScale
	{
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat(value); }
	}

	void Start()
	{
		// Keys are the percentages 20, 40, 60 and 80, each starting unfired.
		m_ChangeMotion.Add (ART_TIME, false);
		m_ChangeMotion.Add (ART_TIME*2, false);
		m_ChangeMotion.Add (ART_TIME*3, false);
		m_ChangeMotion.Add (ART_TIME*4, false);
	}

	void Update()
	{
		if (GameManager.Instance.m_GameUI == null) {
			return;
		}

		// Truncated integer percent: 30 of a 150 maximum gives 20 and triggers the first change.
		int time = (int)((GameManager.Instance.m_GameUI.m_PlayTime * 100f) / GameManager.Instance.m_GameUI.m_MaxPlayTime);

		if ((m_ChangeMotion.ContainsKey (time)) && !m_ChangeMotion [time]) {
			
			// Marked before the state check, so a threshold reached mid-transition or in ART_C is
			// used up without a change.
			m_ChangeMotion [time] = true;

			// From ART_A or ART_B this leads to ART_C, which has no further transitions.
			if (time == 80) {
				if (m_CurMotion == WALLART_MOTION.ART_A) {
					SetWallArtMotion (WALLART_MOTION.ART_A_TO_C);
				} else if (m_CurMotion == WALLART_MOTION.ART_B) {
					SetWallArtMotion (WALLART_MOTION.ART_B_TO_C);
				}
			} else {
				if (m_CurMotion == WALLART_MOTION.ART_A) {
					SetWallArtMotion (WALLART_MOTION.ART_A_TO_B);
				} else if (m_CurMotion == WALLART_MOTION.ART_B) {
					SetWallArtMotion (WALLART_MOTION.ART_B_TO_A);
				}
			}
		}
	}

	public void InitWallArt()
	{
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWallArtMotion;
		gameObject.transform.localPosition = new Vector3 (0, 300f, 300f);

		MyAssetBundle.ChangeShader (gameObject);

		SetWallArtMotion(WALLART_MOTION.ART_A);
	}

	private void SetWallArtMotion(WALLART_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.state.ClearTrack(0);

		switch(m_CurMotion)
		{
		case WALLART_MOTION.ART_A:
			{
				m_Ani.state.SetAnimation(0, "wallart_A", true);
			}
			break;
		case WALLART_MOTION.ART_B:
			{
				m_Ani.state.SetAnimation(0, "wallart_B", true);
			}
			break;
		case WALLART_MOTION.ART_C:
			{
				m_Ani.state.SetAnimation(0, "wallart_C", true);
			}
			break;
		case WALLART_MOTION.ART_A_TO_B:
			{
				m_Ani.state.SetAnimation(0, "wallart_AtoB", false);
			}
			break;
		case WALLART_MOTION.ART_A_TO_C:
			{
				m_Ani.state.SetAnimation(0, "wallart_AtoC", false);
			}
			break;
		case WALLART_MOTION.ART_B_TO_A:
			{
				m_Ani.state.SetAnimation(0, "wallart_BtoA", false);
			}
			break;
		case WALLART_MOTION.ART_B_TO_C:
			{
				m_Ani.state.SetAnimation(0, "wallart_BtoC", false);
			}
			break;
		}
	}

	void EndWallArtMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Only the four transitions advance; completions of the looping pictures leave the state
		// alone.
		switch(m_CurMotion)
		{
		case WALLART_MOTION.ART_B_TO_A:
			{
				SetWallArtMotion(WALLART_MOTION.ART_A);
			}
			break;
		case WALLART_MOTION.ART_A_TO_B:
			{
				SetWallArtMotion(WALLART_MOTION.ART_B);
			}
			break;
		case WALLART_MOTION.ART_A_TO_C:
		case WALLART_MOTION.ART_B_TO_C:
			{
				SetWallArtMotion(WALLART_MOTION.ART_C);
			}
			break;
		}
	}
}
