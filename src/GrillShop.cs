/*
 * Runs one grill-shop stage on top of GameManager. InitGrillShop builds the scene: hall, interior,
 * the machines and sauces the stage enables, main tables and appetizer bowls. Each active frame,
 * Update reads touch state. A press picks up or creates an object under the pointer, holding moves
 * it, and release tests the held object against customers, bowls, grill slots and trash before
 * dropping it. Table slots are shared through their Empty flags: GetEmptyTableIndex claims a slot
 * and SetEmptyTable frees it. Appetizer bowls also occupy one of two fixed spots tracked in
 * m_AppetizerDic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrillShop : GameManager 
{
    /// <summary>
    /// Set only when the stage enables M_3001 in LoadMachine; the sound pause and resume paths
    /// check it for null.
    /// </summary>
    Grill m_GrillMachine;

    /// <summary>
    /// Stays null when M_3003 is disabled, so Update checks it before forwarding a click.
    /// </summary>
    FriedOnion m_FriedOnion;

    /// <summary>
    /// Handle to the looping background track; ResumeSound starts a new one if this is missing.
    /// </summary>
    Sound m_GrillBgm;

    /// <summary>
    /// Every bowl in play, including appetizer bowls; searched on press by FindNearObject and on
    /// release by CheckCollisionBowl.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();

    /// <summary>
    /// Indexed by a bowl's m_TableID when its table type is FIRST.
    /// </summary>
    List<Tables> m_MainTable = new List<Tables>();

    /// <summary>
    /// Filled by CreateOnionTable and used for every table type other than FIRST.
    /// </summary>
    List<Tables> m_SubTable = new List<Tables>();

    /// <summary>
    /// One entry per wine slot; it stays empty if M_3002 is disabled.
    /// </summary>
    List<GrillWine> m_GrillWineList = new List<GrillWine>();

    /// <summary>
    /// The two fixed appetizer spots; keys of m_AppetizerDic index into this array.
    /// </summary>
    Vector3[] m_AppetizerPos = new Vector3[2] {
        new Vector3(297, -496, -150), new Vector3(391, -502, -150)
    };

    /// <summary>
    /// Maps an appetizer spot (0 or 1) to the bowl object on it; its count never exceeds two
    /// because AddAppetizer checks first.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    // Use this for initialization
    void Start()
    {
        // Only adjusts the UI root and clears popups; the scene content itself is built in
        // InitGrillShop.
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    void Update()
    {
        #region Cheat
        // Checked before the game-state guard, so the middle-button cheat fires even while paused
        // or after game over.
        if (Input.GetMouseButtonDown(2))
            GameExtern.Instance.Cheat(0);
        #endregion

        // Nothing below runs unless the game is started, unpaused and neither game nor time is
        // over.
        if (m_bGameOver || m_bTimeOver || m_bPlayGame == false || m_bPause == true) return;

        // Called before the m_bDown and m_bUp flags inherited from GameManager are read below.
        CheckTouch();

        if (m_bDown)
        {
            // A new pick only starts when nothing is already held.
            if (m_SelectObj == null)
            {
                Vector3 mousePos2D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A raycast with zero direction acts as a point test, returning the 2D collider
                // under the pointer.
                RaycastHit2D hit2D = Physics2D.Raycast(mousePos2D, Vector2.zero);

                if (hit2D.collider != null)
                {
                    // The fried onion is tried only when CollisionObject picked nothing, which
                    // includes the case where a bowl UI button created a bowl and returned false.
                    if (CollisionObject(hit2D.collider.gameObject) == false)
                    {
                        if (m_FriedOnion != null && hit2D.collider.gameObject == m_FriedOnion.gameObject)
                        {
                            m_FriedOnion.ClickFriedOnion();
                        }
                    }
                }
                else
                {
                    // A press on empty space falls back to finding a bowl near the pointer.
                    FindNearObject(m_BowlList, string.Empty);
                }
            }
        }

        if (m_bUp == true)
        {
            if (m_SelectObj)
            {
                // When the tutorial refuses a drop on this target, the held object is discarded
                // with no collision tests, and the early return also skips UpdateReduceMasterScore
                // for this frame.
                if (m_CollisionObj && TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, false) == false)
                {
                    RemoveSelectObj();
                    return;
                }

                // Release order matters: customer, then bowl, then grill, then trash, and only
                // afterwards is the selection removed.
                CustomerManager.Instance.CheckCollisionCustomer();

                // None means no bowl accepted the held item, so no sound is played.
                StuffItems eStuffItem = CheckCollisionBowl(m_BowlList);
                if(eStuffItem != StuffItems.None)
                {
                    CollisonBowlSound(eStuffItem);
                }
                CheckCollisionGrill();
                CheckCollisionTrash();

                RemoveSelectObj();
            }
        }
        else
        {
            // While the pointer is not released, the held object follows it.
            MoveSelectObj();
        }

        UpdateReduceMasterScore();
    }

    /// <summary>
    /// S_3006 and S_3007 are the two sauces from LoadSauce and get the sauce sound. S_3008 to
    /// S_3010 are the three UI items loaded in LoadHallBg and get the dish sound. Anything else
    /// gets the steak-move sound.
    /// </summary>
    void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            case StuffItems.S_3006:
            case StuffItems.S_3007:
                {
                    Sound.Play(SND.SOUCE_OUT_SND);
                }   break;
            case StuffItems.S_3008:
            case StuffItems.S_3009:
            case StuffItems.S_3010:
                {
                    Sound.Play(SND.GRILL_DISH_PLUS_SND);
                }break;
            default:
                {
                    Sound.Play(SND.STEAK_MOVE_SND);
                } break;
        }
    }

    /// <summary>
    /// Only the wine machines are paused here; the grill and fried onion are left untouched.
    /// </summary>
    public void PauseGame()
    {
        for (int i = 0; i < m_GrillWineList.Count; ++i)
        {
            m_GrillWineList[i].Pause();
        }
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_GrillWineList.Count; ++i)
        {
            m_GrillWineList[i].Resume();
        }
    }

    /// <summary>
    /// BGM pauses only the background track. Any other type pauses the effect sounds of the grill,
    /// onion and every wine machine, skipping a machine that was never created.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_GrillBgm)
            {
                m_GrillBgm.Pause();
            }
        }
        else
        {
            if (m_GrillMachine)
            {
                m_GrillMachine.PauseSound();
            }

            if(m_FriedOnion)
            {
                m_FriedOnion.PauseSound();
            }

            for(int i = 0; i < m_GrillWineList.Count; ++i)
            {
                m_GrillWineList[i].PauseSound();
            }
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        if(type == SOUND_TYPE.BGM)
        {
            if(m_GrillBgm)
            {
                m_GrillBgm.Resume();
            }
            else
            {
                // If no background handle exists, a fresh looping track is started instead of
                // resuming.
                m_GrillBgm = Sound.Play(SND.STEAK_BGM_SND, true);
            }
        }
        else
        {
            if(m_GrillMachine)
            {
                m_GrillMachine.ResumeSound();
            }

            if(m_FriedOnion)
            {
                m_FriedOnion.ResumeSound();
            }

            for(int i = 0; i < m_GrillWineList.Count; ++i)
            {
                m_GrillWineList[i].ResumeSound();
            }
        }
    }

    /// <summary>
    /// LoadOpen and InitGame from the base class run first. Then the hall with its UI, the
    /// interior, the machines and the sauces are loaded for the current area. Main tables must
    /// exist before any bowl can claim a slot. OpenAnimation is invoked by name one second later.
    /// </summary>
    public void InitGrillShop()
    {
        LoadOpen();
        InitGame();

        AreaItems area = GameExtern.Instance.AreaItem;
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);

        CreateMainTable();
        CreateAppetizer();

        m_GrillBgm = Sound.Play(SND.STEAK_BGM_SND, true);

        Invoke("OpenAnimation", 1.0f);
    }

    void CreateAppetizer()
    {
        // Either of the two item ids in the use list gives the player two appetizer bowls, filling
        // both spots.
        if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0002) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0002))
        {
            for(int i = 0; i < 2; ++i)
            {
                AddAppetizer();
            }
        }
    }

    public int GetAppetizerCount()
    {
        // Ranges from 0 to 2, one per occupied appetizer spot.
        return m_AppetizerDic.Count;    
    }

    public void SetAddAppetizerPos()
    {
        // Picks the first free spot, for example (391, -502, -150) when only spot 0 is taken. If
        // both spots are taken, nSpawnIdx stays 0 and spot 0's position is used.
        int nSpawnIdx = 0;
        for(int i = 0; i < 2; ++i)
        {
            if (m_AppetizerDic.ContainsKey(i) == false)
            {
                nSpawnIdx = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[nSpawnIdx]);
    }

    public void AddAppetizer()
    {
        // Does nothing once both spots hold a bowl.
        if(m_AppetizerDic.Count < 2)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject createObj = Instantiate(obj) as GameObject;
            MyAssetBundle.ChangeShader(createObj);

            // Same first-free-spot search as SetAddAppetizerPos, so the bowl lands where that
            // method aimed the bezier.
            int nSpawnIdx = 0;
            for(int i = 0; i < 2; ++i)
            {
                if (m_AppetizerDic.ContainsKey(i) == false)
                {
                    nSpawnIdx = i;
                    break;
                }
            }

            Bowl script = createObj.AddComponent<Bowl>();
            script.InitBowl(m_AppetizerPos[nSpawnIdx], new Vector3(1.0f, 1.0f, 1.0f));
            // Registering it in m_BowlList lets drops and DeleteBowl treat it like any other bowl.
            AddBowlList(script);

            // Records the spot so DeleteBowl can free it when this object is removed.
            m_AppetizerDic.Add(nSpawnIdx, createObj);
        }
    }
   
    void LoadHallBg(AreaItems area)
    {
        int nStage = GameExtern.Instance.GetStage();

        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "GrillShopHall");
        GameObject createObj = Instantiate(obj) as GameObject;
        MyAssetBundle.ChangeShader(createObj);

        #region Create Trash
        // The trash is created with the hall, so it always exists for CheckCollisionTrash.
        CreateTrash();
        #endregion

        #region Create UI
        // These UI buttons are what CollisionObject later strips of "UI_" to create bowls or stuff
        // items.
        LoadSauceUI(area, nStage, BowlItems.B_3001);
        LoadSauceUI(area, nStage, StuffItems.S_3001);

        //부위별
        LoadSauceUI(area, nStage, StuffItems.S_3008);
        LoadSauceUI(area, nStage, StuffItems.S_3009);
        LoadSauceUI(area, nStage, StuffItems.S_3010);
        #endregion
    }

    void LoadInterior(AreaItems area)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "GrillShopInterior");
        GameObject createObj = Instantiate(obj) as GameObject;
        MyAssetBundle.ChangeShader(createObj);

        tk2dSprite[] objList = createObj.GetComponentsInChildren<tk2dSprite>();

        // The level getter differs per item: playtime for I_3001 and I_3004, waittime for I_3002
        // and I_3005, bonus for I_3003 and I_3006.
        Dictionary<string, int> dicLv = new Dictionary<string, int>();
        dicLv.Add(InteriorItems.I_3001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_3001.ToString()));
        dicLv.Add(InteriorItems.I_3002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_3002.ToString()));
        dicLv.Add(InteriorItems.I_3003.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_3003.ToString()));
        dicLv.Add(InteriorItems.I_3004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_3004.ToString()));
        dicLv.Add(InteriorItems.I_3005.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_3005.ToString()));
        dicLv.Add(InteriorItems.I_3006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_3006.ToString()));

        // A matching child gets the sprite item id + "_" + level, for example "I_3001_2" for the
        // Plaque at level 2. Children with any other name are left unchanged.
        foreach (var item in objList)
        {
            if (item.name.Equals("Plaque"))
            {
                item.SetSprite(InteriorItems.I_3001.ToString() + "_" + dicLv[InteriorItems.I_3001.ToString()]);
                continue;
            }

            //식탁
            if (item.name.Equals("Table"))
            {
                item.SetSprite(InteriorItems.I_3002.ToString() + "_" + dicLv[InteriorItems.I_3002.ToString()]);
                continue;
            }

            //와인
            if (item.name.Equals("WineBottle"))
            {
                item.SetSprite(InteriorItems.I_3003.ToString() + "_" + dicLv[InteriorItems.I_3003.ToString()]);
                continue;
            }

            //TV
            if (item.name.Equals("Tv"))
            {
                item.SetSprite(InteriorItems.I_3004.ToString() + "_" + dicLv[InteriorItems.I_3004.ToString()]);
                continue;
            }

            //호른
            if (item.name.Equals("Horn"))
            {
                item.SetSprite(InteriorItems.I_3005.ToString() + "_" + dicLv[InteriorItems.I_3005.ToString()]);
                continue;
            }

            //다트판
            if (item.name.Equals("Dart"))
            {
                item.SetSprite(InteriorItems.I_3006.ToString() + "_" + dicLv[InteriorItems.I_3006.ToString()]);
                continue;
            }
        }
    }

    //인테리어는 항상 있으니까 소스와 기계만 적용
    void LoadMachine(AreaItems area)
    {
        // Each machine is built only if the stage data enables it, so m_GrillMachine and
        // m_FriedOnion may stay null and m_GrillWineList may stay empty.
        int nStage = GameExtern.Instance.GetStage();

        //그릴
        if (JsonParse.Instance.IsEnableItem(area, nStage, MachineItems.M_3001))
        {
            CreateGrillMachine();
        }

        //와인
        if (JsonParse.Instance.IsEnableItem(area, nStage, MachineItems.M_3002))
        {
            CreateWine();
        }

        //양파
        if (JsonParse.Instance.IsEnableItem(area, nStage, MachineItems.M_3003))
        {
            CreateOnion();
        }
    }

    void LoadSauce(AreaItems area)
    {
        int nStage = GameExtern.Instance.GetStage();

        // Sauces are created only when enabled for this area and stage.
        if (JsonParse.Instance.IsEnableItem(area, nStage, StuffItems.S_3006))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_3006));
        }

        if (JsonParse.Instance.IsEnableItem(area, nStage, StuffItems.S_3007))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_3007));
        }
    }

    bool CollisionObject(GameObject obj)
    {
        // Objects without "UI_" in their name are existing game objects and are picked up when
        // their name has "B_" or "S_".
        if (obj.name.Contains("UI_") == false)
        {
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            // The "UI_" part is removed so the rest can serve as a prefab id or an enum name.
            string name = obj.name.Replace("UI_", string.Empty);

            // The tutorial can block the button; nothing is created then.
            if(TutorialManager.Instance.IsButtonDown(obj.name) == false)
            {
                return false;
            }

            if (name.Contains("B_"))
            {
                // Creates a bowl on the first free main table but still returns false, so nothing
                // is held after this press.
                CreateBowl(name, TABLE_TYPE.FIRST);
            }

            if (name.Contains("S_"))
            {
                // The stripped name must be a StuffItems member name, otherwise Enum.Parse throws.
                StuffItems eStuffItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
                GameObject createObj = CreateSauce(GameExtern.InputSutff(eStuffItem));
                // The new item is placed under the pointer and selected at once, so it is dragged
                // in the same press.
                createObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(createObj);
                return true;
            }
        }

        return false;
    }

    void CreateGrillMachine()
    {
        // The player's operation and slot levels select which MachineStruct the grill is built
        // from.
        int nOperationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_3001.ToString());
        int nSlotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_3001.ToString());
        MachineStruct stGrill = JsonParse.Instance.GetItemInfo(MachineItems.M_3001, nOperationLv, nSlotLv);

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Grill");
        GameObject createObj = Instantiate(obj) as GameObject;
        m_GrillMachine = createObj.AddComponent<Grill>();
        m_GrillMachine.InitGrill(m_Model, stGrill);
    }

    void CreateWine()
    {
        int nOperationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_3002.ToString());
        int nSlotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_3002.ToString());
        MachineStruct stWine = JsonParse.Instance.GetItemInfo(MachineItems.M_3002, nOperationLv, nSlotLv);

        // One GrillWine per slot, each with its own MachineInfo built from the same struct and
        // given its slot index.
        for (int i = 0; i < stWine.SlotCount; ++i)
        {
            MachineInfo machine = new MachineInfo(stWine);

            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "AutoWine");
            GameObject createObj = Instantiate(obj) as GameObject;
            GrillWine script = createObj.AddComponent<GrillWine>();
            script.InitGrillWine(machine, i);

            m_GrillWineList.Add(script);
        }
    }

    void CreateOnion()
    {
        int nOperationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_3003.ToString());
        int nSlotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_3003.ToString());
        MachineStruct stOnion = JsonParse.Instance.GetItemInfo(MachineItems.M_3003, nOperationLv, nSlotLv);

        MachineInfo machine = new MachineInfo(stOnion);

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FriedOnion");
        GameObject createObj = Instantiate(obj) as GameObject;
        m_FriedOnion = createObj.AddComponent<FriedOnion>();
        m_FriedOnion.InitFriedOnion(machine);

        // Each onion slot gets a sub table where onion bowls can be placed.
        CreateOnionTable(stOnion.SlotCount);
    }

    void CreateOnionTable(int slot)
    {
        // Fixed positions for up to three sub tables.
        List<Vector3> vPos = new List<Vector3>();
        vPos.Add(new Vector3(688, -295, -160));
        vPos.Add(new Vector3(619, -196, -155));
        vPos.Add(new Vector3(556, -107, -150));

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = new GameObject();
            Tables script = obj.AddComponent<Tables>();
            // The scale shrinks by 0.1 per slot: 1.0, 0.9, then 0.8.
            float fScale = 1.0f - (i * 0.1f);
            script.InitTables(TableItems.T_0000, vPos[i], new Vector3(fScale, fScale, 1.0f));
            m_SubTable.Add(script);
        }
    }

    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int nIdx = -1;
        // A free slot is claimed before any spawning, so a full table set returns without creating
        // anything.
        nIdx = GetEmptyTableIndex(type);
        if (nIdx == -1) return;

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject createObj = Instantiate(obj) as GameObject;
        MyAssetBundle.ChangeShader(createObj);

        Bowl script = createObj.AddComponent<Bowl>();
        createObj.AddComponent<ShakeBowl>();
        // The bowl takes its position and scale from the claimed table slot.
        script.InitBowl(id, type, nIdx, GetTablePos(type, nIdx), GetTableScale(type, nIdx), 
            GoodsType.Combine);

        m_BowlList.Add(script);

        tk2dSprite[] spriteList = createObj.GetComponentsInChildren<tk2dSprite>();

        foreach (var item in spriteList)
        {
            // Any child sprite whose name contains the id gets id + "_" + level, for example
            // "B_3001_2" for level 2.
            if (item.name.Contains(id))
            {
                string name = id + "_" + script.m_Lv;
                item.SetSprite(name);
            }
        }

        Sound.Play(SND.STEAK_DISH_SND);
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    public void DeleteBowl(Bowl bowl)
    {
        // An appetizer bowl is found in m_AppetizerDic by object identity, and its spot is freed
        // so AddAppetizer can reuse it.
        if(bowl.gameObject.name.Equals("B_ITEM"))
        {
            int nSpawnIdx = 0;
            foreach(KeyValuePair<int, GameObject> item in m_AppetizerDic)
            {
                if(item.Value == bowl.gameObject)
                {
                    nSpawnIdx = item.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(nSpawnIdx);
        }
        
        // The table slot is not released here; SetEmptyTable does that separately.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    void CheckCollisionGrill()
    {
        for (int i = 0; i < m_GrillMachine.m_SlotList.Count; ++i)
        {
            // Only the slot that is the current drop target is tried, and the loop stops after it
            // whether or not the item was accepted.
            if (m_GrillMachine.m_SlotList[i].gameObject == m_CollisionObj)
            {
                // When the slot accepts the held object's name, the held object is deleted with
                // the "success" result.
                if (m_GrillMachine.m_SlotList[i].Collision(m_SelectObj.name))
                {
                    DeleteSelectObj("success");
                }
                break;
            }
        }
    }
    
    public void CreateMainTable()
    {
        // Six spots in three rows of two, nearer rows first.
        Vector3[] vPos = new Vector3[6] {
            new Vector3(94, -222, -160), new Vector3(286, -222, -160),
            new Vector3(83, -124, -155), new Vector3(253, -124, -155),
            new Vector3(73, -36, -150), new Vector3(225, -36, -150),
        };

        int nLv = m_Model.GetItemData().GetSlotLv(TableItems.T_3001.ToString());
        
        TableStruct stTable = JsonParse.Instance.GetItemInfo(TableItems.T_3001, nLv);

        // The slot count comes from the table level. Even indices use the left prefab and odd ones
        // the right. The scale is 1.0, 0.88 or 0.78 by row. For example, i = 3 gets the right
        // prefab at (253, -124, -155) with scale 0.88.
        for (int i = 0; i < stTable.Slot; ++i)
        {
            GameObject obj = null;
            if (i % 2 == 0)
                obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), TableItems.T_3001.ToString() + "_left");
            else
                obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), TableItems.T_3001.ToString() + "_right");
            GameObject createObj = Instantiate(obj) as GameObject;
            MyAssetBundle.ChangeShader(createObj);
            Tables script = createObj.AddComponent<Tables>();
            if (i < 2)
                script.InitTables(TableItems.T_3001, vPos[i], new Vector3(1.0f, 1.0f, 1.0f));
            else if(i >= 2 && i < 4)
                script.InitTables(TableItems.T_3001, vPos[i], new Vector3(0.88f, 0.88f, 1.0f));
            else
                script.InitTables(TableItems.T_3001, vPos[i], new Vector3(0.78f, 0.78f, 1.0f));
            m_MainTable.Add(script);
        }
    }

    public void SetEmptyTable(Bowl bowl)
    {
        // FIRST frees a main table; every other type frees a sub table, matching
        // GetEmptyTableIndex.
        if (bowl.m_TableType == TABLE_TYPE.FIRST)
        {
            m_MainTable[bowl.m_TableID].Empty = true;
        }
        else
        {
            m_SubTable[bowl.m_TableID].Empty = true;
        }
    }

    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tableList = null;
        if (type == TABLE_TYPE.FIRST)
        {
            tableList = m_MainTable; 
        }
        else
        {
            tableList = m_SubTable;
        }

        // Returns the first free slot and marks it taken at once, so two requests never get the
        // same index. The slot stays taken until SetEmptyTable frees it. Returns -1 when every
        // slot is taken.
        for (int i = 0; i < tableList.Count; ++i)
        {
            if (tableList[i].Empty == true)
            {
                tableList[i].Empty = false;
                return i;
            }
        }
        return -1;
    }

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 vPos;
        if (type == TABLE_TYPE.FIRST)
        {
            vPos = m_MainTable[idx].GetObjPos();
        }
        else
        {
            vPos = m_SubTable[idx].GetObjPos();
        }
        // The bowl's z is one less than its table's, for example -160 becomes -161.
        --vPos.z;
        return vPos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 vScale;
        if (type == TABLE_TYPE.FIRST)
        {
            vScale = m_MainTable[idx].GetObjScale();
        }
        else
        {
            vScale = m_SubTable[idx].GetObjScale();
        }

        return vScale;
    }

    public void ShowImageShot()
    {
        // The delayed image tutorial is shown only when NormalStage is 2 or less, half a second
        // after this call.
        if(GameExtern.Instance.NormalStage <= 2)
        {
            Invoke("DelayImageTutorial", 0.5f);
        }
    }

    public void DelayImageTutorial()
    {
        ImageTutorialManager.Instance.InitImageTutorialManager(GameExtern.Instance.NormalStage);
    }
}
