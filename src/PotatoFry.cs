/*
 * Runs a potato fryer that a click starts when it is idle. After the START clip completes, two
 * timed cooking phases follow, each half the operation time. Fries are then placed on free
 * third-type tables and the fryer returns to WAIT. Each placed item gets a callback that frees its
 * own table when it is taken successfully.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class PotatoFry : MonoBehaviour
{
	enum POTATO_FRY_MOTION
	{
		NONE = 0,
		WAIT,
		START,
		COOK_1,
		COMPLETE,
	};

	private SkeletonAnimation m_Ani;
	private POTATO_FRY_MOTION m_CurMotion;
	/// <summary>
	/// Length of each of the two cooking phases.
	/// </summary>
	private float m_MakeTime
	{
		get { return MemEnc.GetFloat(_maketime); }
		set { _maketime = MemEnc.SetFloat(value); }
	}
	byte[] _maketime;
	private float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}
	byte[] _time;

	private MachineInfo m_MachineInfo = null;
	private StuffInfo m_InputStuff;
	private GameObject m_StuffPrefab;
	private Stuff m_Stuff;
	
	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		CheckPotatoFryTimer();
	}
	public void InitPotatoFry(MachineInfo info)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3(376, -407, -100);
		m_Time = 0;
		// Halved because COOK_1 and COMPLETE each wait this long: an operation time of 10 gives 5
		// s per phase, 10 s in all.
		m_MakeTime = info.OperationTime/2f;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompletePotatoFryMotion);

		int priceLv = ModelManager.Instance.GetItemData().GetPriceLv("S_8007");
		m_Ani.skeleton.SetSkin(priceLv.ToString());

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_8007);
		SetPotatoFryMotion(POTATO_FRY_MOTION.WAIT);

		MyAssetBundle.ChangeShader(gameObject);
		
		m_StuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_8008");

	}
	/// <summary>
	/// WAIT replaces the track and clears the machine; the other motions queue their clip after the
	/// current one with AddAnimation and no delay.
	/// </summary>
	private void SetPotatoFryMotion(POTATO_FRY_MOTION motion)
	{
		m_CurMotion = motion;
		int lv = m_MachineInfo.OperationLv;
		switch(m_CurMotion)
		{
		case POTATO_FRY_MOTION.WAIT:
			m_Time = 0;
			m_Ani.skeleton.SetToSetupPose();
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation(0, "0_wait_lv"+lv, false);
			break;	
		case POTATO_FRY_MOTION.START:
			Sound.Play(SND.TACO_POTATO_MAKE_SND);	
			m_Ani.state.AddAnimation(0, "1_start_lv"+lv, false, 0f);
			break;
		case POTATO_FRY_MOTION.COOK_1:
			m_Ani.state.AddAnimation(0, "2_play_1nd_lv"+lv, true, 0f);
			break;
		case POTATO_FRY_MOTION.COMPLETE:
			m_Ani.state.AddAnimation(0, "2_play_2nd_lv"+lv, true, 0f);
			break;
		}
	}

	/// <summary>
	/// Only START's completion changes the state; the looping cooking clips are moved on by the
	/// timer.
	/// </summary>
	private void CompletePotatoFryMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case POTATO_FRY_MOTION.START:
			SetPotatoFryMotion(POTATO_FRY_MOTION.COOK_1);
			break;
		}
	}
	private void CheckPotatoFryTimer()
	{
		switch(m_CurMotion)
		{
		// m_Time is reset between phases so each phase measures its own m_MakeTime.
		case POTATO_FRY_MOTION.COOK_1:
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0;
				SetPotatoFryMotion(POTATO_FRY_MOTION.COMPLETE);
			}
			break;
		case POTATO_FRY_MOTION.COMPLETE:
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0;
				// Fries are created before WAIT, since WAIT clears the machine whose output
				// CreateStuff reads.
				CreateStuff();	
				SetPotatoFryMotion(POTATO_FRY_MOTION.WAIT);
			}
			break;
		}
	}

	public void ClickPotatoFry()
	{
		if(!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;
		
		// Clicks during cooking are ignored; only WAIT starts a batch.
		if (m_CurMotion == POTATO_FRY_MOTION.WAIT)
		{
			int makeTime;
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out makeTime);
			SetPotatoFryMotion(POTATO_FRY_MOTION.START);
		}
	}

	void CreateStuff()
	{
		Sound.Play(SND.TACO_POTATO_ALARM_SND);

		// One item per slot, skipping a slot when no third-type table is empty.
		for(int i=0; i<m_MachineInfo.SlotCount; i++)
		{
			int index = -1;
			index = ThemeManager.Instance.m_MexicanShop.GetEmptyTableIndex(TABLE_TYPE.THIRD);
			if(index == -1)
			{
				continue;
			}
			GameObject item = GameObject.Instantiate(m_StuffPrefab) as GameObject;
			MyAssetBundle.ChangeShader(item);
			StuffInfo info = m_MachineInfo.Output[0];
			MyCallBack c = item.AddComponent<MyCallBack>();
			// The callback is chosen by table index so a taken item frees its own table; indices
			// outside 0 to 2 get no callback.
			switch(index)
			{
			case 0:
				c.SetCallBack(DeleteStuff_0);
				break;
			case 1:
				c.SetCallBack(DeleteStuff_1);
				break;
			case 2:
				c.SetCallBack(DeleteStuff_2);
				break;
			}
			
			m_Stuff = item.AddComponent<Stuff>();

			Vector3 pos = ThemeManager.Instance.m_MexicanShop.GetTablePos(TABLE_TYPE.THIRD, index);
			
			m_Stuff.InitStuff(info, pos, "on", "on");
		}
	}
	/// <summary>
	/// Frees table 0 only on a successful take; DeleteStuff_1 and DeleteStuff_2 do the same for
	/// tables 1 and 2.
	/// </summary>
	void DeleteStuff_0(string str)
	{
		if(str.Equals("success"))
		{
			ThemeManager.Instance.m_MexicanShop.EmptyPotatoTable(0);
		}
	}
	
	void DeleteStuff_1(string str)
	{
		if(str.Equals("success"))
		{
			ThemeManager.Instance.m_MexicanShop.EmptyPotatoTable(1);
		}
	}
	
	void DeleteStuff_2(string str)
	{
		if(str.Equals("success"))
		{
			ThemeManager.Instance.m_MexicanShop.EmptyPotatoTable(2);
		}
	}
}
