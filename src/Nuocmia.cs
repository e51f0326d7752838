/*
 * Drives a second production machine whose whole cycle is timer-based. A click while open and
 * waiting adds the fixed input to MachineInfo and enters PLAY, and Update adds up time in PLAY.
 * Once the operation time is reached, it places bowls on empty fourth-row tables and returns to
 * WAIT, which clears the MachineInfo. LOCK is the closed display; the parameterless init sets only
 * that state and assigns no MachineInfo.
 */
using UnityEngine;

public class Nuocmia : MonoBehaviour
{
	enum NUOCMIA_MOTION
	{
		NONE = 0,
		WAIT,
		PLAY,
		LOCK
	}

	Spine.Unity.SkeletonAnimation m_Ani;
	NUOCMIA_MOTION m_CurMotion;

	private byte[] _maketime;
	private int m_MakeTime
	{
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt(value); }
	}
	private byte[] _time;
	private float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}	

	MachineInfo m_MachineInfo;
	StuffInfo m_InputStuff;

	GameObject m_GoodsPrefab;

	bool m_Open = false;

	void Update()
	{
		if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return ;

		CheckNuocmiaTimer();
	}

	public void Pause()
	{
		// Resume always restores a time scale of 1, not any earlier value.
		m_Ani.timeScale = 0;
	}
	public void Resume()
	{
		m_Ani.timeScale = 1;
	}

	public void InitNuocmia()
	{
		// This path has no MachineInfo, so it must only use LOCK; entering WAIT calls Clear on it.
		gameObject.name = "NotOpenNuocmia";
		gameObject.transform.position = new Vector3(-820,-396,-109);

		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndNuocmiaMotion);

		m_Ani.skeleton.SetSkin("lv1");
		SetNuocmiaMotion(NUOCMIA_MOTION.LOCK);

		MyAssetBundle.ChangeShader(gameObject);
	}

	public void InitNuocmia(MachineInfo info, bool open)
	{
		m_Open = open;
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3(-830,-396,-109);

		m_Time = 0;
		m_MakeTime = info.OperationTime;
		
		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndNuocmiaMotion);
		
		// The skin comes from the operation level, while the animation names here carry no level.
		m_Ani.skeleton.SetSkin("lv"+info.OperationLv);
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_15021);

		if(m_Open)
			SetNuocmiaMotion(NUOCMIA_MOTION.WAIT);
		else
			SetNuocmiaMotion(NUOCMIA_MOTION.LOCK);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_15022.ToString());
	}

	void SetNuocmiaMotion(NUOCMIA_MOTION motion) 
	{	
		m_CurMotion = motion;
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();
		
		switch (m_CurMotion) 
		{
			case NUOCMIA_MOTION.WAIT:
				m_Time = 0;
				// Entering WAIT empties the machine's stored input before the next click adds one.
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation (0, "1_wait", true);				
				break;
			case NUOCMIA_MOTION.PLAY:
				Sound.Play(SND.VIET_DRINK_SND, false, false);	
				m_Ani.state.SetAnimation (0, "2_play", false);
				break;	
			case NUOCMIA_MOTION.LOCK:
				m_Ani.state.SetAnimation (0, "0_closed", true);
				break;	
		}
	}

	void EndNuocmiaMotion(Spine.AnimationState state, int trackIndex, int loopcnt) 
	{
		// "2_play" doesn't loop, so each completion re-enters PLAY, which restarts both the
		// animation and the sound; this repeats until the timer switches to WAIT.
		if(m_CurMotion == NUOCMIA_MOTION.PLAY)
			SetNuocmiaMotion(NUOCMIA_MOTION.PLAY);
	}
	
	void CheckNuocmiaTimer()
	{
		if(m_CurMotion == NUOCMIA_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if(m_Time >= m_MakeTime)
			{
				// Goods are created before switching to WAIT, whose entry calls Clear on
				// MachineInfo.
				CreateGoods();
				
				m_Time = 0;
				SetNuocmiaMotion(NUOCMIA_MOTION.WAIT);	
			}
		}
	}

	public void ClickNuocmia()
	{
		if(m_Open && m_CurMotion == NUOCMIA_MOTION.WAIT)
		{
			int remainMakeCount = 0;
			m_MachineInfo.AddStuff(m_InputStuff);

			m_MachineInfo.Making(out remainMakeCount);
			SetNuocmiaMotion(NUOCMIA_MOTION.PLAY);
		}
	}

	void CreateGoods()
	{
		// One attempt per slot, each asking for an empty fourth-row table; a result of -1 skips
		// that attempt, and nothing is kept for later.
		for(int i=0; i<m_MachineInfo.SlotCount; i++)
		{
			int idx = -1;
			idx = ThemeManager.Instance.m_VietnamShop.GetEmptyTableIndex(TABLE_TYPE.FOURTH);
			if(idx == -1)
				continue;
			
			GameObject bowlObj = (GameObject)Instantiate(m_GoodsPrefab);
			MyAssetBundle.ChangeShader(bowlObj);
			Vector3 pos = ThemeManager.Instance.m_VietnamShop.GetTablePos(TABLE_TYPE.FOURTH, idx);
			Bowl sc = bowlObj.AddComponent<Bowl>();
			// This InitBowl overload takes the output StuffInfo itself and an empty string as its
			// last argument.
			sc.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.FOURTH, idx, pos, ThemeManager.Instance.m_VietnamShop.GetTableScale(TABLE_TYPE.FOURTH, idx), string.Empty);			
			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", sc);
		}
	}	
}
