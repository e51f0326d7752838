/*
 * Runs a click-started muffin oven. A click in WAIT fills the machine and starts COOK. Update adds
 * up deltaTime during COOK and, once the make time is reached, places goods on free second-level
 * donut tables and plays END. The END animation's Complete event returns the oven to WAIT, which
 * empties the machine again.
 */
using UnityEngine;

public class MuffinOven : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation m_Ani;
    
    private enum MUFFINOVEN_MOTION
    {
        NONE = 0,
        WAIT,
        COOK,
        END
    }
    private MUFFINOVEN_MOTION m_CurMotion;

    byte[] _maketime;
    int m_MakeTime
    {
        get{return MemEnc.GetInt(_maketime);}
        set{_maketime = MemEnc.SetInt(value);}
    }

    byte[] _time;
    float m_Time
    {
        get{return MemEnc.GetFloat(_time);}
        set{_time = MemEnc.SetFloat(value);}
    }

    MachineInfo m_MachineInfo;
    StuffInfo m_InputStuff;
    GameObject m_GoodsPrefab;

    Sound m_Sound;

    void Start()
    {

    }

    void Update()
    {
        if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckMuffinOvenTimer();
    }

    public void InitMuffinOven(MachineInfo info)
    {
        m_MachineInfo = info;

        // The object name becomes the machine ID; ClickMuffinOven passes this name to the tutorial
        // gate.
        name = info.ID.ToString();
        gameObject.transform.position = new Vector3(-384, -540,-100);

        m_Time = 0;
        // Seconds of COOK before goods are made, compared with the float timer m_Time.
        m_MakeTime = info.OperationTime;
        
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        m_Ani.state.Complete += EndMuffinOvenMotion;

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_5018);
        
        SetMuffinOvenMotion(MUFFINOVEN_MOTION.WAIT);
        MyAssetBundle.ChangeShader(this.gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),"S_5019");
    }

    void SetMuffinOvenMotion(MUFFINOVEN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        switch(m_CurMotion)
        {
            case MUFFINOVEN_MOTION.WAIT:
                // Entering WAIT resets the timer and empties the machine, so each click starts
                // from an empty machine.
                m_Time = 0;
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "0_wait", true);
                break;
            case MUFFINOVEN_MOTION.COOK:
                Sound.Play(SND.DONUT_OVEN_START_SND);
                m_Ani.state.SetAnimation(0, "1_operation", true); 
                break;
            case MUFFINOVEN_MOTION.END:
                Sound.Play(SND.DONUT_OVEN_END_SND);
                m_Ani.state.SetAnimation(0, "2_end", false);
                break;
        }
    }

    void EndMuffinOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only END's completion matters: it returns the oven to WAIT. The WAIT and COOK loops are
        // ignored.
        switch(m_CurMotion){
            case MUFFINOVEN_MOTION.END:
                SetMuffinOvenMotion(MUFFINOVEN_MOTION.WAIT);
                break;
        }
    }

    void CheckMuffinOvenTimer()
    {
        if(m_CurMotion == MUFFINOVEN_MOTION.COOK){
            m_Time += Time.deltaTime;
            // Goods appear before END starts. Example: with OperationTime 8, goods are made on the
            // first frame whose summed deltaTime reaches 8.
            if(m_Time >= m_MakeTime){
                CreateGoods();

                m_Time = 0;
                SetMuffinOvenMotion(MUFFINOVEN_MOTION.END);
            }
        }
    }

    public void ClickMuffinOven()
    {
        if(TutorialManager.Instance.IsButtonDown(gameObject.name) == false)
            return;

        // Clicks during COOK or END do nothing.
        if(m_CurMotion == MUFFINOVEN_MOTION.WAIT){
            int time = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out time);

            SetMuffinOvenMotion(MUFFINOVEN_MOTION.COOK);
        }
    }

    void CreateGoods()
    {
        // One item per slot, each placed on a free second table. When no table is free (index -1),
        // that item is skipped, not queued.
        for(int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int idx = -1;
            idx = ThemeManager.Instance.m_DonutShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if(idx == -1)
                continue;

            GameObject goods = Object.Instantiate(m_GoodsPrefab) as GameObject;
            MyAssetBundle.ChangeShader(goods);
            
            Vector3 pos = ThemeManager.Instance.m_DonutShop.GetTablePos(TABLE_TYPE.SECOND, idx);

            // 상점에 올려놓을 아이템을 인식시켜 주기 위하여 이 라인이 꼭 있어야 함
            Bowl bowl = goods.AddComponent<Bowl>();
            bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, idx, pos, ThemeManager.Instance.m_DonutShop.GetTableScale(TABLE_TYPE.SECOND, idx));

            ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
        }
    }
}
