/*
 * Runs one grill slot. When a matching raw item is dropped on it, the slot creates a cooking
 * object and steps a motion state machine. START leads to PLAY_1, and after half the make time the
 * item turns. PLAY_2 lasts another half, then DANGER makes the item the product. If DANGER runs
 * for the burn time with no protecting item in use, the slot goes to FAIL and the item becomes
 * waste. The cooking object calls Moving, and a drag pauses every timer through m_bCatch.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SeaFoodGrillSlot : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani = null;
    private SEAFOOD_GRILL_MOTION m_CurMotion = SEAFOOD_GRILL_MOTION.NONE;
    int m_SlotID;

    public GameObject m_ProductObj = null;
    MachineInfo m_MachineInfo;

	/// <summary>
	/// Holds OperationTime as an int, passed through MemEnc like the other byte-array-backed values
	/// here.
	/// </summary>
	private byte[] _maketime;	//int
    private int m_MakeTime {
		set { _maketime = MemEnc.SetInt(value); }
		get { return MemEnc.GetInt(_maketime); }
    }

	private byte[] _time;	//float
    private float m_Time {
		set { _time = MemEnc.SetFloat(value); }
		get { return MemEnc.GetFloat(_time); }
    }

	/// <summary>
	/// Seconds allowed in DANGER before the item burns, taken from the time that Making gives back.
	/// </summary>
	private byte[] _burnime;	//int
    private int m_BurnTime {
		set { _burnime = MemEnc.SetInt(value); }
		get { return MemEnc.GetInt(_burnime); }
    }

    public GameObject m_SeaFoodGrillObj = null;
    Stuff m_Stuff = null;

    private bool m_bCatch = false;

    BoxCollider2D m_Collider = null;

    StuffItems m_SelectItem = StuffItems.None;

    tk2dSprite m_Spr = null;

    GameObject m_FxEffect;

    Sound m_Sound = null;

    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject> ();

    void Start()
    {
    }

    void Update() {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }
        CheckSeaFoodTimer();
    }

    float GetMakeTime() {
        // Each cooking phase gets half the operation time. For example, an OperationTime of 20
        // gives 10 seconds on each side.
        float maketime = (float)m_MakeTime;
        return maketime / 2;
    }

    void CheckSeaFoodTimer()
    {
        switch ( m_CurMotion) {
            case SEAFOOD_GRILL_MOTION.PLAY_1:
                // m_Time goes back to zero at each change, so each phase is timed on its own, and
                // no time passes while the item is held.
                if (m_bCatch == false) { 
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        m_Time = 0;
                        SetSeaFoodGrillMotion (SEAFOOD_GRILL_MOTION.TRUN);
                    }
                }
                break;
            case SEAFOOD_GRILL_MOTION.PLAY_2:
				if (m_bCatch == false) {
					m_Time += Time.deltaTime;
					if (m_Time >= GetMakeTime ()) {
						m_Time = 0;
						SetSeaFoodGrillMotion (SEAFOOD_GRILL_MOTION.DANGER);
						CreateStuff ();
					}
				}
                break;
            case SEAFOOD_GRILL_MOTION.DANGER:
                // If IT_0040 or ITI_0040 is in use, the burn timer stops, so the item stays in
                // DANGER.
                if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0040) == false
                    && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0040) == false
                    && m_bCatch == false)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0;
						SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION.FAIL);
						// Once burned, the item becomes the machine's waste, and black steam
						// replaces the white steam.
						m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
						CreateFxEffect ("NewBlackSteam");
                    }
                }
                break;
        }
    }

    void CreateStuff()
    {
        m_Stuff.SetStuffInfo(m_MachineInfo.Output[0]);
    }

    public void InitSeaFoodGrillSlot(MachineInfo info, int id, bool show)
    {
		m_Spr = gameObject.GetComponent<tk2dSprite> ();

        m_MachineInfo = info;
        m_CurMotion = SEAFOOD_GRILL_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0f;
        // OperationTime is read before Clear, and Clear leaves the MachineInfo empty for the first
        // drop.
        m_MakeTime = info.OperationTime;
        m_MachineInfo.Clear();
		MyAssetBundle.ChangeShader (gameObject);

        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        if (show == true)
        {
			// An open slot hides its sprite with zero alpha and keeps its collider. A locked slot
			// shows the sprite and turns its collider off, so no drops reach it.
			m_Spr.color = new Color (255f, 255f, 255f, 0f);
        }
        else
        {
            m_Collider.enabled = false;
			m_Spr.color = new Color(255f, 255f, 255f, 255f);
        }

		LoadEffectPrefabs ();
    }

	void LoadEffectPrefabs () {
		string[] name = new string[] {"WhiteSteam", "NewBlackSteam"};
		// Dictionary.Add throws on a key it already has, so this can run only once for each slot.
		for (int i = 0; i < name.Length; ++i) {
			GameObject obj = (GameObject)Resources.Load ("Prefabs/Effect/" + name[i]);
			m_EffectPrefabsDic.Add(name[i], obj);
		}
	}

    void CreateSeaFoodStuff()
    {
		GameObject obj = null;
		// Only S_14001, S_14004 and S_14012 have a grill prefab here.
		switch (m_SelectItem) {
			case StuffItems.S_14001:
				obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14001_fish");
				break;
			case StuffItems.S_14004:
				obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14001_lobster");
				break;
			case StuffItems.S_14012:
				obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14001_salmon");
				break;
		}
		
        m_SeaFoodGrillObj = (GameObject)Instantiate(obj);
        m_SeaFoodGrillObj.transform.parent = gameObject.transform;
        Vector3 v = gameObject.transform.position;
        m_SeaFoodGrillObj.transform.position = v;

        StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);

        m_Stuff = m_SeaFoodGrillObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(stuff, m_SelectItem.ToString() + "_Raw");
        // Smaller sizes for rows further back: slots 0 and 1 stay at 1.0, slots 2 and 3 use 0.9,
        // and slots 4 and 5 use 0.8.
        int scale = m_SlotID / 2;
        m_SeaFoodGrillObj.transform.localScale = new Vector3(1.0f - (scale * 0.1f), 1.0f - (scale * 0.1f), 1.0f);

		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndSeaFoodGrillMotion;
		int lv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
		// The animation skin is the item's price level as text.
		m_Ani.skeleton.SetSkin(lv.ToString());
		SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION.START);

		// The collider stays off while the item cooks, and Moving turns it back on after
		// "success".
		m_Collider.enabled = false;

        MyCallBack callback = m_SeaFoodGrillObj.AddComponent<MyCallBack>();
        callback.SetCallBack (Moving);
		MyAssetBundle.ChangeShader (m_SeaFoodGrillObj);
    }

    public void Moving(string str) {
        // "catch" stops the timers and the sound. Any other message clears the hold and starts the
        // sound again. "success" then also stops that sound, puts the slot back to NONE and
        // destroys the cooking object.
        if (str.Equals("catch"))
        {
            m_bCatch = true;
            StopSound();
        }
        else {
            m_bCatch = false;
            PlaySound();
        }
        if (str.Equals("success")) {
            StopSound();
            m_Time = 0f;
            m_CurMotion = SEAFOOD_GRILL_MOTION.NONE;
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            Destroy(m_SeaFoodGrillObj);
            m_SeaFoodGrillObj = null;
        }
    }

    void SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION motion) {
		// START resets m_Time and the pose. The sound stops for TRUN and restarts for PLAY_2.
		// DANGER adds white steam.
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		switch (m_CurMotion) {
			case SEAFOOD_GRILL_MOTION.START:
				m_Time = 0f;
                PlaySound();
				m_Ani.skeleton.SetToSetupPose ();
				m_Ani.state.SetAnimation (0, "1_start", false);
				break;
			case SEAFOOD_GRILL_MOTION.PLAY_1:
				m_Ani.state.SetAnimation (0, "2_play_1nd", true);
				break;
			case SEAFOOD_GRILL_MOTION.TRUN:
                StopSound();
				m_Ani.state.SetAnimation (0, "3_turn", false);
				break;
			case SEAFOOD_GRILL_MOTION.PLAY_2:
                PlaySound();
				m_Ani.state.SetAnimation (0, "4_play_2nd", true);
				break;
			case SEAFOOD_GRILL_MOTION.DANGER:
				CreateFxEffect ("WhiteSteam");
				m_Ani.state.SetAnimation (0, "5_danger", true);
				break;
			case SEAFOOD_GRILL_MOTION.FAIL_START:
				m_Ani.state.SetAnimation (0, "6_fail_start", false);
				break;
			case SEAFOOD_GRILL_MOTION.FAIL:
				m_Ani.state.SetAnimation (0, "7_fail", true);
				break;
		}
    }

    void PlaySound() {
        // No sound starts while the item is held.
        if (m_bCatch == false) {
            m_Sound = Sound.Play(SND.SEAFOOD_GRILL_SND);
        }
    }

    void StopSound() {
        if (m_Sound) {
            m_Sound.Stop();
            m_Sound = null;
        }
    }
    
    public void PauseSound() {
        if (m_Sound) {
            m_Sound.Pause();
        }
    }

    public void ResumeSound() {
        if (m_Sound) {
            m_Sound.Resume();
        }
        else {
            // With no sound left, one is started again only for motions that sizzle in a loop.
            switch (m_CurMotion) {
                case SEAFOOD_GRILL_MOTION.PLAY_1:
                case SEAFOOD_GRILL_MOTION.PLAY_2:
                case SEAFOOD_GRILL_MOTION.DANGER:
                    PlaySound();
                    break;
            }
        }
    }

    void EndSeaFoodGrillMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
		// Only the one-shot START, TRUN and FAIL_START motions move on when their animation ends.
		// The looping motions move on through timers.
		switch (m_CurMotion)
		{
			case SEAFOOD_GRILL_MOTION.START:
				SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION.PLAY_1);
				break;
			case SEAFOOD_GRILL_MOTION.TRUN:
				SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION.PLAY_2);
				break;
			case SEAFOOD_GRILL_MOTION.FAIL_START:
				SetSeaFoodGrillMotion(SEAFOOD_GRILL_MOTION.FAIL);
				break;
		}
    }

    StuffInfo GetStuffInfo(StuffItems item)
    {
        // Linear search of the outputs, which returns null when no output has that ID.
        for (int i = 0; i < m_MachineInfo.Output.Count; ++i)
        {
            if (m_MachineInfo.Output[i].ID == item)
            {
                return m_MachineInfo.Output[i];
            }
        }
        return null;
    }

    public bool Collision(string name)
    {
        StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);
        // An item is accepted only into an empty slot. Making fails when the inputs are not a
        // valid recipe, and the inputs are then cleared so the slot stays empty. On success its
        // time out becomes the burn time.
        if (m_SeaFoodGrillObj == null)
        {
            m_MachineInfo.AddStuff(stuff);
            int time;
            if (m_MachineInfo.Making(out time) == false)
            {
                m_MachineInfo.Clear();
                return false;
            }
            m_BurnTime = time;
            CreateSeaFoodStuff();
            return true;
        }
        return false;
     }

    void OnTriggerEnter2D(Collider2D col)
    {

        if (col.name.Contains("S_") == false)
		{ 
			return;
		}

		// Items whose Stuff type is SPINE are ignored.
		Stuff stuff = col.GetComponent<Stuff>();
		if (stuff.m_Type == STUFF_TYPE.SPINE) {
			return;
		}
        if (m_SeaFoodGrillObj == null)
        {
            // Enum.Parse throws if the object's name is not a StuffItems member. The item is sent
            // to GameManager only when this machine accepts it.
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }

    }

    void OnTriggerExit2D(Collider2D col)
    {
		GameManager.Instance.TriggerExit (gameObject);
    }


    void OnTriggerStay2D(Collider2D col)
    {
		// While an item lingers, the enter check runs again each frame, unless this slot is
		// already GameManager's collision target.
		if (GameManager.Instance.m_CollisionObj == gameObject) {
			return;
		}
		OnTriggerEnter2D (col);
    }


    void Selected()
    {
    }

    void UnSelected()
    {
    }

    void CreateFxEffect(string name) {
        // Only one effect runs at a time. It is attached to the cooking object and placed one unit
        // lower in z than the slot.
        if (m_FxEffect) {
            Destroy(m_FxEffect);
        }
        m_FxEffect = (GameObject)Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = m_SeaFoodGrillObj.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1.0f);
    }
}
