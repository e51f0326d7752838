/*
 * Runs a rice cauldron as a Spine animation state machine that cycles WAIT, START, PLAY, END and
 * back to WAIT. A click on the machine in WAIT feeds the input stuff into MachineInfo and starts
 * the cycle. Update counts PLAY time against the operation time. The animation Complete callback
 * moves START to PLAY and END to WAIT, and refills the rice servings. Clicking the spawned rice
 * object hands one bowl to the shop and lowers the serving count, which UpdateRice shows by
 * swapping the rice texture.
 */
using System;
using Spine.Unity;
using UnityEngine;

public class Cauldron : MonoBehaviour
{
    /// <summary>
    /// Supplies the skin level, operation time, slot count and recipe; it is cleared and refilled
    /// for every batch.
    /// </summary>
    private MachineInfo m_MachineInfo = null;
    private SkeletonAnimation m_Ani = null;
    
    /// <summary>
    /// NONE holds only until InitCauldron sets WAIT.
    /// </summary>
    private enum CAULDRON_MOTION
    {
        NONE = 0,
        WAIT,
        START,
        PLAY,
        END,
    }
    private CAULDRON_MOTION m_CurMotion = CAULDRON_MOTION.NONE;
    /// <summary>
    /// Whole seconds held through MemEnc byte arrays; the float m_Time is compared against it in
    /// CheckCauldronTimer.
    /// </summary>
    private int m_MakeTime { get { return MemEnc.GetInt(_maketime); } set { _maketime = MemEnc.SetInt(value); } } private byte[] _maketime;
    private float m_Time { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } } private byte[] _time;
    private GameObject m_GoodsPrefab = null;
    private StuffInfo m_InputStuff = null;
    private GameObject m_Rice = null;
    /// <summary>
    /// First output of the batch made in PreparedRice; it is passed to every bowl served.
    /// </summary>
    private StuffInfo m_CompleteStuff = null;
    /// <summary>
    /// Servings left; it is set to SlotCount after each batch and lowered by one per bowl served.
    /// </summary>
    private int m_RiceCnt { get { return MemEnc.GetInt(_ricecnt); } set { _ricecnt = MemEnc.SetInt(value); } } private byte[] _ricecnt;
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // Rice is not served while GameManager holds a selected object.
            if (GameManager.Instance.m_SelectObj != null)
                return;

            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction raycast from the click's world point returns the collider under the
            // cursor.
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit.collider != null && hit.collider.gameObject.name.Equals("KoreanRice") && m_RiceCnt > 0)
            {
                // The count drops only when CreateBowl returns true, so a refused bowl keeps its
                // serving.
                if (ThemeManager.Instance.m_KoreanShop.CreateBowl(BowlItems.B_10001.ToString(), TABLE_TYPE.FIRST, m_CompleteStuff))
                {
                    --m_RiceCnt;
                    UpdateRice();
                }
            }     
        }

        // The timer advances every unpaused frame, whether or not there was a click.
        CheckCauldronTimer();
    }

    /// <summary>
    /// Only PLAY accumulates time. For example, with OperationTime 5 at 60 fps, about 300 frames
    /// pass before END.
    /// </summary>
    private void CheckCauldronTimer()
    {
        if (m_CurMotion == CAULDRON_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0f;
                SetCauldronMotion(CAULDRON_MOTION.END);
            }
        }
    }
    /// <summary>
    /// Order matters here: m_Ani must exist before SetCauldronMotion, m_InputStuff before
    /// PreparedRice, and m_GoodsPrefab before CreateRice instantiates it.
    /// </summary>
    public void InitCauldron(MachineInfo info)
    {
        m_MachineInfo = info;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

        // skin
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        // This handler is the only thing that advances START and END, so it must be attached
        // before any motion plays.
        m_Ani.state.Complete += EndCauldronMotion;

        m_Time = 0f;
        m_MakeTime = info.OperationTime;

        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(-843, -426, -150);

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_10001);
        MyAssetBundle.ChangeShader(gameObject);
        SetCauldronMotion(CAULDRON_MOTION.WAIT);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanRice");
        // The cauldron starts with a finished batch: PreparedRice makes the output at once and
        // spawns full rice.
        PreparedRice();
        CreateEmptyBowl();
    }

    /// <summary>
    /// The bowl sprite follows the price level of B_10001; for example, level 2 selects
    /// "UI_B_10001_2". The instance is not kept in a field.
    /// </summary>
    private void CreateEmptyBowl()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_B_10001");
        GameObject goods = Instantiate(prefab);
        goods.transform.localPosition = new Vector3(-399.6538f, -481.6792f, -100);
        MyAssetBundle.ChangeShader(goods);

        int lv = ModelManager.Instance.GetItemData().GetPriceLv("B_10001");
        tk2dSprite spr = goods.GetComponentInChildren<tk2dSprite>();
        spr.SetSprite("UI_B_10001_" + lv);
    }

    /// <summary>
    /// Resetting the pose and clearing track 0 keeps the previous clip from carrying over. PLAY
    /// loops; the other clips play once and raise Complete.
    /// </summary>
    private void SetCauldronMotion(CAULDRON_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        switch(m_CurMotion)
        {
            case CAULDRON_MOTION.WAIT:
                m_Time = 0;
                // Clearing here lets the next click add stuff to an empty recipe.
                m_MachineInfo.Clear();

                m_Ani.state.SetAnimation(0, "1_wait", false);                
                break;
            case CAULDRON_MOTION.START:
                Sound.Play(SND.KOREAN_RICE_ON_SND);
                m_Ani.state.SetAnimation(0, "2_start", false);
                break;
            case CAULDRON_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "3_play", true);
                break;
            case CAULDRON_MOTION.END:
                m_Ani.state.SetAnimation(0, "4_end", false);
                break;
        }
    }

    /// <summary>
    /// Complete events from the looping PLAY clip and from WAIT fall through, so only the timer
    /// ends PLAY and only a click ends WAIT.
    /// </summary>
    private void EndCauldronMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case CAULDRON_MOTION.START:
                SetCauldronMotion(CAULDRON_MOTION.PLAY);
                break;
            case CAULDRON_MOTION.END:
                Sound.Play(SND.KOREAN_RICE_OFF_SND);
                // The rice is refilled to the full slot count, replacing any servings that were
                // left.
                m_RiceCnt = m_MachineInfo.SlotCount;
                UpdateRice();
                SetCauldronMotion(CAULDRON_MOTION.WAIT);
                break;
        }
    }

    /// <summary>
    /// The tutorial gate comes first. The time from Making is not used; duration comes from
    /// m_MakeTime.
    /// </summary>
    public void ClickCauldronMachine()
    {
        if (TutorialManager.Instance.IsButtonDown(gameObject.name) == false)
            return;

        if (m_CurMotion == CAULDRON_MOTION.WAIT)
        {
            int time = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out time);
            SetCauldronMotion(CAULDRON_MOTION.START);
        }
    }

    private void CreateRice()
    {
        m_Rice = Instantiate(m_GoodsPrefab);
        m_Rice.name = "KoreanRice";
        m_Rice.transform.localPosition = new Vector3(-438, -449, -100);
        MyAssetBundle.ChangeShader(m_Rice);
        
        m_RiceCnt = m_MachineInfo.SlotCount;
        UpdateRice();
    }

    /// <summary>
    /// The texture name is "B_10001_{level}_{count}". For example, level 3 with 2 servings gives
    /// "B_10001_3_2". When empty it is always "B_10001_1_0", whatever the level.
    /// </summary>
    private void UpdateRice()
    {
        UITexture tex = m_Rice.GetComponentInChildren<UITexture>();
        int lv = ModelManager.Instance.GetItemData().GetPriceLv("B_10001");
        string path = string.Empty;
        if (m_RiceCnt <= 0)
            path = string.Format("{0}_{1}_{2}", "B_10001", 1, 0);
        else
            path = string.Format("{0}_{1}_{2}", "B_10001", lv, m_RiceCnt);

        UnityEngine.Texture tex2 = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), path);
        GameExtern.ChangeUITextures(tex, tex2);
    }

    private void PreparedRice()
    {
        m_MachineInfo.Clear();

        int time = 0;
        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out time);
        // The first output is kept as the finished stuff handed to each bowl.
        m_CompleteStuff = m_MachineInfo.Output[0];

        CreateRice();
    }
}
