/// <summary>
/// Runs one pizza-shop session. InitPizzaShop builds the hall, interior sprites, machines,
/// appetizer slots and dough tables, in that order. Each Update then turns a mouse press into
/// picking up, spawning or clicking an object, and turns a release into drop checks against
/// customers, bowls, dough bowls, tables, oven, fire and trash. Dough and fryer tables are kept as
/// lists whose indices are the table IDs stored on bowls. GetEmpty*Index claims a slot, and it
/// stays taken until SetEmptyTable or SetEmptyDoughTable frees it. Appetizer bowls use two fixed
/// spots, keyed 0 and 1 in m_AppetizerDic, and are also added to m_BowlList.
/// </summary>
public class PizzaShop : GameManager
{
	/// <summary>
	/// Fryer-table bowls and appetizer bowls. The release-time bowl collision check searches this
	/// list, and DeleteBowl removes from it.
	/// </summary>
	private System.Collections.Generic.List<Bowl> m_BowlList = new System.Collections.Generic.List<Bowl>();

	private System.Collections.Generic.List<DoughBowl> m_DoughBowlList = new System.Collections.Generic.List<DoughBowl>();

	/// <summary>
	/// Dough tables in creation order. A table's index here is the ID that dough bowls carry and
	/// that GetTablePos and GetTableScale take.
	/// </summary>
	private System.Collections.Generic.List<DoughTable> m_DoughTable = new System.Collections.Generic.List<DoughTable>();

	private PizzaFirePot m_PizzaFirePot;

	private WoodFire m_WoodFire;

	/// <summary>
	/// Fryer tables, created only when the shrimp fryer opens. The index is the table ID for
	/// TABLE_TYPE.SECOND.
	/// </summary>
	private System.Collections.Generic.List<Tables> m_FryedTable = new System.Collections.Generic.List<Tables>();

	private Wood m_WoodUI;

	private ShrimpFried m_ShrimpFried;

	private Sound m_PizzaBgm;

	private System.Collections.Generic.List<SoftDrink> m_SoftDrinkList = new System.Collections.Generic.List<SoftDrink>();

	/// <summary>
	/// The two fixed appetizer spots. Index 0 or 1 matches the key used in m_AppetizerDic.
	/// </summary>
	private UnityEngine.Vector3[] m_AppetizerPos = {
		new UnityEngine.Vector3(222f, -487f, -100f),
		new UnityEngine.Vector3(315f, -487f, -110f)
	};

	/// <summary>
	/// Maps an appetizer slot (0 or 1) to the bowl object placed there. A missing key means that
	/// slot is free.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, UnityEngine.GameObject> m_AppetizerDic = new System.Collections.Generic.Dictionary<int, UnityEngine.GameObject>();

	private void Start()
	{
		Extern.UIRootChange_WebGl();
		PopupUIManager.Instance.Clear();
	}

	private void Update()
	{
		// The middle mouse button runs cheat 0 before any game-state check, so it also works while
		// paused or after game over.
		if (UnityEngine.Input.GetMouseButtonDown(2))
		{
			GameExtern.Instance.Cheat(0);
		}
		// Input stops while the game is over, timed out, not started or paused. Because of this
		// early return, the master score reduction at the end is also skipped in those states.
		if (this.m_bGameOver || this.m_bTimeOver || !this.m_bPlayGame || this.m_bPause)
		{
			return;
		}
		this.CheckTouch();
		if (this.m_bDown && this.m_SelectObj == null)
		{
			// A zero-length 2D raycast from the cursor's world point finds the collider directly
			// under the cursor.
			UnityEngine.Vector3 origin = UnityEngine.Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
			UnityEngine.RaycastHit2D raycastHit2D = UnityEngine.Physics2D.Raycast(origin, UnityEngine.Vector2.zero);
			if (raycastHit2D.collider != null)
			{
				// CollisionObject first tries to pick up or spawn a draggable item. Only when it
				// declines are the fryer, wood UI and drink machines tested for a click.
				if (!this.CollisionObject(raycastHit2D.collider.gameObject))
				{
					if (this.m_ShrimpFried != null && raycastHit2D.collider.gameObject == this.m_ShrimpFried.gameObject)
					{
						this.m_ShrimpFried.ClickShrimpFried();
					}
					if (this.m_WoodUI != null && raycastHit2D.collider.gameObject == this.m_WoodUI.gameObject)
					{
						this.m_WoodUI.ClickWoodUI();
					}
					for (int i = 0; i < this.m_SoftDrinkList.Count; i++)
					{
						if (this.m_SoftDrinkList[i] != null && raycastHit2D.collider.gameObject == this.m_SoftDrinkList[i].gameObject)
						{
							this.m_SoftDrinkList[i].ClickSoftDrink();
						}
					}
				}
			}
			else
			{
				// A press that hits no collider falls back to FindNearObject over the bowl list
				// with the name B_ITEM.
				this.FindNearObject(this.m_BowlList, "B_ITEM");
			}
		}
		if (this.m_bUp)
		{
			if (this.m_SelectObj)
			{
				// If the tutorial refuses a release on the object under the drop, the held object
				// is removed with no collision handling and the frame ends early.
				if (this.m_CollisionObj && !TutorialManager.Instance.IsButtonUp(this.m_CollisionObj.name, true))
				{
					this.RemoveSelectObj();
					return;
				}
				// Each drop target is offered the held object in this fixed order. The held object
				// is removed afterwards in every case.
				CustomerManager.Instance.CheckCollisionCustomer();
				StuffItems eSpoon = StuffItems.None;
				// eSpoon is reused, first for the bowl result and then for the dough-bowl result.
				// Each non-None result plays the move sound once.
				eSpoon = this.CheckCollisionBowl(this.m_BowlList);
				if (eSpoon != StuffItems.None)
				{
					this.CollisonBowlSound(eSpoon);
				}
				eSpoon = this.CheckCollisionDoughBowl(this.m_DoughBowlList);
				if (eSpoon != StuffItems.None)
				{
					this.CollisonBowlSound(eSpoon);
				}
				this.CollisionDoughTable(this.m_DoughTable);
				this.m_PizzaFirePot.Collision(this.m_SelectObj);
				this.m_WoodFire.Collision(this.m_SelectObj);
				this.CheckCollisionTrash();
				this.RemoveSelectObj();
			}
		}
		else
		{
			// Until the button is released, the held object is moved each frame.
			this.MoveSelectObj();
		}
		base.UpdateReduceMasterScore();
	}

	private void CollisonBowlSound(StuffItems stuff_item)
	{
		if (stuff_item != StuffItems.None)
		{
			Sound.Play(SND.PIZZA_MOVE_2_SND, false, false);
		}
	}

	/// <summary>
	/// Converts the item through GameExtern.InputSutff, spawns it at the cursor and makes it the
	/// held object, so it can be dragged during the same press.
	/// </summary>
	public UnityEngine.GameObject CreateStuffFromWoodUI(StuffItems item)
	{
		UnityEngine.GameObject gameObject = this.CreateSauce(GameExtern.InputSutff(item));
		gameObject.transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
		this.SelectObject(gameObject);
		return gameObject;
	}

	/// <summary>
	/// Pauses only the drink machines. The other machines are not touched here.
	/// </summary>
	public void PauseGame()
	{
		for (int i = 0; i < this.m_SoftDrinkList.Count; i++)
		{
			this.m_SoftDrinkList[i].Pause();
		}
	}

	public void ResumeGame()
	{
		for (int i = 0; i < this.m_SoftDrinkList.Count; i++)
		{
			this.m_SoftDrinkList[i].Resume();
		}
	}

	/// <summary>
	/// Acts only for BGM. It pauses the shop music, if a handle exists, and the wood-fire sound.
	/// </summary>
	public void PauseSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (this.m_PizzaBgm)
			{
				this.m_PizzaBgm.Pause();
			}
			this.m_WoodFire.PauseSound();
		}
	}

	/// <summary>
	/// When no music handle exists, a new looping track is started instead. Resume therefore also
	/// works when the music was never started.
	/// </summary>
	public void ResumeSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (this.m_PizzaBgm)
			{
				this.m_PizzaBgm.Resume();
			}
			else
			{
				this.m_PizzaBgm = Sound.Play(SND.PIZZA_BGM_SND, true, false);
			}
			this.m_WoodFire.ResumeSound();
		}
	}

	public void InitPizzaShop()
	{
		// Setup order matters: CreateDoughTable must run before any CreateDoughBowl, because with
		// an empty table list GetEmptyDoughTableIndex returns -1 and no dough bowl appears. The
		// open animation is started one second later through Invoke.
		LoadOpen();
		base.InitGame();
		AreaItems area_id = GameExtern.Instance.AreaItem;
		this.LoadHallBg(area_id);
		this.LoadInterior(area_id);
		this.LoadMachine(area_id);
		this.LoadSauce(area_id);
		this.CreateAppetizer();
		this.CreateDoughTable();
		this.m_PizzaBgm = Sound.Play(SND.PIZZA_BGM_SND, true, false);
		base.Invoke("OpenAnimation", 1f);
	}

	private void CreateAppetizer()
	{
		// Appetizers are placed only when either appetizer item is in the use list. The loop then
		// fills both slots.
		if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0050) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0050))
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			this.AddAppetizer();
		}
	}

	public int GetAppetizerCount()
	{
		return this.m_AppetizerDic.Count;
	}

	/// <summary>
	/// Picks the first free slot. If both slots are taken, num stays 0 and slot 0's spot is used.
	/// Example: key 0 taken and key 1 free gives (315, -487, -110).
	/// </summary>
	public void SetAddAppetizerPos()
	{
		int num = 0;
		for (int i = 0; i < 2; i++)
		{
			if (!this.m_AppetizerDic.ContainsKey(i))
			{
				num = i;
				break;
			}
		}
		ThemeManager.Instance.SetBezierEndPos(this.m_AppetizerPos[num]);
	}

	public void AddAppetizer()
	{
		// Capped at two appetizers. Further calls do nothing.
		if (this.m_AppetizerDic.Count >= 2)
		{
			return;
		}
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(gameObject);
		int num = 0;
		// First free key wins. Example: the dictionary holds only key 1, so num is 0 and the bowl
		// goes to (222, -487, -100).
		for (int i = 0; i < 2; i++)
		{
			if (!this.m_AppetizerDic.ContainsKey(i))
			{
				num = i;
				break;
			}
		}
		Bowl bowl = gameObject.AddComponent<Bowl>();
		bowl.InitBowl(this.m_AppetizerPos[num], new UnityEngine.Vector3(1f, 1f, 1f));
		// Adding the appetizer to the bowl list lets the press and release checks treat it like
		// any other bowl.
		this.AddBowlList(bowl);
		this.m_AppetizerDic.Add(num, gameObject);
	}

	private void LoadHallBg(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(area.ToString(), "PizzaShopHall");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(gameObject);
		// The hall also creates the trash target and a sauce button for S_17001 through S_17011
		// and for S_17014. Only S_17014 passes true as the last argument.
		this.CreateTrash();
		this.LoadSauceUI(area, stage, StuffItems.S_17001, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17002, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17003, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17004, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17005, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17006, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17007, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17008, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17009, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17010, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17011, false);
		this.LoadSauceUI(area, stage, StuffItems.S_17014, true);
	}

	private void LoadSauce(AreaItems area)
	{
	}

	private void LoadInterior(AreaItems area)
	{
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(area.ToString(), "PizzaShopInterior");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(gameObject);
		// Each named child sprite is set to its item ID plus "_" plus a level. Example: WallTimer
		// with level 2 gets "I_17001_2".
		tk2dSprite[] componentsInChildren = gameObject.GetComponentsInChildren<tk2dSprite>();
		System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
		// The level type differs by item: playtime for I_17001 and I_17004, wait time for I_17002,
		// bonus for I_17003 and I_17006.
		dictionary.Add("I_17001", base.m_Model.GetItemData().GetPlaytimeLv("I_17001"));
		dictionary.Add("I_17002", base.m_Model.GetItemData().GetWaittimeLv("I_17002"));
		dictionary.Add("I_17003", base.m_Model.GetItemData().GetBonusLv("I_17003"));
		dictionary.Add("I_17004", base.m_Model.GetItemData().GetPlaytimeLv("I_17004"));
		dictionary.Add("I_17006", base.m_Model.GetItemData().GetBonusLv("I_17006"));
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].name.Equals("WallTimer"))
			{
				componentsInChildren[i].SetSprite("I_17001_" + dictionary["I_17001"]);
			}
			if (componentsInChildren[i].name.Equals("Table"))
			{
				componentsInChildren[i].SetSprite("I_17002_" + dictionary["I_17002"]);
			}
			if (componentsInChildren[i].name.Equals("TreePot"))
			{
				componentsInChildren[i].SetSprite("I_17003_" + dictionary["I_17003"]);
			}
			if (componentsInChildren[i].name.Equals("Picture"))
			{
				componentsInChildren[i].SetSprite("I_17004_" + dictionary["I_17004"]);
			}
			if (componentsInChildren[i].name.Equals("Light"))
			{
				componentsInChildren[i].SetSprite("I_17006_" + dictionary["I_17006"]);
			}
		}
		// I_17005 has no sprite here. Its wait-time level only sets up the fireworks.
		int waittimeLv = base.m_Model.GetItemData().GetWaittimeLv("I_17005");
		FireworkManager.Instance.InitFirework(waittimeLv);
	}

	private void LoadMachine(AreaItems area)
	{
		int stage = GameExtern.Instance.GetStage();
		// The oven, fire and wood UI are always built. The fryer is always built, but its open
		// flag comes from the area and stage data. The drink machines are built only when enabled.
		this.CreatePizzaPot();
		this.CreateFireWood();
		this.CreateWoodUI();
		bool open = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_17002);
		this.CreateShrimpFried(open);
		if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_17003))
		{
			this.CreateSoftDrink();
		}
	}

	private void CreatePizzaPot()
	{
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_17001_PizzaOven");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		this.m_PizzaFirePot = gameObject.AddComponent<PizzaFirePot>();
		// The operation and slot levels select the machine data row used to set up the oven.
		int operationLv = base.m_Model.GetItemData().GetOperationLv(MachineItems.M_17001.ToString());
		int slotLv = base.m_Model.GetItemData().GetSlotLv(MachineItems.M_17001.ToString());
		MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_17001, operationLv, slotLv);
		MachineInfo machineInfo = new MachineInfo(itemInfo);
		this.m_PizzaFirePot.InitPizzaFirePot(machineInfo);
	}

	private void CreateFireWood()
	{
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "WoodFire");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		this.m_WoodFire = gameObject.AddComponent<WoodFire>();
		this.m_WoodFire.InitWoodFire();
	}

	private void CreateWoodUI()
	{
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_S_17058");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		this.m_WoodUI = gameObject.AddComponent<Wood>();
		this.m_WoodUI.InitWoodUI();
	}

	private void CreateShrimpFried(bool open)
	{
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_17002_Prefab");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		this.m_ShrimpFried = gameObject.AddComponent<ShrimpFried>();
		// If any step in this block throws, the fryer falls back to the parameterless init and no
		// fryer tables are created.
		try
		{
			int operationLv = base.m_Model.GetItemData().GetOperationLv(MachineItems.M_17002.ToString());
			int slotLv = base.m_Model.GetItemData().GetSlotLv(MachineItems.M_17002.ToString());
			MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_17002, operationLv, slotLv);
			MachineInfo machineInfo = new MachineInfo(itemInfo);
			this.m_ShrimpFried.InitShrimpFried(machineInfo, open);
			if (open)
			{
				// The fryer gets one table per machine slot, and only when it is open.
				this.CreateFryedTable(machineInfo.SlotCount);
			}
		}
		catch
		{
			this.m_ShrimpFried.InitShrimpFried();
		}
	}

	private void CreateSoftDrink()
	{
		int operationLv = base.m_Model.GetItemData().GetOperationLv(MachineItems.M_17003.ToString());
		int slotLv = base.m_Model.GetItemData().GetSlotLv(MachineItems.M_17003.ToString());
		MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_17003, operationLv, slotLv);
		// The prefab is loaded once and instantiated SlotCount times. Each copy gets its own
		// MachineInfo and its slot index i.
		UnityEngine.GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_17003_Prefab");
		for (int i = 0; i < itemInfo.SlotCount; i++)
		{
			MachineInfo machine_info = new MachineInfo(itemInfo);
			UnityEngine.GameObject original = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
			SoftDrink softDrink = original.AddComponent<SoftDrink>();
			softDrink.InitSoftDrink(machine_info, i);
			this.m_SoftDrinkList.Add(softDrink);
		}
	}

	private bool CollisionObject(UnityEngine.GameObject obj)
	{
		// Decided by object name. Non-UI objects whose names contain B_ or S_ are picked up
		// directly, and other non-UI objects are declined.
		if (!obj.name.Contains("UI_"))
		{
			if (!obj.name.Contains("B_") && !obj.name.Contains("S_"))
			{
				return false;
			}
			this.SelectObject(obj);
			return true;
		}
		else
		{
			// The wood UI is declined so that Update's click path reaches ClickWoodUI instead.
			if (obj.name.Equals("UI_S_17058"))
			{
				return false;
			}
			string text = obj.name.Replace("UI_", string.Empty);
			// The tutorial must allow a press on this button. Otherwise the press is ignored.
			if (!TutorialManager.Instance.IsButtonDown(obj.name))
			{
				return false;
			}
			if (text.Contains("S_"))
			{
				if (text.Equals("S_17001"))
				{
					// UI_S_17001 places a new dough bowl on a free dough table instead of spawning
					// a held item.
					this.CreateDoughBowl(TABLE_TYPE.FIRST);
				}
				else
				{
					// The name after "UI_" must be a StuffItems member, or Enum.Parse throws. The
					// spawned item appears at the cursor and becomes the held object.
					StuffItems stuffPrefab = (StuffItems)System.Enum.Parse(typeof(StuffItems), text);
					UnityEngine.GameObject cheese = this.CreateSauce(GameExtern.InputSutff(stuffPrefab));
					cheese.transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
					this.SelectObject(cheese);
				}
				return true;
			}
			return false;
		}
	}

	public void CreateDoughBowl(TABLE_TYPE type)
	{
		// GetEmptyDoughTableIndex also marks the table taken. When it returns -1 (all tables
		// full), nothing is created.
		int emptyDoughTableIndex = -1;
		emptyDoughTableIndex = this.GetEmptyDoughTableIndex();
		if (emptyDoughTableIndex == -1)
		{
			return;
		}
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PizzaDough");
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(gameObject);
		DoughBowl doughBowl = gameObject.AddComponent<DoughBowl>();
		// type only chooses the position and scale. The ID is always B_17001 and the table always
		// comes from the dough-table list.
		doughBowl.InitBowl(BowlItems.B_17001.ToString(), emptyDoughTableIndex, this.GetTablePos(type, emptyDoughTableIndex), this.GetTableScale(type, emptyDoughTableIndex));
		StuffInfo info = GameManager.Instance.m_Info.GetInfo(StuffItems.S_17001);
		// Every new dough bowl starts holding S_17001.
		doughBowl.AddStuff(info);
		this.m_DoughBowlList.Add(doughBowl);
		Sound.Play(SND.PIZZA_MOVE_1_SND, false, false);
	}

	public void CreateBowl(string id, TABLE_TYPE type)
	{
		int emptyTableIndex = -1;
		// The claimed slot comes from the fryer-table list, the only list GetEmptyTableIndex
		// selects.
		emptyTableIndex = this.GetEmptyTableIndex(type);
		if (emptyTableIndex == -1)
		{
			return;
		}
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(gameObject);
		Bowl bowl = gameObject.AddComponent<Bowl>();
		gameObject.AddComponent<ShakeBowl>();
		bowl.InitBowl(id, type, emptyTableIndex, this.GetTablePos(type, emptyTableIndex), this.GetTableScale(type, emptyTableIndex), GoodsType.Combine);
		this.m_BowlList.Add(bowl);
		tk2dSprite[] componentsInChildren = gameObject.GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			// Child sprites whose names contain id are switched to id, "_" and the bowl's level.
			// Example: id "X" at level 3 gives "X_3".
			if (componentsInChildren[i].name.Contains(id))
			{
				string spriteName = id + "_" + bowl.m_Lv;
				componentsInChildren[i].SetSprite(spriteName);
			}
		}
	}

	public void AddBowlList(Bowl bowl)
	{
		this.m_BowlList.Add(bowl);
	}

	public void DeleteBowl(Bowl bowl)
	{
		// For appetizers, the slot key is found by matching the object and that slot is freed. If
		// no match is found, key 0 is removed.
		if (bowl.gameObject.name.Equals("B_ITEM"))
		{
			int key = 0;
			foreach (System.Collections.Generic.KeyValuePair<int, UnityEngine.GameObject> current in this.m_AppetizerDic)
			{
				if (current.Value == bowl.gameObject)
				{
					key = current.Key;
					break;
				}
			}
			this.m_AppetizerDic.Remove(key);
		}
		// Destroy takes effect later in the frame, but the bowl leaves the list at once. This does
		// not free a table slot; SetEmptyTable does that.
		UnityEngine.Object.Destroy(bowl.gameObject);
		this.m_BowlList.Remove(bowl);
	}

	/// <summary>
	/// Does not free the dough table. SetEmptyDoughTable does that separately.
	/// </summary>
	public void DeleteDoughBowl(DoughBowl bowl)
	{
		UnityEngine.Object.Destroy(bowl.gameObject);
		this.m_DoughBowlList.Remove(bowl);
	}

	public void SetFireMotion()
	{
		this.m_PizzaFirePot.SetPizzaFirePotMotion(PIZZAFIREPOT_MOTION.FIRE);
	}

	/// <summary>
	/// Forwards the fire-time update to every dough bowl in the list.
	/// </summary>
	public void SetFireTime()
	{
		for (int i = 0; i < this.m_DoughBowlList.Count; i++)
		{
			this.m_DoughBowlList[i].SetFireTime();
		}
	}

	private void CreateDoughTable()
	{
		// Six fixed spots in two rows of three. The front row is at z -150 and the back row at z
		// -140.
		System.Collections.Generic.List<UnityEngine.Vector3> list = new System.Collections.Generic.List<UnityEngine.Vector3>();
		list.Add(new UnityEngine.Vector3(-221f, -250f, -150f));
		list.Add(new UnityEngine.Vector3(-21.8515f, -250f, -150f));
		list.Add(new UnityEngine.Vector3(177.1485f, -250f, -150f));
		list.Add(new UnityEngine.Vector3(-193.1774f, -119.7332f, -140f));
		list.Add(new UnityEngine.Vector3(-24f, -119.7332f, -140f));
		list.Add(new UnityEngine.Vector3(145f, -119.7332f, -140f));
		int slotLv = base.m_Model.GetItemData().GetSlotLv(TableItems.T_17001.ToString());
		TableStruct itemInfo = JsonParse.Instance.GetItemInfo(TableItems.T_17001, slotLv);
		// Slot, read from the table data for the current slot level, is the table count. Table i
		// uses prefab T_17001_(i+1) and list[i], so positions exist for up to six tables.
		for (int i = 0; i < itemInfo.Slot; i++)
		{
			UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_17001_" + (i + 1));
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
			MyAssetBundle.ChangeShader(gameObject);
			DoughTable doughTable = gameObject.AddComponent<DoughTable>();
			doughTable.InitTables(TableItems.T_17001, i, list[i], new UnityEngine.Vector3(1f, 1f, 1f));
			this.m_DoughTable.Add(doughTable);
		}
	}

	private void CreateFryedTable(int slot)
	{
		// Four fixed fryer-table spots, stepping up and back.
		System.Collections.Generic.List<UnityEngine.Vector3> list = new System.Collections.Generic.List<UnityEngine.Vector3>();
		list.Add(new UnityEngine.Vector3(-463.0131f, -243.2242f, -150f));
		list.Add(new UnityEngine.Vector3(-419.2873f, -154.0205f, -145f));
		list.Add(new UnityEngine.Vector3(-378.0195f, -69.02607f, -140f));
		list.Add(new UnityEngine.Vector3(-340f, 7.980442f, -135f));
		UnityEngine.GameObject original = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_17003");
		for (int i = 0; i < slot; i++)
		{
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(original) as UnityEngine.GameObject;
			MyAssetBundle.ChangeShader(gameObject);
			Tables tables = gameObject.AddComponent<Tables>();
			// Scale shrinks by 5% per slot. Example: i = 3 gives 0.85. GetTableScale repeats this
			// for TABLE_TYPE.SECOND.
			float num = 1f - (float)i * 0.05f;
			tables.InitTables(TableItems.None, list[i], new UnityEngine.Vector3(num, num, 1f));
			this.m_FryedTable.Add(tables);
		}
	}

	public void SetEmptyTable(Bowl bowl)
	{
		// Frees the table that matches the bowl's table type and ID. Other table types are
		// ignored.
		switch (bowl.m_TableType)
		{
		case TABLE_TYPE.FIRST:
			this.m_DoughTable[bowl.m_TableID].SetEmpty(true);
			break;
		case TABLE_TYPE.SECOND:
			this.m_FryedTable[bowl.m_TableID].Empty = true;
			break;
		}
	}

	public void SetFullDoughTable(int table_id, DoughBowl bowl)
	{
		// Marks the target table taken and moves the bowl onto it. This does not free any table
		// the bowl held before.
		this.m_DoughTable[table_id].SetEmpty(false);
		bowl.ChangeBowlPositionAndScale(table_id, this.GetTablePos(TABLE_TYPE.FIRST, table_id), this.GetTableScale(TABLE_TYPE.FIRST, table_id));
	}

	public void SetEmptyDoughTable(DoughBowl bowl)
	{
		// A table ID of -1 means the dough bowl is not on a table, so there is nothing to free.
		if (bowl.m_TableID == -1)
		{
			return;
		}
		this.m_DoughTable[bowl.m_TableID].SetEmpty(true);
	}

	public int GetEmptyDoughTableIndex()
	{
		// Claims the first free dough table as a side effect. Call it only when a bowl will
		// actually be placed.
		for (int i = 0; i < this.m_DoughTable.Count; i++)
		{
			if (this.m_DoughTable[i].GetEmpty())
			{
				this.m_DoughTable[i].SetEmpty(false);
				return i;
			}
		}
		return -1;
	}

	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		System.Collections.Generic.List<Tables> list = null;
		// Only TABLE_TYPE.SECOND selects a list here, the fryer tables. The first free one is
		// claimed and its index returned.
		if (type == TABLE_TYPE.SECOND)
		{
			list = this.m_FryedTable;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Empty)
			{
				list[i].Empty = false;
				return i;
			}
		}
		return -1;
	}

	public UnityEngine.Vector3 GetTablePos(TABLE_TYPE type, int idx)
	{
		// The result is the table's object position, nudged by a fixed offset per table type and
		// moved 1 toward the camera on z. Example: if GetObjPos returns (-221, -250, -150), a
		// dough bowl goes to (-229, -246, -151). Any other type gives (0, 0, -1).
		UnityEngine.Vector3 zero = UnityEngine.Vector3.zero;
		switch (type)
		{
		case TABLE_TYPE.FIRST:
			zero = this.m_DoughTable[idx].GetObjPos();
			zero.x -= 8f;
			zero.y += 4f;
			break;
		case TABLE_TYPE.SECOND:
			zero = this.m_FryedTable[idx].GetObjPos();
			zero.x -= 11.38679f;
			zero.y += 48.65267f;
			break;
		}
		zero.z -= 1f;
		return zero;
	}

	public UnityEngine.Vector3 GetTableScale(TABLE_TYPE type, int idx)
	{
		UnityEngine.Vector3 vector = UnityEngine.Vector3.zero;
		switch (type)
		{
		case TABLE_TYPE.FIRST:
		{
			// idx / 3 is integer division, so back-row dough tables shrink together. Indices 0 to
			// 2 give 1.0, and indices 3 to 5 give 0.85.
			float num = 1f - (float)(idx / 3) * 0.15f;
			vector = new UnityEngine.Vector3(num, num, 1f);
			break;
		}
		case TABLE_TYPE.SECOND:
		{
			// Matches the 5% per slot shrink used in CreateFryedTable. Any other type returns the
			// zero vector.
			float scale = 1f - (float)idx * 0.05f;
			vector = new UnityEngine.Vector3(scale, scale, 1f);
			break;
		}
		}
		return vector;
	}
}
