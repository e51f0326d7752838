/*
 * Runs one tart oven as a timed state machine. It waits until clicked, then plays while a timer
 * counts up to the machine's operation time, then ends. On entering END it creates the finished
 * goods and plays a one-shot animation whose completion returns it to WAIT. InitTartOven must run
 * first: it sets the skin from operation and price level, loads the goods prefab and enters WAIT.
 * Goods are spawned as Bowl objects on free second-type tables and registered with the object
 * shop. The timer values are stored only as MemEnc byte arrays behind properties.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class TartOven : MonoBehaviour
{
    private byte[] _maketime = null;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private byte[] _time = null;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private MachineInfo m_MachineInfo;
    private SkeletonAnimation m_Ani;

    private enum TART_OVEN_MOTION
    {
        NONE = 0, WAIT, PLAY, END
    };
    private TART_OVEN_MOTION m_CurMotion;

    private GameObject m_GoodsPrefab;
    private StuffInfo m_InputStuff;

    void Update()
    {
        // While the game is paused or over, the timer does not advance, so baking time freezes.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }
        CheckTartOvenTimer();
    }

    void CheckTartOvenTimer()
    {
        switch (m_CurMotion)
        {
            case TART_OVEN_MOTION.PLAY:
                m_Time += Time.deltaTime;
                // Example: with OperationTime 5, about five seconds of unpaused frames pass before
                // END, and the reset lets the next PLAY start from zero.
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetTartOvenMotion(TART_OVEN_MOTION.END);
                }
                break;

            default:

                break;
        }
    }

    #region Init
    public void InitTartOven(MachineInfo info)
    {
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_16014);
        gameObject.name = "TartOven";
        gameObject.transform.position = new Vector3(362, -414, -120);
        m_MachineInfo = info;
        m_Time = 0;
        m_MakeTime = info.OperationTime;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteTartOvenMotion);

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16014.ToString());
        // The skin name joins both levels; for example, operation level 2 and price level 3 give
        // 2_3.
        string str = string.Format("{0}_{1}", m_MachineInfo.OperationLv, priceLv);
        m_Ani.skeleton.SetSkin(str);

        SetTartOvenMotion(TART_OVEN_MOTION.WAIT);

        MyAssetBundle.ChangeShader(this.gameObject);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_16002");
    }

    void SetTartOvenMotion(TART_OVEN_MOTION motion)
    {
        // Resetting to the setup pose and clearing track 0 stops the previous motion's bone state
        // from carrying into the new animation.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case TART_OVEN_MOTION.WAIT:
                m_Time = 0;
                m_Ani.state.SetAnimation(0, "1_wait", true);
                break;

            case TART_OVEN_MOTION.PLAY:
                Sound.Play(SND.BAKERY_OVENSTART_SND);
                m_Ani.state.SetAnimation(0, "2_play", true);
                break;

            case TART_OVEN_MOTION.END:
                Sound.Play(SND.BAKERY_OVENEND_SND);
                CreateGoods();
                m_Ani.state.SetAnimation(0, "3_end", false);
                break;
        }
    }

    void CompleteTartOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            // Complete also fires at each loop of the looping wait and play animations; those are
            // ignored, so only the one-shot end animation leads back to WAIT.
            case TART_OVEN_MOTION.END:
                SetTartOvenMotion(TART_OVEN_MOTION.WAIT);
                break;

            default:

                break;
        }
    }

    #endregion

    public void ClickTartOven()
    {
        // Clicks outside WAIT do nothing, so a new batch cannot start while one is baking or
        // ending.
        if (m_CurMotion == TART_OVEN_MOTION.WAIT)
        {
            int cnt = 0;
            // Feeds one S_16014 input into the machine info and runs Making before the timed PLAY
            // motion starts.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out cnt);

            SetTartOvenMotion(TART_OVEN_MOTION.PLAY);
        }
    }

    #region Bowl

    void CreateGoods()
    {
        // Creates one bowl per slot, each holding the first output. When GetEmptyTableIndex
        // returns -1, that bowl is skipped rather than queued.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int table = -1;
            table = ThemeManager.Instance.m_BakeryShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (table == -1)
            {
                continue;
            }

            Vector3 pos = ThemeManager.Instance.m_BakeryShop.GetTablePos(TABLE_TYPE.SECOND, table);
            Vector3 scale = ThemeManager.Instance.m_BakeryShop.GetTableScale(TABLE_TYPE.SECOND, table);

            CreateBowl(m_MachineInfo.Output[0], table, pos, scale);
        }
    }

    void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
    {
        GameObject goods = GameObject.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(goods);
        goods.transform.localPosition = pos;

        Bowl bowl = goods.AddComponent<Bowl>();
        bowl.InitBowl("B_16002", TABLE_TYPE.SECOND, table_id, goods.transform.position, scale, GoodsType.Combine);
        bowl.AddStuff(stuff);
        // Unity's SendMessage calls the object shop's AddBowlList method by name, passing the new
        // bowl.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
    }
    #endregion
}
