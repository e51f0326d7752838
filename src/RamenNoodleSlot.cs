/*
 * Runs one noodle-boiling slot. InputNoodle accepts a noodle only in WAIT and flies a sprite to
 * the slot with iTween; when it lands, the machine is loaded and START plays. Unlike the beer
 * machine, production length comes from a timer in Update. While the slot is in START or PLAY,
 * unpaused time adds up until it reaches the operation time, and then END plays. When END
 * completes, a Stuff product is spawned. The slot stays in COMPLETE until that product reports
 * "success" through DeleteProduct, which returns it to WAIT.
 */
using UnityEngine;
using System.Collections; 
using Spine; 
using Spine.Unity;

public class RamenNoodleSlot : MonoBehaviour
{
    private enum RAMEN_NOODLE_MOTION
    {
        NONE,       //none
        WAIT,       //대기
        START,      //생산 시작
        PLAY,       //생산중
        END,        //생산 종료
        COMPLETE    //생산 완료
    }

    /// <summary>
    /// Landing points for the flying noodle, indexed by slot id, so ids 0 to 3 are valid.
    /// </summary>
    Vector3[] m_StuffPos = new Vector3[4]{new Vector3(-527.2606f, -201.5106f, -170f),
                                         new Vector3(-392.8358f, -201.5106f, -170f),
                                         new Vector3(-478.9148f, -108.3565f, -170f),
                                         new Vector3(-350.8208f, -108.3565f, -170f)};
    
    private byte[] _maketime;
    /// <summary>
    /// Operation time in whole seconds, compared against the accumulated m_Time; both are stored
    /// only as MemEnc byte arrays.
    /// </summary>
    private int m_MakeTime
    {
        get {return MemEnc.GetInt(_maketime);}
        set { _maketime = MemEnc.SetInt(value);}
    }
    private byte[] _time;
    private float m_Time
    {
        get {return MemEnc.GetFloat(_time);}
        set { _time = MemEnc.SetFloat(value);}
    }
    private byte[] _oldtimescale;
    private float m_OldTimeScale
    {
        get {return MemEnc.GetFloat(_oldtimescale);}
        set { _oldtimescale = MemEnc.SetFloat(value);}
    }
    
    private SkeletonAnimation m_Ani;
    private RAMEN_NOODLE_MOTION m_CurMotion;
    private int m_SlotID;
    /// <summary>
    /// Only the entry at m_SlotID is used; a non-null entry means a noodle is still in flight and
    /// blocks further input.
    /// </summary>
    private GameObject[] m_StuffObj = new GameObject[4];//생선된 재료가 표시될 오브젝트
    public GameObject m_ProductObj;
    
    private MachineInfo     m_MachineInfo;
    private StuffInfo       m_InputStuff;

    Vector3 m_OrgScale = Vector3.zero;
    
    void Update ()
    {
        // Skipping the timer while paused or after game over keeps that time from counting toward
        // production.
        if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }    
        
        CheckNoodleSlotTimer();
    }
    
	// Use this for initialization
	public void InitNoodleSlot(MachineInfo info, int id)
	{
	    m_OrgScale = gameObject.transform.localScale;
	    m_MachineInfo = info;
	    
        m_CurMotion = RAMEN_NOODLE_MOTION.NONE;
	    m_SlotID = id;
	    
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndNoodleMotion;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_9003);
        
        // WAIT clears the machine info, so the slot starts empty.
        SetNoodleMotion(RAMEN_NOODLE_MOTION.WAIT);
        
        MyAssetBundle.ChangeShader(this.gameObject);
        
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_9004");
        m_Ani.skeleton.SetSkin("ramen_"+m_InputStuff.Lv);
	}

    private void CheckNoodleSlotTimer()
    {
        // Timing covers START as well as PLAY, so the start clip counts toward the operation time.
        // Example: with operation time 5, END begins on the first frame where the accumulated
        // delta reaches 5 seconds, whatever the clips are doing.
        if(m_CurMotion == RAMEN_NOODLE_MOTION.START || m_CurMotion == RAMEN_NOODLE_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;
            if(m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                SetNoodleMotion(RAMEN_NOODLE_MOTION.END);
            }
        }
    }
    
    private void SetNoodleMotion(RAMEN_NOODLE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        
        switch(m_CurMotion)
        {
        case RAMEN_NOODLE_MOTION.WAIT:
            m_Time = 0.0f;
            m_MachineInfo.Clear();
            // A looping clip; Complete fires on each loop, but EndNoodleMotion ignores WAIT.
            m_Ani.state.SetAnimation(0, "0_wait", true);
            break;
        case RAMEN_NOODLE_MOTION.START:
            Sound.Play(SND.RAMEN_MAIN_MOVE_SND);
            Sound.Play(SND.RAMEN_BOIL_SND);
            m_Ani.state.SetAnimation(0, "1_start", false);
            break;
        case RAMEN_NOODLE_MOTION.PLAY:
            // PLAY loops until the timer ends it; its completions are ignored too.
            m_Ani.state.SetAnimation(0, "2_play", true);
            break;
        case RAMEN_NOODLE_MOTION.END:
            m_Ani.state.SetAnimation(0, "3_end", false);
            break;
        case RAMEN_NOODLE_MOTION.COMPLETE:
            // No case handles COMPLETE, so the slot waits here for DeleteProduct.
            m_Ani.state.SetAnimation(0, "4_andwait", false);
            break;
        }        
    }
    
    private void EndNoodleMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
        case RAMEN_NOODLE_MOTION.START:
            SetNoodleMotion(RAMEN_NOODLE_MOTION.PLAY);
            break;
        case RAMEN_NOODLE_MOTION.END:
            CreateProduct();
            
            SetNoodleMotion(RAMEN_NOODLE_MOTION.COMPLETE);
            break;
        }
    }
    
    public bool InputNoodle()
    {
        // Both checks are needed: the state stays WAIT during the 0.2-second flight, so only the
        // non-null stuff object stops a second noodle from being accepted.
        if(m_CurMotion == RAMEN_NOODLE_MOTION.WAIT && m_StuffObj[m_SlotID] == null)
        {
            CreateNoodleStuff();
            return true;
        }
        return false;
    }
    
    private void CreateNoodleStuff()
    {
        GameObject src = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_9003");
        m_StuffObj[m_SlotID] = (GameObject)Instantiate(src);
        // Starts from a fixed point at scale 0.9; no parent is set, so the local position is also
        // the world position.
        m_StuffObj[m_SlotID].transform.localPosition = new Vector3(-442.385f, -428.8414f, -170f);
        m_StuffObj[m_SlotID].transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
        
        MyAssetBundle.ChangeShader(m_StuffObj[m_SlotID]);
        
        
        StuffInfo inputStuff = GameExtern.InputSutff(StuffItems.S_9003);
        
        string file = inputStuff.Image.Replace("_", string.Empty);
        // Built from the input stuff's image with underscores removed, e.g. image "x_1" gives
        // S_9003_x1_on.
        string spriteName = string.Format("S_9003_{0}_on", file);
        
        tk2dSprite spr = m_StuffObj[m_SlotID].GetComponent<tk2dSprite>();
        spr.SetSprite(spriteName);
        
        Hashtable ht = new Hashtable();
        ht.Add("x", m_StuffPos[m_SlotID].x);
        ht.Add("y", m_StuffPos[m_SlotID].y);
        ht.Add("time", 0.2f);
        ht.Add("easetype", iTween.EaseType.linear);
        // iTween calls DoneCreateNoodleStuff by name on this object after the 0.2-second linear
        // move, which hands control back once the flight ends.
        ht.Add("oncomplete", "DoneCreateNoodleStuff");
        ht.Add("oncompletetarget", this.gameObject);
        
        iTween.MoveTo(m_StuffObj[m_SlotID], ht);
    }
    
    private void DoneCreateNoodleStuff()
    {
        Destroy(m_StuffObj[m_SlotID]);
        m_StuffObj[m_SlotID] = null;
        
        int time = 0;
        // The machine is loaded only after the noodle lands, so Output[0] is filled before START
        // and the later END.
        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out time);
        SetNoodleMotion(RAMEN_NOODLE_MOTION.START);
    }

    GameObject m_GoodsPrefab;

    private void CreateProduct()
    {
        StuffInfo stuff = m_MachineInfo.Output[0];
        string file = stuff.ID.ToString();
        
        GameObject src = m_GoodsPrefab;
        m_ProductObj = (GameObject)Instantiate(src);
        MyAssetBundle.ChangeShader( m_ProductObj );
        
        m_ProductObj.transform.parent = gameObject.transform;
        
        Stuff stf = m_ProductObj.AddComponent<Stuff>();
        
        MyCallBack call = m_ProductObj.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteProduct);
        
        // Even slot ids face right and have their particle emitter moved to x 20; odd ids face
        // left.
        if(m_SlotID % 2 == 0)
        {
            stf.InitStuff(stuff, new Vector3(92.30591f, 69.29518f, 1f), "on", "right");
            EllipsoidParticleEmitter emitter = m_ProductObj.GetComponentInChildren<EllipsoidParticleEmitter>();
            Vector3 pos = emitter.transform.localPosition;
            pos.x = 20f;
            emitter.transform.localPosition = pos;
        }
        else
        {
            stf.InitStuff(stuff, new Vector3(90.84548f, 74.36264f, -1f), "on", "left");
        }
    }
    
    private void DeleteProduct(string str)
    {
        // Any result other than "success" leaves the slot in COMPLETE.
        if(str.Equals("success"))
        {
            SetNoodleMotion(RAMEN_NOODLE_MOTION.WAIT);
        }
    }
}
