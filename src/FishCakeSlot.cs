/*
 * Runs one fish cake slot as a state machine driven by triggers, clicks, a timer and Spine
 * completion events. A dropped ingredient first passes OnTriggerEnter2D, which records it in
 * m_SelectItem. The manager then calls Collision, which feeds MachineInfo and spawns the raw fish
 * cake in START. Finishing START moves to PLAY, the timer moves PLAY to END_START once m_MakeTime
 * elapses, and finishing END_START sets the output and waits in END_WAIT. A click lifts an
 * uncooked copy or a finished bowl into the hand, and Moving then empties the slot or restores the
 * remembered motion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class FishCakeSlot : MonoBehaviour
{
	SkeletonAnimation m_Ani;
    FISH_CAKE_MOTION m_CurMotion = FISH_CAKE_MOTION.NONE;
    /// <summary>
    /// The motion to restore when a lifted object comes back unused.
    /// </summary>
    FISH_CAKE_MOTION m_OldMotion = FISH_CAKE_MOTION.NONE;
   	int m_SlotID;
    public GameObject m_ProductObj;
    MachineInfo m_MachineInfo = null;
    /// <summary>
    /// Timer values are kept as MemEnc byte arrays and converted on every access, so each += is a
    /// full read and write.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime
    {
        get
        {
            return MemEnc.GetInt(_maketime);
        }
        set
        {
            _maketime = MemEnc.SetInt(value);
        }
    }
    private byte[] _time;
    private float m_Time
    {
        get
        {
            return MemEnc.GetFloat(_time);
        }
        set
        {
            _time = MemEnc.SetFloat(value);
        }
    }
    private byte[] _burnime;
    private int m_BurnTime
    {
        get
        {
            return MemEnc.GetInt(_burnime);
        }
        set
        {
            _burnime = MemEnc.SetInt(value);
        }
    }
    public GameObject m_FishCakeObj = null;
    Stuff m_Stuff;
    StuffItems m_SelectItem;
	void Start() 
    {
	}
	void Update()
	{
        // While the game is paused or over, the timer does not advance, so cooking time freezes.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }
        CheckTimer();
	}
	public bool ClickSlot(GameObject hitObj)
	{
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero);
		// A click counts only if some 2D collider lies under the pointer and the manager's hit
		// object is this slot.
		if(hit.collider != null && hitObj == gameObject)
		{
			switch(m_CurMotion)
			{
			case FISH_CAKE_MOTION.START:
			case FISH_CAKE_MOTION.PLAY:
				// PLAY is remembered so that a returned item resumes cooking instead of restarting
				// it.
				m_OldMotion = FISH_CAKE_MOTION.PLAY;
                SetFishCakeMotion(FISH_CAKE_MOTION.CATCH);
                NotCompleteStuff();
				break;
			case FISH_CAKE_MOTION.END_START:
			case FISH_CAKE_MOTION.END_WAIT:
				m_OldMotion = FISH_CAKE_MOTION.END_WAIT;
                SetFishCakeMotion(FISH_CAKE_MOTION.CATCH);
				CreateGoods(m_MachineInfo.Output[0]);
				break;
			}
			// True is returned for any click on this slot, even in a motion with no action, so the
			// manager stops asking other slots.
			return true;
		}
		return false;
	}
    // 익지않은상태에서 들고가기.
    private void NotCompleteStuff()
    {
        // The raw fish cake stays on the slot. A new Stuff for the input item is made at the
        // pointer and reports back through Moving.
        GameObject newObj = CreateSauce(GameExtern.InputSutff(m_SelectItem));
        newObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        MyCallBack newCallback = newObj.AddComponent<MyCallBack>();
        newCallback.SetCallBack(Moving);
        GameManager.Instance.SelectObject(newObj);
    }
    public GameObject CreateSauce(StuffInfo info)
    {
        GameObject m_Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
        GameObject newObj = (GameObject)GameObject.Instantiate(m_Prefab);
        MyAssetBundle.ChangeShader(newObj);
        Stuff newStuff = newObj.AddComponent<Stuff>();
        newStuff.InitStuff(info);
        return newObj;
    }
    public void Moving(string str)
    {
        // "success" means the lifted object was used. Nulling m_FishCakeObj is what lets Collision
        // accept a new ingredient, and because m_CurMotion is set directly, no animation starts.
        if (str.Equals("success"))
        {
            m_Time = 0;
            m_CurMotion = FISH_CAKE_MOTION.NONE;
            m_MachineInfo.Clear();
            if (m_FishCakeObj != null)
            {
                Destroy(m_FishCakeObj);
                m_FishCakeObj = null;
            }
            if (m_CompleteGoods != null)
            {
                Destroy(m_CompleteGoods);
                m_CompleteGoods = null;
            }
            if (m_FxEffect != null)
            {
                Destroy(m_FxEffect);
                m_FxEffect = null;
            }
        }
        else if (str.Equals("catch"))
        {
            // "catch" hides the steam by moving it far down instead of destroying it, so a later
            // restore can bring it back.
            if (m_FxEffect != null)
            {
                Vector3 pos = m_FxEffect.transform.localPosition;
                pos.y = -2000;
                m_FxEffect.transform.localPosition = pos;
            }
        }
        else
        {
            // Any other message restores the remembered motion. Only START resets m_Time, so a
            // restored PLAY keeps its elapsed time. Only a finished bowl is destroyed here.
            SetFishCakeMotion(m_OldMotion);
            if (m_FxEffect != null)
            {
                Vector3 pos = m_FxEffect.transform.localPosition;
                pos.y = 0;
                m_FxEffect.transform.localPosition = pos;
            }
            if (m_CompleteGoods != null)
            {
                Destroy(m_CompleteGoods);
                m_CompleteGoods = null;
            }
        }
    }
	private void CreateGoods(StuffInfo stuff)
	{
		GameObject m_Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), stuff.ID.ToString());
		m_CompleteGoods = (GameObject)GameObject.Instantiate(m_Prefab);
		m_CompleteGoods.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        MyAssetBundle.ChangeShader(m_CompleteGoods);
		Bowl obj = m_CompleteGoods.AddComponent<Bowl>();
        // The bowl starts at the pointer with unit scale and no table type.
        obj.InitBowl(stuff, TABLE_TYPE.NONE, 0, m_CompleteGoods.transform.position, new Vector3(1, 1, 1), string.Empty);
		
        MyCallBack newCallback = m_CompleteGoods.AddComponent<MyCallBack>();
        newCallback.SetCallBack(Moving);
        GameManager.Instance.SelectObject(m_CompleteGoods);
	}
	float GetMakeTime()
	{
		return m_MakeTime;
	}
	void CheckTimer()
	{
		switch(m_CurMotion)
		{
		case FISH_CAKE_MOTION.PLAY:
		{
			m_Time += Time.deltaTime;
			// With m_MakeTime 5, PLAY lasts five seconds of unpaused frames before END_START.
			if(GetMakeTime() <= m_Time)
			{
				m_Time = 0;
				SetFishCakeMotion(FISH_CAKE_MOTION.END_START);
			}
		}
			break;
		}
	}
	void CreateStuff()
	{
		// Runs when END_START finishes, so the fish cake on the slot takes the output's info.
		m_Stuff.SetStuffInfo(m_MachineInfo.Output[0]);
	}
    public void InitSlot(MachineInfo info, int id, bool show)
    {
        m_MachineInfo = info;
        m_MachineInfo.Clear();
        m_CurMotion = FISH_CAKE_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0;
        m_MakeTime = info.OperationTime;

        MyAssetBundle.ChangeShader(gameObject);
        // Hidden slots lose their collider. Shown slots leave it as it already is.
        if (!show)
        {
            CircleCollider2D col = gameObject.GetComponent<CircleCollider2D>();
            if (col)
            {
                col.enabled = false;
            }
        }
        LoadEffectPrefabs();
    }
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
    private void LoadEffectPrefabs()
    {
        // Steam prefabs are loaded from Resources and keyed by name for CreateFxEffect.
        string[] effectNames = new[] {"WhiteSteam", "NewBlackSteam"};
        for (int i = 0; i < effectNames.Length; i++)
        {
            GameObject tmp = Resources.Load("Prefabs/Effect/" + effectNames[i]) as GameObject;
            m_EffectPrefabsDic.Add(effectNames[i], tmp);
        }
    }
	void CreateFishCake()
	{
		GameObject m_Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_21005 + "_" + "Stuff");
		m_FishCakeObj = (GameObject)GameObject.Instantiate(m_Prefab);
		m_FishCakeObj.transform.parent = gameObject.transform;
		Vector3 pos = gameObject.transform.position;
		pos.y += 15;
		m_FishCakeObj.transform.position = pos;
        
        StuffInfo stuff_info = GameExtern.InputSutff(m_SelectItem);
        m_Stuff = m_FishCakeObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(stuff_info, m_SelectItem + "_" + "Raw");

        // Integer division pairs the slots: ids 0 and 1 keep scale 1.0, while ids 2 and 3 get 0.9.
        int factor = m_SlotID / 2;
        m_FishCakeObj.transform.localScale = new Vector3(1.0f-(factor*0.1f), 1.0f-(factor*0.1f), 1.0f) ;
        
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Completions of the slot's own animation drive EndFishCakeMotion, which advances the
        // cooking states.
        m_Ani.state.Complete += EndFishCakeMotion;
        
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
        // With price level 3, the skin is the item name followed by "_3".
        string spine_skin = string.Format("{0}_{1}", m_SelectItem, price_lv);
        m_Ani.skeleton.SetSkin(spine_skin);
		SetFishCakeMotion(FISH_CAKE_MOTION.START);

        MyAssetBundle.ChangeShader(m_FishCakeObj);
	}
	private void SetFishCakeMotion(FISH_CAKE_MOTION motion)
	{
        // Resetting the pose and clearing track 0 keeps the previous animation from carrying into
        // the new one.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		switch(m_CurMotion)
		{
		case FISH_CAKE_MOTION.START:
            {
                m_Time = 0;
                Sound.Play(SND.JAPAN_STREET_PLOP_SND, false, false);
                m_Ani.state.SetAnimation(0, "1_start", false);
            }
			break;
		case FISH_CAKE_MOTION.PLAY:
            {
                Sound.Play(SND.JAPAN_STREET_BOIL_SND, false, false);
				m_Ani.state.SetAnimation(0, "2_play", true);
			}
			break;
		case FISH_CAKE_MOTION.END_START:
            {
                // The steam effect is parented to the fish cake, so CreateFishCake must have run
                // first.
                CreateFxEffect("WhiteSteam");
				m_Ani.state.SetAnimation(0, "3_end_start", false);
			}
			break;
		case FISH_CAKE_MOTION.END_WAIT:
            {
				m_Ani.state.SetAnimation(0, "4_end_wait", false);
			}
			break;
            
        case FISH_CAKE_MOTION.CATCH:
            {
                m_Ani.state.SetAnimation(0, "5_catch", true);
            }
            break;
	    }
    }
    private void EndFishCakeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Only the one-shot START and END_START advance the state. Completions in other motions
		// are ignored.
		switch(m_CurMotion)
		{
		case FISH_CAKE_MOTION.START:
            {
				SetFishCakeMotion(FISH_CAKE_MOTION.PLAY);
			}
			break;
		case FISH_CAKE_MOTION.END_START:
            {
				CreateStuff();
				SetFishCakeMotion(FISH_CAKE_MOTION.END_WAIT);
			}
			break;
		}
	}
	public bool Collision(string name)
	{
		StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);
        // An ingredient is taken only while the slot is empty. If Making fails, false keeps the
        // selection with the player.
        if (m_FishCakeObj == null)
        {
            m_MachineInfo.AddStuff(stuff);
            int making_cnt = 0;
            if (!m_MachineInfo.Making(out making_cnt))
                return false;
            m_BurnTime = making_cnt;
            
            CreateFishCake();
            return true;
        }
		return false;
	}
    void OnTriggerEnter2D(Collider2D col)
    {
        // Only objects whose name contains "S_" are considered, and Spine-type Stuff is skipped.
        if (!col.name.Contains("S_"))
        {
            return;
        }
        Stuff StuffComponent = col.GetComponent<Stuff>();
        if (StuffComponent.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }
        if (m_FishCakeObj == null)
        {
            // Enum.Parse throws unless the name is exactly a StuffItems member.
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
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
        // While an item stays inside, the enter check repeats each frame until GameManager records
        // this slot.
        if (GameManager.Instance.m_CollisionObj == gameObject)
        {
            return;
        }
        OnTriggerEnter2D(col);
    }
	void Selected()
	{
	}
	void UnSelected()
	{
	}
    // 완성 그릇.
    GameObject m_FxEffect = null;
    GameObject m_CompleteGoods = null;
    private void CreateFxEffect(string name)
    {
        // Any existing effect is destroyed first. The name must be a key loaded by
        // LoadEffectPrefabs.
        if (m_FxEffect)
        {
            GameObject fx = m_FxEffect;
            GameObject.Destroy(fx);
        }
        m_FxEffect = (GameObject)GameObject.Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = m_FishCakeObj.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1);
    }
}
