/*
 * Runs the dessert shop level: it builds the hall, interior, machines, sauces and serving tables,
 * then drives drag-and-drop play every frame. InitDessertShop does the setup in a fixed order.
 * Update turns a press into one of several actions: a selection, a new bowl or stuff item, or a
 * click on the ice maker or a toast. On release it tests the held object against customers, bowls
 * and the trash. Each table list is a set of slots whose Empty flag GetEmptyTableIndex reserves
 * when a bowl is placed, and SetEmptyTable or EmptyChocolateTable frees again. Up to two extra
 * B_ITEM bowls sit at fixed positions, tracked by slot number 0 or 1 in m_AppetizerDic.
 */
using System.Collections.Generic;
using UnityEngine;

public class DessertShop : GameManager
{
	/// <summary>
	/// World positions for the two B_ITEM bowl slots, indexed by the same 0 or 1 key used in
	/// m_AppetizerDic.
	/// </summary>
	private Vector3[] m_AppetizerPos = new Vector3[2]
	{
		new Vector3(561f, -405f, -125f),
		new Vector3(593f, -466f, -130f)
	};

	private FondueChocolate m_FondueChocolate;

	private DessertMilk m_DessertMilk;

	/// <summary>
	/// Every bowl on screen, whether made by CreateBowl or AddAppetizer. The press and release
	/// checks in Update scan it, and DeleteBowl removes from it.
	/// </summary>
	private List<Bowl> m_BowlList = new List<Bowl>();

	/// <summary>
	/// The five table lists hold placement slots for TABLE_TYPE FIRST to FIFTH, in the same order
	/// used by SetEmptyTable, GetEmptyTableIndex, GetTablePos and GetTableScale.
	/// </summary>
	private List<Tables> m_ShavedIceTable = new List<Tables>();

	private List<Tables> m_ParfaitTable = new List<Tables>();

	private List<Tables> m_DessertTable = new List<Tables>();

	private List<Tables> m_MilkTable = new List<Tables>();

	private List<Tables> m_ChocolateTable = new List<Tables>();

	private List<DessertToast> m_ToastList = new List<DessertToast>();

	/// <summary>
	/// Maps an appetizer slot (0 or 1) to its bowl object, so a freed slot can be found and
	/// refilled.
	/// </summary>
	private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

	private Sound m_DessertBgm;

	private void Start()
	{
		Extern.UIRootChange_WebGl();
		PopupUIManager.Instance.Clear();
	}

	private void Update()
	{
		// The middle mouse button is read before the state check, so Cheat(0) also fires while
		// paused or after the game ends.
		if (Input.GetMouseButtonDown(2))
		{
			GameExtern.Instance.Cheat(0);
		}
		if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
		{
			return;
		}
		CheckTouch();
		// A new press only starts an action when nothing is already held.
		if (m_bDown && m_SelectObj == null)
		{
			Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero direction makes the 2D raycast act as a point test at the cursor's world
			// position.
			RaycastHit2D mouseRaycast = Physics2D.Raycast(screenPos, Vector2.zero);
			if (m_bDown && null != mouseRaycast.collider)
			{
				// CollisionObject returns false for taps it did not turn into a held object,
				// including the bowl buttons that do create a bowl. In those cases the ice maker
				// and any toast under the cursor still get the click.
				if (!CollisionObject(mouseRaycast.collider.gameObject))
				{
					IceMakerManager.Instance.CheckClickIce();
					if (m_ToastList != null)
					{
						for (int i = 0; i < m_ToastList.Count; i++)
						{
							if (mouseRaycast.collider.gameObject == m_ToastList[i].gameObject)
							{
								m_ToastList[i].ClickDessertToast();
							}
						}
					}
				}
			}
			else
			{
				// Reached when the press hit no collider; it falls back to searching m_BowlList
				// for a nearby B_ITEM bowl.
				FindNearObject(m_BowlList, "B_ITEM");
			}
		}
		if (m_bUp)
		{
			if ((bool)m_SelectObj)
			{
				// If the tutorial refuses a release on this target, the held object is dropped and
				// the frame ends early, so UpdateReduceMasterScore is skipped for this frame.
				if ((bool)m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
				{
					RemoveSelectObj();
					return;
				}
				CustomerManager.Instance.CheckCollisionCustomer();
				StuffItems stuff_item = StuffItems.None;
				// A nonzero result names the stuff item that landed in a bowl, and it picks the
				// sound below.
				stuff_item = CheckCollisionBowl(m_BowlList);
				if (stuff_item != 0)
				{
					CollisonBowlSound(stuff_item);
				}
				// Customers, bowls and trash are all tested before RemoveSelectObj clears the held
				// object.
				CheckCollisionTrash();
				RemoveSelectObj();
			}
		}
		else
		{
			// While the button is not released, the held object follows the pointer every frame.
			MoveSelectObj();
		}
		UpdateReduceMasterScore();
	}

	private void CollisonBowlSound(StuffItems stuff_item)
	{
		// Items in no case below play no sound.
		switch (stuff_item)
		{
		case StuffItems.S_20005:
			Sound.Play(SND.DESSERT_WHIPPING_SND, false, false);
			break;
		case StuffItems.S_20002:
		case StuffItems.S_20003:
		case StuffItems.S_20004:
		case StuffItems.S_20009:
		case StuffItems.S_20011:
		case StuffItems.S_20013:
			Sound.Play(SND.DESSERT_MOVE_1_SND, false, false);
			break;
		case StuffItems.S_20006:
		case StuffItems.S_20007:
		case StuffItems.S_20008:
			Sound.Play(SND.DESSERT_MOVE_2_SND, false, false);
			break;
		case StuffItems.S_20015:
		case StuffItems.S_20016:
			Sound.Play(SND.DESSERT_SYRUP_SND, false, false);
			break;
		}
	}

	/// <summary>
	/// Only the ice maker and the fondue machine are paused here. m_FondueChocolate is set on both
	/// paths of CreateFondueChocolate, so InitDessertShop must have run first.
	/// </summary>
	public void PauseGame()
	{
		IceMakerManager.Instance.Pause();
		m_FondueChocolate.Pause();
	}

	public void ResumeGame()
	{
		IceMakerManager.Instance.Resume();
		m_FondueChocolate.Resume();
	}

	public void PauseSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM && (bool)m_DessertBgm)
		{
			m_DessertBgm.Pause();
		}
	}

	/// <summary>
	/// If no background track exists yet, resuming starts a new looping one instead of resuming.
	/// </summary>
	public void ResumeSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if ((bool)m_DessertBgm)
			{
				m_DessertBgm.Resume();
			}
			else
			{
				m_DessertBgm = Sound.Play(SND.DESSERT_BGM_SND, true, false);
			}
		}
	}

	/// <summary>
	/// The order matters: the hall creates the trash and sauce buttons, and machines create their
	/// own chocolate, milk and dessert tables. The shaved-ice table is built before play, and the
	/// parfait table is built only when T_20003 is enabled for this area and stage. Without it,
	/// m_ParfaitTable stays empty and SECOND bowls are never placed.
	/// </summary>
	public void InitDessertShop()
	{
		LoadOpen();
		InitGame();
		AreaItems area = GameExtern.Instance.AreaItem;
		LoadHallBg(area);
		LoadInterior(area);
		LoadMachine(area);
		LoadSauce(area);
		CreateAppetizer();
		CreateShavedIceTable();
		m_DessertBgm = Sound.Play(SND.DESSERT_BGM_SND, true, false);
		// OpenAnimation is called by name one second later through Unity's Invoke.
		Invoke("OpenAnimation", 1f);
		if (JsonParse.Instance.IsEnableItem(area, GameExtern.Instance.GetStage(), TableItems.T_20003))
		{
			CreateParfaitTable();
		}
	}

	private void CreateAppetizer()
	{
		// Either form of item 0059 grants both appetizer bowls. AddAppetizer's cap of two stops
		// any extra.
		if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0059) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0059))
		{
			for (int i = 0; i < 2; i++)
			{
				AddAppetizer();
			}
		}
	}

	public int GetAppetizerCount()
	{
		return m_AppetizerDic.Count;
	}

	/// <summary>
	/// Picks the first free appetizer slot as the end point of the bezier path. With both slots
	/// taken, the loop finds none and slot 0 is used.
	/// </summary>
	public void SetAddAppetizerPos()
	{
		int added_trash_idx = 0;
		for (int i = 0; i < 2; i++)
		{
			if (!m_AppetizerDic.ContainsKey(i))
			{
				added_trash_idx = i;
				break;
			}
		}
		ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[added_trash_idx]);
	}

	public void AddAppetizer()
	{
		// At most two appetizers exist at once, and calls beyond that do nothing.
		if (m_AppetizerDic.Count < 2)
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
			GameObject bowlObj = Object.Instantiate(obj);
			MyAssetBundle.ChangeShader(bowlObj);
			int added_trash_idx = 0;
			// First-fit search over keys 0 and 1. With key 0 taken, the bowl goes to slot 1 at
			// (593, -466, -130).
			for (int i = 0; i < 2; i++)
			{
				if (!m_AppetizerDic.ContainsKey(i))
				{
					added_trash_idx = i;
					break;
				}
			}
			Bowl bowl = bowlObj.AddComponent<Bowl>();
			bowl.InitBowl(m_AppetizerPos[added_trash_idx], new Vector3(1f, 1f, 1f));
			AddBowlList(bowl);
			m_AppetizerDic.Add(added_trash_idx, bowlObj);
		}
	}

	private void LoadHallBg(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "DessertHouseHall");
		GameObject hallObj = Object.Instantiate(obj);
		MyAssetBundle.ChangeShader(hallObj);
		CreateTrash();
		// Each call passes one bowl or stuff id with this area and stage. The false argument is
		// the same for every id.
		LoadSauceUI(area, stage, BowlItems.B_20001, false);
		LoadSauceUI(area, stage, BowlItems.B_20002, false);
		LoadSauceUI(area, stage, BowlItems.B_20003, false);
		LoadSauceUI(area, stage, BowlItems.B_20004, false);
		LoadSauceUI(area, stage, StuffItems.S_20003, false);
		LoadSauceUI(area, stage, StuffItems.S_20004, false);
		LoadSauceUI(area, stage, StuffItems.S_20006, false);
		LoadSauceUI(area, stage, StuffItems.S_20007, false);
		LoadSauceUI(area, stage, StuffItems.S_20008, false);
		LoadSauceUI(area, stage, StuffItems.S_20009, false);
	}

	private void LoadSauce(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_20005))
		{
			// Each enabled sauce gets one object placed by CreateSauce at setup.
			CreateSauce(GameExtern.InputSutff(StuffItems.S_20005));
		}
		if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_20015))
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_20015));
		}
		if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_20016))
		{
			CreateSauce(GameExtern.InputSutff(StuffItems.S_20016));
		}
	}

	private void LoadInterior(AreaItems area)
	{
		GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "DessertHouseInterior");
		GameObject interiorObj = Object.Instantiate(obj);
		MyAssetBundle.ChangeShader(interiorObj);
		tk2dSprite[] compInterior = interiorObj.GetComponentsInChildren<tk2dSprite>();
		// Holds the upgrade level for each interior item. Three kinds are read: play time, wait
		// time and bonus, two items each.
		Dictionary<string, int> dicItemLvChk = new Dictionary<string, int>();
		dicItemLvChk.Add("I_20001", m_Model.GetItemData().GetPlaytimeLv("I_20001"));
		dicItemLvChk.Add("I_20002", m_Model.GetItemData().GetWaittimeLv("I_20002"));
		dicItemLvChk.Add("I_20003", m_Model.GetItemData().GetBonusLv("I_20003"));
		dicItemLvChk.Add("I_20004", m_Model.GetItemData().GetPlaytimeLv("I_20004"));
		dicItemLvChk.Add("I_20005", m_Model.GetItemData().GetWaittimeLv("I_20005"));
		dicItemLvChk.Add("I_20006", m_Model.GetItemData().GetBonusLv("I_20006"));
		tk2dSprite[] array = compInterior;
		foreach (tk2dSprite item in array)
		{
			if (item.name.Equals("SignBoard"))
			{
				// Sprite names join item and level. Level 2 for I_20001 gives "I_20001_2".
				item.SetSprite("I_20001_" + dicItemLvChk["I_20001"]);
			}
			if (item.name.Equals("Table"))
			{
				item.SetSprite("I_20002_" + dicItemLvChk["I_20002"]);
			}
			if (item.name.Equals("WallDeco"))
			{
				item.SetSprite("I_20003_" + dicItemLvChk["I_20003"]);
			}
			if (item.name.Equals("Light"))
			{
				item.SetSprite("I_20004_" + dicItemLvChk["I_20004"]);
			}
			if (item.name.Equals("MultiBoard"))
			{
				item.SetSprite("I_20005_" + dicItemLvChk["I_20005"]);
			}
			if (item.name.Equals("FlowerPot"))
			{
				item.SetSprite("I_20006_" + dicItemLvChk["I_20006"]);
			}
		}
	}

	private void LoadMachine(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		// The fondue and milk machines are always built, with the enabled flag passed in. The
		// toast machine and its tables exist only when M_20004 is enabled.
		IceMakerManager.Instance.InitIceMaker();
		bool enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_20002);
		CreateFondueChocolate(enable);
		enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_20003);
		CreateDessertMilk(enable);
		enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_20004);
		if (enable)
		{
			CreateDessertToast();
		}
	}

	private void CreateFondueChocolate(bool open)
	{
		// If any step throws, the catch block builds the machine with default settings and no
		// chocolate tables. m_ChocolateTable then stays empty and GetEmptyChocolateTable returns
		// false.
		try
		{
			int op_Lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_20002.ToString());
			int size_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_20002.ToString());
			MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_20002, op_Lv, size_Lv);
			MachineInfo machine_info = new MachineInfo(info);
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_20002_Prefab");
			GameObject chocolateObj = Object.Instantiate(obj);
			m_FondueChocolate = chocolateObj.AddComponent<FondueChocolate>();
			m_FondueChocolate.InitFondueChocolate(machine_info, open);
			// One chocolate slot is made per machine slot, so SlotCount must not exceed the five
			// positions in CreateChocolateTable.
			CreateChocolateTable(info.SlotCount);
		}
		catch
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_20002_Prefab");
			GameObject chocolateObj = Object.Instantiate(obj);
			m_FondueChocolate = chocolateObj.AddComponent<FondueChocolate>();
			m_FondueChocolate.InitFondueChocolate();
		}
	}

	private void CreateDessertMilk(bool open)
	{
		// The milk object is created once, before the try, so the default path in the catch reuses
		// it.
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_20003_Prefab");
		GameObject milkObj = Object.Instantiate(obj);
		m_DessertMilk = milkObj.AddComponent<DessertMilk>();
		try
		{
			int op_Lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_20003.ToString());
			int size_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_20003.ToString());
			MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_20003, op_Lv, size_Lv);
			MachineInfo machine_info = new MachineInfo(info);
			m_DessertMilk.InitDessertMilk(machine_info, open);
			// Milk tables exist only when the machine is enabled. Otherwise m_MilkTable stays
			// empty.
			if (open)
			{
				CreateMilkTable(machine_info.SlotCount);
			}
		}
		catch
		{
			m_DessertMilk.InitDessertMilk();
		}
	}

	private void CreateDessertToast()
	{
		int op_Lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_20004.ToString());
		int size_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_20004.ToString());
		MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_20004, op_Lv, size_Lv);
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_20004_Prefab");
		// One toast object per slot, each with its own MachineInfo built from the same info and
		// its slot index i.
		for (int i = 0; i < info.SlotCount; i++)
		{
			MachineInfo machine_info = new MachineInfo(info);
			GameObject toastObj = Object.Instantiate(obj);
			DessertToast toast = toastObj.AddComponent<DessertToast>();
			toast.InitDessertToast(machine_info, i);
			m_ToastList.Add(toast);
		}
		// The dessert table count comes from CreateDessertTable's own T_20002 lookup.
		CreateDessertTable(info.SlotCount);
	}

	private bool CollisionObject(GameObject obj)
	{
		// Non-UI objects whose names contain "B_" or "S_" are picked up directly. Other non-UI
		// hits return false.
		if (!obj.name.Contains("UI_"))
		{
			if (obj.name.Contains("B_") || obj.name.Contains("S_"))
			{
				SelectObject(obj);
				return true;
			}
		}
		else
		{
			// Strips the prefix to get the item id. For example, "UI_S_20003" becomes "S_20003".
			string id = obj.name.Replace("UI_", string.Empty);
			// A press the tutorial blocks does nothing and returns false.
			if (!TutorialManager.Instance.IsButtonDown(obj.name))
			{
				return false;
			}
			// Bowl buttons fill the first free slot of their table type and then fall through to
			// return false. Ids with no matching case do nothing here.
			switch (id)
			{
			case "B_20001":
				CreateBowl(id, TABLE_TYPE.FIRST);
				break;
			case "B_20002":
				CreateBowl(id, TABLE_TYPE.FIRST);
				break;
			case "B_20003":
				CreateBowl(id, TABLE_TYPE.SECOND);
				break;
			case "B_20004":
				CreateBowl(id, TABLE_TYPE.THIRD);
				break;
			}
			if (id.Contains("S_"))
			{
				// Enum.Parse throws if the id has no matching StuffItems member.
				StuffItems enItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), id);
				GameObject Stuff = CreateSauce(GameExtern.InputSutff(enItem));
				// The new stuff item starts under the cursor and is held at once, so it follows
				// the drag.
				Stuff.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(Stuff);
				return true;
			}
		}
		return false;
	}

	public void CreateBowl(string id, TABLE_TYPE type)
	{
		int index = -1;
		// GetEmptyTableIndex reserves the slot it returns. With every slot of that type busy, no
		// bowl is made.
		index = GetEmptyTableIndex(type);
		if (index == -1)
		{
			return;
		}
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
		GameObject bowlObj = Object.Instantiate(obj);
		MyAssetBundle.ChangeShader(bowlObj);
		Bowl bowl = bowlObj.AddComponent<Bowl>();
		ShakeBowl shake_bowl = bowlObj.AddComponent<ShakeBowl>();
		bowl.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);
		m_BowlList.Add(bowl);
		tk2dSprite[] bowl_sprite = bowlObj.GetComponentsInChildren<tk2dSprite>();
		tk2dSprite[] array = bowl_sprite;
		foreach (tk2dSprite sprite in array)
		{
			// Only child sprites whose names contain the id are swapped to the level variant. For
			// example, id B_20001 at level 3 gives "B_20001_3".
			if (sprite.name.Contains(id))
			{
				string asset_name = id + "_" + bowl.m_Lv;
				sprite.SetSprite(asset_name);
			}
		}
		switch (id)
		{
		case "B_20001":
			Sound.Play(SND.DESSERT_DISH_1_SND, false, false);
			break;
		case "B_20002":
			Sound.Play(SND.DESSERT_DISH_2_SND, false, false);
			break;
		case "B_20003":
			Sound.Play(SND.DESSERT_DISH_3_SND, false, false);
			break;
		case "B_20004":
			Sound.Play(SND.DESSERT_DISH_4_SND, false, false);
			break;
		}
	}

	public void AddBowlList(Bowl bowl)
	{
		m_BowlList.Add(bowl);
	}

	public void DeleteBowl(Bowl bowl)
	{
		// Appetizer bowls also free their m_AppetizerDic key, so AddAppetizer and
		// SetAddAppetizerPos can reuse that slot.
		if (bowl.gameObject.name.Equals("B_ITEM"))
		{
			int index = 0;
			foreach (KeyValuePair<int, GameObject> item in m_AppetizerDic)
			{
				if (item.Value == bowl.gameObject)
				{
					index = item.Key;
					break;
				}
			}
			m_AppetizerDic.Remove(index);
		}
		// The table slot is not freed here; that is done through SetEmptyTable.
		Object.Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}

	private void CreateShavedIceTable()
	{
		List<Vector3> pos_list = new List<Vector3>();
		pos_list.Add(new Vector3(-368.2428f, -265.5301f, -150f));
		pos_list.Add(new Vector3(-137.2921f, -265.5647f, -150f));
		pos_list.Add(new Vector3(-328.2974f, -143.8586f, -145f));
		pos_list.Add(new Vector3(-121.8443f, -144.0934f, -145f));
		// info.Slot must be at most 4, the size of pos_list. Each slot loads its own prefab,
		// T_20001_1 to T_20001_4.
		int size_Lv = m_Model.GetItemData().GetSlotLv(TableItems.T_20001.ToString());
		TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_20001, size_Lv);
		for (int i = 0; i < info.Slot; i++)
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_20001_" + (i + 1));
			GameObject tableObj = Object.Instantiate(obj);
			MyAssetBundle.ChangeShader(tableObj);
			Tables table = tableObj.AddComponent<Tables>();
			table.InitTables(TableItems.T_20001, pos_list[i], new Vector3(1f, 1f, 1f));
			m_ShavedIceTable.Add(table);
		}
	}

	private void CreateParfaitTable()
	{
		List<Vector3> pos_list = new List<Vector3>();
		pos_list.Add(new Vector3(-308.6286f, 0.866951f, -130f));
		pos_list.Add(new Vector3(-186.4f, 0.866951f, -130f));
		pos_list.Add(new Vector3(-63.3f, 0.866951f, -130f));
		int size_Lv = m_Model.GetItemData().GetSlotLv(TableItems.T_20003.ToString());
		// info.Slot must be at most 3, the size of pos_list.
		TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_20003, size_Lv);
		for (int i = 0; i < info.Slot; i++)
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_20003");
			GameObject tableObj = Object.Instantiate(obj);
			MyAssetBundle.ChangeShader(tableObj);
			Tables table = tableObj.AddComponent<Tables>();
			table.InitTables(TableItems.T_20003, pos_list[i], new Vector3(1f, 1f, 1f));
			m_ParfaitTable.Add(table);
		}
	}

	private void CreateDessertTable(int slot)
	{
		List<Vector3> pos_list = new List<Vector3>();
		pos_list.Add(new Vector3(548.6359f, -265.9567f, -130f));
		pos_list.Add(new Vector3(496.9539f, -161.2718f, -125f));
		pos_list.Add(new Vector3(448.5804f, -59.53438f, -120f));
		int size_Lv = m_Model.GetItemData().GetSlotLv(TableItems.T_20002.ToString());
		TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_20002, size_Lv);
		// info.Slot must be at most 3. The count comes from the T_20002 slot level, not from the
		// argument.
		for (int i = 0; i < info.Slot; i++)
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_20002");
			GameObject tableObj = Object.Instantiate(obj);
			MyAssetBundle.ChangeShader(tableObj);
			Tables table = tableObj.AddComponent<Tables>();
			// Each farther table shrinks by 0.08: slots 0, 1 and 2 get scales 1, 0.92 and 0.84.
			Vector3 scale = new Vector3(1f - (float)i * 0.08f, 1f - (float)i * 0.08f, 1f);
			table.InitTables(TableItems.T_20002, pos_list[i], scale);
			m_DessertTable.Add(table);
		}
	}

	private void CreateMilkTable(int slot)
	{
		List<Vector3> pos_list = new List<Vector3>();
		pos_list.Add(new Vector3(-732.5771f, -213.721f, -130f));
		pos_list.Add(new Vector3(-676.8341f, -137.4509f, -125f));
		pos_list.Add(new Vector3(-628.1843f, -64.91489f, -120f));
		// slot must be at most 3. The tables use the T_20004 prefab but are set up as T_20004
		// items with T_0000.
		for (int i = 0; i < slot; i++)
		{
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_20004");
			GameObject tableObj = Object.Instantiate(obj);
			MyAssetBundle.ChangeShader(tableObj);
			Tables table = tableObj.AddComponent<Tables>();
			Vector3 scale = new Vector3(1f - (float)i * 0.08f, 1f - (float)i * 0.08f, 1f);
			// These are set up with T_0000 rather than a T_2000x id.
			table.InitTables(TableItems.T_0000, pos_list[i], scale);
			m_MilkTable.Add(table);
		}
	}

	private void CreateChocolateTable(int slot)
	{
		List<Vector3> pos_list = new List<Vector3>();
		pos_list.Add(new Vector3(-593.6406f, -273.1466f, -140f));
		pos_list.Add(new Vector3(-559.5284f, -208.6072f, -135f));
		pos_list.Add(new Vector3(-526.8025f, -146.0567f, -130f));
		pos_list.Add(new Vector3(-495.1306f, -86.84542f, -125f));
		pos_list.Add(new Vector3(-465.1181f, -33.82253f, -120f));
		// slot must be at most 5. The slots are bare GameObjects with no prefab and serve only as
		// position and scale anchors.
		for (int i = 0; i < slot; i++)
		{
			GameObject tableObj = new GameObject();
			Tables table = tableObj.AddComponent<Tables>();
			// The scale shrinks by 0.05 per slot: 1, 0.95, 0.9, 0.85 and 0.8.
			Vector3 scale = new Vector3(1f - (float)i * 0.05f, 1f - (float)i * 0.05f, 1f);
			table.InitTables(TableItems.T_0000, pos_list[i], scale);
			m_ChocolateTable.Add(table);
		}
	}

	/// <summary>
	/// Frees a chocolate slot by index, which must be within m_ChocolateTable.
	/// </summary>
	public void EmptyChocolateTable(int id)
	{
		m_ChocolateTable[id].Empty = true;
	}

	/// <summary>
	/// Frees the slot a bowl reserved, using the type and index stored on the bowl by InitBowl.
	/// </summary>
	public void SetEmptyTable(Bowl bowl)
	{
		switch (bowl.m_TableType)
		{
		case TABLE_TYPE.FIRST:
			m_ShavedIceTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.SECOND:
			m_ParfaitTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.THIRD:
			m_DessertTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.FOURTH:
			m_MilkTable[bowl.m_TableID].Empty = true;
			break;
		case TABLE_TYPE.FIFTH:
			m_ChocolateTable[bowl.m_TableID].Empty = true;
			break;
		}
	}

	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		List<Tables> temp_List = null;
		switch (type)
		{
		case TABLE_TYPE.FIRST:
			temp_List = m_ShavedIceTable;
			break;
		case TABLE_TYPE.SECOND:
			temp_List = m_ParfaitTable;
			break;
		case TABLE_TYPE.THIRD:
			temp_List = m_DessertTable;
			break;
		case TABLE_TYPE.FOURTH:
			temp_List = m_MilkTable;
			break;
		case TABLE_TYPE.FIFTH:
			temp_List = m_ChocolateTable;
			break;
		}
		// First-fit search. The found slot is marked busy before it is returned, so two calls
		// never get the same index. A type outside FIRST to FIFTH leaves temp_List null, and the
		// loop then throws.
		for (int i = 0; i < temp_List.Count; i++)
		{
			if (temp_List[i].Empty)
			{
				temp_List[i].Empty = false;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only reports whether a free chocolate slot exists. Unlike GetEmptyTableIndex, it reserves
	/// nothing.
	/// </summary>
	public bool GetEmptyChocolateTable()
	{
		for (int i = 0; i < m_ChocolateTable.Count; i++)
		{
			if (m_ChocolateTable[i].Empty)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Like GetEmptyChocolateTable, this checks the milk slots without reserving one.
	/// </summary>
	public bool GetEmptyMilkTable()
	{
		for (int i = 0; i < m_MilkTable.Count; i++)
		{
			if (m_MilkTable[i].Empty)
			{
				return true;
			}
		}
		return false;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int idx)
	{
		Vector3 pos = Vector3.zero;
		switch (type)
		{
		// Each table type lifts the bowl by its own offset. If GetObjPos returns the first
		// shaved-ice table's placement, the bowl lands at (-361.2428, -240.5301, -151).
		case TABLE_TYPE.FIRST:
			pos = m_ShavedIceTable[idx].GetObjPos();
			pos.x += 7f;
			pos.y += 25f;
			break;
		case TABLE_TYPE.SECOND:
			pos = m_ParfaitTable[idx].GetObjPos();
			pos.y += 80f;
			pos.z -= 10f;
			break;
		case TABLE_TYPE.THIRD:
			pos = m_DessertTable[idx].GetObjPos();
			pos.y += 18f;
			break;
		case TABLE_TYPE.FOURTH:
			pos = m_MilkTable[idx].GetObjPos();
			pos.y += 47f;
			break;
		case TABLE_TYPE.FIFTH:
			pos = m_ChocolateTable[idx].GetObjPos();
			break;
		}
		// Every bowl ends up one unit lower in z than its table.
		--pos.z;
		return pos;
	}

	public Vector3 GetTableScale(TABLE_TYPE type, int idx)
	{
		Vector3 pos = Vector3.zero;
		switch (type)
		{
		case TABLE_TYPE.FIRST:
			// Shaved-ice slots 0 and 1 use full scale and slots 2 and 3 use 0.9, since the scale
			// is fixed rather than read from the tables. Every other type copies its table's
			// scale.
			if (idx < 2)
			{
				pos = new Vector3(1f, 1f, 1f);
				break;
			}
			pos = new Vector3(0.9f, 0.9f, 1f);
			break;
		case TABLE_TYPE.SECOND:
			pos = m_ParfaitTable[idx].GetObjScale();
			break;
		case TABLE_TYPE.THIRD:
			pos = m_DessertTable[idx].GetObjScale();
			break;
		case TABLE_TYPE.FOURTH:
			pos = m_MilkTable[idx].GetObjScale();
			break;
		case TABLE_TYPE.FIFTH:
			pos = m_ChocolateTable[idx].GetObjScale();
			break;
		}
		return pos;
	}
}
