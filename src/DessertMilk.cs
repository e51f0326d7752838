/*
 * Runs the dessert-shop milk machine that fills empty milk tables with bowls of product. The
 * parameterless InitDessertMilk only shows a locked machine with no MachineInfo. The other
 * overload sets up the machine data and starts in WAIT when open or ROCK when locked. While open,
 * Update checks once a second for an empty milk table and, if the machine is idle, feeds the fixed
 * S_20017 input into MachineInfo and switches to PLAY. After the make time, CreateGoods places
 * B_20005 bowls on free FOURTH tables and the machine returns to WAIT.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;

public class DessertMilk : MonoBehaviour
{
    /// <summary>
    /// The timing values are kept as byte arrays and read and written only through MemEnc.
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

    byte[] _checktime = null;
    float m_CheckTime
    {
        get { return MemEnc.GetFloat(_checktime); }
        set { _checktime = MemEnc.SetFloat(value); }
    }

    MachineInfo m_MachineInfo;
    SkeletonAnimation m_Ani;
    DESSERT_MILK_MOTION m_CurMotion;
    /// <summary>
    /// Only an open machine runs the once-a-second table check, and nothing in this class moves a
    /// locked one out of ROCK.
    /// </summary>
    bool m_Open;
    GameObject m_GoodsPrefab;
    StuffInfo m_InputStuff;

    enum DESSERT_MILK_MOTION
    {
        NONE,
        WAIT,
        PLAY,
        ROCK,
    }

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckDessertMilkTimer();
    }

    void CheckDessertMilkTimer()
    {
        if (m_Open)
        {
            // The check timer resets to zero rather than subtracting, so any overshoot is dropped.
            // Frames of 0.6 and 0.5 trigger one check at 1.1, and counting starts again at 0.
            m_CheckTime += Time.deltaTime;
            if (m_CheckTime >= 1.0f)
            {
                CheckMilkTable();
                m_CheckTime = 0.0f;
            }
        }

        switch (m_CurMotion)
        {
            case DESSERT_MILK_MOTION.PLAY:
                m_Time += Time.deltaTime;
                // With an OperationTime of 5, PLAY lasts until m_Time reaches 5. Goods are then
                // made, and WAIT resets the timer.
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0.0f;
                    CreateGoods();
                    SetDessertMilkMotion(DESSERT_MILK_MOTION.WAIT);
                }
                break;
        }
    }

    /// <summary>
    /// Starts a batch only when the shop reports an empty milk table and the machine is idle in
    /// WAIT, so a running batch is never restarted.
    /// </summary>
    void CheckMilkTable()
    {
        if (ThemeManager.Instance.m_DessertShop.GetEmptyMilkTable())
        {
            if (m_CurMotion == DESSERT_MILK_MOTION.WAIT)
            {
                int burnTime = 0;

                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out burnTime);
                SetDessertMilkMotion(DESSERT_MILK_MOTION.PLAY);
            }
        }
    }

    /// <summary>
    /// Locked display version. m_MachineInfo stays null and no Complete handler is attached, so
    /// SetDessertMilkMotion falls back to price level 1.
    /// </summary>
    public void InitDessertMilk()
    {
        this.gameObject.name = "NotOpenDessertMilk";
        this.gameObject.transform.position = new Vector3(-844.0f, -28.0f, -120.0f);
        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        SetDessertMilkMotion(DESSERT_MILK_MOTION.ROCK);
        MyAssetBundle.ChangeShader(this.gameObject);
    }

    public void InitDessertMilk(MachineInfo info, bool open)
    {
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_20017);
        m_Open = open;
        this.gameObject.name = "DessertMilk";
        this.gameObject.transform.position = new Vector3(-844.0f, -28.0f, -120.0f);
        m_MachineInfo = info;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += CompleteDessertMilkMotion;
        if (m_Open)
        {
            SetDessertMilkMotion(DESSERT_MILK_MOTION.WAIT);
        }
        else
        {
            SetDessertMilkMotion(DESSERT_MILK_MOTION.ROCK);
        }

        MyAssetBundle.ChangeShader(this.gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_20005");
    }

    void SetDessertMilkMotion(DESSERT_MILK_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        // Animation names carry the machine level, so OperationLv 2 picks "01_wait_lv2" or
        // "02_play_lv2". Without MachineInfo the level is 1.
        int price_lv = 0;
        if(m_MachineInfo == null)
        {
            price_lv = 1;
        }
        else
        {
            price_lv = m_MachineInfo.OperationLv;
        }

        switch (m_CurMotion)
        {
            case DESSERT_MILK_MOTION.WAIT:
                m_Time = 0.0f;
                m_Ani.state.SetAnimation(0, "01_wait_lv" + price_lv, true);
                break;
            case DESSERT_MILK_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "02_play_lv" + price_lv, true);
                break;
            case DESSERT_MILK_MOTION.ROCK:
                m_Ani.state.SetAnimation(0, "03_lock", true);
                break;
        }
    }

    void CompleteDessertMilkMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {

    }

    /// <summary>
    /// Tries to place one bowl per machine slot, each on a free FOURTH table. When
    /// GetEmptyTableIndex returns -1 that bowl is skipped, so fewer than SlotCount bowls can
    /// appear.
    /// </summary>
    void CreateGoods()
    {
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int table_id = -1;
            table_id = ThemeManager.Instance.m_DessertShop.GetEmptyTableIndex(TABLE_TYPE.FOURTH);

            if (table_id == -1)
            {
                continue;
            }

            Vector3 pos = ThemeManager.Instance.m_DessertShop.GetTablePos(TABLE_TYPE.FOURTH, table_id);
            Vector3 scale = ThemeManager.Instance.m_DessertShop.GetTableScale(TABLE_TYPE.FOURTH, table_id);
            CreateBowl(m_MachineInfo.Output[0], table_id, pos, scale);
        }
    }

    /// <summary>
    /// Creates a Combine bowl holding the product at the table's position and scale, then registers
    /// it with the shop through an AddBowlList message.
    /// </summary>
    void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
    {
        GameObject bowl = Instantiate(m_GoodsPrefab) as GameObject;

        MyAssetBundle.ChangeShader(bowl);
        bowl.transform.localPosition = pos;

        Bowl script = bowl.AddComponent<Bowl>();
        script.InitBowl("B_20005", TABLE_TYPE.FOURTH, table_id, bowl.transform.position, scale, GoodsType.Combine);
        script.AddStuff(stuff);

        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", script);
    }
}
