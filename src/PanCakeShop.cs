/*
 * Runs one pancake-shop play session on top of GameManager. InitPanCakeShop builds the hall,
 * interior, machines, sauces, appetizers and serving tables for the current area and stage, then
 * starts the looping BGM and schedules OpenAnimation. Each frame, a press on nothing already held
 * picks up an ingredient, spawns a bowl or ingredient from a UI_ button, or passes the click to a
 * mixer, affogato machine or torch. On release, the held object is tested against customers, pans,
 * bowls, ovens and trash, then removed. Three table lists track free bowl slots through their
 * Empty flag, which GetEmptyTableIndex claims and SetEmptyTable releases.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Reads inherited state (m_bDown, m_bUp, m_SelectObj, m_CollisionObj, the game-state flags and
/// m_Model) after CheckTouch runs each frame.
/// </summary>
public class PanCakeShop : GameManager
{
    // 팬케이크 굽는 불
    private TorchManager m_TorchUI;

    // BGM
    private Sound m_PanCakeBgm = null;

    // 최대 케이크 오븐 개수
    private const int MAX_CAKE_OVEN = 2;

    // 애피타이저 위치
    private Vector3[] m_AppetizerPos = new Vector3[] {
        new Vector3(-746, -457, -130),
        new Vector3(-655, -457, -130)
    };

    /// <summary>
    /// Every bowl that release handling tests against. It holds table bowls from CreateBowl and
    /// appetizer bowls added through AddBowlList, and DeleteBowl removes entries.
    /// </summary>
    private List<Bowl> m_BowlList = new List<Bowl>();

    // 슬롯 정보 저장
    private List<Tables> m_PanCakeTable = new List<Tables>();
    /// <summary>
    /// Indexed by a bowl's m_TableID. Order matches the position list used when the tables were
    /// created.
    /// </summary>
    private List<Tables> m_CookieTable = new List<Tables>();
    /// <summary>
    /// Affogato tables. CreateAffogatoMachine places B_18003 bowls on them through CreateBowl, so
    /// this list must be filled first.
    /// </summary>
    private List<Tables> m_AffogatoTable = new List<Tables>();

    // 팬케이크 믹서
    private List<PanCakeMixer> m_PanCakeMixerList = new List<PanCakeMixer>();

    // 팬케이크 오븐
    private List<PanCakeOven> m_PanCakeOvenList = new List<PanCakeOven>();

    // 어페가토
    private List<AffogatoCoffee> m_AffogatoMachineList = new List<AffogatoCoffee>();

    // 애피타이저 정보
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();
    // Use this for initialization
    void Start()
    {
        // 화면 크기 확장 => 레이아웃 변경
        Extern.UIRootChange_WebGl();

        //  PopupUI 초기화
        PopupUIManager.Instance.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // Checked before the state guard, so the middle mouse button reaches Cheat even when
        // paused, over or not started.
        if (Input.GetMouseButtonDown(2))
        {
            GameExtern.Instance.Cheat();
        }

        // While the game is not running, no input is handled and UpdateReduceMasterScore is not
        // reached.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
        {
            return;
        }

        CheckTouch();

        // A new press is handled only when nothing is held. A zero-direction 2D raycast returns
        // the collider under the cursor point.
        if (m_bDown && m_SelectObj == null)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

            if (hit.collider != null)
            {
                // CollisionObject returns true only when it selected something. Machines and the
                // torch receive the click only when nothing was picked up.
                if (!CollisionObject(hit.collider.gameObject))
                {
                    // 팬케이크 버튼 클릭
                    for (int i = 0; i < m_PanCakeMixerList.Count; i++)
                    {
                        // The loop does not break, so every mixer whose object was hit gets the
                        // click.
                        if (hit.collider.gameObject == m_PanCakeMixerList[i].gameObject)
                        {
                            m_PanCakeMixerList[i].ClickPanCakeMixer();
                        }
                    }

                    // 어패가토 머신
                    for (int i = 0; i < m_AffogatoMachineList.Count; i++)
                    {
                        if (hit.collider.gameObject == m_AffogatoMachineList[i].gameObject)
                        {
                            m_AffogatoMachineList[i].ClickAffogatoMachine();
                        }
                    }

                    // 토치 버튼 클릭
                    if (m_TorchUI != null)
                    {
                        if (hit.collider.gameObject == m_TorchUI.gameObject)
                        {
                            m_TorchUI.ClickTorchUI();
                        }
                    }
                }
            }
        }

        // On release the held object is resolved. Otherwise it keeps following the cursor through
        // MoveSelectObj.
        if (m_bUp)
        {
            if (m_SelectObj)
            {
                if (m_CollisionObj)
                {
                    // 각각의 룰에 맞지 않을 경우 오브젝트 지움
                    if (!TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
                    {
                        // The tutorial rejected dropping onto this target. The held object is
                        // discarded before any collision handler runs.
                        RemoveSelectObj();

                        return;
                    }
                }

                // Collision handlers run in a fixed order: customers, pans, bowls, ovens, trash.
                // RemoveSelectObj at the end clears whatever is still held.
                CustomerManager.Instance.CheckCollisionCustomer();
                PanCakePanManager.Instance.CheckCollisionCakePan();

                StuffItems item = StuffItems.None;

                // 그릇 충돌
                item = CheckCollisionBowl(m_BowlList);
                // A bowl returns the item it accepted, or None. A sound plays only on acceptance,
                // chosen by that item.
                if (item != StuffItems.None)
                {
                    CollisonBowlSound(item);
                }

                CheckCollisionPanCakeOven();

                // 쓰레기통
                CheckCollisionTrash();

                //  오브젝트 지움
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
    /// Picks the drop sound for the item a bowl accepted. Items not listed fall through to the
    /// sauce-move sound.
    /// </summary>
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            case StuffItems.S_18002:
                Sound.Play(SND.PANCAKE_MAIN_SND);
                break;

            case StuffItems.S_18009:
                Sound.Play(SND.PANCAKE_SUGAR_SND);
                break;

            case StuffItems.S_18010:
            case StuffItems.S_18011:
            case StuffItems.S_18012:
                Sound.Play(SND.PANCAKE_SYRUP_SND);
                break;

            default:
                Sound.Play(SND.PANCAKE_SAUCE_MOVE_SND);
                break;
        }
    }

    /// <summary>
    /// Pauses each affogato machine. Nothing else in this class is paused here.
    /// </summary>
    public void PauseGame()
    {
        for (int i = 0; i < m_AffogatoMachineList.Count; i++)
        {
            m_AffogatoMachineList[i].Pause();
        }
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_AffogatoMachineList.Count; i++)
        {
            m_AffogatoMachineList[i].Resume();
        }
    }

    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_PanCakeBgm)
            {
                m_PanCakeBgm.Pause();
            }
        }
    }

    /// <summary>
    /// Resumes BGM if it exists. If InitPanCakeShop never started it, the loop is started here
    /// instead.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_PanCakeBgm)
            {
                m_PanCakeBgm.Resume();
            }
            else
            {
                m_PanCakeBgm = Sound.Play(SND.PANCAKE_BGM_SND, true);
            }
        }
    }

    // 팬케이크 샵 초기화
    public void InitPanCakeShop()
    {
        // 초기화
        // 시작 초기화
        LoadOpen();

        // InitGame runs after LoadOpen and before any content is built. Content then loads for the
        // area held by GameExtern.
        InitGame();

        AreaItems area = GameExtern.Instance.AreaItem;

        // BG 및 기타 물건
        LoadHallBg(area);

        // 인테리어
        LoadInterior(area);

        // 기계류
        LoadMachine(area);

        // 소스류
        LoadSauce(area);

        // 애피타이저
        CreateAppetizer();

        // 팬케이크 탁자 생성
        CreatePanCakeTable();

        // 게임시작
        m_PanCakeBgm = Sound.Play(SND.PANCAKE_BGM_SND, true);

        // OpenAnimation is called by name one second later, after the looping BGM has started.
        Invoke("OpenAnimation", 1.0f);
    }

    // 애피타이저 생성
    private void CreateAppetizer()
    {
        // Appetizers appear only when either listed item is in use. The loop then fills both
        // slots.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0053) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0053))
        {
            for (int i = 0; i < MAX_CAKE_OVEN; i++)
            {
                AddAppetizer();
            }
        }
    }

    // 애피타이저 개수
    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    /// <summary>
    /// Points the bezier animation at the lowest free appetizer slot. Example: slot 0 taken and
    /// slot 1 free gives (-655, -457, -130). When both slots are taken, nIndex stays 0 and the
    /// first position is used.
    /// </summary>
    public void SetAddAppetizerPos()
    {
        int nIndex = 0;

        for (int i = 0; i < MAX_CAKE_OVEN; i++)
        {
            if (!m_AppetizerDic.ContainsKey(i))
            {
                nIndex = i;

                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[nIndex]);
    }

    // 애피타이저 추가
    public void AddAppetizer()
    {
        // Capped at MAX_CAKE_OVEN (2), which also sizes the appetizer slot keys. The slot search
        // matches SetAddAppetizerPos, so both pick the same slot while the dictionary is
        // unchanged.
        if (m_AppetizerDic.Count < MAX_CAKE_OVEN)
        {
            GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject pApp = GameObject.Instantiate(pObj);
            MyAssetBundle.ChangeShader(pApp);

            int appNum = 0;

            for (int i = 0; i < MAX_CAKE_OVEN; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    appNum = i;
                    break;
                }
            }

            // Appetizer bowls use the position-and-scale InitBowl overload with no table slot.
            // Adding them to m_BowlList lets releases hit them.
            Bowl bowl = pApp.AddComponent<Bowl>();
            bowl.InitBowl(m_AppetizerPos[appNum], new Vector3(1F, 1F, 1F));
            AddBowlList(bowl);
            // The key records the slot, so DeleteBowl can free it for reuse.
            m_AppetizerDic.Add(appNum, pApp);
        }
    }

    // 배경 로드
    private void LoadHallBg(AreaItems area)
    {
        // Besides the hall, this also creates the trash, the bowl and ingredient UI buttons, and
        // the mixers. Each depends on the stage read here.
        int nstage = GameExtern.Instance.GetStage();
        GameObject pObj = MyAssetBundle.LoadPrefab(area.ToString(), "PanCakeShopHall");
        GameObject pHall = GameObject.Instantiate(pObj);
        MyAssetBundle.ChangeShader(pHall);

        // 기타
        CreateTrash();
        LoadSauceUI(area, nstage, BowlItems.B_18001, false);
        LoadSauceUI(area, nstage, BowlItems.B_18002, false);
        LoadSauceUI(area, nstage, BowlItems.B_18003, false);

        // 옵션 재료
        LoadSauceUI(area, nstage, StuffItems.S_18007, false);
        LoadSauceUI(area, nstage, StuffItems.S_18008, false);
        LoadSauceUI(area, nstage, StuffItems.S_18009, true);
        LoadSauceUI(area, nstage, StuffItems.S_18011, false);
        LoadSauceUI(area, nstage, StuffItems.S_18012, false);
        LoadSauceUI(area, nstage, StuffItems.S_18013, false);
        LoadSauceUI(area, nstage, StuffItems.S_18014, false);
        LoadSauceUI(area, nstage, StuffItems.S_18015, false);
        LoadSauceUI(area, nstage, StuffItems.S_18018, false);
        LoadSauceUI(area, nstage, StuffItems.S_18021, false);
        LoadSauceUI(area, nstage, StuffItems.S_18023, false);
        LoadSauceUI(area, nstage, StuffItems.S_18024, false);

        //  팬케이크 믹서 기계
        CreatePanCakeMixer(area, nstage, StuffItems.S_18001);
        CreatePanCakeMixer(area, nstage, StuffItems.S_18004);
    }

    //  팬케이크 믹서 기계 생성
    private void CreatePanCakeMixer(AreaItems area, int stage, StuffItems stuff)
    {
        // A mixer whose item is not enabled for this area and stage is not created at all.
        if (!JsonParse.Instance.IsEnableItem(area, stage, stuff))
        {
            return;
        }

        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PanCakeMixer");
        GameObject pMixer = GameObject.Instantiate(pObj);

        PanCakeMixer mixer = pMixer.AddComponent<PanCakeMixer>();
        mixer.InitPanCakeMixer(stuff);
        m_PanCakeMixerList.Add(mixer);
    }

    private void LoadSauce(AreaItems area)
    {
        int nstage = GameExtern.Instance.GetStage();

        // S_18010 is the only ingredient placed in the world at load, and only when it is enabled.
        if (JsonParse.Instance.IsEnableItem(area, nstage, StuffItems.S_18010))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_18010));
        }
    }

    // 인테리어
    private void LoadInterior(AreaItems area)
    {
        // Sets each interior sprite to its item id, an underscore and a level. Example: level 2
        // for I_18001 gives "I_18001_2" on PanCakeSign.
        GameObject pObj = MyAssetBundle.LoadPrefab(area.ToString(), "PanCakeShopInterior");
        GameObject pInterior = GameObject.Instantiate(pObj);
        MyAssetBundle.ChangeShader(pInterior);

        tk2dSprite[] srList = pInterior.GetComponentsInChildren<tk2dSprite>();

        Dictionary<string, int> itemDic = new Dictionary<string, int>();
        // Each item's level comes from the getter shown: play time, wait time or bonus.
        itemDic[InteriorItems.I_18001.ToString()] = m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_18001.ToString());
        itemDic[InteriorItems.I_18002.ToString()] = m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_18002.ToString());
        itemDic[InteriorItems.I_18004.ToString()] = m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_18004.ToString());
        itemDic[InteriorItems.I_18005.ToString()] = m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_18005.ToString());
        itemDic[InteriorItems.I_18006.ToString()] = m_Model.GetItemData().GetBonusLv(InteriorItems.I_18006.ToString());

        foreach (tk2dSprite sr in srList)
        {
            if (sr.name.Equals("PanCakeSign"))
            {
                sr.SetSprite(InteriorItems.I_18001 + "_" + itemDic[InteriorItems.I_18001.ToString()]);
            }

            if (sr.name.Equals("Table"))
            {
                sr.SetSprite(InteriorItems.I_18002 + "_" + itemDic[InteriorItems.I_18002.ToString()]);
            }

            if (sr.name.Equals("Swing"))
            {
                sr.SetSprite(InteriorItems.I_18004 + "_" + itemDic[InteriorItems.I_18004.ToString()]);
            }

            if (sr.name.Equals("TreePot"))
            {
                sr.SetSprite(InteriorItems.I_18005 + "_" + itemDic[InteriorItems.I_18005.ToString()]);
            }

            if (sr.name.Equals("Light"))
            {
                sr.SetSprite(InteriorItems.I_18006 + "_" + itemDic[InteriorItems.I_18006.ToString()]);
            }
        }

        // The ferris wheel takes I_18003's bonus level rather than a sprite.
        int nLv = m_Model.GetItemData().GetBonusLv(InteriorItems.I_18003.ToString());
        FerrisWheel.Instance.InitFerrisWheel(nLv);
    }

    /// <summary>
    /// Spawns the mixer's ingredient at the cursor and selects it, so the next frames drag it. The
    /// object is returned to the caller.
    /// </summary>
    public GameObject CreateStuffFromPanCakeMixer(StuffItems item)
    {
        GameObject pObj = CreateSauce(GameExtern.InputSutff(item));
        pObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(pObj);

        return pObj;
    }

    // 기계 생성
    private void LoadMachine(AreaItems area)
    {
        // The torch exists only when both M_18001 and S_18013 are enabled. Otherwise m_TorchUI
        // stays null.
        int nstage = GameExtern.Instance.GetStage();

        // 팬케이크 만들기
        if (JsonParse.Instance.IsEnableItem(area, nstage, MachineItems.M_18001))
        {
            // 팬케이크 팬 매니져
            PanCakePanManager.Instance.InitPanCakePanManager();

            if (JsonParse.Instance.IsEnableItem(area, nstage, StuffItems.S_18013))
            {
                // 팬케이크 굽는 토치 UI
                CreateTorchUI();
            }
        }

        // 팬케이크 굽기
        bool open = JsonParse.Instance.IsEnableItem(area, nstage, MachineItems.M_18002);
        // Ovens are built whether or not M_18002 is enabled. Only open ones receive drops.
        CreatePanCakeOven(open);

        if (open)
        {
            //쿠키 탁자 생성
            CreateCookieTable();
        }

        // 아포가토 하기
        if (JsonParse.Instance.IsEnableItem(area, nstage, MachineItems.M_18003))
        {
            // 아포가토 생성 탁자
            CreateAffogatoTable();
            // 아포가토 생성 기계
            CreateAffogatoMachine();
        }
    }

    // 팬케이크 토치
    private void CreateTorchUI()
    {
        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Torch_UI");
        GameObject pTorch = GameObject.Instantiate(pObj);
        m_TorchUI = pTorch.AddComponent<TorchManager>();
        m_TorchUI.InitTorchUI();
    }

    public void AddTorch()
    {
        // Relies on m_TorchUI, which is set only by CreateTorchUI.
        m_TorchUI.AddTorch();
    }

    // 팬케이크 굽기
    private void CreatePanCakeOven(bool open)
    {
        // An exception anywhere in the lookup or setup lands in the catch. That path builds both
        // ovens with the default InitPanCakeOven(i) and adds none to m_PanCakeOvenList.
        try
        {
            // 운영시간
            int nLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_18002.ToString());
            // 슬롯 개수
            int nSlot = m_Model.GetItemData().GetSlotLv(MachineItems.M_18002.ToString());
            // 정보 가져오기
            MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_18002, nLv, nSlot);

            // Always instantiates two ovens, from prefabs CakeOven_1 and CakeOven_2. Each gets its
            // own MachineInfo copy.
            for (int i = 0; i < MAX_CAKE_OVEN; i++)
            {
                // 정보 복사
                MachineInfo temp = new MachineInfo(info);

                // 프리팹 가져오기
                GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakeOven_" + (i + 1));
                GameObject pCake = GameObject.Instantiate(pObj);
                PanCakeOven oven = pCake.AddComponent<PanCakeOven>();

                // Oven i is active only when open and SlotCount is at least i + 1. Example:
                // SlotCount 1 activates oven 0, while oven 1 is initialised inactive and never
                // listed.
                if (open && info.SlotCount >= (i + 1))
                {
                    oven.InitPanCakeOven(temp, i, true);
                    m_PanCakeOvenList.Add(oven);
                }
                else
                {
                    oven.InitPanCakeOven(temp, i, false);
                }
            }
        }
        catch
        {
            // 기본 슬롯
            for (int i = 0; i < MAX_CAKE_OVEN; i++)
            {
                // 프리팹 가져오기
                GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakeOven_" + (i + 1));

                GameObject pCake = GameObject.Instantiate(pObj);
                PanCakeOven oven = pCake.AddComponent<PanCakeOven>();
                // Fallback ovens are not in m_PanCakeOvenList, so CheckCollisionPanCakeOven never
                // matches them.
                oven.InitPanCakeOven(i);
            }
        }
    }

    /// <summary>
    /// Builds one affogato machine per SlotCount, each with its own MachineInfo and index. It then
    /// places B_18003 bowls on the affogato tables.
    /// </summary>
    private void CreateAffogatoMachine()
    {
        // 운영시간
        int nLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_18003.ToString());
        // 슬롯 개수
        int nSlot = m_Model.GetItemData().GetSlotLv(MachineItems.M_18003.ToString());
        // 정보 가져오기
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_18003, nLv, nSlot);
        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakeCoffee");

        for (int i = 0; i < info.SlotCount; i++)
        {
            // 정보 복사
            MachineInfo temp = new MachineInfo(info);
            GameObject pCoffee = GameObject.Instantiate(pObj);
            AffogatoCoffee coffee = pCoffee.AddComponent<AffogatoCoffee>();
            coffee.InitAffogatoMachine(temp, i);
            m_AffogatoMachineList.Add(coffee);
        }

        // The bowl count is T_18003's slot level. Calls beyond the free tables return without
        // creating anything.
        int nEmpty = m_Model.GetItemData().GetSlotLv(TableItems.T_18003.ToString());

        for (int i = 0; i < nEmpty; i++)
        {
            CreateBowl(BowlItems.B_18003.ToString(), TABLE_TYPE.THIRD);
        }
    }

    // 팬 케이크 굽기
    private void CheckCollisionPanCakeOven()
    {
        // Finds the oven that is the release target and lets it judge the held object by name. On
        // success the object is deleted with "success". The search stops at the first matching
        // oven even when it rejects.
        for (int i = 0; i < m_PanCakeOvenList.Count; i++)
        {
            if (m_PanCakeOvenList[i].gameObject == m_CollisionObj)
            {
                if (m_PanCakeOvenList[i].Collision(m_SelectObj.name))
                {
                    DeleteSelectObj("success");
                }

                break;
            }
        }
    }

    // 선택한 오브젝트 충돌 처리
    private bool CollisionObject(GameObject obj)
    {
        // World objects lack the UI_ prefix. Only names containing B_, S_ or M_18001 can be picked
        // up.
        if (!obj.name.Contains("UI_"))
        {
            // 재료만 집을 수 있음
            if (obj.name.Contains("B_") || obj.name.Contains("S_"))
            {
                // A B_18001 bowl with a torch attached cannot be picked up. Returning false lets
                // Update pass the click on instead.
                if (obj.name.Equals("B_18001"))
                {
                    Bowl bowl = obj.GetComponentInChildren<Bowl>();
                    if (bowl.m_TorchObj != null)
                    {
                        return false;
                    }
                }

                SelectObject(obj);
                return true;
            }

            // 팬케이크 만들기
            if (obj.name.Contains("M_18001"))
            {
                SelectObject(obj);
                return true;
            }
        }
        else
        {
            // A UI button's id is its name minus UI_. The tutorial check uses the full name.
            string name = obj.name.Replace("UI_", string.Empty);
            // 튜토리얼 체크
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
            {
                return false;
            }

            // Bowl buttons fill the first free pancake or cookie table slot. They return false, so
            // Update still tests machine clicks on the same collider.
            switch (name)
            {
                case "B_18001":
                    CreateBowl(name, TABLE_TYPE.FIRST);
                    break;

                case "B_18002":
                    CreateBowl(name, TABLE_TYPE.SECOND);
                    break;
            }

            // 재료 생성
            if (name.Contains("S_"))
            {
                // Enum.Parse throws ArgumentException if the stripped name is not a StuffItems
                // member.
                StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), name);
                GameObject pSauce = CreateSauce(GameExtern.InputSutff(item));
                pSauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(pSauce);
                return true;
            }
        }

        return false;
    }

    // 그릇 생성
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // 테이블 자리 가져오기
        int nIndex = -1;

        // GetEmptyTableIndex already marks the slot taken. A full table type yields -1, and
        // nothing is created.
        nIndex = GetEmptyTableIndex(type);

        if (nIndex == -1)
        {
            return;
        }

        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject pBowl = GameObject.Instantiate(pObj);
        MyAssetBundle.ChangeShader(pBowl);

        Bowl bowl = pBowl.AddComponent<Bowl>();
        pBowl.AddComponent<ShakeBowl>();
        // Position and scale come from the claimed table slot. The bowl also keeps its type and
        // index so SetEmptyTable can free that slot later.
        bowl.InitBowl(id, type, nIndex, GetTablePos(type, nIndex), GetTableScale(type, nIndex), GoodsType.Combine);
        m_BowlList.Add(bowl);

        tk2dSprite[] srList = pBowl.GetComponentsInChildren<tk2dSprite>();

        foreach (tk2dSprite sr in srList)
        {
            // Child sprites whose names contain the id show the bowl's level. Example: id B_18002
            // with m_Lv 3 gives "B_18002_3".
            if (sr.name.Contains(id))
            {
                string strSprite = id + "_" + bowl.m_Lv;
                sr.SetSprite(strSprite);
            }
        }

        // Only the two dish ids play a sound. B_18003 refills are silent.
        switch (id)
        {
            case "B_18001":
                Sound.Play(SND.PANCAKE_DISH_1_SND);
                break;

            case "B_18002":
                Sound.Play(SND.PANCAKE_DISH_2_SND);
                break;
        }
    }

    /// <summary>
    /// 그릇 리스트 추가
    /// </summary>
    /// <param name="bowl"></param>
    public void AddBowlList(Bowl bowl)
    {
        // Used for bowls not created by CreateBowl, such as appetizers, so release checks include
        // them.
        m_BowlList.Add(bowl);
    }

    //  그릇 삭제
    public void DeleteBowl(Bowl bowl)
    {
        // A deleted B_18003 bowl is replaced right away, keeping affogato tables supplied.
        bool bAdd = false;

        if (bowl.m_ID == BowlItems.B_18003)
        {
            bAdd = true;
        }

        // Appetizer bowls are recognised by the object name B_ITEM. Their dictionary slot is freed
        // so AddAppetizer can reuse it.
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int num = 0;
            foreach (KeyValuePair<int, GameObject> obj in m_AppetizerDic)
            {
                if (obj.Value == bowl.gameObject)
                {
                    num = obj.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(num);
        }

        // Unity destroys the object at the end of the frame. The list entry is removed at once.
        GameObject.Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);

        if (bAdd)
        {
            // The replacement gets a table only if one is marked Empty, because CreateBowl returns
            // when GetEmptyTableIndex finds none.
            CreateBowl(BowlItems.B_18003.ToString(), TABLE_TYPE.THIRD);
        }
    }

    // 팬케이크 탁자 생성
    private void CreatePanCakeTable()
    {
        // Six fixed spots: three front ones at z -150 and three back ones at z -140. Each slot i
        // loads its own prefab, T_18001_i.
        List<Vector3> posList = new List<Vector3>();
        posList.Add(new Vector3(-122.0764F, -224.9675F, -150));
        posList.Add(new Vector3(72.00001F, -224.9675F, -150F));
        posList.Add(new Vector3(258.252F, -224.9675F, -150F));
        posList.Add(new Vector3(-103F, -93.81947F, -140F));
        posList.Add(new Vector3(64.34508F, -93.81947F, -140F));
        posList.Add(new Vector3(227F, -93.81947F, -140));

        int nLv = m_Model.GetItemData().GetSlotLv(TableItems.T_18001.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_18001, nLv);

        // The slot count comes from T_18001's slot level via JsonParse. Slot i uses posList[i].
        for (int i = 0; i < info.Slot; i++)
        {
            GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_18001_" + i);
            GameObject pCream = GameObject.Instantiate(pObj);
            MyAssetBundle.ChangeShader(pCream);
            Tables table = pCream.AddComponent<Tables>();
            table.InitTables(TableItems.T_18001, posList[i], new Vector3(1, 1, 1));
            m_PanCakeTable.Add(table);
        }
    }

    // 쿠키 탁자 생성
    private void CreateCookieTable()
    {
        // Four spots stepping up and back, with z from -150 to -135. All slots share prefab
        // T_18002.
        List<Vector3> posList = new List<Vector3>();
        posList.Add(new Vector3(619.5604F, -260.8744F, -150));
        posList.Add(new Vector3(567.7751F, -171.7435F, -145F));
        posList.Add(new Vector3(513.7072F, -86.53954F, -140F));
        posList.Add(new Vector3(466.4164F, -9.542435F, -135F));

        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_18002");

        int nLv = m_Model.GetItemData().GetSlotLv(TableItems.T_18002.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_18002, nLv);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject pCookie = GameObject.Instantiate(pObj);
            MyAssetBundle.ChangeShader(pCookie);
            Tables table = pCookie.AddComponent<Tables>();

            // Scale shrinks by 0.05 per slot: i = 0 gives 1.0, i = 3 gives 0.85.
            float fScale = 1 - (i * 0.05f);
            table.InitTables(TableItems.T_18002, posList[i], new Vector3(fScale, fScale, 1));
            m_CookieTable.Add(table);
        }
    }

    //  어패가토 탁자 생성
    private void CreateAffogatoTable()
    {
        // Three spots along one row, with z stepping from -150 to -140.
        List<Vector3> posList = new List<Vector3>();
        posList.Add(new Vector3(-596.8302F, -227.8121F, -150));
        posList.Add(new Vector3(-694.0201F, -227.8121F, -145F));
        posList.Add(new Vector3(-791.8905F, -227.8121F, -140F));

        GameObject pObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_18003");

        int nLv = m_Model.GetItemData().GetSlotLv(TableItems.T_18003.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_18003, nLv);

        for (int i = 0; i < info.Slot; i++)
        {
            GameObject pCookie = GameObject.Instantiate(pObj);
            MyAssetBundle.ChangeShader(pCookie);
            Tables table = pCookie.AddComponent<Tables>();
            table.InitTables(TableItems.T_18003, posList[i], new Vector3(1, 1, 1));
            m_AffogatoTable.Add(table);
        }
    }

    /// <summary>
    /// Frees the slot a bowl occupied, using the table type and index it recorded. Other table
    /// types are ignored.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_PanCakeTable[bowl.m_TableID].Empty = true;
                break;

            case TABLE_TYPE.SECOND:
                m_CookieTable[bowl.m_TableID].Empty = true;
                break;

            case TABLE_TYPE.THIRD:
                m_AffogatoTable[bowl.m_TableID].Empty = true;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// First-fit claim. The returned slot is marked not Empty at once, so call only when a bowl
    /// will occupy it. Example: Empty flags [false, true, true] return 1 and become [false, false,
    /// true].
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> list = null;

        switch (type)
        {
            case TABLE_TYPE.FIRST:
                list = m_PanCakeTable;
                break;

            case TABLE_TYPE.SECOND:
                list = m_CookieTable;
                break;

            case TABLE_TYPE.THIRD:
                list = m_AffogatoTable;
                break;
        }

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

    /// <summary>
    /// Adds a per-type offset to the table position. Cookie tables gain 20 on y. Affogato tables
    /// shift x by -3, y by +48 and z by -5. Every type then loses 1 more on z.
    /// </summary>
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 pos = Vector3.zero;

        switch (type)
        {
            case TABLE_TYPE.FIRST:
                pos = m_PanCakeTable[idx].GetObjPos();
                break;

            case TABLE_TYPE.SECOND:
                pos = m_CookieTable[idx].GetObjPos();
                pos.y += 20.0F;
                break;

            case TABLE_TYPE.THIRD:
                pos = m_AffogatoTable[idx].GetObjPos();
                pos.x -= 3.0F;
                pos.y += 48F;
                pos.z -= 5.0F;
                break;
        }

        // Example: an affogato table at (-596.83, -227.81, -150) gives a bowl at (-599.83,
        // -179.81, -156).
        pos.z -= 1;

        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 pos = Vector3.zero;

        switch (type)
        {
            case TABLE_TYPE.FIRST:
                // Integer division groups pancake slots into rows of three: indices 0–2 scale 1.0,
                // indices 3–5 scale 0.85. Cookie and affogato bowls copy their table's scale.
                float temp = 1.0F - ((idx / 3) * 0.15F);
                pos = new Vector3(temp, temp, 1);
                break;

            case TABLE_TYPE.SECOND:
                pos = m_CookieTable[idx].GetObjScale();
                break;

            case TABLE_TYPE.THIRD:
                pos = m_AffogatoTable[idx].GetObjScale();
                break;
        }

        return pos;
    }
}
