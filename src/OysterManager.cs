/*
 * Runs one oyster machine. It builds the shell prefab with a Spine animation and, when the machine
 * is open, creates its oyster slots. It then moves a motion state machine whose current motion is
 * kept in m_CurMotion. InitOysterManager must run first, since it sets the levels, make time and
 * product used by the later calls. One-shot animations move to the next motion through the
 * Complete callback. PLAY ends on a timer driven by Update, and FINISH puts one oyster into the
 * slot in m_SelectSlot.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class OysterManager : MonoBehaviour {
    /// <summary>
    /// Set on first use of Instance, either to an existing OysterManager found in the scene or to
    /// one on a new GameObject.
    /// </summary>
    static OysterManager _instance = null;
	GameObject m_OysterObj = null;
	Spine.Unity.SkeletonAnimation m_Ani = null;

	enum OYSTER_MOTION {
		NONE	=  0,
		ROCK	=  1,
		WAIT	=  2,
		START	=  3,
		TAKE	=  4,
		PLAY	=  5,
		FINISH	=  6,
		END     =  7,
	};

	private OYSTER_MOTION 			m_CurMotion = OYSTER_MOTION.NONE;

	/// <summary>
	/// The raw value goes through MemEnc to a byte array and back on every set and get, so m_Time
	/// is always read through the property.
	/// </summary>
	private byte[] _time;	//float
	private float m_Time
	{
		set { _time = MemEnc.SetFloat(value); }
		get { return MemEnc.GetFloat(_time); }
	}

	int m_OperationLv = 1;
	int m_SlotLv = 1;
	private byte[] _maketime;	//float
	private float m_MakeTime
	{
		set { _maketime = MemEnc.SetFloat(value); }
		get { return MemEnc.GetFloat(_maketime); }
	}

	StuffInfo m_CompleteStuff = null;
	
	public static OysterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (OysterManager)FindObjectOfType(typeof(OysterManager));
				if (_instance == null)
				{
					GameObject container = new GameObject("OysterManager");
					_instance = (OysterManager)container.AddComponent(typeof(OysterManager));
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance() {
		if(_instance == null) {
			return false;
		}	
		
		return true;
	}

	private byte[] _oldtimescale;
    private float m_OldTimeScale
    {
        set { _oldtimescale = MemEnc.SetFloat(value); }
        get { return MemEnc.GetFloat(_oldtimescale); }
    }

    List<Oyster> m_OysterList = new List<Oyster>();

    int m_SelectSlot = -1;
    void Update() {
        // While the game is paused or over, the PLAY timer does not advance.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) {
            return;
        }
		CheckOysterTimer();
	}

    void CheckOysterTimer()
    {
        switch (m_CurMotion) {
			case OYSTER_MOTION.PLAY:		
				m_Time += Time.deltaTime;
				// m_Time counts seconds of frame time, so m_MakeTime is in the same unit; the
				// reset to zero lets the next PLAY start its count fresh.
				if (m_Time >= m_MakeTime) {
					m_Time = 0f;
					SetOysterMotion(OYSTER_MOTION.FINISH);
				}
				break;
			default:
				break;
        }
    }

    public void InitOysterManager(bool open)
    {
        if (open)
        {
            // The box skin comes from the price level of S_14015, while the animation names and
            // slot count come from the operation and slot levels of M_14003.
            int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_14015.ToString());
            m_OperationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_14003.ToString());
            m_SlotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_14003.ToString());
            MachineStruct master = JsonParse.Instance.GetItemInfo(MachineItems.M_14003, m_OperationLv, m_SlotLv);
            MachineInfo mInfo = new MachineInfo(master);
            // A throwaway MachineInfo is loaded with one S_14015 input so that Making fills
            // OperationTime and Output.
            mInfo.AddStuff(GameExtern.InputSutff(StuffItems.S_14015));
            int time;
            mInfo.Making(out time);
            // Example: an OperationTime of 60 gives a 10 second PLAY phase.
            m_MakeTime = (float)mInfo.OperationTime / 6.0f;

            m_CompleteStuff = mInfo.Output[0];


            CreateOysterBox(priceLv, open);
            // Slots appear three seconds later. Only this open path sets m_CompleteStuff, which
            // CreateOyster passes to each slot.
            Invoke("CreateOysterObject", 3.0f);
        }
        else
        {
            // A closed machine uses skin "1" and gets no slots, so it stays in ROCK.
            CreateOysterBox(1, open);
        }
    }

    void CreateOysterObject()
    {
        for (int i = 0; i < m_SlotLv; ++i)
        {
            CreateOyster(i);
        }
        StartOysterAnimation();
    }

    void CreateOysterBox(int lv, bool open)
    {
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_14003.ToString() + "_Oyster");
        m_OysterObj = (GameObject)Instantiate(obj);
        // Every call creates a new shell and subscribes the Complete handler on that new object's
        // animation state.
        m_OysterObj.transform.position = new Vector3(692, -52, -150);
		MyAssetBundle.ChangeShader(m_OysterObj);
		m_Ani = m_OysterObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += CompleteOysterMotion;
		// The skin name is the level as text: for example, price level 3 selects skin "3".
		m_Ani.skeleton.SetSkin(lv.ToString());
        if (open)
        {
            SetOysterMotion(OYSTER_MOTION.WAIT);
        }
        else
        {
            SetOysterMotion(OYSTER_MOTION.ROCK);
        }
    }

    void SetOysterMotion(OYSTER_MOTION motion)
    {
		// Track 0 is cleared and the pose reset before each motion, so no earlier animation blends
		// into the new one. ROCK, WAIT and PLAY loop. The rest play once so that
		// CompleteOysterMotion can advance them. For example, PLAY at operation level 2 plays
		// "4_play_lv2".
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose ();
		switch (m_CurMotion)
		{
			case OYSTER_MOTION.ROCK:
				m_Ani.state.SetAnimation (0, "0_lock_lv"+m_OperationLv, true);
				break;
			case OYSTER_MOTION.WAIT:
				m_Ani.state.SetAnimation (0, "1_wait_lv"+m_OperationLv, true);
				break;
			case OYSTER_MOTION.START:
				m_Ani.state.SetAnimation (0, "2_start_lv"+m_OperationLv, false);
				break;
			case OYSTER_MOTION.TAKE:
				m_Ani.state.SetAnimation (0, "3_take_lv"+m_OperationLv, false);
				break;
			case OYSTER_MOTION.PLAY:
				m_Ani.state.SetAnimation (0, "4_play_lv"+m_OperationLv, true);
				break;
			case OYSTER_MOTION.FINISH:
                Sound.Play(SND.SEAFOOD_OYSTER_OPEN_SND);
                m_Ani.state.SetAnimation (0, "5_finish_lv"+m_OperationLv, false);
				break;
			case OYSTER_MOTION.END:
				m_Ani.state.SetAnimation (0, "6_end_lv"+m_OperationLv, false);
				break;
		}
    }

    public void StartOysterAnimation()
    {
        // The cycle starts only if some slot is empty, and only from the WAIT or END motions, so a
        // call during a running cycle changes nothing.
        m_SelectSlot = FindOysterSlot();
        if (m_SelectSlot != -1)
        {
            if (m_CurMotion == OYSTER_MOTION.WAIT || m_CurMotion == OYSTER_MOTION.END)
            {
                SetOysterMotion(OYSTER_MOTION.START);
            }
        }
    }

    void CompleteOysterMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
		// This runs when a one-shot animation ends: START goes to TAKE, TAKE goes to PLAY, and END
		// goes back to WAIT.
		switch (m_CurMotion)
		{
			case OYSTER_MOTION.START:
				SetOysterMotion(OYSTER_MOTION.TAKE);
				break;
			case OYSTER_MOTION.TAKE:
				SetOysterMotion(OYSTER_MOTION.PLAY);
				break;
			case OYSTER_MOTION.FINISH:
				m_OysterList [m_SelectSlot].AddOyster();
				// If the current slot is still empty after AddOyster, TAKE repeats for the same
				// slot. Otherwise the next empty slot is searched for, and END is played when
				// there is none.
				if (m_OysterList [m_SelectSlot].IsEmptySlot() == false) {
					m_SelectSlot = FindOysterSlot();
					if (m_SelectSlot != -1) {
						SetOysterMotion (OYSTER_MOTION.TAKE);
					} else {
						SetOysterMotion (OYSTER_MOTION.END);
					}
				} else {
					SetOysterMotion (OYSTER_MOTION.TAKE);
				}
				break;
			case OYSTER_MOTION.END:
				SetOysterMotion(OYSTER_MOTION.WAIT);
				break;

		}
    }

    public void CreateOyster(int idx)
    {
		// For example, idx 0 loads prefab "S_14016_Slot_1"; each slot keeps its index and the
		// shared product info.
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), StuffItems.S_14016.ToString() + "_Slot_" + (idx + 1));
        GameObject addObj = (GameObject)Instantiate(obj);
        Oyster comp = addObj.AddComponent<Oyster>();
        comp.InitOyster(idx, m_CompleteStuff);
        m_OysterList.Add(comp);
    }

    public void DeleteOyster(Oyster oyster)
    {
        m_OysterList.Remove(oyster);
    }

    /// <summary>
    /// Returns the first empty slot in list order, or -1 when every slot is full or the list is
    /// empty.
    /// </summary>
    int FindOysterSlot() {
        for (int i = 0; i < m_OysterList.Count; ++i) {
            if (m_OysterList [i].IsEmptySlot ()) {
                return i;
            }
        }
        return -1;
    }

    public void Pause() {
        // Pause saves the current animation speed and Resume puts it back, so Resume depends on an
        // earlier Pause.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }

    public void Resume() {
        m_Ani.timeScale = m_OldTimeScale;
    }

    public bool FindNearOysterStuff()
    {
        // Only objects named "S_14016" are checked. Distances are cut to whole units, those of 100
        // or more are skipped, and the loop stops at the first object in list order that is closer
        // than 100.
        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int find = -1;
        int length = 100;
        int minLength = 100;
        for (int i = 0; i < m_OysterList.Count; ++i)
        {
            if ((m_OysterList[i]).gameObject.name.Equals("S_14016"))
            {
                int dis = (int)Vector2.Distance(v, m_OysterList[i].gameObject.transform.localPosition);
                if (dis >= minLength)
                {
                    continue;
                }

                if (dis < length)
                {
                    length = dis;
                    find = i;
                    break;
                }
            }
        }

        if (find == -1)
        {
            return false;
        }
        GameManager.Instance.SelectObject(m_OysterList[find].gameObject);

        return true;
    }
}
