/*
 * Runs the ice cream shop scene on top of GameManager. InitIcecreamShop builds the hall, interior,
 * machines, tables, sauces and appetizer bowls from asset bundles and item levels, then starts the
 * looping music. Each active frame, Update reads the touch state. A press with nothing held picks
 * up or spawns an object, a release offers the held object to customers, bowls, milkshake machines
 * and trash, and otherwise the held object follows the pointer. Each bowl reserves a table slot
 * through GetEmptyTableIndex, and SetEmptyTable frees it again, so the two must be paired.
 */
using System.Collections.Generic;
using UnityEngine;

public class IcecreamShop : GameManager
{
    Sound m_IcecreamBgm;

    /// <summary>
    /// The index into this array is also the key in m_AppetizerDic, which is why at most two
    /// appetizer bowls can exist at once.
    /// </summary>
    Vector3[] m_AppetizerPos = new Vector3[] { new Vector3(-418.0f, -318.0f, -90.0f), new Vector3(-357.0f, -309.0f, -100f) };                        //애피타이저 위치

    /// <summary>
    /// Every bowl that drag-and-drop is tested against, including appetizer bowls added through
    /// AddBowlList; DeleteBowl destroys the bowl and removes it from this list.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Table slots are kept in creation order. A bowl's m_TableID indexes into one of these lists,
    /// and its m_TableType chooses which list.
    /// </summary>
    List<Tables> m_IcecreamTable = new List<Tables>(), m_WaffleTable = new List<Tables>();
    List<MilkShake> m_MilkShake = new List<MilkShake>();

    /// <summary>
    /// The key is the appetizer slot (0 or 1) and the value is the instantiated bowl object.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    // Use this for initialization
    void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // The middle mouse button triggers cheat 0 even while the game is paused or over, because
        // this check runs before the early return.
        if (Input.GetMouseButtonDown(2))
            GameExtern.Instance.Cheat(0);
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause) return;
        CheckTouch();

        // On a press with nothing held, a zero-length ray at the pointer's world position hits
        // only the collider under that point. If nothing is hit, FindNearObject searches
        // m_BowlList instead.
        if (m_bDown && m_SelectObj == null)
        {
            Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit;

            if ((hit = Physics2D.Raycast(v, Vector2.zero)).collider != null)
            {
                CollisionObject(hit.collider.gameObject);
            }

            else
                FindNearObject(m_BowlList, string.Empty);
        }

        if (m_bUp)
        {
            if (m_SelectObj)
            {
                // If the tutorial refuses a release on this target, the held object is dropped
                // with no collision handling at all.
                if (m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
                {
                    RemoveSelectObj(); return;
                }

                // The drop target is checked in a fixed order: customers first, then bowls,
                // milkshake machines and trash. A sound plays only when a bowl reports an accepted
                // item other than None.
                CustomerManager.Instance.CheckCollisionCustomer();
                StuffItems item = CheckCollisionBowl(m_BowlList);
                CheckCollisionMilkShake();

                if (item != StuffItems.None)
                    CollisonBowlSound(item);

                CheckCollisionTrash();
                RemoveSelectObj();
            }
        }

        else
            MoveSelectObj();

        // The master score is reduced on every active frame, whether or not the pointer moved.
        UpdateReduceMasterScore();
    }

    /// <summary>
    /// The sound is chosen by ingredient group. Items not listed here, such as S_11018, play no
    /// sound.
    /// </summary>
    void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            case StuffItems.S_11011:
            case StuffItems.S_11012:
            case StuffItems.S_11013:
            case StuffItems.S_11014:
            case StuffItems.S_11015:
            case StuffItems.S_11016:
                Sound.Play(SND.ICECREAM_MAIN_SND);
                break;

            case StuffItems.S_11007:
            case StuffItems.S_11008:
            case StuffItems.S_11009:
            case StuffItems.S_11010:
            case StuffItems.S_11017:
            case StuffItems.S_11026:
                Sound.Play(SND.ICECREAM_SIDE_1_SND);
                break;

            case StuffItems.S_11028:
            case StuffItems.S_11029:
                Sound.Play(SND.ICECREAM_SIDE_2_SND);
                break;

            case StuffItems.S_11030:
            {
               Sound.Play(SND.ICECREAM_WHIPPING_SND);
               break;
            }
        }
    }

    public void PauseGame()
    {
        IcecreamManager.Instance.PauseGame();
    }

    public void ResumeGame()
    {
        IcecreamManager.Instance.ResumeGame();
    }

    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_IcecreamBgm)
                m_IcecreamBgm.Pause();
        }
    }

    /// <summary>
    /// If no music handle was kept, a new looping track is started instead of resuming, for example
    /// when resume arrives before InitIcecreamShop has stored one.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_IcecreamBgm)
                m_IcecreamBgm.Resume();

            else
                m_IcecreamBgm = Sound.Play(SND.ICECREAM_BGM_SND, true);
        }
    }

    /// <summary>
    /// The order matters. LoadHallBg creates the trash and ingredient buttons, and LoadMachine may
    /// create the waffle tables that second-table bowls need. The ice cream tables must exist
    /// before any first-table bowl is created. OpenAnimation is invoked by its name after one
    /// second, so renaming that method breaks the call without a compile error.
    /// </summary>
    public void InitIcecreamShop()
    {
        LoadOpen();
        InitGame();
        AreaItems area = GameExtern.Instance.AreaItem;
        // 배경
        LoadHallBg(area);
        // 인테리어
        LoadInterior(area);
        // 기계
        LoadMachine(area);

		LoadSauce(area);
        CreateIcecreamTable();

        CreateAppetizer();

		m_IcecreamBgm = Sound.Play(SND.ICECREAM_BGM_SND, true);
		Invoke("OpenAnimation", 1.0f);
    }

    void CreateAppetizer()
    {

        // Either item id grants two appetizers. AddAppetizer caps the count at two, so the loop
        // cannot overfill the slots.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0032) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0032))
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
    /// This finds the lowest free slot, 0 or 1, and sends that slot's position as the end point of
    /// the bezier flight. When both slots are taken, index stays 0 and slot 0's position is used.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int index = 0;
        for (int i = 0; i < 2; i++)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                index = i;
                break;
            }
        }
        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[index]);
    }

    public void AddAppetizer()
    {
        // The lowest free key is filled first. For example, if key 0 was removed while key 1
        // remains, the new bowl takes key 0 and m_AppetizerPos[0]. Appetizer bowls use the
        // two-argument InitBowl at scale 1 and claim no table slot.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), BowlItems.B_ITEM.ToString());
            GameObject bowl_appetizer = Instantiate(obj) as GameObject;

            MyAssetBundle.ChangeShader(bowl_appetizer);

            int index = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    index = i;
                    break;
                }
            }

            Bowl bowl = bowl_appetizer.AddComponent<Bowl>();
            bowl.InitBowl(m_AppetizerPos[index], new Vector3(1.0f, 1.0f, 1.0f));
            AddBowlList(bowl);

            m_AppetizerDic.Add(index, bowl_appetizer);
        }
    }

    void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        GameObject hall_bg = MyAssetBundle.LoadPrefab(area.ToString(), "IceCreamShopHall");
        GameObject tot = Instantiate(hall_bg) as GameObject;
        MyAssetBundle.ChangeShader(tot);
        // The trash is created together with the hall, before the ingredient buttons are set up.
        CreateTrash();

        LoadSauceUI(area, stage, BowlItems.B_11001, false);
        LoadSauceUI(area, stage, BowlItems.B_11002, false);
        LoadSauceUI(area, stage, BowlItems.B_11003, false);

        LoadSauceUI(area, stage, StuffItems.S_11007, false);
        LoadSauceUI(area, stage, StuffItems.S_11008, false);
        LoadSauceUI(area, stage, StuffItems.S_11009, true);
        LoadSauceUI(area, stage, StuffItems.S_11010, true);
        LoadSauceUI(area, stage, StuffItems.S_11017, false);
        LoadSauceUI(area, stage, StuffItems.S_11028, false);
        LoadSauceUI(area, stage, StuffItems.S_11029, false);
    }

    void LoadSauce(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // These two sauces get no button here. When they are enabled for the current area and
        // stage, they are created once, directly, during setup.
        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_11018))
            CreateSauce(GameExtern.InputSutff(StuffItems.S_11018));

        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_11030))
            CreateSauce(GameExtern.InputSutff(StuffItems.S_11030));
    }

    void LoadInterior(AreaItems area)
    {
        GameObject interior = MyAssetBundle.LoadPrefab(area.ToString(), "IceCreamShopInterior");
        GameObject tot = Instantiate(interior) as GameObject;
        MyAssetBundle.ChangeShader(tot);

        tk2dSprite[] interiors = tot.GetComponentsInChildren<tk2dSprite>();
        // Two interior ids map to each stat: playtime, wait time and bonus. Each named child
        // sprite is set to id + "_" + level; for example, I_11002 at level 3 gives "I_11002_3" on
        // the child named "Table". Children with other names keep their sprite.
        Dictionary<string, int> interior_lvs = new Dictionary<string, int>();
        interior_lvs.Add(InteriorItems.I_11001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_11001.ToString()));
        interior_lvs.Add(InteriorItems.I_11002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_11002.ToString()));
        interior_lvs.Add(InteriorItems.I_11003.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_11003.ToString()));
        interior_lvs.Add(InteriorItems.I_11004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_11004.ToString()));
        interior_lvs.Add(InteriorItems.I_11005.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_11005.ToString()));
        interior_lvs.Add(InteriorItems.I_11006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_11006.ToString()));

        foreach (tk2dSprite sprite in interiors)
        {
            if (sprite.name.Equals("Menu"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11001.ToString(), "_", interior_lvs[InteriorItems.I_11001.ToString()]));

            if (sprite.name.Equals("Table"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11002.ToString(), "_", interior_lvs[InteriorItems.I_11002.ToString()]));

            if (sprite.name.Equals("Balloon"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11003.ToString(), "_", interior_lvs[InteriorItems.I_11003.ToString()]));

            if (sprite.name.Equals("Speaker"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11004.ToString(), "_", interior_lvs[InteriorItems.I_11004.ToString()]));

            if (sprite.name.Equals("IceCream"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11005.ToString(), "_", interior_lvs[InteriorItems.I_11005.ToString()]));

            if (sprite.name.Equals("Light"))
                sprite.SetSprite(string.Concat(InteriorItems.I_11006.ToString(), "_", interior_lvs[InteriorItems.I_11006.ToString()]));
        }
    }

    void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // The ice cream manager is always initialized, but the waffle manager and tables exist
        // only when M_11001 is enabled. Without them m_WaffleTable stays empty,
        // GetEmptyTableIndex(SECOND) returns -1, and a B_11003 press creates nothing.
        IcecreamManager.Instance.Init();

        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_11001))
        {
            WaffleManager.Instance.Init();
            CreateWaffleTable();
        }


        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_11002))
            CreateMilkShakeMachine();
        

    }

    /// <summary>
    /// Returns true only when something ends up selected. Non-UI objects whose names contain "B_"
    /// or "S_" are picked up as they are. For UI objects the "UI_" prefix is stripped to get the
    /// item id, and the tutorial may refuse the press. Bowl buttons create a bowl on a table and
    /// return false. Ids containing "S_" are parsed as StuffItems, which throws if the name is not
    /// a member, then spawned at the pointer and selected.
    /// </summary>
    bool CollisionObject(GameObject obj)
    {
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
            string name = obj.name.Replace("UI_", string.Empty);
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
                return false;

            #region Icecream
            switch (name)
            {
                case "B_11001":
                    CreateBowl(name, TABLE_TYPE.FIRST);
                    break;

                case "B_11002":
                    CreateBowl(name, TABLE_TYPE.FIRST);
                    break;

                case "B_11003":
                    CreateBowl(name, TABLE_TYPE.SECOND);
                    break;
            }

            if (name.Contains("S_"))
            {
                StuffItems data = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
                GameObject sauce = CreateSauce(GameExtern.InputSutff(data));
                sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(sauce);
                return true;
            }
            #endregion

        }

        return false;
    }

    void CreateMilkShakeMachine()
    {
        // The operation level and slot level together choose the machine data. One machine is
        // created per slot, and each gets its own MachineInfo and slot index.
        int ope_lv = m_Model.GetItemData().GetOperationLv(MachineItems.M_11002.ToString());
        int slot_lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_11002.ToString());
        MachineStruct struct_data = JsonParse.Instance.GetItemInfo(MachineItems.M_11002, ope_lv, slot_lv);

        for (int i = 0; i < struct_data.SlotCount; i++)
        {
            MachineInfo machineInfo = new MachineInfo(struct_data);
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MilkShakeMachine");
            GameObject milkShake = Instantiate(obj) as GameObject;
            MilkShake shake = milkShake.AddComponent<MilkShake>();
            shake.InitMilkShake(machineInfo, i);
            m_MilkShake.Add(shake);
        }
    }

    void CheckCollisionMilkShake()
    {
        // Only the machine that is the current collision object is asked. If it accepts the held
        // object, the object is deleted with "success", and the loop stops at the first match.
        for (int i = 0; i < m_MilkShake.Count; i++)
        {
            if (m_MilkShake[i].gameObject == m_CollisionObj)
            {
                if (m_MilkShake[i].Collision(m_SelectObj))
                    DeleteSelectObj("success");
                break;
            }
        }
    }

    //젤라토 볼
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        //테이블의 빈자리 체크
        int idx = -1;
        // GetEmptyTableIndex both finds and reserves a slot, so -1 means every slot is taken and
        // no bowl is created.
        idx = GetEmptyTableIndex(type);
        if (idx == -1)
        {
            return;
        }

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowl = Instantiate(obj) as GameObject;
        MyAssetBundle.ChangeShader(bowl);

        Bowl script = bowl.AddComponent<Bowl>();
        bowl.AddComponent<ShakeBowl>();

        // The bowl's position is its table's position with z lowered by one. Its scale comes from
        // GetTableScale.
        script.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx), GoodsType.Combine);
        m_BowlList.Add(script);

        // Child sprites whose names contain the id are set to id + "_" + level; for example,
        // B_11002 with m_Lv 2 gives "B_11002_2".
        tk2dSprite[] sprites = bowl.GetComponentsInChildren<tk2dSprite>();

        foreach (tk2dSprite sprite in sprites)
        {
            if (sprite.name.Contains(id))
            {
                string spr = id + "_" + script.m_Lv.ToString();
                sprite.SetSprite(spr);
            }
        }

        switch (id)
        {
            case "B_11001":
                Sound.Play(SND.ICECREAM_DISH_1_SND);
                break;

            case "B_11002":
                Sound.Play(SND.ICECREAM_DISH_2_SND);
                break;

            case "B_11003":
                Sound.Play(SND.ICECREAM_DISH_3_SND);
                break;
        }
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    public void DeleteBowl(Bowl bowl)
    {
        // Appetizer bowls are recognised by the object name B_ITEM, and their dictionary key is
        // found by reference. The table slot is not released here; SetEmptyTable does that.
        if (bowl.gameObject.name.Equals(BowlItems.B_ITEM.ToString()))
        {
            int index = 0;
            foreach (KeyValuePair<int, GameObject> obj in m_AppetizerDic)
            {
                if (obj.Value == bowl.gameObject)
                {
                    index = obj.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(index);
        }

        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    public void CreateIcecreamTable()
    {
        //젤라또 테이블 4개
        Vector3[] poses = new Vector3[]
        {
            new Vector3(-245.634f,  -315.0f, -140.0f), new Vector3(-89.47386f,  -315.0f, -140.0f),
            new Vector3(77.96987f,  -315.0f, -140.0f), new Vector3(233.5801f,  -315.0f, -140.0f)
        };

        // The table count comes from Slot for the current slot level. Each table loads its own
        // prefab, IcecreamTable_0 to IcecreamTable_3, and takes the matching entry of poses, which
        // has four.
        int slot_lv = m_Model.GetItemData().GetSlotLv(TableItems.T_11001.ToString());
        TableStruct tableData = JsonParse.Instance.GetItemInfo(TableItems.T_11001, slot_lv);

        for (int i = 0; i < tableData.Slot; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IcecreamTable_" + i);
            GameObject icecreamTable = Instantiate(obj) as GameObject;
            MyAssetBundle.ChangeShader(icecreamTable);

            Tables table = icecreamTable.AddComponent<Tables>();
            table.InitTables(TableItems.T_11001, poses[i], new Vector3(1.0f, 1.0f, 1.0f));
            m_IcecreamTable.Add(table);
        }
    }

    public void CreateWaffleTable()
    {
        //와플테이블 3개
        Vector3[] poses =
        {
            new Vector3(595.433f, -178.7012f, -145.0f), new Vector3(519.6587f, -91.45756f, -144.0f), new Vector3(450.4553f, -12.00885f, -143.0f)
        };

        // poses holds three positions. Each successive waffle table is scaled down by 0.1: index 0
        // gives 1.0, 1 gives 0.9 and 2 gives 0.8.
        int slot_lv = m_Model.GetItemData().GetSlotLv(TableItems.T_11002.ToString());
        TableStruct tableData = JsonParse.Instance.GetItemInfo(TableItems.T_11002, slot_lv);

        for (int i = 0; i < tableData.Slot; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "WaffleTable");
            GameObject waffleTable = Instantiate(obj) as GameObject;
            MyAssetBundle.ChangeShader(waffleTable);

            Tables table = waffleTable.AddComponent<Tables>();
            table.InitTables(TableItems.T_11002, poses[i], new Vector3(1.0f - (0.1f * i), 1.0f - (0.1f * i), 1.0f));
            m_WaffleTable.Add(table);
        }
    }

    /// <summary>
    /// Marks the bowl's table free again, using the table type and id stored on the bowl; this is
    /// the counterpart of the claim made in GetEmptyTableIndex.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_IcecreamTable[bowl.m_TableID].Empty = true;
                break;

            case TABLE_TYPE.SECOND:
                m_WaffleTable[bowl.m_TableID].Empty = true;
                break;
        }
    }

    /// <summary>
    /// First fit: the first empty table is marked taken and its index returned, so calling this
    /// method reserves a slot. Only FIRST and SECOND are handled.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tables = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                tables = m_IcecreamTable;
                break;

            case TABLE_TYPE.SECOND:
                tables = m_WaffleTable;
                break;
        }

        for (int i = 0; i < tables.Count; i++)
        {
            if (tables[i].Empty == true)
            {
                tables[i].Empty = false;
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
                pos = m_IcecreamTable[idx].GetObjPos();
                break;

            case TABLE_TYPE.SECOND:
                pos = m_WaffleTable[idx].GetObjPos();
                break;
        }

        // For example, an ice cream table at z -140 gives its bowl z -141.
        pos.z -= 1;
        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // Waffle-table bowls use fixed scales that shrink per index (0.75, 0.68, 0.62) instead of
        // the table's own scale. An index above 2 leaves Vector3.zero.
        Vector3 scale = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                scale = m_IcecreamTable[idx].GetObjScale();
                break;

            case TABLE_TYPE.SECOND:
                switch (idx)
                {
                    case 0:
                        scale = new Vector3(0.75f, 0.75f, 1.0f);
                        break;
                    case 1:
                        scale = new Vector3(0.68f, 0.68f, 1.0f);
                        break;
                    case 2:
                        scale = new Vector3(0.62f, 0.62f, 1.0f);
                        break;
                }
                break;
        }

        return scale;
    }
}
