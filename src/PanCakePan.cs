/*
 * Runs one pancake pan as a state machine over Spine animations. A pan set up by InitCakePan
 * waits, grows while stuff is dragged over it and takes the stuff through Collision. Once the
 * machine has a complete recipe, the pan cooks in two halves around a flip, then enters DANGER and
 * burns after the burn time. The per-frame timer and Spine's Complete event drive the stages. The
 * pan's own MyCallBack reports drags through Moving: a catch pauses the timers, and a success
 * removes the pan via PanCakePanManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanCakePan : MonoBehaviour {

	Spine.Unity.SkeletonAnimation m_Ani;

	/// <summary>
	/// Slot index given at init; it also forms the object name "&lt;machine ID&gt;_&lt;slot&gt;".
	/// </summary>
	public int m_SlotID;

    private enum CAKE_PAN_MOTION : int
    {
        NONE,
        WAIT,
        READY,
        START,
        PLAY_1,
        ROTATE,
        PLAY_2,
		DANGER,
        FAIL_START,
        FAIL,
        CATCH
    };

    CAKE_PAN_MOTION m_CurMotion;
    #region Security Var
    byte[] _time;
    byte[] _maketime;
    byte[] _burntime;
    float m_Time { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } }
    float m_MakeTime { get { return MemEnc.GetFloat(_maketime); } set { _maketime = MemEnc.SetFloat(value); } }
    int m_BurnTime { get { return MemEnc.GetInt(_burntime); } set { _burntime = MemEnc.SetInt(value); } }
    #endregion
    
    MachineInfo m_MachineInfo;
    Vector3 m_OrgScale;
    /// <summary>
    /// True while the pan is being dragged; CheckPanCakeTimer does nothing while it is set.
    /// </summary>
    bool m_bCatch;
	GameObject m_FxEffect;
	Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

	/// <summary>
	/// Last stuff accepted; its enum name completes every cooking animation name, e.g. "3_play_"
	/// plus the item name.
	/// </summary>
	StuffItems m_InputStuff;

	// Update is called once per frame
	void Update () {
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver ) return;
		
		CheckPanCakeTimer();	
	}

	/// <summary>
	/// Each cooking half takes half the operation time, so OperationTime 6 gives 3 seconds in
	/// PLAY_1 and 3 in PLAY_2.
	/// </summary>
	float GetMakeTime()
	{
		return m_MakeTime/2.0f;
	}

	void CheckPanCakeTimer()
	{
		if( m_bCatch ) return;

		switch( m_CurMotion ) {
		case CAKE_PAN_MOTION.PLAY_1:
			m_Time += Time.deltaTime;
			if( m_Time >= GetMakeTime() ) {
				m_Time = 0.0f;
				SetCakePanMotion(CAKE_PAN_MOTION.ROTATE);
			}
			break;
		case CAKE_PAN_MOTION.PLAY_2:
			m_Time += Time.deltaTime;
			if( m_Time >= GetMakeTime() ) {
				m_Time = 0.0f;
				SetCakePanMotion(CAKE_PAN_MOTION.DANGER);
			}
			break;
		case CAKE_PAN_MOTION.DANGER:
			// Burning counts only without item IT_0052 or ITI_0052 and outside the tutorial;
			// otherwise DANGER lasts until the pan is taken.
			if(!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0052) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0052) && !TutorialManager.Instance.m_IsTutorial)// if have item effect
			{
				m_Time += Time.deltaTime;
				if( m_Time >= m_BurnTime ) {
					m_Time = 0.0f;
					SetCakePanMotion(CAKE_PAN_MOTION.FAIL_START);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Must run before use. It places and scales the pan, subscribes to animation completion, picks
	/// the skin named by the operation level and registers Moving for drag reports. The scale set
	/// here becomes m_OrgScale, which hover and Collision restore.
	/// </summary>
	public void InitCakePan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
	{
			m_Time = 0.0f;
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
        m_MachineInfo = info;
        m_SlotID = id;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndCakePanMotion;

		m_Ani.skeleton.SetSkin(m_MachineInfo.OperationLv.ToString());
        name = info.ID + "_" + m_SlotID;

        m_OrgScale = gameObject.transform.localScale;

        SetCakePanMotion(CAKE_PAN_MOTION.WAIT);
		// Clears the machine so the pan starts with no stuff.
		m_MachineInfo.Clear();

		MyAssetBundle.ChangeShader(gameObject);

		MyCallBack callback = gameObject.AddComponent<MyCallBack>();
		callback.SetCallBack(Moving);
		
		LoadEffectPrefabs();
	}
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
    /// Resets the pose and clears track 0 on every change so nothing from the previous animation
    /// remains; WAIT also zeroes the timer and the catch flag.
    /// </summary>
    void SetCakePanMotion(CAKE_PAN_MOTION motion)
    {
		m_Ani.skeleton.SetToSetupPose();

		m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case CAKE_PAN_MOTION.WAIT:
				m_Time = 0.0f;
				m_bCatch = false;
                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;
            case CAKE_PAN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "1_wait", false);
                break;
            case CAKE_PAN_MOTION.START:
				Sound.Play(SND.PANCAKE_BURNING_SND);
				// White steam starts with cooking; CreateFxEffect replaces it with black steam on
				// FAIL_START.
				CreateFxEffect("WhiteSteam");
				m_Ani.state.SetAnimation(0, "2_start_" + m_InputStuff, false);
                break;
            case CAKE_PAN_MOTION.PLAY_1:
                m_Ani.state.SetAnimation(0, "3_play_" + m_InputStuff, true);
                break;
            case CAKE_PAN_MOTION.ROTATE:
                m_Ani.state.SetAnimation(0, "4_rotate_" + m_InputStuff, false);
                break;
            case CAKE_PAN_MOTION.PLAY_2:
                m_Ani.state.SetAnimation(0, "5_play2_" + m_InputStuff, true);
                break;
            case CAKE_PAN_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, "6_danger_" + m_InputStuff, true);
                break;
            case CAKE_PAN_MOTION.FAIL_START:
					CreateFxEffect("NewBlackSteam");
                m_Ani.state.SetAnimation(0, "7_failstart_" + m_InputStuff, false);
                break;
            case CAKE_PAN_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "8_fail_" + m_InputStuff, true);
				break;
        }
    }


    /// <summary>
    /// Only one-shot stages advance: START to PLAY_1, ROTATE to PLAY_2, FAIL_START to FAIL; looping
    /// ones leave the motion unchanged.
    /// </summary>
    void EndCakePanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case CAKE_PAN_MOTION.START:
                SetCakePanMotion(CAKE_PAN_MOTION.PLAY_1);
                break;
            case CAKE_PAN_MOTION.ROTATE:
                SetCakePanMotion(CAKE_PAN_MOTION.PLAY_2);
                break;
            case CAKE_PAN_MOTION.FAIL_START:
                SetCakePanMotion(CAKE_PAN_MOTION.FAIL);
                break;
        }
    }
		
	/// <summary>
	/// Any message other than "catch" clears the flag, so a release lets the timers resume where
	/// they stopped.
	/// </summary>
	public void Moving(string str)
	{
		if( str.Equals("catch") ) {
			m_bCatch = true;
		}else {
			m_bCatch = false;
		}
		
		if( str.Equals("success")) {
			PanCakePanManager.Instance.DeleteCakePan(this);
		}
	}

	/// <summary>
	/// Only a pan in DANGER, cooked but not yet burnt, reports a hit.
	/// </summary>
	public bool IsCollision()
	{
		if( m_CurMotion == CAKE_PAN_MOTION.DANGER ) return true;

		return false;
	}

	public StuffInfo GetCompleteStuff()
	{
		return m_MachineInfo.Output[0];
	}

	/// <summary>
	/// Accepts obj only in READY and adds its stuff. If the recipe is then complete, it starts
	/// cooking and keeps the burn time from Making. If not, the pan returns to WAIT for more stuff.
	/// </summary>
	public bool Collision(GameObject obj)
	{
		bool bCollsion = false;
		switch( m_CurMotion ) {
		case CAKE_PAN_MOTION.READY:
			Stuff stuff = obj.GetComponent<Stuff>();
			m_InputStuff = stuff.m_StuffInfo.ID;

			gameObject.transform.localScale = m_OrgScale;
			m_MachineInfo.AddStuff(stuff.m_StuffInfo);
			if( m_MachineInfo.IsCompleteStuff() != null ) {
				SetCakePanMotion(CAKE_PAN_MOTION.START);
				
				int burnTime;
				if( m_MachineInfo.Making(out burnTime) == false ) {
					return false;
				}
				m_BurnTime = burnTime;
			}else {
				SetCakePanMotion(CAKE_PAN_MOTION.WAIT);
			}

			bCollsion = true;
			break;
		}
		
		return bCollsion;
	}

	void OnTriggerEnter2D(Collider2D col) 
	{
		// Ignores triggers while the pan itself is dragged, and skips UI objects and names without
		// "S_".
		if( GameManager.Instance.m_SelectObj == gameObject ) return;
		
		if( col.name.Contains("UI_") || col.name.Contains("S_") == false ) return;

		StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
        switch (m_CurMotion)
        {
            case CAKE_PAN_MOTION.WAIT:
                if (m_MachineInfo.IsAddStuff(item))
                {
					GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
                }
                break;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
		GameManager.Instance.TriggerExit(gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
		if( GameManager.Instance.m_CollisionObj == gameObject ) return;

        // Repeats the enter check until GameManager registers this pan, so overlapping stuff is
        // taken once the pan is in WAIT.
        OnTriggerEnter2D(col);
    }

    /// <summary>
    /// Hover in WAIT sets x and y scale to 1.2 times x, e.g. 1 to 1.2, and marks the pan READY.
    /// </summary>
    void Selected()
    {
        switch (m_CurMotion)
        {
            case CAKE_PAN_MOTION.WAIT:
                float x = gameObject.transform.localScale.x;
                x *= 1.2f;
                gameObject.transform.localScale = new Vector3(x, x, 1.0f);

                SetCakePanMotion(CAKE_PAN_MOTION.READY);
                break;
        }
    }

    void UnSelected()
    {
        switch (m_CurMotion)
        {
            case CAKE_PAN_MOTION.READY:
                gameObject.transform.localScale = m_OrgScale;

                SetCakePanMotion(CAKE_PAN_MOTION.WAIT);
                break;
        }
    }

	void CreateFxEffect(string name)
	{
		if( m_FxEffect) GameObject.Destroy(m_FxEffect);

		m_FxEffect = GameObject.Instantiate(m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		// The effect sits at the pan's origin, with z one less than the pan's local z.
		m_FxEffect.transform.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 1f);
	}
}
