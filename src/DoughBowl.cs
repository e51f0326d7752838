/*
 * Runs one dough bowl through timed cooking states and accepts ingredients dropped onto it. Setup
 * comes from InitBowl or SetDataWithFirePot, and SetDoughBowlMotion drives every Spine animation
 * in m_AniList. Each frame CheckDoughTimer adds to m_Time and moves the bowl from PLAY to DANGER
 * to FAIL. SetCatch pauses that timer, and SetFireTime pushes it forward. Ingredients go through a
 * motion gate (CheckInputStuffWithMotion) and then the recipe. Accepted ones add topping objects,
 * and a topping with a Spine animation resets the bowl to WAIT.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class DoughBowl : MonoBehaviour
{
	public int m_FloorID;
	public int m_PosID;
	public int m_TableID;

	public BowlItems m_ID;
	public GoodsRecipe m_MakeRecipe;
	public GoodsItems m_CompleteGoods;

	/// <summary>
	/// Level and timers are kept only as byte arrays through MemEnc, so each get and set goes
	/// through a conversion.
	/// </summary>
	byte[] _lv;
	public int m_Lv
	{
		get { return MemEnc.GetInt(_lv); }
		set { _lv = MemEnc.SetInt(value); }
	}

	byte[] _maketime;
	int m_MakeTime
	{
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt(value); }
	}

	byte[] _time;
	float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}

	byte[] _burnime;
	int m_BurnTime
	{
		get { return MemEnc.GetInt(_burnime); }
		set { _burnime = MemEnc.SetInt(value); }
	}

	byte[] _firewoodtime;
	int m_FireWoodTime
	{
		get { return MemEnc.GetInt(_firewoodtime); }
		set { _firewoodtime = MemEnc.SetInt(value); }
	}

	public DOUGH_BOWL_MOTION m_CurMotion;
	Vector3 m_OrgScale = Vector3.zero;

	List<StuffInfo> m_InputStuffInfo = new List<StuffInfo>();
	List<SkeletonAnimation> m_AniList = new List<SkeletonAnimation>();

	GameObject m_FxEffect;
	Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

	/// <summary>
	/// While true, both the PLAY and DANGER timers stop counting.
	/// </summary>
	bool m_bCatch;

	void Update()
	{
		// While paused or game over, the timer does not run, so no state change is caused by time.
		if (GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true)
			return;

		CheckDoughTimer();
	}

	float GetMakeTime()
	{
		// The tutorial uses a fixed 3 seconds in place of the machine's operation time.
		if (TutorialManager.Instance.m_IsTutorial == true)
			return 3.0f;
		
		return m_MakeTime;
	}

	public void SetDataWithFirePot(int floor_id, int idx)
	{
		ClearDoughTable();

		m_FloorID = floor_id;
		m_PosID = idx;
		// -1 marks a bowl that is not placed on a table.
		m_TableID = -1;
		m_OrgScale = new Vector3(1, 1, 1);

		// With an empty m_AniList this only records START and plays nothing.
		SetDoughBowlMotion(DOUGH_BOWL_MOTION.START);
	}

	void CheckDoughTimer()
	{
		switch(m_CurMotion)
		{
		case DOUGH_BOWL_MOTION.PLAY:
			if(m_bCatch == false)
			{
				// For example, with a make time of 10, a bowl that is not caught reaches DANGER
				// after 10 seconds of unpaused play, and m_Time is then reset to 0.
				m_Time += Time.deltaTime;
				if(m_Time >= GetMakeTime())
				{
					m_Time = 0.0f;
					SetDoughBowlMotion(DOUGH_BOWL_MOTION.DANGER);
				}
			}
			break;
		case DOUGH_BOWL_MOTION.DANGER:
			// The tutorial never burns the dough.
			if(TutorialManager.Instance.m_IsTutorial == true)
				return;

			// Either of these items in use, or a caught bowl, freezes the burn timer. This branch
			// moves straight to FAIL, using the fixed 7 seconds set in SetMakeTime.
			if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0049) == false &&
				GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0049) == false &&
				m_bCatch == false)
			{
				m_Time += Time.deltaTime;
				if(m_Time >= m_BurnTime)
				{
					m_Time = 0.0f;
					SetDoughBowlMotion(DOUGH_BOWL_MOTION.FAIL);
				}
			}
			break;
		}
	}

	public void InitBowl(string id, int table_id, Vector3 pos, Vector3 scale)
	{
		m_FloorID = -1;
		m_PosID = -1;

		// Enum.Parse throws if id is not a BowlItems name.
		m_ID = (BowlItems)System.Enum.Parse(typeof(BowlItems), id);
		m_TableID = table_id;

		// Lv
		m_Lv = ModelManager.Instance.GetItemData().GetPriceLv(id);

		// Recipe
		BowlInfo info = new BowlInfo(JsonParse.Instance.GetItemInfo(m_ID, m_Lv));
		m_MakeRecipe = JsonParse.Instance.GetRecipe(info);

		// POS & SCALE
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;

		// Original SCALE
		m_OrgScale = gameObject.transform.localScale;

		// Name
		gameObject.name = id + "_" + m_TableID;

		// Fire Time
		int ope_lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_17004.ToString());
		int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_17004.ToString());
		MachineStruct s_machine = JsonParse.Instance.GetItemInfo(MachineItems.M_17004, ope_lv, slot_lv);
		m_FireWoodTime = s_machine.OperationTime;

		SetMakeTime();

		LoadEffectPrefabs();
	}

	void LoadEffectPrefabs()
	{
		string[] EFFECT_STRING =
		{
			"WhiteSteam",
			"NewBlackSteam",
		};

		for(int i=0; i<EFFECT_STRING.Length; ++i)
		{
			GameObject prefab = Resources.Load("Prefabs/Effect/" + EFFECT_STRING[i]) as GameObject;
			// Dictionary.Add throws on a key already present, so this expects to run once per bowl
			// instance.
			m_EffectPrefabsDic.Add(EFFECT_STRING[i], prefab);
		}
	}

	void SetMakeTime()
	{
		int ope_lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_17001.ToString());
		int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_17001.ToString());
		MachineStruct s_machine = JsonParse.Instance.GetItemInfo(MachineItems.M_17001, ope_lv, slot_lv);

		m_MakeTime = s_machine.OperationTime;
		m_BurnTime = 7;
	}

	public void SetFireTime()
	{
		if(m_CurMotion != DOUGH_BOWL_MOTION.PLAY)
			return;

		// Adding to elapsed time brings DANGER closer. With a make time of 10, a firewood time of
		// 4 and m_Time at 3, m_Time becomes 7, leaving 3 seconds.
		m_Time += m_FireWoodTime;
	}

	public void ChangeBowlPositionAndScale(int table_id, Vector3 pos, Vector3 scale)
	{
		m_TableID = table_id;
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;

		// Original SCALE
		m_OrgScale = gameObject.transform.localScale;

		// Name
		gameObject.name = m_ID + "_" + table_id;
	}

	public void AddStuff(StuffInfo stuff)
	{
		// A stuff the recipe refuses leaves the bowl unchanged.
		if(m_MakeRecipe.AddStuff(stuff) == false)
			return;

		m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;

		m_InputStuffInfo.Add(stuff);

		// OBJECT
		CreateStuffObject(stuff.ID);

		// EFFECT
		CreatePizzaEffect();
	}

	public StuffItems Collision(GameObject obj)
	{
		StuffItems collision_item = StuffItems.None;

		// SCALE
		gameObject.transform.localScale = m_OrgScale;

		// Only objects whose name contains "S_" count. The result is the accepted stuff's ID, or
		// None.
		if(obj.name.Contains("S_") == true)
		{
			Stuff stuff = obj.GetComponent<Stuff>();

			if(CheckInputStuffWithMotion(stuff.m_StuffInfo.ID.ToString()) == false)
				return StuffItems.None;
			
			if(m_MakeRecipe.AddStuff(stuff.m_StuffInfo) == false)
			{
				// NOT USE
				return StuffItems.None;
			}

			m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;

			// 재료 설정
			m_InputStuffInfo.Add(stuff.m_StuffInfo);
			collision_item = stuff.m_StuffInfo.ID;

			// OBJECT
			CreateStuffObject(collision_item);

			// EFFECT
			Sound.Play(SND.PIZZA_MOVE_2_SND, false, false);
		}
		
		return collision_item;
	}

	bool CheckInputStuffWithMotion(string name)
	{
		// Matching is by substring of the name. WAIT accepts one set of ingredients, END accepts
		// another, and every other motion rejects all input.
		if(m_CurMotion == DOUGH_BOWL_MOTION.WAIT)
		{
			string[] STUFF = 
			{
				"S_17002",		// 올리브유
				"S_17003",		// 앙금
				"S_17007",		// 치즈_마스카포네
				"S_17008",		// 치즈_리코타
				"S_17009",		// 치즈_모짜렐라
				"S_17010",		// 치즈_파르메산
				"S_17011",		// 치즈_크림

			};

			for(int i=0; i<STUFF.Length; ++i)
			{
				if(name.Contains(STUFF[i]) == true)
					return true;
			}
		}
		else if(m_CurMotion == DOUGH_BOWL_MOTION.END)
		{
			string[] STUFF = 
			{
				"S_17004",		// 피자소스
				"S_17005",		// 파스타소스
				"S_17006",		// 토마토소스
			};

			for(int i=0; i<STUFF.Length; ++i)
			{
				if(name.Contains(STUFF[i]) == true)
					return true;
			}
		}

		return false;
	}

	void CreateStuffObject(StuffItems item)
	{
		// Load Prefab
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), item + "_Topping");
		GameObject stuff = GameObject.Instantiate(prefab) as GameObject;
		stuff.transform.parent = gameObject.transform;
		stuff.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// The local z is set to the world z read after parenting, while x and y are centred on the
		// bowl.
		stuff.transform.localPosition = new Vector3(0.0f, 0.0f, stuff.transform.position.z);

		// CHANGE OBJECT SHADER
		MyAssetBundle.ChangeShader(stuff);
		
		// TOPPING LEVEL
		int lv = ModelManager.Instance.GetItemData().GetPriceLv(item.ToString());
		
		SkeletonAnimation ani = stuff.GetComponentInChildren<SkeletonAnimation>();
		if(ani != null)
		{
			m_AniList.Add(ani);

			// Only this topping's animation reports completion back. That is how a finished
			// non-looping START advances to PLAY.
			if(item == StuffItems.S_17001)
			{
				ani.state.Complete += EndDoughBowlMotion;
			}

			// SPINE
			ani.skeleton.SetSkin(lv.ToString());
			// Entering WAIT restarts every animation in the list and resets m_Time.
			SetDoughBowlMotion(DOUGH_BOWL_MOTION.WAIT);
		}
		else
		{
			// SPRITE
			tk2dSprite sprite = stuff.GetComponentInChildren<tk2dSprite>();
			// For item S_17002 at level 3, this gives "S_17002_3_A".
			string spriteName = string.Format("{0}_{1}_A", item, lv);
			sprite.SetSprite(spriteName);
		}
	}

	void CreatePizzaEffect()
	{
		// Load Prefab
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_Effect");
		GameObject stuff = GameObject.Instantiate(prefab) as GameObject;
		stuff.transform.parent = gameObject.transform;
		stuff.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		stuff.transform.localPosition = new Vector3(0.0f, 0.0f, stuff.transform.position.z);

		// CHANGE OBJECT SHADER
		MyAssetBundle.ChangeShader(stuff);

		SkeletonAnimation ani = stuff.GetComponentInChildren<SkeletonAnimation>();
		if(ani != null)
		{
			m_AniList.Add(ani);
			SetDoughBowlMotion(DOUGH_BOWL_MOTION.WAIT);
		}
	}

	public void ClearDoughTable()
	{
		// The shop object receives this bowl through SendMessage, so its handler must be named
		// SetEmptyDoughTable.
		ThemeManager.Instance.m_ObjShop.SendMessage("SetEmptyDoughTable", this);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(GameManager.Instance == null)
			return;
		
		// A bowl that is being dragged does not react to what it overlaps.
		if(GameManager.Instance.m_SelectObj == gameObject)
			return;
			
		if(col.name.Contains("UI") == true ||
			col.name.Contains("T_17001") == true ||
			col.name.Contains("Corver") == true)
			return;

		if(col.gameObject.name.Contains("S_") == true)
		{
			Stuff stuff = col.gameObject.GetComponent<Stuff>();

			if(CheckInputStuffWithMotion(col.gameObject.name) == false)
				return;

			// The recipe is only asked IsAdd here. The actual adding happens later in Collision.
			if(m_MakeRecipe != null && m_MakeRecipe.IsAdd(stuff.m_StuffInfo) == true)
			{
				GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
			}
		}
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if(GameManager.Instance == null)
			return;
		
		if(GameManager.Instance.m_CollisionObj == gameObject)
			return;

		// Re-running the enter logic lets an object already overlapping be accepted once the
		// bowl's motion starts allowing it.
		OnTriggerEnter2D(col);
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if(GameManager.Instance == null)
			return;
		
		if(GameManager.Instance.m_SelectObj == gameObject)
			return;

		GameManager.Instance.TriggerExit(gameObject);
	}

	void Selected()
	{
		// The growth compounds on repeated calls: from 1 to 1.1 to 1.21. Only UnSelected or
		// Collision restores m_OrgScale.
		float local_x = gameObject.transform.localScale.x;
		local_x *= 1.1f; 

		gameObject.transform.localScale = new Vector3(local_x, local_x, 1.0f);
	}

	void UnSelected()
	{
		gameObject.transform.localScale = m_OrgScale;
	}

	public void SetDoughBowlMotion(DOUGH_BOWL_MOTION motion)
	{
		m_CurMotion = motion;

		// Everything below runs once per animation, so with no animations the motion is recorded
		// but m_Time is not reset and no effect is created.
		for(int i=0; i<m_AniList.Count; ++i)
		{
			// Resetting to the setup pose and clearing track 0 keeps a previous animation from
			// carrying over.
			m_AniList[i].skeleton.SetToSetupPose();
			m_AniList[i].state.ClearTrack(0);

			switch (m_CurMotion)
			{
			case DOUGH_BOWL_MOTION.WAIT:
				m_Time = 0.0f;
				m_AniList[i].state.SetAnimation(0, "01_wait", true);
				break;
			case DOUGH_BOWL_MOTION.START:
				m_AniList[i].state.SetAnimation(0, "02_start", false);
				break;
			case DOUGH_BOWL_MOTION.PLAY:
				m_AniList[i].state.SetAnimation(0, "03_play", true);
				break;			
			case DOUGH_BOWL_MOTION.DANGER:
				// CreateFxEffect removes the previous effect first, so with several animations
				// only the last effect created is kept.
				CreateFxEffect("WhiteSteam");
				m_AniList[i].state.SetAnimation(0, "04_danger", true);
				break;
			case DOUGH_BOWL_MOTION.END:
				DeleteFxEffet();
				m_AniList[i].state.SetAnimation(0, "05_end", true);
				break;
			case DOUGH_BOWL_MOTION.FAIL_START:
				CreateFxEffect("NewBlackSteam");
				m_AniList[i].state.SetAnimation(0, "06_fail_start", false);
				break;
			case DOUGH_BOWL_MOTION.FAIL:
				m_AniList[i].state.SetAnimation(0, "07_fail", true);
				break;
			}
		}
	}

	/// <summary>
	/// This is the Spine Complete callback for the S_17001 topping. Other motions ignore it.
	/// </summary>
	void EndDoughBowlMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case DOUGH_BOWL_MOTION.START:
			SetDoughBowlMotion(DOUGH_BOWL_MOTION.PLAY);
			break;

		}
	}

	public void SetCatch(bool flag)
	{
		m_bCatch = flag;
	}

	void CreateFxEffect(string name)
	{
		DeleteFxEffet();

		// The name must be one loaded in LoadEffectPrefabs, or the dictionary lookup throws.
		m_FxEffect = GameObject.Instantiate(m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1.0f);
	}

	void DeleteFxEffet()
	{
		// Unity's bool check is false for an object that has already been destroyed, so repeated
		// calls are harmless.
		if(m_FxEffect)
		{
			Destroy(m_FxEffect);
		}
	}
}
