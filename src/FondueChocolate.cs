/*
 * Runs the chocolate fondue machine as a Spine-animation state machine that places items on the
 * shop's chocolate tables. An open machine plays an opening cycle: WAIT_FIRST, then START_FIRST
 * after a one-second Invoke, then PLAY_FIRST and END_FIRST. After that it idles in WAIT and starts
 * a new cycle only when a once-per-second check finds an empty chocolate table. Each START loads
 * the input, PLAY counts to the operation time, and the move to END places up to one item per
 * machine slot on free tables. Each item carries a callback that passes its table index back on
 * success. The parameterless init shows a locked machine with no machine data.
 */
using UnityEngine;
using Spine;
using Spine.Unity;


using UnityEngine.UI;
using System;

public class FondueChocolate : MonoBehaviour
{
    /// <summary>
    /// START states load a batch, PLAY states are timed, and END states deliver; the _FIRST set is
    /// used only for the opening cycle.
    /// </summary>
    private enum FONDUE_CHOCO_MOTION
    {
        NONE = 0,
        WAIT_FIRST,
        START_FIRST,
        PLAY_FIRST,
        END_FIRST,
        WAIT,
        START,
        PLAY,
        END,
        LOCK
    }

    private SkeletonAnimation m_Ani = null;

    private FONDUE_CHOCO_MOTION m_CurMotion = FONDUE_CHOCO_MOTION.NONE;

    /// <summary>
    /// Seconds a PLAY state lasts, copied from OperationTime.
    /// </summary>
    private float m_MakeTime
    {
        set
        {
            _maketime = MemEnc.SetFloat(value);
        }
        get
        {
            return MemEnc.GetFloat(_maketime);
        }
    }
    private byte[] _maketime;
    /// <summary>
    /// Seconds elapsed in the current PLAY state.
    /// </summary>
    private float m_Time
    {
        set
        {
            _time = MemEnc.SetFloat(value);
        }
        get
        {
            return MemEnc.GetFloat(_time);
        }
    }
    private byte[] _time;

    private MachineInfo m_MachineInfo = null;

    private StuffInfo m_InputStuff = null;
    private GameObject m_StuffPrefab = null;
    private Stuff m_Stuff = null;

    /// <summary>
    /// Read only at init, where it chooses between the opening cycle and the lock.
    /// </summary>
    private bool m_Open = false;

    /// <summary>
    /// Seconds since the last table check; it accumulates in every state, LOCK included.
    /// </summary>
    private float m_CheckTime
    {
        set
        {
            _checktime = MemEnc.SetFloat(value);
        }
        get
        {
            return MemEnc.GetFloat(_checktime);
        }
    }
    private byte[] _checktime;

    /// <summary>
    /// Spine time scale saved by Pause for Resume.
    /// </summary>
    private float m_OldTimeScale
    {
        set
        {
            _oldtimescale = MemEnc.SetFloat(value);
        }
        get
        {
            return MemEnc.GetFloat(_oldtimescale);
        }
    }
    private byte[] _oldtimescale;

    public void Pause()
    {
        // Pause and Resume must alternate: a second Pause would save the zero it set, and Resume
        // would then keep the animation stopped.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    void Update()
    {
        // A paused or ended game freezes both the table check and the production timer.
        if (GameManager.Instance.m_bPause) return;

        if (GameManager.Instance.m_bGameOver) return;

        CheckFondueChocolateTimer();
    }

    public void InitFondueChocolate()
    {
        // The lock state and the table check never touch machine data here, so m_MachineInfo can
        // stay null on this path.
        name = $"NotOpen";
        gameObject.transform.position = new Vector3(-840.0f, -444.0f, -150.0f);
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Subscribed before the first state change so the one-shot animations can drive the next
        // state.
        m_Ani.state.Complete += CompleteFondueChocolateMotion;

        m_Ani.skeleton.SetSkin("1");

        SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.LOCK);

        MyAssetBundle.ChangeShader(gameObject);
    }

    public void InitFondueChocolate(MachineInfo info, bool open)
    {
        m_Open = open;
        m_MachineInfo = info;
        name = info.ID.ToString();
        gameObject.transform.position = new Vector3(-840.0f, -444.0f, -150.0f);

        m_Time = 0;

        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += CompleteFondueChocolateMotion;

        // The operation level picks the skin.
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_20010);

        if(m_Open)
        {
            // 캔디 고체 재료 첫 획득까지의 시간을 딜레이를 준다.
            SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.WAIT_FIRST);
            // WAIT_FIRST plays once and has no Complete entry, so this Invoke is what advances it.
            // Invoke finds the method by this string, so StartFirstAction must keep its name.
            Invoke("StartFirstAction", 1.0f);
        }
        else
        {
            SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.LOCK);
        }

        MyAssetBundle.ChangeShader(gameObject);

        // Loaded after the state change, but only CreateStuff uses it, and that runs no earlier
        // than the end of the first PLAY.
        m_StuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_20011");
    }

    void StartFirstAction()
    {
        SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.START_FIRST);
    }

    private void SetFondueChocolateMotion(FONDUE_CHOCO_MOTION motion)
    {
        m_CurMotion = motion;

        m_Ani.state.ClearTrack(0);

        switch (m_CurMotion)
        {
            case FONDUE_CHOCO_MOTION.WAIT_FIRST:
                // Only the wait states reset the pose, clear the machine and zero the timer, so
                // each cycle starts from empty.
                m_Ani.skeleton.SetToSetupPose();
                m_MachineInfo.Clear();
                m_Time = 0.0f;
                m_Ani.state.SetAnimation(0, "01_wait_first", false);
                break;

            case FONDUE_CHOCO_MOTION.START_FIRST:
                // Make runs as START begins, so the machine holds the input through the start
                // animation and PLAY.
                Make();
                m_Ani.state.SetAnimation(0, "02_start_first", false);
                break;

            case FONDUE_CHOCO_MOTION.PLAY_FIRST:
                m_Ani.state.SetAnimation(0, $"03_play_first", true);
                break;

            case FONDUE_CHOCO_MOTION.END_FIRST:
                m_Ani.state.SetAnimation(0, "04_end_first", false);
                break;

            case FONDUE_CHOCO_MOTION.WAIT:
                m_Ani.skeleton.SetToSetupPose();
                m_MachineInfo.Clear();
                m_Time = 0.0f;
                m_Ani.state.SetAnimation(0, "05_wait", true);
                break;

            case FONDUE_CHOCO_MOTION.START:
                Make();
                m_Ani.state.SetAnimation(0, $"06_start", false);
                break;

            case FONDUE_CHOCO_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, $"07_play", true);
                break;

            case FONDUE_CHOCO_MOTION.END:
                m_Ani.state.SetAnimation(0, "08_end", false);
                break;

            case FONDUE_CHOCO_MOTION.LOCK:
                m_Ani.state.SetAnimation(0, "09_lock", true);
                break;
        }
    }

    private void Make()
    {
        // Making's out value is discarded; this machine times itself only with m_MakeTime.
        int newtimelv_none = 0;

        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out newtimelv_none);
    }

    private void CompleteFondueChocolateMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // END_FIRST and END both lead to WAIT, where the table check can start the next cycle.
        // WAIT_FIRST, the looping states and LOCK ignore the event.
        switch(m_CurMotion)
        {
            case FONDUE_CHOCO_MOTION.START_FIRST:
                SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.PLAY_FIRST);
                break;

            case FONDUE_CHOCO_MOTION.START:
                SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.PLAY);
                break;

            case FONDUE_CHOCO_MOTION.END_FIRST:
                SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.WAIT);
                break;

            case FONDUE_CHOCO_MOTION.END:
                SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.WAIT);
                break;
        }
    }

    /////////////////////////////////////////////////////////////////

    private void CheckFondueChocolateTimer()
    {
        // The table check runs about once a second; resetting to 0 drops the overshoot, so a check
        // at 1.02 s starts the next second from 0.
        m_CheckTime += Time.deltaTime;

        if(m_CheckTime >= 1.0f)
        {
            CheckChocolateTable();
            m_CheckTime = 0.0f;
        }

        switch(m_CurMotion)
        {
            case FONDUE_CHOCO_MOTION.PLAY_FIRST:
                // With OperationTime 3, the frame where m_Time reaches 3 s moves to END_FIRST and
                // then places the items.
                m_Time += Time.deltaTime;

                if(m_Time >= m_MakeTime)
                {
                    m_Time = 0.0f;
                    // Leaving PLAY_FIRST before creating items keeps this branch from firing again
                    // for the same batch.
                    SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.END_FIRST);

                    CreateStuff();
                }

                break;

            case FONDUE_CHOCO_MOTION.PLAY:
                m_Time += Time.deltaTime;

                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0.0f;
                    SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.END);

                    CreateStuff();
                }

                break;
        }
    }

    /////////////////////////////////////////////////////////////////

    private void CreateStuff()
    {
        // One attempt per machine slot. An attempt is skipped when GetEmptyTableIndex returns -1,
        // so a batch can yield fewer items than SlotCount.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int tableIdx = -1;

            tableIdx = ThemeManager.Instance.m_DessertShop.GetEmptyTableIndex(TABLE_TYPE.FIFTH);

            if (tableIdx == -1)
            {
                continue;
            }

            GameObject newObj = GameObject.Instantiate(m_StuffPrefab);

            MyAssetBundle.ChangeShader(newObj);

            // Every item uses the first output entry.
            StuffInfo info = m_MachineInfo.Output[0];     

            MyCallBack callback = newObj.AddComponent<MyCallBack>() as MyCallBack;

            // Binds the table index into the callback so the item's success reaches
            // EmptyChocolateTable with its own index. Indexes outside 0 to 4 leave the callback
            // unset.
            switch (tableIdx)
            {
                case 0:
                    callback.SetCallBack(DeleteStuff_0);
                    break;
                case 1:
                    callback.SetCallBack(DeleteStuff_1);
                    break;
                case 2:
                    callback.SetCallBack(DeleteStuff_2);
                    break;
                case 3:
                    callback.SetCallBack(DeleteStuff_3);
                    break;
                case 4:
                    callback.SetCallBack(DeleteStuff_4);
                    break;
            }

            // Only the last item created is kept in m_Stuff.
            m_Stuff = newObj.AddComponent<Stuff>() as Stuff;

            Vector3 pos = ThemeManager.Instance.m_DessertShop.GetTablePos(TABLE_TYPE.FIFTH, tableIdx);

            m_Stuff.InitStuff(info, pos, "on", "on");
        }
    }

    /////////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////////

    private void DeleteStuff_0(string str)
    {
        // Only "success" is handled; any other reply leaves the table as it is.
        if(str.Equals("success"))
        {
            Success(0);
        }
    }

    private void DeleteStuff_1(string str)
    {
        if (str.Equals("success"))
        {
            Success(1);
        }
    }

    private void DeleteStuff_2(string str)
    {
        if (str.Equals("success"))
        {
            Success(2);
        }
    }

    private void DeleteStuff_3(string str)
    {
        if (str.Equals("success"))
        {
            Success(3);
        }
    }

    private void DeleteStuff_4(string str)
    {
        if (str.Equals("success"))
        {
            Success(4);
        }
    }

    private void Success(int idx)
    {
        // After this, the next one-second check can find an empty table and restart a machine
        // idling in WAIT.
        ThemeManager.Instance.m_DessertShop.EmptyChocolateTable(idx);
    }

    private void CheckChocolateTable()
    {
        // A machine still in PLAY or END ignores a free table; a later check picks it up once the
        // machine is back in WAIT.
        if (ThemeManager.Instance.m_DessertShop.GetEmptyChocolateTable() == true)
        {
            if (m_CurMotion == FONDUE_CHOCO_MOTION.WAIT)
            {
                SetFondueChocolateMotion(FONDUE_CHOCO_MOTION.START);
            }
        }
    }

    /////////////////////////////////////////////////////////////////
}
