/*
 * Runs the sushi-shop stage on top of GameManager. InitSushiShop loads the hall, the interior and
 * whichever machines the area and stage enable, then builds the serving tables, the first bowl,
 * optional appetizer bowls and the looping music before scheduling the opening animation. While
 * play is active, Update turns a press into either picking up a bowl, stuff or sauce or clicking a
 * machine. A release checks where the dragged object landed: rail, then customers, bowls, rail
 * dishes and trash. Finished goods wait in a queue and are pushed onto the rail head-first, one
 * attempt per frame. Each table slot carries an Empty flag: GetEmptyTableIndex claims a slot,
 * SetEmptyTable frees it, and the main table is refilled with a new bowl whenever its slot
 * empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class SushiShop : GameManager
{
	// 돌림판 레일
	private Rail m_Rail = null;

	// 요리기
	private Cooker m_Cooker = null;

	//튀김기
	private FriedShrimp m_FriedShrimp = null;

	// 해물찜기
	private SteamEgg m_SteamEgg = null;

	// 녹차제조기
	private GreenTea m_GreenTea = null;

	// 그릇 보관대
	private List<Tables> m_SushiTable = new List<Tables>();
	/// <summary>
	/// Each list holds the bowl tables of one TABLE_TYPE: SECOND uses m_ShrimpTable, THIRD
	/// m_EggTable and FOURTH m_GreenTeaTable, while FIRST uses m_SushiTable; a bowl's m_TableID
	/// indexes into the list of its type.
	/// </summary>
	private List<Tables> m_ShrimpTable = new List<Tables>();
	private List<Tables> m_EggTable = new List<Tables>();
	private List<Tables> m_GreenTeaTable = new List<Tables>();

	// Bowl
	private List<Bowl> m_BowlList = new List<Bowl>();

	// 완성된 물건
	private List<GameObject> m_CompleteGoods = new List<GameObject>();

	// 애피타이저
	private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

	// Bgm
	private Sound m_SushiBgm = null;

	/// <summary>
	/// The two appetizer slots; keys 0 and 1 of m_AppetizerDic index this list, which is why the
	/// appetizer code loops over exactly two slots.
	/// </summary>
	private List<Vector3> m_AppetizerPos = new List<Vector3>()
	{
		new Vector3(217f, -438f, -104f),
		new Vector3(278f, -448f, -105f)
	};

	/// <summary>
	/// Only the rail, green-tea and steamed-egg machines are paused here; the null checks cover
	/// machines the stage did not enable.
	/// </summary>
	public void PauseGame()
	{
		if (m_Rail != null)
		{
			m_Rail.Pause();
		}

		if (m_GreenTea != null)
		{
			m_GreenTea.Pause();
		}

		if (m_SteamEgg != null)
		{
			m_SteamEgg.Pause();
		}
	}

	public void ResumeGame()
	{
		if (m_Rail != null)
		{
			m_Rail.Resume();
		}

		if (m_GreenTea != null)
		{
			m_GreenTea.Resume();
		}

		if (m_SteamEgg != null)
		{
			m_SteamEgg.Resume();
		}
	}

	/// <summary>
	/// A BGM request pauses the shop music; any other type is passed to the fried-shrimp machine
	/// only.
	/// </summary>
	public void PauseSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (m_SushiBgm)
			{
				m_SushiBgm.Pause();
			}
		}
		else
		{
			if (m_FriedShrimp)
			{
				m_FriedShrimp.PauseSound();
			}
		}
	}

	public void ResumeSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (m_SushiBgm)
			{
				m_SushiBgm.Resume();
			}
			else
			{
				// If the music was never started or its object no longer exists, a new looping
				// track is started and kept for later pause and resume.
				m_SushiBgm = Sound.Play(SND.SUSHI_BGM_SND, true);
			}
		}
		else
		{
			if (m_FriedShrimp)
			{
				m_FriedShrimp.ResumeSound();
			}
		}
	}

	private void Start()
	{
		// WebGL 체크
		Extern.UIRootChange_WebGl();

		PopupUIManager.Instance.Clear();
	}

	/// <summary>
	/// Order matters: the main table must exist before CreateBowl, or GetEmptyTableIndex finds no
	/// FIRST slot and no starting bowl is made.
	/// </summary>
	public void InitSushiShop()
	{
		LoadOpen();

		InitGame();

		AreaItems area = GameExtern.Instance.AreaItem;

		// 게임에 사용될 Prefab을 가져온다.
		LoadHallBg(area);
		LoadInterior(area);
		LoadMachine(area);

		CreateAppetizer();

		CreateMainTable();

		// Fills slot 0 of the main table with the starting bowl.
		CreateBowl(BowlItems.B_4001.ToString(), TABLE_TYPE.FIRST);

		// Sushi Shop에서는 모든 스테이지에서 BGM을 사용하므로 Stage 체크는 안함.
		m_SushiBgm = Sound.Play(SND.SUSHI_BGM_SND, true);

		// Invoke looks the method up by name, so the string must match a method on this component;
		// it runs one second later.
		Invoke("OpenAnimation", 1f);
	}

	void CreateAppetizer()
	{
		// Two appetizer bowls are added only when either of these two item ids is in the use list.
		if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0005) ||
			GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0005))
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
	/// Finds the first free appetizer slot, checking 0 then 1, and sends its position as the bezier
	/// end, so a flying item lands where AddAppetizer will place the next bowl. For example, with
	/// slot 0 taken and slot 1 free, the end is m_AppetizerPos[1]. With both slots taken, endPosID
	/// stays 0.
	/// </summary>
	public void SetAddAppetizerPos()
	{
		int endPosID = 0;
		for (int i = 0; i < 2; i++)
		{
			if (!m_AppetizerDic.ContainsKey(i))
			{
				endPosID = i;
				break;
			}
		}

		ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[endPosID]);
	}

	public void AddAppetizer()
	{
		// At most two appetizers exist; further calls do nothing.
		if (m_AppetizerDic.Count < 2)
		{
			GameObject tablePref = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
			GameObject  tableObj = Instantiate(tablePref);
			MyAssetBundle.ChangeShader(tableObj);

			// Same first-free-slot search as SetAddAppetizerPos, so both pick the same position.
			int posID = 0;
			for (int i = 0; i < 2; i++)
			{
				if (!m_AppetizerDic.ContainsKey(i))
				{
					posID = i;
					break;
				}
			}

			Bowl bowl = tableObj.AddComponent<Bowl>();
			bowl.InitBowl(m_AppetizerPos[posID], new Vector3(1f, 1f, 1f));
			AddBowlList(bowl);
			// Keyed by slot so that DeleteBowl can free that slot for the next appetizer.
			m_AppetizerDic.Add(posID, tableObj);
		}
	}

	void LoadHallBg(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		GameObject hallPref = MyAssetBundle.LoadPrefab(area.ToString(), "SushiShopHall");
		GameObject  hallObj = Instantiate(hallPref);
		MyAssetBundle.ChangeShader(hallObj);

		// Sauces are built as UI rather than world objects; the nine ids S_4003 through S_4011
		// each get one, with the stage and a false flag passed through.
		CreateTrash();

		// 소스들도 UI로 만든다.
		LoadSauceUI(area, stage, StuffItems.S_4003, false);
		LoadSauceUI(area, stage, StuffItems.S_4004, false);
		LoadSauceUI(area, stage, StuffItems.S_4005, false);
		LoadSauceUI(area, stage, StuffItems.S_4006, false);
		LoadSauceUI(area, stage, StuffItems.S_4007, false);
		LoadSauceUI(area, stage, StuffItems.S_4008, false);
		LoadSauceUI(area, stage, StuffItems.S_4009, false);
		LoadSauceUI(area, stage, StuffItems.S_4010, false);
		LoadSauceUI(area, stage, StuffItems.S_4011, false);
	}

	void LoadInterior(AreaItems area)
	{
		GameObject interiorPref = MyAssetBundle.LoadPrefab(area.ToString(), "SushiShopInterior");
		GameObject  interiorObj = Instantiate(interiorPref);
		MyAssetBundle.ChangeShader(interiorObj);

		// Each child sprite named Tree, Table, Sake, Picture, Doll or Light is set to "<item
		// id>_<level>". For example, Tree with an I_4001 playtime level of 2 becomes "I_4001_2".
		// The levels come from three different getters: playtime, wait time and bonus.
		tk2dSprite[] sprs = interiorObj.GetComponentsInChildren<tk2dSprite>();
		Dictionary<string, int> itemLvDic = new Dictionary<string, int>();
		itemLvDic.Add("I_4001", m_Model.GetItemData().GetPlaytimeLv("I_4001"));		// 장식품 지속
		itemLvDic.Add("I_4002", m_Model.GetItemData().GetWaittimeLv("I_4002"));		// 탁상 종
		itemLvDic.Add("I_4003", m_Model.GetItemData().GetBonusLv("I_4003"));		// 우승 깃발
		itemLvDic.Add("I_4004", m_Model.GetItemData().GetPlaytimeLv("I_4004"));		// 게시판 지속
		itemLvDic.Add("I_4005", m_Model.GetItemData().GetWaittimeLv("I_4005"));		// 스시레일 인형
		itemLvDic.Add("I_4006", m_Model.GetItemData().GetBonusLv("I_4006"));		// 카운터 조명

		foreach (tk2dSprite sprite in sprs)
		{
			if (sprite.name.Equals("Tree"))
				sprite.SetSprite("I_4001_" + itemLvDic["I_4001"]);
			if (sprite.name.Equals("Table"))
				sprite.SetSprite("I_4002_" + itemLvDic["I_4002"]);
			if (sprite.name.Equals("Sake"))
				sprite.SetSprite("I_4003_" + itemLvDic["I_4003"]);
			if (sprite.name.Equals("Picture"))
				sprite.SetSprite("I_4004_" + itemLvDic["I_4004"]);
			if (sprite.name.Equals("Doll"))
				sprite.SetSprite("I_4005_" + itemLvDic["I_4005"]);
			if (sprite.name.Equals("Light"))
				sprite.SetSprite("I_4006_" + itemLvDic["I_4006"]);
		}
	}

	void LoadMachine(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		// Each machine is built only if the JSON data enables it for this area and stage; a field
		// for a machine that is not enabled stays null.
		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_4001))
		{
			CreateCooker();
		}

		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_4003))
		{
			CreateRail();
		}

		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_4004))
		{
			CreateSteamEgg();
		}

		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_4005))
		{
			CreateFriedShrimp();
		}

		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_4006))
		{
			CreateGreenTea();
		}
	}

	void CreateCooker()
	{
		// The pattern shared by the machine builders: the operation and slot levels from the model
		// select a MachineStruct, which is wrapped in MachineInfo and handed to a component added
		// to the instantiated prefab.
		int					operLv	= m_Model.GetItemData().GetOperationLv(MachineItems.M_4001.ToString());
		int					slotLv	= m_Model.GetItemData().GetSlotLv(MachineItems.M_4001.ToString());
		MachineStruct		ms		= JsonParse.Instance.GetItemInfo(MachineItems.M_4001, operLv, slotLv);
		MachineInfo			mi		= new MachineInfo(ms);
		GameObject			itemPref= MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Cooker");
		GameObject			itemObj = Instantiate(itemPref);
		m_Cooker = itemObj.AddComponent<Cooker>();
		m_Cooker.InitCooker(mi);
	}

	void CreateRail()
	{
		int				operLv	= m_Model.GetItemData().GetOperationLv(MachineItems.M_4003.ToString());
		int				slotLv	= m_Model.GetItemData().GetSlotLv(MachineItems.M_4003.ToString());
		MachineStruct	ms		= JsonParse.Instance.GetItemInfo(MachineItems.M_4003, operLv, slotLv);
		GameObject		itemPref= MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RotationRail");
		GameObject		itemObj = Instantiate(itemPref);
		m_Rail = itemObj.AddComponent<Rail>();
		// Unlike the other machines, the rail is initialised with the MachineStruct directly.
		m_Rail.InitRail(ms);
	}

	void CreateSteamEgg()
	{
		int				operLv	= m_Model.GetItemData().GetOperationLv(MachineItems.M_4004.ToString());
		int				slotLv	= m_Model.GetItemData().GetSlotLv(MachineItems.M_4004.ToString());
		MachineStruct	ms		= JsonParse.Instance.GetItemInfo(MachineItems.M_4004, operLv, slotLv);
		MachineInfo		mi		= new MachineInfo(ms);
		GameObject		itemPref= MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "EggSteam");
		GameObject		itemObj = Instantiate(itemPref);
		m_SteamEgg = itemObj.AddComponent<SteamEgg>();
		m_SteamEgg.InitSteamEgg(mi);

		// 내용물 받는 Bowl테이블 미리 생성
		CreateEggTable(ms.SlotCount);
	}

	void CreateEggTable(int slot)
	{
		List<Vector3> pos = new List<Vector3>();
		// Only one position is listed, so no more tables than listed positions are created even
		// when SlotCount is above 1.
		pos.Add(new Vector3(-443f, -212f, -160f));
		for (int i = 0; i < slot && i < pos.Count; i++)
		{
			GameObject	tableObj = new GameObject();
			Tables		tables = tableObj.AddComponent<Tables>();
			// The scale shrinks 5% per index, with index 0 at full size.
			float scale = 1 - (i * 0.05f);
			tables.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1f));
			m_EggTable.Add(tables);
		}
	}

	void CreateFriedShrimp()
	{
		int					operLv	= m_Model.GetItemData().GetOperationLv(MachineItems.M_4005.ToString());
		int					slotLv	= m_Model.GetItemData().GetSlotLv(MachineItems.M_4005.ToString());
		MachineStruct		ms		= JsonParse.Instance.GetItemInfo(MachineItems.M_4005, operLv, slotLv);
		MachineInfo			mi		= new MachineInfo(ms);
		GameObject			itemPref= MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FriedShrimp");
		GameObject			itemObj = Instantiate(itemPref);
		m_FriedShrimp = itemObj.AddComponent<FriedShrimp>();
		m_FriedShrimp.InitFriedShrimp(mi);

		// 내용물 받는 Bowl테이블 미리 생성
		CreateShrimpTable(ms.SlotCount);
	}

	void CreateShrimpTable(int slot)
	{
		List<Vector3> pos = new List<Vector3>();
		pos.Add(new Vector3(423f, -297f, -160f));
		// The shrimp table follows the same pattern with a 10% scale step. With one listed
		// position, only index 0 at scale 1 is created, whatever the SlotCount.
		for (int i = 0; i < slot && i < pos.Count; i++)
		{
			GameObject	tableObj	= new GameObject();
			Tables		tables		= tableObj.AddComponent<Tables>();
			float		scale		= 1 - (i * 0.1f); 
			tables.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1f));
			m_ShrimpTable.Add(tables);
		}
	}

	void CreateGreenTea()
	{
		int					operLv	= m_Model.GetItemData().GetOperationLv(MachineItems.M_4006.ToString());
		int					slotLv	= m_Model.GetItemData().GetSlotLv(MachineItems.M_4006.ToString());
		MachineStruct		ms		= JsonParse.Instance.GetItemInfo(MachineItems.M_4006, operLv, slotLv);
		MachineInfo			mi		= new MachineInfo(ms);
		GameObject			itemPref= MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "GreenTea");
		GameObject			itemObj = Instantiate(itemPref);
		m_GreenTea = itemObj.AddComponent<GreenTea>();
		m_GreenTea.InitGreenTea(mi);

		// 내용물 받는 Bowl테이블 미리 생성
		CreateGreenTeaTable(ms.SlotCount);
	}

	void CreateGreenTeaTable(int slot)
	{
		List<Vector3> pos = new List<Vector3>();
		// As with the other machine tables, the count is capped by this one position.
		pos.Add(new Vector3(674f, -310f, -160f));
		for (int i = 0; i < slot && i < pos.Count; i++)
		{
			GameObject	tableObj	= new GameObject();
			Tables		tables		= tableObj.AddComponent<Tables>();
			float		scale		= 1 - (i * 0.1f); 
			tables.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1f));
			m_GreenTeaTable.Add(tables);
		}
	}

	private void Update()
	{
		// The middle mouse button calls Cheat(0) regardless of whether the game is running.
		if (Input.GetMouseButtonDown(2))
		{
			GameExtern.Instance.Cheat(0);
		}

		// Input, rail feeding and table refills all stop while the game is over, out of time, not
		// yet playing or paused.
		if (m_bGameOver == false && m_bTimeOver == false && m_bPlayGame == true && m_bPause == false)
		{
			CheckTouch();
			// A press only acts when nothing is already held.
			if (m_bDown == true && m_SelectObj == null)
			{
				// Mouse 위치 기준으로의 2차원 Raycast라서 z값은 0으로 해도 무방하다.
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

				if (hit.collider != null)
				{
					// Picking up an object takes priority; machine clicks are checked only when
					// CollisionObject grabbed nothing.
					if (CollisionObject(hit.collider.gameObject) == false)
					{
						// Cooker 조작
						if (m_Cooker != null && hit.collider.gameObject == m_Cooker.gameObject)
						{
							m_Cooker.ClickCookerMachine();
						}

						// 계난찜기 조작
						if (m_SteamEgg != null && hit.collider.gameObject == m_SteamEgg.gameObject)
						{
							m_SteamEgg.ClickSteamEgg();
						}

						// 튀김기 조작
						if (m_FriedShrimp != null && hit.collider.gameObject == m_FriedShrimp.gameObject)
						{
							m_FriedShrimp.ClickFriedShrimp();
						}
					}
				}
			}
			// On release, the held object's landing spot is resolved. Otherwise the held object
			// keeps following the pointer.
			if (m_bUp == true)
			{
				if (m_SelectObj)
				{
					// Move 중이던 리소스가 릴에 충돌했는지 체크(드랍하는 상황이 아니다.)
					CheckCollisionStartRail();

					// collision 오브젝트가 존재한다면 해당 오브젝트에 대한 collision 작업 수행
					// 충돌한 오브젝트가 Open되지 않았다면 충돌이 성공하는 경우 없으니 이동한 오브젝트는 사라진다하여 바로 return한다.
					if (m_CollisionObj && TutorialManager.Instance.IsButtonUp(m_CollisionObj.name) == false)
					{
						// This early return also skips score reduction, rail feeding and the table
						// refill for this frame.
						RemoveSelectObj();
						return;
					}

					// 손님 목록에 충돌했는지 체크
					CustomerManager.Instance.CheckCollisionCustomerFromSushiShop();

					// Bowl 목록에 충돌했는지 체크
					StuffItems stuffItems = CheckCollisionBowl(m_BowlList);
					// None means no bowl accepted the stuff, so a sound plays only on a successful
					// drop.
					if (stuffItems != StuffItems.None)
					{
						CollisonBowlSound(stuffItems);
					}

					// Rail 목록에 충돌했는지 체크
					// 돌림판은 무조건 CollisionStart로만 Collision 체크를 하기에 여기서 한다.
					m_Rail.CheckCollisionRailDish();

					// Trash 목록에 충돌했는지 체크
					CheckCollisionTrash();

					// Runs after every check, so the held object is released whatever it hit.
					RemoveSelectObj();
				}
			}
			else
			{
				// Move 작업은 Up이 발생하지 않는 구간에서 체크한다.
				MoveSelectObj();
			}

			// 접시가 Drag가 되지 않는 상태이면서 Auto로 점수가 차감되도록 한다.
			UpdateReduceMasterScore();

			// 돌림판 Input
			SetStartRail();

			// 접시(그릇) 보관대
			if (m_SushiTable[0].Empty == true)
			{
				// CreateBowl claims the slot at once, so the refill happens only once per
				// emptying.
				CreateBowl(BowlItems.B_4001.ToString(), TABLE_TYPE.FIRST);
			}

		}
	}

	// 충돌된 재료에 대한 사운드 처리
	void CollisonBowlSound(StuffItems stuff_item)
	{
		// Salmon and tuna roe share one sound; any stuff not listed falls through to the fish
		// sound.
		switch (stuff_item)
		{
			case StuffItems.S_4010:		// 연어 알
			case StuffItems.S_4011:		// 참치 알
			{
				Sound.Play(SND.FISH_EGG_SND);
				break;
			}
			case StuffItems.S_4002:		// 밥
			{
				Sound.Play(SND.RICE_SND);
				break;
			}
			case StuffItems.S_4003:		// 와사비
			{
				Sound.Play(SND.WASABI_SND);
				break;
			}
			case StuffItems.S_4004:		// 김
			{
				Sound.Play(SND.LAVER_SND);
				break;
			}
			default:					// 생선류
			{
				Sound.Play(SND.FISH_SND);
				break;
			}
		}
	}

	// 돌림판에 시작 위치로 보냄
	public void SetStartRail()
	{
		if (m_CompleteGoods.Count <= 0)
		{
			return;
		}

		// InputStartRail can refuse, in which case the item stays at the head and is retried next
		// frame, keeping finished goods in order.
		if (m_Rail.InputStartRail(m_CompleteGoods[0]))
		{
			Sound.Play(SND.SUSHI_MOVE_SND);
			m_CompleteGoods.RemoveAt(0);
		}
	}

	// 물건이 완성되면 List에 담는다.
	public void CompleteGoods(GameObject obj)
	{
		// Appended at the end, so goods reach the rail in the order they were completed.
		m_CompleteGoods.Add(obj);
	}

	// Touch시 먼저 체크하고 충돌한 오브젝트가 있으면 SelectObj로 설정한 후 종료.
	// 레일이 출력되고 있을 때에는 충돌이 일어나면 안된다.
	private bool CollisionObject(GameObject obj)
	{
		// Routing is by name: objects whose names lack "UI_" and contain B_, S_ or G_ anywhere are
		// picked up directly, while "UI_" objects are treated as buttons.
		if (obj.name.Contains("UI_") == false)
		{
			if (obj.name.Contains("B_") || obj.name.Contains("S_") || obj.name.Contains("G_"))
			{
				SelectObject(obj);
				return true;
			}
		}
		else
		{
			// 오브젝트 타입 확장에 따른 조건식 변경을 위한
			string type = obj.name.Replace("UI_", string.Empty);

			// 튜토리얼 체크
			if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
			{
				// During the tutorial, buttons it has not opened do nothing.
				return false;
			}

            // 버튼 SND는 각 버튼에서 개별로 처리한다.
			if (type.Contains("S_"))
			{
				// The text left after stripping "UI_" must be an exact StuffItems name, or
				// Enum.Parse throws. For example, "UI_S_4003" becomes "S_4003".
				StuffItems	stuffItems	= (StuffItems)System.Enum.Parse(typeof(StuffItems), type);
				GameObject	clone		= CreateSauce(GameExtern.InputSutff(stuffItems));
				// The new sauce starts under the pointer, so the drag continues from the button.
				clone.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				SelectObject(clone);

				return true;
			}
		}
		// Other UI buttons and unmatched names return false, which lets the machine-click checks
		// in Update run.
		return false;
	}

	// 선택된 오브젝트가 돌림판에 안착되는지 확인한다.
	private void CheckCollisionStartRail()
	{
		// 레일이 충돌되는 횟수만큼 물건이 레일위에 존재해야한다.
		if (m_Rail.gameObject == m_CollisionObj)
		{
			// return값은 꼭 확인하자.
			// 2개의 오브젝트를 참조하고 있어서 2개의 리스트가 동시에 갱신되어야 하는데 하나만 삭제된 경우가 존재한다.
			if (m_Rail.Collision(m_SelectObj))
			{
				// 충돌되어 안착된 오브젝트가 CallBack을 넘겨주지 못했을 시 CallBack을 수행할 예외처리 수행
				MyCallBack myCallBack = m_SelectObj.GetComponent<MyCallBack>();
				if (myCallBack)
				{
					// The object's callback is told "success" here in case it did not report its
					// own landing.
					myCallBack.ActionCallBack("success");
				}

				// Clearing the held object means the later drop checks in the same Update pass no
				// longer act on the object that is now on the rail.
				m_SelectObj = null;
				return;
			}
		}
	}

	// Bowl 관련
	public void CreateBowl(string id, TABLE_TYPE type)
	{
		int id_value = -1;
		id_value = GetEmptyTableIndex(type);
		// -1 means every table of this type is taken or none exist, so no bowl is made.
		if (id_value == -1)
		{
			return;
		}

		GameObject bowlPref = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
		GameObject bowlObj  = Instantiate(bowlPref);
		MyAssetBundle.ChangeShader(bowlObj);

		Bowl bowl = bowlObj.AddComponent<Bowl>();
		// The bowl keeps its table type and index so SetEmptyTable can free exactly that slot
		// later.
		bowl.InitBowl(id, type, id_value, GetTablePos(type, id_value), GetTableScale(type, id_value));
		m_BowlList.Add(bowl);
	}

	public void AddBowlList(Bowl bowl)
	{
		m_BowlList.Add(bowl);
	}

	public void DeleteBowl(Bowl bowl)
	{
		// Appetizer bowls are recognised by name, and their slot key is found by matching the
		// stored GameObject so the slot can be reused.
		if (bowl.gameObject.name.Equals("B_ITEM"))
		{
			int id = 0;
			foreach (KeyValuePair<int, GameObject> pair in m_AppetizerDic)
			{
				if (pair.Value == bowl.gameObject)
				{
					id = pair.Key;
					break;
				}
			}
			m_AppetizerDic.Remove(id);
		}
		Destroy(bowl.gameObject);
		m_BowlList.Remove(bowl);
	}

	public void CreateMainTable()
	{
		GameObject	tableObj = new GameObject();
		Tables		tables = tableObj.AddComponent<Tables>();
		// The only sushi table, index 0, which Update watches for refilling.
		tables.InitTables(TableItems.T_0000, new Vector3(0f, -240f, -160f), new Vector3(1f, 1f, 1f));
		m_SushiTable.Add(tables);
	}

	public void SetEmptyTable(Bowl bowl)
	{
		// Only the slot flag is cleared; for FIRST, the next Update creates a fresh bowl there.
		switch (bowl.m_TableType)
		{
			case TABLE_TYPE.FIRST:
			{
				m_SushiTable[bowl.m_TableID].Empty = true;
				break;
			}
			case TABLE_TYPE.SECOND:
			{
				m_ShrimpTable[bowl.m_TableID].Empty = true;
				break;
			}
			case TABLE_TYPE.THIRD:
			{
				m_EggTable[bowl.m_TableID].Empty = true;
				break;
			}
			case TABLE_TYPE.FOURTH:
			{
				m_GreenTeaTable[bowl.m_TableID].Empty = true;
				break;
			}
		}
	}

	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		List<Tables> table = null;
		switch (type)
		{
			case TABLE_TYPE.FIRST:
			{
				table = m_SushiTable;
				break;
			}
			case TABLE_TYPE.SECOND:
			{
				table = m_ShrimpTable;
				break;
			}
			case TABLE_TYPE.THIRD:
			{
				table = m_EggTable;
				break;
			}
			case TABLE_TYPE.FOURTH:
			{
				table = m_GreenTeaTable;
				break;
			}
		}

		// The first empty slot wins and is marked taken before returning. For example, with
		// [taken, empty] it returns 1 and flips that slot.
		for (int i = 0; i < table.Count; i++)
		{
			if (table[i].Empty)
			{
				table[i].Empty = false;
				return i;
			}
		}

		return -1;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int idx)
	{
		Vector3 pos = Vector3.zero;
		switch (type)
		{
			case TABLE_TYPE.FIRST :
			{
				pos = m_SushiTable[idx].GetObjPos();
				break;
			}
			case TABLE_TYPE.SECOND:
			{
				pos = m_ShrimpTable[idx].GetObjPos();
				break;
			}
			case TABLE_TYPE.THIRD:
			{
				pos = m_EggTable[idx].GetObjPos();
				break;
			}
			case TABLE_TYPE.FOURTH:
			{
				pos = m_GreenTeaTable[idx].GetObjPos();
				break;
			}
		}
		// The bowl gets one unit lower z than its table. For example, the main table at z -160
		// gives a bowl at z -161.
		--pos.z;
		return pos;
	}

	public Vector3 GetTableScale(TABLE_TYPE type, int idx)
	{
		// For a type outside the four cases, the scale stays zero.
		Vector3 scale = Vector3.zero;
		switch (type)
		{
			case TABLE_TYPE.FIRST:
			{
				scale = m_SushiTable[idx].GetObjScale();
				break;
			}
			case TABLE_TYPE.SECOND:
			{
				scale = m_ShrimpTable[idx].GetObjScale();
				break;
			}
			case TABLE_TYPE.THIRD:
			{
				scale = m_EggTable[idx].GetObjScale();
				break;
			}
			case TABLE_TYPE.FOURTH:
			{
				scale = m_GreenTeaTable[idx].GetObjScale();
				break;
			}
		}
		return scale;
	}
	
	public void ShowImageShot()
	{
		// The image tutorial runs only on normal stage 12, half a second after this call.
		if(GameExtern.Instance.NormalStage == 12)
		{
			Invoke("DelayImageTutorial", 0.5f);
		}
	}

	public void DelayImageTutorial()
	{
		// The stage number selects which image tutorial to show.
		ImageTutorialManager.Instance.InitImageTutorialManager(GameExtern.Instance.NormalStage);
	}
}
