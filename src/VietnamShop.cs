/*
 * Sets up and runs a shop scene on top of GameManager. InitVietnamShop builds the scene from asset
 * bundles, using the current area and stage to decide which items and machines are enabled. Update
 * then handles input each frame: a press either starts dragging a bowl or item or is passed to a
 * machine, and a release checks the dragged object against customers, bowls, the grill and the
 * trash before letting it go. Bowls claim slots in four table lists through GetEmptyTableIndex,
 * and SetEmptyTable releases them. Appetizer bowls also sit in a dictionary of two fixed slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class VietnamShop : GameManager {

    private VietnamNoodle           m_VietnamNoodle;
    private ChagioMachine           m_ChagioMachine;
    private Nuocmia                 m_Nuocmia;
    private Sound                   m_VietnamBgm;
    private VietnamSpineUI          m_SpineUI;
    /// <summary>
    /// The two fixed spots for appetizer bowls. The index into this array is the same as the key in
    /// m_AppetizerDic.
    /// </summary>
    private Vector3[]               m_AppetizerPos = new Vector3[] { new Vector3(450f, -488,-120), new Vector3(552f, -492, -130) };

    /// <summary>
    /// Every live bowl, appetizer bowls included. Update's drop check and nearest-object lookup
    /// search this list.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// The four table lists match TABLE_TYPE FIRST to FOURTH in that order. A bowl's m_TableID
    /// indexes into the list for its type.
    /// </summary>
    private List<Tables> m_PhoTable = new List<Tables>();
    private List<Tables> m_BaguetteTable = new List<Tables>();
    private List<Tables> m_ChagioTable = new List<Tables>();
    private List<Tables> m_NuocmiaTable = new List<Tables>();

    /// <summary>
    /// Maps slot index 0 or 1 to the appetizer bowl in that slot. AddAppetizer keeps it to at most
    /// two entries.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    //---------------------------------------------------------------------------
    private void Awake() {
    }

    //---------------------------------------------------------------------------
    void Start() {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    //---------------------------------------------------------------------------
    void Update() {

        // This runs before the game-state return below, so the middle-button cheat works even
        // while paused or after game over.
        if(Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }
        

        // While the game is over, timed out, not started or paused, this skips input, dragging and
        // UpdateReduceMasterScore.
        if(m_bGameOver || m_bTimeOver || m_bPlayGame == false || m_bPause == true) return;

        // 입력 체크
        CheckTouch();
        
        // A new press with nothing dragged. A raycast with a zero direction only tests the
        // collider under the cursor point.
        if(m_bDown && m_SelectObj == null) {
            Vector3 clicked = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(clicked , Vector3.zero);

            if(hit.collider != null) {
                // CollisionObject starts a drag or handles a UI button. Only when it returns false
                // is the hit compared against the machines and the spine UI.
                if(!CollisionObject(hit.collider.gameObject)) {
                    if(m_VietnamNoodle != null && hit.collider.gameObject == m_VietnamNoodle.gameObject)
                    {
                        m_VietnamNoodle.ClickNoodlePotMachine();
                    }
                    if(m_Nuocmia != null && hit.collider.gameObject == m_Nuocmia.gameObject)
                    {
                        m_Nuocmia.ClickNuocmia();
                    }
                    if(m_ChagioMachine != null && hit.collider.gameObject == m_ChagioMachine.gameObject)
                    {
                        m_ChagioMachine.ClickChagioMachine();
                    }
                    if(m_SpineUI != null && hit.collider.gameObject == m_SpineUI.gameObject)
                    {
                        m_SpineUI.ClickVietnamSpineUI();
                    }    
                }
            }
            else {
                // A press on empty space falls back to FindNearObject over the bowl list, passing
                // the appetizer bowl name.
                FindNearObject(m_BowlList, "B_ITEM");
            } 
        }

        // On release a dragged object is resolved. While the button is held, the else branch keeps
        // moving it.
        if(m_bUp) {
            if(m_SelectObj) {
                // The tutorial can refuse a drop onto the object under the drag. The drag is then
                // cancelled and the rest of the frame is skipped, including
                // UpdateReduceMasterScore.
                if(m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
                {
                    RemoveSelectObj();
                    return;
                }
                
                CustomerManager.Instance.CheckCollisionCustomer();

                // The drop is checked against customers, bowls, the grill and the trash, in that
                // order. The bowl check reports the stuff item it accepted, or None.
                StuffItems collistion_item = CheckCollisionBowl(m_BowlList);

                VietnamGrillManager.Instance.CheckCollisionVietnamGrill();


                if(collistion_item != StuffItems.None)
                {
                    // A sound plays only when a bowl took the item.
                    CollisonBowlSound(collistion_item);
                }

                CheckCollisionTrash();

                // 드래그 해제
                RemoveSelectObj();
            }
        }
        else {
            MoveSelectObj();
        }

        UpdateReduceMasterScore();

    }

    //-----------------------------------------------------------------------
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        // Picks the drop sound by item. Any item not listed gets the default sound; for example,
        // S_15016 plays VIET_SYRUP_SND and S_15001 plays SEAFOOD_SIDE_MOVE_2_SND.
        switch(stuff_item)
        {
            case StuffItems.S_15003:
                Sound.Play(SND.VIET_STCOK_3_SND);
                break;
            case StuffItems.S_15002:
            case StuffItems.S_15004:
            case StuffItems.S_15005:
            case StuffItems.S_15006:
            case StuffItems.S_15007:
            case StuffItems.S_15008:
            case StuffItems.S_15010:
            case StuffItems.S_15013:
                Sound.Play(SND.VIET_SIDEMOVE_1_SND);
                break;
            case StuffItems.S_15015:
            case StuffItems.S_15020:
                Sound.Play(SND.VIET_SIDEMOVE_2_SND);
                break;
            case StuffItems.S_15016:
            case StuffItems.S_15017:
                Sound.Play(SND.VIET_SYRUP_SND);
                break;
            default:
                Sound.Play(SND.SEAFOOD_SIDE_MOVE_2_SND);
                break;
        }
    }

    //-----------------------------------------------------------------------
    public void PauseGame() {
        // Only the m_Nuocmia machine is paused here. It is set in LoadMachine during
        // InitVietnamShop and is not null-checked, so this needs InitVietnamShop to have run
        // first.
        m_Nuocmia.Pause();
    }
    //-----------------------------------------------------------------------
    public void ResumeGame() {
        m_Nuocmia.Resume();
    }
    //-----------------------------------------------------------------------

    public void PauseSound(SOUND_TYPE type) {

        // Only the BGM type is handled; other sound types are ignored.
        if(type == SOUND_TYPE.BGM) {
            if(m_VietnamBgm) {
                m_VietnamBgm.Pause();
            }
        } 

    }

    //-----------------------------------------------------------------------
    public void ResumeSound(SOUND_TYPE type) {

        if(type == SOUND_TYPE.BGM) {
            if(m_VietnamBgm) {
                m_VietnamBgm.Resume();
            }
            else {
                // If no BGM handle exists yet, resuming starts the BGM again and keeps the new
                // handle.
                m_VietnamBgm = Sound.Play(SND.VIET_BGM_SND, true);
            }
        }

    }

    //-----------------------------------------------------------------------
    public void InitVietnamShop() {

        // The base setup calls come before reading the area, and the area then drives every loader
        // below. The hall loads before the machines, and CreateMainTable runs after them.
        LoadOpen();
        InitGame();

        AreaItems area = GameExtern.Instance.AreaItem;

        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);

        CreateAppetizer();
        CreateMainTable();

        // bgm start
        m_VietnamBgm = Sound.Play(SND.VIET_BGM_SND, true);

        // 1초뒤에 가게 오픈하는 연출
        Invoke("OpenAnimation", 1f);

        LoadVietnamInterior();
    }

    //-----------------------------------------------------------------------
    private void LoadVietnamInterior()
    {
        // Two decorative prefabs for the area. A name that fails to load is skipped. The instances
        // are not kept.
        string[] vietnam_interior = {"WaterFall", "WaterFall_Front"};
        for(int i = 0; i < vietnam_interior.Length; ++i)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), vietnam_interior[i]);
            if(obj != null)
            {
                GameObject goWaterFall = Instantiate(obj);
                MyAssetBundle.ChangeShader(goWaterFall.gameObject);
            }
        }
    }

    //-----------------------------------------------------------------------
    private void CreateAppetizer()
    {
        // If either item is in the use list, both appetizer slots are filled at the start.
        if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0044)
            || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0044))
        {
            for(int i = 0; i < 2; ++i)
            {
                AddAppetizer();    
            }
        }
    }

    //-----------------------------------------------------------------------
    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;    
    }

    //-----------------------------------------------------------------------
    public void SetAddAppetizerPos()
    {
        // Finds the lowest free appetizer slot and sets it as the end point of the bezier move. If
        // both slots are taken, pos_idx stays 0 and slot 0's position is used. For example, with
        // key 0 taken and key 1 free, the end point is m_AppetizerPos[1].
        int pos_idx = 0;
        for(int i = 0; i < 2; ++i)
        {
            if(!m_AppetizerDic.ContainsKey(i))
            {
                pos_idx = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[pos_idx]);
    }

    //-----------------------------------------------------------------------
    public void AddAppetizer()
    {
        // Does nothing once two appetizers exist. Otherwise it loads the "B_ITEM" prefab and
        // places it in the lowest free slot: with an empty dictionary the first call uses slot 0
        // and the second uses slot 1.
        if(m_AppetizerDic.Count < 2)
        {
            GameObject goBowl = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject goBowlClone = (GameObject)Instantiate(goBowl);
            MyAssetBundle.ChangeShader(goBowlClone.transform.gameObject);

            int pos_idx = 0;
            for(int i = 0; i < 2; ++i)
            {
                if(!m_AppetizerDic.ContainsKey(i))
                {
                    pos_idx = i;
                    break;
                }
            }

            Bowl bowl = goBowlClone.AddComponent<Bowl>() as Bowl;
            bowl.InitBowl(m_AppetizerPos[pos_idx], new Vector3(1f, 1f, 1f));
            // The bowl goes into both m_BowlList and m_AppetizerDic. DeleteBowl takes it out of
            // both.
            AddBowlList(bowl);
            m_AppetizerDic.Add(pos_idx, goBowlClone);
        }
    }

    //-----------------------------------------------------------------------
    private void LoadHallBg(AreaItems area)
    {
        // The stage is read once and shared by every LoadSauceUI call below.
        int stage = GameExtern.Instance.GetStage();
        GameObject hall_bg = MyAssetBundle.LoadPrefab(area.ToString(), "VietnamShopHall");
        GameObject harll_bg = (GameObject)Instantiate(hall_bg);
        MyAssetBundle.ChangeShader(harll_bg.transform.gameObject);

        CreateTrash();

        LoadSauceUI(area, stage, BowlItems.B_15001, false);
        LoadSauceUI(area, stage, BowlItems.B_15002, false);
        // Only the result for B_15003 is used. When it is true, the tables for the SECOND type are
        // built.
        if(LoadSauceUI(area, stage, BowlItems.B_15003, true))
        {
            CreateBaguetteTable();
        }
        
        LoadSauceUI(area, stage, StuffItems.S_15004, false);
        LoadSauceUI(area, stage, StuffItems.S_15005, false);
        LoadSauceUI(area, stage, StuffItems.S_15006, false);
        LoadSauceUI(area, stage, StuffItems.S_15007, false);
        LoadSauceUI(area, stage, StuffItems.S_15008, false);
        LoadSauceUI(area, stage, StuffItems.S_15009, false);
        LoadSauceUI(area, stage, StuffItems.S_15012, false);
        LoadSauceUI(area, stage, StuffItems.S_15015, false);
        LoadSauceUI(area, stage, StuffItems.S_15020, false);
        LoadSauceUI(area, stage, StuffItems.S_15021, true);

        // The spine UI for S_15003 is always created; its enabled state is decided inside
        // CreateSpineUI.
        CreateSpineUI(StuffItems.S_15003);
    }

    //-----------------------------------------------------------------------
    private void CreateSpineUI(StuffItems stuff)
    {
        bool enable = false;

        AreaItems area = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();
        // The enabled state comes from the JSON data for the current area and stage.
        enable = JsonParse.Instance.IsEnableItem(area, stage, stuff);

        // The prefab name is "UI_" plus the enum name, for example "UI_S_15003". The component is
        // added at runtime and kept in m_SpineUI so Update can send clicks to it.
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff);
        GameObject goSpineUI = Instantiate(obj);

        m_SpineUI = goSpineUI.AddComponent<VietnamSpineUI>();
        m_SpineUI.InitVietnamSpineUI(stuff, enable);    
    }

    //-----------------------------------------------------------------------
    public GameObject CreateStuffFromVietnamSpineUI(StuffItems item)
    {
        // Creates the item under the cursor and starts dragging it, the same path CollisionObject
        // uses for UI sauce buttons. The object is returned to the caller.
        GameObject obj = CreateSauce(GameExtern.InputSutff(item));
        obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(obj);

        return obj;
    }


    //-----------------------------------------------------------------------
    private void LoadSauce(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // Each of these two items is created once, and only when the JSON data enables it for this
        // area and stage.
        if(JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_15016))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_15016));
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_15017))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_15017));
        }
    }

    //-----------------------------------------------------------------------
    private void LoadInterior(AreaItems area)
    {
        // Interior
        GameObject in_go = MyAssetBundle.LoadPrefab(area.ToString(), "VietnamShopInterior");
        GameObject intori = (GameObject)Instantiate(in_go);
        MyAssetBundle.ChangeShader(intori.transform.gameObject);
       
        // Each child sprite with one of the names below is switched to "<item>_<level>". For
        // example, if GetBonusLv("I_15003") returns 2, Flowerpot shows "I_15003_2". Children with
        // any other name keep their sprite.
        tk2dSprite[] sprite = intori.GetComponentsInChildren<tk2dSprite>();
        Dictionary<string, int> dicItemLv = new Dictionary<string, int>();
        // Each entry uses its own level getter: playtime, waittime or bonus.
        dicItemLv.Add("I_15001",m_Model.GetItemData().GetPlaytimeLv("I_15001"));
        dicItemLv.Add("I_15002",m_Model.GetItemData().GetWaittimeLv("I_15002"));
        dicItemLv.Add("I_15003",m_Model.GetItemData().GetBonusLv("I_15003"));
        dicItemLv.Add("I_15004",m_Model.GetItemData().GetPlaytimeLv("I_15004"));
        dicItemLv.Add("I_15005",m_Model.GetItemData().GetWaittimeLv("I_15005"));
        dicItemLv.Add("I_15006",m_Model.GetItemData().GetBonusLv("I_15006"));
        
        foreach(tk2dSprite inspect in sprite) {
            if(inspect.name.Equals("Noodle")) {
                inspect.SetSprite("I_15001_" + dicItemLv["I_15001"]);
            }
            if(inspect.name.Equals("Table")) {
                inspect.SetSprite("I_15002_" + dicItemLv["I_15002"]);
            }
            if(inspect.name.Equals("Flowerpot")) {
                inspect.SetSprite("I_15003_" + dicItemLv["I_15003"]);
            }
            if(inspect.name.Equals("Statue")) {
                inspect.SetSprite("I_15004_" + dicItemLv["I_15004"]);
            }
            if(inspect.name.Equals("Bamboo")) {
                inspect.SetSprite("I_15005_" + dicItemLv["I_15005"]);
            }
            if(inspect.name.Equals("Light")) {
                inspect.SetSprite("I_15006_" + dicItemLv["I_15006"]);
            }
        }
    }

    //-----------------------------------------------------------------------
    private void LoadMachine(AreaItems area)
    {
        // The noodle pot is always created. The grill, Chagio and Nuocmia are created with an
        // enabled flag read from the JSON data.
        int stage = GameExtern.Instance.GetStage();

        // 국수 솥 생성
        CreateNoodlePot();

        bool enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_15002);
        VietnamGrillManager.Instance.InitVietnamGrillManager(enable);

        enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_15003);
        CreateChagioMachine(enable);

        enable = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_15004);
        CreateNuocmia(enable);
    }

    //-----------------------------------------------------------------------
    private void CreateNoodlePot()
    {
        GameObject go = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_15001_Prefab");
        GameObject go_pot = (GameObject)Instantiate(go);
        m_VietnamNoodle = go_pot.AddComponent<VietnamNoodle>() as VietnamNoodle;

        // The machine's operation and slot levels from the model pick its stats from the JSON
        // data, and these are wrapped in a MachineInfo for the pot.
        int operation_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_15001.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_15001.ToString());
        MachineStruct machine_info = JsonParse.Instance.GetItemInfo(MachineItems.M_15001, operation_level, slot_level);
        MachineInfo pot_info = new MachineInfo(machine_info);
        m_VietnamNoodle.InitNoodlePot(pot_info);
    }
    //-----------------------------------------------------------------------
    private void CreateChagioMachine(bool open)
    {
        GameObject go = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_15003_Prefab");
        GameObject goMachine = (GameObject)Instantiate(go);
        m_ChagioMachine = goMachine.AddComponent<ChagioMachine>() as ChagioMachine;


        // If anything from the level lookup through init throws, the machine falls back to the
        // parameterless InitChagioMachine and no Chagio tables are built.
        try {
            int operation_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_15003.ToString());
            int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_15003.ToString());
            MachineStruct machine_info = JsonParse.Instance.GetItemInfo(MachineItems.M_15003, operation_level, slot_level);
            MachineInfo pot_info = new MachineInfo(machine_info);
            m_ChagioMachine.InitChagioMachine(pot_info, open);

        // 카주 슬롯 갯수만큼 생성 준비
        if(open)
            {
                // One table slot is built per machine slot, and only when the machine is enabled.
                CreateChagioTable(pot_info.SlotCount);
            }
        } catch {
            m_ChagioMachine.InitChagioMachine();
        }

        
    }

    //-----------------------------------------------------------------------
    private void CreateNuocmia(bool open)
    {
        GameObject go = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_15004_Prefab");

        GameObject goMachine = (GameObject)Instantiate(go);
        m_Nuocmia = goMachine.AddComponent<Nuocmia>() as Nuocmia;

        // Same pattern as the Chagio machine: on any exception the machine gets the parameterless
        // init and no tables. The slot count is read from machine_info here.
        try {
            int operation_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_15004.ToString());
            int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_15004.ToString());
            MachineStruct machine_info = JsonParse.Instance.GetItemInfo(MachineItems.M_15004, operation_level, slot_level);
            MachineInfo pot_info = new MachineInfo(machine_info);
            m_Nuocmia.InitNuocmia(pot_info, open);
            
            if(open)
            {
                CreateNuocmiaTable(machine_info.SlotCount);
            }
        } catch {
            m_Nuocmia.InitNuocmia();
        }
     }
    //---------------------------------------------------------------------------
    // 카주 슬롯 수 만큼 위치 생성
    private void CreateChagioTable(int slot)
    {
        // Four fixed positions, so slot must be at most 4. Later slots are placed further up, with
        // higher z, and each shrinks by 0.05: slot index 3 gets scale 0.85.
        List<Vector3> tablePos = new List<Vector3>();
        tablePos.Add(new Vector3(839.0699f, -252.339f, -150));
        tablePos.Add(new Vector3(765.548f, -160.2438f, -148));
        tablePos.Add(new Vector3(696.2293f, -68.48241f, -146));
        tablePos.Add(new Vector3(636.3591f, 13.12161f, -144));
        
        for(int i = 0; i < slot; ++i)
        {
            // These slots are empty GameObjects with no prefab; they only hold a position and a
            // scale for the bowls.
            GameObject go = new GameObject();
            Tables tables = go.AddComponent<Tables>() as Tables;
            float scale = 1f - i * 0.05f;
            tables.InitTables(TableItems.T_0000, tablePos[i], new Vector3(scale, scale, 1f));
            m_ChagioTable.Add(tables);
        }
    }

    //-----------------------------------------------------------------------
    private bool CollisionObject(GameObject obj)
    {
        // Scene objects whose names contain "B_" or "S_" start a drag and return true. Names with
        // "UI_" are treated as buttons.
        if(obj.name.Contains("UI_") == false)
        {
            if(obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                 SelectObject(obj);
                return true;
            }
        }
        else
        {
            // Removes the "UI_" prefix, so "UI_B_15003" becomes "B_15003".
            string inspect = obj.name.Replace("UI_", string.Empty);

            if(!TutorialManager.Instance.IsButtonDown(obj.name)) return false;

            // Bowl buttons create a bowl on a table and fall through to return false, so no drag
            // starts. B_15001 and B_15002 use FIRST tables, and B_15003 uses SECOND.
            switch(inspect)
            {
                case "B_15001":
                    CreateBowl(inspect, TABLE_TYPE.FIRST);
                    break;
                case "B_15002":
                    CreateBowl(inspect, TABLE_TYPE.FIRST);
                    break;
                case "B_15003":
                    CreateBowl(inspect, TABLE_TYPE.SECOND);
                    break;
            }

            if(inspect.Contains("S_"))
            {
                // Enum.Parse throws when the name left after the prefix is not a StuffItems
                // member.
                StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), inspect);
                GameObject go = CreateSauce(GameExtern.InputSutff(item));
                go.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(go);
                return true;
            }
        }

        return false;
    }

    //------------------------------------------------------------------------------
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // Claims a table slot before loading anything. If every table of that type is taken, no
        // bowl is created.
        int emptyTableIdx = -1;

        // 비워 있는 테이블 받아오기(자리가 없는 경우를 대비)
        emptyTableIdx = GetEmptyTableIndex(type);
        if(emptyTableIdx == -1) {
            return;
        }

        GameObject goBowl = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject goBowlClone = (GameObject)Instantiate(goBowl);
        MyAssetBundle.ChangeShader(goBowlClone.transform.gameObject);


        Bowl bowl = goBowlClone.AddComponent<Bowl>() as Bowl;
        goBowlClone.AddComponent<ShakeBowl>();
        // The position and scale come from the claimed slot, and the slot index is stored in the
        // bowl so SetEmptyTable can free it later.
        bowl.InitBowl(id, type, emptyTableIdx, GetTablePos(type, emptyTableIdx), GetTableScale(type, emptyTableIdx), GoodsType.Combine);
        m_BowlList.Add(bowl);

        tk2dSprite[] inspect = goBowlClone.GetComponentsInChildren<tk2dSprite>();
        foreach(tk2dSprite sprite in inspect) {
            // Sprites whose names contain the id are set to id plus level. For example, B_15002 at
            // m_Lv 3 shows "B_15002_3".
            if(sprite.name.Contains(id)) {
                string sprite_name = id + "_" + bowl.m_Lv;
                sprite.SetSprite(sprite_name);
            }
        }

        switch(id) {
            case "B_15001" : Sound.Play(SND.VIET_BOWL_SND); break;
            case "B_15002" : Sound.Play(SND.VIET_DISH_1_SND); break;
            case "B_15003" : Sound.Play(SND.VIET_DISH_2_SND); break;
        }
    }

    //------------------------------------------------------------------------------
    private bool CreateBowl(string id, TABLE_TYPE table_type, StuffItems item)
    {
        // Works like the public CreateBowl, but the bowl starts with one stuff item and no sound
        // plays. It returns false when no table slot is free, and then nothing is created.
        int emptyTableIdx = -1;

        // 비워 있는 테이블 받아오기(자리가 없는 경우를 대비)
        emptyTableIdx = GetEmptyTableIndex(table_type);
        if(emptyTableIdx == -1) {
            return false;
        }

        StuffInfo stuff = GameExtern.InputSutff(item);

        GameObject goBowl = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject goBowlClone = (GameObject)Instantiate(goBowl);
        MyAssetBundle.ChangeShader(goBowlClone.transform.gameObject);


        Bowl bowl = goBowlClone.AddComponent<Bowl>() as Bowl;
        goBowlClone.AddComponent<ShakeBowl>();
        bowl.InitBowl(id, table_type, emptyTableIdx, GetTablePos(table_type, emptyTableIdx), GetTableScale(table_type, emptyTableIdx), GoodsType.Combine);
        bowl.AddStuff(stuff);
        
        m_BowlList.Add(bowl);

        tk2dSprite[] inspect = goBowlClone.GetComponentsInChildren<tk2dSprite>();
        foreach(tk2dSprite sprite in inspect) {
            if(sprite.name.Contains(id)) {
                string sprite_name = id + "_" + bowl.m_Lv;
                sprite.SetSprite(sprite_name);
            }
        }

        return true;
    }

    //------------------------------------------------------------------------------
    public void AddBowlList(Bowl bowl) 
    {
        // AddAppetizer registers its bowls through this. They then take part in the same collision
        // and proximity checks as table bowls.
        m_BowlList.Add(bowl);
    }

    //------------------------------------------------------------------------------
    public void DeleteBowl(Bowl bowl)
    {
        // For appetizer bowls, the dictionary key is found by matching the object. If nothing
        // matches, key stays 0 and slot 0's entry is removed.
        if(bowl.gameObject.name.Equals("B_ITEM"))
        {
            int key = 0;
            foreach(KeyValuePair<int, GameObject> temp in m_AppetizerDic)
            {
                if(temp.Value == bowl.gameObject)
                {
                    key = temp.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(key);
        }

        // This does not free the bowl's table slot; that is done through SetEmptyTable.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    //---------------------------------------------------------------------------
    // 베트남 국수, 빵 테이블
    private void CreateMainTable()
    {
        // Six positions in two rows of three: front row at z -150, back row at z -140. The JSON
        // slot count for the current slot level must not exceed six.
        List<Vector3> tablePos = new List<Vector3>();
        tablePos.Add(new Vector3(-375.1978f, -222.277f, -150));
        tablePos.Add(new Vector3(-198.5438f, -222.277f, -150));
        tablePos.Add(new Vector3(-18.50626f, -222.277f, -150));
        tablePos.Add(new Vector3(-333.004f, -107.4226f, -140));
        tablePos.Add(new Vector3(-176.3513f, -107.4226f, -140));
        tablePos.Add(new Vector3(-16.511f, -107.4226f, -140));


        int slot_level = m_Model.GetItemData().GetSlotLv(TableItems.T_15001.ToString());
        TableStruct temp_pho_table = JsonParse.Instance.GetItemInfo(TableItems.T_15001, slot_level);
        for(int i = 0; i < temp_pho_table.Slot; ++i) {

            // Each slot has its own prefab, named T_15001_1 upward.
            GameObject in_go  = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_15001_" + (i + 1));

            GameObject ctable = (GameObject)Instantiate(in_go);
            MyAssetBundle.ChangeShader(ctable.transform.gameObject);

            Tables pho_table = ctable.AddComponent<Tables>() as Tables;
            pho_table.InitTables(TableItems.T_15001, tablePos[i], new Vector3(1f, 1f, 1f));
            m_PhoTable.Add(pho_table);
        }
    }

    //---------------------------------------------------------------------------
    // 베트남 국수, 빵 테이블
    private void CreateBaguetteTable()
    {
        // Three positions, and one prefab shared by all slots. Table scale drops by 0.1 per slot:
        // 1, 0.9, 0.8.
        List<Vector3> tablePos = new List<Vector3>();
        tablePos.Add(new Vector3(505.9841f, -243.0474f, -150));
        tablePos.Add(new Vector3(450.0409f, -121.4553f, -145));
        tablePos.Add(new Vector3(399.3423f, -11.45526f, -140));


        int slot_level = m_Model.GetItemData().GetSlotLv(TableItems.T_15002.ToString());
        TableStruct temp_Baguette_table = JsonParse.Instance.GetItemInfo(TableItems.T_15002, slot_level);
        GameObject in_go  = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_15002");
        for(int i = 0; i < temp_Baguette_table.Slot; ++i) {

            GameObject ctable = (GameObject)Instantiate(in_go);
            MyAssetBundle.ChangeShader(ctable.transform.gameObject);

            Tables baguette_table = ctable.AddComponent<Tables>() as Tables;
            float scale = 1f - i * 0.1f;
            baguette_table.InitTables(TableItems.T_15002, tablePos[i], new Vector3(scale, scale, 1f));
            m_BaguetteTable.Add(baguette_table);
        }
    }

    //---------------------------------------------------------------------------
    // 누옥마 위치 생성
    private void CreateNuocmiaTable(int slot)
    {
        // Three positions, so slot must be at most 3. Like the Chagio slots, these are empty
        // objects scaled 1, 0.9, 0.8.
        List<Vector3> tablePos = new List<Vector3>();
        tablePos.Add(new Vector3(-791.8793f, -212.1638f, -104f));
        tablePos.Add(new Vector3(-730.1959f, -131.4529f, -103));
        tablePos.Add(new Vector3(-668.7234f, -58.53328f, -102));
        
        for(int i = 0; i < slot; ++i)
        {
            GameObject go = new GameObject();
            Tables tables = go.AddComponent<Tables>() as Tables;
            float scale = 1f - i * 0.1f;
            tables.InitTables(TableItems.T_0000, tablePos[i], new Vector3(scale, scale, 1f));
            m_NuocmiaTable.Add(tables);
        }
    }

    //------------------------------------------------------------------------------
    public void SetEmptyTable(Bowl bowl)
    {
        // The counterpart of GetEmptyTableIndex: it marks the bowl's slot free again, using its
        // table type and table ID.
        switch(bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_PhoTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.SECOND:
                m_BaguetteTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.THIRD:
                m_ChagioTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.FOURTH:
                m_NuocmiaTable[bowl.m_TableID].Empty = true;
                break;
        }
    }

    //-----------------------------------------------------------------------------------
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        // Returns the first free slot and marks it taken in the same step, so each call claims a
        // slot that must later be freed with SetEmptyTable. For example, with tables [taken, free,
        // free], it returns 1 and only slot 2 stays free.
        List<Tables> tableList = null;
        switch(type)
        {
            case TABLE_TYPE.FIRST:
                tableList = m_PhoTable;
                break;
            case TABLE_TYPE.SECOND:
                tableList = m_BaguetteTable;
                break;
            case TABLE_TYPE.THIRD:
                tableList = m_ChagioTable;
                break;
            case TABLE_TYPE.FOURTH:
                tableList = m_NuocmiaTable;
                break;

        }

        // A type not handled above leaves tableList null.
        for(int i = 0; i < tableList.Count; ++i)
        {
            if(tableList[i].Empty == true){
                tableList[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    // 위치 얻어온다
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        // Reads the position from the table at idx in the list for that type.
        Vector3 pos = Vector3.zero;

        switch(type)
        {
            case TABLE_TYPE.FIRST:
                pos = m_PhoTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.SECOND:
                pos = m_BaguetteTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.THIRD:
                pos = m_ChagioTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.FOURTH:
                pos = m_NuocmiaTable[idx].GetObjPos();
                break;

        }

        // The bowl's z is set one unit below its table's z, so it does not share the table's
        // depth.
        pos.z -= 1;

        return pos;
    }

    // Scale을 얻어온다
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // A type not handled below returns Vector3.zero.
        Vector3 scale = Vector3.zero;

        switch(type)
        {
            case TABLE_TYPE.FIRST:
                // The scale depends on the row: integer division gives idx 0 to 2 a scale of 1.0
                // and idx 3 to 5 a scale of 0.9.
                float g = 1f - (idx / 3) * 0.1f;
                scale = new Vector3(g, g, 1f);
                break;
            case TABLE_TYPE.SECOND:
                // Bowls here are one step smaller than their tables: idx 0 gives 0.9 and idx 2
                // gives 0.7, while the tables are 1.0 and 0.8.
                float y = 0.9f - (idx) * 0.1f;
                scale = new Vector3(y, y, 1f);
                break;
            case TABLE_TYPE.THIRD:
                // The Chagio and Nuocmia slots simply copy the scale already stored on their
                // table.
                scale = m_ChagioTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.FOURTH:
                scale = m_NuocmiaTable[idx].GetObjScale();
                break;
        }

        return scale;
    }
}
