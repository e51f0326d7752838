/*
 * Runs a samosa fryer that starts on a click and puts finished goods onto free third-type shop
 * tables. A click in WAIT prepares m_MachineInfo and plays the start clip, whose Complete event
 * moves the fryer to COOK_1. The timer then spends m_MakeTime in COOK_1 and the same again in
 * COMPLETE. At the end it creates the goods and returns to WAIT. Unlike RassiMixer, this class
 * attaches no sale callback, so the fryer accepts the next click as soon as it is back in WAIT.
 */
using UnityEngine;

/// <summary>
/// 모든 상전 공용 기계인 사모사 프라이 클래스
/// </summary>
public class SamosaFry : MonoBehaviour
{
    /// <summary>
    /// 기계의 모션
    /// </summary>
    private enum SAMOSA_MOTION
    {
        NONE = 0,

        WAIT,
        START,
        COOK_1,
        COMPLETE
    };

    private Spine.Unity.SkeletonAnimation m_Ani;    /// 기계 애니 정보
    private SAMOSA_MOTION m_CurMotion;      /// 현재 모션 정보

    /// <summary>
    /// Both times exist only as MemEnc byte arrays, so every read decodes and every write
    /// re-encodes.
    /// </summary>
    private byte[] _maketime;
    private float m_MakeTime        /// 만드는 시간
    {
        get { return MemEnc.GetFloat(_maketime); }
        set { _maketime = MemEnc.SetFloat(value); }
    }

    private byte[] _time;
    private float m_Time        /// 체크용 타임
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private MachineInfo m_MachineInfo;      /// 기계 정보
    private StuffInfo m_InputStuff;         /// 기계에 넣을 음식

    private GameObject m_GoodsPrefab;       /// 완성 음식 프리팹

    private void Update()
    {
        if (GameManager.Instance.m_bPause == true ||
            GameManager.Instance.m_bGameOver == true)
        {
            return;
        }

        CheckSamosaFryTimer();
    }

    /// <summary>
    /// 기계에 필요한 정보를 설정한다
    /// </summary>
    /// <param name="info"></param>
    public void InitSamosaFry(MachineInfo info)
    {
        m_MachineInfo = info;

        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(-469.0f, -441.0f, -100f);

        m_Time = 0.0f;
        // This is half of OperationTime, because two timed stages each use it; dividing by 2.0f
        // keeps fractions, so an OperationTime of 5 gives 2.5 seconds per stage.
        m_MakeTime = (info.OperationTime / 2.0f);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Complete is used only to leave START; completions of the looping clips are ignored.
        m_Ani.state.Complete += EndSamosaFryMotion;

        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_7009);

        // WAIT clears m_MachineInfo, so it must come after the info is set above.
        SetSamosaFryMotion(SAMOSA_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_7010");
    }

    /// <summary>
    /// 모션을 셋팅
    /// </summary>
    /// <param name="motion"></param>
    private void SetSamosaFryMotion(SAMOSA_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case SAMOSA_MOTION.WAIT:
                // Clearing here is safe because CheckSamosaFryTimer calls CreateGoods, which reads
                // Output[0], before it switches to WAIT.
                m_MachineInfo.Clear();

                m_Ani.state.SetAnimation(0, "0_wait", true);
                break;
            case SAMOSA_MOTION.START:
                m_Ani.state.SetAnimation(0, "1_start", false);
                break;
            case SAMOSA_MOTION.COOK_1:
                m_Ani.state.SetAnimation(0, "2_play_1nd", true);
                break;
            case SAMOSA_MOTION.COMPLETE:
                // Despite its name, COMPLETE is a second cooking stage with its own clip; goods
                // appear only when it times out.
                m_Ani.state.SetAnimation(0, "2_play_2nd", true);
                break;
        }
    }

    /// <summary>
    /// 모션이 끝나는 경우 다음 모션으로 넘겨준다
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="loopcnt"></param>
    private void EndSamosaFryMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case SAMOSA_MOTION.START:
                SetSamosaFryMotion(SAMOSA_MOTION.COOK_1);
                break;
        }
    }

    /// <summary>
    /// 시간 체크 및 종료 처리
    /// </summary>
    private void CheckSamosaFryTimer()
    {
        switch (m_CurMotion)
        {
            case SAMOSA_MOTION.COOK_1:
                m_Time += Time.deltaTime;

                if (m_Time >= m_MakeTime)
                {
                    // Resetting lets COMPLETE measure its own m_MakeTime from zero.
                    m_Time = 0;

                    SetSamosaFryMotion(SAMOSA_MOTION.COMPLETE);
                }
                break;
            case SAMOSA_MOTION.COMPLETE:
                m_Time += Time.deltaTime;

                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0;

                    // Goods are created before WAIT, because WAIT's Clear would remove the
                    // Output[0] that CreateGoods reads.
                    CreateGoods();
                    SetSamosaFryMotion(SAMOSA_MOTION.WAIT);
                }
                break;
        }
    }

    /// <summary>
    /// 기계 클릭처리 (요리를 시작하도록)
    /// </summary>
    public void ClickSamosaFry()
    {
        // The tutorial can block clicks on this machine, found by the ID name that InitSamosaFry
        // gave it.
        if(TutorialManager.Instance.IsButtonDown(gameObject.name) == false)
        {
            return;
        }

        // Clicks during any other motion are ignored, so only one batch fries at a time.
        if (m_CurMotion == SAMOSA_MOTION.WAIT)
        {
            int OrderCnt = 0;

            // Making fills Output[0], which CreateGoods reads after both timed stages; OrderCnt is
            // not used.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out OrderCnt);

            Sound.Play(SND.CURRY_SAMOSA_FRY_SND);

            SetSamosaFryMotion(SAMOSA_MOTION.START);
        }
    }

    /// <summary>
    /// 실제로 가게에 출력되는 푸드 정보 생성
    /// </summary>
    private void CreateGoods()
    {
        // Each pass asks for a free table again. A pass that gets -1 creates nothing, and that
        // item is not kept for later.
        for (int i = 0; i < m_MachineInfo.SlotCount; i++)
        {
            int emptyindex = -1;
            emptyindex = ThemeManager.Instance.m_CurryShop.GetEmptyTableIndex(TABLE_TYPE.THIRD);
            if (emptyindex == -1)
            {
                continue;
            }

            GameObject goods = Instantiate(m_GoodsPrefab);
            MyAssetBundle.ChangeShader(goods);
            Vector3 pos = ThemeManager.Instance.m_CurryShop.GetTablePos(TABLE_TYPE.THIRD, emptyindex);

            Bowl goodsinfo = goods.AddComponent<Bowl>();
            // Position and scale come from the chosen table, so each bowl takes that table's
            // layout.
            goodsinfo.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.THIRD, emptyindex, pos,
                                ThemeManager.Instance.m_CurryShop.GetTableScale(TABLE_TYPE.THIRD, emptyindex), string.Empty);

            // SendMessage calls AddBowlList by name, so renaming it breaks the call without a
            // compile error.
            ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", goodsinfo);
        }
    }
}
