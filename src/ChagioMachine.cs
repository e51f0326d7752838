/*
 * Runs a single production machine as a small state machine driven by Spine animation callbacks
 * and a frame timer. A click while open and waiting feeds the configured input into MachineInfo
 * and plays START. START's completion moves to PLAY, and Update adds up time in PLAY until it
 * reaches the machine's operation time. END then plays, and its completion places bowls on free
 * third-row tables and returns to WAIT. ROCK is the closed state, and nothing here leaves it.
 */
using UnityEngine;

public class ChagioMachine : MonoBehaviour
{
	enum CHAGIO_MOTION
	{
		NONE = 0,
		WAIT,
		START,
		PLAY,
		END,
		ROCK
	}

	/// <summary>
	/// The make time and elapsed time are held only as MemEnc byte arrays, so every read and write
	/// of the properties below converts through MemEnc.
	/// </summary>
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

	private MachineInfo m_MachineInfo;
	Spine.Unity.SkeletonAnimation m_Ani;
	CHAGIO_MOTION m_CurMotion = CHAGIO_MOTION.NONE;

	bool m_Open = false;

	void Update()
	{
		// Returning early freezes the PLAY timer while paused or after game over, so production
		// time counts only active play.
		if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		CheckChagioMachineTimer();
	}
	
	void CheckChagioMachineTimer()
	{
		if(m_CurMotion == CHAGIO_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			// With an operation time of 5, about 5 seconds of unpaused PLAY frames build up before
			// END starts; the comparison is against an int, so fractional make times can't be set.
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0;
				SetChagioMachineMotion(CHAGIO_MOTION.END);
			}
		}
	}
	
	/// <summary>
	/// Closed, display-only setup: m_MachineInfo stays null, so animation names fall back to level
	/// 1, and m_Open stays false, so clicks are ignored.
	/// </summary>
	public void InitChagioMachine()
	{
		gameObject.name = "ChagioMachine";
		gameObject.transform.position = new Vector3(793.2f, -421, -120);
		
		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteChagioMachineMotion);
		
		m_Ani.skeleton.SetSkin("lv1");
		SetChagioMachineMotion(CHAGIO_MOTION.ROCK);

		MyAssetBundle.ChangeShader(gameObject);
	}

	public void InitChagioMachine(MachineInfo info, bool open)
	{
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_15018);
		m_Open = open;

		gameObject.name = "ChagioMachine";
		gameObject.transform.position = new Vector3(889, -440, -120);

		m_MachineInfo = info;

		m_Time = 0;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		int level = 1;
		// If the price level lookup throws, the skin stays at "lv1".
		try
		{
			level = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_15018.ToString());
        }
		catch
		{
		}
		
		// Must be registered before any motion is set, since START and END advance only through
		// this completion callback.
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteChagioMachineMotion);
		
		m_Ani.skeleton.SetSkin("lv"+level);
		if(m_Open)
			SetChagioMachineMotion(CHAGIO_MOTION.WAIT);
		else
			SetChagioMachineMotion(CHAGIO_MOTION.ROCK);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_15004");
		
	}
	
	void SetChagioMachineMotion(CHAGIO_MOTION motion)
	{
		// Each motion replaces whatever is running on track 0.
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;

        var level = 0;
        // The skin follows the price level, but animation names follow the machine's operation
        // level, e.g. OperationLv 3 plays "4_play2_lv3" in PLAY.
        if (m_MachineInfo == null)
        {
            level = 1;
        }
        else
        {
            level = m_MachineInfo.OperationLv;
        }
        switch (m_CurMotion)
		{
			case CHAGIO_MOTION.WAIT:
				m_Time = 0;

				m_Ani.skeleton.SetToSetupPose();	
				m_Ani.state.SetAnimation (0, "1_wait_lv"+level, true);				
				break;	
			case CHAGIO_MOTION.START:
				m_Ani.state.SetAnimation (0, "2_start_lv"+level, false);
				break;
			case CHAGIO_MOTION.PLAY:
				Sound.Play(SND.VIET_CHAGIO_SND, false, false);				
				m_Ani.state.SetAnimation (0, "4_play2_lv"+level, true);
				break;	
			case CHAGIO_MOTION.END:
				m_Ani.state.SetAnimation (0, "5_end_lv"+level, true);
				break;	
			case CHAGIO_MOTION.ROCK:
				m_Ani.state.SetAnimation (0, "6_closed_lv"+level, true);
				break;	
		}
	}	
	
	void CompleteChagioMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{		
		// Only START and END lead anywhere; completions in WAIT, PLAY and ROCK are ignored, and
		// because END loops, its first completion is what triggers the bowls.
		switch (m_CurMotion) 
		{
			case CHAGIO_MOTION.START:
				SetChagioMachineMotion (CHAGIO_MOTION.PLAY);
				break;
			case CHAGIO_MOTION.END:
				CreateGoods();	
				SetChagioMachineMotion (CHAGIO_MOTION.WAIT);
				break;
		}
	}

	StuffInfo m_InputStuff;

	GameObject m_GoodsPrefab;

	public void ClickChagioMachine()
	{
		if(m_Open && m_CurMotion == CHAGIO_MOTION.WAIT)
		{
			int remainMakeCount = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			// The remaining count from Making isn't used, and START is entered whatever Making
			// returns.
			m_MachineInfo.Making(out remainMakeCount);

			SetChagioMachineMotion(CHAGIO_MOTION.START);
		}
	}
	
	void CreateGoods()
	{
		// One attempt per slot, each asking for an empty third-row table index; a result of -1
		// skips that slot's bowl, and every bowl uses the first output.
		for(int i=0; i<m_MachineInfo.SlotCount; i++)
		{
			int idx = -1;
			idx = ThemeManager.Instance.m_VietnamShop.GetEmptyTableIndex(TABLE_TYPE.THIRD);
			if(idx == -1)
				continue;
						
			Vector3 pos = ThemeManager.Instance.m_VietnamShop.GetTablePos(TABLE_TYPE.THIRD, idx);
			Vector3 scale = ThemeManager.Instance.m_VietnamShop.GetTableScale(TABLE_TYPE.THIRD, idx);
			CreateBowl(m_MachineInfo.Output[0], idx, pos, scale);
		}
	}

	void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
	{		
		GameObject howl = (GameObject)Instantiate(m_GoodsPrefab);
		MyAssetBundle.ChangeShader(howl);
		howl.transform.localPosition = pos;
		
		Bowl bowl = howl.AddComponent<Bowl>();	
		bowl.InitBowl("B_15004", TABLE_TYPE.THIRD, table_id, howl.transform.position, scale, GoodsType.Combine);
		
		bowl.AddStuff(stuff);
		
		int level = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_15018.ToString());
		
		// Child sprites whose name contains the bowl ID are switched to the "<ID>_<price level>"
		// image, e.g. price level 2 gives "<ID>_2".
		tk2dSprite[] sprites = howl.GetComponentsInChildren<tk2dSprite>();
		for(int i=0; i<sprites.Length; i++)
		{
			if(sprites[i].name.Contains(bowl.m_ID.ToString()))
			{
				string imagename = bowl.m_ID.ToString()+"_"+level;
				sprites[i].SetSprite(imagename);
			}
		}
		
		// The bowl is registered with the shop through Unity SendMessage on the method name
		// "AddBowlList".
		ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);		
	}
}
