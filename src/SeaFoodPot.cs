/*
 * Runs one seafood pot slot as a state machine driven by Spine animations, a per-frame timer and
 * drag-and-drop collisions. A pot starts in WAIT. Selected lifts it to READY, and Collision then
 * adds the dropped stuff to its MachineInfo. A complete recipe starts a cook (START, then PLAY
 * once that animation completes); an incomplete one falls back to WAIT. Update advances the timer
 * from PLAY into DANGER, the only state IsCollision reports, and then into FAIL_START and FAIL,
 * unless a catch is in progress. Moving receives callback strings, and "success" hands the pot to
 * SeaFoodPotManager for replacement.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine.Unity;

public class SeaFoodPot : MonoBehaviour {

	SkeletonAnimation						m_Ani;

	public int								m_SlotID;
	SEAFOOD_POT_MOTION						m_CurMotion;

	/// <summary>
	/// _time backs m_Time: the timer is kept only as the byte array MemEnc returns, so every read
	/// and write goes through the property.
	/// </summary>
	byte[]									_time;
	float 									m_Time
	{
		get{ return MemEnc.GetFloat(_time); }
		set{ _time = MemEnc.SetFloat(value); }
	}

	byte[]									_maketime;
	float 									m_MakeTime
	{
		get{ return MemEnc.GetFloat(_maketime); }
		set{ _maketime = MemEnc.SetFloat(value); }
	}

	byte[]									_burntime;
	/// <summary>
	/// Seconds allowed in DANGER before burning. It is assigned only in Collision, from the
	/// makeTime that Making hands back, just before START.
	/// </summary>
	int										m_BurnTime
	{
		get{ return MemEnc.GetInt(_burntime); }
		set{ _burntime = MemEnc.SetInt(value); }
	}

	MachineInfo								m_MachineInfo;

	Vector3									m_OrgScale;

	/// <summary>
	/// True while Moving last received "catch"; CheckSeaFoodPotTimer returns early while it is set,
	/// so the timer is frozen in every state.
	/// </summary>
	bool									m_bCatch;

	/// <summary>
	/// Effect prefabs keyed by name, filled once by LoadEffectPrefabs and read by CreateFxEffect.
	/// </summary>
	Dictionary<string, GameObject>			m_EffectPrefabsDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// The one steam effect attached to this pot. CreateFxEffect destroys it before spawning the
	/// next, so DANGER's white steam is replaced by FAIL_START's black steam.
	/// </summary>
	GameObject								m_FxEffect;
	Sound									m_Sound;

	////////////////////////////////////////////////////////////////
	// Mono Function
	////////////////////////////////////////////////////////////////
	void Update()
	{
		// Pause or game over only freezes the timer; the Spine animations are not touched here.
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
		{
			return;
		}
		
		CheckSeaFoodPotTimer();
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Init
	////////////////////////////////////////////////////////////////
	public void InitSeaFoodPot(MachineInfo info, int id, Vector3 pos, Vector3 scale)
	{
		// Call this once, right after the component is added. LoadEffectPrefabs uses
		// Dictionary.Add, which throws on a repeated key, and a second call would also subscribe
		// the Complete handler twice.
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;

		m_MachineInfo = info;
		m_SlotID = id;

		m_Time = 0.0f;
		// OperationTime is how long the pot stays in PLAY before it turns to DANGER.
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndSeaFoodPotMotion;

		gameObject.name = info.ID + "_" + m_SlotID;
		// Captured after the slot's scale is applied (for example 0.9 for slot 1), so UnSelected
		// and Collision restore that value.
		m_OrgScale = gameObject.transform.localScale;
		SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.WAIT);

		m_MachineInfo.Clear();

		MyAssetBundle.ChangeShader(gameObject);
		MyCallBack myCallBack = gameObject.AddComponent<MyCallBack>();
		// Moving becomes this pot's MyCallBack handler.
		myCallBack.SetCallBack(Moving);

		LoadEffectPrefabs();
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Set
	////////////////////////////////////////////////////////////////
	void LoadEffectPrefabs()
	{
		string[] arrNames = new string[]{
			"WhiteSteam",
			"NewBlackSteam",
		};

		for (int i=0; i<arrNames.Length; i++) {

			GameObject prefab = Resources.Load("Prefabs/Effect/" + arrNames [i]) as GameObject;
			m_EffectPrefabsDic.Add (arrNames [i], prefab);
		}
	}
	/// <summary>
	/// Every motion first resets the skeleton to its setup pose and clears track 0, so bones keyed
	/// by the previous animation do not carry over. Only START and FAIL_START play once, and
	/// EndSeaFoodPotMotion advances them.
	/// </summary>
	void SetSeaFoodPotMotion(SEAFOOD_POT_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.WAIT:
			// Entering WAIT zeroes the timer and clears the catch flag.
			m_Time = 0.0f;
			m_bCatch = false;
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		// READY shares the wait animation; it differs from WAIT only in state and in the 1.2 scale
		// applied by Selected.
		case SEAFOOD_POT_MOTION.READY:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case SEAFOOD_POT_MOTION.START:
			// The sound is kept in m_Sound so that Moving can stop it on success.
			m_Sound = Sound.Play(SND.SEAFOOD_BOIL_SND, false, false);
			m_Ani.state.SetAnimation(0, "2_start", false);
			break;
		case SEAFOOD_POT_MOTION.PLAY:
			m_Ani.state.SetAnimation(0, "3_play", true);
			break;
		case SEAFOOD_POT_MOTION.DANGER:
			CreateFxEffect("WhiteSteam");
			m_Ani.state.SetAnimation(0, "4_danger", true);
			break;
		case SEAFOOD_POT_MOTION.FAIL_START:
			CreateFxEffect("NewBlackSteam");
			m_Ani.state.SetAnimation(0, "5_fail_start", false);
			break;
		case SEAFOOD_POT_MOTION.FAIL:
			m_Ani.state.SetAnimation(0, "6_fail", true);
			break;
		}
	}
	/// <summary>
	/// Spine also raises Complete at the end of each loop of a looping animation, so this handler
	/// ignores every motion except the two one-shot ones.
	/// </summary>
	void EndSeaFoodPotMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.START:
			SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.PLAY);
			break;
		case SEAFOOD_POT_MOTION.FAIL_START:
			SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.FAIL);
			break;
		}
	}
	////////////////////////////////////////////////////////////////

    private void CheckSeaFoodPotTimer()
    {
		if (m_bCatch)
		{
			return;
		}

		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.PLAY:
			// With OperationTime 5 and a deltaTime of 0.02, the timer reaches 5 after about 250
			// frames. It is then zeroed, so DANGER counts its own span from zero.
			m_Time += Time.deltaTime;
			if (m_Time >= m_MakeTime)
			{
				m_Time = 0.0f;
				SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.DANGER);
			}
			break;
		case SEAFOOD_POT_MOTION.DANGER:
			// 퀘스트를 하면서 가이드 진행시 시간 나감을 막기 위함
			if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0040) &&
			    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0040) &&
			    !TutorialManager.Instance.m_IsTutorial)
			{
				m_Time += Time.deltaTime;
				// The int m_BurnTime is compared with the float timer. For example, a makeTime of
				// 3 leads to FAIL_START after three seconds of DANGER that were neither paused nor
				// caught.
				if (m_Time >= m_BurnTime)
				{
					m_Time = 0.0f;
					SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.FAIL_START);
				}
			}
			break;
		}
    }

    ////////////////////////////////////////////////////////////////
    // Move Called
    ////////////////////////////////////////////////////////////////
    public void Moving(string str)
    {
        // Any string other than "catch", including "success", clears the flag, so the timer
        // resumes.
        if (str.Equals("catch"))
        {
            m_bCatch = true;
        }
        else
        {
            m_bCatch = false;
        }

        if (str.Equals("success"))
        {
			if (m_Sound)
			{
				m_Sound.Stop();
			}
			// The manager removes this pot from its list and creates a replacement pot for the
			// same slot.
			SeaFoodPotManager.Instance.DeleteSeaFoodPot(this);
        }
    }
    ////////////////////////////////////////////////////////////////

    public bool IsCollision()
    {
		if (m_CurMotion == SEAFOOD_POT_MOTION.DANGER)
		{
			return true;
		}
		return false;
    }

    public StuffInfo GetCompleteStuff()
    {
        return m_MachineInfo.Output[0];
    }

    /// <summary>
    /// A drop is accepted only in READY; in every other state this returns false without touching
    /// obj. In READY the pot first returns to its original scale, and the stuff is added before the
    /// recipe is checked.
    /// </summary>
    public bool Collision(GameObject obj)
    {
		bool result = false;
		
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.READY:
			Stuff stuff = obj.GetComponent<Stuff>();
			gameObject.transform.localScale = m_OrgScale;
			m_MachineInfo.AddStuff(stuff.m_StuffInfo);
			if (m_MachineInfo.IsCompleteStuff() != null)
			{
				// The skin comes from the last added stuff's ID and level, so S_14004 at Lv 2
				// gives "lobster_2". Any other ID keeps the current skin.
				switch (stuff.m_StuffInfo.ID)
				{
				case StuffItems.S_14004:
					m_Ani.skeleton.SetSkin("lobster_" + stuff.m_StuffInfo.Lv);
					break;
				case StuffItems.S_14009:
					m_Ani.skeleton.SetSkin("octopus_" + stuff.m_StuffInfo.Lv);
					break;
				}

				int makeTime = 0;
				// If Making fails the pot stays READY and the drop is refused.
				if (!m_MachineInfo.Making(out makeTime))
				{
					return false;
				}

				m_BurnTime = makeTime;
				SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.START);
			}
			else
			{
				// An incomplete recipe sends the pot back to WAIT. The added stuff stays in
				// MachineInfo, because WAIT does not clear it, and the drop still counts as
				// accepted.
				SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.WAIT);
			}
			result = true;
			break;
		}
        
        return result;
    }

	////////////////////////////////////////////////////////////////
	// Collision Check
	////////////////////////////////////////////////////////////////
	void OnTriggerEnter2D(Collider2D col)
	{
		// Contacts are ignored while this pot itself is the selected object.
		if (GameManager.Instance.m_SelectObj == gameObject)
		{
			return;
		}
		// Only colliders whose names contain "S_" and not "UI_" are considered.
		if (col.name.Contains("UI_") || !col.name.Contains("S_"))
		{
			return;
		}
		
		Stuff stuff = col.GetComponent<Stuff>();
		if (stuff.m_Type == STUFF_TYPE.SPINE)
		{
			return;
		}
		
		// Enum.Parse needs the GameObject name to match a StuffItems member exactly; a name with
		// any suffix, such as "(Clone)", makes it throw.
		StuffItems stuffID = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.WAIT:
			// Only a WAIT pot whose MachineInfo accepts this stuff reports the contact to
			// GameManager.
			if (m_MachineInfo.IsAddStuff(stuffID))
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
		// The enter check is repeated for as long as the contact lasts, until this pot becomes
		// GameManager's collision object.
		if (GameManager.Instance.m_CollisionObj == gameObject)
		{
			return;
		}
		
		OnTriggerEnter2D(col);
	}

	/// <summary>
	/// Selection only works from WAIT. The x scale is multiplied by 1.2 and applied to x and y, so
	/// slot 1 goes from 0.9 to 1.08, and z is set to 1.
	/// </summary>
	void Selected()
	{
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.WAIT:
			float scale = gameObject.transform.localScale.x;
			scale *= 1.2f;
			gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
			SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.READY);
			break;
		}
	}

	/// <summary>
	/// Only a READY pot is put back to its original scale and returned to WAIT.
	/// </summary>
	void UnSelected()
	{
		switch (m_CurMotion)
		{
		case SEAFOOD_POT_MOTION.READY:
			gameObject.transform.localScale = m_OrgScale;
			SetSeaFoodPotMotion(SEAFOOD_POT_MOTION.WAIT);
			break;
		}
	}
	////////////////////////////////////////////////////////////////
	void CreateFxEffect(string name)
	{
		if (m_FxEffect)
		{
			Destroy(m_FxEffect);
		}
		m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		// The effect sits one unit in front of the pot's own local z; for slot 0 at z -155, the
		// effect's local z is -156.
		m_FxEffect.transform.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 1.0f);
	}
}
