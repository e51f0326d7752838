/*
 * Builds and runs one Mexican-shop stage. InitMexicanShop loads the hall, interior, machines,
 * tables and optional appetizers for the current area and stage, using unlock data from JsonParse
 * and level data from the player's item data, then starts the music and schedules the opening.
 * Each frame, Update reads the touch state. A press picks up a draggable object, spawns a bowl or
 * ingredient from a UI button, or clicks a machine. A release tests the held object against
 * customers, bowls, the taco pan and the trash, then drops it. Each table list is a set of slots
 * that bowls reserve through GetEmptyTableIndex and free through SetEmptyTable or
 * EmptyPotatoTable, and each bowl stores its table type and index so the right list can be found
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage controller on top of GameManager, which supplies the state flags, touch flags and
/// selection used in Update.
/// </summary>
public class MexicanShop : GameManager
{
    /// <summary>
    /// Number of taco table prefabs CreateTacoTable always spawns; its table_pos array holds
    /// exactly this many entries, so raising this value needs more positions.
    /// </summary>
    private const int MAX_TACO_SLOT = 6;

    /// <summary>
    /// World positions of the two appetizer slots; the index matches the key used in
    /// m_AppetizerDic.
    /// </summary>
    private Vector3[] m_AppetizerPos = new Vector3[2] { new Vector3(671, -509, -90), new Vector3(715, -522, -100) };
    /// <summary>
    /// Every bowl that drop checks and FindNearObject look at, including appetizer bowls;
    /// DeleteBowl removes entries.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Slot lists per table type: a bowl's m_TableID indexes the list picked by its m_TableType
    /// (FIRST taco, SECOND nacho, THIRD potato).
    /// </summary>
    private List<Tables> m_TacoTable = new List<Tables>();
    private List<Tables> m_NachoTable = new List<Tables>();
    private List<Tables> m_PotatoTable = new List<Tables>();
    private List<MexicanMixer> m_MexicanMixerList = new List<MexicanMixer>();
    /// <summary>
    /// Appetizer slot index (0 or 1) mapped to its object; only AddAppetizer adds keys, so a Count
    /// below 2 means one of those two keys is free.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Null until the matching Create method runs; Update null-checks each one before comparing it
    /// with a hit.
    /// </summary>
    private NachoBox m_NachoBox;
    private PotatoFry m_PotatoFry;
    private BeerFrige m_BeerFrige;

    /// <summary>
    /// Handle returned by Sound.Play for the background music; null until the music is started.
    /// </summary>
    private Sound m_MexicanBgm = null;

    //-------------------------------------------------------

    void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    //-------------------------------------------------------

    void Update()
    {
        // The middle mouse button calls the cheat hook before the state checks, so it also fires
        // while paused or after game over.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }

        // Input, dragging and score decay run only while a round is active and not paused.
        if (m_bGameOver == true || m_bTimeOver == true ||
            m_bPlayGame == false || m_bPause == true)
        {
            return;
        }

        CheckTouch();

        // 버튼 눌렀을 때 처리
        if (m_bDown == true && m_SelectObj == null)
        {
            // A ray with zero direction works as a point test: it returns the collider under the
            // cursor's world position, if there is one.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

            if (hit.collider != null)
            {
                // Machines are clicked only when CollisionObject neither picked nor spawned
                // anything. A bowl button that creates a bowl also returns false, but no machine
                // matches a UI button.
                if (CollisionObject(hit.collider.gameObject) == false)   // 객체 선택
                {
                    if (m_NachoBox != null && hit.collider.gameObject == m_NachoBox.gameObject)
                    {
                        m_NachoBox.ClickNachoBoxMachine();
                    }

                    if (m_PotatoFry != null && hit.collider.gameObject == m_PotatoFry.gameObject)
                    {
                        m_PotatoFry.ClickPotatoFry();
                    }

                    if (m_BeerFrige != null && hit.collider.gameObject == m_BeerFrige.gameObject)
                    {
                        m_BeerFrige.ClickBeerFrige();
                    }
                }
            }
            else
            {
                // On empty space the bowl list is searched instead.
                FindNearObject(m_BowlList);
            }
        }

        // 버튼 땠을 때 처리
        if (m_bUp == true)
        {
            // A release with nothing held does nothing except the score update.
            if (m_SelectObj)
            {
                // 튜토리얼 중 버튼을 맞지 않게 놓았을 때
                if (m_CollisionObj != null)
                {
                    // During the tutorial, a release on the wrong target drops the object and ends
                    // the frame early, skipping every drop check and the score decay.
                    if (TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, false) == false)
                    {
                        RemoveSelectObj();
                        return;
                    }
                }

                // Drop targets are tested in a fixed order: customers, bowls, taco pan, trash. The
                // held object is removed only after all four checks.
                CustomerManager.Instance.CheckCollisionCustomer();
                // A sound plays only when the bowl check returns an item other than None.
                StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
                if (stuff_item != StuffItems.None)
                {
                    CollisonBowlSound(stuff_item);
                }
                TacoPanManager.Instance.CheckCollisionTacoPan();
                CheckCollisionTrash();
                RemoveSelectObj();
            }
        }
        else
        {
            // Runs on every frame without a release, including the frame of the press, so the held
            // object follows the cursor.
            MoveSelectObj();
        }

        // Runs on every active frame.
        UpdateReduceMasterScore();
    }

    //-------------------------------------------------------

    private void CollisonBowlSound(StuffItems stuff_item)
    {
        // Items not listed here play no sound. Example: dropping S_8010 plays TACO_TOPPING_2_SND.
        switch (stuff_item)
        {
            // 토핑
            case StuffItems.S_8002: // 옥수숫가루
            case StuffItems.S_8005: // 라임
            case StuffItems.S_8008: // 분홍
                Sound.Play(SND.TACO_TOPPING_1_SND);
                break;

            case StuffItems.S_8009: // 노랑
            case StuffItems.S_8010: // 주황
                Sound.Play(SND.TACO_TOPPING_2_SND);
                break;

            case StuffItems.S_8011: // 올리브
            case StuffItems.S_8012: // 초록
            case StuffItems.S_8013: // 빨강
                Sound.Play(SND.TACO_TOPPING_3_SND);
                break;

            case StuffItems.S_8015: // 치즈
                Sound.Play(SND.TACO_NACHO_SND);
                break;

            // 사이드
            case StuffItems.S_8016: // 사워크림
            case StuffItems.S_8017: // 과카몰리
                Sound.Play(SND.TACO_NACHO_SIDE_SND);
                break;

            case StuffItems.S_8020: // 맥주
                Sound.Play(SND.TACO_BEER_OPEN_SND);
                break;

            case StuffItems.S_8021: // 레몬
                Sound.Play(SND.TACO_LIME_SND);
                break;
        }
    }

    //-------------------------------------------------------

    public void PauseGame()
    {
    }

    //-------------------------------------------------------

    public void ResumeGame()
    {
    }

    //-------------------------------------------------------

    public void PauseSound(SOUND_TYPE type)
    {
        // Only background music is handled; other sound types are ignored.
        if (type == SOUND_TYPE.BGM)
        {
            if (m_MexicanBgm)
            {
                m_MexicanBgm.Pause();
            }
        }
        else
        {

        }
    }

    //-------------------------------------------------------

    public void ResumeSound(SOUND_TYPE type)
    {
        // Resumes the existing music handle. When none is held, it starts TACO_BGM_SND the same
        // way InitMexicanShop does.
        if (type == SOUND_TYPE.BGM)
        {
            if (m_MexicanBgm)
            {
                m_MexicanBgm.Resume();
            }
            else
            {
                m_MexicanBgm = Sound.Play(SND.TACO_BGM_SND, true);
            }
        }
        else
        {

        }
    }

    //-------------------------------------------------------

    public void InitMexicanShop()
    {
        // Setup runs in a fixed order. LoadMachine builds the nacho and potato tables while
        // creating their machines; taco tables come afterwards from CreateTacoTable.
        LoadOpen();
        InitGame();
        AreaItems area = GameExtern.Instance.AreaItem;
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        CreateTacoTable();

        CreateAppetizer();

        m_MexicanBgm = Sound.Play(SND.TACO_BGM_SND, true);

        // Invoke finds OpenAnimation by name after one second, so renaming that method breaks the
        // call without a compile error.
        Invoke("OpenAnimation", 1.0f);       
    }

    //-------------------------------------------------------

    // 애피타이저 아이템 효과
    private void CreateAppetizer()
    {
        // Either item id turns on the effect, and then two appetizers are added, filling both
        // slots.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0023) == true ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0023) == true)
        {
            for (int i = 0; i < 2; i++)
            {
                AddAppetizer();
            }
        }
    }

    /// <summary>
    /// Number of occupied appetizer slots, from 0 to 2.
    /// </summary>
    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    /// <summary>
    /// Points the theme's bezier end at the first free appetizer slot. Example: slot 0 taken and
    /// slot 1 free gives m_AppetizerPos[1] (715, -522, -100). If both slots are taken, pos stays 0.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int pos = 0;
        for (int i = 0; i < 2; i++)
        {
            if (m_AppetizerDic.ContainsKey(i) == false)
            {
                pos = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[pos]);
    }

    public void AddAppetizer()
    {
        // At most two appetizers; further calls do nothing.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject obj = GameObject.Instantiate(prefab);
            MyAssetBundle.ChangeShader(obj);

            // First free key among 0 and 1; the Count check above guarantees one exists.
            int pos = 0;
            for (int i = 0; i < 2; i++)
            {
                if (m_AppetizerDic.ContainsKey(i) == false)
                {
                    pos = i;
                    break;
                }
            }

            // Appetizer bowls use the position-only InitBowl and get no table slot and no
            // ShakeBowl, unlike bowls from CreateBowl.
            Bowl bowl = obj.AddComponent<Bowl>();
            bowl.InitBowl(m_AppetizerPos[pos], Vector3.one);
            AddBowlList(bowl);

            m_AppetizerDic.Add(pos, obj);
        }
    }
    
    //-------------------------------------------------------

    private void LoadHallBg(AreaItems area)
    {
        // Unlock checks use the current stage as the level.
        int level = GameExtern.Instance.GetStage();
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "MexicanShopHall");
        GameObject mexican_shop_hall = GameObject.Instantiate(prefab);
        MyAssetBundle.ChangeShader(mexican_shop_hall);
        CreateTrash();

        LoadSauceUI(area, level, BowlItems.B_8001, false);
        LoadSauceUI(area, level, BowlItems.B_8004, false);
        LoadSauceUI(area, level, StuffItems.S_8001, false);
        LoadSauceUI(area, level, StuffItems.S_8004, false);
        LoadSauceUI(area, level, StuffItems.S_8009, false);
        LoadSauceUI(area, level, StuffItems.S_8010, false);
        LoadSauceUI(area, level, StuffItems.S_8011, false);
        LoadSauceUI(area, level, StuffItems.S_8012, false);
        // Each cover is placed right after its own sauce UI; CreateStuffCover decides whether it
        // is shown.
        CreateStuffCover(StuffItems.S_8012);
        LoadSauceUI(area, level, StuffItems.S_8013, false);
        CreateStuffCover(StuffItems.S_8013);      
        LoadSauceUI(area, level, StuffItems.S_8016, false);
        LoadSauceUI(area, level, StuffItems.S_8017, false);
        LoadSauceUI(area, level, StuffItems.S_8021, false);
        // The fridge is always created; the S_8020 unlock only decides whether it starts open.
        CreateBeerFrige(JsonParse.Instance.IsEnableItem(area, level, StuffItems.S_8020));
    }

    private void CreateStuffCover(StuffItems item)
    {
        int level = GameExtern.Instance.GetStage();
        bool isOn = JsonParse.Instance.IsEnableItem(GameExtern.Instance.AreaItem, level, item);

        // A cover is instantiated only when the item is not enabled for this area and stage. Only
        // S_8012 and S_8013 have a cover prefab, so callers must pass one of those two.
        if (isOn == false)
        {
            GameObject book = null;
            switch (item)
            {
                case StuffItems.S_8012:
                    book = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ToppingCover_1");
                    break;
                case StuffItems.S_8013:
                    book = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ToppingCover_2");
                    break;
            }
           
            GameObject.Instantiate(book);
        }           
    }

    //-------------------------------------------------------

    private void LoadInterior(AreaItems area)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "MexicanShopInterior");
        GameObject interior = GameObject.Instantiate(prefab);
        MyAssetBundle.ChangeShader(interior);

        tk2dSprite[] tk2dSpriteArray = interior.GetComponentsInChildren<tk2dSprite>();
        Dictionary<string, int> itemLevelMap = new Dictionary<string, int>();
        // Each decoration level comes from a different item-data getter: playtime for 8001 and
        // 8004, wait time for 8002 and 8005, bonus for 8003 and 8006.
        itemLevelMap.Add("I_8001", m_Model.GetItemData().GetPlaytimeLv("I_8001"));
        itemLevelMap.Add("I_8002", m_Model.GetItemData().GetWaittimeLv("I_8002"));
        itemLevelMap.Add("I_8003", m_Model.GetItemData().GetBonusLv("I_8003"));
        itemLevelMap.Add("I_8004", m_Model.GetItemData().GetPlaytimeLv("I_8004"));
        itemLevelMap.Add("I_8005", m_Model.GetItemData().GetWaittimeLv("I_8005"));
        itemLevelMap.Add("I_8006", m_Model.GetItemData().GetBonusLv("I_8006"));

        // Child sprites are matched by exact name and switched to "<item>_<level>". Example: an
        // I_8001 playtime level of 2 sets Cactus to I_8001_2. Children with other names keep their
        // prefab sprite.
        foreach (tk2dSprite sprite in tk2dSpriteArray)
        {
            if (sprite.name.Equals("Cactus"))
            {
                sprite.SetSprite("I_8001_" + itemLevelMap["I_8001"]);
            }

            if (sprite.name.Equals("Table"))
            {
                sprite.SetSprite("I_8002_" + itemLevelMap["I_8002"]);
            }

            if (sprite.name.Equals("Gita"))
            {
                sprite.SetSprite("I_8003_" + itemLevelMap["I_8003"]);
            }

            if (sprite.name.Equals("WallDecoration"))
            {
                sprite.SetSprite("I_8004_" + itemLevelMap["I_8004"]);
            }

            if (sprite.name.Equals("WallPainting"))
            {
                sprite.SetSprite("I_8005_" + itemLevelMap["I_8005"]);
            }

            if (sprite.name.Equals("Light"))
            {
                sprite.SetSprite("I_8006_" + itemLevelMap["I_8006"]);
            }
        }
    }

    //-------------------------------------------------------

    private void CreateBeerFrige(bool open)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_S_8020");
        GameObject obj = GameObject.Instantiate(prefab);

        m_BeerFrige = obj.AddComponent<BeerFrige>();
        m_BeerFrige.InitBeerFrige(open);
    }

    //-------------------------------------------------------

    private void LoadMachine(AreaItems area)
    {
        // The stage serves as the unlock level, as in LoadHallBg.
        int level = GameExtern.Instance.GetStage();
        TacoPanManager.Instance.InitTacoPanManager();
        // The nacho box is always placed; the M_8003 unlock only chooses between its full and
        // locked setup.
        CreateNachoBox(JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_8003));

        // Without M_8002 there is no potato fryer and m_PotatoTable stays empty, so THIRD bowls
        // never find a free slot.
        if (JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_8002))
        {
            CreatePotatoFry();
        }

        // Mixers exist only when M_8004 is unlocked.
        if (JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_8004) == true)
        {
            CreateMexicanMixer();
        }
    }

    //-------------------------------------------------------

    bool CollisionObject(GameObject obj)
    {
        // Scene objects are recognised by substrings of their names. Any name containing B_, S_ or
        // M_8001 is picked up directly and returns true.
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                SelectObject(obj);
                return true;
            }
            else if (obj.name.Contains("M_8001"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else  // UI 버튼 선택
        {
            // For UI buttons, the id is the name with UI_ removed. Example: UI_B_8004 gives
            // B_8004.
            string id = obj.name.Replace("UI_", string.Empty);

            // The tutorial can reject the press; returning false then lets Update try the
            // machines.
            if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
            {
                return false;
            }

            // Bowl buttons create a bowl on the matching table type. They then reach the final
            // return false, because their ids contain no S_.
            switch (id)
            {
                case "B_8001":
                    CreateBowl(id, TABLE_TYPE.FIRST);
                    break;
                case "B_8004":
                    CreateBowl(id, TABLE_TYPE.SECOND);
                    break;
                case "B_8005":
                    CreateBowl(id, TABLE_TYPE.THIRD);
                    break;
            }

            // Ingredient buttons spawn the item at the cursor and select it, so it is dragged at
            // once.
            if (id.Contains("S_"))
            {
                // Enum.Parse needs the id to match a StuffItems name exactly, or it throws
                // ArgumentException.
                StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), id);
                GameObject obj2 = CreateSauce(GameExtern.InputSutff(item));
                obj2.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                SelectObject(obj2);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same spawning as the S_ branch of CollisionObject, but without the tutorial check, and the
    /// new object is returned to the caller.
    /// </summary>
    public GameObject CreateStuffFromBeerFrige(string id)
    {
        StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), id);
        GameObject go = CreateSauce(GameExtern.InputSutff(item));
        go.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(go);
        
        return go;
    }
    
    //-------------------------------------------------------

    private void CreateNachoBox(bool open)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "NachoBox");
        GameObject go = GameObject.Instantiate(prefab);
        m_NachoBox = go.AddComponent<NachoBox>();

        // When unlocked, machine info is built from the stored operation and slot levels and the
        // nacho tables are created. When locked, no nacho tables exist, so SECOND bowls get no
        // slot.
        if (open)
        {
            int operationLevel = m_Model.GetItemData().GetOperationLv(MachineItems.M_8003.ToString());
            int slotLevel = m_Model.GetItemData().GetSlotLv(MachineItems.M_8003.ToString());
            MachineStruct tacoBoxInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_8003, operationLevel, slotLevel);
            MachineInfo machineNachoBoxInfo = new MachineInfo(tacoBoxInfo);
            m_NachoBox.InitNachoBox(machineNachoBoxInfo);
            CreateNachoTable();
        }
        else
        {
            m_NachoBox.InitNachoBox();
        }
    }

    //-------------------------------------------------------

    private void CreatePotatoFry()
    {
        // Machine stats come from JsonParse for the player's M_8002 operation and slot levels.
        int operationLevel = m_Model.GetItemData().GetOperationLv(MachineItems.M_8002.ToString());
        int slotLevel = m_Model.GetItemData().GetSlotLv(MachineItems.M_8002.ToString());
        MachineStruct potatoFryInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_8002, operationLevel, slotLevel);
        MachineInfo machinePotatoFryInfo = new MachineInfo(potatoFryInfo);
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PotatoFry");
        GameObject obj = GameObject.Instantiate(prefab);

        m_PotatoFry = obj.AddComponent<PotatoFry>();
        m_PotatoFry.InitPotatoFry(machinePotatoFryInfo);
        // The table count follows the machine's SlotCount, but CreatePotatoTable has only three
        // positions.
        CreatePotatoTable(potatoFryInfo.SlotCount);
    }
    
    //-------------------------------------------------------

    private void CreateMexicanMixer()
    {
        int operationLevel = m_Model.GetItemData().GetOperationLv(MachineItems.M_8004.ToString());
        int slotLevel = m_Model.GetItemData().GetSlotLv(MachineItems.M_8004.ToString());
        MachineStruct mixerInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_8004, operationLevel, slotLevel);       

        // One mixer per slot, each with its own MachineInfo and its slot index i.
        for (int i = 0; i < mixerInfo.SlotCount; i++)
        {
            MachineInfo machineInfo = new MachineInfo(mixerInfo);

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MexicanMixer");
            GameObject obj = GameObject.Instantiate(prefab);

            MexicanMixer mexicanMixer = obj.AddComponent<MexicanMixer>();
            mexicanMixer.InitMexicanMixer(machineInfo, i);
            m_MexicanMixerList.Add(mexicanMixer);
        }
    }
    
    //-------------------------------------------------------

    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // GetEmptyTableIndex also marks the slot as taken, so a successful call reserves it. A
        // result of -1 means the type is full or has no tables, and nothing is created.
        int index = -1;
        index = GetEmptyTableIndex(type);
        if (index == -1)
        {
            return;
        }

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject go = GameObject.Instantiate(prefab);
        MyAssetBundle.ChangeShader(go);

        Bowl bowl = go.AddComponent<Bowl>();
        go.AddComponent<ShakeBowl>();
        // The bowl stores its type and index for SetEmptyTable. It takes its table's position (one
        // z unit lower) and scale.
        bowl.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);
        m_BowlList.Add(bowl);

        // Child sprites whose names contain the id switch to "<id>_<level>". Example: B_8001 at
        // m_Lv 3 uses B_8001_3.
        tk2dSprite[] tk2dSpriteArray = go.GetComponentsInChildren<tk2dSprite>();

        foreach (tk2dSprite sprite in tk2dSpriteArray)
        {
            if (sprite.name.Contains(id))
            {
                string sprite_id = id + "_" + bowl.m_Lv;
                sprite.SetSprite(sprite_id);
            }
        }

        // B_8005 has no creation sound.
        switch (id)
        {
            case "B_8001":
                Sound.Play(SND.TACO_SHELL_SND);
                break;
            case "B_8004":
                Sound.Play(SND.TACO_NACHO_DISH_SND);
                break;
        }
    }

    //-------------------------------------------------------

    public void AddBowlList(Bowl bowl)
    {
        // Used by AddAppetizer, so appetizer bowls take part in the drop checks.
        m_BowlList.Add(bowl);
    }

    //-------------------------------------------------------

    public void DeleteBowl(Bowl bowl)
    {
        // An object named exactly B_ITEM frees the appetizer slot whose value is that object.
        if (bowl.gameObject.name.Equals("B_ITEM") == true)
        {                    
            int key = 0;
            foreach (KeyValuePair<int, GameObject> kv in m_AppetizerDic)
            {
                if (kv.Value == bowl.gameObject)
                {
                    key = kv.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(key);
        }

        // Destroy takes effect at the end of the frame. The table slot is not released here;
        // SetEmptyTable or EmptyPotatoTable does that.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }
    
    //-------------------------------------------------------

    public void CreateTacoTable()
    {
        Vector3[] table_pos = new Vector3[6] {
            new Vector3(-400.5501f, -208.1888f, -145), new Vector3(-248.3686f, -208.1888f, -144),
            new Vector3(-101.4527f, -208.3771f, -143), new Vector3(-376.6502f, -117, -142),
            new Vector3(-236.296f, -117, -141), new Vector3(-98.51996f, -117, -140)
        };

        // The number of usable taco tables comes from the T_8001 slot level.
        int level = m_Model.GetItemData().GetSlotLv(TableItems.T_8001.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_8001, level);

        for (int i = 0; i < MAX_TACO_SLOT; i++)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_8001_" + (i + 1));
            GameObject go = GameObject.Instantiate(prefab);
            MyAssetBundle.ChangeShader(go);

            // All six prefabs are spawned, but only the first info.Slot become Tables with their
            // mesh hidden; the rest stay as visible plain objects. Example: Slot 4 gives usable
            // tables 0 to 3, while T_8001_5 and T_8001_6 stay shown.
            if (i >= info.Slot)
            {
                continue;
            }

            go.GetComponent<MeshRenderer>().enabled = false;
            Tables table = go.AddComponent<Tables>();
            table.InitTables(TableItems.T_8001, table_pos[i], Vector3.one);
            m_TacoTable.Add(table);
        }
    }
    
    //-------------------------------------------------------

    public void CreateNachoTable()
    {
        // Only three positions exist, so an info.Slot above 3 would index past this array.
        Vector3[] table_pos = new Vector3[3] {
                        new Vector3(557.104f, -218.3002f, -145), new Vector3(496.4629f, -116.912f, -144),
                        new Vector3(442.834f, -28.40552f, -143)
                    };

        int level = m_Model.GetItemData().GetSlotLv(TableItems.T_8002.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_8002, level);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_8002");
            GameObject go = GameObject.Instantiate(prefab);
            MyAssetBundle.ChangeShader(go);
            Tables table = go.AddComponent<Tables>();
            // Each later table shrinks by 0.1, giving scales 1, 0.9 and 0.8.
            table.InitTables(TableItems.T_8002, table_pos[i], new Vector3(1 - (0.1f * i), 1 - (0.1f * i), 1));
            m_NachoTable.Add(table);
        }
    }

    //-------------------------------------------------------

    private void CreatePotatoTable(int slot)
    {
        // Three positions, so slot must be 3 or less.
        List<Vector3> table_pos = new List<Vector3>();
        table_pos.Add(new Vector3(381.0017f, -213.9444f, -150));
        table_pos.Add(new Vector3(340, -115, -145));
        table_pos.Add(new Vector3(304, -28, -140));

        for (int i = 0; i < slot; i++)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_8008");
            GameObject go = GameObject.Instantiate(prefab);
            MyAssetBundle.ChangeShader(go);
            Tables table = go.AddComponent<Tables>();

            // Example: i = 2 gives a scale of 0.8.
            float scale = 1 - (i * 0.1f);
            table.InitTables(TableItems.T_0000, table_pos[i], new Vector3(scale, scale, 1));
            m_PotatoTable.Add(table);
        }
    }
    
    //-------------------------------------------------------

    public void EmptyPotatoTable(int id)
    {
        // Frees potato slot id directly by its index, without needing a bowl.
        m_PotatoTable[id].Empty = true;
    }

    //-------------------------------------------------------

    public void SetEmptyTable(Bowl bowl)
    {
        // Frees the slot the bowl reserved, found through the type and index set by CreateBowl.
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_TacoTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.SECOND:
                m_NachoTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.THIRD:
                m_PotatoTable[bowl.m_TableID].Empty = true;
                break;
        }
    }
    
    //-------------------------------------------------------

    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        // Any type other than these three leaves table null, and the loop below throws.
        List<Tables> table = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                table = m_TacoTable;
                break;
            case TABLE_TYPE.SECOND:
                table = m_NachoTable;
                break;
            case TABLE_TYPE.THIRD:
                table = m_PotatoTable;
                break;
        }

        // The first free slot wins and is marked occupied before returning. The caller holds it
        // until SetEmptyTable or EmptyPotatoTable clears it.
        for (int i = 0; i < table.Count; i++)
        {
            if (table[i].Empty == true)
            {
                table[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    //-------------------------------------------------------

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 pos = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                pos = m_TacoTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.SECOND:
                pos = m_NachoTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.THIRD:
                pos = m_PotatoTable[idx].GetObjPos();
                break;
        }
        // Bowls sit one z unit below their table's z. Example: a table at z -145 gives -146.
        pos.z = pos.z - 1;

        return pos;
    }

    //-------------------------------------------------------

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // Unknown types return a zero scale.
        Vector3 scale = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                scale = m_TacoTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.SECOND:
                scale = m_NachoTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.THIRD:
                scale = m_PotatoTable[idx].GetObjScale();
                break;
        }

        return scale;
    }
}
