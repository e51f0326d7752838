/*
 * Runs a lassi mixer that cooks without player input and keeps its finished drink beside itself
 * until that drink sells. Entering WAIT loads the input item into m_MachineInfo and plays the wait
 * clip once; the clip's Complete event starts PLAY. When the timer then expires, CreateGoods runs
 * and the mixer switches to COMPLETE, which loops the wait clip with no further transition. Only a
 * success result from the goods' callback, DeleteGoods, returns the mixer to WAIT and restarts the
 * cycle.
 */
using UnityEngine;

/// <summary>
/// 모든 상점에 사용되는 라씨 믹서 클래스
/// </summary>
public class RassiMixer : MonoBehaviour
{
    /// <summary>
    /// 기계의 모션
    /// </summary>
    private enum RASSIMIXER_MOTION
    {
        NONE = 0,

        WAIT,
        PLAY,
        COMPLETE
    };

    /// <summary>
    /// This value indexes m_RassiPos, so it must be 0, 1 or 2.
    /// </summary>
    private int m_SlotID;       /// 기계 아이디
    private Spine.Unity.SkeletonAnimation m_Ani;        /// 기계 애니
    private RASSIMIXER_MOTION m_CurMotion;      /// 기계 모션 정보

    /// <summary>
    /// Kept only through MemEnc byte arrays; every read decodes and every write re-encodes.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime      /// 만드는 시간
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private byte[] _time;
    private float m_Time        /// 체크용 시간
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private MachineInfo m_MachineInfo;      /// 기계 정보
    private StuffInfo m_InputStuff;         /// 기계에 넣을 음식

    private GameObject m_GoodsPrefab;   /// 완성 음식 프리팹

    private Vector3[] m_RassiPos = new Vector3[]
    {
        new Vector3(-544f, -160f, -160f),
        new Vector3(-638f, -168f, -150f),
        new Vector3(-732f, -174f, -140f)
    };

    private void Update()
    {
        if (GameManager.Instance.m_bPause == true ||
            GameManager.Instance.m_bGameOver == true)
        {
            return;
        }

        CheckRassiMixerTimer();
    }

    /// <summary>
    /// 기계에 필요한 정보를 넣어준다
    /// </summary>
    /// <param name="info"></param>
    public void InitRassiMixer(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;

        gameObject.name = info.ID.ToString();
        gameObject.transform.position = m_RassiPos[m_SlotID];

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_7011);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Complete only advances the WAIT state. COMPLETE loops the wait clip too, but
        // EndRassiMixerMotion ignores it.
        m_Ani.state.Complete += EndRassiMixerMotion;

        m_MakeTime = info.OperationTime;

        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

        // WAIT uses m_MachineInfo, m_InputStuff and m_Ani, all set above, because it prepares the
        // output at once.
        SetRassiMixerMotion(RASSIMIXER_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);

        // The prefab is only needed once PLAY times out, so loading it after WAIT is early enough.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_7012");
    }

    /// <summary>
    /// 모션을 셋팅한다
    /// </summary>
    /// <param name="motion"></param>
    private void SetRassiMixerMotion(RASSIMIXER_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case RASSIMIXER_MOTION.WAIT:
                m_Time = 0;

                // Restores normal speed; the doubled rate set by PLAY stays through COMPLETE until
                // this line.
                m_Ani.timeScale = 1.0f;
                m_MachineInfo.Clear();
                {
                    // Preparing here instead of on a click makes Output[0] ready for CreateGoods
                    // when PLAY ends; OrderCnt is not used.
                    int OrderCnt = 0;
                    m_MachineInfo.AddStuff(m_InputStuff);
                    m_MachineInfo.Making(out OrderCnt);
                }

                m_Ani.state.SetAnimation(0, "0_wait", false);
                break;
            case RASSIMIXER_MOTION.PLAY:
                int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_7011.ToString());
                m_Ani.timeScale = 2.0f;
                // The play clip depends on price level; for example, level 2 plays 1_play2.
                m_Ani.state.SetAnimation(0, "1_play" + priceLv, true);
                break;
            case RASSIMIXER_MOTION.COMPLETE:
                // The wait clip loops, and its completions are not handled in this state, so the
                // mixer stays idle until DeleteGoods receives success.
                m_Ani.state.SetAnimation(0, "0_wait", true);
                break;
        }
    }

    /// <summary>
    /// 모션이 끝나는 경우 다음 모션으로 넘겨준다
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="loopcnt"></param>
    private void EndRassiMixerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case RASSIMIXER_MOTION.WAIT:
                // Playing the sound here ties it to the end of the wait clip, not to a click.
                Sound.Play(SND.CURRY_MIXER_SND);
                SetRassiMixerMotion(RASSIMIXER_MOTION.PLAY);
                break;
        }
    }

    /// <summary>
    /// 시간 체크 및 만들어진 푸드 컨트롤
    /// </summary>
    private void CheckRassiMixerTimer()
    {
        if(m_CurMotion == RASSIMIXER_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;

            // Example: with an OperationTime of 4, the drink appears on the first frame after four
            // accumulated seconds of PLAY.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;

                CreateGoods(m_MachineInfo.Output[0]);
                SetRassiMixerMotion(RASSIMIXER_MOTION.COMPLETE);
                
            }
        }
    }

    /// <summary>
    /// 실제 가게에 출력되는 푸드 생성
    /// </summary>
    /// <param name="stuff"></param>
    private void CreateGoods(StuffInfo stuff)
    {
        GameObject goods = Instantiate(m_GoodsPrefab);

        // shader
        MyAssetBundle.ChangeShader(goods);

        // parent
        goods.transform.parent = gameObject.transform;
        // This offset is local to the mixer, so goods.transform.position below, read after
        // parenting, is already the world position.
        goods.transform.localPosition = new Vector3(-57.11548f, -10.0f, -1.0f);

        // goods info
        Bowl goodsinfo = goods.AddComponent<Bowl>();
        goodsinfo.InitBowl(stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(1.0f, 1.0f, 1.0f), string.Empty);
        // SendMessage calls AddBowlList by name, so renaming that method breaks this call without
        // a compile error.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", goodsinfo);

        // callback
        MyCallBack callback = goods.AddComponent<MyCallBack>();
        // This callback is the only path back to WAIT, through DeleteGoods.
        callback.SetCallBack(this.DeleteGoods);
    }

    /// <summary>
    /// 음식이 팔리는 경우 다음 음식을 만들 수 있도록 모션을 변경한다
    /// </summary>
    /// <param name="str"></param>
    private void DeleteGoods(string str)
    {
        // Any other result leaves the mixer in COMPLETE.
        if (str.Equals("success"))
        {
            SetRassiMixerMotion(RASSIMIXER_MOTION.WAIT);
        }
    }
}
