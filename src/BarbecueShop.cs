/*
 * Runs the barbecue shop stage: it builds the hall, interior, machines, tables and optional
 * side-dish bowls from asset bundle prefabs and per-item levels, then each playing frame turns
 * mouse presses and releases into picking, dragging and dropping items. InitBarbecueShop fills the
 * machine fields, bowl list and table lists that Update, PauseGame and ResumeGame later read. On a
 * press, a hit either picks up an existing B_/S_ object, spawns a new bowl or stuff from a UI_
 * button, or triggers a machine's click handler. On release, the held object is tested against
 * customers, the grill, bowls and the trash in that order, then cleared. Bowls claim a slot in one
 * of three table lists through GetEmptyTableIndex and give it back through SetEmptyTable, while
 * side-dish bowls also hold key 0 or 1 of m_AppetizerDic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BarbecueShop : GameManager
{
    /// <summary>
    /// Machine components added to prefabs during setup; the egg, oil and wasabi ones stay null
    /// when their item is not enabled for the stage, which is why Update null-checks each one
    /// before comparing it with the hit object.
    /// </summary>
    private BarbecueMiso m_BarbecueMiso;
    private BarbecueEgg m_BarbecueEgg;
    private BarbecueOil m_BarbecueOil;
    private WasabiStuff m_Wasabi;
    /// <summary>
    /// Handle of the looping background music; ResumeSound starts a new loop when this is still
    /// null.
    /// </summary>
    private Sound m_BarbecueBgm;

    //손님 접시 포지션(반찬그릇)
    private Vector3[] m_AppetizerPos =
    {
        new Vector3(-484f, -473f, -125f),
        new Vector3(-420f, -493f, -130f)
    };

    //만들어진 반찬 그릇들 리스트
    private List<Bowl> m_BowlList = new List<Bowl>();

    //타입별 그릇 놓을수 있는 리스트 공간들
    private List<Tables> m_BarbecueTable = new List<Tables>();
    /// <summary>
    /// Slots beside the miso pot (TABLE_TYPE.SECOND) and egg steamer (THIRD); a bowl's m_TableID is
    /// its index in the list for its type.
    /// </summary>
    private List<Tables> m_MisoTable = new List<Tables>();
    private List<Tables> m_EggTable = new List<Tables>();

    //손님 반찬 놓는 곳
    private Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    /// <summary>
    /// Switches the UI root for WebGL and empties the popup manager when the scene starts.
    /// </summary>
    private void Start()
    {
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    /// <summary>
    /// The middle-button cheat sits above the state gate, so it fires even while paused or after
    /// game over.
    /// </summary>
    private void Update()
    {
        //치트
        if (Input.GetMouseButtonDown((int)MOUSE_BUTTON.MIDDLE))
            GameExtern.Instance.Cheat((int)ITEM_TYPE.SELL);

        // No picking, dragging or score decrease happens while the game is over, out of time, not
        // yet playing or paused.
        if (m_bGameOver || m_bTimeOver || !m_bPlayGame || m_bPause)
            return;

        CheckTouch();

        //무언가 선택해서 끌려다니고 있을때
        if (m_bDown)
        {
            // A new pick only happens while nothing is held. The raycast with a zero direction
            // acts as a point test at the cursor. When no collider is there, FindNearObject
            // searches the bowl list for a B_ITEM side-dish bowl instead.
            if (m_SelectObj == null)
            {
                //선택한 폰이 없을때는 오브젝트 선택
                Vector3 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(temp, Vector2.zero);
                // A hit goes to machines only when CollisionObject does not claim it; UI_S_19027
                // returns false there, so a press on the wasabi reaches ClickWasabiStuff here.
                if (hit.collider != null)
                {
                    //선택한 오브젝트가 일정 콜라이더 안이면 
                    if (CollisionObject(hit.collider.gameObject) == false)
                    {
                        //와사비 선택
                        if (m_Wasabi != null && hit.collider.gameObject == m_Wasabi.gameObject)
                            m_Wasabi.ClickWasabiStuff();

                        //바베큐 미소 선택
                        if (m_BarbecueMiso != null && hit.collider.gameObject == m_BarbecueMiso.gameObject)
                            m_BarbecueMiso.ClickBarbecueMiso();

                        //바비큐 달걀 선택
                        if (m_BarbecueEgg != null && hit.collider.gameObject == m_BarbecueEgg.gameObject)
                            m_BarbecueEgg.ClickBarbecueEgg();

                        //바베큐 오일 선택
                        if (m_BarbecueOil != null && hit.collider.gameObject == m_BarbecueOil.gameObject)
                            m_BarbecueOil.ClickBarbecueOil();
                    }
                }
                else
                {
                    //놓을 수 있는 반찬 그릇이 있는지 검색
                    FindNearObject(m_BowlList, "B_ITEM");
                }
            }
        }

        // A release ends the drag. The else branch keeps the held object moving on every playing
        // frame without one.
        if (m_bUp)
        {
            if (m_SelectObj)
            {
                // When the tutorial refuses a release on the object currently collided with, the
                // held object is dropped without running any of the placement checks.
                if (m_CollisionObj && !TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, true))
                    RemoveSelectObj();
                else
                {
                    // The checks run in a fixed order (customers, grill, bowls, trash) and all see
                    // the same held object before RemoveSelectObj clears it.
                    CustomerManager.Instance.CheckCollisionCustomer();
                    //바베큐기에 놔둔게 있는지 검사
                    BarbecueManager.Instance.CheckCollision();

                    //접시 위에 재료를 놨는지 검사
                    StuffItems putStuff = StuffItems.None;
                    // CheckCollisionBowl reports which stuff landed in a bowl, or None, and only
                    // an actual placement plays a sound.
                    putStuff = CheckCollisionBowl(m_BowlList);
                    if (putStuff != StuffItems.None)
                        CollisonBowlSound(putStuff);

                    //쓰레기통에 놓으면 삭제
                    CheckCollisionTrash();

                    //선택한 오브젝트 널만들기
                    RemoveSelectObj();
                }
            }
        }
        else
        {
            MoveSelectObj();
        }

        //점수 감소 업데이트
        UpdateReduceMasterScore();
    }

    /// <summary>
    /// Maps placed stuff to one of five placing sounds; for example, S_19020 plays
    /// TEPAN_SETTING_3_SND. Any stuff not listed, including None, stays silent.
    /// </summary>
    private void CollisonBowlSound(StuffItems stuff_item)
    {
        switch (stuff_item)
        {
            case StuffItems.S_19002: case StuffItems.S_19005: Sound.Play(SND.TEPAN_SETTING_1_SND); break;

            case StuffItems.S_19014: case StuffItems.S_19011: Sound.Play(SND.TEPAN_SETTING_2_SND); break;

            case StuffItems.S_19023: case StuffItems.S_19017: case StuffItems.S_19020: Sound.Play(SND.TEPAN_SETTING_3_SND); break;

            case StuffItems.S_19025: case StuffItems.S_19026: Sound.Play(SND.TEPAN_SETTING_4_SND); break;

            case StuffItems.S_19027: Sound.Play(SND.TEPAN_SETTING_5_SND); break;

            default: break;
        }
    }

    /// <summary>
    /// Pausing and resuming only affect the miso pot, and both rely on InitBarbecueShop having
    /// created it.
    /// </summary>
    public void PauseGame()
    {
        m_BarbecueMiso.Pause();
    }

    public void ResumeGame()
    {
        m_BarbecueMiso.Resume();
    }

    /// <summary>
    /// Only the BGM type is handled; other sound types are ignored.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_BarbecueBgm)
                m_BarbecueBgm.Pause();
        }
    }

    /// <summary>
    /// If the music was never started, or its handle was lost, resuming starts a fresh looping BGM
    /// instead.
    /// </summary>
    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_BarbecueBgm)
                m_BarbecueBgm.Resume();
            else
                m_BarbecueBgm = Sound.Play(SND.TEPAN_BGM_SND, true);
        }
    }

    /// <summary>
    /// Setup order matters: LoadOpen and InitGame come first, then the hall, interior and machines
    /// for the current area. CreateBarbecueTable builds the grill slots that CreateBowl later
    /// claims. OpenAnimation is invoked by name one second later.
    /// </summary>
    public void InitBarbecueShop()
    {
        LoadOpen();
        InitGame();
        AreaItems area = GameExtern.Instance.AreaItem;
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);
        CreateAppetizer();
        CreateBarbecueTable();
        m_BarbecueBgm = Sound.Play(SND.TEPAN_BGM_SND, true);
        Invoke("OpenAnimation", 1f);
    }

    private void CreateAppetizer()
    {
        // Either item id in the used-item list grants both side-dish bowls. AddAppetizer fills
        // free keys 0 and then 1.
        if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0056) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0056))
        {
            for (int i = 0; i < 2; i++)
                AddAppetizer();
        }
    }

    public int GetAppetizerCount()
    {
        return m_AppetizerDic.Count;
    }

    /// <summary>
    /// Picks the lowest free appetizer key, 0 or 1, as the flight end position. With both keys
    /// taken idx stays 0, so the first position is used; with only key 0 taken, m_AppetizerPos[1]
    /// is used.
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

    //반찬 접시 추가
    public void AddAppetizer()
    {
        // At most two side-dish bowls exist at once; further calls do nothing.
        if (m_AppetizerDic.Count < 2)
        {
            GameObject bowl = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject bowl_obj = Instantiate(bowl) as GameObject;
            MyAssetBundle.ChangeShader(bowl_obj);
            // Lowest free key, matching SetAddAppetizerPos, so a bowl lands where the flight
            // animation aimed.
            int idx = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!m_AppetizerDic.ContainsKey(i))
                {
                    idx = i;
                    break;
                }
            }

            // The bowl goes to its slot position at unit scale. It joins m_BowlList so drops are
            // tested against it, and the dictionary entry lets DeleteBowl free the key again.
            Bowl temp_bowl = bowl_obj.AddComponent<Bowl>();
            temp_bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1.0f, 1.0f, 1.0f));

            //반찬 접시 리스트 추가
            AddBowlList(temp_bowl);

            m_AppetizerDic.Add(idx, bowl_obj);
        }
    }

    /// <summary>
    /// Builds the hall backdrop, trash, the plate button and nine stuff buttons. LoadSauceUI
    /// receives the area and stage for each one.
    /// </summary>
    private void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        //로비 배경 생성
        GameObject bg = MyAssetBundle.LoadPrefab(area.ToString(), "JapanseBarbecueShopHall");
        GameObject bg_obj = Instantiate(bg) as GameObject;
        MyAssetBundle.ChangeShader(bg_obj);

        //쓰레기통
        CreateTrash();

        // The single bowl button is B_19001, which CollisionObject turns into a new bowl on a
        // barbecue table.
        LoadSauceUI(area, stage, BowlItems.B_19001);

        LoadSauceUI(area, stage, StuffItems.S_19001);
        LoadSauceUI(area, stage, StuffItems.S_19004);
        LoadSauceUI(area, stage, StuffItems.S_19010);
        LoadSauceUI(area, stage, StuffItems.S_19013);
        LoadSauceUI(area, stage, StuffItems.S_19016);
        LoadSauceUI(area, stage, StuffItems.S_19019);
        LoadSauceUI(area, stage, StuffItems.S_19022);
        LoadSauceUI(area, stage, StuffItems.S_19025);
        LoadSauceUI(area, stage, StuffItems.S_19026);

        //와사비
        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_19027))
            CreateWasabiStuff(StuffItems.S_19027);
    }

    /// <summary>
    /// The wasabi is a clickable object rather than a UI_ button. Its press is routed in Update
    /// through ClickWasabiStuff.
    /// </summary>
    private void CreateWasabiStuff(StuffItems stuff)
    {
        GameObject wasabi = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Wasabi");
        GameObject wasabi_obj = Instantiate(wasabi) as GameObject;

        m_Wasabi = wasabi_obj.AddComponent<WasabiStuff>();
        m_Wasabi.InitWasabiStuff(stuff);
    }

    private void LoadSauce(AreaItems area)
    {

    }

    //인테리어 생성
    private void LoadInterior(AreaItems area)
    {
        // Loads the interior, then swaps named child sprites to the art matching each upgrade
        // level.
        GameObject interior = MyAssetBundle.LoadPrefab(area.ToString(), "JapanseBarbecueShopInterior");
        GameObject interior_obj = Instantiate(interior) as GameObject;
        MyAssetBundle.ChangeShader(interior_obj);

        tk2dSprite[] sprite = interior_obj.GetComponentsInChildren<tk2dSprite>();
        // Levels are keyed by item name, and the four items read different level kinds: playtime
        // for I_19001 and I_19004, wait time for I_19002, bonus for I_19006.
        Dictionary<string, int> lv_list = new Dictionary<string, int>();
        lv_list.Add(InteriorItems.I_19001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_19001.ToString()));
        lv_list.Add(InteriorItems.I_19002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_19002.ToString()));
        lv_list.Add(InteriorItems.I_19004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_19004.ToString()));
        lv_list.Add(InteriorItems.I_19006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_19006.ToString()));

        // Each child sprite with a matching name becomes "<item>_<level>"; for example, Ventilator
        // at level 2 becomes "I_19001_2". Sprites with other names are left as they are.
        for (int i = 0; i < sprite.Length; i++)
        {
            if (sprite[i].name.Equals("Ventilator"))
                sprite[i].SetSprite(InteriorItems.I_19001 + "_" + lv_list[InteriorItems.I_19001.ToString()]);
            if (sprite[i].name.Equals("Table"))
                sprite[i].SetSprite(InteriorItems.I_19002 + "_" + lv_list[InteriorItems.I_19002.ToString()]);
            if (sprite[i].name.Equals("Light"))
                sprite[i].SetSprite(InteriorItems.I_19004 + "_" + lv_list[InteriorItems.I_19004.ToString()]);
            if (sprite[i].name.Equals("Armor"))
                sprite[i].SetSprite(InteriorItems.I_19006 + "_" + lv_list[InteriorItems.I_19006.ToString()]);
        }

        // The door and stand light take their own levels directly instead of going through the
        // sprite swap.
        int lv = m_Model.GetItemData().GetBonusLv(InteriorItems.I_19003.ToString());
        BarbecueDoorManager.Instance.Init(lv);

        lv = m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_19005.ToString());
        LoadStandLight(lv);
    }

    /// <summary>
    /// The stand light's Spine skin is named by the level number, e.g. skin "3". Resetting to the
    /// setup pose shows the new skin's attachments before "play" loops on track 0.
    /// </summary>
    private void LoadStandLight(int lv)
    {
        GameObject standlight = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "StandLight");
        GameObject standlight_obj = Instantiate(standlight) as GameObject;

        Spine.Unity.SkeletonAnimation animation = standlight_obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        animation.skeleton.SetSkin(lv.ToString());
        animation.skeleton.SetToSetupPose();
        animation.state.ClearTrack(0);
        animation.state.SetAnimation(0, "play", true);

        MyAssetBundle.ChangeShader(standlight_obj);
    }

    /// <summary>
    /// Each machine is configured from its operation and slot levels. The grill, egg steamer and
    /// oil are built only when enabled for the stage.
    /// </summary>
    private void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();

        //바비큐기
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_19001))
        {
            int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_19001.ToString());
            int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_19001.ToString());
            MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_19001, operation, slot);

            BarbecueManager.Instance.InitBarbecue(info);
        }

        //미소 바베큐
        bool misoOpenEvent = JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_19002);
        // The miso pot is always created; whether it is enabled only becomes its open flag.
        CreateBarbecueMiso(misoOpenEvent);

        //달걀 말기
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_19003))
            CreateBarbecueEgg();

        //식용유
        if (JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_19004))
            CreateBarbecueOil();
    }

    /// <summary>
    /// The slot level sets info.SlotCount, which decides how many of the three egg-side positions
    /// become tables.
    /// </summary>
    private void CreateBarbecueEgg()
    {
        int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_19003.ToString());
        int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_19003.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_19003, operation, slot);
        MachineInfo machine = new MachineInfo(info);
        GameObject barbecue_egg = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "EggSteamer");
        GameObject barbecue_egg_obj = Instantiate(barbecue_egg) as GameObject;

        m_BarbecueEgg = barbecue_egg_obj.AddComponent<BarbecueEgg>();
        m_BarbecueEgg.InitBarbecueEgg(machine);
        CreateEggTable(info.SlotCount);
    }

    //바베큐기 생성
    private void CreateBarbecueMiso(bool open)
    {
        // If any lookup or initialization step throws, the fallback creates a miso pot with the
        // parameterless init and no miso tables.
        try
        {
            int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_19002.ToString());
            int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_19002.ToString());
            MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_19002, operation, slot);
            MachineInfo machine = new MachineInfo(info);
            GameObject barbecue_miso = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MisoPot");
            GameObject barbecue_miso_obj = Instantiate(barbecue_miso) as GameObject;

            m_BarbecueMiso = barbecue_miso_obj.AddComponent<BarbecueMiso>();
            m_BarbecueMiso.InitBarbecueMiso(machine, open);
            CreateMisoTable(info.SlotCount);
        }
        catch
        {
            GameObject barbecue_miso = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MisoPot");
            GameObject barbecue_miso_obj = Instantiate(barbecue_miso) as GameObject;
            m_BarbecueMiso = barbecue_miso_obj.AddComponent<BarbecueMiso>();
            m_BarbecueMiso.InitBarbecueMiso();
        }
    }

    //바베큐 식용유기 생성
    private void CreateBarbecueOil()
    {
        // The oil machine takes the raw MachineStruct and gets no tables of its own.
        int operation = m_Model.GetItemData().GetOperationLv(MachineItems.M_19004.ToString());
        int slot = m_Model.GetItemData().GetSlotLv(MachineItems.M_19004.ToString());
        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_19004, operation, slot);
        GameObject barbecue_oil = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CookingOil");
        GameObject barbecue_oil_obj = Instantiate(barbecue_oil) as GameObject;

        m_BarbecueOil = barbecue_oil_obj.AddComponent<BarbecueOil>();
        m_BarbecueOil.InitBarbecueOil(info);
    }

    /// <summary>
    /// The created stuff is placed at the cursor and selected at once, so it is already being
    /// dragged on the next frame.
    /// </summary>
    public GameObject CreateStuffWithWasabi(StuffItems item)
    {
        GameObject obj = CreateSauce(GameExtern.InputSutff(item));
        obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        SelectObject(obj);

        return obj;
    }

    public GameObject CreateStuffWithBarbecueOil(StuffItems item)
    {
        // The oil machine's slot level is passed as the machine level of the stuff it produces.
        int lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_19004.ToString());

        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        GameObject obj = CreateSauceWithMachine(GameExtern.InputSutff(item), pos, lv);
        SelectObject(obj);

        return obj;
    }

    /// <summary>
    /// Builds a stuff object from its ID prefab and initializes it with the machine level and two
    /// "on" state strings.
    /// </summary>
    public GameObject CreateSauceWithMachine(StuffInfo info, Vector3 pos, int lv)
    {
        GameObject sauce = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
        GameObject sauce_obj = Instantiate(sauce) as GameObject;
        MyAssetBundle.ChangeShader(sauce_obj);

        Stuff sauce_components = sauce_obj.AddComponent<Stuff>();
        sauce_components.InitStuffWithMachineLv(info, pos, lv, "on", "on");

        return sauce_obj;
    }

    //선택한 오브젝트가 콜라이더 안이면
    private bool CollisionObject(GameObject obj)
    {
        // Plain objects whose names contain B_ or S_ are picked up and return true. UI_ buttons
        // first pass the tutorial gate. S_19032 and S_19027 return false so machine handling takes
        // them. B_19001 creates a bowl but still returns false. Other S_ names spawn stuff; for
        // example, "UI_S_19004" is parsed as S_19004, spawned at the cursor and returns true.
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
            //UI_가 붙어있으면
            string name = obj.name.Replace("UI_", string.Empty);
            if (!TutorialManager.Instance.IsButtonDown(obj.name))
                return false;

            if (name.Equals("S_19032") || name.Equals("S_19027"))
                return false;

            switch (name)
            {
                //접시
                case "B_19001": CreateBowl(name, TABLE_TYPE.FIRST); break;
            }

            if (name.Contains("S_"))
            {
                StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), name);
                GameObject sauce_obj = CreateSauce(GameExtern.InputSutff(item));
                sauce_obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(sauce_obj);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Creates a bowl on a free table slot of the given type, sized, placed and tilted for that
    /// slot.
    /// </summary>
    public void CreateBowl(string id, TABLE_TYPE type)
    {
        int table_id = -1;
        // GetEmptyTableIndex also marks the slot taken; with every slot full (-1), no bowl is
        // created.
        table_id = GetEmptyTableIndex(type);

        if (table_id == -1)
            return;

        GameObject base_obj = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject stuff_obj = Instantiate(base_obj) as GameObject;
        MyAssetBundle.ChangeShader(stuff_obj);
        Bowl bowl_compo = stuff_obj.AddComponent<Bowl>();
        bowl_compo.InitBowl(id, type, table_id, GetTablePos(type, table_id), GetTableScale(type, table_id), GoodsType.Combine);
        bowl_compo.gameObject.transform.localRotation = GetTableRotation(table_id);

        m_BowlList.Add(bowl_compo);

        // Child sprites named after the id switch to level art; for example, B_19001 at level 3
        // becomes "B_19001_3".
        tk2dSprite[] sprites = stuff_obj.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Contains(id))
            {
                string replace_spr = id + "_" + bowl_compo.m_Lv;
                sprites[i].SetSprite(replace_spr);
            }
        }

        switch (id)
        {
            case "B_19001":
                Sound.Play(SND.TEPAN_DISH_SND); break;
        }
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    /// <summary>
    /// Side-dish bowls, named B_ITEM, free their appetizer key so AddAppetizer can refill it. Table
    /// slots are not released here; SetEmptyTable does that.
    /// </summary>
    public void DeleteBowl(Bowl bowl)
    {
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int idx = 0;
            foreach (KeyValuePair<int, GameObject> item in m_AppetizerDic)
            {
                if (item.Value == bowl.gameObject)
                {
                    idx = item.Key;
                    break;
                }
            }

            m_AppetizerDic.Remove(idx);
        }
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    /// <summary>
    /// Grill slots use four fixed positions, and the table's slot level decides how many of them
    /// are built. Each slot loads its own prefab, T_19001_1, T_19001_2 and so on.
    /// </summary>
    private void CreateBarbecueTable()
    {
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(-338.8092f, -184.4937f, -150f));
        pos.Add(new Vector3(-113.7162f, -158.4557f, -150f));
        pos.Add(new Vector3(117.8414f, -158.0359f, -150f));
        pos.Add(new Vector3(340.4597f, -181.5547f, -150f));
        int lv = m_Model.GetItemData().GetSlotLv(TableItems.T_19001.ToString());
        TableStruct info = JsonParse.Instance.GetItemInfo(TableItems.T_19001, lv);
        for (int i = 0; i < info.Slot; i++)
        {
            GameObject table = (GameObject)MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), TableItems.T_19001 + "_" + (i + 1));
            GameObject table_obj = Instantiate(table) as GameObject;
            MyAssetBundle.ChangeShader(table_obj);
            Tables comp = table_obj.AddComponent<Tables>();
            comp.InitTables(TableItems.T_19001, pos[i], new Vector3(1.0f, 1.0f, 1.0f));
            m_BarbecueTable.Add(comp);
        }
    }

    /// <summary>
    /// Miso-side slots are empty GameObjects carrying only a Tables component of type T_0000, at up
    /// to three fixed positions.
    /// </summary>
    private void CreateMisoTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(-754.7998f, -391.7638f, -120f));
        pos.Add(new Vector3(-830.9603f, -474.4525f, -130f));
        pos.Add(new Vector3(-874.4808f, -406.9959f, -125f));

        for (int i = 0; i < slot; i++)
        {
            GameObject table = new GameObject();
            Tables comp = table.AddComponent<Tables>();
            comp.InitTables(TableItems.T_0000, pos[i], new Vector3(1.0f, 1.0f, 1.0f));
            m_MisoTable.Add(comp);
        }
    }

    /// <summary>
    /// Same as the miso slots, mirrored to the egg steamer's side of the screen.
    /// </summary>
    private void CreateEggTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();
        pos.Add(new Vector3(773.5516f, -388.287f, -120f));
        pos.Add(new Vector3(849.0763f, -453.4003f, -130f));
        pos.Add(new Vector3(872.639f, -375.4019f, -125f));

        for (int i = 0; i < slot; i++)
        {
            GameObject table = new GameObject();
            Tables comp = table.AddComponent<Tables>();
            comp.InitTables(TableItems.T_0000, pos[i], new Vector3(1.0f, 1.0f, 1.0f));
            m_EggTable.Add(comp);
        }
    }

    /// <summary>
    /// Frees the slot a bowl occupied, found by its table type and id.
    /// </summary>
    public void SetEmptyTable(Bowl bowl)
    {
        switch (bowl.m_TableType)
        {
            case TABLE_TYPE.FIRST:
                m_BarbecueTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.SECOND:
                m_MisoTable[bowl.m_TableID].Empty = true;
                break;
            case TABLE_TYPE.THIRD:
                m_EggTable[bowl.m_TableID].Empty = true;
                break;
        }
    }

    /// <summary>
    /// Claims and returns the first free slot of the given type. For example, flags [taken, free,
    /// free] return 1 and mark it taken. When all are taken it returns -1.
    /// </summary>
    public int GetEmptyTableIndex(TABLE_TYPE type)
    {
        List<Tables> list = null;
        switch (type)
        {
            case TABLE_TYPE.FIRST: list = m_BarbecueTable; break;
            case TABLE_TYPE.SECOND: list = m_MisoTable; break;
            case TABLE_TYPE.THIRD: list = m_EggTable; break;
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
    /// The bowl is placed one unit lower in z than its table; for example, -150 becomes -151. Types
    /// not in the switch start from Vector3.zero.
    /// </summary>
    public Vector3 GetTablePos(TABLE_TYPE type, int idx)
    {
        Vector3 table_pos = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST: table_pos = m_BarbecueTable[idx].GetObjPos(); break;
            case TABLE_TYPE.SECOND: table_pos = m_MisoTable[idx].GetObjPos(); break;
            case TABLE_TYPE.THIRD: table_pos = m_EggTable[idx].GetObjPos(); break;
        }
        table_pos.z--;
        return table_pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 table_pos = Vector3.zero;
        switch (type)
        {
            case TABLE_TYPE.FIRST: table_pos = m_BarbecueTable[idx].GetObjScale(); break;
            case TABLE_TYPE.SECOND: table_pos = m_MisoTable[idx].GetObjScale(); break;
            case TABLE_TYPE.THIRD: table_pos = m_EggTable[idx].GetObjScale(); break;
        }
        return table_pos;
    }

    /// <summary>
    /// The tilt depends only on the slot index, not the table type: slot 0 gets 10°, 1 gets 3°, 2
    /// gets -3°, 3 gets -10°, and any other index stays upright.
    /// </summary>
    public Quaternion GetTableRotation(int idx)
    {
        Quaternion rotation = Quaternion.Euler(0f, 0f, 0f);
        switch (idx)
        {
            case 1: rotation = Quaternion.Euler(0f, 0f, 3f);    break;
            case 2: rotation = Quaternion.Euler(0f, 0f, -3f);   break;
            case 0: rotation = Quaternion.Euler(0f, 0f, 10f);   break;
            case 3: rotation = Quaternion.Euler(0f, 0f, -10f);  break;
        }
        return rotation;
    }
}
