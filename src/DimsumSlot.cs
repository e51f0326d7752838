/*
 * Runs one steamer slot that takes a dragged stuff item, steams it through two timed phases, and
 * swaps it for goods. A drop is detected by the trigger callbacks, reported to GameManager, and
 * accepted through Collision, which fills the machine and spawns the dimsum. Spine Complete events
 * turn START into PLAY_1 and end COMPLETE. Update runs the PLAY_1 and PLAY_2 timers unless the
 * dimsum is held. Covered slots disable their collider and never load prefabs. Callbacks from the
 * dimsum and goods objects clear the machine on success.
 */
using UnityEngine;

public class DimsumSlot : MonoBehaviour {	
    

    private enum DIMSUM_MOTION
    {
        NONE = 0,
        START,
        PLAY_1,
        PLAY_2,
        COMPLETE
    }
    int m_SlotID;

	private Spine.Unity.SkeletonAnimation m_Ani;
    private DIMSUM_MOTION m_CurMotion;

    byte[] _time;
    float m_Time
    {
        get{return MemEnc.GetFloat(_time);}
        set{_time = MemEnc.SetFloat(value);}
    }

    byte[] _maketime;
    float m_MakeTime
    {
        get{return MemEnc.GetFloat(_maketime);}
        set{_maketime = MemEnc.SetFloat(value);}
    }

    byte[] _burntime;
    int m_BurnTime
    {
        get{return MemEnc.GetInt(_burntime);}
        set{_burntime = MemEnc.SetInt(value);}
    }

    MachineInfo m_MachineInfo;
    GameObject m_Dimsum;
    GameObject m_DimsumPrefab;
    Stuff m_Stuff;
    /// <summary>
    /// While true, CheckDimsumTimer does nothing. Only Moving sets it; Moving and CreateDimsum
    /// clear it.
    /// </summary>
    bool m_bCatch = false;

    /// <summary>
    /// Goods prefabs keyed by stuff ID string. CreateGoods indexes this by the output ID, so any
    /// output other than S_6014 or S_6016 throws KeyNotFoundException.
    /// </summary>
    System.Collections.Generic.Dictionary<string, GameObject> m_GoodsPrefabsDic = new System.Collections.Generic.Dictionary<string, GameObject>();

	void Update ()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckDimsumTimer();
	}

    void CheckDimsumTimer()
    {
        if(m_bCatch)
            return;

        // START ends through the animation Complete event, not this timer; NONE and COMPLETE do
        // nothing here.
        switch(m_CurMotion)
        {
            case DIMSUM_MOTION.PLAY_1:
                m_Time += Time.deltaTime;
                if(m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetDimsumMotion(DIMSUM_MOTION.PLAY_2);
                }
                break;
            case DIMSUM_MOTION.PLAY_2:
                m_Time += Time.deltaTime;
                if(m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetDimsumMotion(DIMSUM_MOTION.COMPLETE);
                }
                break;
        }
    }
    public void InitDimsumSlot(MachineInfo info, int id, GameObject cover)
    {
        m_MachineInfo = info;

        m_CurMotion = DIMSUM_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0;
        // Each play phase takes half the operation time: OperationTime 10 gives 5 seconds of
        // PLAY_1 and 5 of PLAY_2.
        if(info != null)
            m_MakeTime = info.OperationTime / 2f;
        else
            m_MakeTime = 0;

        // A covered slot draws the cover over itself and disables its collider, so no stuff can
        // enter, and no dimsum or goods prefabs are loaded.
        if(cover != null)
        {
            GameObject coverObj =  Instantiate(cover) as GameObject;
            coverObj.transform.parent = gameObject.transform;
            coverObj.transform.localPosition = new Vector3(0, 0, -1);
           
            BoxCollider2D coll = gameObject.GetComponent<BoxCollider2D>();
            coll.enabled = false;
        }
        else
        {
            m_DimsumPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Dimsum");
            LoadGoodsPrefabs();
        }
    }

    void LoadGoodsPrefabs()
    {
        string[] strArr = {"S_6014", "S_6016"};
        for(int i = 0; i < strArr.Length; i++)
        {  
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),strArr[i]);
            m_GoodsPrefabsDic.Add(strArr[i],obj);
        }
    }

    void CreateDimsum(StuffItems stuff, int lv)
    {
        m_bCatch = false;
        m_Dimsum = Object.Instantiate(m_DimsumPrefab) as GameObject;
        m_Dimsum.transform.parent = gameObject.transform;
        m_Dimsum.transform.localPosition = new Vector3(0, 0, -1);

        StuffInfo stuffInfo = GameExtern.InputSutff(stuff);
        m_Stuff = m_Dimsum.AddComponent<Stuff>();
        // The new Stuff shows the '<ID>_Raw' spine. The skin is chosen by whether the input is
        // S_6013 and by its level; for example, level 2 S_6013 gives 'dimsum_2'.
        m_Stuff.InitStuffWithSpine(stuffInfo, stuffInfo.ID+"_Raw");

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        if (stuff == StuffItems.S_6013)
            m_Ani.skeleton.SetSkin("dimsum_"+lv);
        else
            m_Ani.skeleton.SetSkin("mandoo_"+lv);

        // EndDimsumMotion moves START to PLAY_1 and, on COMPLETE, replaces the dimsum with goods.
        m_Ani.state.Complete += EndDimsumMotion;
        
        SetDimsumMotion(DIMSUM_MOTION.START);

        MyCallBack callback = m_Dimsum.AddComponent<MyCallBack>();
        callback.SetCallBack(Moving);
        MyAssetBundle.ChangeShader(this.m_Dimsum);
    }

    public void Moving(string str)
    {
        // Any message first clears the flag, so only 'catch' keeps the timer frozen. 'success'
        // empties the machine and removes the dimsum.
        m_bCatch = false;
        if (str.Equals("catch"))
        {
            m_bCatch = true;
        }
        else if (str.Equals("success"))
        {
            m_MachineInfo.Clear();
            DeleteDimsum();
        }
    }

    void DeleteDimsum()
    {
        Destroy(m_Dimsum);
        m_Dimsum = null;
    }

    void SetDimsumMotion(DIMSUM_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;
        switch(m_CurMotion)
        {
            case DIMSUM_MOTION.START:
                m_Time = 0;
                m_Ani.state.SetAnimation(0, "1_start", false); 
                break;
            case DIMSUM_MOTION.PLAY_1:
                m_Ani.state.SetAnimation(0, "2_play_1nd", true);
                break;
            case DIMSUM_MOTION.PLAY_2:
                m_Ani.state.SetAnimation(0, "2_play_2nd", true);
                break;
            case DIMSUM_MOTION.COMPLETE:
                Sound.Play(SND.CHINESE_BOIL_SND);
                m_Ani.state.SetAnimation(0, "3_end", false);
                break;
        }
    }

    void EndDimsumMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion){
            case DIMSUM_MOTION.START:
                SetDimsumMotion(DIMSUM_MOTION.PLAY_1);
                break;
            case DIMSUM_MOTION.COMPLETE:
                // m_Dimsum becomes null here, so Collision can accept new stuff even while the
                // goods are still waiting.
                DeleteDimsum();
                CreateGoods(m_MachineInfo.Output[0]);
                break;
        }
    }

    /// <summary>
    /// Accepts stuff only while no dimsum exists. The name must be a StuffItems member exactly, or
    /// Enum.Parse throws. If Making fails, false is returned and no dimsum is made.
    /// </summary>
    public bool Collision(string name)
    {
        if (m_Dimsum == null)
        {
            StuffItems stuff = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
            StuffInfo stuffInfo = GameExtern.InputSutff(stuff);
            m_MachineInfo.AddStuff(stuffInfo);

            int outBurnTime;
            if (m_MachineInfo.Making(out outBurnTime) == false)
                return false;

            m_BurnTime = outBurnTime;
            // Undoes the 1.2 highlight scale set by Selected.
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            CreateDimsum(stuffInfo.ID, stuffInfo.Lv);
            return true;
        }

        return false;
    }

    void OnTriggerEnter2D(Collider2D col) {
        // Only colliders whose names contain 'S_' count, and stuff of spine type is ignored.
        if (col.name.Contains("S_") == false)
            return;
        Stuff stuff = col.GetComponent<Stuff>();
        if(stuff.m_Type == STUFF_TYPE.SPINE)
            return;

        if(m_Dimsum == null)
        {
            StuffItems stuffName = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            // GameManager is told about the entry only when the slot is empty and the machine
            // accepts this stuff.
            if (m_MachineInfo.IsAddStuff(stuffName))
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
        // Re-runs the enter check every frame until GameManager holds this slot as its collision
        // object.
        if(GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    void Selected()
    {
        gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
    }

    void UnSelected()
    {
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    void CreateGoods(StuffInfo stuff)
    {
        GameObject goods = Instantiate(m_GoodsPrefabsDic[stuff.ID.ToString()]) as GameObject; 
        MyAssetBundle.ChangeShader(goods);
        goods.transform.parent = gameObject.transform;
        goods.transform.localPosition = new Vector3(-1, 17, -1);

        // 상점에 올려놓을 아이템을 인식시켜 주기 위하여 이 라인이 꼭 있어야 함
        Bowl bowl = goods.AddComponent<Bowl>();
        // The goods stay parented to the slot and are registered with TABLE_TYPE.NONE, index 0,
        // their own world position and unit scale.
        bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(1, 1, 1));

        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

        MyCallBack callback = goods.AddComponent<MyCallBack>();
        callback.SetCallBack(Complete);
    }

    void Complete(string str){
        // Only 'success' empties the machine.
        if (str.Equals("success"))
        {
            m_MachineInfo.Clear();
        }
    }
    
}
