/*
 * Runs a noodle pot that cooks batches and lays finished noodles on a fixed set of plates whose
 * count equals SlotCount. InitNoodlePot places the plates, skins the pot and fills every plate at
 * once through PreparedNoodle. A click in WAIT adds the input stuff and plays START. Completion
 * moves START into PLAY, the timer moves PLAY into END after OperationTime seconds, and completion
 * of END calls CreateNoodle, which refills empty plates and returns to WAIT. Noodles are kept as a
 * stack: clicking the basket picks up the last one, and DeleteNoodle either removes it or puts it
 * back on its plate.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class VietnamNoodle : MonoBehaviour 
{
    enum NODDLE_POT_MOTION
    {
        NONE = 0,
        WAIT,
        START,
        PLAY,        
        END,
    }

    private MachineInfo m_MachineInfo;
    private SkeletonAnimation m_Ani;
    private NODDLE_POT_MOTION m_CurMotion = NODDLE_POT_MOTION.NONE;
    private int m_MakeTime  { get { return MemEnc.GetInt(_maketime); } set { _maketime = MemEnc.SetInt(value); } }
    private float m_Time    { get { return MemEnc.GetFloat(_time); }  set { _time = MemEnc.SetFloat(value); }   }
    private byte[] _maketime;
    private byte[] _time;

    private GameObject m_GoodsPrefab;
    private StuffInfo m_InputStuff;

    /// <summary>
    /// Index i of m_Noodle always sits on plate m_NoodlePos[i], so the last noodle matches the last
    /// filled plate.
    /// </summary>
    private List<GameObject> m_Noodle = new List<GameObject>();
    private List<Vector3> m_NoodlePos = new List<Vector3>();

    private void Update()
    {
        if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) return;

        CheckNoodlePotTimer();

        // Picking only happens when nothing is already selected. The ray is cast with zero
        // direction, which tests the point under the pointer.
        if(Input.GetMouseButtonDown(0) && GameManager.Instance.m_SelectObj == null)
        {
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D ray = Physics2D.Raycast(touchPos, Vector2.zero);
            if(ray.collider!=null && ray.collider.gameObject.name.Equals("NoodleBasket") && m_Noodle.Count>0)
            {
                // Always takes the top of the stack. The noodle jumps to the pointer's x and y but
                // keeps its own z so its draw order is unchanged.
                int count = m_Noodle.Count - 1;
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 noodlePos = m_Noodle[count].transform.position;
                noodlePos.x = pos.x;
                noodlePos.y = pos.y;
                m_Noodle[count].transform.position = noodlePos;
                GameManager.Instance.SelectObject(m_Noodle[count]);
            }
        }
    }

    public void InitNoodlePot(MachineInfo info)
    {
        m_MachineInfo = info;
        SetNoodlePos(m_MachineInfo.SlotCount);
        int lv = info.OperationLv;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin("lv" + lv);
        m_Ani.state.Complete += CompleteNoodlePotMotion;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        gameObject.name = info.ID.ToString();
        // The pot is placed at fixed world coordinates that match the plate positions set in
        // SetNoodlePos.
        gameObject.transform.position = new Vector3(-623, -429, -140); 
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_15001); 
        MyAssetBundle.ChangeShader(this.gameObject);
        SetNoodlePotMotion(NODDLE_POT_MOTION.WAIT);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), "S_15002");
        
        PreparedNoodle ();
    }

    private void SetNoodlePotMotion(NODDLE_POT_MOTION motion)
    {
        int slot = m_MachineInfo.SlotCount;
        m_CurMotion = motion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        switch(m_CurMotion)
        {
            // Entering WAIT clears the machine record, so the next click adds the input to an
            // empty machine.
            case NODDLE_POT_MOTION.WAIT:
                m_Time = 0.0f;
                m_MachineInfo.Clear();
                // Clip names carry the slot count. Example: SlotCount 3 plays "1_wait_slot3".
                m_Ani.state.SetAnimation(0, "1_wait_slot"+slot, true);
                break;
            case NODDLE_POT_MOTION.START:
                m_Ani.state.SetAnimation(0, "2_start_slot"+slot, false);
                break;
            case NODDLE_POT_MOTION.PLAY:
                // The boil sound is started fire-and-forget; no handle is kept.
                Sound.Play (SND.VIET_BOIL_SND, false, false);
                m_Ani.state.SetAnimation(0, "3_play_slot"+slot, true);
                break;
            case NODDLE_POT_MOTION.END:
                m_Ani.state.SetAnimation(0, "4_end_slot"+slot, false);
                break;
        }
    }

    /// <summary>
    /// PLAY loops, and only END or START completing moves the machine on.
    /// </summary>
    private void CompleteNoodlePotMotion(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        switch(m_CurMotion)
        {
            case NODDLE_POT_MOTION.START:
                SetNoodlePotMotion(NODDLE_POT_MOTION.PLAY);
                break;
            case NODDLE_POT_MOTION.END:
                CreateNoodle();
                break;
        }
    }

    private void CheckNoodlePotTimer()
    {
        switch(m_CurMotion)
        {
            case NODDLE_POT_MOTION.PLAY:
                m_Time += Time.deltaTime;
                if(m_Time >= m_MakeTime)
                {
                    m_Time = 0.0f;
                    SetNoodlePotMotion(NODDLE_POT_MOTION.END);
                }
                break;
        }       
    }

    public void ClickNoodlePotMachine()
    {
        // During the tutorial, only the button the tutorial allows can start the pot.
        if(TutorialManager.Instance.IsButtonDown(gameObject.name) == false) return;

        if(m_CurMotion == NODDLE_POT_MOTION.WAIT)
        {
            int burnTime = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            // The burn time and success result are not used. The pot has no burn state.
            m_MachineInfo.Making(out burnTime);

            SetNoodlePotMotion(NODDLE_POT_MOTION.START);
        }
    }

    private void SetNoodlePos(int slot)
    {
        // Layouts exist only for 1 to 5 slots. Any other count leaves the list empty, so no plates
        // are made and CreateNoodle would index past it.
        switch(slot)
        {
            case 1:
                m_NoodlePos.Add(new Vector3(-589.733f, -247.1833f, -124));
                break;
            case 2:
                m_NoodlePos.Add(new Vector3(-632.2109f, -243.0725f, -124));
                m_NoodlePos.Add(new Vector3(-549.9933f, -250.2845f, -123));
                break;
            case 3:
                m_NoodlePos.Add(new Vector3(-636.3217f, -260.8858f, -124));
                m_NoodlePos.Add(new Vector3(-554.1042f, -268.0978f, -123));
                m_NoodlePos.Add(new Vector3(-583.3006f, -213.3584f, -122));
                break;
            case 4:
                m_NoodlePos.Add(new Vector3(-639.0622f, -266.3669f, -124));
                m_NoodlePos.Add(new Vector3(-556.8447f, -273.5789f, -123));
                m_NoodlePos.Add(new Vector3(-634f, -220.2097f, -122));
                m_NoodlePos.Add(new Vector3(-540f, -224.5369f, -121));
                break;
            case 5:
                m_NoodlePos.Add(new Vector3(-641.8027f, -277.3289f, -124));
                m_NoodlePos.Add(new Vector3(-559.5852f, -284.5409f, -123));
                m_NoodlePos.Add(new Vector3(-640.3604f, -231.1717f, -122));
                m_NoodlePos.Add(new Vector3(-527.8523f, -235.4989f, -121));
                m_NoodlePos.Add(new Vector3(-579.7791f, -195.1114f, -120));
                break;
        }

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "NuddleTable");
        for(int i=0; i<m_NoodlePos.Count; ++i)
        {
            Vector3 vec = m_NoodlePos[i];
            // Each plate sits 5 units behind its noodle in z so the noodle draws on top.
            vec.z += 5;
            GameObject plate = Instantiate(obj) as GameObject;
            plate.transform.localPosition = vec;
        }
    }

    private void CreateNoodle()
    {

        // While a noodle is being dragged, refilling is retried every 0.1 seconds. DeleteNoodle
        // acts on the last list entry, so appending now would make it act on the wrong noodle.
        if(GameManager.Instance.m_SelectObj!=null && GameManager.Instance.m_SelectObj.name.Contains("S_15002"))
        {
            Invoke("CreateNoodle", 0.1f);
            return;
        }

        // Only empty plates are filled. Example: SlotCount 3 with one noodle left creates noodles
        // at indices 1 and 2.
        for(int i=m_Noodle.Count; i< m_MachineInfo.SlotCount; ++i)
        {   StuffInfo info = m_MachineInfo.Output[0];
            var key = info.ID.ToString();

            GameObject NoodlePrefab = m_GoodsPrefab;
            GameObject Noodle = Instantiate(NoodlePrefab) as GameObject;
            MyAssetBundle.ChangeShader (Noodle);
            MyCallBack myCallBack = Noodle.AddComponent<MyCallBack>();
            myCallBack.SetCallBack(DeleteNoodle);

            BoxCollider2D collidercomponent = Noodle.GetComponent<BoxCollider2D>();
            if (collidercomponent != null)
            {
                // New noodles start with their collider off. Selection happens through the basket
                // click in Update, not through the noodle itself.
                collidercomponent.enabled = false;
            }

            Stuff stuff = Noodle.AddComponent<Stuff>();

            int level = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_15001.ToString());

            // Sprite names are built from output ID and price level, for example "{ID}_2_on" for
            // the open image and "{ID}_2" for the plain one.
            string imageOpen = string.Format("{0}_{1}_{2}", info.ID, level, "on");
            string image     = string.Format("{0}_{1}", info.ID, level);
            stuff.InitStuffWithImageName(info,  m_NoodlePos[i], imageOpen, image);
            m_Noodle.Add(Noodle);
           
        }
        SetNoodlePotMotion(NODDLE_POT_MOTION.WAIT);
    }

    private void DeleteNoodle(string str)
    {
        if(m_Noodle == null)
        {
            return;
        }
        if(m_Noodle.Count <= 0)
        {
            return;
        }

        // The callback assumes the noodle in play is the top of the stack. "success" pops it; any
        // other string sends it back to its own plate with the collider off.
        int count = m_Noodle.Count - 1;
        if(str.Equals("success"))
        {
            m_Noodle.RemoveAt(count);
        }
        else
        {
            m_Noodle[count].transform.position = m_NoodlePos[count];
            BoxCollider2D collidercomponent = m_Noodle[count].GetComponent<BoxCollider2D>();
            if (collidercomponent != null)
            {
                collidercomponent.enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs one full cycle without animation so the plates start full.
    /// </summary>
    private void PreparedNoodle()
    {
        m_MachineInfo.Clear();
        int burnTime = 0;
        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out burnTime);
        CreateNoodle();
    }
}
