/*
 * Runs the Chinese restaurant stage on top of GameManager. InitChineseShop builds the hall, the
 * interior sprites, the machines, the main tables and any appetizer bowls, then starts the looping
 * BGM. Each frame, Update reads the touch state: a press picks up an object or spawns a bowl or
 * sauce from a UI button, and a release tests the held object against customers, bowls, the wok,
 * dimsum slots and the trash before dropping it. The main, duck and tea table lists track which
 * slots are taken through each table's Empty flag. Appetizer bowls sit both in m_AppetizerDic,
 * keyed by slot 0 or 1, and in m_BowlList.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChineseShop : GameManager {
	/// <summary>
	/// Set by CreateFireOil during LoadMachine.
	/// </summary>
	public FireOil m_FireOil;
	/// <summary>
	/// Stays null unless machine M_6003 is enabled for the area and stage, which is why Update
	/// checks it before a click.
	/// </summary>
	private DuckOven m_DuckOven;
	/// <summary>
	/// LoadMachine always creates the steamer, even when it is disabled, so Update calls
	/// CheckCollisionDimsumSlot on it without a null check once InitChineseShop has run.
	/// </summary>
	private DimsumSteamer m_DimsumSteamer;
	/// <summary>
	/// One kettle per tea slot; the pause and resume methods loop over this list.
	/// </summary>
	private List<ChineseTea> m_ChineseTea = new List<ChineseTea>();
	/// <summary>
	/// Handle to the looping BGM; ResumeSound starts a new loop when this is null.
	/// </summary>
	private Sound m_ChineseBgm;

	/// <summary>
	/// Appetizer slot positions; the index here is the key used in m_AppetizerDic.
	/// </summary>
	private Vector3[] m_AppetizerPos = new Vector3[] { 
		new Vector3(-747f, -279f, -150f),
		new Vector3(-643f, -298f, -150f)
	};

	private List<Bowl> m_BowlList = new List<Bowl>();
	private List<Tables> m_MainTable = new List<Tables>();
	private List<Tables> m_DuckTable = new List<Tables>();
	private List<Tables> m_TeaTable = new List<Tables>();
	/// <summary>
	/// Maps slot index 0 or 1 to that slot's appetizer bowl object, so its Count is the number of
	/// appetizers on screen.
	/// </summary>
	private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

	void Start () {
		Extern.UIRootChange_WebGl();
		PopupUIManager.Instance.Clear();
	}
	
	void Update () {
		// This sits before the game-state guard, so the middle-button cheat fires even while
		// paused or after game over.
		if(Input.GetMouseButtonDown (2)) {
			GameExtern.Instance.Cheat(0);
		}
		
		if(m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause) {
			return;
		}
		
		CheckTouch();			
		
		// On a press with nothing held, a raycast runs at the pointer. A hit that CollisionObject
		// does not handle may still be the duck oven. A miss falls back to FindNearObject over the
		// bowl list.
		if(m_bDown && m_SelectObj == null) {			
			Vector3 wp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast (wp, Vector2.zero);
			if (hit.collider != null) {
				if(CollisionObject(hit.collider.gameObject) == false) {
					if (m_DuckOven != null && hit.collider.gameObject == m_DuckOven.gameObject) {
						m_DuckOven.ClickDuckOven();
					}
				}
			} else {
				FindNearObject(m_BowlList, "");
			}
		}
		
		if(m_bUp) {
			if(m_SelectObj) {
				if(m_CollisionObj) {
					// The tutorial can reject the drop target; the held object is then released
					// with none of the collision checks below.
					if(TutorialManager.Instance.IsButtonUp(m_CollisionObj.name) == false) {
						RemoveSelectObj();
						return;
					}
				}

				// The held object is offered to each drop target in turn, and RemoveSelectObj runs
				// only after all of them.
				CustomerManager.Instance.CheckCollisionCustomer();

				// CheckCollisionBowl returns StuffItems.None when nothing was dropped into a bowl, so no
				// sound plays then.
				StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
				if (stuff_item != StuffItems.None) {
					CollisonBowlSound(stuff_item);
				}
				
				WokManager.Instance.CheckCollisionWok();
				
				m_DimsumSteamer.CheckCollisionDimsumSlot();
				
				CheckCollisionTrash();
				
				RemoveSelectObj();
			}
		} else {
			// Runs on every active frame in which the button was not released.
			MoveSelectObj();
		}
			
		UpdateReduceMasterScore();
	}
	
	/// <summary>
	/// Stuff items S_6010, S_6011 and S_6012 play the side-food sound, and every other item plays
	/// the generic food-in sound.
	/// </summary>
	private void CollisonBowlSound(StuffItems stuff_item) {
		switch (stuff_item) {
			case StuffItems.S_6010:
			case StuffItems.S_6011:
			case StuffItems.S_6012:
				Sound.Play(SND.CHINESE_SIDE_FOOD_SND);
				break;
			default:
				Sound.Play(SND.CHINESE_FOOD_IN_SND);
				break;
		}
	}
	
	/// <summary>
	/// Only the tea kettles are paused here.
	/// </summary>
	public void PauseGame() {
		for (int i = 0; i < m_ChineseTea.Count; i++) {
			m_ChineseTea[i].Pause();
		}
	}
	
	public void ResumeGame() {
		for (int i = 0; i < m_ChineseTea.Count; i++) {
			m_ChineseTea[i].Resume();
		}
	}
	
	/// <summary>
	/// BGM affects only m_ChineseBgm; any other sound type goes to the tea kettles.
	/// </summary>
	public void PauseSound(SOUND_TYPE type) {
		if (type == SOUND_TYPE.BGM) {
			if (m_ChineseBgm != null) {
				m_ChineseBgm.Pause();
			}
		} else {
			for (int i = 0; i < m_ChineseTea.Count; i++) {
				m_ChineseTea[i].PauseSound();
			}
		}
	}
	
	public void ResumeSound(SOUND_TYPE type) {
		if (type == SOUND_TYPE.BGM) {
			if (m_ChineseBgm != null) {
				m_ChineseBgm.Resume();
			} else {
				// If the BGM was never started, resuming it starts a fresh looping BGM instead.
				m_ChineseBgm = Sound.Play(SND.CHINESE_BGM_SND, true);
			}
		} else {
			for (int i = 0; i < m_ChineseTea.Count; i++) {
				m_ChineseTea[i].ResumeSound();
			}
		}
	}

	#region INIT
	/// <summary>
	/// Invoke looks up OpenAnimation by its name string, so renaming that method would silently
	/// stop the opening animation from running one second later.
	/// </summary>
	public void InitChineseShop() {
		LoadOpen();
		InitGame ();
		AreaItems _area = GameExtern.Instance.AreaItem;
		LoadHallBg(_area);
		LoadInterior(_area);		
		LoadMachine(_area);		
		LoadSauce(_area);
		CreateMainTable ();
		CreateAppetizer();
						
		m_ChineseBgm = Sound.Play(SND.CHINESE_BGM_SND, true);
		
		Invoke("OpenAnimation", 1f);		
	}
	
	/// <summary>
	/// Appetizers appear only when IT_0017 or ITI_0017 is in the used-item list; the loop then
	/// fills slots 0 and 1.
	/// </summary>
	private void CreateAppetizer() {
		if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0017) == false &&
			GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0017) == false) {
			return;
		}
		
		for (int i = 0; i < 2; i++) {
			AddAppetizer();
		}
	}
	
	public int GetAppetizerCount() {
		return m_AppetizerDic.Count;
	}
	
	/// <summary>
	/// Aims the bezier at the lowest free appetizer slot. If only key 0 is taken, idx becomes 1; if
	/// both keys are taken, idx stays 0.
	/// </summary>
	public void SetAddAppetizerPos() {
		int idx = 0;
		for (int i = 0; i < 2; i++) {
			if (false == m_AppetizerDic.ContainsKey(i)) {
				idx = i;
				break;
			}
		}
		ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
	}
	
	/// <summary>
	/// At most two appetizers exist, and each goes to the lowest free key. If slot 0 was deleted
	/// while slot 1 remains, the new bowl goes back to position 0.
	/// </summary>
	public void AddAppetizer() {
		int items_count = m_AppetizerDic.Count;
		if (items_count >= 2) {
			return;
		}
		
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
		GameObject objBowl = GameObject.Instantiate(loadObj) as GameObject;
		MyAssetBundle.ChangeShader(objBowl);
		
		int idx = 0;
		for (int i = 0; i < 2; i++) {
			if (false == m_AppetizerDic.ContainsKey(i)) {
				idx = i;
				break;
			}
		}

		Bowl _bowl = objBowl.AddComponent<Bowl>();		
		_bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1f, 1f, 1f));
		AddBowlList(_bowl);
		
		m_AppetizerDic.Add(idx, objBowl);
	}
		
	/// <summary>
	/// Dispatches on the object's name. Scene objects whose names contain B_, S_ or M_6001 become
	/// the held object. A UI_ name first passes the tutorial gate; its B_ part then spawns a bowl
	/// on a free main table, and its S_ part (except S_6021) spawns a sauce at the pointer and
	/// holds it. A bowl button still returns false, so Update then compares that hit against the
	/// duck oven.
	/// </summary>
	private bool CollisionObject(GameObject obj) {
		if (obj.name.Contains("UI_") == false) {
			if (obj.name.Contains("B_") || obj.name.Contains("S_")) {
				SelectObject(obj);
				return true;
			} else if (obj.name.Contains("M_6001")) {
				SelectObject(obj);
				return true;
			}
		} else {
			string tag = obj.name.Replace("UI_", "");
			if(TutorialManager.Instance.IsButtonDown(obj.name)==false) {
				return false;
			}
			
			if (tag.Contains("B_")) {
				CreateBowl(tag, TABLE_TYPE.FIRST);			
			}
			if (tag.Contains("S_") && tag.Equals("S_6021") == false) {
				// Enum.Parse throws an ArgumentException when the tag is not a StuffItems name.
				StuffItems input = (StuffItems)System.Enum.Parse(typeof(StuffItems), tag);
				
				GameObject objSauce = CreateSauce(GameExtern.InputSutff(input));
				objSauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(objSauce);
				
				return true;
			}
		}		
		return false;
	}
	
	/// <summary>
	/// GetEmptyTableIndex both finds and claims a slot, and -1 means every table of that type is
	/// taken, so nothing is created. Child sprites whose names contain the id switch to id plus
	/// level; for example, B_6001 at level 2 becomes "B_6001_2".
	/// </summary>
	public void CreateBowl(string id, TABLE_TYPE type) {
		int idx = -1;
		idx = GetEmptyTableIndex(type);
		if (idx == -1) {
			return;
		}
		
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
		GameObject objBowl = GameObject.Instantiate(loadObj) as GameObject;
		MyAssetBundle.ChangeShader(objBowl);
		Bowl _bowl = objBowl.AddComponent<Bowl>();
		ShakeBowl _shake = objBowl.AddComponent<ShakeBowl>();
		_bowl.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale (type, idx), GoodsType.Combine);
		
		m_BowlList.Add(_bowl);
								
		tk2dSprite[] sprites = objBowl.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites) {
			if(sprite.name.Contains(id)) {
				string changeResourceName = id + "_" + _bowl.m_Lv;
				sprite.SetSprite(changeResourceName);
			}
		}
		
		Sound.Play(SND.CHINESE_DISH_SND);
	}
	
	public void AddBowlList(Bowl bowl) {
		m_BowlList.Add(bowl);
	}
	
	/// <summary>
	/// For a bowl named B_ITEM, this finds the appetizer key that holds its object and removes it
	/// so AddAppetizer can reuse that slot. Every bowl is then destroyed and dropped from
	/// m_BowlList.
	/// </summary>
	public void DeleteBowl(Bowl bowl) {
		if(bowl.gameObject.name.Equals("B_ITEM")) {
			int key = 0;
			foreach (KeyValuePair<int, GameObject> pair in m_AppetizerDic)
			{
				if (pair.Value == bowl.gameObject)
				{
					key = pair.Key;
					break;
				}
			}
			m_AppetizerDic.Remove(key);
		}
		
		Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}
	#endregion
	
	/// <summary>
	/// The hall prefab, the trash, and the sauce and bowl buttons for the current stage are loaded
	/// here.
	/// </summary>
	private void LoadHallBg(AreaItems area) {
		int grade = GameExtern.Instance.GetStage();
		
		GameObject loadObj = MyAssetBundle.LoadPrefab(area.ToString(), "ChineseShopHall");
		GameObject hallObj = GameObject.Instantiate(loadObj) as GameObject;
		MyAssetBundle.ChangeShader(hallObj);
		
		CreateTrash();
		LoadSauceUI(area, grade, BowlItems.B_6001);
		LoadSauceUI(area, grade, StuffItems.S_6001);
		LoadSauceUI(area, grade, StuffItems.S_6004);
		LoadSauceUI(area, grade, StuffItems.S_6007);
		LoadSauceUI(area, grade, StuffItems.S_6010);
		LoadSauceUI(area, grade, StuffItems.S_6011);
		LoadSauceUI(area, grade, StuffItems.S_6012);
		LoadSauceUI(area, grade, StuffItems.S_6013);
		LoadSauceUI(area, grade, StuffItems.S_6015);
	}
	
	/// <summary>
	/// Each interior sprite shows the level of one upgrade item. For example, the sprite "Table"
	/// uses I_6002's wait-time level, so level 3 shows "I_6002_3".
	/// </summary>
	private void LoadInterior(AreaItems area) {
		GameObject loadObj = MyAssetBundle.LoadPrefab(area.ToString(), "ChineseShopInterior");
		GameObject _obj = GameObject.Instantiate(loadObj) as GameObject;
		MyAssetBundle.ChangeShader(_obj);
		
		tk2dSprite[] sprites = _obj.GetComponentsInChildren<tk2dSprite>();	
		Dictionary<string, int> dicLv = new Dictionary<string, int>();
		dicLv.Add("I_6001", m_Model.GetItemData().GetPlaytimeLv("I_6001"));
		dicLv.Add("I_6002", m_Model.GetItemData().GetWaittimeLv("I_6002"));
		dicLv.Add("I_6003", m_Model.GetItemData().GetBonusLv("I_6003"));
		dicLv.Add("I_6004", m_Model.GetItemData().GetPlaytimeLv("I_6004"));
		dicLv.Add("I_6005", m_Model.GetItemData().GetWaittimeLv("I_6005"));
		dicLv.Add("I_6006", m_Model.GetItemData().GetBonusLv("I_6006"));
		
		foreach(tk2dSprite sprite in sprites) {
			if(sprite.name.Equals("Light")) {
				sprite.SetSprite("I_6006_" + dicLv["I_6006"]);
			}
			if(sprite.name.Equals("Table")) {
				sprite.SetSprite("I_6002_" + dicLv["I_6002"]);
			}
			if(sprite.name.Equals("Lion")) {
				sprite.SetSprite("I_6005_" + dicLv["I_6005"]);
			}
			if(sprite.name.Equals("Doors")) {
				sprite.SetSprite("I_6001_" + dicLv["I_6001"]);
			}
			if(sprite.name.Equals("Suldok")) {
				sprite.SetSprite("I_6004_" + dicLv["I_6004"]);
			}
			if(sprite.name.Equals("Dragon")) {
				sprite.SetSprite("I_6003_" + dicLv["I_6003"]);
			}
		}
	}
	
	/// <summary>
	/// The fire oil and the wok are always set up. The steamer is always built but only opened when
	/// M_6002 is enabled, and the duck oven and tea kettles exist only when M_6003 and M_6004 are
	/// enabled.
	/// </summary>
	private void LoadMachine(AreaItems area) {
		int grade = GameExtern.Instance.GetStage();
		
		CreateFireOil();
		WokManager.Instance.InitWokManager();
		
		CreateDimsumSteamer(JsonParse.Instance.IsEnableItem(area, grade, MachineItems.M_6002));
		
		if (JsonParse.Instance.IsEnableItem(area, grade, MachineItems.M_6003)) {
			CreateDuckOven();
		}
		
		if (JsonParse.Instance.IsEnableItem(area, grade, MachineItems.M_6004)) {
			CreateChineseTea();
		}
	}
	
	private void LoadSauce(AreaItems area) {		
	}
	
	private void CreateFireOil() {
		int oper_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_6005.ToString());
		int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_6005.ToString());
		MachineStruct _struct = JsonParse.Instance.GetItemInfo(MachineItems.M_6005,
						oper_lv , slot_lv);
		// The prefab variant follows the slot level, giving "FireOil_" plus SlotLv.
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FireOil_" + _struct.SlotLv);
		GameObject objReturn = GameObject.Instantiate(loadObj) as GameObject;
		m_FireOil = objReturn.AddComponent<FireOil>();
		m_FireOil.InitFireOil(_struct);
	}

	private void CreateDuckOven() {
		int oper_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_6003.ToString());
		int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_6003.ToString());
		MachineStruct _struct = JsonParse.Instance.GetItemInfo(MachineItems.M_6003,
						oper_lv , slot_lv);
		MachineInfo info = new MachineInfo(_struct);
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DuckOven");
		GameObject objReturn = GameObject.Instantiate(loadObj) as GameObject;
		m_DuckOven = objReturn.AddComponent<DuckOven>();
		m_DuckOven.InitDuckOven(info);
				
		// One duck table is created per oven slot, so m_DuckTable's length equals SlotCount.
		CreateDuckTable(_struct.SlotCount);
	}

	private void CreateDimsumSteamer(bool open) {
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DimsumSteamer");
		GameObject objReturn = GameObject.Instantiate(loadObj) as GameObject;
		m_DimsumSteamer = objReturn.AddComponent<DimsumSteamer>();
		if (open) {
			int oper_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_6002.ToString());
			int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_6002.ToString());
			MachineStruct _struct = JsonParse.Instance.GetItemInfo(MachineItems.M_6002,
							oper_lv , slot_lv);
			m_DimsumSteamer.InitDimsumSteamer(_struct);
		} else {
			// A null struct tells the steamer it is not enabled at this stage.
			m_DimsumSteamer.InitDimsumSteamer(null);
		}
	}

	/// <summary>
	/// Each kettle gets its own MachineInfo from the shared struct, plus its position and index.
	/// teaPos has three entries, so this relies on SlotCount being at most 3.
	/// </summary>
	private void CreateChineseTea() {
		List<Vector3> teaPos = new List<Vector3>();
		teaPos.Add (new Vector3(-531.8f, -149.9f, -160f));
		teaPos.Add (new Vector3(-631.8f, -149.9f, -159f));
		teaPos.Add (new Vector3(-731.8f, -149.9f, -158f));
		
		int oper_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_6004.ToString());
		int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_6004.ToString());
		MachineStruct _struct = JsonParse.Instance.GetItemInfo(MachineItems.M_6004, oper_lv , slot_lv);
		GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "GreenTea_Kettle");

		int slotCount = _struct.SlotCount;
		for (int i = 0; i < slotCount; i++) {
			MachineInfo info = new MachineInfo(_struct);
			GameObject objReturn = GameObject.Instantiate(loadObj) as GameObject;
			ChineseTea cTea = objReturn.AddComponent<ChineseTea>();
			cTea.InitChineseTea(info, teaPos[i], i);
			m_ChineseTea.Add(cTea);
		}
		
		CreateChineseTeaTable(slotCount);
	}
	
	/// <summary>
	/// Tea tables are bare GameObjects at unit scale, one per kettle slot, placed from three fixed
	/// positions.
	/// </summary>
	private void CreateChineseTeaTable(int slot) {
		List<Vector3> posTable = new List<Vector3>();
		posTable.Add (new Vector3(-555.2488f, -170.2407f, -160f));
		posTable.Add (new Vector3(-655.2488f, -170.2407f, -159f));
		posTable.Add (new Vector3(-755.2488f, -170.2407f, -158f));

		for(int i=0 ; i<slot ; i++) {
			GameObject tbObj = new GameObject();
			Tables _tb = tbObj.AddComponent<Tables>();
			_tb.InitTables(TableItems.T_0000, posTable[i], new Vector3(1f,1f,1f));
			m_TeaTable.Add(_tb);
		}
	}

	/// <summary>
	/// Indexes three fixed positions, so it relies on slot being at most 3.
	/// </summary>
	private void CreateDuckTable(int slot) {
		List<Vector3> posTable = new List<Vector3>();
		posTable.Add (new Vector3(-379.0525f, -132.954f, -150));
		posTable.Add (new Vector3(-342.6945f, -49.42644f, -145));
		posTable.Add (new Vector3(-311.3285f, 25.26312f, -140));
		float p = 0f;
		for(int i = 0 ; i < slot ; i++) {
			GameObject tbObj = new GameObject();
			Tables _tb = tbObj.AddComponent<Tables>();
			// Scale shrinks with the slot index: 0.9, 0.8, then 0.7.
			p = (0.9f - i*0.1f);
			_tb.InitTables(TableItems.T_0000, posTable[i], new Vector3(p,p,1f));
			m_DuckTable.Add(_tb);
		}
	}
	
	/// <summary>
	/// The slot count comes from T_6001's slot level, and each slot loads prefab "T_6001_" plus its
	/// index. Only four positions exist, so Slot must not exceed 4.
	/// </summary>
	public void CreateMainTable() {
		Vector3[] posTable = { new Vector3(-231.4025f, -413.1536f, -160f), new Vector3(-81.34688f, -402.5305f, -160f), new Vector3(77.87699f, -403f, -160f), new Vector3(232.7716f, -414.4787f, -160f)
		};
		
		int slot_lv = m_Model.GetItemData().GetSlotLv(TableItems.T_6001.ToString());
		TableStruct _struct = JsonParse.Instance.GetItemInfo(TableItems.T_6001 , slot_lv );
		
		for(int i = 0 ; i < _struct.Slot ; i++) {
			GameObject loadObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_6001_" + i);
			GameObject _obj = GameObject.Instantiate(loadObj) as GameObject;
			MyAssetBundle.ChangeShader(_obj);
			Tables _tb = _obj.AddComponent<Tables>();
			_tb.InitTables(TableItems.T_6001, posTable[i], new Vector3(1f,1f,1f));
			m_MainTable.Add(_tb);
		}
	}
	
	/// <summary>
	/// Frees the slot the bowl claimed in GetEmptyTableIndex, using its table type and id; the id
	/// must be a valid index into that list.
	/// </summary>
	public void SetEmptyTable(Bowl bowl) {		
		switch (bowl.m_TableType) {
			case TABLE_TYPE.FIRST:
				m_MainTable[bowl.m_TableID].Empty = true;
				break;
			case TABLE_TYPE.SECOND:
				m_DuckTable[bowl.m_TableID].Empty = true;
				break;
			case TABLE_TYPE.THIRD:
				m_TeaTable[bowl.m_TableID].Empty = true;
				break;
		}
	}
	
	/// <summary>
	/// Returns the first free slot and marks it taken, so every caller must later release it with
	/// SetEmptyTable. For example, main tables with Empty flags [false, true, true] return 1, and
	/// slot 1 is then marked taken.
	/// </summary>
	public int GetEmptyTableIndex(TABLE_TYPE type) {
		List<Tables> array = null;
		switch (type) {
			case TABLE_TYPE.FIRST:
				array = m_MainTable;
				break;
			case TABLE_TYPE.SECOND:
				array = m_DuckTable;
				break;
			case TABLE_TYPE.THIRD:
				array = m_TeaTable;
				break;
		}
		
		for(int i = 0 ; i < array.Count ; i++) {
			if(array[i].Empty) {
				array[i].Empty = false;
				return i;
			}
		}
		return -1;
	}
	
	public Vector3 GetTablePos(TABLE_TYPE type, int idx) {
		Vector3 pos = Vector3.zero;
		switch (type) {
			case TABLE_TYPE.FIRST:
				pos = m_MainTable[idx].GetObjPos();
				break;
			case TABLE_TYPE.SECOND:
				pos = m_DuckTable[idx].GetObjPos();
				break;
			case TABLE_TYPE.THIRD:
				pos = m_TeaTable[idx].GetObjPos();
				break;
		}
		// Moves the bowl one unit toward negative z, e.g. from -160 to -161, so it sits in front
		// of its table.
		pos.z -= 1f;
		return pos;
	}

	/// <summary>
	/// An unmatched table type returns a zero scale.
	/// </summary>
	public Vector3 GetTableScale(TABLE_TYPE type, int idx) {
		Vector3 scale = Vector3.zero;
		switch (type) {
			case TABLE_TYPE.FIRST:
				scale = m_MainTable[idx].GetObjScale();
				break;
			case TABLE_TYPE.SECOND:
				scale = m_DuckTable[idx].GetObjScale();
				break;
			case TABLE_TYPE.THIRD:
				scale = m_TeaTable[idx].GetObjScale();
				break;
		}
		return scale;
	}
}
