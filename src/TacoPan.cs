/*
 * Runs one taco frying pan in a slot, driven by its motion state. A pan in WAIT grows when
 * selected and enters READY. In READY, a dropped ingredient that completes a recipe starts
 * cooking, and START's completion moves it to COOK_1. The timer then moves it to COOK_2 at half
 * the operation time, DANGER at the full time, and FAIL after the burn time from Making; the
 * timers pause while the pan is held. A "success" drag result stops the frying sound and hands the
 * pan to TacoPanManager for removal.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class TacoPan : MonoBehaviour
{
    /// <summary>
    /// Motion states; m_CurMotion gates the timers, triggers, selection scaling and collision
    /// handling.
    /// </summary>
    public enum TACO_PAN_MOTION
    {
        NONE = 0,
        WAIT,
        READY,
        START,
        COOK_1,
        COOK_2,
        DANGER,
        FAIL,
    };
    private SkeletonAnimation m_Ani;
    private TACO_PAN_MOTION m_CurMotion;
    /// <summary>
    /// Slot number, also part of the object name.
    /// </summary>
    public int m_SlotID = 0;
    
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }
    byte[] _time;
    private float m_MakeTime
    {
        get { return MemEnc.GetFloat(_maketime); }
        set { _maketime = MemEnc.SetFloat(value); }
    }
    byte[] _maketime;
    /// <summary>
    /// Seconds DANGER may last before FAIL, taken from Making.
    /// </summary>
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burntime); }
        set { _burntime = MemEnc.SetInt(value); }
    }
    byte[] _burntime;

    private MachineInfo m_MachineInfo = null;
    /// <summary>
    /// Scale given at init; restored after selection enlarges the pan.
    /// </summary>
    private Vector3 m_OrgScale;
    
    private Sound m_Sound;
    /// <summary>
    /// True while the pan is held ("catch"), which freezes all timers.
    /// </summary>
    private bool m_bCatch = false;
    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
    GameObject m_FxEffect = null;
    
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;
        
        CheckTacoPanTimer();

    }
    
    private void CheckTacoPanTimer()
    {
        // A held pan does not cook, burn or fail.
        if(m_bCatch)
            return;

        switch(m_CurMotion)
        {
        case TACO_PAN_MOTION.COOK_1:
            m_Time += Time.deltaTime;
            // m_Time is not reset here, so COOK_2 keeps counting from the halfway point: with an
            // operation time of 8, COOK_2 starts at 4 s and DANGER at 8 s.
            if(m_Time >= m_MakeTime/2)
            {
                SetTacoPanMotion(TACO_PAN_MOTION.COOK_2);
            }
            break;
        case TACO_PAN_MOTION.COOK_2:
            // In the tutorial the timer stops at COOK_2, so the pan never reaches DANGER.
            if(TutorialManager.Instance.m_IsTutorial == true)
                return;

            m_Time += Time.deltaTime;
            if(m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetTacoPanMotion(TACO_PAN_MOTION.DANGER);
            }
            break;
        case TACO_PAN_MOTION.DANGER:
            // Either IT_0022 item in use, or the tutorial, keeps a pan in DANGER without burning.
            if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0022) == false && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0022) == false && TutorialManager.Instance.m_IsTutorial == false)
            {
                m_Time += Time.deltaTime;
                if (m_Time >= m_BurnTime)
                {
                    m_Time = 0;
                    SetTacoPanMotion(TACO_PAN_MOTION.FAIL);
                }
            }
            break;
        }
    }
    
    public void InitTacoPan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
    {
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_MachineInfo = info;
        m_SlotID = id;
        m_Time = 0;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteTacoPanMotion);
        // The name is the machine ID, an underscore and the slot ID.
        gameObject.name = info.ID + "_" + m_SlotID;
        m_OrgScale = gameObject.transform.localScale;
        // Set directly, without SetTacoPanMotion, so no clip starts until the first motion change.
        m_CurMotion = TACO_PAN_MOTION.WAIT;
        
        m_MachineInfo.Clear();


        MyAssetBundle.ChangeShader(gameObject);

        
        // MyCallBack delivers the drag results that Moving handles.
        MyCallBack c = gameObject.AddComponent<MyCallBack>();
        c.SetCallBack(Moving);

        LoadEffectPrefabs();
        
    }
    
    /// <summary>
    /// Loads both steam effects into the dictionary; Dictionary.Add throws on a repeated key, so
    /// this must run only once per pan.
    /// </summary>
    private void LoadEffectPrefabs()
    {
        string[] fxNames = {"WhiteSteam", "NewBlackSteam"};
        for (int i = 0; i < fxNames.Length; ++i)
        {
            GameObject pref = Resources.Load("Prefabs/Effect/" + fxNames[i]) as GameObject;
            m_EffectPrefabsDic.Add(fxNames[i], pref);
        }
    }
    /// <summary>
    /// WAIT replaces the track with the ready clip and clears the hold; the other motions queue
    /// their clip after the current one with AddAnimation and no delay.
    /// </summary>
    private void SetTacoPanMotion(TACO_PAN_MOTION motion)
    {
        m_CurMotion = motion;
        int lv = m_MachineInfo.OperationLv;
        switch(m_CurMotion)
        {
        case TACO_PAN_MOTION.WAIT:
            m_Time = 0;
            m_Ani.skeleton.SetToSetupPose();
            m_bCatch = false;
            m_Ani.state.SetAnimation(0, "1_ready_lv"+lv, false);
            break;
        case TACO_PAN_MOTION.READY:
            m_Ani.state.AddAnimation(0, "1_ready_lv"+lv, false, 0f);
            break;
        case TACO_PAN_MOTION.START:
            // The sound is kept so Moving can stop it when the pan is removed.
            m_Sound = Sound.Play(SND.TACO_FRYPAN_SND);
            m_Ani.state.AddAnimation(0, "2_start_lv"+lv, false, 0f);
            break;
        case TACO_PAN_MOTION.COOK_1:
            CreateFxEffect("WhiteSteam");
            m_Ani.state.AddAnimation(0, "3_play_1nd_lv"+lv, true, 0f);
            break;
        case TACO_PAN_MOTION.COOK_2:
            m_Ani.state.AddAnimation(0, "3_play_2nd_lv"+lv, true, 0f);
            break;
        case TACO_PAN_MOTION.DANGER:
            m_Ani.state.AddAnimation(0, "4_danger_lv"+lv, true, 0f);
            break;
        case TACO_PAN_MOTION.FAIL:
            CreateFxEffect("NewBlackSteam");
            m_Ani.state.AddAnimation(0, "5_fail_lv"+lv, true, 0f);
            break;
        }
    }

    /// <summary>
    /// Only START's completion changes the state; cooking and burning are driven by the timer.
    /// </summary>
    private void CompleteTacoPanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
        case TACO_PAN_MOTION.START:
            SetTacoPanMotion(TACO_PAN_MOTION.COOK_1);
            break;
        }
    }

    /// <summary>
    /// Any result other than "catch" releases the hold, so the timers resume.
    /// </summary>
    public void Moving(string str)
    {
        if(str.Equals("catch"))
        {
            m_bCatch = true;
        }
        else
        {
            m_bCatch = false;
        }
        if(str.Equals("success"))
        {
            if (m_Sound)
            {
                m_Sound.Stop();
            }
            TacoPanManager.Instance.DeleteTacoPan(this);
        }
    }

    /// <summary>
    /// Only a pan in DANGER reports true.
    /// </summary>
    public bool IsCollision()
    {
        if(m_CurMotion == TACO_PAN_MOTION.DANGER)
            return true;
        return false;
    }

    public StuffInfo GetCompleteStuff()
    {
        return m_MachineInfo.Output[0];
    }

    /// <summary>
    /// Feeds a dropped ingredient to a pan in READY and returns true when it was handled; in other
    /// motions it does nothing and returns false.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        bool bRet = false;
        switch (m_CurMotion)
        {
        case TACO_PAN_MOTION.READY:
            Stuff pStuff = obj.GetComponent<Stuff>();
            gameObject.transform.localScale = m_OrgScale;
            m_MachineInfo.AddStuff(pStuff.m_StuffInfo);
            // A non-null result means the inputs form a recipe; the skin then shows the
            // ingredient, e.g. S_8004 at level 2 gives "shrimp_2".
            if (m_MachineInfo.IsCompleteStuff() != null)
            {
                switch (pStuff.m_StuffInfo.ID)
                {
                case StuffItems.S_8001:
                    m_Ani.skeleton.SetSkin("meat_" + pStuff.m_StuffInfo.Lv);
                    break;
                case StuffItems.S_8004:
                    m_Ani.skeleton.SetSkin("shrimp_" + pStuff.m_StuffInfo.Lv);
                    break;
                }
                SetTacoPanMotion(TACO_PAN_MOTION.START);
                int burnTime = 0;
                if(!m_MachineInfo.Making(out burnTime))
                    return false;
                m_BurnTime = burnTime;
            }
            else
            {//재료가 일반결과물인 경우 처리
                // Ingredients that form no recipe send the pan back to WAIT.
                SetTacoPanMotion(TACO_PAN_MOTION.WAIT);
            }
            bRet = true;
            break;
        }
        return bRet;
    }

    /// <summary>
    /// Ignores triggers while this pan is the dragged object, triggers from names containing "UI_"
    /// or lacking "S_", and Spine stuffs; the remaining name is parsed as a StuffItems value.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)
            return;
        if ((col).name.Contains("UI_") || !(col).name.Contains("S_"))
            return;

        Stuff stuff = (col).GetComponent<Stuff>();
        if(stuff.m_Type == STUFF_TYPE.SPINE)
            return;
        StuffItems id = (StuffItems)System.Enum.Parse(typeof(StuffItems), (col).gameObject.name);
        switch (m_CurMotion)
        {
        case TACO_PAN_MOTION.WAIT:
            // Only a pan in WAIT that accepts this ingredient reports the overlap to GameManager.
            if (m_MachineInfo.IsAddStuff(id) == true)
            {
                GameManager.Instance.TriggerEnter((col).gameObject, gameObject);
            }
            break;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Re-runs the enter check each frame until this pan is the collision object, so an ingredient
    /// already overlapping is picked up once the pan is in WAIT.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;
        OnTriggerEnter2D(col);
    }
    
    /// <summary>
    /// Enlarges x and y to 1.2 times the current x scale, e.g. 1.0 becomes 1.2; only a pan in WAIT
    /// also moves to READY.
    /// </summary>
    void Selected()
    {
        switch (m_CurMotion)
        {
        case TACO_PAN_MOTION.WAIT:
            float preRationScaleFactor = gameObject.transform.localScale.x;
            preRationScaleFactor *= 1.2f;
            gameObject.transform.localScale = new Vector3(preRationScaleFactor, preRationScaleFactor, 1);
            SetTacoPanMotion(TACO_PAN_MOTION.READY);
            break;
        case TACO_PAN_MOTION.COOK_1:
        case TACO_PAN_MOTION.COOK_2:
            float rationScaleFactor = gameObject.transform.localScale.x;
            rationScaleFactor *= 1.2f;
            gameObject.transform.localScale = new Vector3(rationScaleFactor, rationScaleFactor, 1);
            break;
        }
    }

    /// <summary>
    /// Undoes Selected by restoring m_OrgScale; a READY pan goes back to WAIT.
    /// </summary>
    void UnSelected()
    {
        switch (m_CurMotion)
        {
        case TACO_PAN_MOTION.READY:
            gameObject.transform.localScale = m_OrgScale;
            SetTacoPanMotion(TACO_PAN_MOTION.WAIT);
            break;
        case TACO_PAN_MOTION.COOK_1:
        case TACO_PAN_MOTION.COOK_2:
            gameObject.transform.localScale = m_OrgScale;
            break;
        }
    }

    /// <summary>
    /// Keeps one effect per pan: the previous one is destroyed, and the new one is parented to the
    /// pan 40 units up, at a local z one less than the pan's own local z, at 1.8 scale.
    /// </summary>
    private void CreateFxEffect(string name)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
        m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
        m_FxEffect.transform.parent = this.gameObject.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 40, this.gameObject.transform.localPosition.z - 1);
        m_FxEffect.transform.localScale = new Vector3(1.8f, 1.8f, 1);
    }
}
