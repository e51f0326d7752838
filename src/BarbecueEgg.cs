/*
 * Runs one egg machine as a small state machine driven by Spine animation events and a frame
 * timer. A click in READY feeds the input stuff to the MachineInfo and plays the one-shot start
 * clip. That clip's Complete event switches to the looping PLAY clip, and Update counts time until
 * the configured making time is reached. The one-shot end clip then places goods on free
 * third-type tables and returns to READY. InitBarbecueEgg must run before Update or a click, since
 * both use the animation and machine data it sets.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BarbecueEgg : MonoBehaviour
{
	private enum BARVECUE_EGG_MOTION
	{
		NONE = 0,
		READY,
		START,
		PLAY,
		END
	}

	/// <summary>
	/// Making time in whole seconds, taken from OperationTime and stored through MemEnc in the byte
	/// array below.
	/// </summary>
	private int m_MakeTime
	{
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt(value); }
	}
	private byte[] _maketime;

	/// <summary>
	/// Seconds spent in PLAY so far; it is reset to zero on entering READY.
	/// </summary>
	private float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}
	private byte[] _time;

	private SkeletonAnimation m_Ani;
	private BARVECUE_EGG_MOTION m_CurMotion;

	private MachineInfo m_MachineInfo = null;
	private StuffInfo m_InputStuff = null;

	private GameObject m_GoodsPrefab = null;

	void Update()
	{
		// While the game is paused or over, the timer does not advance, so PLAY lasts longer in
		// real time.
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
		{
			return;
		}

		CheckBarbecueEggTimer();
	}

	public void InitBarbecueEgg(MachineInfo info)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3(672, -489, -100);

		m_Time = 0f;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

		// Complete also fires at the end of each loop of the looping READY and PLAY clips; the
		// handler ignores those states.
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBarbecueEggMotion);

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_19030);

		SetBarbecueEggMotion(BARVECUE_EGG_MOTION.READY);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_19031");
	}

	private void SetBarbecueEggMotion(BARVECUE_EGG_MOTION motion)
	{
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case BARVECUE_EGG_MOTION.READY:
				{
					m_Time = 0f;
					// READY is reached both at start and after each batch, so the machine data is
					// cleared at the start of every cycle.
					m_MachineInfo.Clear();
					m_Ani.state.SetAnimation(0, "1_ready", true);
				}
				break;
			case BARVECUE_EGG_MOTION.START:
				{
					m_Ani.state.SetAnimation(0, "2_start", false);
				}
				break;
			case BARVECUE_EGG_MOTION.PLAY:
				{
					Sound.Play(SND.TEPAN_EGG_MACHINE_SND, false, false);
					m_Ani.state.SetAnimation(0, "3_play", true);
				}
				break;
			case BARVECUE_EGG_MOTION.END:
				{
					m_Ani.state.SetAnimation(0, "4_end", false);
				}
				break;
			default:
				break;
		}
	}

	private void EndBarbecueEggMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case BARVECUE_EGG_MOTION.START:
				SetBarbecueEggMotion(BARVECUE_EGG_MOTION.PLAY);
				break;
			case BARVECUE_EGG_MOTION.END:
				CreateGoods();
				m_Time = 0f;
				SetBarbecueEggMotion(BARVECUE_EGG_MOTION.READY);
				break;
			default:
				break;
		}
	}

	private void CheckBarbecueEggTimer()
	{
		if (m_CurMotion == BARVECUE_EGG_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;

			// m_MakeTime is an int compared with a float; with a value of 3 at 60 frames per
			// second, END starts after about 180 frames.
			if (m_Time >= m_MakeTime)
			{
				SetBarbecueEggMotion(BARVECUE_EGG_MOTION.END);
			}
		}
	}

	public void ClickBarbecueEgg()
	{
		if (m_CurMotion == BARVECUE_EGG_MOTION.READY)
		{
			int material = 0;
			// The input stuff is added and Making runs before the START clip plays; the material
			// count it returns is not used here.
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out material);

			SetBarbecueEggMotion(BARVECUE_EGG_MOTION.START);
		}
	}

	private void CreateGoods()
	{
		// One bowl is made per slot, all from Output[0]. A slot whose table lookup returns -1 is
		// skipped and not retried, so that unit is not placed.
		for (int i = 0; i < m_MachineInfo.SlotCount; ++i)
		{
			int idx = -1;
			idx = ThemeManager.Instance.m_BarbecueShop.GetEmptyTableIndex(TABLE_TYPE.THIRD);
			if (idx == -1)
			{
				continue;
			}

			GameObject goods = (GameObject)Instantiate(m_GoodsPrefab);
			MyAssetBundle.ChangeShader(goods);

			Vector3 tablePos = ThemeManager.Instance.m_BarbecueShop.GetTablePos(TABLE_TYPE.THIRD, idx);
			Bowl bowl = goods.AddComponent<Bowl>();
			bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.THIRD, idx, tablePos,
				ThemeManager.Instance.m_BarbecueShop.GetTableScale(TABLE_TYPE.THIRD, idx), string.Empty);

			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
