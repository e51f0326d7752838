/*
 * Runs the donut shop stage: it builds the hall, interior, machines, sauces, donut tables and
 * optional appetizers from area and stage data, then turns pointer input into picking, dragging
 * and dropping items each frame. Bowls sit on donut (FIRST) or muffin tables. GetEmptyTableIndex
 * claims a free slot, CreateBowl fills it and SetEmptyTable frees it again, and a per-frame check
 * refills every empty donut table with a new B_5001 bowl. The bowl list, both table lists and the
 * appetizer dictionary are shared by these paths, and DeleteBowl keeps them in step. InitDonutShop
 * must run first, because Update works on the tables and machines it creates.
 */
using System.Collections.Generic;
using UnityEngine;

// [클래스 설명]
// - 도너츠 가게 게임에 대한 전반적인 정보와 기능을 관리합니다.
//-----------------------------------------------------

public class DonutShop : GameManager
{
    /// <summary>
    /// Created only when M_5001 is enabled for the current area and stage; CheckCollisionDonut and
    /// CheckDonutFriedMotion read it directly.
    /// </summary>
    private DonutFried m_DonutMachine;
    private MuffinOven m_MuffinOven;
    /// <summary>
    /// Handle to the looping background music, so the pause and resume methods can act on the same
    /// sound instance.
    /// </summary>
    private Sound m_DonutBgm;
    /// <summary>
    /// Every bowl that can be hit or dropped on, including appetizer bowls added through
    /// AddBowlList; DeleteBowl removes entries from it.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Donut tables in creation order, so a bowl's m_TableID indexes this list and m_TableSpr
    /// alike.
    /// </summary>
    private List<Tables> m_DonutTable = new List<Tables>();
    private List<Tables> m_MuffinTable = new List<Tables>();
    private List<DonutCoffee> m_DonutCoffeeList = new List<DonutCoffee>();
    /// <summary>
    /// Table sprite per donut table index; six entries match the six positions in CreateMainTable.
    /// </summary>
    private tk2dSprite[] m_TableSpr = new tk2dSprite[6];
    /// <summary>
    /// Maps an appetizer slot (0 or 1) to its object, so a freed slot can be found and reused.
    /// </summary>
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// World positions of the two appetizer slots, indexed by the same keys as m_AppetizerDic.
    /// </summary>
    private Vector3[] m_AppetizerPos = new Vector3[] { new Vector3(-556, -455, -120), new Vector3(-562, -408, -100) };

    //-----------------------------------------------------

    private void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat();
        }

        // While the game is over, out of time, not started or paused, no input is handled and no
        // score or table update runs.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
        {
            return;
        }

        // Refreshes the base class's m_bDown and m_bUp pointer flags that the branches below read.
        CheckTouch();

        // On a press with nothing held, the object under the pointer is tried first.
        if (m_bDown && m_SelectObj == null)
        {
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
            if (hit.collider != null)
            {
                // The oven is clicked only when CollisionObject did not select the hit object, so
                // a selectable item on top of the oven wins.
                if (!CollisionObject(hit.collider.gameObject) && m_MuffinOven != null && hit.collider.gameObject == m_MuffinOven.gameObject)
                {
                    m_MuffinOven.ClickMuffinOven();
                }
            }
            else
            {
                // A press on empty space falls back to the nearest bowl in m_BowlList.
                FindNearObject(m_BowlList, string.Empty);
            }
        }

        if (m_bUp == true)
        {
            if (m_SelectObj)
            {
                // When the tutorial does not allow releasing on this target, the drop is cancelled
                // and the method returns, which skips score reduction and the table refill for
                // this frame.
                if (m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name))
                {
                    RemoveSelectObj();
                    return;
                }

                // Drop targets are checked in a fixed order (customer, bowl, fryer slot, trash);
                // the selection is removed only after all of them have had a chance to act on it.
                CustomerManager.Instance.CheckCollisionCustomer();

                StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
                if(stuff_item != StuffItems.None)
                {
                    CollisonBowlSound(stuff_item);
                }

                CheckCollisionDonut();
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

        // Runs every frame, so a table marked empty gets a fresh bowl on the next frame.
        DonutkTableEmptyCheck();
    }

    // 도너츠 기본 테이블에 손님 음식이 비어있는지 체크합니다.
    private void DonutkTableEmptyCheck()
    {
        // CreateBowl claims the first empty table, not table i. Each empty table seen here
        // therefore leads to exactly one claim, and every empty table is filled by the end of the
        // loop.
        for(int i = 0; i < m_DonutTable.Count; ++i)
        {
            if (m_DonutTable[i].Empty)
            {
                CreateBowl(BowlItems.B_5001.ToString(), TABLE_TYPE.FIRST);
            }
        }
    }

    // 음식 슬롯 콜리젼 사운드
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        // Glaze items S_5007 to S_5010, syrups S_5011 to S_5012 and toppings S_5013 to S_5015 get
        // their own sounds. Any other non-None item plays the generic drop sound.
        switch(stuff_item)
        {
            case StuffItems.S_5007:
            case StuffItems.S_5008:
            case StuffItems.S_5009:
            case StuffItems.S_5010:
                Sound.Play(SND.DONUT_GLAZE_SND);
                break;
            case StuffItems.S_5011:
            case StuffItems.S_5012:
                Sound.Play(SND.DONUT_SYRUP_SND);
                break;
            case StuffItems.S_5013:
            case StuffItems.S_5014:
            case StuffItems.S_5015:
                Sound.Play(SND.DONUT_TOPPING_SND);
                break;
            default:
                Sound.Play(SND.DONUT_OUT_SND);
                break;
        }
    }

    // 게임 일시정지 
    public void PauseGame()
    {
        // Only the coffee machines are paused here; the fryer and oven are not touched.
        for(int i = 0; i < m_DonutCoffeeList.Count; ++i)
        {
            m_DonutCoffeeList[i].Pause();
        }
    }

    // 게임 재개
    public void ResumeGame()
    {
        for(int i = 0; i < m_DonutCoffeeList.Count; ++i)
        {
            m_DonutCoffeeList[i].Resume();
        }
    }

    // 사운드 중지
    public void PauseSound(SOUND_TYPE type)
    {
        // BGM pauses only the music. Every other type pauses the fryer's sounds and each coffee
        // machine's sounds.
        switch(type)
        {
            case SOUND_TYPE.BGM:
                if(m_DonutBgm)
                {
                    m_DonutBgm.Pause();
                }
                break;
            default:
                if(m_DonutMachine)
                {
                    m_DonutMachine.PauseSound();
                }
                for(int i = 0; i < m_DonutCoffeeList.Count; ++i)
                {
                    m_DonutCoffeeList[i].PauseSound();
                }
                break;
        }
    }

    // 사운드 재개
    public void ResumeSound(SOUND_TYPE type)
    {
        switch(type)
        {
            case SOUND_TYPE.BGM:
                if(m_DonutBgm)
                {
                    m_DonutBgm.Resume();
                }
                else
                {
                    // If no music handle exists yet, resuming BGM starts the track and keeps the
                    // new handle for later pause calls.
                    m_DonutBgm = Sound.Play(SND.DONUT_BGM_SND, true ,false);
                }
                break;
            default:
                if(m_DonutMachine)
                {
                    m_DonutMachine.ResumeSound();
                }
                for(int i = 0; i < m_DonutCoffeeList.Count; ++i)
                {
                    m_DonutCoffeeList[i].ResumeSound();
                }
                break;
        }
    }

    // 도너츠 게임 초기화 및 배경, 인테리어 등 생성
    public void InitDonutShop()
    {
        // Open and base game setup run before any stage object is built.
        LoadOpen();
        InitGame();

        AreaItems area = GameExtern.Instance.AreaItem;
        // Must precede the machine and table loads: it also creates the trash and the sauce
        // dispenser UIs that CollisionObject turns into items.
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);
        // Donut tables must exist before Update's refill check can place bowls on them.
        CreateMainTable();
        CreateAppetizer();

        m_DonutBgm = Sound.Play(SND.DONUT_BGM_SND, true);
        // The opening animation starts one second after setup, via Unity's Invoke by method name.
        Invoke("OpenAnimation", 1);
    }

    // 도너츠 에피타이져 아이템이 있으면 추가합니다.
    private void CreateAppetizer()
    {
        // Either item variant grants both appetizers. AddAppetizer stops at two, so a later add
        // does nothing while both slots are full.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0014) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0014))
        {
            for (int i = 0; i < 2; ++i)
            {
                AddAppetizer();
            }
        }
    }

    // 도너츠 에피타이져 갯수를 반환합니다.
    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    // 비어있는 에피타이져 슬롯의 좌표를 베지어 도착 위치로 설정합니다.
    public void SetAddAppetizerPos()
    {
        // Picks the lowest free slot, so slot 0 is refilled before slot 1. When both are taken,
        // index stays 0.
        int index = 0;
        for (int i = 0; i < 2; ++i)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                index = i;
                break;
            }
        }
        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[index]);
    }

    // 도너츠 에피타이져 추가
    public void AddAppetizer()
    {
        // At most two appetizers can exist at once, one per entry in m_AppetizerPos.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject appetizer = Instantiate(data);
            MyAssetBundle.ChangeShader(appetizer);
            int index = 0;
            for (int i = 0; i < 2; ++i)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    index = i;
                    break;
                }
            }

            Bowl bowl = appetizer.AddComponent<Bowl>();
            // Slot 1 is drawn smaller. For example, index 1 gives scale 1 − 0.1 = 0.9 on x and y.
            bowl.InitBowl(m_AppetizerPos[index], new Vector3(1f - (0.1f * index), 1f - (0.1f * index), 1f));
            // Registered as a normal bowl so it can be picked and dropped. The dictionary entry
            // lets DeleteBowl free its slot.
            AddBowlList(bowl);
            m_AppetizerDic.Add(index, appetizer);
        }
    }

    // 도너츠 가게 배경 생성
    private void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        GameObject Data = MyAssetBundle.LoadPrefab(area.ToString(), "DonutShopHall");
        GameObject Bg = Instantiate(Data);
        MyAssetBundle.ChangeShader(Bg);

        CreateTrash();
        // The last argument is false for every dispenser here. These nine UI sauces are the
        // "UI_S_" objects that CollisionObject turns into new items.
        LoadSauceUI(area,stage,StuffItems.S_5001, false);
        LoadSauceUI(area,stage,StuffItems.S_5002, false);
        LoadSauceUI(area,stage,StuffItems.S_5007, false);
        LoadSauceUI(area,stage,StuffItems.S_5008, false);
        LoadSauceUI(area,stage,StuffItems.S_5009, false);
        LoadSauceUI(area,stage,StuffItems.S_5010, false);
        LoadSauceUI(area,stage,StuffItems.S_5013, false);
        LoadSauceUI(area,stage,StuffItems.S_5014, false);
        LoadSauceUI(area,stage,StuffItems.S_5015, false);
        
    }

    // 도너츠 가게 인테리어 로드
    private void LoadInterior(AreaItems area)
    {
        GameObject Data = MyAssetBundle.LoadPrefab(area.ToString(), "DonutShopInterior");
        GameObject Data_obj = Instantiate(Data);
        MyAssetBundle.ChangeShader(Data_obj);

        tk2dSprite[] sprites = Data_obj.GetComponentsInChildren<tk2dSprite>();
        Dictionary<string, int> lvDic = new Dictionary<string, int>();
        // Each interior piece reads its own level type (play time, wait time or bonus), and the
        // level picks the sprite. For example, level 3 for I_5001 gives "I_5001_3".
        lvDic.Add("I_5001", m_Model.GetItemData().GetPlaytimeLv("I_5001"));
        lvDic.Add("I_5002", m_Model.GetItemData().GetWaittimeLv("I_5002"));
        lvDic.Add("I_5003", m_Model.GetItemData().GetBonusLv("I_5003"));
        lvDic.Add("I_5004", m_Model.GetItemData().GetPlaytimeLv("I_5004"));
        lvDic.Add("I_5005", m_Model.GetItemData().GetWaittimeLv("I_5005"));
        lvDic.Add("I_5006", m_Model.GetItemData().GetBonusLv("I_5006"));

        // Only children whose names match one of the six pieces are re-skinned; others keep their
        // prefab sprite.
        foreach (tk2dSprite spr in sprites)
        {
            if (spr.name.Equals("Donut"))
            {
                spr.SetSprite("I_5001_" + lvDic["I_5001"]);
            }

            if (spr.name.Equals("Table"))
            {
                spr.SetSprite("I_5002_" + lvDic["I_5002"]);
            }

            if (spr.name.Equals("Shelves"))
            {
                spr.SetSprite("I_5003_" + lvDic["I_5003"]);
            }

            if (spr.name.Equals("Cup"))
            {
                spr.SetSprite("I_5004_" + lvDic["I_5004"]);
            }

            if (spr.name.Equals("WallDonut"))
            {
                spr.SetSprite("I_5005_" + lvDic["I_5005"]);
            }

            if (spr.name.Equals("Light"))
            {
                spr.SetSprite("I_5006_" + lvDic["I_5006"]);
            }
        }
    }

    // 도너츠 가게 머신 로드
    private void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        // Each machine is created only if enabled for this area and stage. A disabled machine
        // leaves its field null or its list empty.
        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_5001))
        {
            CreateDonutMachine();
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_5002))
        {
            CreateDonutCoffee();        
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_5003))
        {
            CreateMuffinOven();
        }
    }

    // 도너츠 게임 소스 로드
    private void LoadSauce(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        // The two syrups are placed as stage objects here rather than as UI dispensers.
        if(JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_5011))
		{
            CreateSauce(GameExtern.InputSutff(StuffItems.S_5011));
		}

        if(JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_5012))
		{
            CreateSauce(GameExtern.InputSutff(StuffItems.S_5012));
		}
    }

    /// <summary>
    /// Tries to select the pressed object. Returns true when something was selected, which stops
    /// Update from also clicking the oven.
    /// </summary>
    private bool CollisionObject(GameObject obj)
    {
        if(!obj.name.Contains("UI_"))
        {
            // Plain objects whose names contain "B_" (bowls) or "S_" (stuff) are picked up
            // directly.
            if(obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            // UI dispensers are named "UI_" plus an item id, so stripping the prefix leaves the id
            // to parse.
            string name = obj.name.Replace("UI_", string.Empty);

            // The tutorial can block a button; then nothing is selected.
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
            {
                return false;
            }

            if (name.Contains("S_"))
            {
                // Enum.Parse throws if the stripped name is not a StuffItems member.
                StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
                GameObject newobj = CreateSauce(GameExtern.InputSutff(item));

                // A fresh item is spawned at the pointer and selected at once, so the press drags
                // a new copy out of the dispenser.
                newobj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(newobj);

                return true;
            }
        }

        // UI objects without "S_" and plain objects without "B_" or "S_" are not selectable.
        return false;
    }

    // 도너츠 머신 생성
    private void CreateDonutMachine()
    {
        // The operation level and slot level together select the machine's stats from the JSON
        // data.
        int nLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_5001.ToString());
        int nSlot_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_5001.ToString());
        MachineStruct ms = JsonParse.Instance.GetItemInfo(MachineItems.M_5001, nLv, nSlot_Lv);

        GameObject Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DonutFryed");
        GameObject DonutObj = Instantiate(Data);
        m_DonutMachine = DonutObj.AddComponent<DonutFried>();
        m_DonutMachine.InitDonutFried(m_Model, ms);
    }

    // 도너츠 커피 머신 생성
    private void CreateDonutCoffee()
    {
        int nLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_5002.ToString());
        int nSlot_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_5002.ToString());
        MachineStruct ms = JsonParse.Instance.GetItemInfo(MachineItems.M_5002, nLv, nSlot_Lv);

        // One coffee machine object per slot. Each gets its own MachineInfo and its slot index i,
        // which positions it.
        for (int i = 0; i < ms.SlotCount; ++i)
        {
            MachineInfo info = new MachineInfo(ms);

            GameObject Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DonutCoffee");
            GameObject DonutObj = Instantiate(Data);
            DonutCoffee donut = DonutObj.AddComponent<DonutCoffee>();
            donut.InitDonutCoffee(info, i);
            m_DonutCoffeeList.Add(donut);
        }
    }

    // 머핀 오븐 생성
    private void CreateMuffinOven()
    {
        int nLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_5003.ToString());
        int nSlot_Lv = m_Model.GetItemData().GetSlotLv(MachineItems.M_5003.ToString());
        MachineStruct ms = JsonParse.Instance.GetItemInfo(MachineItems.M_5003, nLv, nSlot_Lv);

        MachineInfo info = new MachineInfo(ms);

        GameObject Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DonutOven");
        GameObject MuffinObj = Instantiate(Data);
        m_MuffinOven = MuffinObj.AddComponent<MuffinOven>();
        m_MuffinOven.InitMuffinOven(info);

        // The muffin tables are sized to the oven's slot count, so each oven slot has a table.
        CreateMuffinTable(ms.SlotCount);
    }

    // 머핀 테이블 생성
    private void CreateMuffinTable(int slot)
    {
        // Only three positions exist, so slot counts above three cannot be placed.
        List<Vector3> vecList = new List<Vector3>();
        vecList.Add(new Vector3(-370, -222, -160));
        vecList.Add(new Vector3(-328, -124, -155));
        vecList.Add(new Vector3(-288, -30, -150));

        for (int i = 0; i < slot; ++i)
        {
            GameObject tableObj = new GameObject();
            Tables table = tableObj.AddComponent<Tables>();
            // Deeper tables shrink by 0.1 per row: 1, 0.9, 0.8.
            float scale = 1 - (0.1f * i);
            table.InitTables(TableItems.T_0000, vecList[i], new Vector3(scale, scale, 1));
            m_MuffinTable.Add(table);
        }
    }

    // 그릇 생성
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int index = -1;
        // The call already marks the returned table as not empty, so the slot is claimed before
        // the bowl exists.
        index = GetEmptyTableIndex(type);

        if (index == -1)
        {
            return;
        }

        GameObject Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject bowl = Instantiate(Data);
        MyAssetBundle.ChangeShader(bowl);

        Bowl script = bowl.AddComponent<Bowl>();
        bowl.AddComponent<ShakeBowl>();

        // Position and scale come from the claimed table; GetTablePos shifts z by one to separate
        // the bowl from its table.
        script.InitBowl(id, type, index, GetTablePos(type, index), GetTableScale(type, index), GoodsType.Combine);
        m_BowlList.Add(script);

        tk2dSprite[] sprites = bowl.GetComponentsInChildren<tk2dSprite>();

        for (int i = 0; i < sprites.Length; ++i)
        {
            // Child sprites named after the bowl id are swapped to the level variant. For example,
            // id B_5001 at level 2 becomes "B_5001_2".
            if (sprites[i].name.Contains(id))
            {
                string spr_name = id + "_" + script.m_Lv;
                sprites[i].SetSprite(spr_name);
            }
        }

        // The use count drives the table's wear sprite chosen in DeleteBowl.
        m_DonutTable[index].m_UseCnt++;
    }

    // 그릇 리스트 추가
    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    // 그릇 삭제
    public void DeleteBowl(Bowl bowl)
    {
        // For donut tables, the table sprite is updated from its use count each time a bowl leaves
        // it.
        if (bowl.m_TableType == TABLE_TYPE.FIRST)
        {
            int count = m_DonutTable[bowl.m_TableID].m_UseCnt;

            int spr_index = 0;
            // The count maps to three wear stages: 0 to 4 gives 0, 5 to 9 gives 1, and 10 or more
            // gives 2. A count of 7 selects "_1".
            if (count < 5)
            {
                spr_index = 0;
            }
            else if (count >= 5 && count < 10)
            {
                spr_index = 1;
            }
            else
            {
                spr_index = 2;
            }

            // Even ids are left tables and odd ids are right tables, matching the alternation in
            // CreateMainTable.
            if (bowl.m_TableID % 2 == 0)
            {
                m_TableSpr[bowl.m_TableID].SetSprite("T_5001_left_" + spr_index);
            }
            else
            {
                m_TableSpr[bowl.m_TableID].SetSprite("T_5001_right_" + spr_index);
            }
        }

        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int key = 0;
            // Finds the slot holding this appetizer so the slot can be reused. If no entry
            // matches, key stays 0.
            foreach (KeyValuePair<int, GameObject> keyValue in m_AppetizerDic)
            {
                if (keyValue.Value == bowl.gameObject)
                {
                    key = keyValue.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(key);
        }

        // The object is destroyed and then dropped from the bowl list, so Update no longer finds
        // or targets it.
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    // 머신 슬롯 콜라젼 체크
    private void CheckCollisionDonut()
    {
        for (int i = 0; i < m_DonutMachine.m_SlotList.Count; ++i)
        {
            // Only the slot the selection was dropped on is tested, and the search stops at the
            // first match.
            if (m_DonutMachine.m_SlotList[i].gameObject == m_CollisionObj)
            {
                // Collision decides from the dropped object's name. On success the held object is
                // consumed rather than returned.
                if (m_DonutMachine.m_SlotList[i].Collision(m_SelectObj.name))
                {
                    DeleteSelectObj("success");
                }

                break;
            }
        }
    }

    // 도너츠 테이블 생성
    public void CreateMainTable()
    {
        Vector3[] vecArr =
        {
            new Vector3(-77.71669f, -232.5077f, -160f),     // 0
            new Vector3(77.81132f, -232.5077f, -160),       // 1
            new Vector3(-67.21899f, -133.4215f, -155),      // 2
            new Vector3(67.48633f, -133.4215f, -155),       // 3
            new Vector3(-57.69541f, -46.08871f, -150),      // 4
            new Vector3(59.74484f, -46.08871f, -150),       // 5
        };

        int nTableLv = m_Model.GetItemData().GetSlotLv(TableItems.T_5001.ToString());
        TableStruct ts = JsonParse.Instance.GetItemInfo(TableItems.T_5001, nTableLv);

        // ts.Slot tables are placed, up to the six positions and six m_TableSpr entries.
        for (int i = 0; i < ts.Slot; ++i)
        {
            GameObject Data = null;
            if (i % 2 == 0)
            {
                Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_5001_left");
            }
            else
            {
                Data = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_5001_right");
            }

            GameObject table = Instantiate(Data);
            MyAssetBundle.ChangeShader(table);
            Tables script = table.AddComponent<Tables>();

            // Rows of two shrink with depth: indices 0 to 1 use scale 1, 2 to 3 use 0.85, and 4 to
            // 5 use 0.75.
            if (i < 2)
            {
                script.InitTables(TableItems.T_5001, vecArr[i], new Vector3(1, 1, 1));
            }
            else if (i >= 2 && i < 4)
            {
                script.InitTables(TableItems.T_5001, vecArr[i], new Vector3(0.85f, 0.85f, 1));
            }
            else
            {
                script.InitTables(TableItems.T_5001, vecArr[i], new Vector3(0.75f, 0.75f, 1));
            }

            m_DonutTable.Add(script);
            // Kept so DeleteBowl can swap this table's wear sprite by table id.
            m_TableSpr[i] = table.GetComponentInChildren<tk2dSprite>();
        }
    }

    // 그릇 내용물을 버릴 시 테이블 Empty 활성화
    public void SetEmptyTable(Bowl bowl)
    {
        // Donut tables freed here are refilled with a B_5001 bowl on the next frame by
        // DonutkTableEmptyCheck. Muffin tables are only marked free.
        if (bowl.m_TableType == TABLE_TYPE.FIRST)
        {
            m_DonutTable[bowl.m_TableID].Empty = true;
        }
        else
        {
            m_MuffinTable[bowl.m_TableID].Empty = true;
        }
    }

    // 테이블 비어있는 슬롯 체크하여 인덱스 반환
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> tableList = null;
        if (type == TABLE_TYPE.FIRST)
        {
            tableList = m_DonutTable;
        }
        else
        {
            tableList = m_MuffinTable;
        }

        // Returns the first empty table and flips it to occupied in the same step. A caller that
        // then places nothing leaves the table reserved. Returns -1 when all are full.
        for (int i = 0; i < tableList.Count; ++i)
        {
            if (tableList[i].Empty)
            {
                tableList[i].Empty = false;
                return i;
            }
        }

        return -1;
    }

    // 테이블 포지션 반환
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 v3;
        if (type == TABLE_TYPE.FIRST)
        {
            v3 = m_DonutTable[idx].GetObjPos();
        }
        else
        {
            v3 = m_MuffinTable[idx].GetObjPos();
        }

        // The bowl is placed one unit lower on z than its table.
        v3.z = v3.z - 1f;
        return v3;
    }

    // 테이블 크기 반환
    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 v3;
        if(type == TABLE_TYPE.FIRST)
        {
            v3 = m_DonutTable[idx].GetObjScale();
        }
        else
        {
            v3 = m_MuffinTable[idx].GetObjScale();
        }

        return v3;
    }

    // 도너츠 머신 모션 체크
    public void CheckDonutFriedMotion()
    {
        // Forwards to the fryer, which must exist; it is created only when M_5001 is enabled.
        m_DonutMachine.CheckMotion();
    }
}
