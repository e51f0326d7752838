/*
 * Runs one themed restaurant scene on top of GameManager. InitSpanishShop builds the hall, the
 * interior sprites chosen by item levels, the machines with their tables, and the optional
 * appetizer bowls, then starts looping background music. Each frame, once play is active, Update
 * calls CheckTouch and reads the press and release flags. A press picks, spawns or clicks
 * something under the cursor, holding moves the selection, and a release runs the drop checks
 * against customers, bowls, paella pans, sangria cups and trash before the selection is cleared.
 * Tables sit in four lists addressed by TABLE_TYPE and index: GetEmptyTableIndex marks a slot
 * taken and SetEmptyTable marks it free again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpanishShop : GameManager
{
    /// <summary>
    /// Two fixed spots for appetizer bowls, indexed by the same keys (0 or 1) as m_AppetizerDic, so
    /// AddAppetizer and SetAddAppetizerPos resolve the same free key to the same spot.
    /// </summary>
    Vector3[] m_AppetizerPos = new Vector3[] {
        new Vector3(338.0f, -465.0f, -90.0f),
        new Vector3(430.0f, -478.0f, -100.0f),
    };

    /// <summary>
    /// Draggable and stackable bowls: table bowls added by CreateBowl and appetizer bowls added
    /// through AddBowlList. CheckCollisionBowl and FindNearObject search this list, and DeleteBowl
    /// removes from it.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Slots for TABLE_TYPE.FIRST; a bowl's m_TableID is an index into the list that matches its
    /// table type.
    /// </summary>
    List<Tables> m_PaellaTable = new List<Tables>();
    /// <summary>
    /// Slots for TABLE_TYPE.SECOND, filled by CreateTapasTable only when the Harmon machine is
    /// created open.
    /// </summary>
    List<Tables> m_TapasTable = new List<Tables>();
    /// <summary>
    /// Slots for TABLE_TYPE.THIRD, filled only when the gambas machine is enabled for the area and
    /// stage.
    /// </summary>
    List<Tables> m_GambasTable = new List<Tables>();
    /// <summary>
    /// Slots for TABLE_TYPE.FOURTH, filled by CreateSangriaTable.
    /// </summary>
    List<Tables> m_SangriaTable = new List<Tables>();

    /// <summary>
    /// One entry per sangria slot; all entries are paused, resumed and tested on drop together.
    /// </summary>
    List<SangriaCup> m_SangriaCup = new List<SangriaCup>();

    /// <summary>
    /// Set by CreateSpineUI and left null when the sangria machine is not enabled, which is why
    /// Update and CollisionObject check it for null.
    /// </summary>
    Sangria m_Sangria = null;
    /// <summary>
    /// Stays null unless the gambas machine is enabled.
    /// </summary>
    Gambas m_Gambas = null;
    /// <summary>
    /// Assigned in both branches of CreateHarmon, so PauseGame and ResumeGame use it without a null
    /// check; they rely on InitSpanishShop having run first.
    /// </summary>
    Harmon m_Harmon = null;

    /// <summary>
    /// Handle for the looping BGM; ResumeSound starts a new one when this is still null.
    /// </summary>
    Sound m_SpanishBgm = null;

    // key 0 ~ 1
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Start only adjusts the UI root and clears popups; the scene content is built by
        // InitSpanishShop instead.
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // The middle-button cheat is checked before the state guards, so it works even when the
        // game is paused or over.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat();
        }
        // When the game is over, not yet playing, or paused, no input is handled and
        // UpdateReduceMasterScore is skipped for that frame.
        if (m_bGameOver || m_bTimeOver) return;
        if (!m_bPlayGame) return;
        if (m_bPause) return;
        
        // CheckTouch runs before the m_bDown and m_bUp tests below.
        CheckTouch();

        if (m_bDown && m_SelectObj == null)
        {
            // A 2D raycast with a zero direction acts as a point query: it hits whatever collider
            // lies under the cursor.
            Vector3 cursorPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(cursorPos, Vector2.zero);

            if (hit.collider != null)
            {
                // CollisionObject first tries to select or spawn a draggable object, and machines
                // are clicked only when it returns false. A hit on the sangria UI returns false,
                // so ClickSangria still runs.
                if (CollisionObject(hit.collider.gameObject) == false)
                {
                    if (m_Sangria != null)
                    {
                        if (hit.collider.gameObject == m_Sangria.gameObject)
                        {
                            m_Sangria.ClickSangria();
                        }
                    }

                    if (m_Gambas != null)
                    {
                        if (hit.collider.gameObject == m_Gambas.gameObject)
                        {
                            m_Gambas.ClickGambas();
                        }
                    }

                    if (m_Harmon != null)
                    {
                        if (hit.collider.gameObject == m_Harmon.gameObject)
                        {
                            m_Harmon.ClickHarmon();
                        }
                    }
                }
            }
            else
            {
                // When the cursor is over no collider, FindNearObject is given the bowl list as a
                // fallback.
                FindNearObject(m_BowlList);
            }
        }

        if (m_bUp)
        {
            
            if (m_SelectObj)
            {
                if (m_CollisionObj)
                {
                    // During the tutorial, a drop onto an object the tutorial does not allow
                    // cancels the drag. The return also skips every drop check and the score
                    // reduction for that frame.
                    if (TutorialManager.Instance.IsButtonUp(m_CollisionObj.name) == false)
                    {
                        RemoveSelectObj();
                        return;
                    }
                }

                // The drop checks run one after another on every release. RemoveSelectObj comes
                // last because the checks read the current selection and collision object.
                CustomerManager.Instance.CheckCollisionCustomer();

                // 내려놓은 그릇을 쌓을 수 있나 검사
                StuffItems collisionItem = CheckCollisionBowl(m_BowlList);
                // 내려놓은 빠에야 팬과 쌓을 수 있나 검사
                PaellaManager.Instance.CheckCollisionPaellaBowl();
                // 내려놓은 등뼈를 빠에야 팬과 쌓을 수 있나 검사
                PaellaManager.Instance.CheckCollisionPaellaSpine();
                CheckCollisionSangriaCup();
                

                // The stacking sound plays only when CheckCollisionBowl reports an item other than
                // None.
                if (collisionItem != StuffItems.None)
                {
                    CollisonBowlSound(collisionItem);
                }

                

                CheckCollisionTrash();

                RemoveSelectObj();
            }
            
        }
        else // 마우스 클릭 중일 때
        {
            // On every frame without a release, including the press frame, the selection follows
            // the pointer.
            MoveSelectObj();
        }
        
        // Reached only while playing and unpaused, and skipped by the tutorial early return above.
        UpdateReduceMasterScore();
    }

    public GameObject CreateStuffFromSangria(StuffItems item)
    {
        // Spawns a stuff object at the cursor and selects it at once, so the following frames drag
        // it just like a stuff spawned from a UI button.
        StuffInfo stuffInfo = GameExtern.InputSutff(item);
        GameObject obj = CreateSauce(stuffInfo);
        obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(obj);

        return obj;
    }

    void CollisonBowlSound(StuffItems stuff_item)
    {
        // Only these four stuff items play the side-dish sound; any other item is silent.
        switch (stuff_item)
        {
            case StuffItems.S_13005:
            case StuffItems.S_13006:
            case StuffItems.S_13010:
            case StuffItems.S_13011:
                Sound.Play(SND.SPAIN_SIDE_SND);
                break;
        }
    }

    public void PauseGame()
    {
        // Every sangria cup and the Harmon machine are paused together; ResumeGame mirrors this.
        for (int i = 0; i < m_SangriaCup.Count; ++i)
        {
            m_SangriaCup[i].Pause();
        }

        m_Harmon.Pause();        
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_SangriaCup.Count; ++i)
        {
            m_SangriaCup[i].Resume();
        }

        m_Harmon.Resume();
    }

    public void PauseSound(SOUND_TYPE type)
    {
        switch (type)
        {
            case SOUND_TYPE.BGM:
                // Only BGM is handled; the EFFECT case does nothing.
                if (m_SpanishBgm) m_SpanishBgm.Pause();
                break;
            case SOUND_TYPE.EFFECT:
                break;
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        switch (type)
        {
            case SOUND_TYPE.BGM:
                // If the BGM was never started, resuming starts it fresh as a loop instead of
                // resuming a handle.
                if (m_SpanishBgm == null)
                {
                    m_SpanishBgm = Sound.Play(SND.SPAIN_BGM_SND, true, false);
                }
                else
                {
                    m_SpanishBgm.Resume();
                }
                break;
            case SOUND_TYPE.EFFECT:
                break;
        }
    }

    public void InitSpanishShop()
    {
        // The base setup (LoadOpen, InitGame) runs before the area content. LoadMachine creates
        // the tables that CreateBowl and CreatePaellaPot later claim.
        LoadOpen();
        InitGame();

        AreaItems area = GameExtern.Instance.AreaItem;

        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);

        // Appetizers go into m_BowlList, which LoadHallBg and LoadMachine do not touch, so this
        // order matters only for drawing.
        CreateAppetizer();

        m_SpanishBgm = Sound.Play(SND.SPAIN_BGM_SND, true, false);

        // Invoke matches the method by its name at run time, so renaming OpenAnimation breaks this
        // without a compile error.
        Invoke("OpenAnimation", 1.0f);

        CreateTableLight();
        CreateWallArt();
    }

    void CreateAppetizer()
    {
        // Either of the two item ids enables the appetizers; with neither, no appetizer bowl is
        // made.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0038)
                || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0038))
        {
            // Two calls fill keys 0 and 1; AddAppetizer ignores any call past two.
            for (int i = 0; i < 2; ++i)
            {
                AddAppetizer();
            }
        }
    }

    public int GetAppetizerCount()
    {
        // Number of appetizer bowls currently tracked, from 0 to 2.
        return m_AppetizerDic.Count;
    }

    public void SetAddAppetizerPos()
    {
        // Picks the lowest free key. For example, with key 0 taken and key 1 free, the end
        // position is m_AppetizerPos[1]. With both keys taken, posIndex stays 0.
        int posIndex = 0;
        for (int i = 0; i < 2; ++i)
        {
            if (m_AppetizerDic.ContainsKey(i) == false)
            {
                posIndex = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[posIndex]);
    }

    public void AddAppetizer()
    {
        // At most two appetizers exist at once; extra calls create nothing.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            // 식욕촉진제 스피너
            GameObject bowlObj = GameObject.Instantiate(prefab) as GameObject;
            MyAssetBundle.ChangeShader(bowlObj);

            // index 판단
            int index = 0;
            // Same lowest-free-key search as SetAddAppetizerPos, so the bowl lands where that
            // bezier end was aimed.
            for (int i = 0; i < 2; ++i)
            {
                if (m_AppetizerDic.ContainsKey(i) == false)
                {
                    index = i;
                    break;
                }
            }

            Bowl bowl = bowlObj.AddComponent<Bowl>();
            // Uses the position-and-scale overload instead of a table slot, so no table is claimed
            // for appetizers.
            bowl.InitBowl(m_AppetizerPos[index], new Vector3(1.0f, 1.0f, 1.0f));
            AddBowlList(bowl);

            // Recording the key lets DeleteBowl free it for a later AddAppetizer.
            m_AppetizerDic.Add(index, bowlObj);
        }
    }

    void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "SpanishShopHall");
        GameObject shop = GameObject.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(shop);

        // The trash is created before the sauce buttons.
        CreateTrash();

        // Buttons for three bowls and nine stuff items. Each call gets the area and stage so
        // LoadSauceUI can decide for that stage.
        LoadSauceUI(area, stage, BowlItems.B_13001);
        LoadSauceUI(area, stage, BowlItems.B_13002);
        LoadSauceUI(area, stage, BowlItems.B_13003);
        LoadSauceUI(area, stage, StuffItems.S_13002);
        LoadSauceUI(area, stage, StuffItems.S_13003);
        LoadSauceUI(area, stage, StuffItems.S_13004);
        LoadSauceUI(area, stage, StuffItems.S_13005);
        LoadSauceUI(area, stage, StuffItems.S_13006);
        LoadSauceUI(area, stage, StuffItems.S_13007);
        LoadSauceUI(area, stage, StuffItems.S_13008);
        LoadSauceUI(area, stage, StuffItems.S_13011);
        LoadSauceUI(area, stage, StuffItems.S_13064);
    }

    void CreateSpineUI(StuffItems stuff)
    {
        bool enable = false;

        AreaItems area = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();
        // Whether the sangria UI is usable comes from JsonParse for the current area and stage.
        enable = JsonParse.Instance.IsEnableItem(area, stage, stuff);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff.ToString());
        GameObject uiObj = GameObject.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(uiObj);
        
        // This assignment replaces the field on each call; LoadMachine calls the method once, for
        // S_13014.
        m_Sangria = uiObj.AddComponent<Sangria>();
        m_Sangria.InitSangria(stuff, enable);
    }

    /* 기본 소스 */
    void LoadSauce(AreaItems area)
    {
    }

    /* 기본 인테리어(홀씬) */
    void LoadInterior(AreaItems area)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "SpanishShopInterior");
        GameObject interiorObj = GameObject.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(interiorObj);

        // Scans every tk2dSprite under the interior, including nested ones.
        tk2dSprite[] sprs = interiorObj.GetComponentsInChildren<tk2dSprite>();

        // The six interior items take their level from three different getters (play time, wait
        // time, bonus), two items each.
        Dictionary<string, int> itemLvList = new Dictionary<string, int>();
        itemLvList.Add("I_13001", m_Model.GetItemData().GetPlaytimeLv("I_13001"));
        itemLvList.Add("I_13002", m_Model.GetItemData().GetWaittimeLv("I_13002"));
        itemLvList.Add("I_13003", m_Model.GetItemData().GetBonusLv("I_13003"));
        itemLvList.Add("I_13004", m_Model.GetItemData().GetPlaytimeLv("I_13004"));
        itemLvList.Add("I_13005", m_Model.GetItemData().GetWaittimeLv("I_13005"));
        itemLvList.Add("I_13006", m_Model.GetItemData().GetBonusLv("I_13006"));

        // Children are matched by exact name. The sprite becomes "<id>_<level>", so a level 2 for
        // I_13001 gives "I_13001_2". Children with other names keep their prefab sprite.
        for (int i = 0; i < sprs.Length; ++i)
        {
            if (sprs[i].name.Equals("Caw"))
            {
                sprs[i].SetSprite("I_13001_" + itemLvList["I_13001"]);
            }
            if (sprs[i].name.Equals("Table"))
            {
                sprs[i].SetSprite("I_13002_" + itemLvList["I_13002"]);
            }
            if (sprs[i].name.Equals("FlowerPot"))
            {
                sprs[i].SetSprite("I_13003_" + itemLvList["I_13003"]);
            }
            if (sprs[i].name.Equals("Hamon"))
            {
                sprs[i].SetSprite("I_13004_" + itemLvList["I_13004"]);
            }
            if (sprs[i].name.Equals("Pan"))
            {
                sprs[i].SetSprite("I_13005_" + itemLvList["I_13005"]);
            }
            if (sprs[i].name.Equals("Light"))
            {
                sprs[i].SetSprite("I_13006_" + itemLvList["I_13006"]);
            }
        }
    }

    /* 기본 머신 빠에야 샹그리아 감바스 */
    void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // PaellaManager is initialised before the paella tables are made.
        PaellaManager.Instance.InitPaellaManager();

        // The slot level is the paella table count; CreatePaellaTable has six positions, so this
        // must be between 0 and 6.
        int lvPot = m_Model.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());
        CreatePaellaTable(lvPot);
        
        // The Harmon machine is always created; this flag only chooses between the open and the
        // locked set-up.
        bool spineEnable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_13002);
        CreateHarmon(spineEnable);

        bool gambasEnable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_13003);
        if (gambasEnable)
        {
            CreateGambas();
        }

        // 샹그리아 stage 셋팅
        bool sangriaEnable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_13004);
        // An enabled sangria machine gets both its UI (stored in m_Sangria) and its cups.
        if (sangriaEnable)
        {
            CreateSpineUI(StuffItems.S_13014);
            CreateSangriaCup();
        }
    }

    /// <summary>
    /// Decides by name substrings. Names without "UI_" that contain "B_", "S_", "M_13001" or "G_"
    /// are selected for dragging and return true. "UI_" names are buttons: the prefix is stripped,
    /// the tutorial may veto the press, and the button may create a bowl or spawn a stuff.
    /// </summary>
    bool CollisionObject(GameObject obj)
    {
        // A name like "UI_S_..." also contains "S_", so the "UI_" test must come first to send
        // buttons to the else branch.
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                SelectObject(obj);
                return true;
            }
            else if (obj.name.Contains("M_13001"))
            {
                SelectObject(obj);
                return true;
            }
            else if (obj.name.Contains("G_"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            string s = obj.name.Replace("UI_", string.Empty);

            // A tutorial veto returns false before anything is created.
            if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
                return false;
            else
            {
                // Only these two button ids create a bowl. They contain no "S_", so the method
                // still ends by returning false.
                switch (s)
                {
                    case "B_13001":
                        CreatePaellaPot(TABLE_TYPE.FIRST);
                        break;
                    case "B_13002":
                        CreateBowl(s, TABLE_TYPE.SECOND, StuffItems.S_13008);
                        break;
                }
            }

            // For a button named "UI_S_13005", s is "S_13005" and a stuff of that type is spawned
            // under the cursor and selected. The sangria UI also contains "S_" but is excluded
            // here, so Update can call ClickSangria.
            if (s.Contains("S_") && (m_Sangria == null || obj != m_Sangria.gameObject))
            {
                // Enum.Parse throws ArgumentException when s is not a StuffItems name.
                StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), s);
                StuffInfo stuffInfo = GameExtern.InputSutff(item);
                GameObject stuff = CreateSauce(stuffInfo);
                stuff.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(stuff);
                return true;
            }
        }

        return false;
    }

    void CreateGambas()
    {
        // The operation level and the slot level (held in the variable named stage) select the
        // machine data. info.SlotCount sets the number of gambas tables, which must not exceed the
        // three positions in CreateGambasTable.
        int lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_13003.ToString());
        int stage = m_Model.GetItemData().GetSlotLv(MachineItems.M_13003.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_13003, lv, stage);
        MachineInfo machine_info = new MachineInfo(info);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_13003");
        GameObject machine_obj = GameObject.Instantiate(prefab) as GameObject;
        m_Gambas = machine_obj.AddComponent<Gambas>();

        m_Gambas.InitGambas(machine_info);

        CreateGambasTable(info.SlotCount);
    }

    void CreateSangriaCup()
    {
        // One cup is made per SlotCount; each gets its index i and its own MachineInfo built from
        // the same data.
        int lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_13004.ToString());
        int stage = m_Model.GetItemData().GetSlotLv(MachineItems.M_13004.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_13004, lv, stage);

        for (int i = 0; i < info.SlotCount; ++i)
        {
            MachineInfo machine_info = new MachineInfo(info);

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_13004");
            GameObject machine_obj = GameObject.Instantiate(prefab) as GameObject;

            // This local shadows the field of the same name, so m_Sangria set by CreateSpineUI is
            // left unchanged.
            SangriaCup m_Sangria = machine_obj.AddComponent<SangriaCup>();
            m_Sangria.InitSangriaCup(i, machine_info);

            m_SangriaCup.Add(m_Sangria);
        }
    }

    void CreateHarmon(bool open)
    {
        // The open path builds the machine from its data and creates the tapas tables. The locked
        // path uses the parameterless init and makes no tapas tables, so
        // GetEmptyTableIndex(SECOND) finds none and returns -1.
        if (open)
        {
            int lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_13002.ToString());
            int stage = m_Model.GetItemData().GetSlotLv(MachineItems.M_13002.ToString());
            MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_13002, lv, stage);
            MachineInfo machine_info = new MachineInfo(info);

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_13002");
            GameObject machine_obj = GameObject.Instantiate(prefab) as GameObject;
            m_Harmon = machine_obj.AddComponent<Harmon>();

            m_Harmon.InitHarmon(open, machine_info);

            CreateTapasTable();
        }
        else
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_13002");
            GameObject machine_obj = GameObject.Instantiate(prefab) as GameObject;
            m_Harmon = machine_obj.AddComponent<Harmon>();

            m_Harmon.InitHarmon();
        }
    }

    void CheckCollisionSangriaCup()
    {
        for (int i = 0; i < m_SangriaCup.Count; ++i)
        {
            // Only the first cup whose object is the collision object receives the dropped
            // selection.
            if (m_SangriaCup[i].gameObject == m_CollisionObj)
            {
                m_SangriaCup[i].Collision(m_SelectObj);
                break;
            }
        }
    }

    void CreatePaellaPot(TABLE_TYPE type)
    {
        int idx = -1;
        idx = GetEmptyTableIndex(type);

        // -1 means every table of this type is occupied, and no pot is made.
        if (idx == -1)
            return;

        PaellaManager.Instance.CreatePaellaBowl(idx);
    }
    
    /// <summary>
    /// Claims a free table, places a new bowl at that table's position and scale, preloads it with
    /// one stuff, and returns false with nothing created when no table is free.
    /// </summary>
    bool CreateBowl(string id, TABLE_TYPE type, StuffItems item)
    {
        int idx = -1;
        idx = GetEmptyTableIndex(type);
        if (idx == -1)
            return false;

        StuffInfo stuffInfo = GameExtern.InputSutff(item);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowlObj = GameObject.Instantiate(prefab) as GameObject;
        MyAssetBundle.ChangeShader(bowlObj);
        Bowl bowl = bowlObj.AddComponent<Bowl>();
        bowlObj.AddComponent<ShakeBowl>();
        bowl.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx), GoodsType.Combine);
        bowl.AddStuff(stuffInfo);

        m_BowlList.Add(bowl);

        tk2dSprite[] sprs = bowlObj.GetComponentsInChildren<tk2dSprite>();

        // The sprite named after the id is switched to its level variant; for id "B_13002" at
        // level 3 it becomes "B_13002_3".
        for (int i = 0; i < sprs.Length; ++i)
        {
            if (sprs[i].name.Contains(id))
            {
                string spr_name = id + "_" + bowl.m_Lv;
                sprs[i].SetSprite(spr_name);
            }
        }

        Sound.Play(SND.SPAIN_DISH_SND);

        return true;
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// An appetizer bowl is found in m_AppetizerDic by object identity and its key removed, so
    /// AddAppetizer can reuse the spot. Table slots are not freed here; SetEmptyTable does that.
    /// </summary>
    public void DeleteBowl(Bowl bowl)
    {
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int key = 0;
            foreach (KeyValuePair<int, GameObject> ele in m_AppetizerDic)
            {
                if (ele.Value == bowl.gameObject)
                {
                    key = ele.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(key);
        }

        // Destroy takes effect at the end of the frame, and the list entry is removed right away.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// Six positions in two rows of three. The scale 1 - (i % 3) * 0.1 gives 1.0, 0.9, 0.8 in each
    /// row; i = 3 returns to 1.0. Tables are plain empty GameObjects of type T_0000.
    /// </summary>
    void CreatePaellaTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();

        pos.Add(new Vector3(-462.5f, -168.0f, -150.0f));
        pos.Add(new Vector3(-265.9f, -168.0f, -150.0f));
        pos.Add(new Vector3(-69.9f, -168.0f, -150.0f));
        pos.Add(new Vector3(-409.9f, -39.0f, -145.0f));
        pos.Add(new Vector3(-236.0f, -39.0f, -145.0f));
        pos.Add(new Vector3(-61.8f, -39.0f, -145.0f));

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();

            float scale = 1 - (i % 3 * 0.1f);
            table.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1.0f));

            m_PaellaTable.Add(table);
        }
    }

    public void CreateTapasTable()
    {
        Vector3[] pos = new Vector3[] {
            new Vector3(284.5174f, -230.5118f, -142.0f),
            new Vector3(252.9044f, -113.2801f, -141.0f),
            new Vector3(222.6086f, -14.48936f, -140.0f),
        };

        // The table count comes from the T_13001 data at the player's slot level and must be at
        // most three, the number of positions.
        int lv = m_Model.GetItemData().GetSlotLv(TableItems.T_13001.ToString());
        int slot = JsonParse.Instance.GetItemInfo(TableItems.T_13001, lv).Slot;

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_13001");

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = GameObject.Instantiate(prefab) as GameObject;
            MyAssetBundle.ChangeShader(obj);
            Tables table = obj.AddComponent<Tables>();
            // Scale shrinks with depth: i = 0, 1, 2 gives 0.9, 0.8, 0.7.
            float scale = (0.9f - (i * 0.1f));
            table.InitTables(TableItems.T_13001, pos[i], new Vector3(scale, scale, 1.0f));

            m_TapasTable.Add(table);
        }
    }

    /// <summary>
    /// Like the tapas tables but without a prefab: up to three empty objects scaled 0.9, 0.8 and
    /// 0.7.
    /// </summary>
    void CreateGambasTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();

        pos.Add(new Vector3(711.5082f, -236.4857f, -150.0f));
        pos.Add(new Vector3(647.4977f, -146.6685f, -145.0f));
        pos.Add(new Vector3(594.8907f, -65.27377f, -140.0f));

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();
            float scale = (0.9f - (i * 0.1f));
            table.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1.0f));

            m_GambasTable.Add(table);
        }
    }

    /// <summary>
    /// Same layout rule as CreateGambasTable, at three positions on the opposite side.
    /// </summary>
    void CreateSangriaTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();

        pos.Add(new Vector3(-689.6537f, -204.7348f, -150.0f));
        pos.Add(new Vector3(-615.3230f, -100.7696f, -145.0f));
        pos.Add(new Vector3(-560.9946f, -12.02689f, -140.0f));

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();
            float scale = (0.9f - (i * 0.1f));
            table.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1.0f));

            m_SangriaTable.Add(table);
        }
    }

    /// <summary>
    /// This overload frees only a paella table, by index.
    /// </summary>
    public void SetEmptyTable(int idx)
    {
        m_PaellaTable[idx].Empty = true;
    }

    /// <summary>
    /// Frees the table the bowl sits on, chosen by its table type and id; any other type does
    /// nothing.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_PaellaTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.SECOND:
                m_TapasTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.THIRD:
                m_GambasTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.FOURTH:
                m_SangriaTable[bowl.m_TableID].Empty = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the first free index and marks it taken before returning, so a call reserves the
    /// slot. A type outside the four cases leaves list null, and list.Count throws.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> list = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                list = m_PaellaTable;
                break;
            case TABLE_TYPE.SECOND:
                list = m_TapasTable;
                break;
            case TABLE_TYPE.THIRD:
                list = m_GambasTable;
                break;
            case TABLE_TYPE.FOURTH:
                list = m_SangriaTable;
                break;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].Empty)
            {
                list[i].Empty = false;
                return i;
            }
        }
        return -1;
    }

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 v = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                v = m_PaellaTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.SECOND:
                v = m_TapasTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.THIRD:
                v = m_GambasTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.FOURTH:
                v = m_SangriaTable[idx].GetObjPos();
                break;
        }
        // The result is one unit lower in z than the table, so a table at z -150 gives -151 for
        // the object placed on it.
        v.z -= 1;
        return v;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // A type outside the four cases returns Vector3.zero as the scale.
        Vector3 v = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                v = m_PaellaTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.SECOND:
                v = m_TapasTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.THIRD:
                v = m_GambasTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.FOURTH:
                v = m_SangriaTable[idx].GetObjScale();
                break;
        }
        return v;
    }

    void CreateTableLight()
    {
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(935.3f, -221.4f, -140.0f));
        pos.Add(new Vector3(864.5f, -142.4f, -140.0f));
        pos.Add(new Vector3(803.8f, -76.3f, -140.0f));

        GameObject light = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "HallTable_Light");

        // Three lamps at fixed positions, scaled 1.0, 0.9 and 0.8.
        for (int i = 0; i < 3; ++i)
        {
            GameObject obj = GameObject.Instantiate(light) as GameObject;
            float scale = 1 - (i * 0.1f);
            obj.transform.localPosition = pos[i];
            obj.transform.localScale = new Vector3(scale, scale, 1.0f);

            Spine.Unity.SkeletonAnimation anim = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            // Each lamp loops the "halltable_light" animation on track 0.
            anim.state.SetAnimation(0, "halltable_light", true);

            MyAssetBundle.ChangeShader(obj);
        }
    }

    void CreateWallArt()
    {
        GameObject art = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_13_Wallart");
        // The wall art is instantiated without ChangeShader, unlike the other prefabs here, and
        // set up by its own WallArt component.
        GameObject obj = GameObject.Instantiate(art);

        WallArt wallArt = obj.AddComponent<WallArt>();
        wallArt.InitWallArt();
    }
}
