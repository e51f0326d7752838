/*
 * Runs one frying pan slot. Hovering and dropping stuff move it through WAIT, READY and START with
 * white steam, then into a looping PLAY. After the operation time it moves to DANGER. Unless an
 * item or the tutorial holds it, after the burn time returned by Making it moves to FAIL_PLAY with
 * black steam and then to a looping FAIL. MyCallBack strings freeze the timer while the pan is
 * caught, and "success" hands the pan to KoreanPanManager for deletion.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class KoreanPan : MonoBehaviour
{
    private SkeletonAnimation m_Ani = null;
    /// <summary>
    /// Part of the object name, e.g. "ID_SlotID".
    /// </summary>
    public int m_SlotID;

    private KOREAN_PAN_MOTION m_CurMotion;
    /// <summary>
    /// One counter serves both PLAY and DANGER; each transition resets it to zero.
    /// </summary>
    private float m_Time { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } } private byte[] _time;
    private float m_MakeTime { get { return MemEnc.GetFloat(_maketime); } set { _maketime = MemEnc.SetFloat(value); } } private byte[] _maketime;
    /// <summary>
    /// Comes from Making's out value when cooking starts.
    /// </summary>
    private int m_BurnTime { get { return MemEnc.GetInt(_burntime); } set { _burntime = MemEnc.SetInt(value); } } private byte[] _burntime;
    private MachineInfo m_MachineInfo = null;
    private Vector3 m_OrgScale = Vector3.zero;
    /// <summary>
    /// Set by Moving; while it is true, the timer does not advance in any motion.
    /// </summary>
    private bool m_bCatch = false;
    /// <summary>
    /// Only one effect exists at a time; CreateFxEffect destroys the previous one.
    /// </summary>
    private GameObject m_FxEffect = null;
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
    
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckKoreanPanTimer();
    }

    /// <summary>
    /// For example, with OperationTime 4 and a burn time of 3, PLAY lasts 4 seconds, then DANGER
    /// lasts 3 more before FAIL_PLAY.
    /// </summary>
    private void CheckKoreanPanTimer()
    {
        if (m_bCatch)
            return;

        switch (m_CurMotion)
        {
            case KOREAN_PAN_MOTION.PLAY:
                m_Time += Time.deltaTime;
                if(m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetKoreanPanMotion(KOREAN_PAN_MOTION.DANGER);
                }
                break;
            case KOREAN_PAN_MOTION.DANGER:
                // While IT_0028 or ITI_0028 is in use, or during the tutorial, the burn count does
                // not advance and the pan stays in DANGER.
                if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0028) == false && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0028) == false && TutorialManager.Instance.m_IsTutorial == false)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0;
                        SetKoreanPanMotion(KOREAN_PAN_MOTION.FAIL_PLAY);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// m_Ani must be found before SetKoreanPanMotion. Unlike the WAIT branch of the other stations,
    /// this pan's WAIT does not clear the machine, so Clear is called here. LoadEffectPrefabs uses
    /// Dictionary.Add, so a second init on the same pan would throw on duplicate keys.
    /// </summary>
    public void InitKoreanPan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
    {
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;

        m_MachineInfo = info;
        m_SlotID = id;

        m_Time = 0;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndKoreanPanMotion;

        gameObject.name = info.ID + "_" + m_SlotID;
        m_OrgScale = gameObject.transform.localScale;
        SetKoreanPanMotion(KOREAN_PAN_MOTION.WAIT);

        m_MachineInfo.Clear();

        MyAssetBundle.ChangeShader(gameObject);

        MyCallBack call = gameObject.AddComponent<MyCallBack>();
        call.SetCallBack(Moving);

        LoadEffectPrefabs();
    }

    private void LoadEffectPrefabs()
    {
        string[] effect_name = { "WhiteSteam", "NewBlackSteam" };

        for(int i = 0; i < effect_name.Length; ++i)
        {
            GameObject prefab = Resources.Load("Prefabs/Effect/" + effect_name[i]) as GameObject;
            m_EffectPrefabsDic.Add(effect_name[i], prefab);
        }
    }

    /// <summary>
    /// Clip names end with OperationLv; for example, level 2 gives "2_play_lv2". WAIT also resets
    /// the timer and the caught flag.
    /// </summary>
    private void SetKoreanPanMotion(KOREAN_PAN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        int lv = m_MachineInfo.OperationLv;
        switch(m_CurMotion)
        {
            case KOREAN_PAN_MOTION.WAIT:
                m_Time = 0;
                m_bCatch = false;
                m_Ani.state.SetAnimation(0, "0_wait_lv" + lv, false);                
                break;
            case KOREAN_PAN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "0_wait_lv" + lv, false);
                break;
            case KOREAN_PAN_MOTION.START:
                Sound.Play(SND.KOREAN_FRY_SND);
                // Steam starts with the cooking, and FAIL_PLAY replaces it with black steam.
                CreateFxEffect("WhiteSteam");
                m_Ani.state.SetAnimation(0, "1_start_lv" + lv, false);
                break;
            case KOREAN_PAN_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "2_play_lv" + lv, true);
                break;
            case KOREAN_PAN_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, "3_danger_lv" + lv, true);
                break;
            case KOREAN_PAN_MOTION.FAIL_PLAY:
                CreateFxEffect("NewBlackSteam");
                m_Ani.state.SetAnimation(0, "4_fail_start_lv" + lv, false);
                break;
            case KOREAN_PAN_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "5_fail_lv" + lv, true);
                break;            
        }
    }

    /// <summary>
    /// Only START and FAIL_PLAY chain onward. The looping PLAY, DANGER and FAIL clips are left
    /// through the timer or through Moving.
    /// </summary>
    private void EndKoreanPanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case KOREAN_PAN_MOTION.START:
                SetKoreanPanMotion(KOREAN_PAN_MOTION.PLAY);
                break;
            case KOREAN_PAN_MOTION.FAIL_PLAY:
                SetKoreanPanMotion(KOREAN_PAN_MOTION.FAIL);
                break;            
        }
    }

    /// <summary>
    /// Any string other than "catch" releases the timer; "success" also removes the pan through the
    /// manager.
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
            KoreanPanManager.Instance.DeleteKoreanPan(this);
        }
    }

    public bool IsCollision()
    {
        if (m_CurMotion == KOREAN_PAN_MOTION.DANGER)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the first entry of the machine's output.
    /// </summary>
    public StuffInfo GetCompleteStuff()
    {
        return m_MachineInfo.Output[0];
    }

    /// <summary>
    /// Only READY accepts the drop, and it returns true there. If the added stuff completes a
    /// recipe, the skin follows the ingredient; for example, S_10013 at level 2 gives "bulgogi_2",
    /// while other IDs keep the current skin. START is set before Making runs, and Making's time
    /// becomes the burn time. An incomplete recipe returns to WAIT with the stuff kept in the
    /// machine.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        bool bCheck = false;

        switch (m_CurMotion)
        {
            case KOREAN_PAN_MOTION.READY:
                Stuff stuff = obj.GetComponent<Stuff>();
                gameObject.transform.localScale = m_OrgScale;
                
                m_MachineInfo.AddStuff(stuff.m_StuffInfo);
                if (m_MachineInfo.IsCompleteStuff() != null)
                {
                    switch(stuff.m_StuffInfo.ID)
                    {
                        case StuffItems.S_10013:
                            m_Ani.skeleton.SetSkin("bulgogi_" + stuff.m_StuffInfo.Lv);
                            break;
                        case StuffItems.S_10010:
                            m_Ani.skeleton.SetSkin("egg_" + stuff.m_StuffInfo.Lv);
                            break;
                        case StuffItems.S_10016:
                            m_Ani.skeleton.SetSkin("jeon_" + stuff.m_StuffInfo.Lv);
                            break;
                    }
                    
                    SetKoreanPanMotion(KOREAN_PAN_MOTION.START);

                    int time = 0;
                    if (m_MachineInfo.Making(out time) == false)
                        return false;
                    m_BurnTime = time;
                }
                else
                {
                    SetKoreanPanMotion(KOREAN_PAN_MOTION.WAIT);
                }
                bCheck = true;
                break;            
        }

        return bCheck;
    }

    /// <summary>
    /// Ignored while this pan is the selected object, for names containing "UI_" or lacking "S_",
    /// and for Stuff of the SPINE type.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)
            return;

        if (col.name.Contains("UI_"))
            return;

        if (col.name.Contains("S_") == false)
            return;
        
        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
            return;
        
        StuffItems selectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
        switch (m_CurMotion)
        {
            case KOREAN_PAN_MOTION.WAIT:                
                if (m_MachineInfo.IsAddStuff(selectItem) == false)
                    return;

                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
                break;
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Enter logic repeats each stay frame until GameManager records this pan as the collision
    /// object.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    private void Selected()
    {
        if (m_CurMotion != KOREAN_PAN_MOTION.WAIT)
            return;

        // Scaling by 1.2 is applied to the current x; the WAIT check keeps repeated calls from
        // compounding.
        float scale = gameObject.transform.localScale.x;
        scale *= 1.2f;
        gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

        SetKoreanPanMotion(KOREAN_PAN_MOTION.READY);
    }

    private void UnSelected()
    {
        if (m_CurMotion != KOREAN_PAN_MOTION.READY)
            return;

        gameObject.transform.localScale = m_OrgScale;
        SetKoreanPanMotion(KOREAN_PAN_MOTION.WAIT);
    }

    /// <summary>
    /// The effect becomes a child placed 20 units left. Its local z is the pan's own local z minus
    /// one.
    /// </summary>
    private void CreateFxEffect(string name)
    {
        if (m_FxEffect)
            Destroy(m_FxEffect);
        
        m_FxEffect = (GameObject)Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = this.gameObject.transform;
        m_FxEffect.transform.localPosition = new Vector3(-20, 0, this.gameObject.transform.localPosition.z - 1);
    }
}
