/*
 * Runs a single stew machine fed by clicks. A click in WAIT adds the fixed input stuff to
 * MachineInfo and starts a cook, START's completion switches to PLAY, and Update counts PLAY time
 * up to the operation time. When that time is reached, CreateGoods places up to one bowl per slot
 * on free SECOND tables and the machine returns to WAIT. The animation names are chosen by the
 * machine's slot level.
 */
using UnityEngine;

using Spine.Unity;

public class SeaFoodStew : MonoBehaviour
{
	SkeletonAnimation						m_Ani;

	SEAFOOD_STEW_MOTION						m_CurMotion;
	enum SEAFOOD_STEW_MOTION
	{
		NONE = 0,
		WAIT,
		START,
		PLAY,
	}

	byte[]									_maketime;
	/// <summary>
	/// PLAY duration in whole seconds, against which the float timer is compared.
	/// </summary>
	int										m_MakeTime
	{
		get{ return MemEnc.GetInt(_maketime); }
		set{ _maketime = MemEnc.SetInt(value); }
	}
	byte[]									_time;
	float 									m_Time
	{
		get{ return MemEnc.GetFloat(_time); }
		set{ _time = MemEnc.SetFloat(value); }
	}

	MachineInfo								m_MachineInfo;

	StuffInfo								m_InputStuff;


	GameObject								m_GoodsPrefab;

	////////////////////////////////////////////////////////////////
	// Mono Function
	////////////////////////////////////////////////////////////////
	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
		{
			return;
		}
		
		CheckSeaFoodStewTimer();
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Init
	////////////////////////////////////////////////////////////////
	public void InitSeaFoodStew(MachineInfo info)
	{
		m_MachineInfo = info;

		gameObject.name = info.ID.ToString();
		// The stew always sits at this fixed world position.
		gameObject.transform.position = new Vector3(-537.0f, -453.0f, -90.0f);

		m_Time = 0.0f;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndSeaFoodStewMotion;

		// OperationLv 2, for example, selects skin "range2".
		m_Ani.skeleton.SetSkin("range" + info.OperationLv);

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_14023);

		SetSeaFoodStewMotion(SEAFOOD_STEW_MOTION.WAIT);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_14024.ToString());
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Set
	////////////////////////////////////////////////////////////////
	void SetSeaFoodStewMotion(SEAFOOD_STEW_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.state.ClearTrack(0);
		// Animation names carry the slot level, so SlotLv 2 plays "1_wait_lv2".
		int lv = m_MachineInfo.SlotLv;
		switch (m_CurMotion)
		{
		case SEAFOOD_STEW_MOTION.WAIT:
			m_Time = 0.0f;
			m_Ani.skeleton.SetToSetupPose();
			// Entering WAIT zeroes the timer and clears MachineInfo before the next batch.
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation(0, "1_wait_lv" + lv, true);
			break;
		case SEAFOOD_STEW_MOTION.START:
			Sound.Play(SND.SEAFOOD_STEW_BOIL_SND, false, false);
			m_Ani.state.SetAnimation(0, "2_start_lv" + lv, false);
			break;
		case SEAFOOD_STEW_MOTION.PLAY:
			m_Ani.state.SetAnimation(0, "3_play_lv" + lv, true);
			break;
		}
	}
	void EndSeaFoodStewMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case SEAFOOD_STEW_MOTION.START:
			SetSeaFoodStewMotion(SEAFOOD_STEW_MOTION.PLAY);
			break;
		}
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Timer
	////////////////////////////////////////////////////////////////
	void CheckSeaFoodStewTimer()
	{
		if (m_CurMotion == SEAFOOD_STEW_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if (m_Time >= m_MakeTime)
			{
				// Goods are created before the switch to WAIT, so Output[0] is read before WAIT
				// calls Clear.
				CreateGoods();
				m_Time = 0.0f;
				SetSeaFoodStewMotion(SEAFOOD_STEW_MOTION.WAIT);
			}
		}
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Click
	////////////////////////////////////////////////////////////////
	public void ClickSeaFoodStewPot()
	{
		// 버튼 Down이 활성화 되어있지 않으면 다른 행동 취하지 않음.
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
		{
			return;
		}
		// Only WAIT reacts; clicks during START or PLAY are ignored.
		switch (m_CurMotion)
		{
		case SEAFOOD_STEW_MOTION.WAIT:
			int makeTime = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out makeTime);
			SetSeaFoodStewMotion(SEAFOOD_STEW_MOTION.START);
			break;
		}
	}
	////////////////////////////////////////////////////////////////

	void CreateGoods()
	{
		for (int i=0; i<m_MachineInfo.SlotCount; i++)
		{
			int area = -1;
			area = ThemeManager.Instance.m_SeaFoodShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
			// When no SECOND table is free, that iteration is skipped and no bowl is made for it.
			if (area == -1)
			{
				continue;
			}
			
			GameObject obj = Instantiate(m_GoodsPrefab) as GameObject;
			MyAssetBundle.ChangeShader(obj);
			Vector3 pos = ThemeManager.Instance.m_SeaFoodShop.GetTablePos(TABLE_TYPE.SECOND, area);
			Bowl bowl = obj.AddComponent<Bowl>();
			bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, area, pos, ThemeManager.Instance.m_SeaFoodShop.GetTableScale(TABLE_TYPE.SECOND, area), string.Empty);
			
			// Each bowl is registered with the object shop by sending the AddBowlList message.
			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
