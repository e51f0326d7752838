/*
 * Runs one curry-shop round on top of GameManager. InitCurryShop builds the hall, interior
 * sprites, machines, tables and optional appetizer bowls from the area, the stage and the stored
 * item levels, then starts the looping music and schedules the opening animation. While play is
 * running, Update turns a press into a selection, a UI spawn or a machine click, and drags the
 * held object until release. On release it tests the held object against customers, bowls,
 * tandoori slots and trash, then drops the selection. Table bowls claim a slot through
 * GetEmptyTableIndex and free it through SetEmptyTable, so the three table lists and m_BowlList
 * must stay in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurryShop : GameManager
{
    private Tandoori m_TandooriMachine;
    private CurryCooker m_CurryCooker;
    private SamosaFry m_SamosaFry;
    private Sound m_CurryBgm;
    /// <summary>
    /// Two fixed world spots for appetizer bowls. The array index equals the key used in
    /// m_AppetizerDic, so no more than two appetizers can be placed.
    /// </summary>
    private Vector3[] m_AppetizerPos = new Vector3[2]
    {
        new Vector3(316f, -455.0f, -90f),
        new Vector3(337f, -484.0f, -100f),
    };

    /// <summary>
    /// Holds table bowls from CreateBowl and appetizer bowls from AddBowlList. Release checks and
    /// FindNearObject search this list, and DeleteBowl removes entries from it.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Main table slots. A bowl's m_TableID is its position in this list, and the same holds for
    /// the sub and samosa lists.
    /// </summary>
    private List<Tables> m_MainTable = new List<Tables>();
    private List<Tables> m_SubTable = new List<Tables>();
    private List<Tables> m_SamosaTable = new List<Tables>();
    private List<RassiMixer> m_RassiMixerList = new List<RassiMixer>();
    /// <summary>
    /// Maps an appetizer spot (0 or 1) to the object placed there. A missing key means that spot is
    /// free.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    //----------------------------------------------------------------------------------------------
    private void Start()
    {
        Extern.UIRootChange_WebGl();

        PopupUIManager.Instance.Clear();
    }

    //----------------------------------------------------------------------------------------------
    // Update is called once per frame
    private void Update()
    {
       
        // The middle mouse button fires the cheat hook before the play-state check, so it also
        // works while paused or after the game has ended.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }

        // Input is handled only once play has started and while the game is not over, out of time
        // or paused. UpdateReduceMasterScore at the bottom is skipped in the same cases.
        if (m_bGameOver == true || m_bTimeOver == true || m_bPlayGame == false || m_bPause) return;


        CheckTouch();

        if (m_bDown)
        {
            // A press picks something only when nothing is already held.
            if (m_SelectObj == null)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A ray with zero direction returns whatever 2D collider lies under the cursor
                // point.
                RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
                if (hit.collider != null)
                {
                    // The machines are compared only when CollisionObject neither selected nor
                    // spawned a held object from the hit.
                    if (CollisionObject(hit.collider.gameObject) == false)
                    {
                        if (m_CurryCooker != null && hit.collider.gameObject == m_CurryCooker.gameObject)
                        {
                            m_CurryCooker.ClickCookerMachine();
                        }

                        if (m_SamosaFry != null && hit.collider.gameObject == m_SamosaFry.gameObject)
                        {
                            m_SamosaFry.ClickSamosaFry();
                        }
                    }
                }
                else
                {
                    // A press over no collider hands the bowl list to FindNearObject with an empty
                    // string.
                    FindNearObject(m_BowlList, string.Empty);
                }
            }
        }

        // While the button is held, the selected object follows the pointer. The drop checks in
        // the else branch run on the release frame.
        if (m_bUp == false)
        {
            MoveSelectObj();
        }
        else
        {
            if (m_SelectObj)
            {
                // During the tutorial, a release over an object the tutorial does not allow
                // cancels the drop before any collision check runs.
                if (m_CollisionObj && TutorialManager.Instance.IsButtonUp(m_CollisionObj.name) == false)
                {
                    RemoveSelectObj();
                    return;
                }

                //손님과 충돌되는지 체크 
                CustomerManager.Instance.CheckCollisionCustomer();

                //음식 사발과 충돌되는지 체크
                StuffItems collisionResult = CheckCollisionBowl(m_BowlList);
                // StuffItems.None means no bowl took the item. Any other result is the stuff placed and
                // picks the sound.
                if (collisionResult != StuffItems.None)
                {
                    CollisonBowlSound(collisionResult);
                }

                //그릇과 충돌되는지 체크
                CheckCollisionCurry();

                //찌꺼기통과 체크
                CheckCollisionTrash();


                // The selection is dropped after the checks whether or not anything accepted it.
                RemoveSelectObj();
            }
        }

        UpdateReduceMasterScore();
    }

    private void CollisonBowlSound(StuffItems stuff_item)
    {
        // S_7002, S_7005 and S_7008 play the main-move sound. Every other stuff item that reaches
        // this switch plays the side-move sound.
        switch(stuff_item)
        {
            case StuffItems.S_7002: 
            case StuffItems.S_7005: 
            case StuffItems.S_7008: 
                Sound.Play(SND.CURRY_MAIN_MOVE_SND);
                break;

            default:
                Sound.Play(SND.CURRY_SIDE_MOVE_SND);
                break;
        }
    }

    //----------------------------------------------------------------------------------------------
    public void PauseGame()
    {
        m_TandooriMachine.Pause();
    }

    //----------------------------------------------------------------------------------------------
    public void ResumeGame()
    {
        m_TandooriMachine.Resume();
    }

    //----------------------------------------------------------------------------------------------
    public void PauseSound(SOUND_TYPE type)
    {
        // Only the BGM type is handled here. Other sound types are ignored.
        if (type == SOUND_TYPE.BGM)
        {
            if (m_CurryBgm)
                m_CurryBgm.Pause();
        }
    }

    //----------------------------------------------------------------------------------------------
    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            // When the stored handle tests false, resuming starts a new looping curry BGM instead.
            if (m_CurryBgm)
                m_CurryBgm.Resume();
            else
                m_CurryBgm = Sound.Play(SND.CURRY_BGM_SND, true);
        }
    }

    //----------------------------------------------------------------------------------------------
    public void InitCurryShop()
    {
        // LoadOpen and InitGame run before any shop content is built.
        LoadOpen();
        InitGame();

        //1. 인테리어 UI 생성
        AreaItems area = GameExtern.Instance.AreaItem;

        // Hall, interior and machines load first. The samosa fryer builds its own tables inside
        // LoadMachine, before the main and second tables exist.
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);

        //2. 메인 테이블, 서브테이블 생성
        CreateMainTable();
        int stage = GameExtern.Instance.GetStage();
        // The second table set, and with it every slot for a B_7002 bowl, exists only when T_7002
        // is enabled for this area and stage.
        if (JsonParse.Instance.IsEnableItem(area, stage, TableItems.T_7002))
        {
            CreateSecondTable();
        }
        
        CreateAppetizer();

        m_CurryBgm = Sound.Play(SND.CURRY_BGM_SND, true);

        // OpenAnimation is called by name one second later, so this string must match a method
        // name on this component.
        Invoke("OpenAnimation", 1f);
    }

    // 전채요리 (전채요리는 특별히 게임 오브젝트가 만들어짐)
    private void CreateAppetizer()
    {
        // Either of the two item ids grants two appetizer bowls. AddAppetizer itself caps the
        // total at two.
        if(GameExtern.Instance.m_UseItemList.Contains( InGameItems.IT_0020 ) ||
            GameExtern.Instance.m_UseItemList.Contains( InGameItems.ITI_0020 ) )
        {
            for (int i = 0; i < 2; i++)
                AddAppetizer();
        }
    }

    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    public void SetAddAppetizerPos()
    {
        // Finds the lowest free spot. For example, with only key 0 present, index becomes 1. When
        // both spots are taken the loop never assigns, so index stays 0.
        int index = 0;
        for (int i = 0; i < 2; i++)
        {
            if (m_AppetizerDic.ContainsKey(i) == false)
            {
                index = i;
                break;
            }
        }

        //다음에 놓여질 테이블인덱스
        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[index]);
    }

    public void AddAppetizer()
    {
        // Does nothing when both spots are already filled.
        if (m_AppetizerDic.Count < 2)
        {
            // Appetizer bowls load from the current area's B_ITEM prefab, not from a bowl id.
            GameObject bowl_obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject prefab = Instantiate(bowl_obj as GameObject) as GameObject;
            MyAssetBundle.ChangeShader(prefab);

            int index = 0;

            // Example: with spot 0 taken, the loop stops at i = 1. The bowl goes to
            // m_AppetizerPos[1] and is stored under key 1.
            for(int i = 0; i < 2; ++i)
            { 
                if(false == m_AppetizerDic.ContainsKey(i))
                {
                    index = i;
                    break;
                }
            }

            Bowl bowl = prefab.AddComponent<Bowl>();
            // Appetizer bowls get only a position and a unit scale, with no table type or table
            // index.
            bowl.InitBowl(m_AppetizerPos[index], new Vector3(1f, 1f, 1f));

            // Adding it to m_BowlList makes the release checks treat it like any other bowl.
            AddBowlList(bowl);

            m_AppetizerDic.Add(index, prefab);
        }
    }

    //----------------------------------------------------------------------------------------------
    private void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        // The hall prefab is looked up by the area enum's name.
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "CurryShopHall");
        GameObject prefab = Instantiate(obj as GameObject) as GameObject;
        MyAssetBundle.ChangeShader(prefab);

        //휴지통
        CreateTrash();

        //드레싱 - 인테리어 캐릭터 위에 보이는 소스 UI
        LoadSauceUI(area, stage, BowlItems.B_7001);
        LoadSauceUI(area, stage, BowlItems.B_7002);

        LoadSauceUI(area, stage, StuffItems.S_7001);
        LoadSauceUI(area, stage, StuffItems.S_7004);
        // S_7013, S_7014 and S_7015 use the spine-based loader. The other sauce entries use
        // LoadSauceUI.
        LoadSauceUIFromSpine(area, stage, StuffItems.S_7013);
        LoadSauceUIFromSpine(area, stage, StuffItems.S_7014);
        LoadSauceUIFromSpine(area, stage, StuffItems.S_7015);
        LoadSauceUI(area, stage, StuffItems.S_7016);
        LoadSauceUI(area, stage, StuffItems.S_7017);
        LoadSauceUI(area, stage, StuffItems.S_7018);
    }

    private void LoadInterior(AreaItems area)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(area.ToString(), "CurryShopInterior");
        GameObject prefab = Instantiate(obj as GameObject) as GameObject;
        MyAssetBundle.ChangeShader(prefab);

        tk2dSprite[] list = prefab.GetComponentsInChildren<tk2dSprite>();
        // Each interior piece shows its own upgrade level. The level kind differs by id: playtime
        // for I_7001 and I_7004, wait time for I_7002 and I_7005, and bonus for I_7003 and I_7006.
        Dictionary<string, int> levelDic = new Dictionary<string, int>();
        levelDic.Add("I_7001", m_Model.GetItemData().GetPlaytimeLv("I_7001"));
        levelDic.Add("I_7002", m_Model.GetItemData().GetWaittimeLv("I_7002"));
        levelDic.Add("I_7003", m_Model.GetItemData().GetBonusLv("I_7003"));
        levelDic.Add("I_7004", m_Model.GetItemData().GetPlaytimeLv("I_7004"));
        levelDic.Add("I_7005", m_Model.GetItemData().GetWaittimeLv("I_7005"));
        levelDic.Add("I_7006", m_Model.GetItemData().GetBonusLv("I_7006"));

        // Children are matched by exact name, and each sprite name is the id plus the level. For
        // example, Carpet at level 3 becomes I_7001_3. Children with other names keep their prefab
        // sprite.
        foreach (tk2dSprite _item in list)
        {
            if (_item.name.Equals("Carpet"))
            {
                _item.SetSprite("I_7001_" + levelDic["I_7001"]);
            }

            if (_item.name.Equals("Table"))
            {
                _item.SetSprite("I_7002_" + levelDic["I_7002"]);
            }

            if(_item.name.Equals("Perfume"))
            {
                _item.SetSprite("I_7003_" + levelDic["I_7003"]);
            }

            if(_item.name.Equals("Candle"))
            {
                _item.SetSprite("I_7004_" + levelDic["I_7004"]);
            }

            if(_item.name.Equals("Curtain"))
            {
                _item.SetSprite("I_7005_" + levelDic["I_7005"]);
            }

            if(_item.name.Equals("Light"))
            {
                _item.SetSprite("I_7006_" + levelDic["I_7006"]);
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    private void LoadMachine(AreaItems area)
    {
        // Each of the four machines is created only when it is enabled for this area and stage. A
        // disabled machine leaves its field null, or leaves the mixer list empty.
        int stage = GameExtern.Instance.GetStage();

        //탄두리 기계 설정
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_7001))
        {
            CreateTandooriMachine();
        }

        //카레 가마 솥 설정
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_7002))
        {
            CreateCurryCooker();
        }

        //삼사 튀기기 기계 설정
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_7003))
        {
            CreateSamosaFry();
        }

        //라씨 혼합기 설정
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_7004))
        {
            CreateRassiMixer();
        }
    }

    //----------------------------------------------------------------------------------------------
    private bool CollisionObject(GameObject obj)
    {
        // Objects without the UI_ prefix are world items. A name containing B_ or S_ gets selected
        // and counts as handled.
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
            string itemName = obj.name.Replace("UI_", string.Empty);
            // A press the tutorial refuses returns false and creates nothing.
            if (TutorialManager.Instance.IsButtonDown(obj.name) == false)
            {
                return false;
            }
            
            // A bowl spawn falls through to return false even when a bowl was made, so Update
            // still compares the hit object with the machines.
            if (itemName.Equals("B_7001"))
            {
                CreateBowl(itemName, TABLE_TYPE.FIRST);
            }

            if (itemName.Equals("B_7002"))
            {
                CreateBowl(itemName, TABLE_TYPE.SECOND);
            }

            if (itemName.Contains("S_"))
            {
                // The text after UI_ must be a StuffItems name, because Enum.Parse throws
                // otherwise. The new sauce appears under the cursor and is already selected.
                StuffItems _stuffItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), itemName);
                GameObject sauceObj = CreateSauce(GameExtern.InputSutff(_stuffItem));                
                sauceObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(sauceObj);
                return true;
            }
        }

        return false;
    }

    //----------------------------------------------------------------------------------------------
    private void CreateTandooriMachine()
    {
        // The operation level and the slot level of the machine pick its data row. The same lookup
        // repeats for every machine below.
        int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_7001.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_7001.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_7001, level, slot_level);

        GameObject obj = new GameObject("Tandoori");
        // The tandoori lives on a new empty object, and it receives the model as well as the raw
        // data.
        m_TandooriMachine = obj.AddComponent<Tandoori>();
        m_TandooriMachine.InitTandoori(m_Model, info);
    }

    //----------------------------------------------------------------------------------------------
    private void CreateCurryCooker()
    {
        int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_7002.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_7002.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_7002, level, slot_level);
        MachineInfo machineInfo = new MachineInfo(info);

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CurryCooker");
        GameObject prefab = Instantiate(obj as GameObject) as GameObject;

        m_CurryCooker = prefab.AddComponent<CurryCooker>();
        m_CurryCooker.InitCurryCooker(machineInfo);
    }

    //----------------------------------------------------------------------------------------------
    private void CreateSamosaFry()
    {
        int level = m_Model.GetItemData().GetOperationLv(MachineItems.M_7003.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_7003.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_7003, level, slot_level);
        MachineInfo machineInfo = new MachineInfo(info);

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "SamosaFried");
        GameObject prefab = Instantiate(obj as GameObject) as GameObject;

        m_SamosaFry = prefab.AddComponent<SamosaFry>();
        m_SamosaFry.InitSamosaFry(machineInfo);

        // The fryer's slot count decides how many samosa tables are created.
        CreateSamosaTable(info.SlotCount);
    }

    //----------------------------------------------------------
    private void CreateRassiMixer()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_7004.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_7004.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_7004, operationLv, slotLv);

        // One mixer object is made per slot and given its slot index. Each mixer gets its own
        // MachineInfo built from the same data.
        int SlotCount = info.SlotCount;
        for (int i = 0; i < SlotCount; ++i)
        {
            MachineInfo machineInfo = new MachineInfo(info);
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RassiMixer");
            GameObject prefab = Instantiate(obj as GameObject) as GameObject;

            RassiMixer rassiMixer = prefab.AddComponent<RassiMixer>();
            rassiMixer.InitRassiMixer(machineInfo, i);

            m_RassiMixerList.Add(rassiMixer);
        }
    }


    //----------------------------------------------------------------------------------------------
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // The slot is claimed inside GetEmptyTableIndex, so -1 means every table of that type is
        // taken and nothing is spawned.
        int tableIndex = -1;

        tableIndex = GetEmptyTableIndex(type);
        if (tableIndex == -1)
        {
            return;
        }

        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject prefab = Instantiate(obj as GameObject) as GameObject;
        MyAssetBundle.ChangeShader(prefab);

        Bowl stuff = prefab.AddComponent<Bowl>();
        // Table bowls also get a ShakeBowl component, which appetizer bowls do not.
        prefab.AddComponent<ShakeBowl>();
        // Position and scale come from the claimed table, and GoodsType.Combine is passed for
        // every table bowl.
        stuff.InitBowl(id, type, tableIndex, GetTablePos(type, tableIndex), GetTableScale(type, tableIndex), GoodsType.Combine );
        m_BowlList.Add(stuff);

        tk2dSprite[] list = prefab.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite _item in list)
        {
            // Child sprites whose names contain the id switch to the level variant read after
            // InitBowl. For example, B_7001 at level 2 uses B_7001_2.
            if (_item.name.Contains(id))
            {
                string sprite_name = id + "_" + stuff.m_Lv;
                _item.SetSprite(sprite_name);
            }
        }

        if(id.Equals("B_7001"))
        {
            Sound.Play(SND.CURRY_DISH_1_SND);
        }
        else if(id.Equals("B_7002"))
        {
            Sound.Play(SND.CURRY_DISH_2_SND);
        }
    }

    //---------------------------------------------------
    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    //----------------------------------------------------------
    public void DeleteBowl(Bowl bowl)
    {
        // Appetizer bowls also give up their entry in m_AppetizerDic, so AddAppetizer can fill
        // that spot again.
        if(bowl.gameObject.name.Equals("B_ITEM"))
        {
            int remove_key = 0;
            foreach (KeyValuePair<int, GameObject> appetizer in m_AppetizerDic)
            {
                if(appetizer.Value == bowl.gameObject)
                {
                    remove_key = appetizer.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(remove_key);
        }


        // Unity defers Destroy until the end of the frame, so the bowl reference is still usable
        // for the list removal. The table slot is not freed here, because SetEmptyTable does that.
        Destroy(bowl.gameObject);
        this.m_BowlList.Remove(bowl);
    }

    //------------------------------------------------------
    private void CheckCollisionCurry()
    {
        // Only the slot whose object is the drop target is asked. Collision receives the held
        // object's name, and a true result deletes the held object with "success".
        for (int i = 0; i < m_TandooriMachine.m_SlotList.Count; i++)
        {
            if (m_TandooriMachine.m_SlotList[i].gameObject == m_CollisionObj)
            {
                var ret = m_TandooriMachine.m_SlotList[i].Collision(m_SelectObj.name);
                if (ret)
                {
                    DeleteSelectObj("success");
                }
                break;
            }
        }
    }

    //---------------------------------------------------
    public void CreateMainTable()
    {
        // Six spots arranged as three rows of two, rising in y and moving toward -150 in z from
        // front to back. The Slot value for the current slot level decides how many are used.
        Vector3[] pos = new Vector3[6]
        {
            new Vector3(-83f, -176.0f, -160f),
            new Vector3(83f, -176.0f, -160f),            
            new Vector3(-74f, -75.0f, -155f),
            new Vector3( 74f, -75.0f, -155f),
            new Vector3(-67f, 15.0f, -150f),
            new Vector3(67f, 15.0f, -150f),
        };

        int slot_level = m_Model.GetItemData().GetSlotLv(TableItems.T_7001.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_7001, slot_level);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject obj = null;

            // Even indices (negative x, left side) use the _0 prefab, and odd indices (right side)
            // use the _1 prefab.
            if(i % 2 == 0)
            {
                obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_7001_0");
            }
            else
            {
                obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_7001_1");
            }

            GameObject prefab = Instantiate(obj as GameObject) as GameObject;
            MyAssetBundle.ChangeShader(prefab);

            Tables tbl = prefab.AddComponent<Tables>();
            // Scale shrinks row by row toward the back: 1 for indices 0 and 1, 0.88 for 2 and 3,
            // and 0.78 for 4 and 5.
            if (i < 2)
            {
                tbl.InitTables(TableItems.T_7001, pos[i], new Vector3(1f, 1f, 1f));
            }
            else if(i >= 2 && i < 4)
            {
                tbl.InitTables(TableItems.T_7001, pos[i], new Vector3(0.88f, 0.88f, 1f));
            }
            else
            {
                tbl.InitTables(TableItems.T_7001, pos[i], new Vector3(0.78f, 0.78f, 1f));
            }

            m_MainTable.Add(tbl);
        }
    }

    //---------------------------------------------------
    public void CreateSecondTable()
    {
        Vector3[] pos = new Vector3[3]
        {
            new Vector3(708.8533f, -226.5696f, -160f),
            new Vector3(651.2051f, -132.0815f, -155f),
            new Vector3(600.2136f, -45.72441f, -150f),
        };

        int slot_level =  m_Model.GetItemData().GetSlotLv(TableItems.T_7002.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_7002, slot_level);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_7002");
            GameObject prefab = Instantiate(obj as GameObject) as GameObject;
            MyAssetBundle.ChangeShader(prefab);

            Tables tbl = prefab.AddComponent<Tables>();
            // Scale drops by 0.08 per spot, giving 1, 0.92 and 0.84 for indices 0 to 2.
            tbl.InitTables(TableItems.T_7002, pos[i], new Vector3(1f - (0.08f * i), 1f - (0.08f * i), 1f));
            m_SubTable.Add(tbl);
        }
    }

    //---------------------------------------------------
    private void CreateSamosaTable(int slot)
    {
        //테이블 3개 생성 - 삼사 튀김기

        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(-444.0f, -194.1683f, -150f));
        pos.Add(new Vector3(-395.0f, -96.11331f, -145));
        pos.Add(new Vector3(-353.0f, -7.464224f, -140));


        // Only three positions are defined, so slot counts here index into those three.
        for (int i = 0; i < slot; i++)
        {
            // Samosa tables are bare objects that carry only the Tables component.
            GameObject prefab = new GameObject();
            Tables tbl = prefab.AddComponent<Tables>();

            // Scale is 1, 0.9 and 0.8 for slots 0 to 2.
            float scale = 1 - (0.1f * i);
            tbl.InitTables(TableItems.T_0000, pos[i], new Vector3(scale, scale, 1f));
            m_SamosaTable.Add(tbl);
        }
    }

    //---------------------------------------------------
    public void SetEmptyTable(Bowl bowl)
    {
        // Frees the table a bowl sat on, using the bowl's stored type and index. FOURTH has no
        // table list and changes nothing.
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST: m_MainTable[bowl.m_TableID].Empty = true; break;
            case TABLE_TYPE.SECOND: m_SubTable[bowl.m_TableID].Empty = true; break;
            case TABLE_TYPE.THIRD: m_SamosaTable[bowl.m_TableID].Empty = true; break;
            case TABLE_TYPE.FOURTH: break;
        }
    }

    //---------------------------------------------------
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> list = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST: list = m_MainTable; break;
            case TABLE_TYPE.SECOND: list = m_SubTable; break;
            case TABLE_TYPE.THIRD: list = m_SamosaTable; break;
            case TABLE_TYPE.FOURTH: break;
        }

        // The first free table wins and is marked taken before returning. For example, main tables
        // with 0 taken and 1 free return 1.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Empty == true)
            {
                list[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    //---------------------------------------------------
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 pos = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST: pos = m_MainTable[idx].GetObjPos(); break;
            case TABLE_TYPE.SECOND: pos = m_SubTable[idx].GetObjPos(); break;
            case TABLE_TYPE.THIRD: pos = m_SamosaTable[idx].GetObjPos(); break;
            case TABLE_TYPE.FOURTH: break;
        }

        // Lowering z by one draws the bowl in front of its table. FOURTH yields (0, 0, -1).
        pos.z -= 1;
        return pos;
    }

    //---------------------------------------------------
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // FOURTH returns a zero scale.
        Vector3 scale = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST: scale = m_MainTable[idx].GetObjScale(); break;
            case TABLE_TYPE.SECOND: scale = m_SubTable[idx].GetObjScale(); break;
            case TABLE_TYPE.THIRD: scale = m_SamosaTable[idx].GetObjScale(); break;
            case TABLE_TYPE.FOURTH: break;
        }

        return scale;
    }
}
