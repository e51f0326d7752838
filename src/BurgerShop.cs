/*
 * Runs one burger-shop stage on top of GameManager. InitBurgerShop builds the scene: hall,
 * interior sprites chosen by decoration levels, the machines and sauces the stage enables, burger
 * tables, optional appetizer bowls, music and door. Each frame, Update reads touch state: a press
 * picks up or spawns an object or clicks the potato machine. A release tests the held object
 * against customers, bowls, pans, coke machines, grill and trash, then drops it; otherwise the
 * held object follows the pointer. Table slots carry an Empty flag: GetEmptyTableIndex claims one
 * and SetEmptyTable gives it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class BurgerShop : GameManager
{
	/// <summary>
	/// Set by CreateBurgerPotato only when the stage enables M_12003; Update checks for null before
	/// clicking it.
	/// </summary>
	BurgerPotato m_BurgerPotato;
	BurgerGrill  m_BurgerGrill;

	/// <summary>
	/// The two appetizer slots; the array index is the key used in m_AppetizerDic.
	/// </summary>
	Vector3[] m_AppetizerPos = 
	{
		new Vector3(-424f, -530f, -90f),
		new Vector3(-303f, -530f, -100f),
	};

	/// <summary>
	/// Every bowl that can be picked up or dropped onto, appetizer bowls included.
	/// </summary>
	List<Bowl>       m_BowlList        = new List<Bowl>();
	/// <summary>
	/// A bowl's m_TableID indexes this list when its m_TableType is FIRST, and m_PotatoTable when
	/// it is SECOND.
	/// </summary>
	List<Tables>     m_BurgerTable     = new List<Tables>();
	List<Tables>     m_PotatoTable     = new List<Tables>();
	List<BurgerCoke> m_BurgerCokeList  = new List<BurgerCoke>();

	/// <summary>
	/// Maps appetizer slot index (0 or 1) to its object; AddAppetizer keeps it at two entries or
	/// fewer.
	/// </summary>
	Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

	/// <summary>
	/// Looping music handle; ResumeSound starts a new loop when it is not set.
	/// </summary>
	Sound m_BergerBgm;

	Spine.Unity.SkeletonAnimation m_Door;

	void Start ()
	{
		Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
	}

	void Update ()
	{
		// The middle-button cheat is checked before the pause test, so it fires even while paused
		// or after game over.
		if( Input.GetMouseButtonDown(2) )
		{
			GameExtern.Instance.Cheat(0);
		}

		// No input handling or score reduction runs while the game is stopped.
		if( m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause )
		{
			return;
		}

		CheckTouch();

		// down
		if( m_bDown && m_SelectObj == null )
		{
			// A raycast with a zero direction is a point test under the cursor.
			Vector3 pos  = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit  = Physics2D.Raycast(pos, Vector2.zero);

			if( hit.collider != null )
			{
				// The potato machine is clicked only when CollisionObject did not pick up or spawn
				// anything.
				if( !CollisionObject(hit.collider.gameObject) )
				{
					if( m_BurgerPotato != null && hit.collider.gameObject.Equals(m_BurgerPotato.gameObject) )
					{
						m_BurgerPotato.ClickBurgerPotato();
					}
				}
			}
			else
			{
				FindNearObject(m_BowlList);
			}
		}

		// up
		if( m_bUp )
		{
			if( m_SelectObj )
			{
				if( m_CollisionObj )
				{
					// When the tutorial refuses this drop target, the object is dropped and the
					// frame ends early, skipping UpdateReduceMasterScore.
					if( !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name) )
					{
						RemoveSelectObj();
						return;	
					}
				}

				// Each check compares its own targets against m_CollisionObj. The bowl check also
				// returns the dropped stuff item, which chooses the sound.
				CustomerManager.Instance.CheckCollisionCustomer();
				StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
				BurgerPanManager.Instance.CheckCollisionBurgerPan();

				CheckCollisionBurgerCoke();
				if( stuff_item != StuffItems.None )
				{
					CollisonBowlSound(stuff_item);
				}
				   
				CheckCollisionBurgerGrill();
				CheckCollisionTrash();
				// Cleared only after every target has been tested.
				RemoveSelectObj();
			}
		}
		else
		{
			MoveSelectObj();
		}

		UpdateReduceMasterScore();
	}

	/// <summary>
	/// Finds the coke machine that is m_CollisionObj and offers it the held object's name. The loop
	/// stops at the first match whether or not the machine accepts it.
	/// </summary>
	public void CheckCollisionBurgerCoke()
	{
		for( int i = 0; i < m_BurgerCokeList.Count; i++ )
		{
			if( m_BurgerCokeList[i].gameObject.Equals(m_CollisionObj) )
			{
				if(	m_BurgerCokeList[i].Collision(m_SelectObj.name) )
				{
					GameManager.Instance.DeleteSelectObj("success");
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Items outside these groups land silently.
	/// </summary>
	void CollisonBowlSound(StuffItems stuff_item )
	{
		switch( stuff_item )
		{
			case StuffItems.S_12002:
			case StuffItems.S_12009:
			case StuffItems.S_12012:
				Sound.Play(SND.BURGER_SIDE_1_SND);
				break;
			case StuffItems.S_12004:
			case StuffItems.S_12005:
			case StuffItems.S_12006:
			case StuffItems.S_12007:
				Sound.Play(SND.BURGER_SIDE_2_SND);
				break;
			case StuffItems.S_12016:
			case StuffItems.S_12017:
				Sound.Play(SND.BURGER_SOUCE_SND);
				break;

		}
	}

	/// <summary>
	/// Only the coke machines are paused here.
	/// </summary>
	public  void	PauseGame()
	{
		for( int i = 0; i < m_BurgerCokeList.Count; i++ )
		{
			m_BurgerCokeList[i].PauseGame();
		}
	}

	public  void	ResumeGame()
	{
		for( int i = 0; i < m_BurgerCokeList.Count; i++ )
		{
			m_BurgerCokeList[i].ResumeGame();
		}
	}

	public void PauseSound( SOUND_TYPE type )
	{
		// Only background music is handled; other types do nothing.
		if ( type == SOUND_TYPE.BGM ) 
		{
			if(m_BergerBgm)
			{
				m_BergerBgm.Pause();
			}
		}   
		else
		{
			
		}
	}

	public void ResumeSound( SOUND_TYPE type )
	{
		if ( type == SOUND_TYPE.BGM )    
		{
			if(m_BergerBgm)
			{
				m_BergerBgm.Resume();
			}
			else
			{
				// No handle yet, so a new looping track is started instead.
				m_BergerBgm = Sound.Play(SND.BURGER_BGM_SND, true);	
			}
		}   
		else
		{

		}
	}

	public	void	InitBurgerShop()
	{
		// LoadOpen and InitGame run before any area content loads.
		LoadOpen();
		InitGame();

		AreaItems area = GameExtern.Instance.AreaItem;
		LoadHallBg(area);
		LoadInterior(area);
		LoadMachine(area);
		LoadSauce(area);
		CreateBurgerTable();
		CreateAppetizer();

		m_BergerBgm = Sound.Play(SND.BURGER_BGM_SND, true);	

		// OpenAnimation runs one second later. CreateDoor then schedules the door to open three
		// seconds after it is created.
		Invoke("OpenAnimation", 1.0f);

		CreateDoor();
	}

	void CreateDoor()
	{
		// Loads the door prefab from the current area bundle and keeps its Spine animation for
		// OpenDoor.
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "BurgerTruckDoor");	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		obj.transform.localPosition = new Vector3(0, -10, -10);
		m_Door = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		MyAssetBundle.ChangeShader(obj);

		Invoke("OpenDoor", 3.0f);
	}

	void OpenDoor()
	{
		m_Door.state.SetAnimation(0, "open", false);
	}

	void CreateAppetizer()
	{
		// Either form of item 35 in the use list grants both appetizer slots.
		if( GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0035) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0035) )
		{
			for( int i = 0; i < 2; i++)
			{
				AddAppetizer();	
			}
		}
	}

	public int GetAppetizerCount()
	{
		return m_AppetizerDic.Count;
	}

	public void SetAddAppetizerPos()
	{
		// Picks the first free slot. If both are taken, idx stays 0, so the target is slot 0.
		// Example: slot 0 occupied gives idx 1 and end point (-303, -530, -100).
		int idx = 0;

		for( int i = 0; i < 2; i++ )
		{
			if( !m_AppetizerDic.ContainsKey(i) )
			{
				idx = i;
				break;
			}
		}

		ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
	}

	public void AddAppetizer()
	{
		// Further calls do nothing once both slots hold an appetizer.
		if( m_AppetizerDic.Count < 2 )
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");	
			GameObject obj    = Instantiate(prefab) as GameObject;	
			MyAssetBundle.ChangeShader(obj);

			int idx = 0;
			for( int i = 0; i < 2; i++ )
			{
				if( !m_AppetizerDic.ContainsKey(i) )
				{
					idx = i;
					break;
				}
			}

			Bowl bowl = obj.AddComponent<Bowl>();
			// Uses the position-and-scale overload, so the appetizer bowl gets no table slot.
			bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1f, 1f, 1f));
			AddBowlList(bowl);

			m_AppetizerDic.Add(idx, obj);
		}
	}

	void	LoadHallBg(AreaItems area )
	{
		int   stage = GameExtern.Instance.GetStage();
		// Loads the hall, the trash and the fixed set of on-screen spawn buttons for this area and
		// stage.
		GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "BurgerShopHall");	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		MyAssetBundle.ChangeShader(obj);

		CreateTrash();
		LoadSauceUI(area, stage, BowlItems.B_12001, false);
		LoadSauceUI(area, stage, StuffItems.S_12001, false);
		LoadSauceUI(area, stage, StuffItems.S_12004, false);
		LoadSauceUI(area, stage, StuffItems.S_12005, false);
		LoadSauceUI(area, stage, StuffItems.S_12006, false);
		LoadSauceUI(area, stage, StuffItems.S_12007, false);
		LoadSauceUI(area, stage, StuffItems.S_12008, false);
		LoadSauceUI(area, stage, StuffItems.S_12011, false);
		LoadSauceUI(area, stage, StuffItems.S_12018, false);
	}

	void	LoadSauce(AreaItems area )
	{
		int stage  = GameExtern.Instance.GetStage();
		// Each sauce is created only when the stage data enables it.
		if( JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_12016) )
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_12016));
		}

		if( JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_12017) )
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_12017));
		}
	}
	void LoadInterior(AreaItems area)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "BurgerShopInterior");	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		MyAssetBundle.ChangeShader(obj);

		tk2dSprite[] sprites = obj.GetComponentsInChildren<tk2dSprite>();

		Dictionary<string, int> item_lv = new Dictionary<string, int>();
		// Each decoration's level comes from the getter paired with it. Example: a Menu level of 3
		// selects sprite "I_12001_3".
		item_lv.Add("I_12001", m_Model.GetItemData().GetPlaytimeLv("I_12001"));
		item_lv.Add("I_12002", m_Model.GetItemData().GetWaittimeLv("I_12002"));
		item_lv.Add("I_12003", m_Model.GetItemData().GetBonusLv("I_12003"));
		item_lv.Add("I_12004", m_Model.GetItemData().GetPlaytimeLv("I_12004"));
		item_lv.Add("I_12005", m_Model.GetItemData().GetWaittimeLv("I_12005"));
		item_lv.Add("I_12006", m_Model.GetItemData().GetBonusLv("I_12006"));

		foreach (var s in sprites)
		{
			if( s.name.Equals("Menu") )
			{
				s.SetSprite("I_12001_" + item_lv["I_12001"]);
			}

			if( s.name.Equals("Table") )
			{
				s.SetSprite("I_12002_" + item_lv["I_12002"]);
			}

			if( s.name.Equals("Balloon") )
			{
				s.SetSprite("I_12003_" + item_lv["I_12003"]);
			}

			if( s.name.Equals("Speaker") )
			{
				s.SetSprite("I_12004_" + item_lv["I_12004"]);
			}

			if( s.name.Equals("Burger") )
			{
				s.SetSprite("I_12005_" + item_lv["I_12005"]);
			}

			if( s.name.Equals("Light") )
			{
				s.SetSprite("I_12006_" + item_lv["I_12006"]);
			}
		}
	}

	void LoadMachine(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();

		// Each machine is built only when the stage data enables it. The pan manager is
		// initialised rather than created here.
		if( JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_12001) )
		{
			CreateBurgerGrill();	
		}

		if( JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_12002) )
		{
			BurgerPanManager.Instance.InitBurgerPanManager();	
		}

		if( JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_12003) )
		{
			CreateBurgerPotato();	
		}

		if( JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_12004) )
		{
			CreateBurgerCoke();	
		}

	}

	bool CollisionObject(GameObject obj)
	{
		// Names with "UI_" are spawn buttons; the prefix is stripped to get the item id, so
		// "UI_S_12004" becomes "S_12004".
		if( obj.name.Contains("UI_") )
		{
			string name    = obj.name.Replace("UI_", string.Empty);

			// A tutorial refusal stops the press before anything is spawned.
			if( !TutorialManager.Instance.IsButtonDown(obj.name) )
			{
				return false;	
			}

			switch( name )
			{
				case "B_12001":
					// Puts a new bowl on the first free burger table without selecting it. Since
					// "B_12001" has no "S_", the method then returns false.
					CreateBowl(name, TABLE_TYPE.FIRST);
					break;
			}

			if( name.Contains("S_") )
			{
				// Enum.Parse throws if the stripped name is not a StuffItems member.
				StuffItems item  = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);	
				GameObject stuff = CreateSauce(GameExtern.InputSutff(item));
				// The new sauce starts at the cursor and is held at once.
				stuff.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(stuff);
				return true;
			}
		}
		else
		{
			// Scene objects whose names hold B_, S_ or M_12002 are picked up directly.
			if( obj.name.Contains("B_") || obj.name.Contains("S_") )
			{
				SelectObject(obj);
				return true;
			}

			if( obj.name.Contains("M_12002") )
			{
				SelectObject(obj);
				return true;
			}
		}

		return false;
	}
	
	void CreateBurgerPotato()
	{
		// The machine's operation and slot levels select its stats from the stage data; SlotCount
		// then sets how many potato tables are made.
		int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_12003.ToString());
		int slotLv      = m_Model.GetItemData().GetSlotLv(MachineItems.M_12003.ToString());

		MachineStruct ds = JsonParse.Instance.GetItemInfo(MachineItems.M_12003, operationLv, slotLv);
		MachineInfo mi   = new MachineInfo(ds);

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_12003");	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		m_BurgerPotato 	  = obj.AddComponent<BurgerPotato>();
		m_BurgerPotato.InitBurgerPotato(mi);

		CreateBurgerPotatoTable(ds.SlotCount);
	}

	void CreateBurgerPotatoTable(int slot)
	{
		List<Vector3> tb = new List<Vector3>();
		// Only four positions exist, so slot must be four or fewer.
		tb.Add(new Vector3(710.4648f, -211.3663f, -150f));	
		tb.Add(new Vector3(633.6733f, -128.1025f, -148f));	
		tb.Add(new Vector3(570.9572f, -49.47084f, -146f));	
		tb.Add(new Vector3(519.9633f, 14.66438f, -144f));	

		for( int i = 0; i < slot; i++ )
		{
			GameObject go = new GameObject();
			Tables tables = go.AddComponent<Tables>();

			// Scale shrinks with each slot: 0.9, 0.8, 0.7, 0.6 for indices 0 to 3.
			float size = 0.9f - (i* 0.1f);
			tables.InitTables(TableItems.T_0000, tb[i], new Vector3(size, size, 1f));
			m_PotatoTable.Add(tables);
		}	
	}

	void CreateBurgerGrill()
	{
		int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_12001.ToString());
		int slotLv      = m_Model.GetItemData().GetSlotLv(MachineItems.M_12001.ToString());

		MachineStruct ds = JsonParse.Instance.GetItemInfo(MachineItems.M_12001, operationLv, slotLv);

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_12001");	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		m_BurgerGrill 	  = obj.AddComponent<BurgerGrill>();
		m_BurgerGrill.InitBurgerGrill(m_Model, ds);
	}

	void CreateBurgerCoke()
	{
		int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_12004.ToString());
		int slotLv      = m_Model.GetItemData().GetSlotLv(MachineItems.M_12004.ToString());

		MachineStruct ds = JsonParse.Instance.GetItemInfo(MachineItems.M_12004, operationLv, slotLv);

		// One coke machine per slot, each with its own MachineInfo and slot index.
		for( int i = 0; i < ds.SlotCount; i++ )
		{
			MachineInfo mi   = new MachineInfo(ds);

			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_12004");	
			GameObject obj    = Instantiate(prefab) as GameObject;	
			BurgerCoke bc 	  = obj.AddComponent<BurgerCoke>();
			bc.InitBurgerCoke(mi, i);
			m_BurgerCokeList.Add(bc);
		}
	}

	void CheckCollisionBurgerGrill()
	{
		// Same match-then-offer pattern as the coke check, over the grill's slots.
		for( int i = 0; i < m_BurgerGrill.m_SlotList.Count; i++ )
		{
			if( m_BurgerGrill.m_SlotList[i].gameObject.Equals(m_CollisionObj) )
			{
				if(	m_BurgerGrill.m_SlotList[i].Collision(m_SelectObj.name) )
				{
					DeleteSelectObj("success");
				}

				break;
			}
		}
	}

	public void CreateBowl(string id, TABLE_TYPE type )
	{
		int idx     = -1;
		// Claims a table before loading anything; with no free table, no bowl is made.
		idx 		= GetEmptyTableIndex(type);

		if( idx == -1 ) return;

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);	
		GameObject obj    = Instantiate(prefab) as GameObject;	
		MyAssetBundle.ChangeShader(obj);

		Bowl bowl = obj.AddComponent<Bowl>();
		obj.AddComponent<ShakeBowl>();
		bowl.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx), GoodsType.Combine);
		m_BowlList.Add(bowl);

		tk2dSprite[] sprites = obj.GetComponentsInChildren<tk2dSprite>();
		foreach (var s in sprites)
		{
			if( s.name.Contains(id) )
			{
				// Child sprites named after the id switch to the bowl's level. Example: B_12001 at
				// level 2 uses "B_12001_2".
				string sp_id = id + "_" + bowl.m_Lv;
				s.SetSprite(sp_id);
			}
		}

		switch( id )
		{
			case "B_12001":
				Sound.Play(SND.BURGER_DISH_SND);
				break;
		}
	}

	public void AddBowlList(Bowl bowl)
	{
		m_BowlList.Add(bowl);
	}

	public void DeleteBowl(Bowl bowl)
	{
		// An appetizer bowl frees its slot. If its object is not found among the appetizers, idx
		// stays 0 and slot 0 is removed.
		if( bowl.gameObject.name.Equals("B_ITEM") )
		{
			int idx = 0;
			foreach( var s in m_AppetizerDic )
			{
				if( s.Value == bowl.gameObject )
				{
					idx = s.Key;	
					break;
				}
			}
			m_AppetizerDic.Remove(idx);
		}
		// Any table the bowl held stays claimed; SetEmptyTable is what releases it.
		Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}

	public void CreateBurgerTable()
	{
		Vector3[] table_pos =
		{
			new Vector3(-44.35366f, -224.3373f, -140f),
			new Vector3(151.9749f,  - 224.3373f, -140f),
			new Vector3(-27.30057f,  -108.9494f, -140f),
			new Vector3(137.5948f,  -108.9494f, -140f)
		};

		// The table slot level sets how many burger tables appear. Only four positions are listed,
		// so ds.Slot must be four or fewer.
		int slotLv = m_Model.GetItemData().GetSlotLv(TableItems.T_12001.ToString());
		TableStruct ds = JsonParse.Instance.GetItemInfo(TableItems.T_12001, slotLv);

		for( int i = 0; i < ds.Slot; i++ )
		{
			// Prefab names are numbered from 1: "T_12001_1", "T_12001_2", and so on.
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_12001_" + (i+1));	
			GameObject obj    = Instantiate(prefab) as GameObject;	
			MyAssetBundle.ChangeShader(obj);

			Tables tables = obj.AddComponent<Tables>();
			tables.InitTables(TableItems.T_12001, table_pos[i], new Vector3(1f, 1f, 1f));
			m_BurgerTable.Add(tables);
		}	
	}

	public void SetEmptyTable(Bowl bowl)
	{
		// Gives back the table recorded on the bowl so GetEmptyTableIndex can hand it out again.
		switch( bowl.m_TableType )
		{
			case TABLE_TYPE.FIRST:
				m_BurgerTable[bowl.m_TableID].Empty = true;
				break;

			case TABLE_TYPE.SECOND:
				m_PotatoTable[bowl.m_TableID].Empty = true;
				break;
		}
	}

	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		List<Tables> pt = null;

		switch( type )
		{
			case TABLE_TYPE.FIRST:
				pt = m_BurgerTable;
				break;

			case TABLE_TYPE.SECOND:
				pt = m_PotatoTable;
				break;

		}

		// The first free table is marked taken before it is returned, so each call reserves a
		// slot. -1 means every table is in use.
		for( int i = 0; i < pt.Count; i++ )
		{
			if( pt[i].Empty )
			{
				pt[i].Empty = false;
				return i;				
			}
		}

		return -1;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int idx)
	{
		Vector3 pos = Vector3.zero;

		switch( type )
		{
			case TABLE_TYPE.FIRST:
				pos = m_BurgerTable[idx].GetObjPos();
				break;

			case TABLE_TYPE.SECOND:
				pos = m_PotatoTable[idx].GetObjPos();
				break;
		}

		// Pulls the bowl one unit toward the camera so it draws over its table, for example z -140
		// becomes -141.
		pos.z--;

		return pos;
	}

	public Vector3 GetTableScale(TABLE_TYPE type, int idx)
	{
		Vector3 scale = Vector3.zero;

		switch( type )
		{
			case TABLE_TYPE.FIRST:
				// The front two burger tables keep full size, while the back row's bowls are drawn
				// at 0.95. Potato bowls copy their table's scale.
				if( idx < 2 )
				{
					scale = new Vector3(1f, 1f, 1f);	
				}
				else
				{
					scale = new Vector3(0.95f, 0.95f, 1f);	
				}
				break;

			case TABLE_TYPE.SECOND:
				scale = m_PotatoTable[idx].GetObjScale();				
				break;
		}

		return scale;
	}
}
