/*
 * Runs one steam machine in one of two slots as a state machine driven by Spine animations.
 * InitSteam stores the machine data, hooks the animation's Complete event and starts in WAIT.
 * Selected moves WAIT to OPERATION_READY, and a Collision in that state adds the fixed input stuff
 * and starts the machine. The Complete event then moves START to PLAY, and the per-frame timer
 * ends PLAY after the operation time. END spawns a product whose "success" callback sends the
 * machine back to WAIT, and the timing values are stored as MemEnc byte arrays.
 */
using System;
using Spine.Unity;
using UnityEngine;

public class Steam : MonoBehaviour
{
    private SkeletonAnimation m_Ani;
    private STEAM_MOTION m_CurMotion;
    /// <summary>
    /// Indexed by slot, so InitSteam accepts only slot 0 or 1; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    private Vector3[] m_SteamPos = new Vector3[2]
    {
        new Vector3(-362f, -238f, -160f),
        new Vector3(-727f, -238f, -160f)
    };
    private int m_Slot;
    private MachineInfo m_MachineInfo;
    private GameObject m_ProductObj;
    private StuffInfo m_InputStuff;
    private GameObject m_GoodsPrefab;
    private Sound m_Sound;
    private GameObject m_FxEffect;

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

    //-----------      Anti-memory-editer       -----------//
    private byte[] _oldtimescale;
    private byte[] _maketime;
    private byte[] _time;

    /// <summary>
    /// Whole seconds, compared in CheckSteamTimer against the float m_Time, which grows by
    /// Time.deltaTime.
    /// </summary>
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
    //-----------              End              -----------//

    private void Update()
    {
        // The operation timer freezes while the game is paused or over; Pause and Resume freeze
        // the animation on their own.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckSteamTimer();
    }

    public void Pause()
    {
        // The current speed is saved before it is zeroed so that Resume puts it back, for example
        // 1.5 stays 1.5 rather than becoming 1.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    public void InitSteam(MachineInfo info, int slot)
    {
        m_Slot = slot;
        m_MachineInfo = info;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Complete also fires on each loop of the looping PLAY animation, but EndSteamMotion
        // reacts only in START and END, so those loops are ignored.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndSteamMotion);
        // m_CurMotion still holds its default NONE here, so the same-state guard lets WAIT
        // through. WAIT calls Clear on m_MachineInfo, which must therefore be assigned first.
        SetSteamMotion(STEAM_MOTION.WAIT);
        m_Time = 0;
        m_MakeTime = info.OperationTime;
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = m_SteamPos[slot];
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_1004);
        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_1005.ToString());
    }

    private void CheckSteamTimer()
    {
        if (m_CurMotion == STEAM_MOTION.OPERATION_PLAY)
        {
            m_Time += Time.deltaTime;
            // With OperationTime 5 at 60 fps this ends after about 300 frames; any time past the
            // limit is dropped because m_Time is reset to 0.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetSteamMotion(STEAM_MOTION.OPERATION_END);
            }
        }
    }

    private void SetSteamMotion(STEAM_MOTION motion)
    {
        // Repeated requests for the current state do nothing, so the animation does not restart
        // and the sound is not played twice.
        if (m_CurMotion == motion)
            return;

        // Resets the bones so that poses keyed by the previous animation do not carry over into
        // the next one.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case STEAM_MOTION.WAIT:
                m_Time = 0;
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;

            case STEAM_MOTION.OPERATION_READY:
                m_Ani.state.SetAnimation(0, "2_operation_ready", false);
                break;

            case STEAM_MOTION.OPERATION_START:
                m_Sound = Sound.Play(SND.MILKSTEAM_MACHINE_SND, false, false);
                m_Ani.state.SetAnimation(0, "3_operation_start", false);
                break;

            case STEAM_MOTION.OPERATION_PLAY:
                CreateFxEffect();
                m_Ani.state.SetAnimation(0, "4_operation_play", true);
                break;

            case STEAM_MOTION.OPERATION_END:
                // The effect is removed and the product spawned before the sound stops and the end
                // animation plays.
                DeleteFxEffect();
                CreateProduct();
                StopSound();
                m_Ani.state.SetAnimation(0, "5_operation_end", false);
                break;

            case STEAM_MOTION.END:
                m_Ani.state.SetAnimation(0, "6_end", false);
                break;
        }
    }

    /// <summary>
    /// Only START to PLAY and END's end animation are chained here; the other moves wait for
    /// selection, a collision or the product callback.
    /// </summary>
    private void EndSteamMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case STEAM_MOTION.OPERATION_START:
                SetSteamMotion(STEAM_MOTION.OPERATION_PLAY);
                break;

            case STEAM_MOTION.OPERATION_END:
                SetSteamMotion(STEAM_MOTION.END);
                break;
        }
    }

    private void StopSound()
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
            // If resuming finds no sound while still in OPERATION_START, the machine sound is
            // started fresh.
            if (m_CurMotion == STEAM_MOTION.OPERATION_START)
            {
                m_Sound = Sound.Play(SND.MILKSTEAM_MACHINE_SND, false, false);
            }
        }
    }

    public bool Collision(string name)
    {
        // A hit starts the machine only after selection has put it in OPERATION_READY; in any
        // other state Collision returns false and changes nothing.
        if (m_CurMotion == STEAM_MOTION.OPERATION_READY)
        {
            int makeResult = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out makeResult);
            SetSteamMotion(STEAM_MOTION.OPERATION_START);
            return true;
        }

        return false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // The collider's name must also match a StuffItems member exactly, or Enum.Parse throws.
        if (!col.name.Contains("S_"))
            return;

        if (m_CurMotion == STEAM_MOTION.WAIT)
        {
            StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(item))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        // While this machine is the selected object, an object leaving its trigger does not clear
        // it.
        if (GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }

        GameManager.Instance.TriggerExit(gameObject);
    }

    private void Selected()
    {
        if (m_CurMotion == STEAM_MOTION.WAIT)
        {
            SetSteamMotion(STEAM_MOTION.OPERATION_READY);
        }
    }

    private void UnSelected()
    {
        if (m_CurMotion == STEAM_MOTION.OPERATION_READY)
        {
            SetSteamMotion(STEAM_MOTION.WAIT);
        }
    }

    private void CreateProduct()
    {
        // Only the first output is used, so Output must hold at least one entry.
        StuffInfo output = m_MachineInfo.Output[0];
        string fileFullName = output.ID.ToString();

        m_ProductObj = Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(m_ProductObj);
        m_ProductObj.transform.parent = gameObject.transform;
        MyCallBack callback = m_ProductObj.AddComponent<MyCallBack>();
        // DeleteProduct runs when the product reports back through MyCallBack.
        callback.SetCallBack(DeleteProduct);

        Stuff stuff = m_ProductObj.AddComponent<Stuff>();
        stuff.InitStuff(output, new Vector3(0, 0, -1), "on", "off");
    }

    private void DeleteProduct(string str)
    {
        // Any other string leaves the machine in END.
        if (str.Equals("success"))
        {
            SetSteamMotion(STEAM_MOTION.WAIT);
        }
    }

    private void CreateFxEffect()
    {
        m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/Milk_Steam")) as GameObject;
        m_FxEffect.transform.parent = gameObject.transform;
        // Slot 0 puts the effect 50 units right and slot 1 puts it 50 units left, both 80 up and
        // one unit nearer than the machine's local z.
        if (m_Slot == 0)
        {
            m_FxEffect.transform.localPosition = new Vector3(50, 80, gameObject.transform.localPosition.z - 1);
        }
        else
        {
            m_FxEffect.transform.localPosition = new Vector3(-50, 80, gameObject.transform.localPosition.z - 1);
        }
    }

    private void DeleteFxEffect()
    {
        Destroy(m_FxEffect);
    }

    private enum STEAM_MOTION
    {
        /// <summary>
        /// Held only from creation until InitSteam; no transition leads back to it.
        /// </summary>
        NONE,
        WAIT,
        OPERATION_READY,
        OPERATION_START,
        OPERATION_PLAY,
        OPERATION_END,
        END
    }
}
