/*
 * Runs one grill slot that cooks a dropped ingredient through a timed chain of Spine animation
 * states and ends with a product or with waste. OnTriggerEnter2D picks the item and hands the slot
 * to GameManager. Collision then starts cooking by feeding MachineInfo and calling CreateBarbecue,
 * or it adds oil time through CreateBarbecueFire. Update advances m_Time through
 * CheckBarbecueTimer, while SetBarbecueMotion and the Spine Complete handler EndBarbecueMotion
 * move between states. The spawned barbecue's MyCallBack reports drag messages to Moving, which
 * pauses timing or empties the slot. InitBarbecueSlot must run first, since it sets m_MachineInfo,
 * the make time and the effect prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;

public class BarbecueSlot : MonoBehaviour
{
    /// <summary>
    /// Steam prefabs keyed by their Resources name. LoadEffectPrefabs fills it and CreateFxEffect
    /// reads it.
    /// </summary>
    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
    SkeletonAnimation m_Ani;
    /// <summary>
    /// Current cooking state. CheckBarbecueTimer, EndBarbecueMotion and ResumeSound all read it to
    /// decide what happens next.
    /// </summary>
    BARBECUE_MOTION m_CurMotion;
    int m_SlotID;
    public GameObject m_ProductObj;
    MachineInfo m_MachineInfo;

    /// <summary>
    /// The make time, elapsed time and burn time are held as byte arrays, and the properties below
    /// read and write them only through MemEnc calls.
    /// </summary>
    byte[] _maketime = null;
    int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    byte[] _time = null;
    float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    byte[] _burnime = null;
    int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }

    GameObject m_Barbecue;
    Stuff m_Stuff;
    /// <summary>
    /// True while the player holds the cooking item. While it is set, CheckBarbecueTimer stops
    /// counting and PlaySound stays silent.
    /// </summary>
    bool m_bCatch;
    /// <summary>
    /// m_SelectItem is the item OnTriggerEnter2D saw last. m_SelectStuff changes only when an
    /// ingredient is accepted into an empty slot, and only m_SelectStuff scales the make time.
    /// </summary>
    StuffItems m_SelectItem;
    StuffItems m_SelectStuff; 
    GameObject m_FxEffect;
    Sound m_Sound;

    void Update()
    {
        // Timers freeze while the game is paused or over, because deltaTime is not added on those
        // frames.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckBarbecueTimer();
    }

    /// <summary>
    /// Scales the base make time by the ingredient in the slot. For a base of 10 seconds, S_19010
    /// or S_19013 gives 5, and S_19016, S_19019 or S_19022 gives 2.5. Any other item keeps 10.
    /// </summary>
    float GetMakeTime()
    {
        float mk_time = m_MakeTime;
        
        switch (m_SelectStuff)
        {
            case StuffItems.S_19010:
            case StuffItems.S_19013:
                mk_time = m_MakeTime * 0.5f;
                break;
            case StuffItems.S_19016:
            case StuffItems.S_19019:
            case StuffItems.S_19022:
                mk_time = m_MakeTime * 0.25f;
                break;
        }
        return mk_time;
    }

    /// <summary>
    /// Advances the timer for the current state. With a make time of 10, PLAY_1 ticks until m_Time
    /// reaches 5 and then starts ACTION. ACTION is not ticked while its animation plays. PLAY_2
    /// keeps the same m_Time and ticks on to 10, so cooking takes 10 counted seconds plus the
    /// ACTION animation.
    /// </summary>
    void CheckBarbecueTimer()
    {
        if (m_bCatch)
        {
            return;
        }

        switch (m_CurMotion)
        {
            case BARBECUE_MOTION.PLAY_1:
                // In the tutorial, S_19001 does not advance here, so it stays in PLAY_1 until
                // m_Time is raised some other way, such as by CreateBarbecueFire.
                if (TutorialManager.Instance.m_IsTutorial)
                {
                    if (m_SelectStuff != StuffItems.S_19001)
                    {
                        m_Time += Time.deltaTime;
                    }
                }
                else
                {
                    m_Time += Time.deltaTime;
                }
                
                if (m_Time >= GetMakeTime() / 2.0f)
                {
                    SetBarbecueMotion(BARBECUE_MOTION.ACTION);
                }
                break;
            case BARBECUE_MOTION.PLAY_2:
                m_Time += Time.deltaTime;
                if (m_Time >= GetMakeTime())
                {
                    // m_Time is reset before DANGER so it can count toward m_BurnTime. The product
                    // is put on the Stuff at this moment.
                    m_Time = 0.0f;
                    SetBarbecueMotion(BARBECUE_MOTION.DANGER);
                    CreateStuff();
                }
                break;
            case BARBECUE_MOTION.DANGER:
                // The burn timer is not advanced while either IT_0055 item is in use or during the
                // tutorial, so the finished product then stays in DANGER.
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0055) && 
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0055) &&
                    !TutorialManager.Instance.m_IsTutorial)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0.0f;
                        SetBarbecueMotion(BARBECUE_MOTION.FAIL_START);
                        // After m_BurnTime seconds in DANGER, the product on the Stuff is replaced
                        // by the machine's waste item.
                        m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sets up the slot from the machine data before any cooking and clears MachineInfo so no
    /// earlier stuff remains. LoadEffectPrefabs uses Dictionary.Add, which throws on a repeated
    /// key, so this must run once per slot instance.
    /// </summary>
    public void InitBarbecueSlot(MachineInfo info,int id)
    {
        m_MachineInfo = info;
        m_CurMotion = BARBECUE_MOTION.NONE; 
        m_SlotID = id;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        m_MachineInfo.Clear();
        MyAssetBundle.ChangeShader(gameObject);
        LoadEffectPrefabs();
    }

    void LoadEffectPrefabs()
    {
        string[] pathArr = { "GrillWhiteSteam", "NewGrillBlackSteam" };
        for (int i = 0; i < pathArr.Length; i++)
        {
            GameObject obj = Resources.Load("Prefabs/Effect/" + pathArr[i]) as GameObject;
            m_EffectPrefabsDic.Add(pathArr[i], obj);
        }
    }

    void CreateBarbecue()
    {
        // The prefab name is built from the enum name, so S_19010 gives "Barbecue_S_19010", loaded
        // from the current area's bundle.
        string barbecue_name = "Barbecue_" + m_SelectItem;
        GameObject barbecue_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), barbecue_name);

        m_Barbecue = Instantiate(barbecue_prefab) as GameObject;
        m_Barbecue.transform.parent = this.gameObject.transform;

        Vector3 pos = this.gameObject.transform.position;
        pos.z -= 1;
        m_Barbecue.transform.position = pos;

        StuffInfo product = GameExtern.InputSutff(m_SelectItem);
        m_Stuff = m_Barbecue.AddComponent<Stuff>();
        // The Spine object starts as the raw version of the item, named with a _Raw suffix, until
        // CreateStuff or the burn step swaps its info.
        m_Stuff.InitStuffWithSpine(product, m_SelectItem + "_Raw");

        m_Barbecue.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_Ani = m_Barbecue.GetComponentInChildren<SkeletonAnimation>();

        // This Complete subscription drives the START, ACTION and FAIL_START transitions in
        // EndBarbecueMotion, and it is attached to each new barbecue instance.
        m_Ani.state.Complete += EndBarbecueMotion;
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
        // The skin name is the item's price level as text, so level 2 selects skin "2".
        m_Ani.skeleton.SetSkin(price_lv.ToString());
        SetBarbecueMotion(BARBECUE_MOTION.START);
        CreateFxEffect("GrillWhiteSteam");
        MyCallBack script = m_Barbecue.AddComponent<MyCallBack>();
        // Drag messages from the barbecue come back to this slot through Moving.
        script.SetCallBack(Moving);
        MyAssetBundle.ChangeShader(m_Barbecue);

        // The drop sound depends on the item group, and items outside these groups play none.
        switch (m_SelectItem)
        {
            case StuffItems.S_19001:
            case StuffItems.S_19004:
                Sound.Play(SND.TEPAN_GETIN_100_SND, false, false);
                break;
            case StuffItems.S_19010:
            case StuffItems.S_19013:
                Sound.Play(SND.TEPAN_GETIN_80_SND, false, false);
                break;
            case StuffItems.S_19016:
            case StuffItems.S_19019:
            case StuffItems.S_19022:
                Sound.Play(SND.TEPAN_GETIN_60_SND, false, false);
                break;
        }
    }

    /// <summary>
    /// Returns the first BoxCollider2D under the barbecue. SetBarbecueMotion turns it off during
    /// ACTION and back on in START and PLAY_2.
    /// </summary>
    BoxCollider2D GetCollider()
    {
        return m_Barbecue.GetComponentInChildren<BoxCollider2D>();
    }

    /// <summary>
    /// Plays a one-shot oil fire over the slot and adds the oil time to m_Time, which brings PLAY_1
    /// or PLAY_2 closer to its threshold. The fire object is destroyed after one play of its "fire"
    /// animation.
    /// </summary>
    void CreateBarbecueFire()
    {
        GameObject fire_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "OilFire");
        GameObject fire = Instantiate(fire_prefab) as GameObject;
        
        MyAssetBundle.ChangeShader(fire);
        fire.transform.parent = this.gameObject.transform;

        Vector3 pos = this.gameObject.transform.position;
        // The fire sits ten units lower on z than the slot, further than the barbecue itself at
        // one unit lower.
        pos.z -= 10;
        fire.transform.position = pos;

        SkeletonAnimation ani = fire.GetComponentInChildren<SkeletonAnimation>();
        Spine.Animation anim = ani.Skeleton.Data.FindAnimation("fire");

        ani.skeleton.SetToSetupPose();
        ani.state.ClearTrack(0);
        ani.state.SetAnimation(0, "fire", false);

        m_Time += BarbecueOil.Instance.GetOilTime();
        Destroy(fire, anim.duration);

        Sound.Play(SND.TEPAN_FIRE_SND, false, false);
    }

    /// <summary>
    /// Keeps at most one effect, destroying the previous one first. The new effect is parented to
    /// the barbecue so it goes away with it, and nothing is created while there is no barbecue. The
    /// name must be one of the keys loaded in LoadEffectPrefabs.
    /// </summary>
    void CreateFxEffect(string name)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        if (m_Barbecue)
        {
            m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
            m_FxEffect.transform.parent = m_Barbecue.transform;
            m_FxEffect.transform.localPosition = new Vector3(0.0f, 0.0f, m_Barbecue.transform.localPosition.z - 1);
        }
    }

    /// <summary>
    /// Receives drag messages from the barbecue's MyCallBack. Any message other than "catch" clears
    /// the hold flag and resumes sound. For "success", ResumeSound therefore runs first, and
    /// StopSound then stops whatever it resumed or started before the slot is emptied and the
    /// barbecue destroyed.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
        {
            m_bCatch = true;
            StopSound();
        }
        else
        {
            m_bCatch = false;
            ResumeSound();
        }

        if (str.Equals("success"))
        {
            StopSound();
            m_Time = 0.0f;
            m_CurMotion = BARBECUE_MOTION.NONE;
            // Clearing MachineInfo lets the next Collision start a fresh batch.
            m_MachineInfo.Clear();
            Destroy(m_Barbecue);
            m_Barbecue = null;
        }
    }

    /// <summary>
    /// Searches the machine's outputs by ID in order and returns null when none matches.
    /// </summary>
    StuffInfo GetStuffInfo(StuffItems item)
    {
        for (int i = 0; i < m_MachineInfo.Output.Count; i++)
        {
            if (m_MachineInfo.Output[i].ID == item)
            {
                return m_MachineInfo.Output[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Resets the skeleton and track 0 before every state change, so each new animation starts from
    /// the setup pose. States that need a follow-up rely on EndBarbecueMotion.
    /// </summary>
    void SetBarbecueMotion(BARBECUE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case BARBECUE_MOTION.START:
                    // START zeroes m_Time, so each new batch starts its timer from zero.
                    m_Time = 0.0f;
                    GetCollider().enabled = true;
                    m_Ani.state.SetAnimation(0, "1_start", false);
                break;

            case BARBECUE_MOTION.PLAY_1:
                    PlaySound();
                    m_Ani.state.SetAnimation(0, "2_play_1nd", true);
                break;

            case BARBECUE_MOTION.ACTION:
                    GetCollider().enabled = false;
                    m_Ani.state.SetAnimation(0, "3_action", false);
                break;

            case BARBECUE_MOTION.PLAY_2:
                    GetCollider().enabled = true;
                    m_Ani.state.SetAnimation(0, "4_play_2nd", false);         
                break;

            case BARBECUE_MOTION.DANGER:
                    m_Ani.state.SetAnimation(0, "5_danger", true);
                break;

            case BARBECUE_MOTION.FAIL_START:
                    CreateFxEffect("NewGrillBlackSteam");
                    m_Ani.state.SetAnimation(0, "6_fail_start", false);
                break;

            case BARBECUE_MOTION.FAIL:
                    StopSound();
                    m_Ani.state.SetAnimation(0, "7_fail", true);
                break;
        }
    }

    /// <summary>
    /// Spine Complete handler that chains the one-shot animations: START to PLAY_1, ACTION to
    /// PLAY_2 and FAIL_START to FAIL. It also fires for looping and other states, which pass
    /// through unchanged, so PLAY_2 ends only by the timer.
    /// </summary>
    void EndBarbecueMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case BARBECUE_MOTION.START:
                SetBarbecueMotion(BARBECUE_MOTION.PLAY_1);
                break;
            case BARBECUE_MOTION.FAIL_START:
                SetBarbecueMotion(BARBECUE_MOTION.FAIL);
                break;
            case BARBECUE_MOTION.ACTION:
                SetBarbecueMotion(BARBECUE_MOTION.PLAY_2);
                break;
        }
    }

    /// <summary>
    /// Always uses the machine's first output as the cooked product.
    /// </summary>
    void CreateStuff()
    {
        m_Stuff.SetStuffInfo(m_MachineInfo.Output[0]);
    }

    /// <summary>
    /// Starts the cooking sound for the selected item's group unless the item is being held. Other
    /// items leave m_Sound as it was.
    /// </summary>
    void PlaySound()
    {
        if (!m_bCatch)
        {
            switch (m_SelectItem)
            {
                case StuffItems.S_19001:
                case StuffItems.S_19004:
                    m_Sound = Sound.Play(SND.TEPAN_START_1, false, false);
                    break;
                case StuffItems.S_19010:
                case StuffItems.S_19013:
                    m_Sound = Sound.Play(SND.TEPAN_START_2, false, false);
                    break;
                case StuffItems.S_19016:
                case StuffItems.S_19019:
                case StuffItems.S_19022:
                    m_Sound = Sound.Play(SND.TEPAN_START_3, false, false);
                    break;
            }
        }
    }

    /// <summary>
    /// m_Sound is nulled after stopping so ResumeSound knows it must start a fresh sound.
    /// </summary>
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
    /// Resumes a paused sound. If no sound is kept and the slot is cooking, it starts a new one
    /// through PlaySound instead.
    /// </summary>
    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            switch (m_CurMotion)
            {
                case BARBECUE_MOTION.PLAY_1:
                case BARBECUE_MOTION.ACTION:
                case BARBECUE_MOTION.PLAY_2:
                case BARBECUE_MOTION.DANGER:
                    PlaySound();
                    break;
            }
        }
    }

    /// <summary>
    /// Handles an item dropped on the slot and returns true when the item was used. An empty slot
    /// feeds the item into MachineInfo and starts cooking only when Making succeeds, keeping its
    /// burn time. A busy slot accepts only S_19032, which adds oil time.
    /// </summary>
    public bool Collision(string name)
    {
        StuffInfo stuffInfo = GameExtern.InputSutff(m_SelectItem);

        if (m_Barbecue == null)
        {
            // The stuff is added before Making is checked, so it is already in MachineInfo when
            // Making returns false.
            m_MachineInfo.AddStuff(stuffInfo);
            int burnTime;
            if (!m_MachineInfo.Making(out burnTime))
            {
                return false;
            }
            m_BurnTime = burnTime;

            CreateBarbecue();
            // Undoes the 1.1 enlargement applied by Selected.
            this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            return true;
        }

        if (m_SelectItem == StuffItems.S_19032)
        {
            CreateBarbecueFire();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only objects whose name contains "S_" and whose Stuff is not a Spine type are considered.
    /// The name must also parse exactly as a StuffItems member, otherwise Enum.Parse throws.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.name.Contains("S_"))
        {
            return;
        }

        Stuff st = col.GetComponent<Stuff>();

        if (st.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }

        m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);

        // 아무것도 안구운 상태
        if (m_Barbecue == null)
        {
            // An empty slot accepts only items MachineInfo allows and records them as the stuff to
            // cook.
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                m_SelectStuff = m_SelectItem;
                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
            }
        }
        else
        { 
            // 굽고 있는 상황
            if (m_SelectItem == StuffItems.S_19032)
            {
                // Oil is offered only before the food reaches DANGER.
                if (m_CurMotion == BARBECUE_MOTION.START ||
                    m_CurMotion == BARBECUE_MOTION.PLAY_1 ||
                    m_CurMotion == BARBECUE_MOTION.ACTION ||
                    m_CurMotion == BARBECUE_MOTION.PLAY_2)
                {
                    GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {    
        GameManager.Instance.TriggerExit(this.gameObject);
    }

    /// <summary>
    /// While an item stays over the slot and GameManager's collision object is something else, the
    /// entry checks run again on each stay event, so this slot can take over as the target.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == this.gameObject)
        {
            return;
        }

        OnTriggerEnter2D(col);
    }

    /// <summary>
    /// Enlarges the slot to 1.1 as a highlight only while it is empty. UnSelected always returns it
    /// to 1.
    /// </summary>
    void Selected()
    {
        if (m_Barbecue == null)
        {
            this.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        }
    }

    void UnSelected()
    {
        this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
}
