/*
 * Runs one grill slot as a timed cooking state machine that handles one item at a time. An
 * accepted item's trigger records it, and Collision hands it to the MachineInfo; when Making
 * succeeds, CreatePatty spawns a Spine-animated Stuff and starts the START clip. Complete events
 * and the per-frame timer then advance START, PLAY_1, TURN, PLAY_2 and DANGER, setting the Stuff
 * to the S_12002 output at DANGER and to the waste item once the burn time runs out. While the
 * patty is held the timers stop, and a "success" callback empties the slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class BurgerGrillSlot : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;
    GURGERGRILL_MOTION m_CurMotion;
    int m_SlotID;
    public GameObject m_ProductObj;
    MachineInfo m_MachineInfo;

    /// <summary>
    /// Cook time, burn time and the elapsed timer are kept as MemEnc byte arrays behind int and
    /// float properties.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }
    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }
    private byte[] _burnime;
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }

    GameObject m_PattyPrefab;
    public GameObject m_PattyObj;
    Stuff m_Stuff;

    /// <summary>
    /// Set while the patty's callback reports it as held; the timers and PlaySound do nothing while
    /// it is true.
    /// </summary>
    bool m_bCatch;

    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    BoxCollider2D m_Collider;
    StuffItems m_SelectItem;

    tk2dSprite m_Spr;

    GameObject m_FxEffect;

    Sound m_Sound = null;

    void Start()
    {

    }

    void Update()
    {
        // Timers advance only while the game is neither paused nor over, so that time is never
        // counted.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckBurgerGrillTimer();
    }

    /// <summary>
    /// Each side gets half the operation time, divided as a float, e.g. 7 gives 3.5 seconds.
    /// </summary>
    float GetMakeTime()
    {
        float time = (float)m_MakeTime;
        return time / 2.0f;
    }

    /// <summary>
    /// Example with OperationTime 10: PLAY_1 turns after 5 seconds, PLAY_2 reaches DANGER after
    /// another 5, and DANGER fails after m_BurnTime seconds. m_Time is reset at each step, and TURN
    /// adds nothing to it.
    /// </summary>
    void CheckBurgerGrillTimer()
    {
        switch (m_CurMotion)
        {
            case GURGERGRILL_MOTION.PLAY_1:
                {
                    if (!m_bCatch)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= GetMakeTime())
                        {
                            // 2nd
                            m_Time = 0;
                            SetBurgerGrillMotion(GURGERGRILL_MOTION.TURN);
                        }
                    }
                }
                break;

            case GURGERGRILL_MOTION.PLAY_2:
                {
                    if (!m_bCatch)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= GetMakeTime())
                        {
                            m_Time = 0;
                            // The output is assigned as DANGER begins, so a fully cooked patty
                            // already carries the S_12002 result.
                            SetBurgerGrillMotion(GURGERGRILL_MOTION.DANGER);
                            CreateStuff();
                        }
                    }
                }
                break;

            case GURGERGRILL_MOTION.DANGER:
                {
                    // While IT_0034 or ITI_0034 is in the active item list, the DANGER timer never
                    // advances and the patty cannot burn.
                    if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0034) == false &&
                        GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0034) == false)
                    {
                        if (!m_bCatch)
                        {
                            m_Time += Time.deltaTime;
                            if (m_Time >= (float)m_BurnTime)
                            {
                                m_Time = 0;
                                SetBurgerGrillMotion(GURGERGRILL_MOTION.FAIL);
                                m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                                CreateFxEffect("NewGrillBlackSteam");
                            }
                        }
                    }
                }
                break;
        }
    }

    void CreateStuff()
    {
        m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_12002));
    }

    /// <summary>
    /// Keeps at most one effect by destroying the previous one. A new effect is made only while a
    /// patty exists and is parented to it, so it is destroyed along with the patty. The name must
    /// be a key loaded by LoadEffectPrefabs, or the lookup throws.
    /// </summary>
    void CreateFxEffect(string name)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        if(m_PattyObj)
        {
            m_FxEffect = (GameObject)Instantiate(m_EffectPrefabsDic[name]);
            m_FxEffect.transform.parent = m_PattyObj.transform;
            m_FxEffect.transform.localPosition = new Vector3(0.0f, -30.0f, m_PattyObj.transform.localPosition.z - 1.0f);
        }
    }

    /// <summary>
    /// Call once per component: LoadEffectPrefabs adds fixed keys, and Dictionary.Add throws on a
    /// duplicate. When show is false the collider is disabled, so the slot receives no trigger
    /// events.
    /// </summary>
    public void InitBurgerGrillSlot(MachineInfo info, int id, bool show)
    {
        m_Spr = gameObject.GetComponent<tk2dSprite>();
        m_MachineInfo = info;
        m_CurMotion = GURGERGRILL_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0;
        m_MakeTime = info.OperationTime;
        MyAssetBundle.ChangeShader(gameObject);
        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        if (show)
            m_Spr.color = new Color(255f, 255f, 255f, 0f);
        else
        {
            m_Collider.enabled = false;
            m_Spr.color = new Color(255f, 255f, 255f, 255f);
        }
        m_PattyPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_12001_Beef");
        LoadEffectPrefabs();
    }

    void LoadEffectPrefabs()
    {
        string[] prefabnames = { "GrillWhiteSteam", "NewGrillBlackSteam" };
        for (int i = 0; i < prefabnames.Length; ++i)
        {
            GameObject prefab = Resources.Load("Prefabs/Effect/" + prefabnames[i]) as GameObject;
            m_EffectPrefabsDic.Add(prefabnames[i], prefab);
        }
    }

    /// <summary>
    /// Placed 5 units to the right of the slot in world space and shrunk by row: slot ids 0-1 keep
    /// scale 1.0, 2-3 get 0.9 and 4-5 get 0.8. The collider stays disabled until the "success"
    /// callback, so no second item can land while cooking.
    /// </summary>
    void CreatePatty()
    {
        m_PattyObj = (GameObject)Instantiate(m_PattyPrefab);
        m_PattyObj.transform.parent = gameObject.transform;
        Vector3 pos = gameObject.transform.position;
        pos.x += 5.0f;
        m_PattyObj.transform.position = pos;
        StuffInfo sinfo = GameExtern.InputSutff(m_SelectItem);
        m_Stuff = m_PattyObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(sinfo, StuffItems.S_12001.ToString() + "_Raw");
        int rate = m_SlotID / 2;
        m_PattyObj.transform.localScale = new Vector3(1.0f - ((float)rate * 0.1f), 1.0f - ((float)rate * 0.1f), 1.0f);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndBurgerGrillMotion;

        int patliy = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_12001.ToString());
        m_Ani.skeleton.SetSkin(patliy.ToString());

        SetBurgerGrillMotion(GURGERGRILL_MOTION.START);
        m_Collider.enabled = false;
        MyCallBack myback = (MyCallBack)m_PattyObj.AddComponent<MyCallBack>();
        myback.SetCallBack(Moving);

        MyAssetBundle.ChangeShader(m_PattyObj);
        CreateFxEffect("GrillWhiteSteam");
    }

    /// <summary>
    /// "catch" freezes the timers and stops the sound; any other string unfreezes them and resumes
    /// it. On "success" it then also stops the sound, returns to NONE, clears the MachineInfo and
    /// destroys the patty, which reopens the slot.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch") == true)
        {
            m_bCatch = true;
            StopSound();
        }
        else
        {
            m_bCatch = false;
            ResumeSound();
        }

        if (str.Equals("success") == true)
        {
            StopSound();
            m_Time = 0.0f;
            m_CurMotion = GURGERGRILL_MOTION.NONE;
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            Destroy(m_PattyObj);
            m_PattyObj = null;
        }
    }

    /// <summary>
    /// Pose and track 0 are reset before the new clip. Sound starts in both PLAY states, stops on
    /// TURN and FAIL, and carries on unchanged into DANGER.
    /// </summary>
    void SetBurgerGrillMotion(GURGERGRILL_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case GURGERGRILL_MOTION.START:
                {
                    m_Time = 0.0f;
                    Sound.Play(SND.BURGER_GETIN_SND);
                    m_Ani.state.SetAnimation(0, "1_start", false);
                }
                break;
            case GURGERGRILL_MOTION.PLAY_1:
                {
                    PlaySound();
                    m_Ani.state.SetAnimation(0, "2_play_1nd", true);
                }
                break;
            case GURGERGRILL_MOTION.TURN:
                {
                    StopSound();
                    m_Ani.state.SetAnimation(0, "2_play_1nd_turn", false);
                }
                break;
            case GURGERGRILL_MOTION.PLAY_2:
                {
                    PlaySound();
                    m_Ani.state.SetAnimation(0, "2_play_2nd", true);
                }
                break;
            case GURGERGRILL_MOTION.DANGER:
                {
                    m_Ani.state.SetAnimation(0, "3_danger", true);
                }
                break;
            case GURGERGRILL_MOTION.FAIL_START:
                {
                    m_Ani.state.SetAnimation(0, "4_failstart", false);
                }
                break;
            case GURGERGRILL_MOTION.FAIL:
                {
                    StopSound();
                    m_Ani.state.SetAnimation(0, "5_fail", true);
                }
                break;
        }
    }

    void PlaySound()
    {
        if (!m_bCatch)
        {
            m_Sound = Sound.Play(SND.BURGER_BURNING_SND);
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
    /// With no held sound, a new one starts only in PLAY_1, PLAY_2 or DANGER, and PlaySound still
    /// refuses while the patty is caught.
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
                case GURGERGRILL_MOTION.PLAY_1:
                case GURGERGRILL_MOTION.PLAY_2:
                case GURGERGRILL_MOTION.DANGER:
                    PlaySound();
                    break;
            }
        }
    }

    /// <summary>
    /// PLAY_1, PLAY_2 and DANGER loop and advance only through the timer; this handler moves on
    /// only after one-shot clips.
    /// </summary>
    void EndBurgerGrillMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case GURGERGRILL_MOTION.START:
                {
                    SetBurgerGrillMotion(GURGERGRILL_MOTION.PLAY_1);
                }
                break;
            case GURGERGRILL_MOTION.TURN:
                {
                    SetBurgerGrillMotion(GURGERGRILL_MOTION.PLAY_2);
                }
                break;
            case GURGERGRILL_MOTION.FAIL_START:
                {
                    SetBurgerGrillMotion(GURGERGRILL_MOTION.FAIL);
                }
                break;
        }
    }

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
    /// Clearing first keeps repeated calls from stacking items in the MachineInfo. The time
    /// returned by Making becomes the DANGER burn limit. Returns false when a patty already exists
    /// or Making fails.
    /// </summary>
    public bool Collision(string name)
    {
        m_MachineInfo.Clear();
        // 빠르게 클릭했을때, 여러개 생성되는 문제 해결

        StuffInfo sinfo = GameExtern.InputSutff(m_SelectItem);
        if (m_PattyObj == null)
        {
            m_MachineInfo.AddStuff(sinfo);
            int time;
            if (m_MachineInfo.Making(out time) == false)
                return false;
            m_BurnTime = time;
            CreatePatty();
            gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same filter and Enum.Parse rule as on entry, but gated on having no patty rather than on the
    /// current motion.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name.Contains("S_") == false)
            return;

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }

        if (m_PattyObj == null)
        {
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

    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    /// <summary>
    /// Enlarges only an empty slot to mark it as a target.
    /// </summary>
    void Selected()
    {
        if (m_PattyObj == null)
            gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
    }

    void UnSelected()
    {
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
}
