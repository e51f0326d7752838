/*
 * Runs one draft-beer machine slot as a chain of Spine clips on track 0. InitRamenBeer places and
 * scales the object for its slot, picks the skin, works out a playback speed and enters WAIT. Each
 * time a clip completes, EndRamenBeerMotion moves WAIT to START to PLAY to END. At END it spawns a
 * Bowl from the machine's output and then idles in COMPLETE. The cycle only starts again when the
 * spawned goods report "success" through DeleteGoods. m_CurMotion is the state shared by the
 * completion handler and SetRamenBeerMotion.
 */
using UnityEngine;
using Spine; 
using Spine.Unity;

public class RamenBeer : MonoBehaviour
{
    //1. 비어있음
    //2. 재료 생산중
    private enum RAMENBEER_MOTION
    { 
        NONE,
        WAIT,      //비어 있음
        START,     //시작
        PLAY,      //플레이
        END,       //종료
        COMPLETE,  //생산완료
    }
    
    private int m_SlotID;
    /// <summary>
    /// One world position per slot; InitRamenBeer indexes this by slot id, so only slots 0 to 2 are
    /// valid.
    /// </summary>
    Vector3[] m_BeerPos = new Vector3[3]{new Vector3( -836.0f, -239.0f, -160.0f),
                                         new Vector3( -726.0f, -134.0f, -150.0f),
                                         new Vector3( -627.0f,  -41.0f, -140.0f)};
    
    private byte[] _timescale;
    /// <summary>
    /// Held only as the byte array from MemEnc.SetFloat and read back through MemEnc.GetFloat; it
    /// holds the ratio of operation time to the PLAY clip's length.
    /// </summary>
    private float m_TimeScale
    {
        get {return MemEnc.GetFloat(_timescale);}
        set { _timescale = MemEnc.SetFloat(value);}
    }
    private byte[] _oldtimescale;
    private float m_OldTimeScale
    {
        get {return MemEnc.GetFloat(_oldtimescale);}
        set { _oldtimescale = MemEnc.SetFloat(value);}
    }
    
    private SkeletonAnimation m_Ani;
    private RAMENBEER_MOTION m_CurMotion;
    
    public void Pause()
    {
        // Saves the current speed so Resume can restore it; at speed 0 the clip does not advance,
        // so no Complete event moves the cycle on while paused.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;    
    }
    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;    
    }
    
    private MachineInfo     m_MachineInfo;
    private StuffInfo       m_InputStuff;
    
    public void InitRamenBeer(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        this.gameObject.name = info.ID.ToString();
        
        gameObject.transform.position = m_BeerPos[m_SlotID];
        // Farther slots shrink: slot 0 gets 0.9, slot 1 gets 0.8 and slot 2 gets 0.7.
        gameObject.transform.localScale = new Vector3(0.9f-0.1f*m_SlotID, 0.9f-0.1f*m_SlotID, 1.0f);
        
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_9009);
        
        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Every clip completion on this skeleton drives the state machine through
        // EndRamenBeerMotion.
        m_Ani.state.Complete += EndRamenBeerMotion;
        
        // The skin name is the input stuff's image name with underscores removed.
        string skin = m_InputStuff.Image.Replace("_", string.Empty);
        m_Ani.skeleton.SetSkin(skin.ToString());
        
        string lv = info.OperationLv.ToString();
        Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("2_play_lv"+lv);
        // Example: operation time 6 and a 2-second play clip give 3; PLAY then sets timeScale to
        // 1/3, so the clip lasts exactly the operation time.
        m_TimeScale = info.OperationTime/ani.duration;
        
        
        // Entering WAIT loads the input into the machine info, so Output[0] is filled before END
        // needs it.
        SetRamenBeerMotion(RAMENBEER_MOTION.WAIT);
        
        MyAssetBundle.ChangeShader(this.gameObject);
        
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_9010");
    }
    
    
    
    private void SetRamenBeerMotion(RAMENBEER_MOTION motion)
    {
        // Resetting to the setup pose and clearing track 0 stops bones keyed by the previous clip
        // from carrying into the next one.
        m_Ani.skeleton.SetToSetupPose();
        
        m_CurMotion = motion;
        m_Ani.state.ClearTrack(0);
        
        string lv = m_MachineInfo.OperationLv.ToString();
        
        switch(m_CurMotion)
        {
        case RAMENBEER_MOTION.WAIT:
            //재료제거
            m_MachineInfo.Clear();
            
            //재료 넣고
            int time = 0;
            // Reloads the single input and runs Making, which fills the Output[0] that END turns
            // into goods; the returned time is not used here.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out time);
            
            m_Ani.timeScale = 1.0f;
            m_Ani.state.SetAnimation(0, "4_wait_lv"+lv, false);
        break;
        
        case RAMENBEER_MOTION.START:
            m_Ani.state.SetAnimation(0, "1_start_lv"+lv, false);
        break;
        
        case RAMENBEER_MOTION.PLAY:
            Sound.Play(SND.RAMEN_DRAFT_BEER_SND);
            m_Ani.timeScale = 1.0f / m_TimeScale;
            m_Ani.state.SetAnimation(0, "2_play_lv"+lv, false);
        break;
        
        case RAMENBEER_MOTION.END:
            m_Ani.timeScale = 1.0f;
            m_Ani.state.SetAnimation(0, "3_end_lv"+lv, false);
        break;
        
        case RAMENBEER_MOTION.COMPLETE:
            m_Ani.timeScale = 1.0f;
            // Same clip as WAIT, but EndRamenBeerMotion has no COMPLETE case, so the machine idles
            // here until DeleteGoods restarts it.
            m_Ani.state.SetAnimation(0, "4_wait_lv"+lv, false);
        break;
        }
    }
    
    private void EndRamenBeerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
        case RAMENBEER_MOTION.WAIT:
            SetRamenBeerMotion(RAMENBEER_MOTION.START);
            break;
        case RAMENBEER_MOTION.START:
            SetRamenBeerMotion(RAMENBEER_MOTION.PLAY);
            break;
        case RAMENBEER_MOTION.PLAY:
            SetRamenBeerMotion(RAMENBEER_MOTION.END);
            break;
        // END is the only step that produces goods, one Bowl per cycle.
        case RAMENBEER_MOTION.END:
            //발주 물건 추가
            CreateGoods(m_MachineInfo.Output[0]);
            
            SetRamenBeerMotion(RAMENBEER_MOTION.COMPLETE);
            break;
        }
    }

    GameObject m_GoodsPrefab;

    private void CreateGoods(StuffInfo stuff)
    {
        GameObject src = m_GoodsPrefab;
        GameObject goods = (GameObject)Instantiate(src);
        MyAssetBundle.ChangeShader(goods);
        
        goods.transform.parent = gameObject.transform;
        goods.transform.localPosition = new Vector3(121.0f, 54.53696f, 1f);
        
        Bowl stf = goods.AddComponent<Bowl>();
        stf.InitBowl(stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(1.0f, 1.0f, 1.0f), string.Empty);
        // The bowl is registered with the shop object by message name, and its MyCallBack reports
        // back to DeleteGoods.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", stf);
        
        MyCallBack call = goods.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteGoods);
    }
    
    private void DeleteGoods(string str)
    {
        // Only "success" restarts the cycle; any other string leaves the machine in COMPLETE with
        // nothing to move it on.
        if(str.Equals("success"))
        {
            SetRamenBeerMotion(RAMENBEER_MOTION.WAIT);
        }
    }
    
}
