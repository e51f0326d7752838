/*
 * Runs the taco station through a singleton that is found in the scene or created on first access.
 * It builds one gas stove and one TacoPan per machine slot from the M_8001 item data and covers
 * the unused stove spots. When a pan is deleted, a new pan takes its slot. The slot index links
 * the parallel position and scale arrays, the stove list and each pan's m_SlotID. Collision checks
 * use GameManager's current collision and selected objects, and a successful pan collision deletes
 * the selected object with "success".
 */
using UnityEngine;
using System.Collections.Generic;

public class TacoPanManager : MonoBehaviour
{   
    private static TacoPanManager _instance = null;
    public static TacoPanManager Instance
    {
        get{
            // Uses a manager already in the scene if one exists; otherwise a new GameObject is
            // made to hold it.
            if( _instance == null ){
                _instance = FindObjectOfType(typeof(TacoPanManager)) as TacoPanManager;
                if( _instance == null ){
                    GameObject singleton = new GameObject("TacoPanManager");
                    _instance = singleton.AddComponent(typeof(TacoPanManager)) as TacoPanManager;
                }            
            }                        
            return _instance;
        }
    }                                                         

    /// <summary>
    /// Upper bound on slots; the three arrays below have this many entries, so SlotCount must not
    /// exceed it.
    /// </summary>
    private const int MAX_TACO_PAN = 6;
    public  List<TacoGasStove>  m_TacoStoveList = new List<TacoGasStove>();
    public  List<TacoPan>       m_TacoPanList = new List<TacoPan>();

    Vector3[] m_StovePos = new Vector3[MAX_TACO_PAN]{new Vector3(  76.0f, -162.2f,-150.0f),
                                                    new Vector3( 200.1f, -166.8f,-150.0f),
                                                    new Vector3(  66.0f, - 62.0f,-145.0f),
                                                    new Vector3( 178.0f, - 65.0f,-145.0f),
                                                    new Vector3(  60.1f,   21.7f,-140.0f),
                                                    new Vector3( 160.0f,   20.0f,-140.0f)};

    Vector3[] m_TacoPanPos = new Vector3[MAX_TACO_PAN]{new Vector3(  93.1f, -172.5f, -150.0f),
                                                    new Vector3( 226.9f, -178.3f, -150.0f),
                                                    new Vector3(  84.0f, -77.2f, -145.0f),
                                                    new Vector3( 208.1f, -81.4f, -145.0f),
                                                    new Vector3(  71.0f, 10.8f, -140.0f),
                                                    new Vector3( 189.7f, 4.9f, -140.0f)};
    
    /// <summary>
    /// Scale per slot, shared by stoves and pans: each pair of slots is 0.1 smaller, from 1.0 for
    /// slots 0 and 1 down to 0.8 for slots 4 and 5.
    /// </summary>
    Vector3[] m_Scale = new Vector3[MAX_TACO_PAN]{new Vector3( 1.0f, 1.0f, 1.0f),
                                                new Vector3( 1.0f, 1.0f, 1.0f),
                                                new Vector3( 0.9f, 0.9f, 1.0f),
                                                new Vector3( 0.9f, 0.9f, 1.0f),
                                                new Vector3( 0.8f, 0.8f, 1.0f),
                                                new Vector3( 0.8f, 0.8f, 1.0f)};
    
    void OnDestroy()
    {
        // Clearing the static field makes the next Instance access search or create again rather
        // than return a destroyed object.
        _instance = null;
    }
    
    public void PauseSound()
    {
    }
    
    public void ResumeSound()
    {
    }


    //초기화
    public void InitTacoPanManager()
    {
        int lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_8001.ToString());
        int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_8001.ToString());
        // Levels come from the saved item data, and the machine definition for that level pair
        // sets the slot count.
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_8001, lv, slot_lv);
        
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "TacoPan_"+lv);
        
        CreateGasStove(machine.SlotCount);
        CreateGasStoveCover(machine.SlotCount);
        
        for(int i = 0; i < machine.SlotCount; ++i)
        {
            CreateTacoPan(i, machine, prefab);
        }
    }
    
    private void CreateGasStove(int cnt)
    {
        GameObject src = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MexicanRange");
        for(int i = 0 ; i < cnt; ++i)
        {
            GameObject obj = (GameObject)Instantiate(src);
            TacoGasStove stove = obj.AddComponent<TacoGasStove>();
            stove.InitTacoGasStove(m_StovePos[i], m_Scale[i]);
            m_TacoStoveList.Add(stove);
        }
    }
    
    private void CreateGasStoveCover(int cnt)
    {
        for(int i = 0; i < MAX_TACO_PAN; ++i)
        {
            // Covers go only on unused spots: with 4 slots, i values 4 and 5 load RangeSlot_5 and
            // RangeSlot_6, because the prefab names are one-based.
            if(i < cnt)
                continue;
            
            GameObject src = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RangeSlot_"+(i+1));
            GameObject obj = (GameObject)Instantiate(src);
            Vector3 pos = obj.transform.localPosition;
            // The prefab's own position is moved one unit along z before being applied.
            pos.z++;
            obj.transform.position = pos;
        }
    }
    
    private void CreateTacoPan(int idx, MachineStruct machine, GameObject prefab)
    {
        GameObject taco = (GameObject)Instantiate(prefab);
        // Each pan gets its own MachineInfo, so pans do not share production state.
        MachineInfo info = new MachineInfo(machine);
        
        TacoPan pan = taco.AddComponent<TacoPan>();
        pan.InitTacoPan(info, idx, m_TacoPanPos[idx], m_Scale[idx]);
        
        m_TacoPanList.Add(pan);
    }
    
    public void DeleteTacoPan(TacoPan pan)
    {
        // The stove is found by the pan's slot id, not its list position: replacement pans are
        // appended to the end of m_TacoPanList, so list order drifts away from slot order.
        m_TacoStoveList[pan.m_SlotID].SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION.OFF);
        int id = pan.m_SlotID;
        m_TacoPanList.Remove(pan);
        // The replacement takes the same slot id, so its position and scale match the removed pan.
        NewTacoPan(id);
    }
    
    private void NewTacoPan(int id)
    {
        ModelManager model = ModelManager.Instance;

        // Levels are read again here, so a replacement uses whatever levels the item data holds
        // now rather than those read in InitTacoPanManager.
        int lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_8001.ToString());
        int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_8001.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_8001, lv, slot_lv);
        
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "TacoPan_"+lv);
        CreateTacoPan(id, machine, prefab);
    }
    
    //충돌 체크
    public void CheckCollisionTacoPan()
    {
        for(int i = 0; i < m_TacoPanList.Count; ++i)
        {
            // Only the pan that is GameManager's current collision object is tested, and the loop
            // stops there whether or not Collision accepts the selected object.
            if((m_TacoPanList[i]).gameObject == GameManager.Instance.m_CollisionObj)
            {
                //선택오브젝트 넘겨주어서 체크
                if(m_TacoPanList[i].Collision( GameManager.Instance.m_SelectObj ))
                {
                    GameManager.Instance.DeleteSelectObj("success");
                }
                break;
            }  
        }
    }
}
