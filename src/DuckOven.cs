/*
 * Runs a duck oven that turns one input ingredient into bowls of finished goods through a timed
 * Spine animation cycle. A click in WAIT loads the ingredient into the MachineInfo and plays the
 * START animation. When START completes, the Spine Complete callback moves the oven to COOK_1.
 * Update then advances it through COOK_1, COOK_2 and COMPLETE, one m_MakeTime each. At the end of
 * COMPLETE it places goods on free tables and returns to WAIT, which clears the machine for the
 * next click.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class DuckOven : MonoBehaviour
{
    private enum DUCKOVEN_MOTION
    {
        NONE,
        WAIT,	    //대기
        START,	    //오븐 작동 시작
		COOK_1,
		COOK_2,
        COMPLETE,   //오븐 기물 만듬
    };

	private SkeletonAnimation m_Ani;
	private DUCKOVEN_MOTION m_CurMotion;

	/// <summary>
	/// The value is kept as a byte array through MemEnc, so every read and write goes through the
	/// property below.
	/// </summary>
	byte[] _time; //요리 만드는 시간 타이머
	float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}

	byte[] _maketime; //요리 만드는 시간
	float m_MakeTime
	{
		get { return MemEnc.GetFloat(_maketime); }
		set { _maketime = MemEnc.SetFloat(value); }
	}

    private MachineInfo m_MachineInfo;
	private StuffInfo m_InputStuff;
	private GameObject m_GoodsPrefab;

    void Update()
    {
        // Stopping here also freezes m_Time, so a pause does not count toward cooking.
        if (GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true) return;

        CheckDuckOvenTimer();
    }

    public void InitDuckOven(MachineInfo info)
    {
        m_MachineInfo = info;
        this.gameObject.name = info.ID.ToString();
        // The oven has a single fixed place in the scene, unlike the woks, which take positions
        // from WokManager.
        this.gameObject.transform.position = new Vector3(-693.6f, -574.8f, -130f);
		m_Time = 0;
        // Cooking is split into three equal timed stages (COOK_1, COOK_2, COMPLETE). For example,
        // OperationTime 30 gives 10 seconds per stage.
        m_MakeTime = info.OperationTime / 3f; //구이니까 나누기3하기
		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Spine raises Complete at the end of every loop of a looping animation as well.
		// EndDuckOvenMotion ignores every state except START, so the looping stages do not advance
		// on their own.
		m_Ani.state.Complete += EndDuckOvenMotion;        
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_6017); //닭
        SetDuckOvenMotion(DUCKOVEN_MOTION.WAIT);     
        MyAssetBundle.ChangeShader(this.gameObject);
        // The goods prefab is loaded once here and reused by every CreateGoods call.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_6018.ToString());
    }

    private void SetDuckOvenMotion(DUCKOVEN_MOTION motion)
    {
		// The pose is reset before every switch so that bones keyed by the previous animation do
		// not carry over into the new one.
		m_Ani.skeleton.SetToSetupPose(); //스파인 초기화
		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case DUCKOVEN_MOTION.WAIT:
                {
                    m_Time = 0;
                    // The machine's inputs are cleared on entering WAIT, so the next click starts
                    // from an empty machine.
                    m_MachineInfo.Clear();
                    m_Ani.state.SetAnimation(0, "0_wait", true);
                }
				break;

			case DUCKOVEN_MOTION.START:
                {
                    Sound.Play(SND.CHINESE_STOVE_SND);
                    // START is the only non-looping motion, so its Complete event is what moves
                    // the oven on to COOK_1.
                    m_Ani.state.SetAnimation(0, "1_start", false);
                }
                break;

            case DUCKOVEN_MOTION.COOK_1:
                {                  
                    m_Ani.state.SetAnimation(0, "2_play_1nd", true);  
                }
                break;

            case DUCKOVEN_MOTION.COOK_2:
                {
                    m_Ani.state.SetAnimation(0, "2_play_2nd", true);
                }
                break;
            case DUCKOVEN_MOTION.COMPLETE:
                {
                    m_Ani.state.SetAnimation(0, "2_play_3nd", true);  
                }
                break;
        }
    }

    private void EndDuckOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
            case DUCKOVEN_MOTION.START:
                SetDuckOvenMotion(DUCKOVEN_MOTION.COOK_1);
                break;
        }
    }

    private void CheckDuckOvenTimer()
    {
		switch (m_CurMotion)
		{
			case DUCKOVEN_MOTION.COOK_1:
				{
					// m_Time is reset to 0 at each stage change, so each stage waits a full
					// m_MakeTime.
					m_Time += Time.deltaTime;

					if (m_Time >= m_MakeTime)
					{
						m_Time = 0f;
						SetDuckOvenMotion(DUCKOVEN_MOTION.COOK_2);
					}
				}
				break;

            case DUCKOVEN_MOTION.COOK_2:
                {
					m_Time += Time.deltaTime;

					if (m_Time >= m_MakeTime)
					{
						m_Time = 0f;
						SetDuckOvenMotion(DUCKOVEN_MOTION.COMPLETE);
					}
                }
                break;

            case DUCKOVEN_MOTION.COMPLETE:
				{
					m_Time += Time.deltaTime;

					if (m_Time >= m_MakeTime)
					{
						m_Time = 0f;
						CreateGoods();
                        SetDuckOvenMotion(DUCKOVEN_MOTION.WAIT);
                    }
                }
                break;
        }
    }

    public void ClickDuckOven()
    {
        // The tutorial gate comes first. While it refuses this object's name, the click does
        // nothing.
        if (TutorialManager.Instance.IsButtonDown(this.gameObject.name) == false) return;

		// Clicks during START or any cooking stage are ignored, so one batch runs at a time.
		if (m_CurMotion == DUCKOVEN_MOTION.WAIT)
		{
            // Making reports its time through the out parameter. The oven ignores it, because its
            // timing comes from m_MakeTime.
            int time = 0;

            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out time);

			SetDuckOvenMotion(DUCKOVEN_MOTION.START);
		}
    }

    private void CreateGoods()
    {
		// One bowl is made per machine slot. Each one needs its own empty SECOND table.
		for (int i = 0; i < m_MachineInfo.SlotCount; i++)
		{
			int empty = -1;
			empty = ThemeManager.Instance.m_ChineseShop.GetEmptyTableIndex(TABLE_TYPE.SECOND); //빈 자리찾기
			// With no free table, that slot's portion is not created. The loop still tries the
			// remaining slots.
			if (empty == -1)
				continue;

			var obj = GameObject.Instantiate(m_GoodsPrefab);
            MyAssetBundle.ChangeShader(obj);
			Vector3 pos = ThemeManager.Instance.m_ChineseShop.GetTablePos(TABLE_TYPE.SECOND, empty);
			Bowl comp = obj.AddComponent<Bowl>();
			comp.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, empty, pos, ThemeManager.Instance.m_ChineseShop.GetTableScale(TABLE_TYPE.SECOND, empty), string.Empty);
			// The new bowl is passed to m_ObjShop by message name, so AddBowlList must exist on
			// that object under exactly this name.
			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", comp);
        }
    }
}
