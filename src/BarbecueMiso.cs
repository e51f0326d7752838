/*
 * Runs the miso machine, which may be locked or open, entirely from Spine Complete events with no
 * frame timer. When it is open, a click in WAIT feeds the input stuff to the machine and plays a
 * one-shot PLAY clip, scaled to last the configured making time. PLAY's completion starts the END
 * clip, and END's completion puts goods on free second-type tables and returns to WAIT. Clip names
 * carry the slot level. Pause and Resume stop and restart playback by swapping the animation's
 * time scale.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BarbecueMiso : MonoBehaviour
{
	private enum BARVECUE_MISO_MOTION
	{
		NONE = 0,
		LOCK,
		WAIT,
		PLAY,
		END
	}

	/// <summary>
	/// Track time scale for the PLAY clip, computed once in the two-argument init.
	/// </summary>
	private float m_TimeScale
	{
		get { return MemEnc.GetFloat(_timescale); }
		set { _timescale = MemEnc.SetFloat(value); }
	}
	private byte[] _timescale;

	/// <summary>
	/// Animation time scale saved by Pause so that Resume can restore it.
	/// </summary>
	private float m_OldTimeScale
	{
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat(value); }
	}
	private byte[] _oldtimescale;

	private SkeletonAnimation m_Ani;
	private BARVECUE_MISO_MOTION m_CurMotion;

	private MachineInfo m_MachineInfo = null;
	private StuffInfo m_InputStuff = null;

	private GameObject m_GoodsPrefab = null;

	private bool m_Open = false;

	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0f;
	}

	/// <summary>
	/// Puts back the value saved by the most recent Pause.
	/// </summary>
	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	/// <summary>
	/// Locked-only setup with no MachineInfo: clicks are refused because m_Open is false, and LOCK
	/// falls back to the level 1 clip.
	/// </summary>
	public void InitBarbecueMiso()
	{
		m_Open = false;
		gameObject.name = "NotOpenMiso";
		gameObject.transform.position = new Vector3(-660, -494, -100);

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.skeleton.SetSkin("1");

		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBarbecueMisoMotion);

		SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.LOCK);

		MyAssetBundle.ChangeShader(gameObject);
	}

	/// <summary>
	/// Full setup: open chooses WAIT, otherwise LOCK with the clip for the slot level.
	/// </summary>
	public void InitBarbecueMiso(MachineInfo info, bool open)
	{
		m_Open = open;
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3(-660, -494, -100);

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBarbecueMisoMotion);

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_19028);

		if (m_Open)
		{
			SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.WAIT);
		}
		else
		{
			SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.LOCK);
		} 
		
		Spine.Animation animation = m_Ani.Skeleton.Data.FindAnimation("3_play_lv" + m_MachineInfo.SlotLv);
		// Ratio of the clip length to the configured making time. For example, a 5 s clip over
		// 10 s gives 0.5.
		m_TimeScale = animation.duration / info.OperationTime;

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_19029");
	}

	private void SetBarbecueMisoMotion(BARVECUE_MISO_MOTION motion)
	{
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;
		// Level 1 is used when no MachineInfo exists, so clip names still resolve.
		int lv = 1;
		if (m_MachineInfo != null)
		{
			lv = m_MachineInfo.SlotLv;
		}

		switch (m_CurMotion)
		{
			case BARVECUE_MISO_MOTION.LOCK:
				{
					if (m_MachineInfo != null)
					{
						m_Ani.state.SetAnimation(0, "1_lock_lv" + lv, true);
					}
					else
					{
						m_Ani.state.SetAnimation(0, "1_lock_lv1", true);
					}
				}
				break;
			case BARVECUE_MISO_MOTION.WAIT:
				{
					m_MachineInfo.Clear();
					m_Ani.state.SetAnimation(0, "2_wait_lv" + lv, true);
				}
				break;
			case BARVECUE_MISO_MOTION.PLAY:
				{
					Sound.Play(SND.TEPAN_MISO_MACHINE_SND, false, false);
					// PLAY does not loop and is scaled so it lasts the configured making time. The
					// Complete event then moves to END.
					m_Ani.state.SetAnimation(0, "3_play_lv" + lv, false).TimeScale = m_TimeScale;
				}
				break;
			case BARVECUE_MISO_MOTION.END:
				{
					m_Ani.state.SetAnimation(0, "4_end_lv" + lv, false);
				}
				break;
			default:
				break;
		}
	}

	private void EndBarbecueMisoMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			// Only the one-shot PLAY and END clips advance the state; the looping LOCK and WAIT
			// clips fire Complete on each loop and are ignored.
			case BARVECUE_MISO_MOTION.PLAY:
				SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.END);
				break;
			case BARVECUE_MISO_MOTION.END:
				CreateGoods();
				SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.WAIT);
				break;
			default:
				break;
		}
	}

	public void ClickBarbecueMiso()
	{
		if (m_Open == false)
		{
			return;
		}

		// Clicks during PLAY or END do nothing, so only one batch runs at a time.
		if (m_CurMotion == BARVECUE_MISO_MOTION.WAIT)
		{
			int material = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out material);

			SetBarbecueMisoMotion(BARVECUE_MISO_MOTION.PLAY);
		}
	}

	private void CreateGoods()
	{
		// One bowl is made per slot from Output[0]; a slot whose table lookup returns -1 is
		// dropped for this batch.
		for (int i = 0; i < m_MachineInfo.SlotCount; ++i)
		{
			int idx = -1;
			idx = ThemeManager.Instance.m_BarbecueShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
			if (idx == -1)
			{
				continue;
			}

			GameObject goods = (GameObject)Instantiate(m_GoodsPrefab);
			MyAssetBundle.ChangeShader(goods);

			Vector3 tablePos = ThemeManager.Instance.m_BarbecueShop.GetTablePos(TABLE_TYPE.SECOND, idx);
			Bowl bowl = goods.AddComponent<Bowl>();
			bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, idx, tablePos,
				ThemeManager.Instance.m_BarbecueShop.GetTableScale(TABLE_TYPE.SECOND, idx), string.Empty);

			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
