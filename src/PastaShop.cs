/*
 * Runs the pasta shop level: it builds the hall, interior, machines, sauces, tables and optional
 * appetizers from the current area and stage, then each frame turns press, drag and release input
 * into kitchen actions. A press either picks up an existing bowl or item, spawns a bowl or sauce
 * from a palette button, or clicks the noodle machine or pizza oven. A release hands the dragged
 * object to customers, bowls, wine, gas stove and trash in turn before dropping the selection.
 * Tables are reserved first-fit by GetEmptyTableIndex and released by SetEmptyTable, and bowls get
 * their position and scale from the table they reserve. Pause and sound calls forward to whichever
 * machines were created.
 */
using System.Collections.Generic;
using UnityEngine;

public class PastaShop : GameManager
{
    #region Member Variables

    Noodle m_NoodleMachine;
    public GasStove m_GasStove;
    PizzaOven m_PizzaOven;

    /// <summary>
    /// World positions for the two appetizer slots; slot 0 and slot 1 are the keys used in
    /// m_AppetizerDic.
    /// </summary>
    Vector3[] m_AppetizerPos =
    {
        new Vector3(-186f, -406f, -110f),
        new Vector3(-201f, -376f, -105f),
    };

    /// <summary>
    /// Every bowl in play, both table bowls from CreateBowl and appetizer bowls from AddAppetizer;
    /// FindNearObject and CheckCollisionBowl search this list.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Tables for TABLE_TYPE.FIRST, filled by CreateMainTable; any other table type resolves to
    /// m_SubTable, the pizza tables.
    /// </summary>
    List<Tables> m_MainTable = new List<Tables>();
    List<Tables> m_SubTable = new List<Tables>();
    List<Wine> m_Wine = new List<Wine>();

    /// <summary>
    /// Maps each occupied appetizer slot (0 or 1) to its bowl object, so a freed slot can be found
    /// and reused.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Looping background music handle; it stays null until InitPastaShop or ResumeSound starts it.
    /// </summary>
    Sound m_PastaBgm;

    #endregion

    #region Function

    void Start()
    {
        Extern.UIRootChange_WebGl();

        PopupUIManager.Instance.Clear();
    }

    void Update()
    {
        // The middle-button cheat is checked before the game-state guard, so it works even while
        // paused or after game over.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }

        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
            return;

        CheckTouch();

        // A new press only acts when nothing is being dragged yet.
        if (m_bDown && m_SelectObj == null)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
            if (hit.collider != null)
            {
                // CollisionObject returns true when it picked up or spawned something; only
                // otherwise is the hit tested as a machine click.
                if (!CollisionObject(hit.collider.gameObject))
                {
                    if (m_NoodleMachine != null && hit.collider.gameObject == m_NoodleMachine.gameObject)
                        m_NoodleMachine.ClickNoodleMachine();

                    if (m_PizzaOven != null && hit.collider.gameObject == m_PizzaOven.gameObject)
                        m_PizzaOven.ClickPizzaOven();
                }
            }
            else
            {
                // An empty spot under the cursor falls back to a proximity search over the bowls.
                FindNearObject(m_BowlList);
            }
        }

        if (m_bUp)
        {
            if (m_SelectObj)
            {
                // During a tutorial, releasing over an object the tutorial does not allow cancels
                // the drop without running any of the collision handlers below.
                if (m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, false))
                {
                    RemoveSelectObj();
                    return;
                }

                // Each drop target below is tried in order and the selection is removed afterwards
                // whatever happened, so a handler that needs the dragged object must use it before
                // RemoveSelectObj.
                CustomerManager.Instance.CheckCollisionCustomer();

                StuffItems item = CheckCollisionBowl(m_BowlList);
                // StuffItems.None means no bowl took the item, so no sound plays.
                if(item != StuffItems.None)
                {
                    CollisonBowlSound(item);
                }

                CheckCollisionWine();
                CheckCollisionGasStove();
                CheckCollisionTrash();

                RemoveSelectObj();
            }
        }
        else
        {
            MoveSelectObj();
        }

        UpdateReduceMasterScore();
    }

    /// <summary>
    /// S_2005 to S_2008 get the dish plus sound and every other accepted item gets the dish-in
    /// sound.
    /// </summary>
    void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            case StuffItems.S_2005:
            case StuffItems.S_2006:
            case StuffItems.S_2007:
            case StuffItems.S_2008:
                Sound.Play(SND.PASTA_DISH_PLUS_SND);
                break;

            default:
                Sound.Play(SND.PASTA_DISH_IN_SND);
                break;
        }
    }

    /// <summary>
    /// Only the noodle machine and the wine machines are paused; gas stove and pizza oven are
    /// touched only through the sound calls.
    /// </summary>
    public void PauseGame()
    {
        if (m_NoodleMachine)
        {
            m_NoodleMachine.Pause();
        }

        for (int i = 0; i < m_Wine.Count; ++i)
        {
            m_Wine[i].Pause();
        }
    }

    public void ResumeGame()
    {
        if (m_NoodleMachine)
        {
            m_NoodleMachine.Resume();
        }

        for (int i = 0; i < m_Wine.Count; ++i)
        {
            m_Wine[i].Resume();
        }
    }

    /// <summary>
    /// BGM pauses just the music; any other type pauses the sound of each created machine, skipping
    /// those not built for this stage.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_PastaBgm)
            {
                m_PastaBgm.Pause();
            }
        }
        else
        {
            if (m_NoodleMachine)
                m_NoodleMachine.PauseSound();

            if (m_GasStove)
                m_GasStove.PauseSound();

            if (m_PizzaOven)
                m_PizzaOven.PauseSound();

            for (int i = 0; i < m_Wine.Count; ++i)
            {
                m_Wine[i].PauseSound();
            }
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_PastaBgm)
            {
                m_PastaBgm.Resume();
            }
            else
            {
                // No music yet, so resuming starts the looping track instead.
                m_PastaBgm = Sound.Play(SND.PASTA_BGM_SND, true);
            }
        }
        else
        {
            if (m_NoodleMachine)
                m_NoodleMachine.ResumeSound();

            if (m_GasStove)
                m_GasStove.ResumeSound();

            if (m_PizzaOven)
                m_PizzaOven.ResumeSound();

            for (int i = 0; i < m_Wine.Count; ++i)
            {
                m_Wine[i].ResumeSound();
            }
        }
    }

    /// <summary>
    /// LoadOpen and InitGame run before any content is loaded, and CreateMainTable runs after
    /// LoadMachine, so main tables exist before the first bowl is requested.
    /// </summary>
    public void InitPastaShop()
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

        m_PastaBgm = Sound.Play(SND.PASTA_BGM_SND, true);

        // OpenAnimation is called by name one second later, after all content has been created.
        Invoke("OpenAnimation", 1f);
    }

    /// <summary>
    /// Either item in the use list grants two appetizers; AddAppetizer caps the total at two either
    /// way.
    /// </summary>
    void CreateAppetizer()
    {
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0011) ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0011) )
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
    /// Points the bezier flight at the first free appetizer slot; with both slots taken idx stays
    /// 0, so it targets slot 0.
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
    /// The bowl is loaded from the shared "B_ITEM" prefab; DeleteBowl recognises appetizers by that
    /// object name.
    /// </summary>
    public void AddAppetizer()
    {
        if (m_AppetizerDic.Count < 2)
        {
            GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject obj = Object.Instantiate(res);
            MyAssetBundle.ChangeShader(obj);
            int idx = 0;
            // First-fit slot search: with slot 0 taken and slot 1 free, idx ends at 1.
            for(; idx < 2; ++idx)
            {
                if(m_AppetizerDic.ContainsKey(idx) == false)
                    break;
            }

            Bowl bowl = obj.AddComponent<Bowl>();
            // Scale shrinks by 0.1 per slot, so slot 0 is 1.0 and slot 1 is 0.9.
            bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1f - (float)idx * 0.1f, 1f - (float)idx * 0.1f, 1f));
            AddBowlList(bowl);

            m_AppetizerDic.Add(idx, obj);
        }
    }

    /// <summary>
    /// Object names drive the dispatch: "UI_" marks palette buttons, while "B_", "S_" and "M_2002"
    /// mark objects that can be dragged directly.
    /// </summary>
    bool CollisionObject(GameObject obj)
    {
        // Contains is used, so the prefix may sit anywhere in the name; the stripped name, e.g.
        // "UI_S_2003" to "S_2003", is the item id.
        if(obj.name.Contains("UI_"))
        {
            string name = obj.name.Replace("UI_", string.Empty);

            // The tutorial check uses the full name including "UI_".
            if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
                return false;

            // A bowl button reserves a main table and places a bowl, but falls through to return
            // false, so nothing is selected and Update goes on to the machine checks.
            if (name.Contains("B_") == true)
            {
                CreateBowl(name, TABLE_TYPE.FIRST);
            }

            if (name.Contains("S_") == true)
            {
                // Enum.Parse throws if the stripped name is not a StuffItems member.
                StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
                StuffInfo mergeid = GameExtern.InputSutff(item);
                GameObject stuff = CreateSauce(mergeid);
                // The new sauce is placed under the cursor and selected at once, so it drags from
                // the button.
                stuff.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                SelectObject(stuff);
                return true;
            }
        }
        else
        {
            // Bowls and stuff already in the scene are picked up as they are.
            if(obj.name.Contains("B_")== true || obj.name.Contains("S_") == true)
            {
                SelectObject(obj);
                return true;
            }
            
            if(obj.name.Contains("M_2002") == true)
            {
                SelectObject(obj);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Nothing is created when every table of that type is taken; GetEmptyTableIndex has already
    /// marked the returned table occupied.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int tableIdx = -1;

        tableIdx = GetEmptyTableIndex(type);
        if (tableIdx == -1)
        {
            return;
        }

        GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject obj = Object.Instantiate(res);
        MyAssetBundle.ChangeShader(obj);
        Bowl bowl = obj.AddComponent<Bowl>();
        obj.AddComponent<ShakeBowl>();

        bowl.InitBowl(id, type, tableIdx, GetTablePos(type, tableIdx), GetTableScale(type, tableIdx), GoodsType.Combine);
        m_BowlList.Add(bowl);

        // The child sprite whose name contains the id shows the bowl's level, e.g. "B_2001" at
        // level 1 becomes "B_2001_1".
        tk2dSprite[] sprs = obj.GetComponentsInChildren<tk2dSprite>();
        foreach(tk2dSprite spr in sprs)
        {
            if(spr.name.Contains(id))
            {
                string sprName = id + "_" + bowl.m_Lv;
                spr.SetSprite(sprName);
            }
        }

        Sound.Play(SND.DISH_SET_SND);
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// Appetizer bowls also free their slot in m_AppetizerDic so AddAppetizer and
    /// SetAddAppetizerPos can reuse it; the lookup compares the stored object with the bowl's
    /// object.
    /// </summary>
    public void DeleteBowl(Bowl bowl)
    {
        if(bowl.gameObject.name.Equals("B_ITEM"))
        {
            int idx = 0;
            foreach(KeyValuePair<int, GameObject> gameObject in m_AppetizerDic)
            {
                if(gameObject.Value == bowl.gameObject)
                {
                    idx = gameObject.Key;
                    break;
                }
            }

            // idx starts at 0, so slot 0 is removed when no entry matches.
            m_AppetizerDic.Remove(idx);
        }

        Object.Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// Only the first wine whose object is under the release point receives the dragged object.
    /// </summary>
    void CheckCollisionWine()
    {
        for (int i = 0; i < m_Wine.Count; ++i)
        {
            if (m_Wine[i].gameObject == m_CollisionObj)
            {
                m_Wine[i].Collision(m_SelectObj);
                break;
            }
        }
    }

    /// <summary>
    /// Builds the hall, the trash, and the palette buttons for the bowl and sauces S_2002 to S_2008
    /// at the current stage.
    /// </summary>
    void LoadHallBg(AreaItems area)
    {
        int currStage = GameExtern.Instance.GetStage();

        GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "PastaShopHall");
        GameObject parent = Object.Instantiate(prefab);
        MyAssetBundle.ChangeShader(parent);

        CreateTrash();

        LoadSauceUI(area, currStage, BowlItems.B_2001, false);
        LoadSauceUI(area, currStage, StuffItems.S_2002, false);
        LoadSauceUI(area, currStage, StuffItems.S_2003, false);
        LoadSauceUI(area, currStage, StuffItems.S_2004, false);
        LoadSauceUI(area, currStage, StuffItems.S_2005, false);
        LoadSauceUI(area, currStage, StuffItems.S_2006, false);
        LoadSauceUI(area, currStage, StuffItems.S_2007, false);
        LoadSauceUI(area, currStage, StuffItems.S_2008, false);
    }

    void LoadInterior(AreaItems area)
    {
        GameObject res = MyAssetBundle.LoadPrefab(area.ToString(), "PastaShopInterior");
        GameObject obj = Object.Instantiate(res);
        MyAssetBundle.ChangeShader(obj);

        // Each interior piece shows the sprite named by its item id and level; the level comes
        // from a different upgrade stat per item (playtime, waittime or bonus).
        tk2dSprite[] sprites = obj.GetComponentsInChildren<tk2dSprite>();
        Dictionary<string, int> lvlDic = new Dictionary<string, int>();
        lvlDic.Add(InteriorItems.I_2001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_2001.ToString()));
        lvlDic.Add(InteriorItems.I_2002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_2002.ToString()));
        lvlDic.Add(InteriorItems.I_2003.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_2003.ToString()));
        lvlDic.Add(InteriorItems.I_2004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_2004.ToString()));
        lvlDic.Add(InteriorItems.I_2005.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_2005.ToString()));
        lvlDic.Add(InteriorItems.I_2006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_2006.ToString()));

        // E.g. a child named "Light" with I_2001 at level 3 is set to "I_2001_3"; children with
        // other names are left as they are.
        foreach (tk2dSprite spr in sprites)
        {
            if (spr.name.Equals("Light"))
            {
                spr.SetSprite(InteriorItems.I_2001.ToString() + "_" + lvlDic[InteriorItems.I_2001.ToString()]);
            }
            if (spr.name.Equals("Table"))
            {
                spr.SetSprite(InteriorItems.I_2002.ToString() + "_" + lvlDic[InteriorItems.I_2002.ToString()]);
            }
            if (spr.name.Equals("Flowerpot"))
            {
                spr.SetSprite(InteriorItems.I_2003.ToString() + "_" + lvlDic[InteriorItems.I_2003.ToString()]);
            }
            if (spr.name.Equals("Welcome"))
            {
                spr.SetSprite(InteriorItems.I_2004.ToString() + "_" + lvlDic[InteriorItems.I_2004.ToString()]);
            }
            if (spr.name.Equals("Speaker"))
            {
                spr.SetSprite(InteriorItems.I_2005.ToString() + "_" + lvlDic[InteriorItems.I_2005.ToString()]);
            }
            if (spr.name.Equals("Frige"))
            {
                spr.SetSprite(InteriorItems.I_2006.ToString() + "_" + lvlDic[InteriorItems.I_2006.ToString()]);
            }
        }
    }

    /// <summary>
    /// Each machine is built only when the item data enables it for this area and stage; the
    /// electric stove is built unconditionally.
    /// </summary>
    void LoadMachine(AreaItems area)
    {
        int currStage = GameExtern.Instance.GetStage();

        if (JsonParse.Instance.IsEnableItem(area, currStage, MachineItems.M_2001))
        {
            CreateNoodleMachine();
        }

        if (JsonParse.Instance.IsEnableItem(area, currStage, MachineItems.M_2002))
        {
            CreateGasStove();
        }

        if (JsonParse.Instance.IsEnableItem(area, currStage, MachineItems.M_2003))
        {
            CreatePizzaOven();
        }

        if (JsonParse.Instance.IsEnableItem(area, currStage, MachineItems.M_2004))
        {
            CreateWine();
        }

        CreateElectricStove();
    }

    /// <summary>
    /// Sauces S_2009 and S_2010 are placed in the scene only when enabled for the current stage.
    /// </summary>
    void LoadSauce( AreaItems area )
    {
        int currStage = GameExtern.Instance.GetStage();

        if (JsonParse.Instance.IsEnableItem(area, currStage, StuffItems.S_2009))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_2009));
        }
        
        if (JsonParse.Instance.IsEnableItem(area, currStage, StuffItems.S_2010))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_2010));
        }
    }

    /// <summary>
    /// Operation and slot levels select the machine's stats for its current upgrade.
    /// </summary>
    void CreateNoodleMachine()
    {
        int operLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_2001.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_2001.ToString());
        MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_2001, operLv, slotLv);

		GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Noodle_Back");
        GameObject obj = GameObject.Instantiate(res) as GameObject;
        m_NoodleMachine = obj.AddComponent<Noodle>();
        m_NoodleMachine.InitNoodle(m_Model, itemInfo);
    }

    void CreateGasStove()
    {
        int operLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_2002.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_2002.ToString());
        MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_2002, operLv, slotLv);

        // The gas stove has no prefab; it starts as an empty object and InitGasStove builds it
        // from itemInfo.
        GameObject obj = new GameObject("GasStove");
        m_GasStove = obj.AddComponent<GasStove>();
        m_GasStove.InitGasStove(itemInfo);
    }

    void CreatePizzaOven()
    {
        int operLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_2003.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_2003.ToString());
        MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_2003, operLv, slotLv);

        MachineInfo minfo = new MachineInfo(itemInfo);

        GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PizzaOven");
        GameObject obj = GameObject.Instantiate(res) as GameObject;
        m_PizzaOven = obj.AddComponent<PizzaOven>();
        m_PizzaOven.InitPizzaOven(minfo);

        // The pizza oven gets one sub-table per slot; these are the tables that TABLE_TYPE values
        // other than FIRST resolve to.
        CreatePizzaTable(itemInfo.SlotCount);
    }

    void CreateWine()
    {
        List<Vector3> list = new List<Vector3>();

        int operLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_2004.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_2004.ToString());
        MachineStruct itemInfo = JsonParse.Instance.GetItemInfo(MachineItems.M_2004, operLv, slotLv);

        // One to three wines are centred on x = -630 and spaced 100 apart, each placed slightly
        // lower on z than the one before it; other slot counts add no positions.
        switch (itemInfo.SlotCount)
        {
            case 1:
                list.Add(new Vector3(-630, -288, -152));
                break;

            case 2:
                list.Add(new Vector3(-680, -288, -152));
                list.Add(new Vector3(-580, -288, -155));
                break;

            case 3:
                list.Add(new Vector3(-730, -288, -152));
                list.Add(new Vector3(-630, -288, -155));
                list.Add(new Vector3(-530, -288, -160));
                break;
        }

        for (int i = 0; i < itemInfo.SlotCount; ++i)
        {
            // Each wine gets its own MachineInfo built from the same MachineStruct.
            MachineInfo minfo = new MachineInfo(itemInfo);

            GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Wine");
            GameObject obj = GameObject.Instantiate(res) as GameObject;

            Wine wine = obj.AddComponent<Wine>();
            wine.InitWine(i, minfo, list[i]);
            m_Wine.Add(wine);
        }
    }

    /// <summary>
    /// There are three positions, so slot is expected to be between 0 and 3.
    /// </summary>
    void CreatePizzaTable(int slot)
    {
        List<Vector3> list = new List<Vector3>
        {
            new Vector3(-393, -248, -160),
            new Vector3(-360, -168, -155),
            new Vector3(-334, -96, -150),
        };

        for (int i = 0; i < slot; ++i)
        {
            GameObject obj = new GameObject();
            Tables tables = obj.AddComponent<Tables>();
            // Tables shrink by 0.1 per index: 0.9, 0.8, 0.7.
            float scale = 0.9f - ((float)i * 0.1f);
            tables.InitTables(TableItems.T_0000, list[i], new Vector3(scale, scale, 1));
            m_SubTable.Add(tables);
        }
    }

    void CreateElectricStove()
    {
        GameObject res = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ElectricStove");
        GameObject obj = GameObject.Instantiate(res) as GameObject;
        ElectricStove stove = obj.AddComponent<ElectricStove>();
        stove.InitElectricStove();
    }

    /// <summary>
    /// A pan that accepts the dragged object consumes it through DeleteSelectObj("success"); a
    /// rejected drop leaves it for the later handlers and RemoveSelectObj.
    /// </summary>
    void CheckCollisionGasStove()
    {
        for (int i = 0; i < m_GasStove.m_PanList.Count; ++i)
        {
            if (m_GasStove.m_PanList[i].gameObject == m_CollisionObj)
            {
                if (m_GasStove.m_PanList[i].Collision(m_SelectObj))
                {
                    DeleteSelectObj("success");
                }
                break;
            }
        }
    }

    /// <summary>
    /// Six positions in three rows of two, with the rows moving up and back and the scale getting
    /// smaller, so itemInfo.Slot is expected to be at most 6.
    /// </summary>
    public void CreateMainTable()
    {
        Vector3[] vList = new Vector3[6]
        {
            new Vector3(-91.86152f, -244.3137f, -160f),
            new Vector3(92.97596f, -244.3137f, -160f),
            new Vector3(-81.87792f, -140.1891f, -155f),
            new Vector3(82.44663f, -140.1891f, -155f),
            new Vector3(-72.36327f, -48.47704f, -150f),
            new Vector3(72.83938f, -48.47704f, -150f)
        };

        int itemLv = m_Model.GetItemData().GetSlotLv(TableItems.T_2001.ToString());
        TableStruct itemInfo = JsonParse.Instance.GetItemInfo(TableItems.T_2001, itemLv);

        for (int i = 0; i < itemInfo.Slot; ++i)
        {
            GameObject resTable = null;
            // Even indices use the left-facing table prefab and odd indices the right-facing one.
            if (i % 2 == 0)
            {
                resTable = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_2001_left");
            }
            else
            {
                resTable = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_2001_right");
            }
            GameObject objTable = Object.Instantiate(resTable);
            MyAssetBundle.ChangeShader(objTable);

            Tables tables = objTable.AddComponent<Tables>();
            // Scale is set per row: 1.0 for indices 0 and 1, 0.88 for 2 and 3, 0.78 for 4 and 5.
            if (i < 2)
            {
                tables.InitTables(TableItems.T_2001, vList[i], new Vector3(1f, 1f, 1f));
            }
            else if (i >= 2 && i < 4)
            {
                tables.InitTables(TableItems.T_2001, vList[i], new Vector3(0.88f, 0.88f, 1f));
            }
            else
            {
                tables.InitTables(TableItems.T_2001, vList[i], new Vector3(0.78f, 0.78f, 1f));
            }
            m_MainTable.Add(tables);
        }
    }

    /// <summary>
    /// Releases a table reserved by GetEmptyTableIndex, using the type and index stored in the
    /// bowl.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        if (bowl.m_TableType == TABLE_TYPE.FIRST)
        {
            m_MainTable[bowl.m_TableID].Empty = true;
        }
        else
        {
            m_SubTable[bowl.m_TableID].Empty = true;
        }
    }

    /// <summary>
    /// First-fit reservation: with tables 0 and 1 taken it returns 2 and marks it taken, and it
    /// returns -1 when all are full.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tables = null;

        if (type == TABLE_TYPE.FIRST)
        {
            tables = m_MainTable;
        }
        else
        {
            tables = m_SubTable;
        }

        for (int i = 0; i < tables.Count; ++i)
        {
            if (tables[i].Empty)
            {
                tables[i].Empty = false;
                return i;
            }
        }
        return -1;
    }

    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 pos;
        if (type == TABLE_TYPE.FIRST)
        {
            pos = m_MainTable[idx].GetObjPos();
        }
        else
        {
            pos = m_SubTable[idx].GetObjPos();
        }
        // The bowl sits one unit lower on z than its table, e.g. -160 becomes -161.
        pos.z -= 1;
        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 scale;
        if (type == TABLE_TYPE.FIRST)
        {
            scale = m_MainTable[idx].GetObjScale();
        }
        else
        {
            scale = m_SubTable[idx].GetObjScale();
        }
        return scale;
    }

    #endregion
}
