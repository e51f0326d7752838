/*
 * Runs a fryer that, when clicked while waiting, plays a start animation and two timed play
 * phases, then places finished items on free SECOND tables. InitFoodTruckFry sets the name,
 * position, skin and timing, then enters WAIT. Update drives the timer only in PLAY_1 and PLAY_2.
 * Completion of the START animation moves to PLAY_1, and each play phase lasts half the operation
 * time. The end of PLAY_2 creates the goods and returns to WAIT, which clears the MachineInfo.
 */
using UnityEngine;
using Spine.Unity;


public class FoodTruckFry : MonoBehaviour
{
    private enum FOODTRUCK_FRY_MOTION
    {
        NONE = 0,
        WAIT = 1,
        START = 2,
        PLAY_1 = 3,
        PLAY_2 = 4,
    }

    private SkeletonAnimation m_Ani;
    private FOODTRUCK_FRY_MOTION m_CurMotion;

    private byte[] _maketime;
    /// <summary>
    /// Stored as a byte array and converted through MemEnc. The value is the full operation time
    /// across both play phases.
    /// </summary>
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

    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;

    private GameObject m_GoodsPrefab;
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckFoodTruckFryTimer();
    }

    /// <summary>
    /// The Complete handler must be attached before anything leaves START. The goods prefab for
    /// S_21027 is loaded once here and reused by every CreateGoods call.
    /// </summary>
    public void InitFoodTruckFry(MachineInfo info)
    {
        m_MachineInfo = info;
        gameObject.name = info.ID.ToString();

        gameObject.transform.position = new Vector3(751.9f, -448.8f, -100f);

        m_Time = 0;
        m_MakeTime = info.OperationTime;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        m_Ani.state.Complete += EndFoodTruckFryMotion;

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_21026);
        SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_21027.ToString());
    }

    /// <summary>
    /// Each play phase uses half the operation time. For example, 6 seconds gives 3 seconds per
    /// phase and 6 in total.
    /// </summary>
    private float GetMakeTime()
    {
        return m_MakeTime / 2f;
    }

    private void SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        // Animation names carry the price level of S_21026, so level 3 gives "2_start_lv3". The
        // play animations append the level without "lv".
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_21026.ToString());

        switch (m_CurMotion)
        {
            case FOODTRUCK_FRY_MOTION.WAIT:
                m_Time = 0;
                // Entering WAIT resets the timer and empties the MachineInfo for the next batch.
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait_lv" + price_lv, true);
                break;

            case FOODTRUCK_FRY_MOTION.START:
                Sound.Play(SND.JAPAN_STREET_FRY_SND);
                m_Ani.state.SetAnimation(0, "2_start_lv" + price_lv, false);
                break;

            case FOODTRUCK_FRY_MOTION.PLAY_1:
                Sound.Play(SND.TEPAN_EGG_MACHINE_SND);
                m_Ani.state.SetAnimation(0, "3_play_1nd_" + price_lv, true);
                break;

            case FOODTRUCK_FRY_MOTION.PLAY_2:
                m_Ani.state.SetAnimation(0, "3_play_2nd_" + price_lv, true);
                break;
        }
    }

    /// <summary>
    /// Only START advances on completion. PLAY_1 leaves only through the timer.
    /// </summary>
    private void EndFoodTruckFryMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case FOODTRUCK_FRY_MOTION.START:
                SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION.PLAY_1);
                break;
        }
    }

    private void CheckFoodTruckFryTimer()
    {
        switch (m_CurMotion)
        {
            case FOODTRUCK_FRY_MOTION.PLAY_1:
                m_Time += Time.deltaTime;
                // The timer restarts between phases, so each phase is timed separately.
                if (m_Time >= GetMakeTime())
                {
                    m_Time = 0;
                    SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION.PLAY_2);
                }
                break;

            case FOODTRUCK_FRY_MOTION.PLAY_2:
                m_Time += Time.deltaTime;
                if (m_Time >= GetMakeTime())
                {
                    CreateGoods();
                    m_Time = 0;
                    SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION.WAIT);
                }
                break;
        }
    }

    /// <summary>
    /// Clicks in the tutorial or outside WAIT do nothing. The out time from Making is discarded;
    /// the phases are timed from m_MakeTime.
    /// </summary>
    public void ClickFoodTruckFry()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return;

        if (m_CurMotion == FOODTRUCK_FRY_MOTION.WAIT)
        {
            int time = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out time);
            SetFoodTruckFryMotion(FOODTRUCK_FRY_MOTION.START);
        }
    }

    private void CreateGoods()
    {
        // Makes one item per slot count, each on an empty SECOND table. Any item for which
        // GetEmptyTableIndex returns -1 is skipped.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int pos = -1;
            pos = ThemeManager.Instance.m_JanpanishFoodTruck.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (pos == -1)
            {
                continue;
            }

            GameObject obj = Instantiate(m_GoodsPrefab);
            MyAssetBundle.ChangeShader(obj);

            Vector3 table_pos = ThemeManager.Instance.m_JanpanishFoodTruck.GetTablePos(TABLE_TYPE.SECOND, pos);

            Bowl bowl = obj.AddComponent<Bowl>();
            bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, pos, table_pos, ThemeManager.Instance.m_JanpanishFoodTruck.GetTableScale(TABLE_TYPE.SECOND, pos), string.Empty);
            // The shop is told about each bowl by sending the AddBowlList message name.
            ThemeManager.Instance.m_ObjShop.SendMessage(SHOP_CALLBACK.AddBowlList.ToString(), bowl);
        }
    }
}
