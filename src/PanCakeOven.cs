/*
 * Runs one pancake oven as a state machine over Spine animations. An unlocked oven waits, switches
 * to READY while stuff is dragged over it, and takes the stuff through Collision. It then bakes
 * for the machine's operation time and enters DANGER, where it burns after the burn time unless it
 * is clicked open first. State changes come from three places: the per-frame timer in
 * CheckPanOvenTimer, the Spine Complete event for one-shot animations, and mouse clicks. Opening
 * or failing spawns a draggable product or waste object, whose MyCallBack reports back through
 * Complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanCakeOven : MonoBehaviour {
	

	/// <summary>
	/// World positions per slot; both init overloads index this array with the slot, so only slots
	/// 0 and 1 are valid.
	/// </summary>
	Vector3[] m_OvenPos = new Vector3[] { new Vector3(400.8f, -439.4f , -125), new Vector3(600.8f, -439.3f , -120) };
	int m_SlotID;

    /// <summary>
    /// LOCK, WAIT and READY are the idle states and PLAY_1 to DANGER the baking states. OPEN_* and
    /// FAIL_* are the success and burnt exits, each with a one-shot start, a click-to-collect wait
    /// and a catch state while the spawned object is held.
    /// </summary>
    private enum PANCAKEOVEN_MOTION : int {
        NONE,
        LOCK,
        WAIT,
        READY,
        PLAY_1,
        PLAY_2,
		DANGER,
		OPEN_START,
        OPEN_WAIT,
        OPEN_CATCH,
		FAIL_START,
		FAIL_WAIT,
		FAIL_CATCH
    };

    Spine.Unity.SkeletonAnimation m_Ani;
    PANCAKEOVEN_MOTION m_CurMotion;
    #region Security Var
    /// <summary>
    /// Motion that was current before the last SetPanCakeOvenMotion call; Complete uses it to undo
    /// a catch, e.g. back to OPEN_WAIT from OPEN_CATCH.
    /// </summary>
    PANCAKEOVEN_MOTION m_OldMotion;
    byte[] _time;
    byte[] _maketime;
    byte[] _burntime;
    /// <summary>
    /// These values live only as byte arrays behind MemEnc, so every read and write goes through
    /// its Get/Set pair; += on m_Time reads, adds and stores again.
    /// </summary>
    float m_Time { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } }
    int m_MakeTime { get { return MemEnc.GetInt(_maketime); } set { _maketime = MemEnc.SetInt(value); } }
    int m_BurnTime { get { return MemEnc.GetInt(_burntime); } set { _burntime = MemEnc.SetInt(value); } }
#endregion
    StuffItems m_SelectItem;
	MachineInfo m_MachineInfo;
	Stuff m_CurStuff;
    bool m_Open;
	GameObject m_FxEffect;
	Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

	/// <summary>
	/// Timers and clicks both stop while the game is paused or over, so baking and burning time
	/// freeze with it.
	/// </summary>
	void Update () {
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver ) return;

		CheckPanOvenTimer();

		if( Input.GetMouseButtonDown(0) ) {
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero-direction 2D raycast returns the collider under the mouse point; only a hit
			// on this oven's own object counts as a click.
			RaycastHit2D hit = Physics2D.Raycast((Vector2)mousePosition, Vector2.zero);
			if (hit.collider != null) {
				if( hit.collider.gameObject == gameObject ) {
					ClickPanCakeOven();
				}
			}
		}
	}

    /// <summary>
    /// Init without machine data: the oven stays LOCK, and SetPanCakeOvenMotion falls back to level
    /// 1 because m_MachineInfo is null.
    /// </summary>
    public void InitPanCakeOven(int slot)
    {
        m_Open = false;
        m_SlotID = slot;
		m_Time = 0.0f;
		m_MakeTime = 0;
        
        gameObject.transform.position = m_OvenPos[m_SlotID];
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Complete fires at the end of each non-looping animation and on every loop of a looping
        // one; EndPanCakeOvenMotion decides by the current motion.
        m_Ani.state.Complete += EndPanCakeOvenMotion;
        SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.LOCK);
		MyAssetBundle.ChangeShader(gameObject);
		LoadEffectPrefabs();
    }

    /// <summary>
    /// Init with machine data: OperationTime becomes the baking time in seconds, and open decides
    /// whether the oven starts usable in WAIT or in LOCK.
    /// </summary>
    public void InitPanCakeOven(MachineInfo info, int slot, bool open)
    {
        m_Open = open;
		m_MachineInfo = info;
        m_SlotID = slot;
		m_Time = 0.0f;
		m_MakeTime = info.OperationTime;

		name = info.ID.ToString();
        gameObject.transform.position = m_OvenPos[m_SlotID];
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndPanCakeOvenMotion;
        if(m_Open)
        {
            SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.WAIT);
        }
        else
        {
		    SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.LOCK);
        }
		MyAssetBundle.ChangeShader(gameObject);
		LoadEffectPrefabs();
    }
	/// <summary>
	/// Caches both steam prefabs by name for CreateFxEffect; Dictionary.Add throws if this runs
	/// twice on the same component.
	/// </summary>
	void LoadEffectPrefabs()
	{
		string[] Arr = { "WhiteSteam", "NewBlackSteam"};
		for( int i = 0 ; i < Arr.Length ; i++ )
		{
			GameObject prefab = Resources.Load("Prefabs/Effect/" + Arr[i]) as GameObject;
			m_EffectPrefabsDic.Add(Arr[i], prefab);
		}
	}

    /// <summary>
    /// Plays on track 0 an animation named by a numbered prefix plus the operation level, e.g.
    /// PLAY_1 at level 3 loops "03_play_3".
    /// </summary>
    void SetPanCakeOvenMotion(PANCAKEOVEN_MOTION motion)
    {
		m_Ani.state.ClearTrack(0);

        m_OldMotion = m_CurMotion;
        m_CurMotion = motion;
		int level = 1;
		if (m_MachineInfo != null) {
			level = m_MachineInfo.OperationLv;
		}
        switch (m_CurMotion)
        {
            case PANCAKEOVEN_MOTION.LOCK:
                Sound.Play(SND.BAKERY_OVENSTART_SND);
                m_Ani.state.SetAnimation(0, "00_lock_" + level, false);
                break;
            case PANCAKEOVEN_MOTION.WAIT:
			// Entering WAIT readies a new batch: steam removed, timer zeroed, pose reset and the
			// machine's stuff cleared.
			DeleteFxEffect();
			m_Time = 0.0f;
			m_Ani.skeleton.SetToSetupPose();
			m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "01_wait_" + level, false);
                break;
            case PANCAKEOVEN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "02_ready_" + level, false);
                break;
            case PANCAKEOVEN_MOTION.PLAY_1:
                Sound.Play(SND.PANCAKE_OVEN_SND);
                m_Ani.state.SetAnimation(0, "03_play_" + level, true);
                break;
            case PANCAKEOVEN_MOTION.PLAY_2:
                m_Ani.state.SetAnimation(0, "04_play2_" + level, false);
                break;
            case PANCAKEOVEN_MOTION.DANGER:
				Sound.Play(SND.PANCAKE_OVENEND_SND);
                m_Ani.state.SetAnimation(0, "05_danger_" + level, true);
                break;
            case PANCAKEOVEN_MOTION.OPEN_START:
                m_Ani.state.SetAnimation(0, "06_open_start_" + level, false);
                break;
            case PANCAKEOVEN_MOTION.OPEN_WAIT:
                m_Ani.state.SetAnimation(0, "07_open_wait_" + level, true);
                break;
            case PANCAKEOVEN_MOTION.OPEN_CATCH:
                m_Ani.state.SetAnimation(0, "08_open_on_" + level, true);
                break;
			case PANCAKEOVEN_MOTION.FAIL_START:
				CreateFxEffect("NewBlackSteam");
			m_Ani.state.SetAnimation(0, "09_fail_start_" + level, false);
			break;
			case PANCAKEOVEN_MOTION.FAIL_WAIT:
				m_Ani.state.SetAnimation(0, "10_fail_wait_" + level, false);
			break;
			case PANCAKEOVEN_MOTION.FAIL_CATCH:
				// Moves the black steam out of view while the waste is carried; Complete brings it
				// back if the waste is dropped.
				HideFxEffect(false);
			m_Ani.state.SetAnimation(0, "11_fail_on_" + level, false);
			break;
        }
    }

    /// <summary>
    /// Advances only the one-shot stages: PLAY_2 to DANGER, OPEN_START to OPEN_WAIT, FAIL_START to
    /// FAIL_WAIT; any other completion changes nothing.
    /// </summary>
    void EndPanCakeOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case PANCAKEOVEN_MOTION.PLAY_2:
                SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.DANGER);
                break;
            case PANCAKEOVEN_MOTION.OPEN_START:
                SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.OPEN_WAIT);
                break;
			case PANCAKEOVEN_MOTION.FAIL_START:
				SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.FAIL_WAIT);
				break;
        }
    }

	/// <summary>
	/// PLAY_1 runs until m_Time reaches m_MakeTime, e.g. 5 seconds for OperationTime 5. The reset
	/// to zero makes DANGER count burn time from its own start.
	/// </summary>
	void CheckPanOvenTimer()
	{
		if( m_CurMotion == PANCAKEOVEN_MOTION.PLAY_1 ) {
			m_Time += Time.deltaTime;
			if( m_Time >= m_MakeTime ) {
				m_Time = 0.0f;
				SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.PLAY_2);
			}
		}
		else if( m_CurMotion == PANCAKEOVEN_MOTION.DANGER ) {
			// With item IT_0052 or ITI_0052 in use, DANGER opens at once and the oven never burns.
			if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0052) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0052))// if have item effect
			{
				SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.OPEN_START);
			}
			else
			{
				m_Time += Time.deltaTime;
				if( m_Time >= m_BurnTime ) {
					m_Time = 0.0f;
					SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.FAIL_START);
				}
			}
		}
	}

	/// <summary>
	/// Takes a dropped stuff's object name and accepts it only in READY. It returns false if Making
	/// refuses. Otherwise it keeps Making's burn time, sets the skin "&lt;item&gt;_&lt;price
	/// level&gt;" (e.g. "&lt;item&gt;_2" for level 2) and starts PLAY_1.
	/// </summary>
	public bool Collision(string name) {
        if (m_CurMotion == PANCAKEOVEN_MOTION.READY)
        {
			// Enum.Parse throws unless name is exactly a StuffItems member.
			m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), name);
			StuffInfo info = GameExtern.InputSutff(m_SelectItem);
			m_MachineInfo.AddStuff(info);
			
			int burnTime;
			if( m_MachineInfo.Making(out burnTime) == false ) {
				return false;
			}
			m_BurnTime = burnTime;

			int pricelv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
			string skinname = string.Format("{0}_{1}", m_SelectItem.ToString(), pricelv);
			m_Ani.skeleton.SetSkin(skinname);
			SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.PLAY_1);
			return true;
        }
		return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
		// Only colliders whose name contains "S_" count as stuff; that name is then parsed as a
		// StuffItems value.
		if( !col.name.Contains("S_") )
			return;
        // Free 상태에서만 진입 가능하도록
        if (m_CurMotion == PANCAKEOVEN_MOTION.WAIT)
        {
			m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if( m_MachineInfo.IsAddStuff(m_SelectItem) ) {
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
		if( GameManager.Instance.m_CollisionObj == gameObject ) return;

        // Stay repeats the enter check until GameManager registers this oven, so stuff that is
        // already overlapping is taken once the oven returns to WAIT.
        OnTriggerEnter2D(col);
    }

    /// <summary>
    /// WAIT and READY toggle with hover, so Collision only accepts stuff on an idle oven that is
    /// being hovered.
    /// </summary>
    void Selected()
    {
        // 호버링
        if (m_CurMotion == PANCAKEOVEN_MOTION.WAIT)
        {
            SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.READY);
        }
    }

    void UnSelected()
    {
        // 호버링 끝
        if (m_CurMotion == PANCAKEOVEN_MOTION.READY)
        {
            SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.WAIT);
        }
    }
            
    void ClickPanCakeOven()
    {
		// A locked oven ignores clicks.
		if( m_Open == false ) return;

        // Complete 상태에서만 작동
        switch (m_CurMotion)
        {
            case PANCAKEOVEN_MOTION.DANGER:
                SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.OPEN_START);
                break;
            case PANCAKEOVEN_MOTION.OPEN_WAIT:
				// Only the first output is spawned; the oven moves into the catch state, which
				// Complete later undoes or ends.
				CreateStuff(m_MachineInfo.Output[0]);
				SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.OPEN_CATCH);
                break;
			case PANCAKEOVEN_MOTION.FAIL_WAIT:
				CreateStuff(m_MachineInfo.Waste);
				SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.FAIL_CATCH);
				break;
        }
    }

	/// <summary>
	/// Builds the product from the area asset bundle by stuff ID and parents it to the oven at unit
	/// scale. Its callback is wired to Complete, and GameManager gets it as the selected object.
	/// Image and cup names are both "&lt;ID&gt;_&lt;price level&gt;_on".
	/// </summary>
	void CreateStuff(StuffInfo info)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(go);
		go.transform.parent = gameObject.transform;
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		MyCallBack callback = go.AddComponent<MyCallBack>();
		callback.SetCallBack(Complete);

		// script
		m_CurStuff = go.AddComponent<Stuff>();
		// The price level comes from the item that was put in, not from info.
		int pricelv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
		string imagename = string.Format("{0}_{1}_{2}", info.ID, pricelv, "on");
		string cupname = imagename;

		m_CurStuff.InitStuffWithImageName(info, new Vector3(0.0f, 0.0f, -1f), imagename, cupname);

		GameManager.Instance.SelectObject(go);
	}

	void Complete(string str)
	{
		// "free" means release without delivery: if the selected object is the spawned one (its
		// name contains the ID), the steam returns, the oven goes back to m_OldMotion and the
		// object is destroyed. "success" resets the oven to WAIT.
		if( str.Equals("free") ) {
			if( GameManager.Instance.m_SelectObj != null ) {
				if( GameManager.Instance.m_SelectObj.name.Contains(m_CurStuff.m_StuffInfo.ID.ToString()) ) {
					HideFxEffect(true);
					SetPanCakeOvenMotion(m_OldMotion);
					GameObject.Destroy(GameManager.Instance.m_SelectObj);
					GameManager.Instance.m_SelectObj = null;
				}
			}
		} else if( str.Equals("success") ) {
			SetPanCakeOvenMotion(PANCAKEOVEN_MOTION.WAIT);
		}
	}
	void CreateFxEffect(string name)
	{
		// Only one effect exists at a time; a new one replaces the old.
		if( m_FxEffect) GameObject.Destroy(m_FxEffect);

		m_FxEffect = GameObject.Instantiate(m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		// The effect sits 35 units above the oven origin, with z one less than the oven's local z.
		m_FxEffect.transform.localPosition = new Vector3(0.0f, 35.0f, gameObject.transform.localPosition.z - 1f);

	}
	void DeleteFxEffect()
	{
		if( m_FxEffect) GameObject.Destroy(m_FxEffect);
	}
	void HideFxEffect(bool show)
	{
		if (m_FxEffect)
		{
            if (show)
            {
                m_FxEffect.transform.localPosition = new Vector3(0.0f, 35.0f, gameObject.transform.localPosition.z - 1f);
            }
            else
            {
                // Hiding moves the effect 2000 units down instead of deactivating it, so showing
                // can restore it by position alone.
                m_FxEffect.transform.localPosition = new Vector3(0.0f, -2000f, 0.0f);
            }
        }
	}
}
