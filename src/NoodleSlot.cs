/*
 * Runs one noodle slot as a state machine driven by its Spine Complete event. READY plays the
 * first heat clip, BOIL repeats the second until the make timer finishes, COMPLETE spawns the
 * product, and END waits. Update advances the timer only in READY and BOIL, and not while the game
 * is paused or over. When the product's callback reports success, the slot returns to READY and
 * starts again.
 */
using UnityEngine;

public class NoodleSlot : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation m_Ani;

    private NOODLE_MOTION m_CurMotion;
    private int m_SlotID;
    public GameObject m_ProductObj;
    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;

    /// <summary>
    /// The timer and time scale values are held as byte arrays and read and written only through
    /// these MemEnc-backed properties.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime
    {
        get
        {
            return MemEnc.GetInt(_maketime);
        }

        set
        {
            _maketime = MemEnc.SetInt(value);
        }
    }

    private byte[] _time;
    private float m_Time
    {
        get
        {
            return MemEnc.GetFloat(_time);
        }

        set
        {
            _time = MemEnc.SetFloat(value);
        }
    }

    private byte[] _oldtimescale;

    private float m_OldTimeScale
    {
        get
        {
            return MemEnc.GetFloat(_oldtimescale);
        }

        set
        {
            _oldtimescale = MemEnc.SetFloat(value);
        }
    }

    private bool m_bMakeDone;

    private Sound m_Sound;
    private GameObject m_GoodsPrefab;

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) return;

        if(m_CurMotion != NOODLE_MOTION.END)
        {
            CheckNoodleSlotTimer();
        }
    }

    public void Pause()
    {
        // Resume restores the value saved here, so each Resume needs an earlier Pause.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0f;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    void CheckNoodleSlotTimer()
    {
        if(m_CurMotion == NOODLE_MOTION.READY ||
            m_CurMotion == NOODLE_MOTION.BOIL)
        {
            m_Time += Time.deltaTime;

            // Reaching the make time only sets the flag; the switch to COMPLETE waits for the BOIL
            // clip to end. For example, with OperationTime 5 the flag is set near 5 s, and the
            // slot completes when the heat clip then playing finishes.
            if(m_Time >= m_MakeTime)
            {
                m_Time = 0f;
                m_bMakeDone = true;
            }
        }
    }

    public void InitNoodleSlot(MachineInfo info,int id)
    {
        m_MachineInfo = info;
        m_CurMotion = NOODLE_MOTION.NONE;
        m_SlotID = id;

        // The Complete handler is what moves the slot from one motion to the next; without it the
        // slot would stay in READY.
        m_Ani =
            gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        m_Ani.state.Complete +=
            new Spine.AnimationState.CompleteDelegate(EndNoodleMotion);

        m_Time = 0f;
        m_MakeTime = info.OperationTime;
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_2001);

        SetNoodleMotion(NOODLE_MOTION.READY);

        MyAssetBundle.ChangeShader(gameObject);

        m_GoodsPrefab =
            MyAssetBundle.LoadPrefab(
                GameExtern.Instance.GetAreaString(),
                StuffItems.S_2011.ToString());
    }

    void SetNoodleMotion(NOODLE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        string location = string.Empty;

        // Even slot ids use "left_" clips and odd ids "right_", so slot 2 plays "left_1_heat".
        if (m_SlotID % 2 == 0)
        {
            location = "left_";
        }
        else
        {
            location = "right_";
        }

        switch(m_CurMotion)
        {
            case NOODLE_MOTION.READY:
                m_Time = 0f;
                // READY empties MachineInfo, adds the S_2001 stuff and calls Making, whose
                // Output[0] CreateProduct later reads. The burn time is discarded.
                m_MachineInfo.Clear();

                int burntime = 0;

                m_Ani.timeScale = 1f;
                m_bMakeDone = false;

                m_MachineInfo.AddStuff(m_InputStuff);

                m_MachineInfo.Making(out burntime);

                m_Ani.state.SetAnimation(0, (location + "1_heat"), false);
                break;

            case NOODLE_MOTION.BOIL:

                // BOIL is re-entered after every clip, so a sound is started only when none is
                // held, to avoid stacking.
                if (m_Sound == null)
                {
                    m_Sound = Sound.Play(SND.BOIL_SND, false, false);
                }

                m_Ani.state.SetAnimation(0, (location + "2_heat"), false);
                break;

            case NOODLE_MOTION.COMPLETE:
                StopSound();
                // COMPLETE plays at double speed; READY sets the scale back to 1.
                m_Ani.timeScale = 2f;
                m_Ani.state.SetAnimation(0, (location + "3_wait"), false);
                break;

            case NOODLE_MOTION.END:
                m_Ani.state.SetAnimation(0, (location + "4_end"), false);
                break;
        }
    }

    void EndNoodleMotion(Spine.AnimationState state,
        int trackIndex, int loopcnt)
    {
        // END has no case, so after "4_end" the slot stays there until DeleteProduct gets
        // "success".
        switch(m_CurMotion)
        {
            case NOODLE_MOTION.READY:
                SetNoodleMotion(NOODLE_MOTION.BOIL);
                break;

            case NOODLE_MOTION.BOIL:

                if (m_bMakeDone)
                {
                    SetNoodleMotion(NOODLE_MOTION.COMPLETE);
                }
                else
                {
                    SetNoodleMotion(NOODLE_MOTION.BOIL);
                }

                break;

            case NOODLE_MOTION.COMPLETE:

                CreateProduct();
                SetNoodleMotion(NOODLE_MOTION.END);

                break;
        }
    }

    void StopSound()
    {
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            // With no sound held, resuming in BOIL starts a new boil sound.
            if(m_CurMotion == NOODLE_MOTION.BOIL)
            {
                m_Sound = Sound.Play(SND.BOIL_SND, false, false);
            }
        }
    }

    void CreateProduct()
    {
        StuffInfo info = m_MachineInfo.Output[0];
        string str = info.ID.ToString();

        m_ProductObj = GameObject.Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(m_ProductObj);

        // The product is a child of this slot, and m_ProductObj is what Noodle.FindNoodle measures
        // and hands to GameManager.
        m_ProductObj.transform.parent = gameObject.transform;

        Stuff stuff = m_ProductObj.AddComponent<Stuff>();

        MyCallBack call = m_ProductObj.AddComponent<MyCallBack>();
        call.SetCallBack(new SelectActionFunc(DeleteProduct));

        if(m_SlotID%2 == 0)
        {
            stuff.InitStuff(
                info, new Vector3(-13.11884f, 71.46887f, -1f),
                "on", ("left_off"));
        }
        else
        {
            stuff.InitStuff(
                info, new Vector3(58.78326f, 61.32040f, -1f),
                "on",( "right_off"));
        }
    }

    private void DeleteProduct(string str)
    {
        // Any other result leaves the slot in END with its product.
        if(str.Equals("success"))
        {
            SetNoodleMotion(NOODLE_MOTION.READY);
        }
    }
}
