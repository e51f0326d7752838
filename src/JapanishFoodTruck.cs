/*
 * Runs one food-truck level as a GameManager subclass. InitJapanishFoodTruck first builds the
 * scene from asset-bundle prefabs: hall, interior, machines, sauces, appetizer bowls and main
 * tables. It then starts the looping music, and Update handles input each frame while play is
 * allowed. A press either picks up or creates a selected object, or is passed on as a click to UI
 * sprites, fish-cake slots and machines. While held, the selection follows the pointer; on release
 * it is offered to customers, bowls, machine slots, shelf and trash before being cleared. Bowls
 * take the first free slot in one of two table lists, reserved by GetEmptyTableIndex and freed by
 * SetEmptyTable, while appetizer bowls use up to two fixed spots keyed 0 and 1.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class JapanishFoodTruck : GameManager
{
    #region	MemberVariables
    /// <summary>
    /// Fixed spots for appetizer bowls; the array index is the key used in m_AppetizerDic, so no
    /// more than two appetizer bowls can exist at once.
    /// </summary>
    private Vector3[] m_AppetizerPos = new Vector3[]
    {
        new Vector3(159.0f, -371.0f, -125.0f),
        new Vector3(231.0f, -376.0f, -130.0f)
    };

    /// <summary>
    /// Assigned only when the fryer is enabled for the stage, so Update null-checks it before
    /// comparing the clicked object.
    /// </summary>
    private FoodTruckFry m_FoodTruckFry;
    /// <summary>
    /// Assigned by CreateRamuneSoda during machine loading; Update null-checks it before
    /// dispatching clicks.
    /// </summary>
    private RamuneSoda m_RamuneSoda;

    /// <summary>
    /// Handle to the looping background music; ResumeSound starts a new loop when this is still
    /// null.
    /// </summary>
    private Sound m_JapanishFoodTruckBgm;
    private SkeletonAnimation m_LightAni_1;
    private SkeletonAnimation m_LightAni_2;

    /// <summary>
    /// Every bowl in play, both table bowls and appetizer bowls; drops are tested against this list
    /// and DeleteBowl removes entries from it.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Slots for TABLE_TYPE.FIRST; a bowl's m_TableID is its index here, so the list order must not
    /// change after creation.
    /// </summary>
    private List<Tables> m_MainTable = new List<Tables>();
    /// <summary>
    /// Slots for TABLE_TYPE.SECOND, one per fryer slot, indexed by Bowl.m_TableID like the main
    /// tables.
    /// </summary>
    private List<Tables> m_FryedTable = new List<Tables>();
    /// <summary>
    /// Ingredient UI sprites; Update matches the hit collider's GameObject against each entry to
    /// forward clicks.
    /// </summary>
    private List<FoodTruckUI> m_SpriteUI = new List<FoodTruckUI>();
    private List<SakeWine> m_SakeWineList = new List<SakeWine>();

    /// <summary>
    /// Maps appetizer slot key (0 or 1) to its bowl GameObject; kept in step with m_BowlList by
    /// AddAppetizer and DeleteBowl.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();
    #endregion	MemberVariables
    #region	UnityMethods
    // 初期化処理 //
    private void Start()
    {
        // Adjusts the UI root for WebGL and clears any open popups before the level is
        // initialised.
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    // 更新処理 //
    private void Update()
    {
        // cheat code //
        if (Input.GetMouseButtonDown(2))
        {
            // Middle mouse button triggers cheat 0 every frame it is pressed, regardless of game
            // state.
            GameExtern.Instance.Cheat(0);
        }

        // 動作許可、ゲームステータスがプレイしている場合 //
        if (!m_bGameOver && !m_bTimeOver && m_bPlayGame && !m_bPause)
        {
            // オブジェクトを動かす //
            CheckTouch();

            // タッチ処理 //
            if (m_bDown && m_SelectObj == null)
            {
                // マウスのワールド座標を取得 //
                Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // 選択されたオブジェクトを取得 //
                RaycastHit2D hit = Physics2D.Raycast(v, Vector2.zero);

                // オブジェクトを選択した場合 //
                if (hit.collider != null)
                {
                    // CollisionObject returns true only when it picked up or spawned a selected
                    // object; in every other case the same hit is also treated as a button press
                    // below.
                    if (!CollisionObject(hit.collider.gameObject))
                    {
                        // Checks every UI sprite rather than stopping at the first match; null
                        // entries are skipped.
                        for (int i = 0; i < m_SpriteUI.Count; i++)
                        {
                            if (m_SpriteUI[i] != null)
                            {
                                if (hit.collider.gameObject == m_SpriteUI[i].gameObject)
                                {
                                    m_SpriteUI[i].ClickFoodTruckUI();
                                }
                            }
                        }

                        // Every unhandled hit is passed on, and FishCakeManager decides whether
                        // the object is one of its slots.
                        FishCakeManager.Instance.ClickSlot(hit.collider.gameObject);

                        // フライ //
                        if (m_FoodTruckFry != null)
                        {
                            if (hit.collider.gameObject == m_FoodTruckFry.gameObject)
                            {
                                m_FoodTruckFry.ClickFoodTruckFry();
                            }
                        }

                        // 駄菓子 // 
                        if (m_RamuneSoda != null)
                        {
                            if (hit.collider.gameObject == m_RamuneSoda.gameObject)
                            {
                                m_RamuneSoda.ClickRamuneSoda();
                            }
                        }
                    }
                }
                else
                {
                    // With nothing under the pointer, falls back to FindNearObject over the bowl
                    // list, using the appetizer bowl name "B_ITEM".
                    FindNearObject(m_BowlList, "B_ITEM");
                }
            }

            // オブジェクト移動処理 //
            if (!m_bUp)
            {
                // While the press continues, the selected object follows the pointer.
                MoveSelectObj();
            }
            else
            {
                if (m_SelectObj)
                {
                    // 顧客に料理を渡す //
                    if ((m_CollisionObj) && (!TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true)))
                    {
                        // When the tutorial rejects releasing on the current collision target, the
                        // selection is discarded without any drop checks, and the rest of this
                        // frame, including the score update, is skipped.
                        RemoveSelectObj();
                        return;
                    }
                    else
                    {
                        // タッチ終了処理, ドロップ処理 //
                        CustomerManager.Instance.CheckCollisionCustomer();

                        // StuffItems.None means no bowl took the item, so no sound plays for that drop.
                        StuffItems bowl_item = CheckCollisionBowl(m_BowlList);
                        if (bowl_item != StuffItems.None)
                        {
                            CollisonBowlSound(bowl_item);
                        }
                        // Every slot, shelf and trash check runs on the same drop after the
                        // customer and bowl checks; each manager tests the selection against its
                        // own targets.
                        OkonomoyakiManager.Instance.CheckCollisionSlot();
                        TakoyakiManager.Instance.CheckCollisionSlot();
                        FoodTruckBrazierManager.Instance.CheckCollisionSlot();
                        FishCakeManager.Instance.CheckCollisionSlot();
                        FoodShelfManager.Instance.CheckCollisionShelf();
                        CheckCollisionTrash();

                        // The selection is cleared only after all checks, so each check above
                        // still sees the held object.
                        RemoveSelectObj();
                    }
                }
            }

            // Runs every frame while play is allowed, whether or not anything is touched.
            UpdateReduceMasterScore();
        }
    }
    #endregion	UnityMethods
    #region	PublicMethods
    /// <summary>
    /// Picks a drop sound from the item a bowl accepted; items not listed here play nothing.
    /// Example: S_21017 falls into the second group and plays JAPAN_STREET_MOVE_2_SND.
    /// </summary>
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            // Ramune Soda //
            case StuffItems.S_21002:
            {
                Sound.Play(SND.JAPAN_STREET_MOVE_1_SND);
                break;
            }

            // Sauce //
            case StuffItems.S_21014:
            case StuffItems.S_21017:
            case StuffItems.S_21005:
            case StuffItems.S_21008:
            case StuffItems.S_21011:
            {
                Sound.Play(SND.JAPAN_STREET_MOVE_2_SND);
                break;
            }

            // Pickled Pork // 
            case StuffItems.S_21019:
            case StuffItems.S_21020:
            case StuffItems.S_21021:
            {
                Sound.Play(SND.JAPAN_STREET_MOVE_3_SND);
                break;
            }
        }
    }

    // ポーズ //
    public void PauseGame()
    {
    }

    // ゲーム開始(残り時間を進める) //
    public void ResumeGame()
    {
    }

    // BGM消音 //
    public void PauseSound(SOUND_TYPE type)
    {
        // Only BGM is handled; any other SOUND_TYPE is ignored.
        switch (type)
        {
            case SOUND_TYPE.BGM:
            {
                // The handle may still be null if music was never started; the machine managers
                // are paused either way.
                if (m_JapanishFoodTruckBgm)
                {
                    m_JapanishFoodTruckBgm.Pause();
                }

                OkonomoyakiManager.Instance.PauseSound();
                TakoyakiManager.Instance.PauseSound();
                FoodTruckBrazierManager.Instance.PauseSound();
                break;
            }
        }
    }

    // 音再生 //
    public void ResumeSound(SOUND_TYPE type)
    {
        switch (type)
        {
            case SOUND_TYPE.BGM:
            {
                // With an existing handle the loop continues where it stopped; otherwise a new
                // loop is started and stored, so a resume before any playback still produces
                // music.
                if (m_JapanishFoodTruckBgm)
                {
                    m_JapanishFoodTruckBgm.Resume();
                }
                else
                {
                    m_JapanishFoodTruckBgm = Sound.Play(SND.JAPAN_STREET_BGM_SND, true);
                }

                // Machine sounds are resumed after the background music, mirroring the order in
                // PauseSound.
                OkonomoyakiManager.Instance.ResumeSound();
                TakoyakiManager.Instance.ResumeSound();
                FoodTruckBrazierManager.Instance.ResumeSound();
                break;
            }
        }
    }

    public void InitJapanishFoodTruck()
    {
        // LoadOpen and InitGame run before any scene objects are created; the loaders below all
        // read the area and the current stage.
        LoadOpen();
        InitGame();

        AreaItems area_item = GameExtern.Instance.AreaItem;
        LoadHallBg(area_item);
        LoadInterior(area_item);
        LoadMachine(area_item);
        LoadSauce(area_item);

        // Appetizers are created before the main tables.
        CreateAppetizer();
        CreateMainTable();

        m_JapanishFoodTruckBgm = Sound.Play(SND.JAPAN_STREET_BGM_SND, true);
        // OpenAnimation is invoked by name after one second, so renaming that method breaks this
        // call without a compile error.
        Invoke("OpenAnimation", 1.0f);
    }
    #endregion	PublicMethods
    #region PrivateMethods
    private void CreateAppetizer()
    {
        // Two appetizer bowls are created if either IT_0062 or ITI_0062 is in the used-item list;
        // otherwise none.
        int count = 0;

        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0062) ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0062))
        {
            count = 2;
        }
        
        for (int i = 0; i < count; i++)
        {
            AddAppetizer();
        }
    }

    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    public void SetAddAppetizerPos()
    {
        // Picks the lowest free key. Example: key 0 taken and key 1 free gives key 1 and the end
        // point (231, -376, -130). If both are taken, key stays 0.
        int key = 0;
        for (int i = 0; i < 2; i++)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                key = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[key]);
    }

    public void AddAppetizer()
    {
        // Calls beyond two appetizers are ignored.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject bowl_obj = Instantiate(obj) as GameObject;

            MyAssetBundle.ChangeShader(bowl_obj);

            int key = 0;

            // Uses the same lowest-free-key search as SetAddAppetizerPos, so both choose the same
            // spot when the dictionary has not changed between the calls.
            for (int i = 0; i < 2; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    key = i;
                    break;
                }
            }

            Bowl bowl_script = bowl_obj.AddComponent<Bowl>();
            bowl_script.InitBowl(m_AppetizerPos[key],
                new Vector3(1.0f, 1.0f, 1.0f));

            // The bowl is registered in both collections; DeleteBowl removes it from both, and no
            // table slot is reserved for it.
            AddBowlList(bowl_script);
            m_AppetizerDic.Add(key, bowl_obj);
        }
    }

    // 背景の生成 //
    private void LoadHallBg(AreaItems area)
    {
        // Stage is read once and passed to every LoadSauceUI call below.
        int stage = GameExtern.Instance.GetStage();
        GameObject load_obj = MyAssetBundle.LoadPrefab(area.ToString(), "JapanishFoodTruckHall");
        GameObject bg_obj = Instantiate(load_obj) as GameObject;
        MyAssetBundle.ChangeShader(bg_obj);

        // ゴミ箱(タッチ処理しない)を生成 //
        CreateTrash();

        // お好みソースUI //
        LoadSauceUI(area, stage, BowlItems.B_21001, false);
        // Bowl and sauce UI buttons for this hall; each call receives the area and stage, along
        // with the item.
        LoadSauceUI(area, stage, BowlItems.B_21002, false);
        LoadSauceUI(area, stage, StuffItems.S_21007, false);
        LoadSauceUI(area, stage, StuffItems.S_21010, false);
        LoadSauceUI(area, stage, StuffItems.S_21013, false);
        LoadSauceUI(area, stage, StuffItems.S_21016, false);
        LoadSauceUI(area, stage, StuffItems.S_21020, false);
        LoadSauceUI(area, stage, StuffItems.S_21022, false);
        LoadSauceUI(area, stage, StuffItems.S_21024, false);

        // Food //
        // Ramune Soda //
        CreateSpriteUI(StuffItems.S_21001);

        // Oden // 
        CreateSpriteUI(StuffItems.S_21004);
    }

    /// <summary>
    /// Sprite UI is built only for items enabled for the current area and stage. The prefab name is
    /// "UI_" plus the enum name, for example "UI_S_21001".
    /// </summary>
    private void CreateSpriteUI(StuffItems stuff)
    {
        AreaItems area_item = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();

        if (!JsonParse.Instance.IsEnableItem(area_item, stage, stuff))
        {
            return;
        }

        GameObject load_obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff);
        GameObject sprite_obj = Instantiate(load_obj) as GameObject;

        FoodTruckUI sprite_ui = sprite_obj.AddComponent<FoodTruckUI>();
        sprite_ui.InitBakerySpriteUI(stuff);
        // Registered so Update can forward clicks to ClickFoodTruckUI.
        m_SpriteUI.Add(sprite_ui);
    }

    // UIからの材料生成 //
    public GameObject CreateStuffFromJapanishFoodTruckUI(StuffItems item)
    {
        // The new item is placed under the pointer and selected at once, so it follows the drag
        // from this frame on.
        GameObject stuff = CreateSauce(GameExtern.InputSutff(item));
        stuff.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(stuff);
        return stuff;
    }

    // ソースの生成 //
    private void LoadSauce(AreaItems area)
    {
        // Only S_21019 and S_21021 are created at load, each only when enabled for the stage.
        int stage = GameExtern.Instance.GetStage();
        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_21019))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_21019));
        }

        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_21021))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_21021));
        }
    }

    // 内装の生成 //
    private void LoadInterior(AreaItems area)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "JapanishFoodTruckInterior");
        GameObject interior_obj = Instantiate(obj) as GameObject;
        MyAssetBundle.ChangeShader(interior_obj);

        // All tk2dSprite children are collected; only those with the five names below are changed.
        tk2dSprite[] inter_spr = interior_obj.GetComponentsInChildren<tk2dSprite>();

        Dictionary<string, int> item_dic = new Dictionary<string, int>();
        // Each decoration's level comes from item data: play-time, wait-time or bonus level,
        // depending on the item.
        item_dic.Add("I_21001", m_Model.GetItemData().GetPlaytimeLv("I_21001"));
        item_dic.Add("I_21002", m_Model.GetItemData().GetWaittimeLv("I_21002"));
        item_dic.Add("I_21003", m_Model.GetItemData().GetBonusLv("I_21003"));
        item_dic.Add("I_21004", m_Model.GetItemData().GetPlaytimeLv("I_21004"));
        item_dic.Add("I_21005", m_Model.GetItemData().GetWaittimeLv("I_21005"));

        foreach (tk2dSprite v in inter_spr)
        {
            // 風船 //
            if (v.name.Equals("Balloon"))
            {
                // The sprite name is the item id plus its level. Example: level 3 for I_21001
                // gives "I_21001_3".
                v.SetSprite("I_21001_" + item_dic["I_21001"]);
            }

            // テーブル //
            if (v.name.Equals("Table"))
            {
                v.SetSprite("I_21002_" + item_dic["I_21002"]);
            }

            // 赤いのれん //
            if (v.name.Equals("RedNoren"))
            {
                v.SetSprite("I_21003_" + item_dic["I_21003"]);
            }

            // 青いのれん //
            if (v.name.Equals("BlueNoren"))
            {
                v.SetSprite("I_21004_" + item_dic["I_21004"]);
            }

            // 人形 //
            if (v.name.Equals("Doll"))
            {
                v.SetSprite("I_21005_" + item_dic["I_21005"]);
            }
        }

        // The bonus level of I_21006 drives both the truck light and the hall light.
        int hall_lv = m_Model.GetItemData().GetBonusLv("I_21006");

        LoadFoodTruckLight(hall_lv);

        LoadFoodTruckHallLight(hall_lv);
    }

    // Food Truck Light //
    private void LoadFoodTruckLight(int lv)
    {
        // Same pattern as the hall light, using the "FoodTruckLight" prefab; the light is
        // initialised before its shader is changed.
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FoodTruckLight");
        GameObject food_obj = Instantiate(obj) as GameObject;
        FoodTruckLight truck_lig = food_obj.AddComponent<FoodTruckLight>();
        truck_lig.InitLigth(lv);
        MyAssetBundle.ChangeShader(food_obj);
    }

    // Hall Light //
    private void LoadFoodTruckHallLight(int lv)
    {
        // Same pattern as LoadFoodTruckLight, but with the "HallLight" prefab.
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "HallLight");
        GameObject hall_obj = Instantiate(obj) as GameObject;
        FoodTruckLight truck_lig = hall_obj.AddComponent<FoodTruckLight>();
        truck_lig.InitLigth(lv);
        MyAssetBundle.ChangeShader(hall_obj);
    }

    // 置き台の生成 //
    private void LoadMachine(AreaItems area)
    {
        // Okonomiyaki is initialised without an enable flag. Takoyaki, brazier, shelf, fish cake
        // and ramune always get an init call with their flag, while the fryer and sake machines
        // are created only when enabled.
        int stage = GameExtern.Instance.GetStage();

        // Okonomoyaki //
        OkonomoyakiManager.Instance.InitOkonomoyakiManager();

        // Takoyaki //
        bool is_enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21002);
        TakoyakiManager.Instance.InitTakoyakiManager(is_enable);

        // Teppan Yaki //
        is_enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21003);
        FoodTruckBrazierManager.Instance.InitFoodTruckBrazierManager(is_enable);

        // FoodShelf //
        is_enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21004);
        FoodShelfManager.Instance.InitFoodShelfManager(is_enable);

        // Fish Cake //
        is_enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21005);
        FishCakeManager.Instance.InitFishCakeManager(is_enable);

        // FoodTruckFry //
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21006))
        {
            CreateFoodTruckFry();
        }

        // SakeWine //
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21007))
        {
            CreateSakeWine();
        }

        // RamuneSoda //
        is_enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_21008);
        CreateRamuneSoda(is_enable);
    }

    private void CreateFoodTruckFry()
    {
        // Both levels are looked up by the machine id string and select the machine data row.
        int operation_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_21006.ToString());
        int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_21006.ToString());
        MachineStruct struct_machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21006, operation_lv, slot_lv);
        MachineInfo machineinfo = new MachineInfo(struct_machine);

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21006_Machine");
        GameObject food_obj = Instantiate(obj) as GameObject;

        m_FoodTruckFry = food_obj.AddComponent<FoodTruckFry>();
        m_FoodTruckFry.InitFoodTruckFry(machineinfo);

        // One fryer table is created per machine slot, so SECOND-table indexes run from 0 to
        // SlotCount - 1.
        CreateFoodTruckFryTable(struct_machine.SlotCount);
    }

    private void CreateSakeWine()
    {
        int operation_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_21007.ToString());
        int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_21007.ToString());
        MachineStruct struct_machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21007, operation_lv, slot_lv);

        GameObject load_obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21007_Machine");
        // One sake machine object is made per slot from a single loaded prefab, each with its own
        // MachineInfo and its slot index.
        for (int i = 0; i < struct_machine.SlotCount; i++)
        {
            MachineInfo machineinfo = new MachineInfo(struct_machine);

            GameObject sake_obj = Instantiate(load_obj) as GameObject;

            SakeWine sake_wine = sake_obj.AddComponent<SakeWine>();
            sake_wine.InitSakeWine(machineinfo, i);

            m_SakeWineList.Add(sake_wine);
        }
    }

    private void CreateRamuneSoda(bool open)
    {
        // Level lookup and machine setup run inside try.
        try
        {
            int operation_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_21008.ToString());
            int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_21008.ToString());
            MachineStruct struct_machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21008, operation_lv, slot_lv);
            MachineInfo machineinfo = new MachineInfo(struct_machine);

            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21008_Machine");
            GameObject ramune_obj = Instantiate(obj) as GameObject;

            m_RamuneSoda = ramune_obj.AddComponent<RamuneSoda>();
            m_RamuneSoda.InitRamuneSoda(machineinfo, open);
        }
        catch
        {
            // On any exception, another instance is created and set up with the parameterless
            // InitRamuneSoda, and m_RamuneSoda refers to that instance.
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21008_Machine");
            GameObject ramune_obj = Instantiate(obj) as GameObject;

            m_RamuneSoda = ramune_obj.AddComponent<RamuneSoda>();
            m_RamuneSoda.InitRamuneSoda();
        }
    }

    // オブジェクトをタッチした時の処理 //
    private bool CollisionObject(GameObject obj)
    {
        // UIの場合 //
        if (obj.name.Contains("UI_"))
        {
            // Strips the prefix. Example: "UI_B_21001" becomes "B_21001".
            string name = obj.name.Replace("UI_", string.Empty);

            // タッチしたUIがタッチ不可能だった場合 //
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
            {
                // A UI element the tutorial does not allow pressing does nothing here.
                return false;
            }

            // どこでタッチするかで処理を分ける //
            switch (name)
            {
            // Both bowl ids place a bowl on the first free main table. The name has no "S_", so
            // the method then returns false and Update still forwards the click.
            case "B_21001":
                CreateBowl(name, TABLE_TYPE.FIRST);
                break;

            case "B_21002":
                CreateBowl(name, TABLE_TYPE.FIRST);
                break;
            }

            // ソース //
            if (name.Contains("S_"))
            {
                // Example: "UI_S_21007" parses to StuffItems.S_21007. Enum.Parse throws if the
                // stripped name is not a StuffItems member.
                StuffItems stuff_item = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);

                // ソース生成 //
                GameObject load_obj = CreateSauce(GameExtern.InputSutff(stuff_item));
                // The new sauce starts under the pointer and is selected, so the drag continues
                // with it.
                load_obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(load_obj);
                return true;
            }
        }
        else
        {
            // ボール、材料の場合 //
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                // Scene objects whose names contain "B_" or "S_" are picked up directly, including
                // appetizer bowls named "B_ITEM".
                SelectObject(obj);
                return true;
            }
        }

        return false;
    }

    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // GetEmptyTableIndex also marks the slot it returns as occupied. When it returns -1, every
        // table of this type is full and no bowl or sound is created.
        int index = -1;

        // 設置場所を確認 //
        index = GetEmptyTableIndex(type);
        if (index == -1)
        {
            return;
        }

        // ボール生成 //
        GameObject load_obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowl_obj = Instantiate(load_obj) as GameObject;
        MyAssetBundle.ChangeShader(bowl_obj);

        Bowl bowl_script = bowl_obj.AddComponent<Bowl>();
        ShakeBowl shake = bowl_obj.AddComponent<ShakeBowl>();

        // Position and scale come from the reserved slot, and the type and index are stored so
        // SetEmptyTable can free the slot later.
        bowl_script.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);
        m_BowlList.Add(bowl_script);

        // スプライト取得 //
        tk2dSprite[] spr = bowl_obj.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite v in spr)
        {
            // Child sprites whose names contain the id get the id plus the bowl level. Example:
            // B_21001 at level 2 uses "B_21001_2".
            if (v.name.Contains(id))
            {
                string spr_name = id + "_" + bowl_script.m_Lv;
                v.SetSprite(spr_name);
            }
        }

        // 生成時効果音 //
        switch (id)
        {
            // Each bowl type has its own creation sound; other ids play nothing.
            case "B_21001":
                Sound.Play(SND.JAPAN_STREET_DISH_1_100_SND);
                break;

            case "B_21002":
                Sound.Play(SND.JAPAN_STREET_DISH_2_80_SND);
                break;
        }
    }

    public void AddBowlList(Bowl bowl)
    {
        // Registers a bowl without reserving a table slot; AddAppetizer uses it for appetizer
        // bowls.
        m_BowlList.Add(bowl);
    }

    // ボールを削除する //
    public void DeleteBowl(Bowl bowl)
    {
        // ボウルが追加ボウルだったら追加ボールから削除する //
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            // Reverse lookup from GameObject to its appetizer key, so the freed spot can be reused
            // by AddAppetizer.
            int key = 0;
            foreach (KeyValuePair<int, GameObject> dic in m_AppetizerDic)
            {
                if (dic.Value == bowl.gameObject)
                {
                    key = dic.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(key);
        }

        // Table slots are not freed here, so a bowl that holds a slot needs a separate
        // SetEmptyTable call.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    // テーブルの生成 //
    private void CreateMainTable()
    {
        // Four fixed slot positions: indexes 0 and 1 sit near y -232, and indexes 2 and 3 sit near
        // y -123.
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(-62.19749f, -231.8159f, -150.0f));
        pos.Add(new Vector3(146.3044f, -232.557f, -150.0f));
        pos.Add(new Vector3(-44.89712f, -123.6166f, -145.0f));
        pos.Add(new Vector3(133.706f, -123.6166f, -145.0f));

        int lv = m_Model.GetItemData().GetSlotLv(TableItems.T_21001.ToString());
        TableStruct table_struct = JsonParse.Instance.GetItemInfo(TableItems.T_21001, lv);

        // The table count comes from the slot level's data. Each slot i loads its own prefab
        // "T_21001_(i+1)", and its list index becomes the bowl table id.
        for (int i = 0; i < table_struct.Slot; i++)
        {
            GameObject load_obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_21001_" + (i+1));
            GameObject table_obj = Instantiate(load_obj) as GameObject;
            MyAssetBundle.ChangeShader(table_obj);

            Tables table_script = table_obj.AddComponent<Tables>();
            table_script.InitTables(TableItems.T_21001, pos[i],
                new Vector3(1.0f, 1.0f, 1.0f));

            m_MainTable.Add(table_script);
        }
    }

    // テーブルの生成 //
    private void CreateFoodTruckFryTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(787.1044f, -257.4178f, -150.0f));
        pos.Add(new Vector3(702.9485f, -150.9855f, -145.0f));

        for (int i = 0; i < slot; i++)
        {
            // Fryer slots are plain empty GameObjects carrying Tables at fixed positions, with no
            // prefab and no sprite.
            GameObject table_obj = new GameObject();
            Tables table_script = table_obj.AddComponent<Tables>();
            table_script.InitTables(TableItems.T_0000, pos[i], new Vector3(1.0f, 1.0f, 1.0f));

            m_FryedTable.Add(table_script);
        }
    }

    // ボールが設置した場所をfalseにする //
    public void SetEmptyTable(Bowl bowl)
    {
        // Frees the slot recorded in the bowl; this is the counterpart to GetEmptyTableIndex.
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_MainTable[bowl.m_TableID].Empty = true;
                break;

            case TABLE_TYPE.SECOND:
                m_FryedTable[bowl.m_TableID].Empty = true;
                break;
        }
    }

    // 一番最初の空のテーブルのIDを取得 //
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tblist = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                tblist = m_MainTable;
                break;

            case TABLE_TYPE.SECOND:
                tblist = m_FryedTable;
                break;
        }

        // First fit with reservation. Example: Empty flags [false, true, true] return 1 and leave
        // [false, false, true].
        for (int i = 0; i < tblist.Count; i++)
        {
            if (tblist[i].Empty)
            {
                tblist[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    // 調理器具の座標を取得 //
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        // Bowls sit above their slot: 10 units up on main tables, 2 on fryer tables, and one unit
        // lower in z. Example: a table at (146.3, -232.6, -150) gives (146.3, -222.6, -151).
        Vector3 pos = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                pos = m_MainTable[idx].GetObjPos();
                pos.y += 10.0f;
                break;

            case TABLE_TYPE.SECOND:
                pos = m_FryedTable[idx].GetObjPos();
                pos.y += 2.0f;
                break;
        }

        pos.z -= 1.0f;

        return pos;
    }

    // 調理器具の大きさを取得 //
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 scale = Vector3.zero;

        switch (type)
        {
            case TABLE_TYPE.FIRST:
                // Main slots 0 and 1 use full scale, while slots 2 and 3, at the higher y
                // positions, are shrunk to 0.9 in x and y.
                if (idx < 2)
                {
                    scale = new Vector3(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    scale = new Vector3(0.9f, 0.9f, 1.0f);
                }

                break;

            case TABLE_TYPE.SECOND:
                // Fryer bowls take the fryer table object's own scale; an unhandled type returns
                // Vector3.zero.
                scale = m_FryedTable[idx].GetObjScale();
                break;
        }

        return scale;
    }
    #endregion PrivateMethods
}
