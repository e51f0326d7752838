/*
 * Runs the seafood-shop play scene as a GameManager subclass. InitSeaFoodShop builds the hall,
 * interior, machines and tables from asset-bundle prefabs, chosen by area, stage and item levels.
 * Update turns each frame's press, drag and release into actions. A press picks up or spawns an
 * object, or clicks the stew pot or a spine UI. A release offers the held object to customers,
 * bowls, grill, pot, wine glasses and trash in that order, then clears the selection. Bowls claim
 * slots in three table lists through GetEmptyTableIndex and give them back through SetEmptyTable,
 * indexed by the bowl's m_TableID.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeaFoodShop : GameManager {
    private SeaFoodStew    m_SeaFoodStew;
    private Sound          m_SeaFoodBgm;
    /// <summary>
    /// Appetizer slot positions, indexed by the same 0 and 1 keys used in m_AppetizerDic.
    /// SetAddAppetizerPos and AddAppetizer index into this array, so it must hold two entries.
    /// </summary>
    private Vector3[]      m_AppetizerPos = {new Vector3(-372f, -335f, -90f),
                                             new Vector3(-288f, -332f, -100f)};

    /// <summary>
    /// Every live bowl, both table bowls from CreateBowl and appetizer bowls from AddAppetizer.
    /// Release and background-press handling scan this list, so a bowl missing from it cannot
    /// receive items.
    /// </summary>
    private List<Bowl>     m_BowlList    = new List<Bowl>();
    /// <summary>
    /// Main table slots (TABLE_TYPE.FIRST). A bowl's m_TableID is an index into this list,
    /// m_StewTable (SECOND) or m_SteamedTable (THIRD), depending on the bowl's type.
    /// </summary>
    private List<Tables>   m_MainTable   = new List<Tables>();
    private List<Tables>   m_StewTable   = new List<Tables>();
    private List<Tables>   m_SteamedTable= new List<Tables>();
    private List<SeaFoodWine> m_SeaFoodWine  = new List<SeaFoodWine>();
    /// <summary>
    /// Maps an appetizer slot key (0 or 1) to its bowl object. Count is the number of appetizers on
    /// screen, and a missing key marks a free slot.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic  = new Dictionary<int, GameObject>();
    public List<SeaFoodSpineUI> m_SpineUIList = new List<SeaFoodSpineUI>();

    private void Awake() {

    }

    private void Start() {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    /// <summary>
    /// The middle-button cheat is checked before the game-state return, so it still fires while
    /// paused or after the game ends.
    /// </summary>
    private void Update() {
        if (Input.GetMouseButtonDown(2)) {
            GameExtern.Instance.Cheat(0);
        }

        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause) {
            return;
        }

        CheckTouch();

        if (m_bDown) {
            // A new interaction starts only when nothing is held, so a press while dragging is
            // ignored here.
            if (m_SelectObj == null) {
                Vector3 touchpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit2d = Physics2D.Raycast(touchpos, Vector2.zero);

                if (hit2d.collider != null) {
                    // CollisionObject returns true only when it selected or spawned something.
                    // Stew-pot and spine-UI clicks are tested only when it returned false, so one
                    // hit is never both picked up and clicked.
                    if (!CollisionObject(hit2d.collider.gameObject)) {
                        if (m_SeaFoodStew != null) {
                            if (hit2d.collider.gameObject == m_SeaFoodStew.gameObject) {
                                m_SeaFoodStew.ClickSeaFoodStewPot();   
                            }
                        }

                        if (m_SpineUIList != null) {
                            // The loop does not break, so every list entry whose object was hit
                            // receives the click.
                            for (int i = 0; i < m_SpineUIList.Count; i++) {
                                if (hit2d.collider.gameObject == m_SpineUIList[i].gameObject) {
                                    m_SpineUIList[i].ClickSeaFoodSpineUI();
                                }    
                            }
                        }
                    }
                }
                else { // 배경을 클릭
                    // With no collider under the pointer, the press goes to FindNearObject over
                    // the bowl list with the appetizer object name, then to the oyster manager's
                    // own search.
                    FindNearObject(m_BowlList, "B_ITEM");
                    OysterManager.Instance.FindNearOysterStuff();   
                }
            }
        }

        if (m_bUp) {
            if (m_SelectObj) {
                if (m_CollisionObj) {
                    // If the tutorial refuses a release on this object, the selection is dropped
                    // and the frame ends. No collision check runs, and the score update below is
                    // skipped for this frame.
                    if (!TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true)) {
                        RemoveSelectObj();
                        return;
                    }
                }

                // Every target check below runs on each release, in this fixed order, against the
                // same held object. Only the bowl check's result is kept, to choose the sound.
                CustomerManager.Instance.CheckCollisionCustomer();

                StuffItems tmp_item = CheckCollisionBowl(m_BowlList);
                SeaFoodGrillManager.Instance.CheckCollisionSeaFoodGrill();
                SeaFoodPotManager.Instance.CheckCollisionSeaFoodPot();
                CheckCollisionSeaFoodWine();

                // The move sound plays only when a bowl accepted the item. StuffItems.None means no bowl
                // took it.
                if (tmp_item != StuffItems.None) {
                    CollisonBowlSound(tmp_item);    
                }

                CheckCollisionTrash();

                // The drag always ends here, whether or not any target accepted the object.
                RemoveSelectObj();
            }
        }
        else {
            // Runs on every frame without a release, whether or not something is held.
            MoveSelectObj();
        }

        // Reached only on active frames; each early return above skips it for that frame.
        UpdateReduceMasterScore();
    }

    /// <summary>
    /// Maps the accepted item to one of three move sounds. S_14002, S_14005 and S_14013 play the
    /// main sound, and S_14006, S_14010 and S_14016 play side sound 1. Any other value, for example
    /// S_14001, falls to side sound 2.
    /// </summary>
    private void CollisonBowlSound(StuffItems stuff_item) {
        switch (stuff_item) {
        case StuffItems.S_14002:
        case StuffItems.S_14005:
        case StuffItems.S_14013:
            Sound.Play(SND.SEAFOOD_MAIN_MOVE_SND);
            break;
        case StuffItems.S_14006:
        case StuffItems.S_14010:
        case StuffItems.S_14016:
            Sound.Play(SND.SEAFOOD_SIDE_MOVE_1_SND);
            break;
        default:
            Sound.Play(SND.SEAFOOD_SIDE_MOVE_2_SND);
            break;
        }
    }

    /// <summary>
    /// Pauses only the oyster manager and each wine glass. ResumeGame undoes the same set.
    /// </summary>
    public void PauseGame() {
        OysterManager.Instance.Pause();
        for (int i = 0; i < m_SeaFoodWine.Count; i++) {
            m_SeaFoodWine[i].Pause();
        }
    }

    public void ResumeGame() {
        OysterManager.Instance.Resume();
        for (int i = 0; i < m_SeaFoodWine.Count; i++) {
            m_SeaFoodWine[i].Resume();
        }
    }

    /// <summary>
    /// For BGM, pauses the stored music handle if one exists. Any other type pauses every wine
    /// glass's own sound instead.
    /// </summary>
    public void PauseSound(SOUND_TYPE type) {
        if (type == SOUND_TYPE.BGM) {
            if (m_SeaFoodBgm) {
                m_SeaFoodBgm.Pause();    
            }
        }
        else {
            for (int i = 0; i < m_SeaFoodWine.Count; i++) {
                m_SeaFoodWine[i].PauseSound();
            }            
        }
    }

    /// <summary>
    /// When no music handle exists yet, resuming BGM starts the looping track and stores the
    /// handle, so a later PauseSound can reach it.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type) {
        if (type == SOUND_TYPE.BGM) {
            if (m_SeaFoodBgm) {
                m_SeaFoodBgm.Resume();      
            }
            else {
                m_SeaFoodBgm = Sound.Play(SND.SEAFOOD_BGM_SND, true);
            }
        }
        else {
            for (int i = 0; i < m_SeaFoodWine.Count; i++) {
                m_SeaFoodWine[i].ResumeSound();
            }            
        }
    }

    /// <summary>
    /// Loads in this order: open screen, base game state, hall, interior, machines, then sauces,
    /// appetizers and main tables. The music starts next. OpenAnimation runs after 1 second and
    /// LoadSeaFoodInterior after 4 seconds. Both are invoked by method name, so renaming either
    /// method silently stops it from running.
    /// </summary>
    public void InitSeaFoodShop() {
        LoadOpen();
        InitGame();

        AreaItems tmp_area = GameExtern.Instance.AreaItem;

        LoadHallBg(tmp_area);
        LoadInterior(tmp_area);
        LoadMachine(tmp_area);
        LoadSauce(tmp_area);

        CreateAppetizer();
        CreateMainTable();
        m_SeaFoodBgm = Sound.Play(SND.SEAFOOD_BGM_SND, true);
        Invoke("OpenAnimation", 1.0f);

        Invoke("LoadSeaFoodInterior", 4f);
    }

    /// <summary>
    /// The WaterDrop prefab is optional and is skipped when the bundle lacks it. Each of the four
    /// spine interiors takes its level from a different item stat: playtime for I_14001 and
    /// I_14004, bonus for I_14003, wait time for I_14005.
    /// </summary>
    private void LoadSeaFoodInterior() {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "WaterDrop");
        if (prefab != null) {
            GameObject go = Instantiate(prefab) as GameObject;
            MyAssetBundle.ChangeShader(go); 
        }

        LoadSpineInterior(m_Model.GetItemData().GetPlaytimeLv("I_14001"), InteriorItems.I_14001);
        LoadSpineInterior(m_Model.GetItemData().GetBonusLv("I_14003"), InteriorItems.I_14003);
        LoadSpineInterior(m_Model.GetItemData().GetPlaytimeLv("I_14004"), InteriorItems.I_14004);
        LoadSpineInterior(m_Model.GetItemData().GetWaittimeLv("I_14005"), InteriorItems.I_14005);
    }

    /// <summary>
    /// Owning either of the two use items grants both appetizers. The two AddAppetizer calls fill
    /// keys 0 and then 1.
    /// </summary>
    private void CreateAppetizer() {
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0041) || 
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0041)) {
            for (int i = 0; i < 2; i++) {
                AddAppetizer();   
            }
        }
    }

    public int GetAppetizerCount() {
        return m_AppetizerDic.Count;
    }

    /// <summary>
    /// Sends the bezier end point to the lowest free appetizer slot. Key 0 taken and key 1 free
    /// gives position 1. When both keys are taken, tmp_index stays 0 and position 0 is used.
    /// </summary>
    public void SetAddAppetizerPos() {
        int tmp_index = 0;
        for (int i = 0; i < 2; i++) {
            if (!m_AppetizerDic.ContainsKey(i)) {
                tmp_index = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[tmp_index]);
    }

    /// <summary>
    /// Does nothing once two appetizers exist. The new bowl takes the lowest free key: if key 0 was
    /// deleted while key 1 remains, it returns to slot 0. It also joins m_BowlList so release
    /// checks can reach it.
    /// </summary>
    public void AddAppetizer() {
        if (m_AppetizerDic.Count < 2) {
            GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;

            MyAssetBundle.ChangeShader(tmp_go);

            int tmp_index = 0;
            for (int i = 0; i < 2; i++) {
                if (!m_AppetizerDic.ContainsKey(i)) {
                    tmp_index = i;
                    break;
                }
            }

            Bowl tmp_bowl = tmp_go.AddComponent<Bowl>();
            tmp_bowl.InitBowl(m_AppetizerPos[tmp_index], new Vector3(1.0f, 1.0f, 1.0f));
            AddBowlList(tmp_bowl);

            m_AppetizerDic.Add(tmp_index, tmp_go);
        }
    }

    /// <summary>
    /// Creates the trash along with the hall. It then requests sauce UI for two bowl types and ten
    /// stuff items for the current area and stage, passing false to each call.
    /// </summary>
    private void LoadHallBg(AreaItems area) {
        int stage = GameExtern.Instance.GetStage();
        GameObject tmp_prefab = MyAssetBundle.LoadPrefab(area.ToString(), "SeaFoodShopHall");
        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;

        MyAssetBundle.ChangeShader(tmp_go);
        CreateTrash();

        LoadSauceUI(area, stage, BowlItems.B_14001, false);
        LoadSauceUI(area, stage, BowlItems.B_14002, false);
        LoadSauceUI(area, stage, StuffItems.S_14001, false);
        LoadSauceUI(area, stage, StuffItems.S_14004, false);
        LoadSauceUI(area, stage, StuffItems.S_14009, false);
        LoadSauceUI(area, stage, StuffItems.S_14012, false);
        LoadSauceUI(area, stage, StuffItems.S_14017, false);
        LoadSauceUI(area, stage, StuffItems.S_14018, false);
        LoadSauceUI(area, stage, StuffItems.S_14019, false);
        LoadSauceUI(area, stage, StuffItems.S_14020, false);
        LoadSauceUI(area, stage, StuffItems.S_14021, false);
        LoadSauceUI(area, stage, StuffItems.S_14022, false);
    }

    /// <summary>
    /// The prefab name is "UI_" plus the enum name, for example "UI_S_14025". Whether the item is
    /// enabled for this area and stage decides the isSpine flag passed to the UI.
    /// </summary>
    private void CreateSpineUI(StuffItems stuff) {
        bool isSpine = false;
        AreaItems area = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();

        isSpine = JsonParse.Instance.IsEnableItem(area, stage, stuff);

        GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff);
        GameObject tmp_go     = Instantiate(tmp_prefab) as GameObject;

        SeaFoodSpineUI tmp_ui = tmp_go.AddComponent<SeaFoodSpineUI>();
        tmp_ui.InitSeaFoodSpineUI(stuff, isSpine);
        m_SpineUIList.Add(tmp_ui);
    }

    /// <summary>
    /// Spawns the stuff at the pointer's world position and selects it at once, so the press that
    /// clicked the UI becomes a drag of the new object.
    /// </summary>
    public GameObject CreateStuffFromSeaFoodSpineUI(StuffItems item) {
        GameObject tmp_go = CreateSauce(GameExtern.InputSutff(item));
        tmp_go.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(tmp_go);

        return tmp_go;
    }

    private void LoadSauce(AreaItems area) {

    }

    /// <summary>
    /// Child sprites named Table and Light take a level-suffixed sprite name. For example, a
    /// wait-time level of 3 for I_14002 sets the Table sprite to "I_14002_3".
    /// </summary>
    private void LoadInterior(AreaItems area) {
        GameObject tmp_prefab = MyAssetBundle.LoadPrefab(area.ToString(), "SeaFoodShopInterior");
        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;

        MyAssetBundle.ChangeShader(tmp_go);
        tk2dSprite[] tmp_sprites = tmp_go.GetComponentsInChildren<tk2dSprite>();

        Dictionary<string, int> tmp_dic = new Dictionary<string, int>();
        tmp_dic.Add("I_14002", m_Model.GetItemData().GetWaittimeLv("I_14002"));
        tmp_dic.Add("I_14006", m_Model.GetItemData().GetBonusLv("I_14006"));

        foreach (tk2dSprite sprite in tmp_sprites) {
            if (sprite.name.Equals("Table")) {
                sprite.SetSprite("I_14002_" + tmp_dic["I_14002"]);
            }

            if (sprite.name.Equals("Light")) {
                sprite.SetSprite("I_14006_" + tmp_dic["I_14006"]);
            }
        }
    }

    /// <summary>
    /// Loads numbered prefabs "&lt;item&gt;_&lt;n&gt;_Prefab" for n from 1 to lv, skipping any the
    /// bundle lacks. Level 3 of I_14003 loads parts 1, 2 and 3, and a level of 0 or less loads
    /// nothing. I_14001 and I_14004 at level 4 are a special case: they load parts 1, 3 and 4 and
    /// skip part 2.
    /// </summary>
    private void LoadSpineInterior(int lv, InteriorItems item) {
        switch (item) {
        case InteriorItems.I_14001:
        case InteriorItems.I_14004:
            if (lv == 4) {
                int[] tmp_items = { 1, 3, 4 };

                for (int i = 0; i < tmp_items.Length; i++) {
                    GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), item + "_" + tmp_items[i] + "_Prefab");
                    if (tmp_prefab != null) {
                        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
                        SeaFoodSpineInterior tmp_interior = tmp_go.AddComponent<SeaFoodSpineInterior>();
                        tmp_interior.InitSeaFoodSpineInterior();
                    }
                }
            }
            else {
                for (int i = 1; i <= lv; i++) {
                    GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), item + "_" + i + "_Prefab");
                    if (tmp_prefab != null) {
                        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
                        SeaFoodSpineInterior tmp_interior = tmp_go.AddComponent<SeaFoodSpineInterior>();
                        tmp_interior.InitSeaFoodSpineInterior();
                    }
                }
            }
            break;
        default:
            for (int i = 1; i <= lv; i++) {
                GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), item + "_" + i + "_Prefab");
                if (tmp_prefab != null) {
                    GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
                    SeaFoodSpineInterior tmp_interior = tmp_go.AddComponent<SeaFoodSpineInterior>();
                    tmp_interior.InitSeaFoodSpineInterior();
                }
            }
            break;
        }
    }

    /// <summary>
    /// Each machine is set up only if enabled for this area and stage. The steamed tables are
    /// created before the oyster manager, which is always initialised and told whether the steamer
    /// exists. Both spine UIs are always created.
    /// </summary>
    private void LoadMachine(AreaItems area) {
        int stage = GameExtern.Instance.GetStage();

        bool isGrill = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_14001);
        if (isGrill) {
            SeaFoodGrillManager.Instance.InitSeaFoodManager();
        }

        bool isPot = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_14002);
        if (isPot) {
            SeaFoodPotManager.Instance.InitSeaFoodPotManager();
        }

        bool isSteamer = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_14003);
        if (isSteamer) {
            CreateSteamedTable();
        }

        OysterManager.Instance.InitOysterManager(isSteamer);
        
        bool isStew = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_14004);
        if (isStew) {
            CreateSeaFoodStew();
        }

        bool isWine = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_14005);
        if (isWine) {
            CreateSeaFoodWine();
        }

        CreateSpineUI(StuffItems.S_14025);
        CreateSpineUI(StuffItems.S_14027);
    }

    /// <summary>
    /// The machine info comes from the operation and slot levels. Its SlotCount also sets how many
    /// stew tables are made, and CreateSeaFoodStewTable has positions for four.
    /// </summary>
    private void CreateSeaFoodStew() {
        int tmp_op = m_Model.GetItemData().GetOperationLv(MachineItems.M_14004.ToString());
        int tmp_slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_14004.ToString());
        
        MachineStruct tmp_struct = JsonParse.Instance.GetItemInfo(MachineItems.M_14004, tmp_op, tmp_slot);
        MachineInfo tmp_info = new MachineInfo(tmp_struct);
        
        GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14004_Pot");
        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
        m_SeaFoodStew = tmp_go.AddComponent<SeaFoodStew>();
        m_SeaFoodStew.InitSeaFoodStew(tmp_info);

        CreateSeaFoodStewTable(tmp_struct.SlotCount);
    }

    /// <summary>
    /// Preset glass positions exist only for slot counts 1 to 3. Glass i gets index i, position i
    /// and its own MachineInfo built from the shared struct.
    /// </summary>
    private void CreateSeaFoodWine() {
        List<Vector3> tmp_pos_list = new List<Vector3>();
        int tmp_op = m_Model.GetItemData().GetOperationLv(MachineItems.M_14005.ToString());
        int tmp_slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_14005.ToString());

        MachineStruct tmp_struct = JsonParse.Instance.GetItemInfo(MachineItems.M_14005, tmp_op, tmp_slot);
        switch (tmp_struct.SlotCount) {
        case 1:
            tmp_pos_list.Add(new Vector3(-790f, -258f, -150f));
            break;
        case 2:
            tmp_pos_list.Add(new Vector3(-709f, -258f, -150f));
            tmp_pos_list.Add(new Vector3(-823f, -258f, -155f));
            break;
        case 3:
            tmp_pos_list.Add(new Vector3(-681f, -258f, -150f));
            tmp_pos_list.Add(new Vector3(-790f, -258f, -155f));
            tmp_pos_list.Add(new Vector3(-904f, -258f, -160f));
            break;
        }

        for (int i = 0; i < tmp_struct.SlotCount; i++) {
            MachineInfo tmp_info  = new MachineInfo(tmp_struct);
            GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14005_Glass");
            GameObject tmp_go     = Instantiate(tmp_prefab) as GameObject;

            SeaFoodWine tmp_wine = tmp_go.AddComponent<SeaFoodWine>();
            tmp_wine.InitSeaFoodWine(i, tmp_info, tmp_pos_list[i]);

            m_SeaFoodWine.Add(tmp_wine);
        }
    }

    /// <summary>
    /// Only the glass that is the current collision object is tried. The loop stops after that
    /// glass whether or not it accepted, and acceptance deletes the held object with "success".
    /// </summary>
    private void CheckCollisionSeaFoodWine() {
        for (int i = 0; i < m_SeaFoodWine.Count; i++) {
            if (m_SeaFoodWine[i].gameObject == m_CollisionObj) {
                if (m_SeaFoodWine[i].Collision(m_SelectObj)) {
                    DeleteSelectObj("success");
                }

                break;
            }
        }
    }

    /// <summary>
    /// Names without "UI_" are picked up when they contain "B_", "S_" or "M_14002". UI names are
    /// first gated by the tutorial. Trace: "UI_B_14001" strips to "B_14001" and creates a bowl on a
    /// main table, but returns false, so Update still tests the stew pot and spine UIs.
    /// </summary>
    private bool CollisionObject(GameObject obj) {
        if (!obj.name.Contains("UI_")) { // UI가 아닐때
            if (obj.name.Contains("B_") || obj.name.Contains("S_")) {
                SelectObject(obj);
                return true;
            }
            if (obj.name.Contains("M_14002")) {
                SelectObject(obj);
                return true;
            }
        }
        else {
            string tmp_name = obj.name.Replace("UI_", string.Empty);

            if (!TutorialManager.Instance.IsButtonDown(obj.name)) {
                return false;
            }
            
            switch (tmp_name) {
            case "B_14001":
                CreateBowl(tmp_name, TABLE_TYPE.FIRST);
                break;
            case "B_14002":
                CreateBowl(tmp_name, TABLE_TYPE.THIRD);
                break;
            }

            if (tmp_name.Contains("S_")) {
                // After removing "UI_", the name must exactly match a StuffItems member, or
                // Enum.Parse throws.
                StuffItems tmp_item = (StuffItems)System.Enum.Parse(typeof(StuffItems), tmp_name);
                GameObject tmp_go = CreateSauce(GameExtern.InputSutff(tmp_item));
                tmp_go.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(tmp_go);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A slot is claimed before anything is created. When the table type is full, no bowl, sprite
    /// or sound is made.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type) {
        int tmp_tableID = -1;
        tmp_tableID = GetEmptyTableIndex(type);
        
        if (tmp_tableID == -1) {
            return;
        }

        GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
        MyAssetBundle.ChangeShader(tmp_go);

        Bowl tmp_bowl = tmp_go.AddComponent<Bowl>();
        tmp_go.AddComponent<ShakeBowl>();

        tmp_bowl.InitBowl(id, type, tmp_tableID, GetTablePos(type, tmp_tableID), GetTableScale(type, tmp_tableID), GoodsType.Combine);
        m_BowlList.Add(tmp_bowl);

        tk2dSprite[] tmp_sprites = tmp_go.GetComponentsInChildren<tk2dSprite>();
        // Child sprites whose name contains the id get the bowl's level appended. An id of B_14001
        // at level 2 gives "B_14001_2".
        foreach (tk2dSprite sprite in tmp_sprites) {
            if (sprite.name.Contains(id)) {
                string tmp_str = id + "_" + tmp_bowl.m_Lv;
                sprite.SetSprite(tmp_str);
            }
        }

        switch (id) {
        case "B_14001":
            Sound.Play(SND.SEAFOOD_DISH_1_SND);
            break;
        case "B_14002":
            Sound.Play(SND.SEAFOOD_DISH_2_SND);
            break;
        }
    }

    public void AddBowlList(Bowl bowl) {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// For an appetizer bowl, its key is removed from m_AppetizerDic so AddAppetizer can reuse that
    /// slot. The table slot is not released here; SetEmptyTable does that separately.
    /// </summary>
    public void DeleteBowl(Bowl bowl) {
        if (bowl.gameObject.name.Equals("B_ITEM")) {
            int tmp_key = 0;

            foreach (KeyValuePair<int, GameObject> tmp_item in m_AppetizerDic) {
                if (tmp_item.Value == bowl.gameObject) {
                    tmp_key = tmp_item.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(tmp_key);
        }

        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// Six preset positions. The slot level chooses how many tables are built. Index i picks both
    /// prefab "T_14001_&lt;i+1&gt;" and position i.
    /// </summary>
    private void CreateMainTable() {
        List<Vector3> tmp_table_pos = new List<Vector3>();
        tmp_table_pos.Add(new Vector3(-335.0508f, -179.1324f, -150f));
        tmp_table_pos.Add(new Vector3(-155.9898f, -176.6469f, -150f));
        tmp_table_pos.Add(new Vector3(-306.3568f,  -72f     , -145f));
        tmp_table_pos.Add(new Vector3(-145.7934f,  -68.97049f, -145f));
        tmp_table_pos.Add(new Vector3(-284.393f  , 21.15709f , -140f));
        tmp_table_pos.Add(new Vector3(-137.4623f , 24.18656f , -140f));

        int tmp_slot = m_Model.GetItemData().GetSlotLv(TableItems.T_14001.ToString());
        TableStruct tmp_struct = JsonParse.Instance.GetItemInfo(TableItems.T_14001, tmp_slot);
        for (int i = 0; i < tmp_struct.Slot; i++) {
            GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_14001_" + (i + 1));
            GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
            MyAssetBundle.ChangeShader(tmp_go);

            Tables tmp_table = tmp_go.AddComponent<Tables>();
            tmp_table.InitTables(TableItems.T_14001, 
                                 tmp_table_pos[i], 
                                 new Vector3(1f, 1f, 1f));
            m_MainTable.Add(tmp_table);
        }
    }

    /// <summary>
    /// Stew tables have no prefab; they are empty objects used as anchors. Their scale shrinks 0.1
    /// per index (1, 0.9, 0.8, 0.7), and GetTableScale reads it back for SECOND-type bowls.
    /// </summary>
    private void CreateSeaFoodStewTable(int slot) {
        List<Vector3> tmp_table_pos = new List<Vector3>();
        tmp_table_pos.Add(new Vector3(-534.8561f, -205.3106f, -160f));
        tmp_table_pos.Add(new Vector3(-494.6212f, -115.6443f, -155f));
        tmp_table_pos.Add(new Vector3(-453.2368f,  -37.4736f, -150f));
        tmp_table_pos.Add(new Vector3(-422.1985f,  32.64999f, -145f));

        for (int i = 0; i < slot; i++) {
            GameObject tmp_go = new GameObject();
            Tables tmp_table = tmp_go.AddComponent<Tables>();

            float tmp_scale = 1f - (i * 0.1f);

            tmp_table.InitTables(TableItems.T_0000, 
                                 tmp_table_pos[i],
                                 new Vector3(tmp_scale, tmp_scale, 1f));
            m_StewTable.Add(tmp_table);
        }
    }

    /// <summary>
    /// Index i picks both prefab "T_14002_&lt;i+1&gt;" and position i. The count comes from the
    /// T_14002 slot level.
    /// </summary>
    private void CreateSteamedTable() {
        List<Vector3> tmp_table_pos = new List<Vector3>();
        tmp_table_pos.Add(new Vector3(633.9564f, -217.6733f, -150f));
        tmp_table_pos.Add(new Vector3(574f     , -133.1061f, -149f));
        tmp_table_pos.Add(new Vector3(515.7638f,  -56.64901f, -148f));
        tmp_table_pos.Add(new Vector3(464.4636f,   12.67453f, -147f));
        
        int tmp_slot = m_Model.GetItemData().GetSlotLv(TableItems.T_14002.ToString());
        TableStruct tmp_struct = JsonParse.Instance.GetItemInfo(TableItems.T_14002, tmp_slot);
        for (int i = 0; i < tmp_struct.Slot; i++) {
            GameObject tmp_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_14002_" + (i + 1));
            
            GameObject tmp_go = Instantiate(tmp_prefab) as GameObject;
            MyAssetBundle.ChangeShader(tmp_go);
            Tables tmp_table = tmp_go.AddComponent<Tables>();
            
            tmp_table.InitTables(TableItems.T_14002, 
                                 tmp_table_pos[i], 
                                 new Vector3(1f, 1f, 1f));
            m_SteamedTable.Add(tmp_table);
        }
    }

    /// <summary>
    /// Frees the slot named by the bowl's table type and table index, so GetEmptyTableIndex can
    /// hand it out again.
    /// </summary>
    public void SetEmptyTable(Bowl bowl) {
        switch (bowl.m_TableType) {
        case TABLE_TYPE.FIRST:
            m_MainTable[bowl.m_TableID].Empty = true;
            break;
        case TABLE_TYPE.SECOND:
            m_StewTable[bowl.m_TableID].Empty = true;
            break;
        case TABLE_TYPE.THIRD:
            m_SteamedTable[bowl.m_TableID].Empty = true;
            break;
        }
    }

    /// <summary>
    /// Returns the first empty slot of the given type and marks it occupied immediately, so two
    /// calls never return the same index. Returns -1 when every slot is taken.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type) {
        List<Tables> tmp_list = null;

        switch (type) {
        case TABLE_TYPE.FIRST:
            tmp_list = m_MainTable;
            break;
        case TABLE_TYPE.SECOND:
            tmp_list = m_StewTable;
            break;
        case TABLE_TYPE.THIRD:
            tmp_list = m_SteamedTable;
            break;
        }

        for (int i = 0; i < tmp_list.Count; i++) {
            if (tmp_list[i].Empty) {
                tmp_list[i].Empty = false;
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
            pos = m_StewTable[idx].GetObjPos();
            break;
        case TABLE_TYPE.THIRD:
            pos = m_SteamedTable[idx].GetObjPos();
            break;
        }

        // The bowl gets one unit lower z than its table. For example, a table at z -150 puts the
        // bowl at -151.
        pos.z--;
        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx) {
        Vector3 scale = Vector3.zero;

        switch (type) {
        case TABLE_TYPE.FIRST:
            // Integer division shrinks main-table bowls per row of two: idx 0 and 1 give 0.98, 2
            // and 3 give 0.87, 4 and 5 give 0.76.
            float tmp_scale1 = 0.98f - ((idx / 2) * 0.11f);
            scale = new Vector3(tmp_scale1, tmp_scale1, 1f);
            break;
        case TABLE_TYPE.THIRD:
            // Steamed-table bowls shrink per index: 0.98, 0.88, 0.78, 0.68.
            float tmp_scale3 = 0.98f - (idx * 0.1f);
            scale = new Vector3(tmp_scale3, tmp_scale3, 1f);
            break;
        case TABLE_TYPE.SECOND:
            scale = m_StewTable[idx].GetObjScale();
            break;
        }

        return scale;
    }

    /// <summary>
    /// Only normal stages 7 and 12 show the image tutorial, after a 0.5 second delay invoked by
    /// method name.
    /// </summary>
    public void ShowImageShot() {
        if (GameExtern.Instance.NormalStage == 7 ||
            GameExtern.Instance.NormalStage == 12) {
            Invoke("DelayImageTutorial", 0.5f);
        }
    }

    /// <summary>
    /// Pauses the oysters before the image tutorial opens for the current normal stage.
    /// </summary>
    public void DelayImageTutorial() {
        OysterManager.Instance.Pause();
        ImageTutorialManager.Instance.InitImageTutorialManager(GameExtern.Instance.NormalStage);    
    }
}
