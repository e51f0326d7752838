/*
 * Runs a rice cooker that starts cooking on a click and lays finished rice bowls into fixed slots,
 * where the player drags them away. A click in WAIT loads the input item into m_MachineInfo and
 * plays the start clip. The Spine Complete event moves START to PLAY, and the per-frame timer
 * moves PLAY to COMPLETE after m_MakeTime seconds. When the COMPLETE clip ends, CreateRice fills
 * the empty slots and returns to WAIT. m_Rice works as a stack: Update hands the last bowl to
 * GameManager, and DeleteRice removes or restores that same last bowl. InitCurryCooker must run
 * first, because the other methods read the animation, machine info and prefab that it sets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 모든 상점에 사용되는 기계에서 요리 하는 클래스
/// </summary>
public class CurryCooker : MonoBehaviour
{
    /// <summary>
    /// 기계의 모션
    /// </summary>
    private enum COOKER_MOTION
    {
        /// <summary>
        /// NONE is m_CurMotion's value before InitCurryCooker enters WAIT; no switch in this class
        /// handles it.
        /// </summary>
        NONE = 0,

        WAIT,
        START,
        PLAY,
        COMPLETE
    };

    private MachineInfo m_MachineInfo;      /// 기계의 정보
    private Spine.Unity.SkeletonAnimation m_Ani;    /// 애니메이션
    private COOKER_MOTION m_CurMotion;      /// 현재 모션정보

    /// <summary>
    /// Both timing values exist only as byte arrays through MemEnc, so every read decodes and every
    /// write re-encodes; the += in CheckCookerTimer does one of each per frame.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime                  /// 요리할 시간
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private byte[] _time;
    private float m_Time                    /// 시간체크용
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private GameObject m_GoodsPrefab;       /// 완성 음식 프리팹
    private StuffInfo m_InputStuff;         /// 기계에 넣을 음식

    /// <summary>
    /// These are the candidate bowl positions. SetRicePos copies the first SlotCount of them, so
    /// SlotCount may be at most five.
    /// </summary>
    private Vector3[] m_RicePosition = new Vector3[]
    {
        new Vector3(-257.2596f, -118f, -140f),
        new Vector3(-221f, -123.2252f, -142f),
        new Vector3(-262.6643f, -154f, -144f),
        new Vector3(-281f, -178.3523f, -146f),
        new Vector3(-243f, -179.8665f, -148f)
    };
    /// <summary>
    /// 밥 그릇에 제대로 출력시키기 위해 퐈일의 위치값을 강제로 적용
    /// </summary>
    private List<GameObject> m_Rice = new List<GameObject>();
    /// <summary>
    /// Entry i is the home position of m_Rice[i]; DeleteRice uses it to put a dropped bowl back.
    /// </summary>
    private List<Vector3> m_RicePos = new List<Vector3>();

    private void Update()
    {
        // While the game is paused or over, neither the cooking timer nor bowl pickup advances.
        if (GameManager.Instance.m_bPause == true ||
            GameManager.Instance.m_bGameOver == true)
        {
            return;
        }

        CheckCookerTimer();

        // 기계에서 나온 밥을 가져가는 부분
        if (Input.GetMouseButtonDown(0))
        {
            // Pickup starts only when the player holds nothing, so at most one bowl is carried at
            // a time.
            if (GameManager.Instance.m_SelectObj == null)
            {
                Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // With a zero direction, the raycast becomes a point test at the clicked world
                // position.
                RaycastHit2D hit = Physics2D.Raycast(vec, Vector2.zero);

                if (hit.collider != null && hit.collider.gameObject.name.Equals("RiceBasket"))
                {
                    if (m_Rice.Count > 0)
                    {
                        // 가장 뒤에서 부터 가져간다
                        int slot = (m_Rice.Count - 1);
                        Stuff goods = m_Rice[slot].GetComponent<Stuff>();

                        // Only x and y follow the cursor; z stays at the bowl's slot depth.
                        Vector3 vec1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        Vector3 vec2 = m_Rice[slot].transform.position;
                        vec2.x = vec1.x;
                        vec2.y = vec1.y;

                        m_Rice[slot].transform.position = vec2;
                        GameManager.Instance.SelectObject(m_Rice[slot]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 기계에 필요한 정보를 설정한다
    /// </summary>
    /// <param name="info"></param>
    public void InitCurryCooker(MachineInfo info)
    {
        m_MachineInfo = info;

        // The slot positions must exist before CreateRice indexes m_RicePos, and PreparedRice at
        // the end of this method triggers CreateRice.
        SetRicePos(m_MachineInfo.SlotCount);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
        // Complete drives START to PLAY and COMPLETE to CreateRice. It also fires for the looping
        // and wait clips, which EndCookerMotion ignores.
        m_Ani.state.Complete += EndCookerMotion;

        m_Time = 0.0f;
        // This is the cooking length in seconds, compared against m_Time as it accumulates from
        // Time.deltaTime.
        m_MakeTime = info.OperationTime;

        gameObject.name = info.ID.ToString();

        gameObject.transform.position = new Vector3(-292.0f, -478.0f, -90f);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_7007);

        MyAssetBundle.ChangeShader(gameObject);
        // Entering WAIT needs m_Ani and m_MachineInfo from above, and it clears the machine info.
        SetCookerMotion(COOKER_MOTION.WAIT);

        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_7008");
        // The prefab is loaded first because PreparedRice ends in CreateRice, which instantiates
        // it; the machine therefore starts with every slot already holding a bowl.
        PreparedRice();
    }

    /// <summary>
    /// 모션을 셋팅한다
    /// </summary>
    /// <param name="motion"></param>
    private void SetCookerMotion(COOKER_MOTION motion)
    {
        // Resets to the setup pose, so each new clip starts from there rather than from the
        // previous clip's last pose.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case COOKER_MOTION.WAIT:
                m_Time = 0.0f;
                // Because WAIT clears the machine info here, CreateRice reads Output[0] before it
                // switches to WAIT.
                m_MachineInfo.Clear();

                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;
            case COOKER_MOTION.START:
                Sound.Play(SND.RICE_MACHINE_START_SND);
                m_Ani.state.SetAnimation(0, "2_start", false);
                break;
            case COOKER_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "3_play", true);
                break;
            case COOKER_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "4_end", false);
                break;
        }
    }

    /// <summary>
    /// 모션이 끝나는 경우 다음 모션으로 넘겨 준다
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="loopcnt"></param>
    private void EndCookerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only START and COMPLETE advance. PLAY loops until CheckCookerTimer ends it, and WAIT
        // lasts until ClickCookerMachine.
        switch (m_CurMotion)
        {
            case COOKER_MOTION.START:
                SetCookerMotion(COOKER_MOTION.PLAY);
                break;
            case COOKER_MOTION.COMPLETE:
                CreateRice();
                break;
        }
    }

    /// <summary>
    /// 시간 체크 및 요리의 마무리
    /// </summary>
    private void CheckCookerTimer()
    {
        if (m_CurMotion == COOKER_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;

            // Example: with an OperationTime of 5, PLAY ends on the first frame where m_Time
            // reaches 5 seconds, and the reset drops any overshoot.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;

                SetCookerMotion(COOKER_MOTION.COMPLETE);
            }
        }
    }

    /// <summary>
    /// 기계를 클릭햇을 때 요리를 시작
    /// </summary>
    public void ClickCookerMachine()
    {
        // The tutorial can block clicks on this machine, found by its object name, which
        // InitCurryCooker set to the machine ID.
        if(TutorialManager.Instance.IsButtonDown(gameObject.name) == false)
        {
            return;
        }

        // Clicks in any other motion are ignored, so only one batch cooks at a time.
        if (m_CurMotion == COOKER_MOTION.WAIT)
        {
            int OrderCnt = 0;

            // Making fills m_MachineInfo.Output, which CreateRice reads later; OrderCnt is not
            // used.
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out OrderCnt);

            Sound.Play(SND.CURRY_RICEMACHINE_SND);

            SetCookerMotion(COOKER_MOTION.START);
        }
    }

    /// <summary>
    /// 기계 구매시 밥의 위치 정보 셋팅
    /// </summary>
    /// <param name="slot"></param>
    private void SetRicePos(int slot)
    {
        for (int i = 0; i < slot; i++)
        {
            m_RicePos.Add(m_RicePosition[i]);
        }
    }

    /// <summary>
    /// 밥그릇을 생성하고 콜백을 넣는다
    /// 후에 밥그릇 오브젝트들은 콜백을 통해 실제 오브젝트 삭제
    /// </summary>
    private void CreateRice()
    {
        // 선택된 오브젝트가 존재하는경우 밥그릇을 재생성 해준다
        if((GameManager.Instance.m_SelectObj != null) &&
            GameManager.Instance.m_SelectObj.name.Contains("S_7008"))
        {
            // While a bowl whose name contains S_7008 is carried, no new bowls are laid. The
            // method retries itself by name every 0.1 seconds, and the machine stays in COMPLETE
            // until a retry gets through.
            Invoke("CreateRice", 0.1f);
            return;
        }

        // Only empty slots are filled. For example, with a SlotCount of 3 and one bowl left, i
        // runs 1 and 2, using m_RicePos[1] and m_RicePos[2].
        int cnt = m_Rice.Count;

        // Output Slot 갯수만큼 만들어 준다
        for (int i = cnt; i < m_MachineInfo.SlotCount; i++)
        {
            // Every bowl shares Output[0], which must still be set at this point; the WAIT reset
            // only comes after the loop.
            StuffInfo stuffinfo = m_MachineInfo.Output[0];
            string img = stuffinfo.ID.ToString();

            GameObject goods = Instantiate(m_GoodsPrefab);

            // shader change
            MyAssetBundle.ChangeShader(goods);   

            // add callback
            MyCallBack callback = goods.AddComponent<MyCallBack>();
            // Through this callback, DeleteRice learns whether the carried bowl was used.
            callback.SetCallBack(this.DeleteRice);

            BoxCollider2D col = goods.GetComponent<BoxCollider2D>();
            // Bowls start with their collider disabled; DeleteRice disables it again after a
            // failed drop.
            col.enabled = false;

            Stuff goodsinfo = goods.AddComponent<Stuff>();
            int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_7007.ToString());
            string img1 = string.Format("{0}{1}_{2}", stuffinfo.ID, stuffinfo.Image, "on");

            // Example: a price level of 2 and loop index 1 give S_7008_2_2, so the image differs
            // per slot position.
            string img2 = string.Format("{0}_{1}_{2}", StuffItems.S_7008, priceLv, i + 1);
            goodsinfo.InitStuffWithImageName(stuffinfo, m_RicePos[i], img1, img2);

            m_Rice.Add(goods);
        }

        // Returning to WAIT lets the next click start a batch, and it clears the machine info that
        // the loop above read.
        SetCookerMotion(COOKER_MOTION.WAIT);
    }

    /// <summary>
    /// 밥그릇을 삭제
    /// </summary>
    /// <param name="str"></param>
    private void DeleteRice(string str)
    {
        if (m_Rice == null)
            return;

        // Works on the last bowl, the same one Update hands out, and expects the list to hold at
        // least one bowl.
        int slot = m_Rice.Count - 1;

        if (str.Equals("success"))
        {
            // On success the bowl leaves the list, and the next CreateRice refills its slot.
            m_Rice.RemoveAt(slot);
        }
        else
        {
            // Any other result sends the bowl back to its own slot position.
            m_Rice[slot].transform.position = m_RicePos[slot];

            BoxCollider2D col = m_Rice[slot].GetComponent<BoxCollider2D>();
            if (col != null)
            {
                col.enabled = false;
            }
        }
    }

    /// <summary>
    /// 잘못 선택하고 있을 때 다시 밥그릇을 복구한다
    /// </summary>
    private void PreparedRice()
    {
        // Loads the input and makes output outside a click, so CreateRice has Output[0] to read at
        // start-up.
        m_MachineInfo.Clear();

        int OrderCnt = 0;

        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out OrderCnt);

        CreateRice();
    }
}
