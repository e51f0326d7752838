/*
 * Runs one wine machine slot in a loop. A start animation makes the input, and a play animation is
 * stretched to last the machine's operation time. An end animation produces a goods object, and a
 * looping complete animation waits until that goods reports success through DeleteGoods, which
 * restarts the cycle. Every step after InitGrillWine is driven by the Spine Complete event in
 * EndGrillWineMotion.
 */
using UnityEngine;

public class GrillWine : MonoBehaviour
{
	private enum GRILLWINE_MOTION
	{
		NONE,
		START,
		MAKE,
		END,
		COMPLETE
	}

	private int m_SlotID;

	private Spine.Unity.SkeletonAnimation m_Ani;

	private GRILLWINE_MOTION m_CurMotion;

	private byte[] _timescale;

	private byte[] _oldtimescale;

	private MachineInfo m_MachineInfo;

	private StuffInfo m_InputStuff;

	private GameObject m_GoodsPrefab;

	private Sound m_Sound;

	/// <summary>
	/// Positions for slot indices 0 to 2; InitGrillWine indexes this array with the slot number.
	/// </summary>
	private Vector3[] m_WinePos = new Vector3[3]
	{
		new Vector3(-580f, -340f, -160f),
		new Vector3(-675f, -340f, -150f),
		new Vector3(-770f, -340f, -140f)
	};

	/// <summary>
	/// Ratio of operation time to the play animation's length, kept through MemEnc.
	/// </summary>
	private float m_TimeScale
	{
		get
		{
			return MemEnc.GetFloat(_timescale);
		}
		set
		{
			_timescale = MemEnc.SetFloat(value);
		}
	}

	private float m_OldTimeScale
	{
		get
		{
			return MemEnc.GetFloat(_oldtimescale);
		}
		set
		{
			_oldtimescale = MemEnc.SetFloat(value);
		}
	}

	/// <summary>
	/// Freezes the animation and saves its speed; Resume restores the saved value, so it expects
	/// Pause to have run first.
	/// </summary>
	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0f;
	}

	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitGrillWine(MachineInfo info, int slot)
	{
		m_MachineInfo = info;
		m_SlotID = slot;
		base.gameObject.name = info.ID.ToString();
		base.gameObject.transform.position = m_WinePos[m_SlotID];
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_3011);
		m_Ani = base.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndGrillWineMotion;
		m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
		// The input stuff's Image with underscores removed selects the _lv animation variants.
		string searchString = m_InputStuff.Image.Replace("_", string.Empty);
		Spine.Animation animation = m_Ani.Skeleton.Data.FindAnimation("2_play_lv" + searchString);
		// Example: a 2-second play animation and OperationTime 10 give 5, and MAKE then plays at
		// 1/5 speed so it lasts 10 seconds.
		m_TimeScale = (float)info.OperationTime / animation.duration;
		SetGrillWineMotion(GRILLWINE_MOTION.START);
		MyAssetBundle.ChangeShader(base.gameObject);
		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_3012");
	}

	private void SetGrillWineMotion(GRILLWINE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		string stuffLvString = m_InputStuff.Image.Replace("_", string.Empty);
		switch (m_CurMotion)
		{
		case GRILLWINE_MOTION.START:
		{
			// Each cycle clears the machine and makes the input again, so Output[0] is ready when
			// END finishes.
			m_MachineInfo.Clear();
			int time = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out time);
			m_Ani.timeScale = 1f;
			m_Ani.state.SetAnimation(0, "1_start_lv" + stuffLvString, false);
			break;
		}
		case GRILLWINE_MOTION.MAKE:
			m_Sound = Sound.Play(SND.GRILL_WINE_SND);
			m_Ani.timeScale = 1f / m_TimeScale;
			m_Ani.state.SetAnimation(0, "2_play_lv" + stuffLvString, false);
			break;
		case GRILLWINE_MOTION.END:
			m_Ani.timeScale = 1f;
			m_Ani.state.SetAnimation(0, "3_end_lv" + stuffLvString, false);
			break;
		case GRILLWINE_MOTION.COMPLETE:
			StopSound();
			m_Ani.timeScale = 1f;
			m_Ani.state.SetAnimation(0, "4_complete_lv" + stuffLvString, true);
			break;
		}
	}

	private void StopSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}

	public void PauseSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Pause();
		}
	}

	public void ResumeSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Resume();
		}
		else if (m_CurMotion == GRILLWINE_MOTION.MAKE)
		{
			m_Sound = Sound.Play(SND.GRILL_WINE_SND);
		}
	}

	private void EndGrillWineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case GRILLWINE_MOTION.START:
			SetGrillWineMotion(GRILLWINE_MOTION.MAKE);
			break;
		case GRILLWINE_MOTION.MAKE:
			SetGrillWineMotion(GRILLWINE_MOTION.END);
			break;
		case GRILLWINE_MOTION.END:
			// Goods are built from the first output of the make done at START.
			CreateGoods(m_MachineInfo.Output[0]);
			SetGrillWineMotion(GRILLWINE_MOTION.COMPLETE);
			break;
		}
	}

	/// <summary>
	/// Spawns the goods as a child at a fixed offset, sets it up as a Bowl, registers it with the
	/// shop object through SendMessage and listens for its result.
	/// </summary>
	private void CreateGoods(StuffInfo stuff)
	{
		GameObject gameObject = Object.Instantiate(m_GoodsPrefab);
		MyAssetBundle.ChangeShader(gameObject);
		gameObject.transform.parent = base.gameObject.transform;
		gameObject.transform.localPosition = new Vector3(-12.85748f, 82.06146f, -1f);
		Bowl bowl = gameObject.AddComponent<Bowl>();
		bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, gameObject.transform.position, new Vector3(1f, 1f, 1f), string.Empty);
		ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		MyCallBack myCallBack = gameObject.AddComponent<MyCallBack>();
		myCallBack.SetCallBack(DeleteGoods);
	}

	private void DeleteGoods(string str)
	{
		// Only success restarts the machine; other results leave it looping in COMPLETE.
		if (str.Equals("success"))
		{
			SetGrillWineMotion(GRILLWINE_MOTION.START);
		}
	}
}
