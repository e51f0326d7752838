/*
 * Runs a frying machine as a small state machine over Spine animations: it waits for a click,
 * fries for a set time, then waits in DANAGER until the player collects the food or it burns.
 * Update advances the timer each frame, and ClickFriedShrimp handles player presses. Both outcomes
 * go through CreateGoods, which places bowls on free SECOND tables and puts the machine back in
 * WAIT. InitFriedShrimp must run before any click, because it sets the animation, the machine info
 * and the prefab table that the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Spine;

public class FriedShrimp : MonoBehaviour
{
    /// <summary>
    /// Found among the children during init; each motion change resets it to the setup pose before
    /// starting a clip.
    /// </summary>
    private Spine.Unity.SkeletonAnimation m_Ani;
    private FRIEDSHRIMP_MOTION m_CurMotion;

    /// <summary>
    /// Backing stores for the three timer properties below; the values are kept only in
    /// MemEnc-encoded form.
    /// </summary>
    private byte[] _maketime;
    private byte[] _time;
    private byte[] _burnime;
    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;
    private GameObject m_CompleteGoods;
    private Dictionary<string, GameObject> m_GoodsPrefabsDic = new Dictionary<string, GameObject>();
    private Sound m_Sound;

    /// <summary>
    /// NONE is the state before init, and both the timer and the click handler ignore it.
    /// </summary>
    enum FRIEDSHRIMP_MOTION
    {
        NONE = 0,
        WAIT = 1,
        PLAY,
        DANAGER,
        COMPLETE,
    }

    /// <summary>
    /// Seconds spent in PLAY before the switch to DANAGER, taken from the machine's OperationTime.
    /// </summary>
    int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    /// <summary>
    /// Seconds elapsed in the current timed state; set back to 0 on entering WAIT, on leaving PLAY
    /// and after a burn.
    /// </summary>
    float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat( value); }
    }

    /// <summary>
    /// Seconds allowed in DANAGER before the food burns; set on each click from the time that
    /// Making reports.
    /// </summary>
    int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckFriedShrimpTimer();
    }

    /// <summary>
    /// The skin name is the level of stuff S_4014 as text. The machine is placed at a fixed world
    /// position and starts in WAIT, which also clears its machine info.
    /// </summary>
    public void InitFriedShrimp(MachineInfo info)
    {
        StuffInfo skinStuff = GameManager.Instance.m_Info.GetInfo(StuffItems.S_4014);
        m_MachineInfo = info;
        name = info.ID.ToString();
        gameObject.transform.position = new Vector3(453, -469, -100);
        m_Time = 0;
        m_MakeTime = info.OperationTime;
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(skinStuff.Lv.ToString());
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_4014);
        SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);
        LoadGoodsPrefabs();
    }

    /// <summary>
    /// Keys each output prefab by its ID string so CreateGoods can look it up through info.ID. A
    /// second call on one instance would throw on a duplicate key.
    /// </summary>
    void LoadGoodsPrefabs()
    {
        string[] array = {
            StuffItems.S_4015.ToString(),
            StuffItems.S_4016.ToString(),
        };

        for (int i = 0; i < array.Length; i++)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), array[i]);
            m_GoodsPrefabsDic.Add(array[i], prefab);
        }
    }

    /// <summary>
    /// Picks the clip by machine level: with OperationLv 2, PLAY loops "2_play_lv2". WAIT also
    /// zeroes the timer and clears the machine info, and COMPLETE reuses the wait clip.
    /// </summary>
    private void SetFriedShrimpMotion(FRIEDSHRIMP_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        int ID = m_MachineInfo.OperationLv;

        switch (m_CurMotion)
        {
            case FRIEDSHRIMP_MOTION.WAIT:
                m_Time = 0;
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait_lv" + ID, false);
                break;
            case FRIEDSHRIMP_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "1_wait_lv" + ID, false);
                break;
            case FRIEDSHRIMP_MOTION.PLAY:
                // Only the fry sound is kept, so it can be stopped, paused and resumed; the
                // DANAGER sound is not tracked.
                m_Sound = Sound.Play(SND.SHRIMP_FRY_SND);
                m_Ani.state.SetAnimation(0, "2_play_lv" + ID, true);
                break;
            case FRIEDSHRIMP_MOTION.DANAGER:
                Sound.Play(SND.SUSHI_FRY_SND);
                m_Ani.state.SetAnimation(0, "3_danger_lv" + ID, true);
                break;
            default:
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

    /// <summary>
    /// If no sound is tracked but the machine is still frying, a new fry loop is started so the
    /// frying stays audible.
    /// </summary>
    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else if(m_CurMotion == FRIEDSHRIMP_MOTION.PLAY) {
            m_Sound = Sound.Play(SND.SHRIMP_FRY_SND);
        }
    }

    /// <summary>
    /// Does nothing during an image tutorial. In PLAY, time builds up to m_MakeTime. In DANAGER it
    /// advances only while neither IT_0004 nor ITI_0004 is in use. With a make time of 5 and a burn
    /// time of 3, waste appears 8 seconds after frying starts.
    /// </summary>
    private void CheckFriedShrimpTimer()
    {
        if (ImageTutorialManager.Instance.m_IsTutorial)
        {
            return;
        }

        switch (m_CurMotion)
        {
            case FRIEDSHRIMP_MOTION.PLAY:
                m_Time += Time.deltaTime;
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.DANAGER);
                }
                break;
            case FRIEDSHRIMP_MOTION.DANAGER:
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0004) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0004))
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        CreateGoods(m_MachineInfo.Waste);
                        m_Time = 0;
                        // Played after CreateGoods has already put the machine back in WAIT.
                        Sound.Play(SND.BURNING_SND);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ignored unless the tutorial manager accepts a press on this object's name. A press in WAIT
    /// loads the input stuff and starts Making. A press in DANAGER collects the first output. A
    /// press in PLAY does nothing.
    /// </summary>
    public void ClickFriedShrimp()
    {
        if (!TutorialManager.Instance.IsButtonDown(name))
        {
            return;
        }

        if (m_CurMotion == FRIEDSHRIMP_MOTION.WAIT)
        {
            m_BurnTime = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            int needTime = 0;
            m_MachineInfo.Making(out needTime);
            m_BurnTime = needTime;
            SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.PLAY);
        }
        else if (m_CurMotion == FRIEDSHRIMP_MOTION.DANAGER)
        {
            CreateGoods(m_MachineInfo.Output[0]);
        }
    }

    /// <summary>
    /// Runs once for each of SlotCount slots; a slot with no free SECOND table makes no bowl. With
    /// SlotCount 2 and one free table, one bowl is placed. The machine always ends in WAIT.
    /// </summary>
    private void CreateGoods(StuffInfo info)
    {
        StopSound();

        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int empty_idx = -1;
            empty_idx = ThemeManager.Instance.m_SushiShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (empty_idx == -1)
            {
                continue;
            }
            // The key must be S_4015 or S_4016, since those are the only prefabs loaded;
            // m_CompleteGoods keeps only the last bowl made.
            m_CompleteGoods = Instantiate(m_GoodsPrefabsDic[info.ID.ToString()]);
            MyAssetBundle.ChangeShader(m_CompleteGoods);

            Vector3 pos = ThemeManager.Instance.m_SushiShop.GetTablePos(TABLE_TYPE.SECOND, empty_idx);
            Bowl bowl = m_CompleteGoods.AddComponent<Bowl>();
            bowl.InitBowl(info, TABLE_TYPE.SECOND, empty_idx, pos, ThemeManager.Instance.m_SushiShop.GetTableScale(TABLE_TYPE.SECOND, empty_idx));

            ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
        }

        SetFriedShrimpMotion(FRIEDSHRIMP_MOTION.WAIT);
    }
}
