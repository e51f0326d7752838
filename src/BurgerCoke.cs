/*
 * Runs one slot of a machine as a Spine-animated state machine. InitBurgerCoke places the slot at
 * one of three fixed positions, picks its skin and play speed, and parks it in WAIT. While it
 * waits, a dragged item that the MachineInfo accepts is reported to GameManager, and a later
 * Collision call feeds that item plus S_12020 into the MachineInfo and starts the sequence if
 * Making succeeds. Complete events then move START to PLAY to COMPLETE to GOODS, where a Bowl
 * holding the first output is spawned. The slot returns to WAIT only when that bowl's callback
 * reports success.
 */
using UnityEngine;
using Spine;

public class BurgerCoke : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;
    BURGER_COKE_MOTION m_CurMotion;
    int m_SlotID;
    public GameObject m_ProductObj;
    MachineInfo m_MachineInfo;
    private byte[] _timescale;
    private byte[] _oldtimescale;

    StuffItems m_SelectItem;

    /// <summary>
    /// Indexed by slot id in InitBurgerCoke, so only ids 0 to 2 are valid; a larger id throws
    /// IndexOutOfRangeException.
    /// </summary>
    Vector3[] m_CokePos = new Vector3[3] {
        new Vector3(-583.0f, -131.0f, -160.0f), new Vector3(-684.0f, -131.0f, -150.0f), new Vector3(-787.0f, -131.0f, -140.0f)
    };

    private float m_TimeScale
    {
        get { return MemEnc.GetFloat(_timescale); }
        set { _timescale = MemEnc.SetFloat(value); }
    }

    GameObject m_GoodsPrefab;

    private float m_OldTimeScale
    {
        get { return MemEnc.GetFloat(_oldtimescale); }
        set { _oldtimescale = MemEnc.SetFloat(value); }
    }

    enum BURGER_COKE_MOTION
    {
        NONE = 0,
        WAIT,
        START,
        PLAY,
        COMPLETE,
        GOODS
    };

    void Start()
    {
        
    }

    void Update()
    {

    }

    /// <summary>
    /// Saves the current speed before freezing it, so ResumeGame depends on PauseGame having stored
    /// a value first.
    /// </summary>
    public void PauseGame()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }

    public void ResumeGame()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    /// <summary>
    /// Must run before the other members, since it fetches m_Ani, sets m_MachineInfo and subscribes
    /// EndBurgerCokeMotion to the Complete event that drives every motion change.
    /// </summary>
    public void InitBurgerCoke(MachineInfo info, int id)
    {
        gameObject.transform.position = m_CokePos[id];
        m_MachineInfo = info;
        m_SlotID = id;

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndBurgerCokeMotion;

        int burgerlevel = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_12018.ToString());
        int cokelevel = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_12020.ToString());

        // The skin name joins the two price levels, e.g. levels 2 and 3 select skin "2_3".
        m_Ani.skeleton.SetSkin(burgerlevel + "_" + cokelevel);

        Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("2_play_lv1");

        // Example: a 2-second lv1 play clip and an OperationTime of 6 give m_TimeScale 3, so PLAY
        // runs at speed 1/3 and the clip lasts 6 seconds. The duration is always read from the lv1
        // clip, whatever the operation level.
        m_TimeScale = info.OperationTime / ani.duration;

        gameObject.name = info.ID + "_" + m_SlotID;

        SetBurgerCokeMotion(BURGER_COKE_MOTION.WAIT);
        m_MachineInfo.Clear();

        MyAssetBundle.ChangeShader(gameObject);
        string sname = GameExtern.Instance.GetAreaString();
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(sname, BowlItems.B_12003.ToString());
    }

    /// <summary>
    /// Resets the skeleton to its setup pose and empties track 0 before starting the new clip, so
    /// no pose from the previous clip carries over. Clip names take the current OperationLv as a
    /// suffix, e.g. level 2 plays "1_start_lv2".
    /// </summary>
    void SetBurgerCokeMotion(BURGER_COKE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;

        int level = m_MachineInfo.OperationLv;
        switch (m_CurMotion)
        {
            case BURGER_COKE_MOTION.WAIT:
                {
                    m_Ani.timeScale = 1.0f;
                    m_MachineInfo.Clear();
                    m_Ani.state.SetAnimation(0, "4_wait_lv" + level, true);
                }
                break;
            case BURGER_COKE_MOTION.START:
                {
                    Sound.Play(SND.BURGER_SIDE_3_SND);
                    Sound.Play(SND.BURGER_DRINK_SND);
                    m_Ani.state.SetAnimation(0, "1_start_lv" + level, false);
                }
                break;
            case BURGER_COKE_MOTION.PLAY:
                {
                    m_Ani.timeScale = 1.0f / m_TimeScale;
                    m_Ani.state.SetAnimation(0, "2_play_lv" + level, false);
                }
                break;
            case BURGER_COKE_MOTION.COMPLETE:
                {
                    m_Ani.timeScale = 1.0f;
                    m_Ani.state.SetAnimation(0, "3_end_lv" + level, false);
                }
                break;
            // Loops the same wait clip as WAIT but leaves m_CurMotion at GOODS, so the WAIT checks
            // in Collision, OnTriggerEnter2D and Selected refuse new items until DeleteCoke runs.
            case BURGER_COKE_MOTION.GOODS:
                {
                    CreateBowl(m_MachineInfo.Output[0]);
                    m_Ani.state.SetAnimation(0, "4_wait_lv" + level, true);
                }
                break;
        }
    }

    /// <summary>
    /// Spine calls this each time a clip finishes or loops. WAIT and GOODS have no case here, so
    /// their looping wait clip causes no transition.
    /// </summary>
    void EndBurgerCokeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case BURGER_COKE_MOTION.START:
                {
                    SetBurgerCokeMotion(BURGER_COKE_MOTION.PLAY);
                }
                break;
            case BURGER_COKE_MOTION.PLAY:
                {
                    SetBurgerCokeMotion(BURGER_COKE_MOTION.COMPLETE);
                }
                break;

            case BURGER_COKE_MOTION.COMPLETE:
                {
                    SetBurgerCokeMotion(BURGER_COKE_MOTION.GOODS);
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
    /// Returns true only when the slot was waiting and Making succeeded; the hover scale is then
    /// reset and START begins.
    /// </summary>
    public bool Collision(string name)
    {
        StuffInfo sinfo = GameExtern.InputSutff(m_SelectItem);

        if (this.m_CurMotion == BURGER_COKE_MOTION.WAIT)
        {
            this.m_MachineInfo.AddStuff(GameExtern.InputSutff(StuffItems.S_12020));
            this.m_MachineInfo.AddStuff(sinfo);

            int time;
            if (this.m_MachineInfo.Making(out time) == false)
                return false;

            gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            this.SetBurgerCokeMotion(BURGER_COKE_MOTION.START);

            return true;
        }

        return false;
    }


    /// <summary>
    /// Spawns the product as a child at a fixed local offset, registers it with the shop object
    /// through SendMessage to AddBowlList, and attaches a MyCallBack that reports back to
    /// DeleteCoke.
    /// </summary>
    void CreateBowl(StuffInfo stuff)
    {
        GameObject prefab = (GameObject)Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(prefab);
        prefab.transform.parent = gameObject.transform;
        prefab.transform.localPosition = new Vector3(-19.0f, -34.4999695f, -1.0f);
        Bowl boowlobj = prefab.AddComponent<Bowl>();
        boowlobj.InitBowl(BowlItems.B_12003.ToString(), TABLE_TYPE.THIRD, 0, prefab.transform.position, new Vector3(1.0f, 1.0f, 1.0f), GoodsType.Combine);
        boowlobj.AddStuff(stuff);
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", boowlobj);

        MyCallBack myback = (MyCallBack)prefab.AddComponent<MyCallBack>();
        myback.SetCallBack(DeleteCoke);
    }

    /// <summary>
    /// Only the string "success" frees the slot; any other value leaves it in GOODS.
    /// </summary>
    void DeleteCoke(string str)
    {
        if (str.Equals("success") == true)
        {
            SetBurgerCokeMotion(BURGER_COKE_MOTION.WAIT);
        }
    }

    /// <summary>
    /// Ignores colliders whose name lacks "S_" and Stuff of type SPINE. Enum.Parse throws when the
    /// object name is not exactly a StuffItems member name. The item is remembered for Collision
    /// even when the MachineInfo rejects it, but only an accepted item is passed to GameManager.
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

        if (m_CurMotion == BURGER_COKE_MOTION.WAIT)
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

    /// <summary>
    /// Repeats the enter check during an ongoing overlap unless GameManager already holds this
    /// object as its collision target, so the slot can become the target again without a new enter
    /// event.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    void Selected()
    {
        if (m_CurMotion == BURGER_COKE_MOTION.WAIT)
            gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
    }

    void UnSelected()
    {
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
}
