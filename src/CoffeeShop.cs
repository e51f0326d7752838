/*
 * Runs the coffee shop play scene. InitCoffeeShop builds it in order: hall and sauce buttons,
 * interior sprites, the machines the area and stage enable, preset sauces, main tables and
 * optional appetizer bowls, then background music. When m_bDown is set, Update picks up a bowl or
 * stuff object, spawns from a UI button, clicks a machine, or falls back to the nearest bowl. When
 * m_bUp is set, it tests the held object against customers, bowls, steam units, toast ovens and
 * trash, then releases it. Table slots carry an Empty flag that GetEmptyTableIndex claims and
 * SetEmptyTable frees, using the table type and index each bowl stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoffeeShop : GameManager
{
    /// <summary>
    /// Set only when LoadMachine finds M_1001 enabled for the area and stage; the pause and sound
    /// methods null-check it before use.
    /// </summary>
    Espresso m_EspressoMachine;
    /// <summary>
    /// Stays null when M_1004 is disabled, which is why Update checks it before comparing the hit
    /// object.
    /// </summary>
    Mixer m_MixerMachine;
    /// <summary>
    /// Handle to the looping background track; ResumeSound starts a new one if this is missing.
    /// </summary>
    Sound m_CoffeeBgm;

    /// <summary>
    /// Two fixed appetizer spots; the key 0 or 1 in m_AppetizerDic indexes this array.
    /// </summary>
    Vector3[] m_AppetizerPos = new Vector3[]
    {
        new Vector3(250.0f, -335.0f, -105.0f),
        new Vector3(262.0f, -382.0f, -150.0f)
    };

    /// <summary>
    /// Holds every live bowl, both table bowls and appetizer bowls; drop checks and nearest-object
    /// picking search this list.
    /// </summary>
    List<Bowl> m_BowlList = new List<Bowl>();
    /// <summary>
    /// Main counter slots, indexed by a bowl's m_TableID when its type is TABLE_TYPE.FIRST.
    /// </summary>
    List<Tables> m_MainTable = new List<Tables>();
    /// <summary>
    /// Slots in front of the mixer, built only by CreateMixerTable and indexed by m_TableID for
    /// non-FIRST bowls.
    /// </summary>
    List<Tables> m_SubTable = new List<Tables>();
    List<Steam> m_SteamList = new List<Steam>();
    List<ToastOven> m_ToastOvenList = new List<ToastOven>();
    /// <summary>
    /// Maps an appetizer slot key to its bowl object; AddAppetizer keeps the count at two or fewer.
    /// </summary>
    Dictionary<int, GameObject> m_AppetizerDic = new Dictionary<int, GameObject>();

    void Start()
    {
        // Scene content is not built here; InitCoffeeShop creates it.
        Extern.UIRootChange_WebGl();
        PopupUIManager.Instance.Clear();
    }

    void Update()
    {
        // These early returns also skip UpdateReduceMasterScore at the bottom, so the score only
        // drains while a game is running and unpaused.
        if (m_bGameOver || m_bTimeOver)
            return;

        if (m_bPlayGame == false || m_bPause)
            return;

        CheckTouch();

        if (m_bDown)
        {
            // A new grab starts only when nothing is held.
            if (m_SelectObj == null)
            {
                // A raycast with a zero direction only tests colliders under the pointer's world
                // point.
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

                if (hit.collider != null)
                {
                    // CollisionObject returns true when it took hold of something; machine clicks
                    // are only checked when the hit was not picked up.
                    if (CollisionObject(hit.collider.gameObject) == false)
                    {
                        if (hit.collider.gameObject == m_EspressoMachine.gameObject)
                        {
                            m_EspressoMachine.ClickEspressoMachine();
                        }

                        if (m_MixerMachine != null)
                        {
                            if (hit.collider.gameObject == m_MixerMachine.gameObject)
                            {
                                m_MixerMachine.ClickMixerMachine();
                            }
                        }
                    }
                }
                else
                {
                    // Pressing on empty space falls back to searching the bowl list for a nearby
                    // bowl.
                    FindNearObject(m_BowlList, string.Empty);
                }
            }
        }       

        if (m_bUp)
        {
            if (m_SelectObj)
            {
                //TUTORIAL
                if (m_CollisionObj)
                {
                    // When the tutorial rejects this release target, the held object is dropped
                    // with no collision checks, and the early return also skips this frame's score
                    // update.
                    if (TutorialManager.Instance.IsButtonUp(m_CollisionObj.name, false) == false)
                    {
                        RemoveSelectObj();
                        return;
                    }
                }               
                // 손님 접시 위치에 이동을 했는지 체크
                CustomerManager.Instance.CheckCollisionCustomer();

                // 개인 접시 위치에 이동 했는지 체크
                StuffItems stuff_item = CheckCollisionBowl(m_BowlList);
                // StuffItems.None means no bowl took the item, so no drop sound plays.
                if (stuff_item != StuffItems.None)
                {
                    // A bowl that accepted the item returns its stuff id, which picks the drop
                    // sound.
                    CollisonBowlSound(stuff_item);
                }

                // 스팀기계 콜리전 확인
                CheckCollisionSteam();
                
                // 토스터 콜리전 체크
                CheckCollisionToastOven();

                // 쓰레기통 콜리전 체크
                CheckCollisionTrash();

                // 선택한 객체 처리
                RemoveSelectObj();
            }
        }
        else
        {
            // Runs on every frame that is not a release, including the press frame itself.
            MoveSelectObj();   
        }
        UpdateReduceMasterScore();
    }

    void CollisonBowlSound(StuffItems stuff_item)
    {
        // S_1008 plays nothing. Every item other than S_1006 and S_1007 falls to the liquid drop
        // sound.
        switch (stuff_item)
        {
        case StuffItems.S_1006:
            Sound.Play(SND.ICE_DROP_SND, false, false);
            break;
        case StuffItems.S_1007:
            Sound.Play(SND.WHIPPING_SND, false, false);
            break;
        case StuffItems.S_1008:
            break;
        default:
            Sound.Play(SND.LIQUID_DROP_SND, false, false);
            break;
        }
    }

    /// <summary>
    /// Only the espresso machine and steam units are paused here; toast ovens and the mixer are not
    /// touched.
    /// </summary>
    public void PauseGame()
    {
        if(m_EspressoMachine)
        {
            m_EspressoMachine.Pause();
        }

        for(int i = 0; i < m_SteamList.Count; i++)
        {
            m_SteamList[i].Pause();
        }
    }

    public void ResumeGame()
    {
        if (m_EspressoMachine)
        {
            m_EspressoMachine.Resume();
        }

        for (int i = 0; i < m_SteamList.Count; i++)
        {
            m_SteamList[i].Resume();
        }
    }

    /// <summary>
    /// BGM affects only m_CoffeeBgm. Any other type pauses the machine sounds of the espresso
    /// machine, the mixer and every steam unit.
    /// </summary>
    public void PauseSound(SOUND_TYPE type)
    {
        if(type == SOUND_TYPE.BGM)
        {
            if (m_CoffeeBgm)
            {
                m_CoffeeBgm.Pause();
            }
        }
        else
        {
            if (m_EspressoMachine)
            {
                m_EspressoMachine.PauseSound();
            }

            if(m_MixerMachine)
            {
                m_MixerMachine.PauseSound();
            }

            for (int i = 0; i < m_SteamList.Count; i++)
            {
                m_SteamList[i].PauseSound();
            }
        }
    }

    public void ResumeSound(SOUND_TYPE type)
    {
        if (type == SOUND_TYPE.BGM)
        {
            if (m_CoffeeBgm)
            {
                m_CoffeeBgm.Resume();
            }
            else
            {
                // With no track handle, a fresh looping BGM starts instead of a resume.
                m_CoffeeBgm = Sound.Play(SND.COFFEE_BGM_SND, true, false);
            }
        }
        else
        {
            if (m_EspressoMachine)
            {
                m_EspressoMachine.ResumeSound();
            }

            if (m_MixerMachine)
            {
                m_MixerMachine.ResumeSound();
            }


            for (int i = 0; i < m_SteamList.Count; i++)
            {
                m_SteamList[i].ResumeSound();
            }
        }
    }

    public void InitCoffeeShop()
    {
        // LoadOpen and InitGame run before any asset loads. CreateMainTable must finish before
        // CreateBowl is used, because GetEmptyTableIndex scans m_MainTable.
        LoadOpen();
        InitGame();
        AreaItems area = GameExtern.Instance.AreaItem;
        LoadHallBg(area);
        LoadInterior(area);
        LoadMachine(area);
        LoadSauce(area);
        CreateMainTable();
        CreateAppetizer();
        
        m_CoffeeBgm = Sound.Play(SND.COFFEE_BGM_SND, true, false);
        // OpenAnimation is called by name one second after setup.
        Invoke("OpenAnimation", 1.0f);
    }

    void CreateAppetizer()
    {
        // Either of the two item ids being in use gives both appetizer bowls, filling keys 0 and
        // 1.
        if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0008) ||
            GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0008) )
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

    public void SetAddAppetizerPos()
    {
        // Picks the first free appetizer key as the flight target. With key 0 taken and key 1
        // free, the target is m_AppetizerPos[1]. If both keys are taken, idx stays 0.
        int idx = 0;
        for (int i = 0; i < 2; i++)
        {
            if (m_AppetizerDic.ContainsKey(i) == false)
            {
                idx = i;
                break;
            }
        }

        ThemeManager.Instance.SetBezierEndPos(m_AppetizerPos[idx]);
    }

    public void AddAppetizer()
    {
        // The cap of two matches the two spots. Example: key 1 is present and key 0 was removed,
        // so idx is 0 and the bowl is placed at (250, -335, -105).
        if (m_AppetizerDic.Count < 2)
        {
            GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
            GameObject obj = GameObject.Instantiate(origin) as GameObject;
            MyAssetBundle.ChangeShader(obj);

            int idx = 0;
            for (int i = 0; i < 2; i++)
            {
                if (m_AppetizerDic.ContainsKey(i) == false)
                {
                    idx = i;
                    break;
                }
            }

            Bowl bowl = obj.AddComponent<Bowl>();
            bowl.InitBowl(m_AppetizerPos[idx], new Vector3(1.0f, 1.0f, 1.0f));
            // Appetizer bowls go into the shared bowl list but claim no table slot.
            AddBowlList(bowl);
            m_AppetizerDic.Add(idx, obj);
        }
    }

    void LoadHallBg(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        GameObject origin = null;

        CollaboEvent collabo = JsonParse.Instance.GetCollaboEvent(area);

        // A non-null, active collaboration event loads the prefab named by its CollaboName
        // prefixed to "CoffeeShopHall". A missing or inactive event loads the plain hall.
        if (collabo == null)
        {
            origin = MyAssetBundle.LoadPrefab(area.ToString(), "CoffeeShopHall");
        }
        else
        {
            if (collabo.IsActive)
            {
                string asset = string.Format("{0}CoffeeShopHall", collabo.CollaboName);
                origin = MyAssetBundle.LoadPrefab(area.ToString(), asset);
            }
            else
            {
                origin = MyAssetBundle.LoadPrefab(area.ToString(), "CoffeeShopHall");
            }
        }

        GameObject obj = GameObject.Instantiate(origin) as GameObject;
        MyAssetBundle.ChangeShader(obj);

        // The trash and the six sauce buttons are created with the hall, so they exist before any
        // machine loads.
        CreateTrash();

        LoadSauceUI(area, stage, BowlItems.B_1001, false);
        LoadSauceUI(area, stage, BowlItems.B_1002, false);
        LoadSauceUI(area, stage, BowlItems.B_1003, false);
        LoadSauceUI(area, stage, StuffItems.S_1006, false);
        LoadSauceUI(area, stage, StuffItems.S_1009, false);
        LoadSauceUI(area, stage, StuffItems.S_1012, false);
    }

    void LoadInterior(AreaItems area)
    {
        GameObject origin = MyAssetBundle.LoadPrefab(area.ToString(), "CoffeeShopInterior");
        GameObject obj = GameObject.Instantiate(origin) as GameObject;
        MyAssetBundle.ChangeShader(obj);
        tk2dSprite[] interiors = obj.GetComponentsInChildren<tk2dSprite>();

        // Each interior item takes its level from a different getter: playtime, waittime or bonus.
        Dictionary<string, int> itemLv = new Dictionary<string, int>();
        itemLv.Add(InteriorItems.I_1001.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_1001.ToString()));
        itemLv.Add(InteriorItems.I_1002.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_1002.ToString()));
        itemLv.Add(InteriorItems.I_1003.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_1003.ToString()));
        itemLv.Add(InteriorItems.I_1004.ToString(), m_Model.GetItemData().GetPlaytimeLv(InteriorItems.I_1004.ToString()));
        itemLv.Add(InteriorItems.I_1005.ToString(), m_Model.GetItemData().GetWaittimeLv(InteriorItems.I_1005.ToString()));
        itemLv.Add(InteriorItems.I_1006.ToString(), m_Model.GetItemData().GetBonusLv(InteriorItems.I_1006.ToString()));

        // Only children with these six names are changed, each set to "<item>_<level>". For
        // example, I_1001 at level 2 makes Light use sprite "I_1001_2".
        foreach (tk2dSprite interior in interiors)
        {            
            if (interior.name.Equals("Light"))
            {
                interior.SetSprite(InteriorItems.I_1001.ToString() + "_" + itemLv[InteriorItems.I_1001.ToString()]);
            }
            if (interior.name.Equals("Table"))
            {
                interior.SetSprite(InteriorItems.I_1002.ToString() + "_" + itemLv[InteriorItems.I_1002.ToString()]);
            }
            if (interior.name.Equals("CoffeeBox"))
            {
                interior.SetSprite(InteriorItems.I_1003.ToString() + "_" + itemLv[InteriorItems.I_1003.ToString()]);
            }
            if (interior.name.Equals("Clock"))
            {
                interior.SetSprite(InteriorItems.I_1004.ToString() + "_" + itemLv[InteriorItems.I_1004.ToString()]);
            }
            if (interior.name.Equals("Speaker"))
            {
                interior.SetSprite(InteriorItems.I_1005.ToString() + "_" + itemLv[InteriorItems.I_1005.ToString()]);
            }
            if (interior.name.Equals("SideBar"))
            {
                interior.SetSprite(InteriorItems.I_1006.ToString() + "_" + itemLv[InteriorItems.I_1006.ToString()]);
            }
        }        
    }

    void LoadMachine(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        // A machine is created only if the area and stage enable it. Otherwise its field stays
        // null or its list stays empty, and the loops over it simply do nothing.
        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_1001))
        {
            CreateEspressoMerchine();
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_1002))
        {
            CreateSteam();
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_1003))
        {
            CreateToastOven();
        }

        if(JsonParse.Instance.IsEnableItem(area, stage, MachineItems.M_1004))
        {
            CreateMixer();
        }
    }

    void LoadSauce(AreaItems area)
    {
        int stage = GameExtern.Instance.GetStage();
        
        // These preset sauces are placed at start, separate from the sauces spawned by UI buttons.
        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_1003))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1003));
        }

        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_1004))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1004));
        }

        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_1007))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1007));
        }

        if (JsonParse.Instance.IsEnableItem(area, stage, StuffItems.S_1008))
        {
            CreateSauce(GameExtern.InputSutff(StuffItems.S_1008));
        }
    }

    void CreateEspressoMerchine()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1001.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1001.ToString());
        // The machine info combines the operation and slot levels, and its OperationLv chooses the
        // prefab suffix.
        MachineStruct item = JsonParse.Instance.GetItemInfo(MachineItems.M_1001, operationLv, slotLv);

        GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CoffeeMerchine_" + item.OperationLv);
        GameObject obj = GameObject.Instantiate(origin) as GameObject;
        m_EspressoMachine = obj.AddComponent<Espresso>();
        m_EspressoMachine.InitEspresso(m_Model);
    }
    
    void CreateToastOven()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1003.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1003.ToString());
        MachineStruct item = JsonParse.Instance.GetItemInfo(MachineItems.M_1003, operationLv, slotLv);

        // One oven per slot, each with its own MachineInfo and slot index. The prefab is the same
        // for all slots.
        for (int i = 0; i < item.SlotCount; i++)
        {
            MachineInfo machineInfo = new MachineInfo(item);
            GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ToastOven_" + item.OperationLv);
            GameObject obj = GameObject.Instantiate(origin) as GameObject;
            ToastOven toastOven = obj.AddComponent<ToastOven>();
            toastOven.InitToastOven(machineInfo, i);
            m_ToastOvenList.Add(toastOven);
        }
    }

    void CreateMixer()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1004.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1004.ToString());
        MachineStruct item = JsonParse.Instance.GetItemInfo(MachineItems.M_1004, operationLv, slotLv);
        MachineInfo machineInfo = new MachineInfo(item);

        GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Mixer_" + item.OperationLv);
        GameObject obj = GameObject.Instantiate(origin) as GameObject;
        m_MixerMachine = obj.AddComponent<Mixer>();
        m_MixerMachine.InitMixer(machineInfo);
        // The mixer's slot count also decides how many sub tables exist, from 1 to 3 laid out in
        // CreateMixerTable.
        CreateMixerTable(item.SlotCount);
    }

    void CreateSteam()
    {
        int operationLv = m_Model.GetItemData().GetOperationLv(MachineItems.M_1002.ToString());
        int slotLv = m_Model.GetItemData().GetSlotLv(MachineItems.M_1002.ToString());
        MachineStruct item = JsonParse.Instance.GetItemInfo(MachineItems.M_1002, operationLv, slotLv);

        for (int i = 0; i < item.SlotCount; i++)
        {
            // Here the prefab is chosen by slot index rather than operation level, so slot 2 loads
            // "Steam_2".
            GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Steam_" + i);
            GameObject obj = GameObject.Instantiate(origin) as GameObject;
            Steam steam = obj.AddComponent<Steam>();
            MachineInfo machineInfo = new MachineInfo(item);
            steam.InitSteam(machineInfo, i);
            m_SteamList.Add(steam);
        }
    }

    bool CollisionObject(GameObject obj)
    {
        // Objects with no "UI_" in the name are picked up directly if they are bowls (B_) or stuff
        // (S_). Names with "UI_" are spawn buttons.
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
            string name = obj.name.Replace("UI_", string.Empty);
            // The tutorial can veto a button. Returning false then lets Update test the machines
            // instead.
            if(TutorialManager.Instance.IsButtonDown(obj.name) == false)
            {
                return false;
            }
            if (name.Contains("B_"))
            {
                // A bowl button places a bowl on a main table without selecting it, so the method
                // still returns false and nothing is held.
                CreateBowl(name, TABLE_TYPE.FIRST);
            }

            if (name.Contains("S_"))
            {
                // The name without "UI_" must parse as a StuffItems member. The sauce is placed at
                // the pointer and selected at once, so the drag starts on the same press.
                StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
                GameObject sauce = CreateSauce(GameExtern.InputSutff(item));
                sauce.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                SelectObject(sauce);
                return true;
            }
        }
        return false;
    }

    void CheckCollisionToastOven()
    {
        // m_CollisionObj is the object under the drop. Only the matching oven is asked, and the
        // loop ends at the first match.
        for (int i = 0; i < m_ToastOvenList.Count; i++)
        {
            if (m_ToastOvenList[i].gameObject == m_CollisionObj)
            {
                if (m_ToastOvenList[i].Collision(m_SelectObj.name))
                {
                    // The oven accepted the item, so the held object is deleted here, before
                    // Update calls RemoveSelectObj.
                    DeleteSelectObj("success");
                }
                break;
            }
        }
    }

    void CheckCollisionSteam()
    {
        for (int i = 0; i < m_SteamList.Count; i++)
        {
            if (m_SteamList[i].gameObject == m_CollisionObj)
            {
                // Unlike the toast oven case, acceptance here does not delete the held object.
                if (m_SteamList[i].Collision(m_SelectObj.name))
                {
                }
                break;
            }
        }
    }

    public void CreateBowl(string id, TABLE_TYPE type)
    {
        // The slot is claimed before loading. When every slot is full, the method returns without
        // creating anything or playing a sound.
        int idx = -1;
        idx = GetEmptyTableIndex(type);
        if (idx == -1)
        {
            return;
        }

        GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
        GameObject obj = GameObject.Instantiate(origin) as GameObject;
        MyAssetBundle.ChangeShader(obj);

        Bowl bowl = obj.AddComponent<Bowl>();
        ShakeBowl shake = obj.AddComponent<ShakeBowl>();
        // The bowl stores its table type and index, which SetEmptyTable later uses to free the
        // slot.
        bowl.InitBowl(id, type, idx, GetTablePos(type, idx), GetTableScale(type, idx));

        m_BowlList.Add(bowl);
        Sound.Play(SND.CUP_SET_SND, false, false);
    }

    public void AddBowlList(Bowl bowl)
    {
        m_BowlList.Add(bowl);
    }

    public void DeleteBowl(Bowl bowl)
    {
        // Appetizer bowls are found by object name, and their key is removed so AddAppetizer can
        // reuse that spot. The table slot is not released here.
        if (bowl.gameObject.name.Equals("B_ITEM"))
        {
            int key = 0;
            foreach(KeyValuePair<int, GameObject> pair in m_AppetizerDic)
            {
                if( pair.Value == bowl.gameObject)
                {
                    key = pair.Key;
                    break;
                }
            }
            m_AppetizerDic.Remove(key);
        }
        Destroy(bowl.gameObject);
        m_BowlList.Remove(bowl);
    }

    public void CreateMainTable()
    {
        // Front row is first: slots 0 and 1 use full scale, while slots 2 and 3 sit higher and use
        // 0.9 scale.
        Vector3[] pos = new Vector3[] {
            new Vector3(-60.0f, -230.0f, -160.0f),
            new Vector3(60.0f, -230.0f, -160.0f),
            new Vector3(-50.0f, -100.0f, -155.0f),
            new Vector3(50.0f, -100.0f, -155.0f) 
        };

        int slotLv = m_Model.GetItemData().GetSlotLv(TableItems.T_1001.ToString());
        // The number of slots comes from the T_1001 slot level.
        TableStruct item = JsonParse.Instance.GetItemInfo(TableItems.T_1001, slotLv);

        for (int i = 0; i < item.Slot; i++)
        {
            GameObject origin = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_1001");
            GameObject obj = GameObject.Instantiate(origin) as GameObject;
            MyAssetBundle.ChangeShader(obj);
            Tables table = obj.AddComponent<Tables>();
            if (i < 2)
            {
                table.InitTables(TableItems.T_1001, pos[i], new Vector3(1.0f, 1.0f, 1f));
            }
            else
            {
                table.InitTables(TableItems.T_1001, pos[i], new Vector3(0.9f, 0.9f, 1f));
            }
            m_MainTable.Add(table);
        }
    }

    void CreateMixerTable(int slot)
    {
        List<Vector3> pos = new List<Vector3>();

        // Fixed layouts for one, two or three mixer slots.
        switch (slot)
        {
        case 1:
            pos.Add(new Vector3(413.0f, -250.0f, -160.0f));
            break;
        case 2:
            pos.Add(new Vector3(365.0f, -250.0f, -160.0f));
            pos.Add(new Vector3(458.0f, -250.0f, -160.0f));
            break;
        case 3:
            pos.Add(new Vector3(372.0f, -265.0f, -160.0f));
            pos.Add(new Vector3(454.0f, -265.0f, -160.0f));
            pos.Add(new Vector3(410.0f, -226.0f, -155.0f));
            break;
        default:
            break;
        }

        for (int i = 0; i < slot; i++)
        {
            // Sub tables are bare GameObjects with no prefab, used only for positions, scales and
            // Empty flags.
            GameObject obj = new GameObject();
            Tables table = obj.AddComponent<Tables>();
            table.InitTables(TableItems.T_0000, pos[i], new Vector3(1.0f, 1.0f, 1f));
            m_SubTable.Add(table);
        }
    }

    public void SetEmptyTable(Bowl bowl)
    {
        // Uses the type and index the bowl got from CreateBowl.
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
        List<Tables> list = null;
        if (type == TABLE_TYPE.FIRST)
        {
            list = m_MainTable;
        }
        else
        {
            list = m_SubTable;
        }

        // The first empty slot is marked taken before it is returned, so two calls in a row give
        // different slots. Returns -1 when none is empty or the list is empty.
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
        Vector3 pos;
        if (type == TABLE_TYPE.FIRST)
        {
            pos = m_MainTable[idx].GetObjPos();
        }
        else
        {
            pos = m_SubTable[idx].GetObjPos();
        }
        // Moving one unit closer on z draws the bowl in front of its table; a table at z -160
        // gives -161.
        pos.z -= 1;
        return pos;
    }

    public Vector3 GetTableScale(TABLE_TYPE type, int idx)
    {
        Vector3 pos;
        // Same lookup as GetTablePos with no adjustment, so bowls on the back main slots get the
        // 0.9 scale.
        if (type == TABLE_TYPE.FIRST)
        {
            pos = m_MainTable[idx].GetObjScale();
        }
        else
        {
            pos = m_SubTable[idx].GetObjScale();
        }
        return pos;
    }
}
