/*
 * Runs the Korean shop stage on top of GameManager. InitKoreanShop builds the hall, interior,
 * machines, bibimbap tables, appetizers and background music, then schedules the opening
 * animation. Each unpaused frame, Update handles three pointer phases. On press it picks up or
 * creates an object, or triggers a spine UI or the cauldron. While held, the selected object
 * follows the pointer. On release it passes the selection through the customer, bowl, pan, juice,
 * brazier and trash checks and then clears it. Tables live in two lists whose Empty flags are
 * claimed by GetEmptyTableIndex and released by SetEmptyTable, and a bowl's table index is kept in
 * its m_TableID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class KoreanShop : GameManager
{
    /// <summary>
    /// Created only when LoadMachine finds M_10001 enabled for the area and stage, so it stays null
    /// otherwise and Update checks for that.
    /// </summary>
    Cauldron m_Cauldron;
    /// <summary>
    /// Handle to the looping background track; PauseSound and ResumeSound act on it, and
    /// ResumeSound starts a fresh loop if it is unset.
    /// </summary>
    Sound m_KoreanBgm;

    /// <summary>
    /// Two appetizer slots, indexed by the keys of m_AppetizerDic (slot 0 and slot 1).
    /// </summary>
    Vector3[] m_AppetizerPos =
    {
        new Vector3(769.0f, -475.0f, -170.0f),
        new Vector3(717.0f, -404.0f, -160.0f),
    };

    /// <summary>
    /// Every bowl in play, appetizer bowls included; release checks and the empty-press search scan
    /// it, and DeleteBowl removes entries.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Bibimbap table slots (TABLE_TYPE.FIRST); a bowl's m_TableID indexes this list.
    /// </summary>
    List<Tables> m_BibimbapTable = new List<Tables>();
    /// <summary>
    /// Tteoggalbi table slots (TABLE_TYPE.SECOND), filled only if T_10002 is enabled.
    /// </summary>
    List<Tables> m_TteoggalbiTable = new List<Tables>();
    List<KoreanSpineUI> m_SpineUIList = new List<KoreanSpineUI>();
    List<KoreanJuice> m_Juice = new List<KoreanJuice>();
    /// <summary>
    /// Maps an appetizer slot index (0 or 1) to its instantiated object; AddAppetizer keeps it to
    /// at most two entries.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    void Start()
    {
        // web gl 에서 HTML 팝업이 수시로 오기 때문에 Off 해놓음.
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    void Update()
    {
        // The middle-button cheat sits before the state guard, so it fires even when the game is
        // paused or over.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }

        // While over, paused or not started, nothing below runs, including the master score
        // reduction.
        if (m_bGameOver == true || m_bTimeOver == true || m_bPlayGame == false || m_bPause == true)
        {
            return;
        }

        // CheckTouch runs first because the press, drag and release branches below read m_bDown
        // and m_bUp.
        CheckTouch();

        // A raycast with a zero direction returns the 2D collider lying under the pointer's world
        // point.
        if (m_bDown == true && m_SelectObj == null)
        {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hitInfo = Physics2D.Raycast(worldPoint, Vector2.zero);
            if (hitInfo.collider != null)
            {
                // CollisionObject returns true once it has selected something; only otherwise are
                // spine UIs and the cauldron tried, and the loop has no break, so every matching
                // UI is clicked.
                if (CollisionObject(hitInfo.collider.gameObject) == false)
                {
                    if (m_SpineUIList != null)
                    {
                        for (int i = 0; i < m_SpineUIList.Count; ++i)
                        {
                            if (hitInfo.collider.gameObject == m_SpineUIList[i].gameObject)
                            {
                                m_SpineUIList[i].ClickKoreanSpineUI();
                            }
                        }
                    }
                    if (m_Cauldron != null && hitInfo.collider.gameObject == m_Cauldron.gameObject)
                    {
                        m_Cauldron.ClickCauldronMachine();
                    }                    
                }
            }
            else
            {
                // A press on empty space calls FindNearObject over the bowl list.
                FindNearObject(m_BowlList, string.Empty);
            }
        }

        if (Input.GetMouseButton(0) == true && m_SelectObj != null)
        {
            // The object follows the pointer 50 units higher in world y and keeps its own z. For
            // example, a pointer at (100, 200) puts the object at (100, 250, z).
            Vector3 screenpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            screenpos.y += 50f;
            screenpos.z = m_SelectObj.transform.position.z;
            m_SelectObj.transform.position = screenpos;
        }

        if (m_bUp == true && m_SelectObj)
        {
            // Tutorial gate: if the release target is refused, the selection is dropped and the
            // frame ends before any collision check or score update.
            if (m_CollisionObj && TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, false) == false)
            {
                RemoveSelectObj();
                return;
            }

            CustomerManager.Instance.CheckCollisionCustomer();           
            // Returns the stuff item that landed in a bowl, or None, which decides the sound
            // below.
            StuffItems stuff = CheckCollisionBowl(m_BowlList);
            KoreanPanManager.Instance.CheckCollisionKoreanPan();
            CheckCollisionKoreanJuice();
            BrazierManager.Instance.CheckCollisionBrizier();

            if (stuff != StuffItems.None)
            {
                CollisonBowlSound(stuff);
            }

            // Trash is checked after the other receivers, and RemoveSelectObj comes last so every
            // check still sees the selected object.
            CheckCollisionTrash();
            RemoveSelectObj();
        }

        UpdateReduceMasterScore();
    }

    /// <summary>
    /// Picks a sound by stuff category; stuff not listed here, such as S_10010, plays nothing.
    /// </summary>
    void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
        case StuffItems.S_10009: Sound.Play(SND.KOREAN_PEPPPER_SND, false, false); break;        
        case StuffItems.S_10011:        
        case StuffItems.S_10014:
        case StuffItems.S_10017:
        case StuffItems.S_10020: Sound.Play(SND.KOREAN_MAIN_SND, false, false); break;
        case StuffItems.S_10003:
        case StuffItems.S_10004:
        case StuffItems.S_10005:
        case StuffItems.S_10006:
        case StuffItems.S_10007:
        case StuffItems.S_10008: Sound.Play(SND.KOREAN_SIDE_1_SND, false, false); break;
        case StuffItems.S_10022:
        case StuffItems.S_10023: Sound.Play(SND.KOREAN_SIDE_2_SND, false, false); break;
        }
    }

    public override void PauseGame()
    {
       
    }

    public override void ResumeGame()
    {
       
    }

    /// <summary>
    /// Only the BGM type is handled; other sound types are ignored.
    /// </summary>
    public override void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_KoreanBgm)
            {
                m_KoreanBgm.Pause();
            }
        }
    }

    /// <summary>
    /// Resumes the existing loop, or starts a new one when no handle was kept.
    /// </summary>
    public override void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_KoreanBgm)
            {
                m_KoreanBgm.Resume();
            }
            else
            {
                m_KoreanBgm = Sound.Play(SND.KOREAN_BGM_SND, true, false);
            }
        }
    }

    /// <summary>
    /// LoadOpen and InitGame run before any area content is built. The opening animation is invoked
    /// by method name after one second, so the string must match a method on this object.
    /// </summary>
    public void InitKoreanShop()
    {
        LoadOpen();
        InitGame();
        AreaItems current_area = GameExtern.Instance.AreaItem;
        LoadHallBg(current_area);
        LoadInterior(current_area);  
        LoadMachine(current_area);
        CreateBibimbapTable();
        CreateAppetizer();
        m_KoreanBgm = Sound.Play(SND.KOREAN_BGM_SND, true, false);

        Invoke("OpenAnimation", 1.0f);
    }

    /// <summary>
    /// Either variant of item 29 in the use list places both appetizers at start.
    /// </summary>
    void CreateAppetizer()
    {
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0029) ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0029))
        {
            for (int i = 0; i < 2; ++i)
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
    /// Uses the same first-free-slot rule as AddAppetizer so the flight target and the placed slot
    /// agree. With slot 0 taken and slot 1 free, the target is m_AppetizerPos[1]; with both taken,
    /// idx stays 0.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int idx = 0;
        for (int i = 0; i < 2; ++i)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                idx = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
    }

    /// <summary>
    /// Does nothing once two appetizers exist. The scale shrinks by 0.1 per slot, so slot 1 gets
    /// (0.9, 0.9, 1).
    /// </summary>
    public void AddAppetizer()
    {
        if (m_AppetizerDic.Count < 2)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject item = Instantiate(prefab);
            MyAssetBundle.ChangeShader(item);

            int idx = 0;
            for (int i = 0; i < 2; ++i)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    idx = i;
                    break;
                }
            }

            Bowl bowl = item.AddComponent<Bowl>();
            bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1.0f - (idx * 0.1f), 1.0f - (idx * 0.1f), 1.0f));
            // Registered in m_BowlList like table bowls, so release checks and DeleteBowl reach
            // it.
            AddBowlList(bowl);

            // The slot key lets DeleteBowl free this slot later.
            m_AppetizerDic.Add(idx, item);
        }
    }

    void LoadHallBg(AreaItems area)
    {
        // The stage number is used as the floor when deciding which sauce UIs are enabled.
        int floor = GameExtern.Instance.GetStage();

        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "KoreanShopHall");
        var hall = Instantiate(prefab);
        MyAssetBundle.ChangeShader(hall);

        CreateTrash();
        LoadSauceUI(area, floor, BowlItems.B_10002, false);
        LoadSauceUI(area, floor, StuffItems.S_10003, false);
        LoadSauceUI(area, floor, StuffItems.S_10004, false);
        LoadSauceUI(area, floor, StuffItems.S_10005, false);
        LoadSauceUI(area, floor, StuffItems.S_10006, false);
        LoadSauceUI(area, floor, StuffItems.S_10007, false);
        LoadSauceUI(area, floor, StuffItems.S_10008, false);
        LoadSauceUI(area, floor, StuffItems.S_10010, false);
        LoadSauceUI(area, floor, StuffItems.S_10013, false);
        LoadSauceUI(area, floor, StuffItems.S_10016, false);
        LoadSauceUI(area, floor, StuffItems.S_10019, false);
        LoadSauceUI(area, floor, StuffItems.S_10022, false);
        LoadSauceUI(area, floor, StuffItems.S_10023, false);

        // These three stuff items get spine UI buttons instead of sauce UIs.
        CreateKoreanSpineUI(StuffItems.S_10009);
        CreateKoreanSpineUI(StuffItems.S_10024);
        CreateKoreanSpineUI(StuffItems.S_10026);
    }

    /// <summary>
    /// Sets each interior prop's sprite from its upgrade level. For example, a Door with level 2
    /// shows "I_10001_2".
    /// </summary>
    void LoadInterior(AreaItems area)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "KoreanShopInterior");
        var interior = Instantiate(prefab);
        MyAssetBundle.ChangeShader(interior);

        // GetComponentsInChildren also returns a sprite on the root object.
        var interior_list = interior.GetComponentsInChildren<tk2dSprite>();

        // Door and Mask use playtime levels, Table and Water use waittime levels, and CeramicWare
        // and Light use bonus levels.
        Dictionary<string, int> itembox_level_dic = new Dictionary<string, int>();
        itembox_level_dic.Add("I_10001", m_Model.GetItemData().GetPlaytimeLv("I_10001"));
        itembox_level_dic.Add("I_10002", m_Model.GetItemData().GetWaittimeLv("I_10002"));
        itembox_level_dic.Add("I_10003", m_Model.GetItemData().GetBonusLv("I_10003"));
        itembox_level_dic.Add("I_10004", m_Model.GetItemData().GetPlaytimeLv("I_10004"));
        itembox_level_dic.Add("I_10005", m_Model.GetItemData().GetWaittimeLv("I_10005"));
        itembox_level_dic.Add("I_10006", m_Model.GetItemData().GetBonusLv("I_10006"));

        foreach (var item in interior_list)
        {
            if (item.name.Equals("Door"))
            {
				item.SetSprite("I_10001_" + itembox_level_dic["I_10001"]);
            }
            if (item.name.Equals("Table"))
            {
				item.SetSprite("I_10002_" + itembox_level_dic["I_10002"]);
            }
            if (item.name.Equals("CeramicWare"))
            {
				item.SetSprite("I_10003_" + itembox_level_dic["I_10003"]);
            }
            if (item.name.Equals("Mask"))
            {
				item.SetSprite("I_10004_" + itembox_level_dic["I_10004"]);
            }
            if (item.name.Equals("Water"))
            {
				item.SetSprite("I_10005_" + itembox_level_dic["I_10005"]);
            }
            if (item.name.Equals("Light"))
            {
				item.SetSprite("I_10006_" + itembox_level_dic["I_10006"]);
            }
        }
    }

    /// <summary>
    /// Each machine or table is created only when enabled for the current area and stage.
    /// </summary>
    void LoadMachine(AreaItems area)
    {        
        int floor = GameExtern.Instance.GetStage();

        if (JsonParse.Instance.IsEnableItem(area, floor, MachineItems.M_10001))
        {
            CreateCauldron();
        }

        if (JsonParse.Instance.IsEnableItem(area, floor, MachineItems.M_10002))
        {
            KoreanPanManager.Instance.InitKoreanPanManager();
        }

        if (JsonParse.Instance.IsEnableItem(area, floor, TableItems.T_10002))
        {
            CreateTteoggalbiTable();
        }

        if (JsonParse.Instance.IsEnableItem(area, floor, MachineItems.M_10003))
        {
            BrazierManager.Instance.Init();
        }

        if (JsonParse.Instance.IsEnableItem(area, floor, MachineItems.M_10004))
        {
            CreateKoreanJuice();
        }
    }

    /// <summary>
    /// Names without "UI_" that contain "B_", "S_" or "M_10002" are picked up. For "UI_" names the
    /// tutorial gate comes first. "UI_B_10002" builds a tteoggalbi bowl but returns false, so
    /// Update still tries spine UIs and the cauldron. A "UI_S_..." name creates stuff at the
    /// pointer and selects it.
    /// </summary>
    bool CollisionObject(GameObject obj)
    {
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_")==true || obj.name.Contains("S_") == true)
            {
                SelectObject(obj);
                return true;
            }

            // 소스 box 오브젝트 예외
            if (obj.name.Contains("M_10002") == true)
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            string str_item = obj.name.Replace("UI_", string.Empty);

            if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
            {
                return false;
            }

            switch (str_item)
            {
            // 접시 만들기
            case "B_10002":
                CreateBowl(str_item, TABLE_TYPE.SECOND);
                break;
            }

            // stuff 만들기
            if (str_item.Contains("S_") == true)
            {
                // Enum.Parse throws ArgumentException if the remaining name is not a StuffItems
                // member.
                StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), str_item);
                GameObject prefab = CreateSauce(GameExtern.InputSutff(item));
                prefab.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(prefab);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The prefab is always instantiated; the enable flag only goes to InitKoreanSpineUI.
    /// </summary>
    void CreateKoreanSpineUI(StuffItems stuff)
    {
        bool is_enable = false;
        AreaItems current_area = GameExtern.Instance.AreaItem;
        int floor = GameExtern.Instance.GetStage();        

        is_enable = JsonParse.Instance.IsEnableItem(current_area, floor, stuff);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff);
        GameObject obj = Instantiate(prefab);
        KoreanSpineUI spine_ui = obj.AddComponent<KoreanSpineUI>();
        spine_ui.InitKoreanSpineUI(stuff, is_enable);

        m_SpineUIList.Add(spine_ui);
    }

    /// <summary>
    /// Places the new stuff at the pointer without the 50-unit drag offset, which Update applies on
    /// the next held frame, and returns it already selected.
    /// </summary>
    public GameObject CreateStuffFromKoreanSpineUI(StuffItems item)
    {
        GameObject prefab = CreateSauce(GameExtern.InputSutff(item));
        prefab.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(prefab);
        return prefab;
    }

    /// <summary>
    /// Operation and slot levels are looked up by the machine ID string to pick the cauldron's
    /// stats.
    /// </summary>
    void CreateCauldron()
    {
        int operation_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_10001.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_10001.ToString());
        MachineStruct item_info = JsonParse.Instance.GetItemInfo(MachineItems.M_10001, operation_level, slot_level);
        MachineInfo info = new MachineInfo(item_info);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Cauldron");
        var obj = Instantiate(prefab);

        m_Cauldron = obj.AddComponent<Cauldron>();
        m_Cauldron.InitCauldron(info);
    }

    /// <summary>
    /// Creates one juice machine per slot. Each gets its own MachineInfo built from the same struct
    /// and its slot index.
    /// </summary>
    void CreateKoreanJuice()
    {
        int operation_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_10004.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_10004.ToString());
        MachineStruct item_info = JsonParse.Instance.GetItemInfo(MachineItems.M_10004, operation_level, slot_level);

        for (int i = 0; i < item_info.SlotCount; ++i)
        {
            MachineInfo info = new MachineInfo(item_info);
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanJuice");
            var obj = Instantiate(prefab);

            KoreanJuice koreanjuice = obj.AddComponent<KoreanJuice>();
            koreanjuice.InitKoreanJuice(i, info);
            m_Juice.Add(koreanjuice);
        }
    }

    /// <summary>
    /// Only the first juice machine matching the release target receives the selected object.
    /// </summary>
    void CheckCollisionKoreanJuice()
    {
        for (int i = 0; i < m_Juice.Count; ++i)
        {
            if (m_Juice[i].gameObject == m_CollisionObj)
            {
                m_Juice[i].Collision(m_SelectObj);
                break;
            }
        }
    }

    /// <summary>
    /// Claims a table slot before creating anything and returns with no bowl if the table is full.
    /// The matching child sprite becomes id plus level, for example "B_10002_3" at level 3.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int idx = -1;

        idx = GetEmptyTableIndex(type);
        if (idx == -1) { return; }

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowl = Instantiate(prefab);
        MyAssetBundle.ChangeShader(bowl);
        Bowl bowl_script = bowl.AddComponent<Bowl>();
        var shake = bowl.AddComponent<ShakeBowl>();
        bowl_script.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx), GoodsType.Combine);
        m_BowlList.Add(bowl_script);

        tk2dSprite[] bowls = bowl.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite item in bowls)
        {
            if (item.name.Contains(id))
            {
                string bowl_id = id + "_" + bowl_script.m_Lv;
                item.SetSprite(bowl_id);
            }
        }

        
        // Only B_10002 plays a dish sound here.
        switch(id)
        {
        case "B_10002": Sound.Play(SND.KOREAN_DISH_2_SND, false, false); break;
        }
    }

    /// <summary>
    /// Same as the other overload, but it adds an initial stuff item, reports false when no slot is
    /// free, and plays DISH_1 for any id.
    /// </summary>
    public bool CreateBowl(string id, TABLE_TYPE type, StuffInfo stuff)
    {
        int idx = -1;

        idx = GetEmptyTableIndex(type);
        if (idx == -1) { return false; }

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowl = Instantiate(prefab);
        MyAssetBundle.ChangeShader(bowl);
        Bowl bowl_script = bowl.AddComponent<Bowl>();
        
        var shake = bowl.AddComponent<ShakeBowl>();

        bowl_script.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx), GoodsType.Combine);
        bowl_script.AddStuff(stuff);
        m_BowlList.Add(bowl_script);

        tk2dSprite[] bowls = bowl.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite item in bowls)
        {
            if (item.name.Contains(id))
            {
                string bowl_id = id + "_" + bowl_script.m_Lv;
                item.SetSprite(bowl_id);
            }
        }

        Sound.Play(SND.KOREAN_DISH_1_SND, false, false);
        return true;
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// A bowl named "B_ITEM" is treated as an appetizer and its slot key is removed; if no
    /// dictionary entry matches, key 0 is removed.
    /// </summary>
    public void DeleteBowl(Bowl bowl)
    {
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int idx = 0;
            foreach (KeyValuePair<int, GameObject> item in m_AppetizerDic)
            {
                if (item.Value == bowl.gameObject)
                {
                    idx = item.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(idx);
        }      
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// The slot count comes from the table's slot level. Even indices use the left prefab and odd
    /// ones the right; indices 2 and 3 are scaled to 0.9. The positions array holds four entries.
    /// </summary>
    public void CreateBibimbapTable()
    {
        Vector3[] positions =
        {
            new Vector3(-179.9358f, -182.8539f, -145f),            
            new Vector3(-10.05492f, -182.8539f, -145f),
            new Vector3(-150.0804f, -73.66989f, -142f),
            new Vector3(0.4402428f, -73.66989f, -142f),
        };

        int slot_level = m_Model.GetItemData().GetSlotLv(TableItems.T_10001.ToString());
        TableStruct iteminfo = JsonParse.Instance.GetItemInfo(TableItems.T_10001, slot_level);        

        for (int i = 0; i < iteminfo.Slot; ++i)
        {
            string name = string.Empty;
            if(i % 2 == 0)
            {
                name = "T_10001_left";
            }
            else
            {
                name = "T_10001_right";
            }          
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), name);
            GameObject table = Instantiate(prefab);
            MyAssetBundle.ChangeShader(table);

            Tables table_Script = table.AddComponent<Tables>();
            if (i >= 2)
            {
                table_Script.InitTables(TableItems.T_10001, positions[i], new Vector3(0.9f, 0.9f, 1.0f));
            }
            else
            {
                table_Script.InitTables(TableItems.T_10001, positions[i], new Vector3(1.0f, 1.0f, 1.0f));
            }
            m_BibimbapTable.Add(table_Script);
        }
    }

    public void CreateTteoggalbiTable()
    {
        Vector3[] positions =
        {
            new Vector3(566.7014f, -245.0f, -145.0f),
            new Vector3(511.9637f, -151.0f, -144.0f),
            new Vector3(466.0f, -67.0f, -143.0f),
            new Vector3(419.8911f, 9.0f, -142.0f),
        };

        int slot_level = m_Model.GetItemData().GetSlotLv(TableItems.T_10002.ToString());
        TableStruct iteminfo = JsonParse.Instance.GetItemInfo(TableItems.T_10002, slot_level);

        for (int i = 0; i < iteminfo.Slot; ++i)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), TableItems.T_10002.ToString());
            GameObject table = Instantiate(prefab);
            MyAssetBundle.ChangeShader(table);

            Tables table_Script = table.AddComponent<Tables>();
            // The scale shrinks by 0.1 per slot, so slot 3 gets (0.7, 0.7, 1).
            table_Script.InitTables(TableItems.T_10002, positions[i], new Vector3(1 - (0.1f * i), 1 - (0.1f * i), 1.0f));
            m_TteoggalbiTable.Add(table_Script);
        }
    }

    /// <summary>
    /// Frees the slot named by the bowl's table type and table ID so GetEmptyTableIndex can hand it
    /// out again.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
        case TABLE_TYPE.FIRST:
            m_BibimbapTable[bowl.m_TableID].Empty = true;
            break;
        case TABLE_TYPE.SECOND:
            m_TteoggalbiTable[bowl.m_TableID].Empty = true;
            break;
        }
    }

    /// <summary>
    /// Returns the first free slot and marks it taken in the same step, so two calls never get the
    /// same index; returns -1 when every slot is taken.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> selList = null;
        switch (type)
        {
        case TABLE_TYPE.FIRST:
            selList = m_BibimbapTable;
            break;
        case TABLE_TYPE.SECOND:
            selList = m_TteoggalbiTable;
            break;
        }

        for (int i = 0; i < selList.Count; ++i)
        {
            if (selList[i].Empty == true)
            {
                selList[i].Empty = false;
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
        case TABLE_TYPE.FIRST:
            pos = m_BibimbapTable[idx].GetObjPos();
            break;
        case TABLE_TYPE.SECOND:
            pos = m_TteoggalbiTable[idx].GetObjPos();
            break;
        }
        // The bowl's z is one less than its table's.
        pos.z--;
        return pos;
    }

    /// <summary>
    /// Types other than FIRST and SECOND return Vector3.zero.
    /// </summary>
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 scale = Vector3.zero;
        switch (type)
        {
        case TABLE_TYPE.FIRST:
            scale = m_BibimbapTable[idx].GetObjScale();
            break;
        case TABLE_TYPE.SECOND:
            scale = m_TteoggalbiTable[idx].GetObjScale();
            break;
        }
        return scale;
    }
}
