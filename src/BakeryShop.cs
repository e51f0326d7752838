/*
 * Builds the bakery stage and turns mouse presses and releases into game actions. InitBakeryShop
 * loads the hall, interior, machines, optional appetizer bowls and cake tables, then starts
 * looping music and schedules the opening animation. Each unpaused frame, Update either picks
 * something up on a press (a draggable object, a new sauce from a UI button, a click on a sprite
 * UI or oven) or, on release, tests the held object against customers, bowls, cake tables, cake
 * ovens and the trash before dropping it. Tables carry an occupied flag that the Get*TableIndex
 * methods claim and SetEmptyTable releases, and appetizer bowls fill two fixed slots keyed 0 and
 * 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BakeryShop : GameManager
{
    //============================================================ # Variables
    TartOven m_TartOven;
    CroissantOven m_CroissantOven;
    /// <summary>
    /// Handle to the looping background music; ResumeSound starts a new track when this is still
    /// null.
    /// </summary>
    Sound m_CakeBgm = null;

    /// <summary>
    /// The two appetizer bowl positions, indexed by the same slot key that m_AppetizerDic uses.
    /// </summary>
    readonly Vector3[] m_AppetizerPos =
     {
        new Vector3(-903,-508,-120),
        new Vector3(-906,-466, -110),
    };

    /// <summary>
    /// Every bowl on the counter, both appetizer bowls and cake-base bowls; AddBowlList,
    /// CreateBowlWithCakeBase and DeleteBowl keep it in step with the scene.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Indexed by table ID, which matches Bowl.m_TableID for bowls of TABLE_TYPE.FIRST.
    /// </summary>
    List<CakeTable> m_CakeTable = new List<CakeTable>();
    /// <summary>
    /// Tart tables, indexed by Bowl.m_TableID for bowls of TABLE_TYPE.SECOND.
    /// </summary>
    List<Tables> m_TartTable = new List<Tables>();
    List<CakeOven> m_CakeOvenList = new List<CakeOven>();
    List<BakeryTea> m_BakeryTea = new List<BakeryTea>(); 

    /// <summary>
    /// Slot key (0 or 1) to the appetizer bowl object standing in that slot.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();


    List<BakerySpriteUI> m_SpriteUI = new List<BakerySpriteUI>();
    //============================================================ # Functions 
    void Awake()
    {

    }

    void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    void Update()
    {
        // The middle-button cheat is checked before the pause and game-over test, so it still
        // fires while the game is stopped.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
        {
            return;
        }

        CheckTouch();


        // A press only looks for something new to pick up when nothing is already held.
        if (m_bDown)
        {
            if (m_SelectObj == null)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A raycast with a zero direction acts as a point test at the pointer's world
                // position.
                RaycastHit2D t_hit = Physics2D.Raycast(pos, Vector2.zero);

                if (t_hit.collider != null)
                {
                    // CollisionObject returns true once it has selected something; only when it
                    // selects nothing are sprite UI buttons and ovens offered the click.
                    if (!CollisionObject(t_hit.collider.gameObject))
                    {
                        if (m_SpriteUI != null)
                        {
                            for (int i = 0; i < m_SpriteUI.Count; i++)
                            {
                                if (t_hit.collider.gameObject == m_SpriteUI[i].gameObject)
                                {
                                    m_SpriteUI[i].ClickBakerySpriteUI();
                                }
                            }
                        }
                        if (m_TartOven != null)
                        {
                            if (t_hit.collider.gameObject == m_TartOven.gameObject)
                            {
                                m_TartOven.ClickTartOven();
                            }
                        }
                        if (m_CroissantOven != null)
                        {
                            if (t_hit.collider.gameObject == m_CroissantOven.gameObject)
                            {
                                m_CroissantOven.ClickCroissantOven();
                            }
                        }
                    }
                }
                else
                {
                    // A press on empty space falls back to FindNearObject over the bowl list with
                    // the appetizer bowl name.
                    FindNearObject(m_BowlList, "B_ITEM");
                }
            }
        }
        if (m_bUp)
        {
            if (m_SelectObj)
            {
                if (m_CollisionObj)
                {
                    // When the tutorial refuses a drop on this target, the held object is removed
                    // and the frame ends early, skipping every drop test and
                    // UpdateReduceMasterScore.
                    if (!TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
                    {
                        RemoveSelectObj();
                        return;
                    }
                }
                // Drop tests run in a fixed order: customer, bowl, cake table, cake oven, trash.
                // The later tests still run after an earlier one has deleted the held object.
                CustomerManager.Instance.CheckCollisionCustomer();
                StuffItems item = CheckCollisionBowl(m_BowlList);
                // The pickup sound only plays when the bowl test reports an item other than None.
                if (item != StuffItems.None)
                {
                    CollisonBowlSound(item);
                }

                CollisionCakeTable(m_CakeTable);
                CheckCollisionCakeOven();

                CheckCollisionTrash();

                RemoveSelectObj();
            }
        }
        else
        {
            // Any frame without a release, the press frame included, lets the held object follow
            // the pointer.
            MoveSelectObj();
        }
        UpdateReduceMasterScore();
    }

    /// <summary>
    /// Finds the cake table the held object was dropped on and asks it to accept the object's
    /// Stuff. On acceptance, a cake-base bowl is placed on that table index and the held object is
    /// deleted; returns true only in that case. A held object without a Stuff component is skipped.
    /// </summary>
    public bool CollisionCakeTable(List<CakeTable> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].gameObject == m_CollisionObj)
            {
                Stuff stuff = m_SelectObj.GetComponent<Stuff>();
                if (stuff == null)
                {
                    continue;
                }
                if (list[i].Collision(stuff, i))
                {
                    // The bowl uses id B_16001 on the accepting table index i. If that table is
                    // already occupied, no bowl is created, yet the held object is still deleted
                    // below.
                    CreateBowlWithCakeBase(i, BowlItems.B_16001.ToString(), TABLE_TYPE.FIRST, stuff.m_StuffInfo);
                    DeleteSelectObj("success");
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Only the first oven matching the drop target is tried, because of the break; the held object
    /// is deleted only when that oven accepts its name.
    /// </summary>
    void CheckCollisionCakeOven()
    {
        for (int i = 0; i < m_CakeOvenList.Count; i++)
        {


            if (m_CakeOvenList[i].gameObject == m_CollisionObj)
            {
                if (m_CakeOvenList[i].Collision(m_SelectObj.name))
                {
                    DeleteSelectObj("success");
                }
                break;
            }
        }
    }

    void CollisonBowlSound(StuffItems stuff_item)
    {
        // S_16004 to S_16007 play the cream sound, S_16008 plays the forcing-bag sound, and every
        // other item plays the sauce-move sound.
        switch (stuff_item)
        {
            case StuffItems.S_16004:
            case StuffItems.S_16005:
            case StuffItems.S_16006:
            case StuffItems.S_16007:
                Sound.Play(SND.BAKERY_CREAM_SND, false, false);
                break;
            case StuffItems.S_16008:
                Sound.Play(SND.BAKERY_FORCINGBAG_SND, false, false);
                break;
            default:
                Sound.Play(SND.BAKERY_SAUCEMOVE_SND, false, false);
                break;
        }
    }

    /// <summary>
    /// Pausing and resuming the game only affects the tea machines in this class.
    /// </summary>
    public void PauseGame()
    {
        for (int i = 0; i < m_BakeryTea.Count; i++)
        {
            m_BakeryTea[i].Pause();
        }
    }
    public void ResumeGame()
    {
        for (int i = 0; i < m_BakeryTea.Count; i++)
        {
            m_BakeryTea[i].Resume();
        }
    }
    /// <summary>
    /// A BGM request pauses the music track; any other sound type pauses the tea machines' sounds.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_CakeBgm)
            {
                m_CakeBgm.Pause();
            }
        }
        else
        {
            for (int i = 0; i < m_BakeryTea.Count; i++)
            {
                m_BakeryTea[i].PauseSound();
            }
        }
    }
    /// <summary>
    /// For BGM, an existing track resumes; if none was ever started, a new looping track is started
    /// instead.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_CakeBgm)
            {
                m_CakeBgm.Resume();
            }
            else
            {
                m_CakeBgm = Sound.Play(SND.BAKERY_BGM_SND, true, false);
            }
        }
        else
        {
            for (int i = 0; i < m_BakeryTea.Count; i++)
            {
                m_BakeryTea[i].ResumeSound();
            }
        }
    }

    //============================================================ # Bowl Mathod
    public void InitBakeryShop()
    {
        // LoadOpen and InitGame run before any scene objects are loaded. Tart tables are created
        // inside LoadMachine, and cake tables are created last.
        LoadOpen();
        InitGame();

        AreaItems area_item = GameExtern.Instance.AreaItem;

        //============================================================================ # Load Area Bg

        LoadHallBg(area_item);
        //============================================================================ # Load Interior
        LoadInterior(area_item);
        //============================================================================ # Load Machine
        LoadMachine(area_item);
        //============================================================================ # Load Appetizer

        CreateAppetizer();

        //============================================================================ # Load StuffTable
        CreateCakeTable();
        m_CakeBgm = Sound.Play(SND.BAKERY_BGM_SND, true, false);
        // Invoke looks the method up by name on this component and calls it one second later.
        Invoke("OpenAnimation", 1f);
    }

    void CreateAppetizer()
    {
        // Either of the two use-item ids grants both appetizer bowls.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0047) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0047))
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
    /// Points the bezier end at the first free appetizer slot. When both slots are taken, idx stays
    /// 0 and slot 0's position is used.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int idx = 0;
        for (int i = 0; i < 2; i++)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                idx = i;
                break;
            }
        }
        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
    }
    public void AddAppetizer()
    {
        // Caps appetizer bowls at two; further calls do nothing.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject soup_obj = Instantiate(obj);
            MyAssetBundle.ChangeShader(soup_obj);

            int idx = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    idx = i;
                    break;
                }
            }

            Bowl bowl_script = soup_obj.AddComponent<Bowl>();
            // Scale shrinks by 0.1 per slot: slot 0 gets (1,1,1) and slot 1 gets (0.9,0.9,1).
            bowl_script.InitBowl(m_AppetizerPos[idx], new Vector3(1 - (idx) * 0.1f, 1 - (idx) * 0.1f, 1));
            AddBowlList(bowl_script);

            m_AppetizerDic.Add(idx, soup_obj);
        }
    }

    /// <summary>
    /// Loads the hall and trash, then a sauce UI for each of seven items (two of them with the flag
    /// set to true), then sprite UIs for the cream and forcing-bag items that the stage enables.
    /// </summary>
    void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "BakeryShopHall");
        GameObject area_bg_obj = Instantiate(obj);
        MyAssetBundle.ChangeShader(area_bg_obj);

        CreateTrash();

        LoadSauceUI(area, stage, StuffItems.S_16001, false);
        LoadSauceUI(area, stage, StuffItems.S_16022, false);
        LoadSauceUI(area, stage, StuffItems.S_16009, true);
        LoadSauceUI(area, stage, StuffItems.S_16010, true);
        LoadSauceUI(area, stage, StuffItems.S_16011, false);
        LoadSauceUI(area, stage, StuffItems.S_16012, false);
        LoadSauceUI(area, stage, StuffItems.S_16013, false);

        CreateSpriteUI(StuffItems.S_16004);
        CreateSpriteUI(StuffItems.S_16005);
        CreateSpriteUI(StuffItems.S_16006);
        CreateSpriteUI(StuffItems.S_16007);
        CreateSpriteUI(StuffItems.S_16008);
    }
    void CreateSpriteUI(StuffItems stuff)
    {
        AreaItems area = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();

        // A sprite UI is created only when the item is enabled for this area and stage; its prefab
        // name is "UI_" plus the item name.
        if (JsonParse.Instance.IsEnableItem(area, stage, stuff))
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff.ToString());
            GameObject stp = Instantiate(obj);
            BakerySpriteUI spr = stp.AddComponent<BakerySpriteUI>();
            spr.InitBakerySpriteUI(stuff);
            m_SpriteUI.Add(spr);
        }
    }

    /// <summary>
    /// Called from a sprite UI click. It creates the sauce at the pointer and selects it, as the UI
    /// branch of CollisionObject does.
    /// </summary>
    public GameObject CreateStuffFromBakerySpriteUI(StuffItems item)
    {
        GameObject obj = CreateSauce(GameExtern.InputSutff(item));
        obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(obj);
        return obj;
    }


    void LoadInterior(AreaItems area)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "BakeryShopInterior");
        GameObject interior = Instantiate(obj);
        MyAssetBundle.ChangeShader(interior);

        // Decoration sprites are matched by exact child name below.
        tk2dSprite[] deco = interior.GetComponentsInChildren<tk2dSprite>();


        // Each decoration's level comes from a different stat: playtime, wait time or bonus,
        // depending on the item.
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("I_16001", m_Model.GetItemData().GetPlaytimeLv("I_16001"));
        data.Add("I_16002", m_Model.GetItemData().GetWaittimeLv("I_16002"));
        data.Add("I_16004", m_Model.GetItemData().GetPlaytimeLv("I_16004"));
        data.Add("I_16005", m_Model.GetItemData().GetWaittimeLv("I_16005"));
        data.Add("I_16006", m_Model.GetItemData().GetBonusLv("I_16006"));


        foreach (var item in deco)
        {
            if (item.name.Equals("Table"))
            {
                // The sprite name is the item id, an underscore and the level; for example, a
                // Table at level 3 becomes "I_16001_3".
                item.SetSprite("I_16001_" + data["I_16001"]);
            }
            if (item.name.Equals("Light"))
            {
                item.SetSprite("I_16002_" + data["I_16002"]);
            }
            if (item.name.Equals("Bear"))
            {
                item.SetSprite("I_16004_" + data["I_16004"]);

            }
            if (item.name.Equals("Goose"))
            {
                item.SetSprite("I_16005_" + data["I_16005"]);
            }
            if (item.name.Equals("Rabbit"))
            {
                item.SetSprite("I_16006_" + data["I_16006"]);

            }
        }

        // The curtain is set from the bonus level of I_16003.
        int Value = m_Model.GetItemData().GetBonusLv("I_16003");
        BakeryCurtain.Instance.InitBakeryCurtain(Value);
    }

    void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // The cake oven is always created; the other three machines depend on the stage's enable
        // flags.
        CreateCakeOven();

        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_16002))
        {
            CreateTartOven();
        }
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_16003))
        {
            CreateCroissantOven();
        }
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_16004))
        {
            CreateBakeryTea();
        }
    }

    void CreateCakeOven()
    {
        int ove = m_Model.GetItemData().GetOperationLv(MachineItems.M_16001.ToString());
        int slo = m_Model.GetItemData().GetSlotLv(MachineItems.M_16001.ToString());
        MachineStruct mac = JsonParse.Instance.GetItemInfo(MachineItems.M_16001, ove, slo);
        // One cake oven per slot. Each gets its own MachineInfo built from the same MachineStruct,
        // plus its slot index.
        for (int i = 0; i < mac.SlotCount; i++)
        {
            MachineInfo info = new MachineInfo(mac);
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_16001_Prefab");
            GameObject oven = Instantiate(obj);
            CakeOven script = oven.AddComponent<CakeOven>();
            script.InitCakeOven(info, i);
            m_CakeOvenList.Add(script);
        }
    }
    void CreateTartOven()
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_16002_Prefab");
        GameObject oven = Instantiate(obj);
        m_TartOven = oven.AddComponent<TartOven>();

        // The oven component is attached before this block. If the level lookup or initialization
        // throws, the exception is dropped and the component stays in place.
        try
        {
            int ove = m_Model.GetItemData().GetOperationLv(MachineItems.M_16002.ToString());
            int slo = m_Model.GetItemData().GetSlotLv(MachineItems.M_16002.ToString());
            MachineStruct mac = JsonParse.Instance.GetItemInfo(MachineItems.M_16002, ove, slo);
            MachineInfo info = new MachineInfo(mac);
            m_TartOven.InitTartOven( info);
            // One tart table per oven slot. The tables are only created after InitTartOven
            // returns.
            CreateTartTable(info.SlotCount);
        }
        catch (Exception)
        {
        }
    }
    void CreateCroissantOven()
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_16003_Prefab");
        GameObject oven = Instantiate(obj);
        m_CroissantOven = oven.AddComponent<CroissantOven>();
        try
        {
            int ove = m_Model.GetItemData().GetOperationLv(MachineItems.M_16003.ToString());
            int slo = m_Model.GetItemData().GetSlotLv(MachineItems.M_16003.ToString());
            MachineStruct mac = JsonParse.Instance.GetItemInfo(MachineItems.M_16003, ove, slo);
            MachineInfo info = new MachineInfo(mac);
            m_CroissantOven.InitCroissantOven( info);
        }
        catch (Exception)
        {
        }
    }
    void CreateBakeryTea()
    {
        int ove = m_Model.GetItemData().GetOperationLv(MachineItems.M_16004.ToString());
        int slo = m_Model.GetItemData().GetSlotLv(MachineItems.M_16004.ToString());

        MachineStruct mac = JsonParse.Instance.GetItemInfo(MachineItems.M_16004, ove, slo);
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_16004_Prefab");
        // The prefab is loaded once, and one tea machine is instantiated per slot, each
        // initialized with its slot index.
        for (int i = 0, cnt = mac.SlotCount; i < cnt; i++)
        {
            MachineInfo info = new MachineInfo(mac);
            GameObject tea_obj = Instantiate(obj);
            BakeryTea tea = tea_obj.AddComponent<BakeryTea>();
            tea.InitBakeryTea(info, i);

            m_BakeryTea.Add(tea);
        }
    }

    bool CollisionObject(GameObject obj)
    {
        // Names without "UI_" that contain "B_" or "S_" are picked up as they are.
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
            // A UI name has its prefix stripped and is parsed as a StuffItems value; for example,
            // "UI_S_16001" becomes "S_16001". The tutorial gate is checked against the full name.
            string use_resource = obj.name.Replace("UI_", string.Empty);
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
            {
                return false;
            }

            if (use_resource.Contains("S_"))
            {        
                StuffItems use_s = (StuffItems)Enum.Parse(typeof(StuffItems), use_resource);
                GameObject ob = CreateSauce(GameExtern.InputSutff(use_s));
                ob.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(ob);
                return true;
            }
        }

        return false;
    }



    public void CreateBowlWithCakeBase(int slot, string id, TABLE_TYPE type, StuffInfo stuff)
    {
        int idx = -1;
        // GetEmptyCakeTableIndex also marks the table occupied, so a successful check reserves it.
        // An occupied table returns -1 and nothing is created.
        idx = GetEmptyCakeTableIndex(slot);
        if (idx == -1)
        {
            return;
        }
        Sound.Play(SND.BAKERY_MAINMOVE_SND, false, false);

        // The prefab name joins the bowl id with the price level of S_16022; for example, level 2
        // gives "B_16001_2".
        int sample = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id + "_" + sample);
        GameObject soup_obj = Instantiate(obj);
        MyAssetBundle.ChangeShader(soup_obj);

        Bowl script = soup_obj.AddComponent<Bowl>();
        soup_obj.AddComponent<ShakeBowl>();
        script.InitBowl(id,type,
            idx, GetTablePos(type, idx),
            GetTableScale(type, idx),GoodsType.Combine);
        script.AddStuff(stuff);
        m_BowlList.Add(script);
    }

    //---------- # Property
    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }
    public void DeleteBowl(Bowl bowl)
    {
        // Only a bowl named exactly B_ITEM frees an appetizer slot. If no entry matches its
        // object, idx stays 0 and key 0 is removed.
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int idx = 0;
            foreach (var item in m_AppetizerDic)
            {
                if (item.Value == bowl.gameObject)
                {
                    idx = item.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(idx);
        }
        // Destroy in Unity takes effect at the end of the frame, while the list removal happens at
        // once.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    //---------- # Table Mathod
    void CreateCakeTable()
    {
        // Four fixed spots: the first two are the front row and the last two the back row, which
        // sits higher and further back.
        List<Vector3> pos_list = new List<Vector3>();

        pos_list.Add(new Vector3(-47.48633f, -150.6639f, -150));
        pos_list.Add(new Vector3(-240.5334f, -151.6806f, -150));
        pos_list.Add(new Vector3(-38.33633f, -12.39697f, -145));
        pos_list.Add(new Vector3(-205.9667f, -12.39694f, -145));

        int slot = m_Model.GetItemData().GetSlotLv(TableItems.T_16001.ToString());
        TableStruct tab = JsonParse.Instance.GetItemInfo(TableItems.T_16001, slot);

        for (int i = 0; i < tab.Slot; i++)
        {
            int idx = 2;
            // Even indices use prefab variant 1 and odd ones variant 2; for example, i = 3 loads
            // "T_16001_2" at pos_list[3].
            if (i % 2 == 0)
            {
                idx = 1;
            }
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_16001_" + idx);
            GameObject cake_table = Instantiate(obj);
            MyAssetBundle.ChangeShader(cake_table);
            CakeTable table = cake_table.AddComponent<CakeTable>();

            // Back-row tables (index 2 and up) are scaled to 0.9.
            if (i >= 2)
            {
                table.InitTables(TableItems.T_16001, i, pos_list[i], new Vector3(0.9f, 0.9f, 1));
            }
            else
            {
                table.InitTables(TableItems.T_16001, i, pos_list[i], new Vector3(1, 1, 1));
            }
            m_CakeTable.Add(table);
        }
    }
    void CreateTartTable(int slot)
    {

        List<Vector3> pos_list = new List<Vector3>();

        pos_list.Add(new Vector3(397.3419f, -197.1063f,-150));
        pos_list.Add(new Vector3(351.1544f, -108.8292f,-145));
        pos_list.Add(new Vector3(309.53803f, -32.19629f,-140));
        pos_list.Add(new Vector3(275.4041f, 34.97839f, -135));


        
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_16002");

        for (int i = 0; i < slot; i++)
        {
            GameObject tart_table = Instantiate(obj);
            MyAssetBundle.ChangeShader(tart_table);

            Tables table = tart_table.AddComponent<Tables>();
            // Each later tart table is 0.1 smaller: i = 2 gives a scale of 0.8.
            var size = 1 - i * 0.1f;
            table.InitTables(TableItems.None, pos_list[i], new Vector3(size, size, 1));
            m_TartTable.Add(table);
        }
    }

    /// <summary>
    /// Releases the table a bowl stood on, chosen by its table type and ID; other table types are
    /// ignored.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_CakeTable[bowl.m_TableID].SetEmpty(true);
                break;
            case TABLE_TYPE.SECOND:
                m_TartTable[bowl.m_TableID].Empty = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Check-and-claim: returns idx and marks the table occupied if it was free, otherwise returns
    /// -1 and changes nothing.
    /// </summary>
    public int GetEmptyCakeTableIndex(int idx)
    {
        if (m_CakeTable[idx].GetEmpty())
        {
            m_CakeTable[idx].SetEmpty(false);
            return idx;
        }
        return -1;
    }

    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> list = null;
        // Only TABLE_TYPE.SECOND selects a list here.
        switch (type)
        {
            case TABLE_TYPE.SECOND:
                list = m_TartTable;
                break;

            default:
                break;
        }

        // Claims the first free tart table and returns its index, or returns -1 when all are
        // taken.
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

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 v = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                v = m_CakeTable[idx].GetObjPos();
                // Cake bowls sit 20 units above their table's position, and tart bowls sit 3 right
                // and 25 up. For example, a table at (-47.48633,-150.6639,-150) gives
                // (-47.48633,-130.6639,-151).
                v.y += 20;
                break;
            case TABLE_TYPE.SECOND:

                v = m_TartTable[idx].GetObjPos();
                v.x += 3;
                v.y += 25;
                break;
            default:
                break;
        }
        // Lowering z by one places the bowl just in front of its table, matching the tables' depth
        // order where front rows have lower z.
        v.z -= 1;
        return v;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // Types other than FIRST and SECOND return a zero scale.
        Vector3 v = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                v = m_CakeTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.SECOND:

                v = m_TartTable[idx].GetObjScale();
                break;
            default:
                break;
        }
        return v;
    }
}
