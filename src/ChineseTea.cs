/*
 * Runs one tea brazier through a timed cycle: a start-up delay, a timed wait, then start, pour,
 * end and finished animations, with the tea goods made when the pour ends. Update advances only
 * the WAIT timer. Spine Complete events on m_Ani move START to PLAY, PLAY to END and END to
 * COMPLETE. The brazier stays in COMPLETE until the goods' callback reports success, which sends
 * it back to WAIT. A separate body skeleton plays the same animation names as m_Ani, and only one
 * steam effect object is kept at a time.
 */
using UnityEngine;

public class ChineseTea : MonoBehaviour {	


	/// <summary>
	/// Tea skeleton found under this object. Only its Complete event drives the cycle; m_BodyAni
	/// just plays the same animation names.
	/// </summary>
	private Spine.Unity.SkeletonAnimation m_Ani;

    private enum CHINESETEA_MOTION
    {
        NONE = 0,
        DELAY,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE
    }
    private CHINESETEA_MOTION m_CurMotion;

    MachineInfo m_MachineInfo;
    StuffInfo m_InputStuff;

    /// <summary>
    /// The WAIT timer, kept as bytes through MemEnc and read and written only through m_Time. It is
    /// reset to 0 each time WAIT is entered.
    /// </summary>
    byte[] _time;
    float m_Time
    {
        get{return MemEnc.GetFloat(_time);}
        set{_time = MemEnc.SetFloat(value);}
    }

    byte[] _maketime;
    int m_MakeTime
    {
        get{return MemEnc.GetInt(_maketime);}
        set{_maketime = MemEnc.SetInt(value);}
    }

    GameObject m_CompleteGoods;
    GameObject m_GoodsPrefab;

    GameObject m_FxEffect;

    Sound m_Sound;

    int m_ID;

    Spine.Unity.SkeletonAnimation m_BodyAni;
	
    void Update()
    {
        // Returning here while paused or over freezes the WAIT timer, since nothing else advances
        // it.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckGreenTeaTimer();
    }
	
    public void Pause()
    {
        m_Ani.timeScale = 0;
        m_BodyAni.timeScale = 0;
    }

    public void Resume()
    {
        m_Ani.timeScale = 1;
        m_BodyAni.timeScale = 1;
    }

    void StopSound()
    {
        if(m_Sound){
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if(m_Sound){
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if(m_Sound){
            m_Sound.Resume();
        }else{
            // With no live sound, the brew sound is started again only when resuming during PLAY;
            // in any other motion nothing plays.
            if(m_CurMotion == CHINESETEA_MOTION.PLAY){
                m_Sound = Sound.Play(SND.CHINESE_TEA_SND);
            }
        }
            
    }


    /// <summary>
    /// Uses the S_6019 stuff level for both skins, builds the separate body object, then enters
    /// DELAY. The goods prefab is loaded at the end of this method.
    /// </summary>
    public void InitChineseTea(MachineInfo info, Vector3 pos, int id)
    {
        StuffInfo brazier = GameManager.Instance.m_Info.GetInfo(StuffItems.S_6019);
        m_MachineInfo = info;
        m_ID = id;

        CreateBody(brazier.Lv, pos);

        name = info.ID.ToString();
        gameObject.transform.position = pos;
        m_InputStuff =  GameExtern.InputSutff(StuffItems.S_6019);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(brazier.Lv.ToString());
        // Subscribed once here; WAIT loops and COMPLETE completions fall through
        // EndChineseTeaMotion without effect.
        m_Ani.state.Complete += EndChineseTeaMotion;


        m_Time = 0;
        m_MakeTime = info.OperationTime;
        
        SetChineseTeaMotion(CHINESETEA_MOTION.DELAY);
        MyAssetBundle.ChangeShader(this.gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),"S_6020");
    }

    void CreateBody(int lv, Vector3 pos)
    {
        GameObject body = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "GreenTea_Brazier");

        GameObject fire = Object.Instantiate(body) as GameObject;
        // The body is not parented to this object; it shares x and y but sits at a fixed z of
        // -150.
        fire.transform.position = new Vector3(pos.x, pos.y, -150);
        MyAssetBundle.ChangeShader(fire);

        // This searches the instantiated fire object's children, so m_BodyAni is the body skeleton.
        m_BodyAni = fire.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
    }

    void DelayWaitMotion()
    {
        SetChineseTeaMotion(CHINESETEA_MOTION.WAIT);
    }

    void SetChineseTeaMotion(CHINESETEA_MOTION motion)
    {
        // Both skeletons return to setup pose so bones posed by the previous animation don't leak
        // into the next.
        m_Ani.skeleton.SetToSetupPose();
        m_BodyAni.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        int upgradeLv = m_MachineInfo.OperationLv;

        switch(m_CurMotion)
        {
            case CHINESETEA_MOTION.DELAY:
                // Staggers braziers by id: m_ID 2 waits 4 seconds before WAIT, and m_ID 0 gets a
                // zero delay.
                Invoke("DelayWaitMotion", 2 * m_ID);
                break;
            case CHINESETEA_MOTION.WAIT:
                m_Time = 0;
                // Each cycle empties the machine and refills it with the single input stuff before
                // Making runs, so Output[0] is set up for when PLAY completes.
                m_MachineInfo.Clear();

                int outNotGap;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out outNotGap);

                m_Ani.state.SetAnimation(0, "1_wait", true);
                m_BodyAni.state.SetAnimation(0, "1_wait", true);
                CreateFxEffect(m_CurMotion);
                break;
            case CHINESETEA_MOTION.START:
                DeleteFxEffect();
                m_Ani.state.SetAnimation(0, "2_start", false);
                m_BodyAni.state.SetAnimation(0, "2_start", false);
                break;
            case CHINESETEA_MOTION.PLAY:
                m_Sound = Sound.Play(SND.CHINESE_TEA_SND);
                // The pour steam is started 0.05 seconds after PLAY begins, through PourTea.
                Invoke("PourTea", 0.05f);
                m_Ani.state.SetAnimation(0, "3_play", false);
                m_BodyAni.state.SetAnimation(0, "3_play", false);
                break;
            case CHINESETEA_MOTION.END:
                StopSound();
                // Removal is delayed 0.2 seconds so the pour steam still shows as 4_end starts.
                Invoke("DeleteFxEffect", 0.2f);
                m_Ani.state.SetAnimation(0, "4_end", false);
                m_BodyAni.state.SetAnimation(0, "4_end", false);
                break;
            case CHINESETEA_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "5_endwait", false);
                m_BodyAni.state.SetAnimation(0, "5_endwait", false);
                break;
        }
    }

    void PourTea()
    {
        CreateFxEffect(CHINESETEA_MOTION.PLAY);
    }

    void EndChineseTeaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case CHINESETEA_MOTION.START:
                SetChineseTeaMotion(CHINESETEA_MOTION.PLAY);
                break;
            case CHINESETEA_MOTION.PLAY:
                // The goods appear as the pour animation finishes, before 4_end starts.
                CreateGoods(m_MachineInfo.Output[0]);
                SetChineseTeaMotion(CHINESETEA_MOTION.END);
                break;
            case CHINESETEA_MOTION.END:
                SetChineseTeaMotion(CHINESETEA_MOTION.COMPLETE);
                break;
        }
    }

    void CheckGreenTeaTimer()
    {
        if (m_CurMotion == CHINESETEA_MOTION.WAIT)
        {
            m_Time += Time.deltaTime;
            // Example: with OperationTime 6, START begins on the first frame where the summed
            // deltaTime reaches 6 seconds.
            if (m_Time >= (float)m_MakeTime)
            {
                m_Time = 0;
                SetChineseTeaMotion(CHINESETEA_MOTION.START);
            }
        }
    }

    void CreateGoods(StuffInfo stuff)
    {
        int idx = m_ID;
        m_CompleteGoods =  Object.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(m_CompleteGoods);

        // The third-table slot index equals m_ID, so each brazier places its tea on its own table
        // spot.
        Vector3 pos = ThemeManager.Instance.m_ChineseShop.GetTablePos(TABLE_TYPE.THIRD, idx);
        // 상점에 올려놓을 아이템을 인식시켜 주기 위하여 이 라인이 꼭 있어야 함
        Bowl bowl = m_CompleteGoods.AddComponent<Bowl>();

        bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.THIRD, idx, pos, ThemeManager.Instance.m_ChineseShop.GetTableScale(TABLE_TYPE.THIRD, idx));

        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

        MyCallBack callback = m_CompleteGoods.AddComponent<MyCallBack>();
        // When the bowl reports success, DeleteGoods restarts the cycle at WAIT.
        callback.SetCallBack(DeleteGoods);
    }

    void DeleteGoods(string str){

        // Any other message leaves the brazier in COMPLETE.
        if (str.Equals("success"))
        {   
            SetChineseTeaMotion(CHINESETEA_MOTION.WAIT);
        }
    }

    void CreateFxEffect(CHINESETEA_MOTION motion)
    {
        // A new effect always replaces the old one, so at most one exists.
        if (m_FxEffect)
            Destroy(m_FxEffect);

        // WAIT gets the idle steam high on the brazier; every other motion gets GreenTeaSteam2
        // lower down. Both sit one unit in front on z.
        if (motion == CHINESETEA_MOTION.WAIT)
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(-10.3f, 147.6f, gameObject.transform.localPosition.z - 1);
        }
        else
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam2")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(-32, -15f, gameObject.transform.localPosition.z - 1);
        }
    }

    void DeleteFxEffect()
    {
        if (m_FxEffect)
            Destroy(m_FxEffect);
    }
}
