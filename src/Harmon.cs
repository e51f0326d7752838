/*
 * Drives a machine's Spine animation that feeds one input stuff into its MachineInfo and places
 * the first Output item onto up to six slot tables. InitHarmon(bool, MachineInfo) must run first.
 * It binds the animation, subscribes EndHarmonMotion to animation completion, builds one hidden
 * slot table per SlotLv and enters WAIT. ClickHarmon starts PLAY, three plays per free slot. Each
 * completed play calls DonePlay, which reveals the next hidden sprite of the target slot, and
 * revealing Layer_2 spawns a Stuff item through CreateHarmonStuff. When that item reports success
 * through DeleteStuff, the slot is rebuilt empty, and left clicks select nearby slot objects
 * through FindNearHamon.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

//------------------------------------------------------------------------------
// 하몬
//------------------------------------------------------------------------------
public class Harmon : MonoBehaviour
{
    //------------------------------------------------------------------------------
    // enum, const
    //------------------------------------------------------------------------------
    enum HARMON_MOTION
    {
        NONE = 0,
        WAIT,
        PLAY,
    };

    /// <summary>
    /// Number of slot tables. m_Stuff is sized by it and m_StuffPos holds one position for each, so
    /// a SlotLv above this would index past both arrays.
    /// </summary>
    const int MAX_HARMON = 6;

    //------------------------------------------------------------------------------
    // variable
    //------------------------------------------------------------------------------
    HARMON_MOTION m_CurMotion;
    SkeletonAnimation m_Ani;

    MachineInfo m_MachineInfo;

    bool m_Open;
    int m_MaxPlayCount;
    int m_CurPlayCount;

    int m_MaxStuff;
    int m_CurStuff;

    GameObject m_StuffPrefabs;
    StuffInfo m_InputStuff;

    /// <summary>
    /// Backing bytes for the two time-scale properties below. In this class they are only written
    /// with MemEnc.SetFloat and read with MemEnc.GetFloat.
    /// </summary>
    byte[] _timescale;
    byte[] _oldtimescale;

    /// <summary>
    /// Stretch factor for the play animation, set in InitHarmon. PLAY runs the animation at the
    /// inverse of this value.
    /// </summary>
    float m_TimeScale
    {
        get { return MemEnc.GetFloat(_timescale); }
        set { _timescale = MemEnc.SetFloat(value); }
    }
    float m_OldTimeScale
    {
        get { return MemEnc.GetFloat(_oldtimescale); }
        set { _oldtimescale = MemEnc.SetFloat(value); }
    }

    /// <summary>
    /// Local positions of the slot tables, indexed by slot. Their z values step down by one per
    /// slot, giving each slot its own depth.
    /// </summary>
    Vector3[] m_StuffPos =
    {
        new Vector3(-43f, -143.9f ,0f),
        new Vector3( 12.2f, -151.3f, -1),
        new Vector3(-28.3f, -185f, -2),
        new Vector3( 37f, -191.8f, -3),
        new Vector3(-4.2f, -225.5f, -4),
        new Vector3( 54.9f, -235.8f, -5),
    };

    /// <summary>
    /// Slot currently receiving revealed sprites, or -1 when none is chosen. It keeps successive
    /// plays filling the same slot until CreateHarmonStuff resets it.
    /// </summary>
    int m_TargetIdx = -1;

    GameObject[] m_Stuff = new GameObject[MAX_HARMON];

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Each left-button press tries to select a slot object near the pointer.
        if (Input.GetMouseButtonDown(0))
        {
            FindNearHamon();
        }
    }

    public void Pause() 
    {
        // Saves the current Spine speed before freezing it. Resume restores whatever the latest
        // Pause saved.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0;
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    /// <summary>
    /// Display-only setup: it binds the animation and shows the level-1 wait pose with the level-0
    /// skin. It sets no machine info, slot tables or motion state.
    /// </summary>
    public void InitHarmon()
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndHarmonMotion;

        gameObject.transform.localPosition = new Vector3(470f, 0f, -140f);
        m_Ani.skeleton.SetSkin("hamon_lv0");

        MyAssetBundle.ChangeShader(gameObject);
        m_Ani.state.SetAnimation(0, "1_wait_hamonknife_lv1", false);
    }

    public void InitHarmon(bool open, MachineInfo info)
    {
        m_Open = open;
        m_MachineInfo = info;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // EndHarmonMotion runs each time an animation on this skeleton completes, and the play
        // loop is driven from there.
        m_Ani.state.Complete += EndHarmonMotion;

        gameObject.transform.localPosition = new Vector3(470f, 0f, -140f);
        gameObject.name = "" + info.ID;

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_13009);

        // Skin level stays 0 while closed. An open machine shows the skin for the item's price
        // level, e.g. price level 2 gives "hamon_lv2".
        int skin = 0;
        if(m_Open)
        {
            skin = ModelManager.Instance.GetItemData().GetPriceLv("" + StuffItems.S_13009);
        }

        m_Ani.skeleton.SetSkin("hamon_lv" + skin);

        MyAssetBundle.ChangeShader(gameObject);
        Spine.Animation anima = m_Ani.Skeleton.Data.FindAnimation("2_play_hamonknife_lv" + m_MachineInfo.OperationLv);
        
        // Spreads OperationTime over three plays. OperationTime 9 and a 1.5-second animation give
        // 9 / 3 / 1.5 = 2, so PLAY runs at 1 / 2 = 0.5 speed, each play lasts 3 seconds and three
        // plays take 9 seconds.
        m_TimeScale = info.OperationTime/3f / anima.duration;

        m_StuffPrefabs = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "HamonStuff");

        m_MaxStuff = info.SlotLv;

        // Builds the hidden slot tables. Slots 0 to SlotLv - 1 are the only ones GetEmptyIdx
        // scans.
        for (int i = 0; i < m_MaxStuff; ++i)
        {
            CreateStuffTable(i);
        }

        SetHarmonMotion(HARMON_MOTION.WAIT);
    }

    void SetHarmonMotion(HARMON_MOTION motion)
    {
        // Resetting the pose and clearing track 0 makes the new animation start from the setup
        // pose rather than the previous one's last frame.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        
        m_Ani.state.ClearTrack(0);

        int lv = m_MachineInfo.OperationLv;
        switch (m_CurMotion)
        {
            case HARMON_MOTION.WAIT:
                m_Ani.timeScale = 1f;
                // Each return to WAIT rebuilds the machine state: it is cleared, given the input
                // stuff, then Making runs with its count ignored. CreateHarmonStuff later reads
                // Output[0] from this same MachineInfo.
                m_MachineInfo.Clear();
                m_MachineInfo.AddStuff(m_InputStuff);

                int cooking_count;
                m_MachineInfo.Making(out cooking_count);

                m_Ani.state.SetAnimation(0, "1_wait_hamonknife_lv" + lv, false);
                break;
            case HARMON_MOTION.PLAY:
                // Inverse of m_TimeScale, so one play lasts OperationTime / 3 seconds (see
                // InitHarmon).
                m_Ani.timeScale = 1f/ m_TimeScale;
                m_Ani.state.SetAnimation(0, "2_play_hamonknife_lv" + lv, false);
                // One sound is scheduled per play, one second after the play starts.
                Invoke("PlaySound", 1f);
                break;
        }
    }

    void PlaySound()
    {
        Sound.Play(SND.SPAIN_CUT_SND);
    }

    /// <summary>
    /// Only completions during PLAY matter. A finished WAIT animation leaves the machine idle until
    /// ClickHarmon.
    /// </summary>
    void EndHarmonMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case HARMON_MOTION.PLAY:
                {
                    ++m_CurPlayCount; 
                    // After m_MaxPlayCount plays the machine returns to WAIT; otherwise the play
                    // animation restarts.
                    if (m_CurPlayCount >= m_MaxPlayCount)
                    {
                        SetHarmonMotion(HARMON_MOTION.WAIT);
                    }
                    else
                    {
                        SetHarmonMotion(HARMON_MOTION.PLAY);
                    }

                    // Runs after the next motion is set, so on the final play the WAIT reset of
                    // m_MachineInfo has already happened before CreateHarmonStuff reads its
                    // output. Every play reveals one sprite.
                    DonePlay();
                }
                break;
        }
    }

    public void ClickHarmon()
    {
        // Ignores clicks the tutorial does not currently allow for this object's name.
        if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
        {
            return;
        }

        if (m_CurMotion == HARMON_MOTION.WAIT)
        {
            // Three plays per free slot, e.g. SlotLv 4 with one item already out gives (4 - 1) * 3
            // = 9 plays, each revealing one sprite through DonePlay.
            m_MaxPlayCount = (m_MaxStuff - m_CurStuff) * 3;
            m_CurPlayCount = 0;

            // A full machine stays in WAIT, and the play count above is then 0.
            if (m_CurStuff < m_MaxStuff)
            {
                SetHarmonMotion(HARMON_MOTION.PLAY);
            }
        }
    }

    void DonePlay()
    {
        int idx = 0;

        // Reuses the slot already being filled, otherwise picks the first slot with a hidden
        // sprite. With no such slot, the play reveals nothing.
        if (m_TargetIdx == -1)
        {
            idx = GetEmptyIdx();
        }
        else
        {
            idx = m_TargetIdx;
        }
        
        if (idx == -1)
            return;

        AddHarmon(idx);
    }

    void CreateStuffTable(int idx)
    {
        // Also used by DeleteStuff to rebuild a slot. The array entry is replaced with a fresh
        // copy whose sprites all start hidden.
        m_Stuff[idx] = GameObject.Instantiate(m_StuffPrefabs);
        m_Stuff[idx].transform.parent = gameObject.transform;
        m_Stuff[idx].transform.localScale = new Vector3(1f, 1f, 1f);
        m_Stuff[idx].transform.localPosition = m_StuffPos[idx];

        tk2dSprite[] stuffs = m_Stuff[idx].GetComponentsInChildren<tk2dSprite>();
        
        foreach (tk2dSprite stuff in stuffs)
        {
            stuff.GetComponent<MeshRenderer>().enabled = false;
        }

        MyAssetBundle.ChangeShader(m_Stuff[idx]);
    }

    /// <summary>
    /// Returns the first slot in index order with at least one hidden sprite and records it in
    /// m_TargetIdx. Returns -1 when every sprite of every used slot is shown.
    /// </summary>
    int GetEmptyIdx()
    {
        int ret = -1;

        for (int i = 0; i < m_MaxStuff; ++i)
        {
            tk2dSprite[] stuffs = m_Stuff[i].GetComponentsInChildren<tk2dSprite>();

            foreach (tk2dSprite stuff in stuffs)
            {
                if (stuff.GetComponent<MeshRenderer>().enabled == false)
                {
                    m_TargetIdx = i;
                    return m_TargetIdx;
                }
            }
        }

        return ret;
    }

    void AddHarmon(int idx)
    {
        // Sorting by name makes the reveal order follow sprite names, one sprite per call.
        tk2dSprite[] stuffs = m_Stuff[idx].GetComponentsInChildren<tk2dSprite>();
        System.Array.Sort(stuffs, delegate(tk2dSprite lhs, tk2dSprite rhs) {
             return System.String.Compare(lhs.name, rhs.name);
         });

        foreach (tk2dSprite stuff in stuffs)
        {
            if (stuff.GetComponent<MeshRenderer>().enabled == false)
            {
                stuff.GetComponent<MeshRenderer>().enabled = true;

                // Revealing the sprite named Layer_2 completes the slot and spawns its item.
                if (stuff.name.Equals("Layer_2"))
                {
                    CreateHarmonStuff(idx);
                }
                break;
            }
        }
    }

    void CreateHarmonStuff(int idx)
    {
        // The item takes the first output of the machine info as set up by the latest WAIT.
        StuffInfo info = m_MachineInfo.Output[0];

        // The callback reports back to DeleteStuff with this slot index, so the slot can be
        // rebuilt once the item leaves.
        MyCallBack cb = m_Stuff[idx].AddComponent<MyCallBack>();
        cb.SetCallBack(DeleteStuff, idx);

        Stuff stuff = m_Stuff[idx].AddComponent<Stuff>();
        Vector3 pos = m_Stuff[idx].transform.localPosition;
        stuff.InitStuff(info, pos, idx);

        // Frees the target so the next play picks a new slot, and counts the occupied slot.
        m_TargetIdx = -1;
        ++m_CurStuff;
    }

    void DeleteStuff(string str, int idx)
    {
        // Only "success" frees the slot; any other message leaves the item counted.
        if(str.Equals("success"))
        {
            --m_CurStuff;
            CreateStuffTable(idx);
        }
    }

    bool FindNearHamon()
    {
        // Vector2.Distance below drops z, so only the x/y distance to each slot counts.
        Vector3 mousePose = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int idx = -1;
        int minDis = 100;

        int dis = 100;

        for (int i = 0; i < m_Stuff.Length; ++i)
        {
            if (m_Stuff[i] == null)
                continue;

            // Only slot objects named after StuffItems.S_13010 can be picked.
            if (!m_Stuff[i].name.Equals(StuffItems.S_13010.ToString()))
            {
                continue;
            }

            // Distance is truncated to a whole number. Anything at 100 or more is out of reach,
            // and the loop stops at the first slot inside that range.
            dis = (int)Vector2.Distance(mousePose, m_Stuff[i].transform.position);
            if (dis >= 100)
                continue;

            if (dis < minDis)
            {
                minDis = dis;
                idx = i;
                break;
            }
        }
        
        if (idx == -1)
            return false;

        // The chosen slot becomes GameManager's selected object.
        GameManager.Instance.SelectObject(m_Stuff[idx].gameObject);

        return true;
    }

}
