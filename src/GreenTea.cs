/*
 * Runs a tea machine that cycles on its own through WAIT, START, PLAY, END and COMPLETE Spine
 * animations. WAIT is timed by Update; each later step is triggered by the Spine Complete event in
 * EndGreenTeaMotion. At END a cup is placed on a free FOURTH table, and a callback on that cup
 * sends the machine back to WAIT once the cup reports success, so the machine holds in COMPLETE
 * until then. Steam effects are swapped at each step, some through delayed Invoke calls.
 */
using UnityEngine;
using System;
using Spine;

public class GreenTea : MonoBehaviour
{
    /// <summary>
    /// NONE is the state before init; only WAIT is timed.
    /// </summary>
    enum GREENTEA_MOTION
    {
        NONE = 0,
        WAIT = 1,
        START,
        PLAY,
        END,
        COMPLETE,
    }
    private Spine.Unity.SkeletonAnimation m_Ani;
    private GREENTEA_MOTION m_CurMotion;

    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;
    /// <summary>
    /// Encoded backing stores for the make time and the elapsed time.
    /// </summary>
    private byte[] _maketime;
    private byte[] _time;

    /// <summary>
    /// After CreateGoods, m_CompleteGoods shows whether a cup was placed; that decides between WAIT
    /// and COMPLETE.
    /// </summary>
    private GameObject m_CompleteGoods = null;
    private GameObject m_GoodsPrefab = null;
    /// <summary>
    /// Only one effect exists at a time; creating a new one destroys the old one first.
    /// </summary>
    private GameObject m_FxEffect = null;

    int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckGreenTeaTimer();
    }

    /// <summary>
    /// Only the animation speed is frozen here; the WAIT timer is held by the pause check in
    /// Update.
    /// </summary>
    public void Pause()
    {
        m_Ani.timeScale = 0;
    }

    public void Resume()
    {
        m_Ani.timeScale = 1;
    }

    /// <summary>
    /// Subscribes EndGreenTeaMotion to Spine's Complete event; calling init twice would subscribe
    /// it twice. The skin name is the level of stuff S_4025.
    /// </summary>
    public void InitGreenTea(MachineInfo info)
    {
        StuffInfo skinStuff = GameManager.Instance.m_Info.GetInfo(StuffItems.S_4025);
        m_MachineInfo = info;
        name = info.ID.ToString();
        gameObject.transform.position = new Vector3(635, -378, -150);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_4025);
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(skinStuff.Lv.ToString());
        m_Ani.state.Complete += EndGreenTeaMotion;
        m_Time = 0;
        m_MakeTime = info.OperationTime;
        SetGreenTeaMotion(GREENTEA_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),StuffItems.S_4026.ToString());
    }

    /// <summary>
    /// Resets the pose and picks the clip by level, so OperationLv 1 in START plays "2_start_lv1".
    /// Only the wait clip loops.
    /// </summary>
    private void SetGreenTeaMotion(GREENTEA_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        int ID = m_MachineInfo.OperationLv;

        switch (m_CurMotion)
        {
            case GREENTEA_MOTION.WAIT:
                m_Time = 0;

                // Refills the machine right away: the input stuff is added and Making is run, and
                // its time output is dropped because the cycle is timed by m_MakeTime.
                m_MachineInfo.Clear();
                int bo = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out bo);

                m_Ani.state.SetAnimation(0, "1_wait_lv" + ID, true);
                CreateFxEffect(m_CurMotion);
                break;
            case GREENTEA_MOTION.START:
                DeleteFxEffect();
                m_Ani.state.SetAnimation(0, "2_start_lv" + ID, false);
                break;
            case GREENTEA_MOTION.PLAY:
                Sound.Play(SND.GREEN_TEA_SND);
                // The pour effect is started by name 0.05 seconds after the clip begins.
                Invoke("PourTea", 0.05f);
                m_Ani.state.SetAnimation(0, "3_play_lv" + ID, false);
                break;
            case GREENTEA_MOTION.END:
                m_Ani.state.SetAnimation(0, "4_end_lv" + ID, false);
                break;
            case GREENTEA_MOTION.COMPLETE:
                Invoke("DeleteFxEffect", 0.2f);
                m_Ani.state.SetAnimation(0, "5_endwait_lv" + ID, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called through Invoke by its name string, so renaming it stops the pour effect.
    /// </summary>
    void PourTea()
    {
        CreateFxEffect(GREENTEA_MOTION.PLAY);
    }

    /// <summary>
    /// Chains START to PLAY to END as each one-shot clip finishes. There is no case for WAIT or
    /// COMPLETE, so those states change only through the timer or the cup callback.
    /// </summary>
    private void EndGreenTeaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case GREENTEA_MOTION.START:
                SetGreenTeaMotion(GREENTEA_MOTION.PLAY);
                break;
            case GREENTEA_MOTION.PLAY:
                SetGreenTeaMotion(GREENTEA_MOTION.END);
                break;
            case GREENTEA_MOTION.END:
                // If no FOURTH table is free, no cup is placed and no callback is set, so the
                // machine goes back to WAIT and tries again after the make time.
                m_CompleteGoods = null;
                CreateGoods(m_MachineInfo.Output[0]);
                SetGreenTeaMotion(m_CompleteGoods == null ? GREENTEA_MOTION.WAIT : GREENTEA_MOTION.COMPLETE);
                break;
        }
    }

    /// <summary>
    /// With OperationTime 4, the START clip begins 4 seconds after entering WAIT.
    /// </summary>
    private void CheckGreenTeaTimer()
    {
        if (m_CurMotion == GREENTEA_MOTION.WAIT)
        {
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetGreenTeaMotion(GREENTEA_MOTION.START);
            }
        }
    }

    /// <summary>
    /// Builds the bowl from m_MachineInfo.Output[0], the same value the caller passes, and returns
    /// early, with no cup, if no FOURTH table is free.
    /// </summary>
    private void CreateGoods(StuffInfo stuff)
    {
        int empty_idx = -1;
        empty_idx = ThemeManager.Instance.m_SushiShop.GetEmptyTableIndex(TABLE_TYPE.FOURTH);
        if (empty_idx == -1)
        {
            return;
        }
        m_CompleteGoods = Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(m_CompleteGoods);

        Vector3 pos = ThemeManager.Instance.m_SushiShop.GetTablePos(TABLE_TYPE.FOURTH, empty_idx);
        Bowl bowl = m_CompleteGoods.AddComponent<Bowl>();
        bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.FOURTH, empty_idx, pos, ThemeManager.Instance.m_SushiShop.GetTableScale(TABLE_TYPE.FOURTH, empty_idx));
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

        // The callback is how the cup's removal reaches this machine.
        MyCallBack callback = m_CompleteGoods.AddComponent<MyCallBack>();
        callback.SetCallBack(DeleteGoods);
    }

    /// <summary>
    /// Only "success" restarts the cycle; any other message leaves the machine in COMPLETE.
    /// </summary>
    private void DeleteGoods(string str)
    {
        if (str.Equals("success"))
        {
            SetGreenTeaMotion(GREENTEA_MOTION.WAIT);
        }
    }

    /// <summary>
    /// WAIT uses GreenTeaSteam at the upper spot; every other motion uses GreenTeaSteam2 at the
    /// pour spot. Both are parented to the machine and sit one z unit in front of it.
    /// </summary>
    private void CreateFxEffect(GREENTEA_MOTION motion)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
        if (motion == GREENTEA_MOTION.WAIT)
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(-105, 232, gameObject.transform.localPosition.z - 1);
        }
        else
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam2")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(43, 87, gameObject.transform.localPosition.z - 1);
        }
    }

    /// <summary>
    /// Called directly on START and by name through Invoke 0.2 seconds after entering COMPLETE.
    /// </summary>
    private void DeleteFxEffect()
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
    }
}
