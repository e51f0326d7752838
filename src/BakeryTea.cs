/*
 * Runs one bakery tea machine through a repeating cycle: a staggered startup delay, a timed wait,
 * then the start, play and end Spine animations, and finally a finished goods object that waits to
 * be taken. Update moves time forward only in the WAIT state, and only while the game is neither
 * paused nor over. Each later state begins when an animation's Complete event fires. The goods'
 * callback reporting "success" sends the machine back to WAIT. SetBakeryTeaMotion is the single
 * place where the state changes, and the sound and steam effects are created and removed along
 * with those states.
 */
using UnityEngine;

public class BakeryTea : MonoBehaviour {


    /// <summary>
    /// COMPLETE has no exit of its own; it lasts until the spawned goods report "success" through
    /// their callback.
    /// </summary>
    private enum BAKERY_TEA_MOTION
    {
        NONE = 0,
        DELAY,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE,
    };

    private Spine.Unity.SkeletonAnimation m_Ani;
    private BAKERY_TEA_MOTION m_CurMotion;
    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;

    /// <summary>
    /// Both values are kept as MemEnc byte arrays, so read and write them through the m_Time and
    /// m_MakeTime properties.
    /// </summary>
    private byte[] _time;
    private byte[] _maketime;

    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private GameObject m_CompleteGoods;
    private GameObject m_GoodsPrefab;
    private GameObject m_FxEffect;
    private int m_ID;


    /// <summary>
    /// Indexed by the id passed to InitBakeryTea, so only ids 0 to 2 are valid; any other id
    /// throws.
    /// </summary>
    private Vector3[] m_TeaPos =
    {
        
        new Vector3( 825f , -131f, -130f ), 
        new Vector3( 725f , -33f,  -128f ), 
        new Vector3( 629f , 48f,   -126f ) 
    };
    private Sound m_Sound;
    // Update is called once per frame
    void Update () 
    {
        if(GameManager.Instance.m_bPause
            ||GameManager.Instance.m_bGameOver)
            return;

       // Only the WAIT countdown runs per frame; the other states move on when an animation
       // completes.
       CheckBakeryTeaTimer();

	}

    public void Pause()
    {
        m_Ani.timeScale = 0;
    }

    public void Resume()
    {
        m_Ani.timeScale = 1;
    }

    /// <summary>
    /// The reference is cleared so that ResumeSound knows no sound exists.
    /// </summary>
    private void StopSound()
    {
        if (m_Sound  )
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound )
        {
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if( m_Sound  )
        {
            m_Sound.Resume();
        }
        else
        {
            // With no sound object, the loop is restarted only when the machine is in the PLAY
            // state.
            if( m_CurMotion == BAKERY_TEA_MOTION.PLAY )
            {
                m_Sound = Sound.Play( SND.BAKERY_TEA_SND , false , false);
            }
        }
    }
    /// <summary>
    /// For example, id 1 places the machine at (725, -33, -128) with a scale of 0.8, 0.8, 1.
    /// </summary>
    public void InitBakeryTea(MachineInfo info , int id)
    {
        m_MachineInfo = info;
        m_ID = id;    

        name = info.ID.ToString();
        transform.localPosition = m_TeaPos[id];
        transform.localScale = new Vector3(  0.9f- (0.1f * id), 0.9f - (0.1f * id) , 1f);

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_16020);

        int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16020.ToString()) ;
        // The skin name joins the operation level and the price level, so operation level 2 with
        // price level 3 gives "2_3".
        string strskin = string.Format( "{0}_{1}" , info.OperationLv, lv );

        m_Ani = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(strskin );
        // The handler is attached before the first animation plays, so every START, PLAY and END
        // completion is caught.
        m_Ani.state.Complete += EndBakeryTeaMotion;


        m_Time = 0f; 
        m_MakeTime = info.OperationTime ;

        SetBakeryTeaMotion(BAKERY_TEA_MOTION.DELAY);
        MyAssetBundle.ChangeShader(gameObject);

        // The prefab is loaded once here, and CreateGoods instantiates it again at the end of each
        // cycle.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "S_16021" );
     
    }
    
    private void DelayWaitMotion()
    {
        SetBakeryTeaMotion(BAKERY_TEA_MOTION.WAIT);
    }

    private void SetBakeryTeaMotion(BAKERY_TEA_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        int  opL = m_MachineInfo.OperationLv ;

        switch (m_CurMotion )
        {
            case BAKERY_TEA_MOTION.DELAY:
                // Staggers the machines: id 0 goes to WAIT at once, id 1 after 2 s and id 2 after
                // 4 s.
                Invoke("DelayWaitMotion", (float)( 2 * m_ID));
                break;
            case BAKERY_TEA_MOTION.WAIT:
                m_Time = 0f;
                
                // 시간으로 제조 요구
                m_MachineInfo.Clear();
                int i = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out i);
                // This looping wait animation fires Complete repeatedly, but EndBakeryTeaMotion
                // has no WAIT case, so those events are ignored.
                m_Ani.state.SetAnimation(0, "1_wait", true);
                CreateFxEffect(m_CurMotion);
                break;
            case BAKERY_TEA_MOTION.START:
                DeleteFxEffect();
                m_Ani.state.SetAnimation(0 , "2_start", false);
                break;
            case BAKERY_TEA_MOTION.PLAY:

                m_Sound = Sound.Play(SND.BAKERY_TEA_SND, false, false);
                Invoke("PourTea" , 0.05f);
                m_Ani.state.SetAnimation(0 , "3_play", false);
                break;
            case BAKERY_TEA_MOTION.END:
                StopSound();
                Invoke("DeleteFxEffect", 0.2f);
                m_Ani.state.SetAnimation(0, "4_end", false);

                break;
            case BAKERY_TEA_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "5_end wait", false);
                break;
        }
    }

    void PourTea()
    {
        CreateFxEffect(BAKERY_TEA_MOTION.PLAY);
    }


    /// <summary>
    /// Only START, PLAY and END advance the cycle; completions in any other state change nothing.
    /// </summary>
    private void EndBakeryTeaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
         {
            case BAKERY_TEA_MOTION.START:
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.PLAY);
                break;
            case BAKERY_TEA_MOTION.PLAY:
                // The goods are created from Output[0] before the switch to END.
                CreateGoods(m_MachineInfo.Output[0]);
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.END);
                break;
            case BAKERY_TEA_MOTION.END:
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.COMPLETE);
                break;
        }
         
    }

    private void CheckBakeryTeaTimer()
    {
        if (m_CurMotion == BAKERY_TEA_MOTION.WAIT)
        {
            m_Time += Time.deltaTime;
            // For example, an OperationTime of 5 starts brewing after 5 seconds of unpaused frames
            // have been added up.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0f;
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.START);
            }
        }
    }


    private void CreateGoods(StuffInfo stuff)
    {
        m_CompleteGoods = Instantiate(m_GoodsPrefab) as GameObject;
        
        m_CompleteGoods.transform.parent = gameObject.transform;
        m_CompleteGoods.transform.localPosition = new Vector3(-300.1895f, - 38.53859f, -1f);
        // Copying the scale makes the goods match the machine's size for its id.
        m_CompleteGoods.transform.localScale = gameObject.transform.localScale;
        MyAssetBundle.ChangeShader(m_CompleteGoods);
        Bowl bowl = m_CompleteGoods.AddComponent<Bowl>();
        bowl.InitBowl(stuff, TABLE_TYPE.NONE , 0 , m_CompleteGoods.transform.position , new Vector3(1f, 1f, 1f), string.Empty);
        // Registers the bowl with the shop's bowl list.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl) ;
        MyCallBack call = m_CompleteGoods.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteGoods);
    }

    private void DeleteGoods(string str)
    {
        // Any other string leaves the machine in COMPLETE.
        if (str.Equals("success"))
        {
            SetBakeryTeaMotion(BAKERY_TEA_MOTION.WAIT);
        }
    }
    private void CreateFxEffect(BAKERY_TEA_MOTION motion)
    {
		// Any earlier effect is destroyed first, so at most one effect belongs to this machine.
		if( m_FxEffect ){
			Destroy(m_FxEffect);
		}
        if (motion == BAKERY_TEA_MOTION.WAIT)
        {
            
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            // Operation level 4 places the wait steam at a different x offset from all other
            // levels.
            if (m_MachineInfo.OperationLv == 4)
            {
                m_FxEffect.transform.localPosition = new Vector3(-67f, -28f, gameObject.transform.localPosition.z - 1f);
            }
            else
            {
                m_FxEffect.transform.localPosition = new Vector3(-101f, -28f, gameObject.transform.localPosition.z - 1f);
            }
        }
        else
        {
           
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam2")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(-314f, -12f, gameObject.transform.localPosition.z - 1f);
        }
    }

    private void DeleteFxEffect()
    {
		if( m_FxEffect ){
			Destroy(m_FxEffect);
		}
    }
}
