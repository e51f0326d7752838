/*
 * Runs one grill slot: a dropped ingredient that the slot's MachineInfo accepts spawns a cooking
 * object above the slot, and that object's Spine animation moves through START, PLAY, DANGER,
 * FAIL_START and FAIL. Update advances a shared timer on every unpaused frame. After m_MakeTime
 * the object's stuff becomes the cooked output, and after m_BurnTime in DANGER it becomes waste.
 * Trigger callbacks report hovering stuff to GameManager, BrazierManager later calls Collision to
 * commit the drop, and the MyCallBack on the cooking object calls Moving, where "success" removes
 * the object and reopens the slot. InitBrazier must run before the slot receives any triggers or
 * drops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Brazier : MonoBehaviour
{

    Spine.Unity.SkeletonAnimation m_Ani;
    BRAZIER_MOTION m_CurMotion;

    int m_SlotID;
    
    public GameObject m_ProductObj;

    MachineInfo m_MachineInfo;

    GameObject m_GalbiPrefab;

    /// <summary>
    /// Each timer value lives in a byte array, and every read and write goes through MemEnc via the
    /// property, so code should use the property and not the array.
    /// </summary>
    byte[] _maketime;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    byte[] _burnime;
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }

    public GameObject m_BrazierObj;

    private Stuff m_Stuff;

    /// <summary>
    /// True while the cooking object is held ("catch"); it pauses the timer in both PLAY and
    /// DANGER.
    /// </summary>
    private bool m_bCatch = false;

    private CircleCollider2D m_Collider;

    private StuffItems m_SelectItem;

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckDonutTimer();

    }

    /// <summary>
    /// m_Time is set back to 0 at each transition, so PLAY and DANGER each count from their own
    /// start. With OperationTime 5 and a burn time of 3, PLAY turns to DANGER after about 5 seconds
    /// of frames and DANGER fails about 3 seconds later.
    /// </summary>
    private void CheckDonutTimer()
    {
        switch (m_CurMotion)
        {

            case BRAZIER_MOTION.PLAY:
                if (!m_bCatch)
                {
                    m_Time += Time.deltaTime;

                    if (m_Time >= m_MakeTime)
                    {
                        m_Time = 0f;

                        // The cooked result is looked up in the machine's Output list;
                        // GetStuffInfo returns null when S_10020 is not in it.
                        m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_10020));
                        SetBrazierMotion(BRAZIER_MOTION.DANGER);
                    }
                }
                break;

            case BRAZIER_MOTION.DANGER:
                // Burning is suspended while IT_0028 or ITI_0028 is in the in-use item list, or
                // while the object is held.
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0028) &&
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0028) && !m_bCatch)
                {
                    m_Time += Time.deltaTime;

                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0;
                        SetBrazierMotion(BRAZIER_MOTION.FAIL_START);
                        // The stuff is replaced by the machine's waste entry, and black steam
                        // replaces any current effect.
                        m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                        CreateFxEffect("NewBlackSteam");
                    }
                }
                break;


        }
    }

    GameObject m_FxEffect;
    Vector3 m_OrgScale = Vector3.zero;
    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// At most one effect exists at a time, because the previous one is destroyed first even when
    /// no cooking object is present. The name must be a key loaded by LoadEffectPrefabs, or the
    /// dictionary lookup throws.
    /// </summary>
    private void CreateFxEffect(string name)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        if (m_BrazierObj)
        {
            m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
            m_FxEffect.transform.parent = m_BrazierObj.transform;
            m_FxEffect.transform.localPosition = new Vector3(0, 0, m_BrazierObj.transform.localPosition.z - 1f);
        }
    }

    public void InitBrazier(MachineInfo info, int id)
    {
        m_Collider = gameObject.GetComponent<CircleCollider2D>();
        m_MachineInfo = info;
        m_CurMotion = BRAZIER_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0f;
        // Only the make time is fixed here; the burn time is taken from MachineInfo.Making on each
        // accepted drop in Collision.
        m_MakeTime = info.OperationTime;
        MyAssetBundle.ChangeShader(gameObject);

        m_GalbiPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "GalbiStuff");


        // Captured once so that Selected, UnSelected and Collision can restore the slot's resting
        // scale.
        m_OrgScale = gameObject.transform.localScale;


        LoadEffectPrefabs();
    }

    /// <summary>
    /// Dictionary.Add throws on a key that already exists, so this may run only once per instance.
    /// </summary>
    private void LoadEffectPrefabs()
    {
        string[] effectArr = new string[] { "GrillWhiteSteam", "NewBlackSteam" };
        for (int i = 0; i < effectArr.Length; i++)
        {
            GameObject effectObj = Resources.Load("Prefabs/Effect/" + effectArr[i]) as GameObject;
            m_EffectPrefabsDic.Add(effectArr[i], effectObj);
        }
    }

    /// <summary>
    /// Places the cooking object 10 units above the slot and 1 unit nearer in z, and shrinks it 5%
    /// per slot index (slot 2 gives 0.9). It then starts the START motion and disables the slot
    /// collider, so no further drop can land until Moving("success") turns the collider back on.
    /// </summary>
    private void CreateGalbi()
    {
        m_BrazierObj = Instantiate(m_GalbiPrefab);
        m_BrazierObj.transform.parent = gameObject.transform;
        Vector3 pos = gameObject.transform.position;
        pos.y += 10f;
        pos.z -= 1f;
        m_BrazierObj.transform.position = pos;

        StuffInfo info = GameExtern.InputSutff(StuffItems.S_10019);

        m_Stuff = m_BrazierObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(info, StuffItems.S_10019.ToString() + "_" + "Raw");

        m_BrazierObj.transform.localScale = new Vector3(1f - (0.05f * m_SlotID), 1f - (0.05f * m_SlotID), 1f);

        m_Ani = m_BrazierObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin("dduck_" + info.Lv);
        // Completion events drive the chained motions in EndBrazierMotion.
        m_Ani.state.Complete += EndBrazierMotion;

        SetBrazierMotion(BRAZIER_MOTION.START);

        m_Collider.enabled = false;

        MyCallBack callback = m_BrazierObj.AddComponent<MyCallBack>();

        callback.SetCallBack(Moving);
        MyAssetBundle.ChangeShader(m_BrazierObj);
    }

    /// <summary>
    /// Any string other than "catch" clears the held flag, so timers resume once the object is let
    /// go.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
            m_bCatch = true;
        else
            m_bCatch = false;

        if (str.Equals("success"))
        {
            m_Time = 0;
            m_CurMotion = BRAZIER_MOTION.NONE;
            m_Collider.enabled = true;
            // Emptying the MachineInfo lets the next drop start from no ingredients.
            m_MachineInfo.Clear();
            Destroy(m_BrazierObj);
            m_BrazierObj = null;

        }
    }

    /// <summary>
    /// Resets the pose and track 0, then plays a name built from step, motion and OperationLv; for
    /// example, level 2 in PLAY gives "3_play_lv2". Only WAIT resets the timer, and NONE leaves the
    /// track empty.
    /// </summary>
    private void SetBrazierMotion(BRAZIER_MOTION motion)
    {
        m_CurMotion = motion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        int lv = m_MachineInfo.OperationLv;

        switch (m_CurMotion)
        {
            case BRAZIER_MOTION.WAIT:
                m_Time = 0;
                m_Ani.state.SetAnimation(0, ("1_wait_lv" + lv), true);
                break;
            case BRAZIER_MOTION.START:
                Sound.Play(SND.KOREAN_BROIL_SND, false, false);
                CreateFxEffect("GrillWhiteSteam");
                m_Ani.state.SetAnimation(0, ("2_start_lv"+lv), false);
                break;
            case BRAZIER_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, ("3_play_lv" + lv), true);
                break;
            case BRAZIER_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, ("4_danger_lv" + lv), true);
                break;
            case BRAZIER_MOTION.FAIL_START:
                m_Ani.state.SetAnimation(0, ("5_fail_start_lv" + lv), false);
                break;
            case BRAZIER_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, ("6_fail_lv" + lv), true);
                break;
        }
    }

    /// <summary>
    /// Only the one-shot START and FAIL_START advance to their follow-up motion; looping motions
    /// fire Complete on every loop and are ignored here.
    /// </summary>
    private void EndBrazierMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {

        switch (m_CurMotion)
        {
            case BRAZIER_MOTION.START:
                SetBrazierMotion(BRAZIER_MOTION.PLAY);
                break;
            case BRAZIER_MOTION.FAIL_START:
                SetBrazierMotion(BRAZIER_MOTION.FAIL);
                break;
        }
    }

    private StuffInfo GetStuffInfo(StuffItems item)
    {
        for (int i = 0; i < m_MachineInfo.Output.Count; i++)
        {
            if (item == m_MachineInfo.Output[i].ID)
            {

                return m_MachineInfo.Output[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Commits a drop by starting from an empty MachineInfo and adding the item that
    /// OnTriggerEnter2D stored in m_SelectItem. It returns false without spawning anything when a
    /// cooking object already exists or when Making refuses, and returns true after spawning the
    /// object and restoring the scale.
    /// </summary>
    public bool Collision(string name)
    {
        m_MachineInfo.Clear();

        StuffInfo info = GameExtern.InputSutff(m_SelectItem);


        if (m_BrazierObj == null)
        {
            m_MachineInfo.AddStuff(info);

            int burn;
            if (!m_MachineInfo.Making(out burn))
                return false;

            m_BurnTime = burn;

            CreateGalbi();

            gameObject.transform.localScale = m_OrgScale;

            return true;
        }
        return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {

        // Only colliders whose name contains "S_" and whose Stuff is not a Spine type are
        // considered.
        if (!col.name.Contains("S_"))
            return;

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
            return;

        if (m_BrazierObj == null)
        {
            // Enum.Parse requires the object's name to be exactly a StuffItems member name, or it
            // throws.
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }


    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Repeats the enter check on each stay frame until GameManager records this slot as the
    /// collision target, so an item that is already inside still gets reported.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }


    /// <summary>
    /// Enlarges the slot by 10% only while it is empty; UnSelected restores the saved scale in
    /// every state.
    /// </summary>
    void Selected()
    {
        if (m_BrazierObj == null)
        {
            Vector3 scale = new Vector3(m_OrgScale.x * 1.1f, m_OrgScale.y * 1.1f, 1f);
            gameObject.transform.localScale = scale;
        }
    }

    void UnSelected()
    {
        gameObject.transform.localScale = m_OrgScale;
    }
}
