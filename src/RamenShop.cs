/*
 * Sets up and runs a ramen-shop play scene. InitRamenShop builds the hall, the interior sprites,
 * the machines, the bowl tables and optional appetizer bowls from asset bundles, using the
 * player's item levels and per-stage enable flags. Update then turns input into presses, drags and
 * releases: a press spawns a bowl or sauce, feeds the noodle machine, taps a soup or picks up an
 * object, and a release offers the held object to customers, bowls, the rice pan and the trash.
 * Bowls, table slots with their Empty flags, and the appetizer slot map are shared between
 * spawning, selection and deletion. Tables must exist before CreateBowl, because it claims a slot
 * from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class RamenShop : GameManager
{
    private const int MAX_RAMEN_SLOT = 6;
    /// <summary>
    /// Caps the appetizer dictionary at keys 0 and 1 and matches the two entries of m_AppetizerPos;
    /// a larger value without more positions would index past that array.
    /// </summary>
    private const int MAX_APPETIZER_COUNT = 2;

    /// <summary>
    /// Assigned only in CreateNoodleMachine, which runs only when LoadMachine finds M_9001 enabled;
    /// otherwise it stays null.
    /// </summary>
    private RamenNoodle m_NoodleMachine;

    /// <summary>
    /// Looping track started in InitRamenShop; PauseSound and ResumeSound control it, and
    /// ResumeSound starts a new one if it is missing.
    /// </summary>
    private Sound m_RamenBgm;
    /// <summary>
    /// Looping stock track started when the S_9001 soup is created, or by ResumeSound if it is
    /// missing then.
    /// </summary>
    private Sound m_StcokBgm;

    // 애피타이저 생성 가능 좌표 들
    private Vector3[] m_AppetizerPos = { new Vector3(-794f, -454f, -100f),
                                         new Vector3(-745f, -382f, -90f),
                                       };

    /// <summary>
    /// Every live bowl, both table bowls and appetizer bowls. Used for the nearest-object search on
    /// empty presses and for release checks, and shrunk by DeleteBowl.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Slot tables indexed by list position; a bowl's m_TableID is an index into this list or
    /// m_SubTable, chosen by its m_TableType.
    /// </summary>
    private List<Tables> m_RamenTable = new List<Tables>();
    /// <summary>
    /// Stays empty unless M_9002 is enabled, so any SECOND-type bowl request then finds no slot.
    /// </summary>
    private List<Tables> m_SubTable = new List<Tables>();
    /// <summary>
    /// Compared by GameObject against the raycast hit when CollisionObject does not take the tap.
    /// </summary>
    private List<Soup> m_SoupList = new List<Soup>();
    /// <summary>
    /// Paused and resumed as a group by PauseGame and ResumeGame.
    /// </summary>
    private List<RamenBeer> m_RamenBeerList = new List<RamenBeer>();

    /// <summary>
    /// Maps an appetizer slot key (0 to MAX_APPETIZER_COUNT - 1) to its object. The key also picks
    /// the spawn position in m_AppetizerPos, and freed keys are reused from the lowest one up.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Does not build the shop; scene construction happens in InitRamenShop.
    /// </summary>
    private void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    /// <summary>
    /// The middle-mouse cheat is checked before the state gate, so it works even when the game is
    /// paused or over.
    /// </summary>
    void Update()
    {
        // 강제 클리어 (Debug 코드)
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat(0);
        }

        // While any of these flags blocks play, no input is handled and UpdateReduceMasterScore
        // does not run this frame.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
        {
            return;
        }

        // m_bDown and m_bUp are read only after this call.
        CheckTouch();

        if (m_bDown)
        {
            // A press starts a new pick only when nothing is already held.
            if (m_SelectObj == null)
            {
                // Tap 충돌 처리
                Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero direction makes the 2D raycast test only the collider under the cursor
                // point.
                RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector2.zero);
                if (hit.collider != null)
                {
                    // Soups are tested only when CollisionObject did not consume the hit. A bowl
                    // button returns false, so the soup loop still runs for that hit.
                    if (!CollisionObject(hit.collider.gameObject))
                    {
                        if (m_SoupList != null)
                        {
                            for (int i = 0; i < m_SoupList.Count; i++)
                            {
                                if (hit.collider.gameObject == m_SoupList[i].gameObject)
                                {
                                    m_SoupList[i].ClickSoup();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A press on empty space falls back to searching the bowl list instead of the
                    // collider hit.
                    FindNearObject(m_BowlList);
                }
            }
        }

        // Release frame: the held object is resolved here. Every other frame goes to MoveSelectObj
        // instead.
        if (m_bUp)
        {
            if (m_SelectObj)
            {
                // 스킵 가능 아이템인지 체크
                if (m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name))
                {
                    RemoveSelectObj();
                    return;
                }

                    // The customer, bowl, rice-pan and trash checks all run in turn on the same
                    // held object; only the bowl result is used, for the sound. RemoveSelectObj
                    // comes last so every check sees the object.
                    CustomerManager.Instance.CheckCollisionCustomer();

                    StuffItems item = CheckCollisionBowl(m_BowlList);
                    RicePanManager.Instance.CheckCollisionRicePan();
                    // Only a drop that a bowl accepted plays an ingredient sound; StuffItems.None
                    // means no bowl took it.
                    if(item != StuffItems.None)
                    {
                        CollisonBowlSound(item);
                    }

                    CheckCollisionTrash();

                    RemoveSelectObj();
           }
        }
        else
        {
            // Runs on every frame without a release, whether or not anything is held.
            MoveSelectObj();
        }

        // 마스터 그릇 매각 체크
        UpdateReduceMasterScore();
    }

    /// <summary>
    /// Plays a sound by ingredient group. Ingredients not listed here, such as S_9003, S_9011 and
    /// S_9014, play nothing when dropped into a bowl.
    /// </summary>
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        switch(stuff_item)
        {
            // 학 주전자, 직화기
            case StuffItems.S_9001:
            case StuffItems.S_9002:
                Sound.Play(SND.RAMEN_STCOK_3_SND);
                break;
            // 라멘 면
            case StuffItems.S_9004:
            case StuffItems.S_9012:
            case StuffItems.S_9015:
                Sound.Play(SND.RAMEN_MAIN_MOVE_SND);
                break;
            // 반찬
            case StuffItems.S_9005:
            case StuffItems.S_9006:
            case StuffItems.S_9007:
            case StuffItems.S_9008:
                Sound.Play(SND.RAMEN_SIDE_MOVE_SND);
                break;
            // 소스
            case StuffItems.S_9017:
                Sound.Play(SND.RAMEN_SIDE_SAUCE_MOVE_SND);
                break;            
        }
    }

    /// <summary>
    /// Only the beer machines are paused here; other machines are not touched.
    /// </summary>
    public void PauseGame()
    {
        for (int i = 0; i < m_RamenBeerList.Count; i++)
            m_RamenBeerList[i].Pause();
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_RamenBeerList.Count; i++)
            m_RamenBeerList[i].Resume();
    }

    /// <summary>
    /// Only SOUND_TYPE.BGM is handled; any other type is ignored. Each track is checked first,
    /// because either may not have been started yet.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        switch(type)
        {
            case SOUND_TYPE.BGM:
                {
                    if(m_RamenBgm)
                    {
                        m_RamenBgm.Pause();
                    }

                    if(m_StcokBgm)
                    {
                        m_StcokBgm.Pause();
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Missing tracks are started as new loops rather than skipped. A BGM resume before
    /// InitRamenShop, or before the S_9001 soup exists, therefore starts both tracks.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type)
    {
        switch(type)
        {
            case SOUND_TYPE.BGM:
                {
                    if (m_RamenBgm)
                    {
                        m_RamenBgm.Resume();
                    }
                    else
                    {
                        m_RamenBgm = Sound.Play(SND.RAMEN_BGM_SND, true);
                    }

                    if (m_StcokBgm)
                    {
                        m_StcokBgm.Resume();
                    }
                    else
                    {
                        m_StcokBgm = Sound.Play(SND.RAMEN_STCOK_1_SND, true);
                    }
                }
                break;
        }
    }

    /*******************************************************************************
    '   FUNCTION : public void InitRamenShop()
    '
    '   PURPOSE  : 라멘가게의 초기 설정
    '*******************************************************************************/
    public void InitRamenShop()
    {
        // Order matters here. LoadHallBg creates the soups, which start the stock loop before the
        // main BGM. LoadMachine creates the sub tables, and CreateRamenTable creates the main
        // tables, so both exist before any bowl is requested. OpenAnimation is invoked by name
        // after one second, so renaming that method breaks it without a compile error.
        LoadOpen();

        // 초기 모델 설정
        InitGame();
   
        // 리소스 생성
        AreaItems area = GameExtern.Instance.AreaItem;
   
        // 배경
        LoadHallBg(area);
   
        // 내부
        LoadInterior(area);
   
        // 머신
        LoadMachine(area);

        // Bowl 테이블 할당
        CreateRamenTable();

        // Appetizer 할당
        CreateAppetizer();

        // 효과음
        m_RamenBgm = Sound.Play(SND.RAMEN_BGM_SND, true);


        // 오픈애니메이션
        Invoke("OpenAnimation", 1f);
    }

    /// <summary>
    /// Appetizers appear only when either item variant is in the use list. AddAppetizer's cap means
    /// this loop can never go past MAX_APPETIZER_COUNT.
    /// </summary>
    private void CreateAppetizer()
    {
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0026) ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0026))
        {
            // 애피타이져는 유지돼지 않음.
            for (int i = 0; i < MAX_APPETIZER_COUNT; i++)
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
    /// Sends the position of the lowest free appetizer key as the bezier end point. Example: key 0
    /// taken and key 1 free gives m_AppetizerPos[1], (-745, -382, -90). When both keys are taken,
    /// idx stays 0 and key 0's position is used.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int idx = 0;
        for (int i = 0; i < MAX_APPETIZER_COUNT; i++)
        {
            if(!m_AppetizerDic.ContainsKey(i))
            {
                idx = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
    }

    /// <summary>
    /// Does nothing once both slots are filled.
    /// </summary>
    public void AddAppetizer()
    {
        // 버그로 인해 3개가 쌓이던 것은 막아 놓음.
        if (m_AppetizerDic.Count < MAX_APPETIZER_COUNT)
        {
            GameObject tempObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject instObj = Instantiate(tempObj) as GameObject;

            MyAssetBundle.ChangeShader(instObj);

            // Same lowest-free-key search as SetAddAppetizerPos, so a bezier aimed by that call
            // lands where this bowl is placed if no slot changes in between.
            int idx = 0;
            // 남는 그릇을 찾는다.
            for (int i = 0; i < MAX_APPETIZER_COUNT; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    idx = i;
                    break;
                }
            }

            Bowl bowl_component = instObj.AddComponent<Bowl>() as Bowl;
            // Scale shrinks by 0.1 per slot: key 0 gives (1, 1, 1) and key 1 gives (0.9, 0.9, 1).
            bowl_component.InitBowl(m_AppetizerPos[idx], new Vector3(1f - (idx * 0.1f), 1f - (idx * 0.1f), 1f));

            // Target설정 및 비활성화
            AddBowlList(bowl_component);

            // The key is kept so DeleteBowl can free this slot for reuse.
            m_AppetizerDic.Add(idx, instObj);
        }
    }

    /// <summary>
    /// 배경을 만든다.
    /// </summary>
    /// <param name="area"></param>
    private void LoadHallBg(AreaItems area)
    {
        // The current stage and the area are passed to each sauce UI. The two soup machines are
        // created in between, and S_9001 starts the stock loop.
        int level = GameExtern.Instance.GetStage();

        GameObject temp_modle = MyAssetBundle.LoadPrefab(area.ToString(), "RamenShopHall");
        GameObject hall_model = Instantiate(temp_modle) as GameObject;
        MyAssetBundle.ChangeShader(hall_model);

        CreateTrash();

        LoadSauceUI(area, level, BowlItems.B_9001);
        LoadSauceUI(area, level, BowlItems.B_9002);
        LoadSauceUI(area, level, BowlItems.B_9003);

        CreateSoup(StuffItems.S_9001);
        CreateSoup(StuffItems.S_9002);

        LoadSauceUI(area, level, StuffItems.S_9003);
        LoadSauceUI(area, level, StuffItems.S_9005);
        LoadSauceUI(area, level, StuffItems.S_9006);
        LoadSauceUI(area, level, StuffItems.S_9007);
        LoadSauceUI(area, level, StuffItems.S_9008);
        LoadSauceUI(area, level, StuffItems.S_9011);
        LoadSauceUI(area, level, StuffItems.S_9014);
        LoadSauceUI(area, level, StuffItems.S_9017);
    }

    /// <summary>
    /// Sets each interior child sprite named exactly Curtain, Table, Menu, Sake, Umbrella or Light
    /// to its item id plus level. Example: a playtime level of 2 for I_9001 turns Curtain into
    /// "I_9001_2". The levels come from three different getters, each used for two items; children
    /// with other names keep their sprite.
    /// </summary>
    private void LoadInterior(AreaItems area)
    {
        GameObject tempInterior = MyAssetBundle.LoadPrefab(area.ToString(), "RamenShopInterior");
        GameObject instInterior = Instantiate(tempInterior) as GameObject;
        MyAssetBundle.ChangeShader(instInterior);

        tk2dSprite[] objComp = instInterior.GetComponentsInChildren<tk2dSprite>();

        Dictionary<string, int> getLevel = new Dictionary<string, int>();
        getLevel.Add("I_9001", m_Model.GetItemData().GetPlaytimeLv("I_9001"));
        getLevel.Add("I_9002", m_Model.GetItemData().GetWaittimeLv("I_9002"));
        getLevel.Add("I_9003", m_Model.GetItemData().GetBonusLv("I_9003"));
        getLevel.Add("I_9004", m_Model.GetItemData().GetPlaytimeLv("I_9004"));
        getLevel.Add("I_9005", m_Model.GetItemData().GetWaittimeLv("I_9005"));
        getLevel.Add("I_9006", m_Model.GetItemData().GetBonusLv("I_9006"));

        for (int i = 0; i < objComp.Length; i++)
        {
            if (objComp[i].name.Equals("Curtain"))
            {
                objComp[i].SetSprite("I_9001_" + getLevel["I_9001"]);
            }

            if (objComp[i].name.Equals("Table"))
            {
                objComp[i].SetSprite("I_9002_" + getLevel["I_9002"]);
            }

            if (objComp[i].name.Equals("Menu"))
            {
                objComp[i].SetSprite("I_9003_" + getLevel["I_9003"]);
            }

            if (objComp[i].name.Equals("Sake"))
            {
                objComp[i].SetSprite("I_9004_" + getLevel["I_9004"]);
            }

            if (objComp[i].name.Equals("Umbrella"))
            {
                objComp[i].SetSprite("I_9005_" + getLevel["I_9005"]);
            }

            if (objComp[i].name.Equals("Light"))
            {
                objComp[i].SetSprite("I_9006_" + getLevel["I_9006"]);
            }
        }
    }

    /// <summary>
    /// 전용 기계들을 로딩한다.
    /// </summary>
    /// <param name="area"></param>
    private void LoadMachine(AreaItems area)
    {
        // Each machine is gated by the area and stage enable flag. The rice-pan manager is
        // initialised either way with the flag, but the sub tables are created only when it is on.
        // When it is off, GetEmptyTableIndex(SECOND) returns -1 and CreateBowl does nothing for
        // B_9002 and B_9003.
        int level = GameExtern.Instance.GetStage();

        // 면 기계
        if (JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_9001))
        {
            CreateNoodleMachine();
        }

        // 파머니 (쟁반, 발판, 걸어다니는 무언가)
        bool isEnablePram = JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_9002);
        RicePanManager.Instance.InitRicePanManager(isEnablePram);
        if (isEnablePram)
        {
            CreateSubTable();
        }

        // 맥주 기계
        if (JsonParse.Instance.IsEnableItem(area, level, MachineItems.M_9003))
        {
            CreateBeer();
        }
    }

    /// <summary>
    /// 충돌된 객체에 따른 처리
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private bool CollisionObject(GameObject obj)
    {
        // UI_가 붙은 객체는 UI
        if (obj.name.Contains("UI_"))
        {
            // Replace removes every "UI_" in the name, so "UI_B_9001" becomes "B_9001".
            string id = obj.name.Replace("UI_", string.Empty);

            // When the tutorial blocks this button, nothing is spawned and false is returned.
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
            {
                return false;
            }
   
            // 그릇
            switch (id)
            {
                case "B_9001":
                    CreateBowl(id, TABLE_TYPE.FIRST);
                    break;
                case "B_9002":
                case "B_9003":
                    CreateBowl(id, TABLE_TYPE.SECOND);
                    break;
            }
   
            // 면 기계
            if (id.Contains("S_"))
            {
                // S_9003 feeds the noodle machine instead of spawning a draggable sauce.
                if (id.Equals("S_9003"))
                {
                    m_NoodleMachine.InputNoodle();
                }
                else
                {
                    // The remaining id must exactly match a StuffItems member name, or Enum.Parse
                    // throws.
                    StuffItems stuffId = (StuffItems)System.Enum.Parse(typeof(StuffItems), id);
                    
                    // The spawned sauce is placed at the cursor and selected, so the next release
                    // runs the usual drop checks on it.
                    GameObject sauce = CreateSauce(GameExtern.InputSutff(stuffId));
                    sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    SelectObject(sauce);                    
                }
   
                return true;
            }
        }
        // UI_ 가 붙지 않은 객체
        else
        {
            // Bowl
            if ((obj.name.Contains("B_") || obj.name.Contains("S_")))
            {
                SelectObject(obj);
                return true;
            }
            else if(obj.name.Contains("M_9002"))
            {
                SelectObject(obj);
                return true;
            }
        }
        return false;
    }
   
    /// <summary>
    /// 면 기계 생성
    /// </summary>
    private void CreateNoodleMachine()
    {
        // The operation and slot levels from the player's item data together select the machine
        // parameters.
        int op_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_9001.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_9001.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_9001, op_level, slot_level);
   
        GameObject tempNoodleMachne = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_9001_Back");
        GameObject instNoodleMachine = Instantiate(tempNoodleMachne) as GameObject;
        
        m_NoodleMachine = instNoodleMachine.AddComponent<RamenNoodle>();
        m_NoodleMachine.InitNoodle(m_Model, info);
    }
   
    /// <summary>
    /// 국물 생성 (따라주는 기계)
    /// </summary>
    /// <param name="stuff"></param>
    private void CreateSoup(StuffItems stuff)
    {
        // The soup object is always created. isEnable is only passed into InitSoup, and the prefab
        // name is "UI_" plus the id, e.g. "UI_S_9001".
        bool isEnable = false;

        AreaItems area = GameExtern.Instance.AreaItem;
        int stage = GameExtern.Instance.GetStage();
        isEnable = JsonParse.Instance.IsEnableItem(area, stage, stuff);

        GameObject tempSoup = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + stuff);
        GameObject instSoup = Instantiate(tempSoup) as GameObject;

        Soup soup = instSoup.AddComponent<Soup>();
        soup.InitSoup(stuff, isEnable);

        m_SoupList.Add(soup);

        // The stock loop starts for S_9001 whether or not that soup is enabled.
        if (stuff == StuffItems.S_9001)
        {
            m_StcokBgm = Sound.Play(SND.RAMEN_STCOK_1_SND, true);
        }
    }

    /// <summary>
    /// Same spawn as the sauce branch of CollisionObject, but the new object is returned to the
    /// caller.
    /// </summary>
    public GameObject CreateStuffFromSoup(StuffItems item)
    {
        GameObject sauce = CreateSauce(GameExtern.InputSutff(item));
        sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(sauce);

        return sauce;
    }

    /// <summary>
    /// 맥주 생성 (토핑, 맥주 우유 모두 만든다.)
    /// </summary>
    private void CreateBeer()
    {
        // Creates one RamenBeer per info.SlotCount, each with its own MachineInfo built from the
        // shared info and its slot index.
        int op_level = m_Model.GetItemData().GetOperationLv(MachineItems.M_9003.ToString());
        int slot_level = m_Model.GetItemData().GetSlotLv(MachineItems.M_9003.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_9003, op_level, slot_level);

        for (int i = 0; i < info.SlotCount; i++)
        {
            MachineInfo mstruct = new MachineInfo(info);
            GameObject tempMachine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RamenBeer");
            GameObject instMachine = Instantiate(tempMachine) as GameObject;

            RamenBeer beer = instMachine.AddComponent<RamenBeer>();
            beer.InitRamenBeer(mstruct, i);

            m_RamenBeerList.Add(beer);
        }
    }

    /// <summary>
    /// 그릇을 직접 생성할 때 사용한다.
    /// </summary>
    /// <param name="id"></param>
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // The table slot is claimed first. GetEmptyTableIndex marks it occupied, so the slot stays
        // taken until SetEmptyTable releases it. With no free slot, nothing is created and no
        // sound plays.
        int index = -1;
        index = GetEmptyTableIndex(type);
        if (index == -1)
            return;

        GameObject tempBowl = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject instBowl = Instantiate(tempBowl) as GameObject;

        MyAssetBundle.ChangeShader(instBowl);

        Bowl bowl_component = instBowl.AddComponent<Bowl>() as Bowl;
        // Only table bowls get ShakeBowl; AddAppetizer does not add it.
        instBowl.AddComponent<ShakeBowl>();
        // Position and scale come from the claimed table, with z one less than the table's.
        bowl_component.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);

        m_BowlList.Add(bowl_component);

        tk2dSprite[] objComp = instBowl.GetComponentsInChildren<tk2dSprite>();

        // Child sprites whose name contains the id are set to id plus the level read after
        // InitBowl. Example: B_9001 at level 3 gives "B_9001_3".
        for (int i = 0; i < objComp.Length; i++)
        {
            if (objComp[i].name.Contains(id))
            {
                string sprite_name = id + "_" + bowl_component.m_Lv;
                objComp[i].SetSprite(sprite_name);
            }
        }

        switch (id)
        {
            case "B_9001":
                Sound.Play(SND.RAMEN_BOWL_SND, false, false);
                break;
            case "B_9002":
                Sound.Play(SND.RAMEN_SIDE_DISH_1_SND, false, false);
                break;
            case "B_9003":
                Sound.Play(SND.RAMEN_SIDE_DISH_2_SND, false, false);
                break;
        }
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// 그릇을 삭제한다.
    /// </summary>
    /// <param name="bowl"></param>
    public void DeleteBowl(Bowl bowl)
    {
        // Only an object named exactly "B_ITEM" frees an appetizer key. If no dictionary entry
        // holds this object, idx stays 0 and key 0 is removed. The table slot is not released
        // here; SetEmptyTable does that.
        if(bowl.gameObject.name.Equals("B_ITEM"))
        {
            int idx = 0;
            foreach(KeyValuePair<int, GameObject> obj in m_AppetizerDic)
            {
                if(obj.Value == bowl.gameObject)
                {
                    idx = obj.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(idx);
        }

        // Destroy takes effect at the end of the frame, while the list removal is immediate.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// 기본 그릇을 놓을 수 있는 테이블을 생성한다.
    /// </summary>
    public void CreateRamenTable()
    {
        // Six fixed positions, the first info.Slot of them used in order. A slot count above six
        // would index past this array. Each table's list position is the index later stored as a
        // bowl's m_TableID.
        Vector3[] points = {
            new Vector3(-194.8753f, -209f, -145f),    // Tong, 전골단지, 
            new Vector3(2.153526f, -209f, -145f),
            new Vector3(192.9022f, -209f, -145f),   

            new Vector3(-158.7994f,-86.96709f, -142f),//Ramen Down,  학 냄비
            new Vector3(5.190147f,-86.96709f, -142f),//Ramen Middle,
            new Vector3(167.6491f,-86.96709f, -142f),//Ramen Up,
        };

        int level = m_Model.GetItemData().GetSlotLv(TableItems.T_9001.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_9001, level);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject tempBowlTable = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),"T_9001_" + (i + 1));
            GameObject instBowlTabel = Instantiate(tempBowlTable) as GameObject;

            MyAssetBundle.ChangeShader(instBowlTabel);

            Tables tableWoodCenter = instBowlTabel.AddComponent<Tables>() as Tables;
            
            // Indices 3 to 5 are the back row and are drawn at 0.87 scale.
            if(i >= 3)
            {
                tableWoodCenter.InitTables(TableItems.T_9001, points[i], new Vector3(0.87f, 0.87f, 1f));
            }
            else
            {
                tableWoodCenter.InitTables(TableItems.T_9001, points[i], new Vector3(1f, 1f, 1f));
            }

            m_RamenTable.Add(tableWoodCenter);
        }
    }

    /// <summary>
    /// 파머니 테이블을 생성한다.
    /// </summary>
    public void CreateSubTable()
    {
        // Four fixed positions. Scale drops by 0.1 per index, so i = 3 gives (0.7, 0.7, 1); a slot
        // count above four would index past the array.
        Vector3[] points = {new Vector3(430.6418f, -239.1f, -145f), // 문어
                                  new Vector3(383.8295f, -145.5f, -144f), // 밑에
                                  new Vector3(345.7441f,-62.12451f, -143f), // 좀 오른쪽
                                  new Vector3(309.1138f, 10.73771f, -142f) //N, 좀 더 오른쪽
        };

        int level = m_Model.GetItemData().GetSlotLv(TableItems.T_9002.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_9002, level);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject tempTableObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_9002");
            GameObject instTableObj = Instantiate(tempTableObj) as GameObject;
            
            MyAssetBundle.ChangeShader(instTableObj);

            Tables subTables = instTableObj.AddComponent<Tables>() as Tables;
            subTables.InitTables(TableItems.T_9002, points[i], new Vector3(1f - (0.1f * i), 1f - (0.1f * i), 1f));

            m_SubTable.Add(subTables);
        }
    }

    /// <summary>
    /// 그릇을 놓을 수 있는 Table을 비운다.
    /// </summary>
    /// <param name="bowl"></param>
    public void SetEmptyTable(Bowl bowl)
    {
        // Frees the slot the bowl was given by CreateBowl, in the list chosen by its table type.
        switch(bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_RamenTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.SECOND:
                m_SubTable[bowl.m_TableID].Empty = true;
                break;
        }
    }

    /// <summary>
    /// 빈 Table의 Index를 가져온다.
    /// </summary>
    /// <returns></returns>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        // Claims rather than just queries: the first empty table is marked occupied before its
        // index is returned, and -1 means none is free. Any other TABLE_TYPE leaves choice_table
        // null, and the Count access throws.
        List<Tables> choice_table = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                choice_table = m_RamenTable;
                break;
            case TABLE_TYPE.SECOND:
                choice_table = m_SubTable;
                break;
        }

        for (int i = 0; i < choice_table.Count; i++)
        {
            if (choice_table[i].Empty == true)
            {
                choice_table[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Table의 Idx에 따른 위치를 반환한다.
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        // The z is lowered by one so the bowl sits one unit off the table's plane. A type other
        // than FIRST or SECOND returns (0, 0, -1).
        Vector3 tVec = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                tVec = m_RamenTable[idx].GetObjPos();
                break;
            case TABLE_TYPE.SECOND:
                tVec = m_SubTable[idx].GetObjPos();
                break;
        }
        tVec.z--;
        return tVec;
    }

    /// <summary>
    /// Table의 Idx에 따른 사이즈를 반환한다.
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        // Returns Vector3.zero for a type other than FIRST or SECOND.
        Vector3 tVec = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST:
                tVec = m_RamenTable[idx].GetObjScale();
                break;
            case TABLE_TYPE.SECOND:
                tVec = m_SubTable[idx].GetObjScale();
                break;
        }
        return tVec;
    }
}
