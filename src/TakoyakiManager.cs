/*
 * Runs the takoyaki machine. A singleton manager builds the machine prefab and turns each of its
 * sprite children into a TakoyakiSlot, and each slot then runs its own cooking cycle. A slot
 * accepts a dropped ingredient through its trigger events and Collision, and starts a takoyaki
 * once its MachineInfo reports Making. The takoyaki then moves through START, PLAY_1, ACTION,
 * PLAY_2 and DANGER, and ends in FAIL if it is left too long. One-shot animations advance on
 * Spine's Complete event, and looping phases advance on timers in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;

public class TakoyakiManager : MonoBehaviour
{	
	static TakoyakiManager _instance = null;
	
	public static TakoyakiManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TakoyakiManager)) as TakoyakiManager;

				if (_instance == null)
				{
					GameObject go = new GameObject("TakoyakiManager");					
					_instance = go.AddComponent(typeof(TakoyakiManager)) as TakoyakiManager;
				}
			}
			return _instance;
		}
	}
	
	GameObject m_MachineObj = null;
	SkeletonAnimation m_Ani = null;

	/// <summary>
	/// Slot local positions by sorted index. Slot i is placed at m_SlotPos[i], so the sprite
	/// children of the machine prefab are matched to these two entries in name order.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[2] { new Vector3(-58.27563f, 27.42679f, -3f), new Vector3(67.09782f, 27.63031f, -4f) };
	[NonSerialized]
	public List<TakoyakiSlot> m_SlotList = new List<TakoyakiSlot>();

	public void InitTakoyakiManager(bool open)
	{	
		try
		{
			int operationlv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_21002.ToString());
			int slotlv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_21002.ToString());
			MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21002, operationlv, slotlv);
			CreateMachine(machine.OperationLv, open);
			CreateSlot(machine);
		}
		catch
		{
			// On any failure, the half-built machine is destroyed and the slot list is emptied. A
			// level-1 machine is then rebuilt with its colliders disabled and with no slots.
			if (m_MachineObj != null)
			{
				Destroy(m_MachineObj);
			}
			m_SlotList.Clear();
			CreateMachine(1, false);
		}
	}
	
	/// <summary>
	/// Instantiates the machine prefab from the current area's bundle and starts the looping
	/// "1_play" animation. It then picks the Spine skin named by the level number, so level 3 uses
	/// skin "3".
	/// </summary>
	void CreateMachine(int lv, bool open)
	{
		String path = GameExtern.Instance.GetAreaString();
		
		GameObject prefab = MyAssetBundle.LoadPrefab(path, "M_21002_Machine");
		m_MachineObj = (GameObject)Instantiate(prefab);
		m_MachineObj.transform.position = new Vector3(-258, -27, -120);
		MyAssetBundle.ChangeShader(m_MachineObj);
		m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
		
		m_Ani.state.SetAnimation(0, "1_play", true);
		m_Ani.skeleton.SetSkin(lv.ToString());
		if (!open)
		{
			BoxCollider2D[] cols = m_MachineObj.GetComponentsInChildren<BoxCollider2D>();
			foreach (BoxCollider2D col in cols)
			{
				col.enabled = false;
			}
		}
	}

	void CreateSlot(MachineStruct machine)
	{
		// Sorting the sprite children by name keeps slot indices stable, so each sprite gets the
		// same m_SlotPos entry and ID on every build.
		tk2dSprite[] list = m_MachineObj.GetComponentsInChildren<tk2dSprite>();
		System.Comparison<tk2dSprite> comparison = (a, b) => { return string.Compare(a.name, b.name); };
		System.Array.Sort(list, comparison);
		
		for (int i = 0; i < list.Length; i++)
		{
			GameObject obj = list[i].gameObject;
			TakoyakiSlot slot = obj.AddComponent<TakoyakiSlot>();

			obj.transform.parent = m_MachineObj.transform;
			obj.transform.localPosition = m_SlotPos[i];
			obj.name = MachineItems.M_21002.ToString() + "_" + i;
			// Each slot gets its own MachineInfo instance built from the machine data. Slots with
			// an index below SlotCount are unlocked, and the rest are locked.
			MachineInfo info = new MachineInfo(machine);
			if (i < machine.SlotCount)
				slot.InitSlot(info, i, true);
			else
				slot.InitSlot(info, i, false);
			m_SlotList.Add(slot);
		}
	}

	/// <summary>
	/// Finds the slot that GameManager reports as the current collision target and offers it the
	/// selected object's name. The selected object is removed with "success" only if the slot
	/// accepts it, and the loop stops at the first match either way.
	/// </summary>
	public void CheckCollisionSlot()
	{
		for (int i = 0; i < m_SlotList.Count; i++)
		{			
			if (m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if (m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
					GameManager.Instance.DeleteSelectObj("success");
				return;
			}
		}
	}

	public void PauseSound()
	{
		foreach(TakoyakiSlot slot in m_SlotList)
		{
			slot.PauseSound();
		}
	}
	
	public void ResumeSound()
	{
		foreach(TakoyakiSlot slot in m_SlotList)
		{
			slot.ResumeSound();
		}
	}
}

public class TakoyakiSlot : MonoBehaviour
{
	SkeletonAnimation m_Ani = null;
	TAKOYAKI_MOTION m_CurMotion = TAKOYAKI_MOTION.NONE;
	tk2dSprite m_Spr;
	int m_SlotID;
	public GameObject m_ProductObj;
	/// <summary>
	/// Each timer value is kept only as the byte array from MemEnc.Set*, and every read goes back
	/// through MemEnc.Get*.
	/// </summary>
	float m_StartTime {
        get { return MemEnc.GetFloat(_starttime); }
        set { _starttime = MemEnc.SetFloat(value); }
    }
	int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }
	float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }
	int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }
	byte[] _starttime = null;
    byte[] _maketime = null;
    byte[] _time = null;
    byte[] _burnime = null;
	public GameObject m_TakoyakiObj;
	Stuff m_Stuff;
	MachineInfo m_MachineInfo;
	bool m_bCatch;
	BoxCollider2D m_Collider;
	StuffItems m_SelectItem;
	GameObject m_FxEffect;
	Sound m_Sound;
	
	Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
	
	void Start()
	{
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;
		CheckTimer();
	}

    /// <summary>
    /// Each looping phase lasts half of the operation time that remains after the start animation.
    /// For example, OperationTime 10 with a 2-second "1_start" gives 4 seconds for PLAY_1 and 4 for
    /// PLAY_2.
    /// </summary>
    float GetMakeTime()
    {
		float t = (m_MakeTime - m_StartTime) / 2f;
		return t;
	}

	void CheckTimer()
	{
		switch (m_CurMotion)
		{
			case TAKOYAKI_MOTION.PLAY_1:
                // While the takoyaki is being carried, the timer holds its value instead of
                // advancing.
                if (!m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        m_Time = 0;
						SetTakoyakiMotion(TAKOYAKI_MOTION.ACTION);
                    }
                }
				break;
			case TAKOYAKI_MOTION.PLAY_2:
                if (!m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        m_Time = 0;
						SetTakoyakiMotion(TAKOYAKI_MOTION.DANGER);
						CreateStuff();
                    }
                }
				break;
			case TAKOYAKI_MOTION.DANGER:
                // The burn timer runs only when neither IT_0061 nor ITI_0061 is in the used-item
                // list. With either one present, the takoyaki stays in DANGER indefinitely.
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0061) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0061))
                {
                    if (!m_bCatch)
                    {
                        m_Time += Time.deltaTime;
                        // m_BurnTime is a whole number of seconds taken from Making. When it
                        // expires, the stuff becomes the machine's Waste and black steam replaces
                        // the white.
                        if (m_Time >= m_BurnTime)
                        {
                            m_Time = 0;
						    SetTakoyakiMotion(TAKOYAKI_MOTION.FAIL);
							m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
							CreateFxEffect("NewBlackSteam");
                        }
                    }
                }
				break;
		}
	}

	void CreateStuff()
	{
		m_Stuff.SetStuffInfo(m_MachineInfo.Output[0]);
	}

	public void InitSlot(MachineInfo info, int id, bool show)
	{
		m_Spr = gameObject.GetComponent<tk2dSprite>();
		m_MachineInfo = info;
		m_MachineInfo.Clear();
		m_CurMotion = TAKOYAKI_MOTION.NONE;
		m_SlotID = id;
		m_Time = 0;
		m_MakeTime = info.OperationTime;

		MyAssetBundle.ChangeShader(gameObject);

		m_Collider = gameObject.GetComponent<BoxCollider2D>();
		// An unlocked slot keeps its collider and gets sprite alpha 0. A locked slot disables its
		// collider and leaves the sprite opaque.
		if (show)
			m_Spr.color = new Color(255, 255, 255, 0);
		else
		{
			m_Collider.enabled = false;
			m_Spr.color = new Color(255, 255, 255, 255);
		}
		LoadEffectPrefabs();
	}
    
	/// <summary>
	/// Must run only once per slot, because Dictionary.Add throws on a key that is already present,
	/// so a second InitSlot on the same object fails here.
	/// </summary>
	void LoadEffectPrefabs()
	{
		string[] names = new string[] {"WhiteSteam", "NewBlackSteam"};
		for (int i = 0; i < names.Length ; i++)
		{
			GameObject prefab = Resources.Load("Prefabs/Effect/" + names[i]) as GameObject;
			m_EffectPrefabsDic.Add(names[i], prefab);
		}
	}
	
	/// <summary>
	/// Loads this slot's takoyaki from the area bundle, so slot 0 loads "M_21002_1_Stuff". It is
	/// placed 6 units right of and 5 units below the slot.
	/// </summary>
	void CreateTakoyaki()
	{
		String name = String.Format("{0}_{1}_Stuff", MachineItems.M_21002, m_SlotID + 1);
		String path = GameExtern.Instance.GetAreaString();

		GameObject prefab = MyAssetBundle.LoadPrefab(path, name);
		m_TakoyakiObj = (GameObject)Instantiate(prefab);
		m_TakoyakiObj.transform.parent = gameObject.transform;

		Vector3 pos = gameObject.transform.position;
		pos.x += 6;
		pos.y -= 5;
		m_TakoyakiObj.transform.position = pos;
		

		StuffInfo info = GameExtern.InputSutff(m_SelectItem);
		m_Stuff = m_TakoyakiObj.AddComponent<Stuff>();
		m_Stuff.InitStuffWithSpine(info, m_SelectItem + "_Raw");
		m_TakoyakiObj.transform.localScale = new Vector3(1, 1, 1);

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Subscribing to Complete lets one-shot animations hand over to the next phase through
		// EndTakoyakiMotion.
		m_Ani.state.Complete += EndTakoyakiMotion;
		int pricelv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
		m_Ani.skeleton.SetSkin(pricelv.ToString());
		
		Spine.Animation animation = m_Ani.Skeleton.Data.FindAnimation("1_start");
		m_StartTime = animation.duration;
		SetTakoyakiMotion(TAKOYAKI_MOTION.START);

		m_Collider.enabled = false;
		MyCallBack cb = m_TakoyakiObj.AddComponent<MyCallBack>();
		cb.SetCallBack(Moving);
		MyAssetBundle.ChangeShader(m_TakoyakiObj);
	}

	/// <summary>
	/// "catch" freezes the timers and stops the loop sound. Any other message clears the flag and
	/// restores sound. "success" also empties the slot: motion becomes NONE, the timer is zeroed,
	/// MachineInfo is cleared, the takoyaki is destroyed and the collider is re-enabled.
	/// </summary>
	public void Moving(String str)
	{
		if (str.Equals("catch"))
		{
			m_bCatch = true;
			StopSound();
		}
		else
		{
			m_bCatch = false;
			ResumeSound();
		}
		
		if (str.Equals("success"))
		{
			StopSound();
			m_Time = 0;
			m_CurMotion = TAKOYAKI_MOTION.NONE;
			m_Collider.enabled = true;
			m_MachineInfo.Clear();
			Destroy(m_TakoyakiObj);
			m_TakoyakiObj = null;
		}

	}
		
	/// <summary>
	/// Each phase change resets the skeleton pose and clears track 0 first, so the previous
	/// animation leaves nothing behind. START, ACTION and FAIL_START play once and continue in
	/// EndTakoyakiMotion, while the looping phases are ended by CheckTimer.
	/// </summary>
	void SetTakoyakiMotion(TAKOYAKI_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		switch (m_CurMotion)
		{
			case TAKOYAKI_MOTION.START:
				m_Time = 0;
				m_Ani.state.SetAnimation(0, "1_start", false);
				Sound.Play(SND.JAPAN_STREET_GETIN_2_80_SND);
				break;
			case TAKOYAKI_MOTION.PLAY_1:
				PlaySound();
				m_Ani.state.SetAnimation(0, "2_play_1nd", true);
				break;
			case TAKOYAKI_MOTION.ACTION:
				StopSound();
				m_Ani.state.SetAnimation(0, "3_action", false);
				break;
			case TAKOYAKI_MOTION.PLAY_2:
				PlaySound();
				m_Ani.state.SetAnimation(0, "4_play_2nd", true);
				break;
			case TAKOYAKI_MOTION.DANGER:
				CreateFxEffect("WhiteSteam");
				m_Ani.state.SetAnimation(0, "5_danger", true);
				break;
			case TAKOYAKI_MOTION.FAIL_START:
				m_Ani.state.SetAnimation(0, "6_fail_start", false);
				break;
			case TAKOYAKI_MOTION.FAIL:
				m_Ani.state.SetAnimation(0, "7_fail", true);
				break;
		}
	}
	
	void PlaySound()
	{
		if (m_bCatch)
			return;
			
		m_Sound = Sound.Play(SND.JAPAN_STREET_START_2_SND);
	}
	
	void StopSound()
	{
		if (m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}
	
	public void PauseSound()
	{
		if (m_Sound)
		{
			m_Sound.Pause();
		}
	}
	
	/// <summary>
	/// When no sound is held, a slot in a looping phase starts its sound again; this restores sound
	/// that was stopped during a catch.
	/// </summary>
	public void ResumeSound()
	{
		if (m_Sound)
			m_Sound.Resume();
		else
		{
			switch (m_CurMotion)
			{
				case TAKOYAKI_MOTION.PLAY_1:
				case TAKOYAKI_MOTION.PLAY_2:
				case TAKOYAKI_MOTION.DANGER:
					PlaySound();
					break;
			}
		}		
	}

	void EndTakoyakiMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case TAKOYAKI_MOTION.START:
				SetTakoyakiMotion(TAKOYAKI_MOTION.PLAY_1);
				break;
			case TAKOYAKI_MOTION.ACTION:
				SetTakoyakiMotion(TAKOYAKI_MOTION.PLAY_2);
				break;
			case TAKOYAKI_MOTION.FAIL_START:
				SetTakoyakiMotion(TAKOYAKI_MOTION.FAIL);
				break;
		}
	}
					
	
	StuffInfo GetStuffInfo(StuffItems item)
	{
		for (int i = 0; i < m_MachineInfo.Output.Count; i++)
		{
			if (m_MachineInfo.Output[i].ID == item)
				return m_MachineInfo.Output[i];
		}
		return null;
	}
	
	/// <summary>
	/// Only an empty slot takes input. The ingredient is added to MachineInfo, and when Making
	/// reports a ready recipe it supplies the burn time and cooking starts. Returning true lets the
	/// manager delete the dropped object.
	/// </summary>
	public bool Collision(String name)
	{
		StuffInfo info = GameExtern.InputSutff(m_SelectItem);
		if (m_TakoyakiObj == null)
		{
			m_MachineInfo.AddStuff(info);
			int burn;
			if (m_MachineInfo.Making(out burn))
			{
				m_BurnTime = burn;
				CreateTakoyaki();
				return true;
			}
			return false;
		}
		return false;
	}
	
	void OnTriggerEnter2D(Collider2D col)
	{
		if (!col.name.Contains("S_"))
			return;
		Stuff stuff = col.GetComponent<Stuff>();
		if (stuff.m_Type == STUFF_TYPE.SPINE)
			return;
			
		if (m_TakoyakiObj == null)
		{	
			m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if (m_MachineInfo.IsAddStuff(m_SelectItem))
				GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
		}
	}
	
	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}
	
	/// <summary>
	/// Re-runs the entry check every frame until GameManager makes this slot its collision object,
	/// so an ingredient already resting on a slot that has just emptied can still register.
	/// </summary>
	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
			return;
			
		OnTriggerEnter2D(col);
	}

	void Selected()
    {		
    }

    void UnSelected()
    {
    }
	
	/// <summary>
	/// Only one effect exists at a time, so the previous one is destroyed. The new effect is
	/// parented to the takoyaki and placed one unit in front of the slot's local z.
	/// </summary>
	void CreateFxEffect(String name)
	{
		if (m_FxEffect)
			Destroy(m_FxEffect);
		
		m_FxEffect = (GameObject)Instantiate(m_EffectPrefabsDic[name]);
		m_FxEffect.transform.parent = m_TakoyakiObj.transform;
		m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1);
	}
}
