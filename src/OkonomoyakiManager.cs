/*
 * Builds the Okonomoyaki machine for item M_21001 and its slots, then passes drop collisions and
 * sound pause or resume on to those slots. InitOkonomoyakiManager must run first: it reads the
 * operation and slot levels, loads and places the machine prefab, and turns each tk2dSprite child
 * into an OkonomoyakiSlot kept in m_SlotList. CheckCollisionSlot then matches GameManager's
 * current collision object against that list. When that slot accepts the held item, it tells
 * GameManager to delete the item with "success".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

// 오코노미야키
public class OkonomoyakiManager : MonoBehaviour {

    GameObject              m_MachineObj = null;
    SkeletonAnimation       m_Ani;
    /// <summary>
    /// Local positions for the slots, one entry per sprite child in sorted-name order, so child i
    /// takes m_SlotPos[i].
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[]
    {        
        new Vector3( -40.14603f, 135.4149f, -3f ),
        new Vector3( 108.7455f, 134.3299f, -4f ),
        new Vector3( 23.03641f, 227.5173f, -1f ),
        new Vector3( 150.348f, 227.5f, -2f )
    };

    public  List<OkonomoyakiSlot> m_SlotList = new List<OkonomoyakiSlot>();
    static OkonomoyakiManager _instance = null;
    /// <summary>
    /// Lazily resolves the single instance: an existing scene component is reused, otherwise a new
    /// GameObject carrying this component is created.
    /// </summary>
    public static OkonomoyakiManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(OkonomoyakiManager)) as OkonomoyakiManager;
                if (_instance == null)
                {
                    var newObj = new GameObject("OkonomoyakiManager");
                    _instance = newObj.AddComponent(typeof(OkonomoyakiManager)) as OkonomoyakiManager;
                }
            }
            return _instance;
        }
    }
    public void InitOkonomoyakiManager()
    {
        // 초기 설정
        int operationLv = ModelManager.Instance.GetItemData().GetOperationLv( MachineItems.M_21001.ToString() );
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv( MachineItems.M_21001.ToString() );
        // The returned info's OperationLv picks the machine skin, and its SlotCount decides how
        // many slots are usable.
        MachineStruct info = JsonParse.Instance.GetItemInfo( MachineItems.M_21001, operationLv, slotLv );
        CreateMachine( info.OperationLv );
        CreateSlot( info );        
    }

    void CreateMachine(int lv)
    {
        // 머신 생성
        var from = GameExtern.Instance.GetAreaString();
        m_MachineObj = MyAssetBundle.LoadPrefab(from, MachineItems.M_21001 + "_Machine");
        m_MachineObj = Instantiate(m_MachineObj) as GameObject;
        m_MachineObj.transform.position = new Vector3(-385f, -365f, -130f);
        MyAssetBundle.ChangeShader(m_MachineObj);
        m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
        // The machine idles on a looping "1_play" track; the operation level chooses the Spine
        // skin by its number as text, e.g. level 2 uses skin "2".
        m_Ani.state.SetAnimation( 0, "1_play", true );
        m_Ani.skeleton.SetSkin(lv.ToString());
    }
    void CreateSlot(MachineStruct machine)
    {
        tk2dSprite[] slotList = m_MachineObj.GetComponentsInChildren<tk2dSprite>();
        // Sorting by name makes slot indices independent of child order, so position, slot ID and
        // usability line up.
        Array.Sort(slotList, (tk2dSprite a, tk2dSprite b) => { return String.Compare(a.name, b.name); });

        for ( int i = 0 ; i < slotList.Length ; i++ ) {            
            var slot = slotList[i].gameObject.AddComponent<OkonomoyakiSlot>();
            slotList[i].gameObject.transform.parent = m_MachineObj.transform;
            slotList[i].gameObject.transform.localPosition = m_SlotPos[i];
            // After sorting, slots are renamed by index, e.g. "M_21001_0".
            slotList[i].gameObject.name = MachineItems.M_21001.ToString() + "_" + i;
            // Each slot gets its own MachineInfo instance, built from the same machine struct.
            var info             = new MachineInfo( machine );
            // Only slots with an index below SlotCount are usable; e.g. SlotCount 2 enables slots
            // 0 and 1.
            var bUse = i < machine.SlotCount;
            slot.InitSlot( info, i, bUse );            
            m_SlotList.Add( slot );
        }        
    }

    // 충돌 체크
    public void CheckCollisionSlot()
    {
        for ( int i = 0 ; i < m_SlotList.Count ; i++ ) {
            // Only the slot that is the current collision object is tried; the loop stops there
            // whether or not it accepted the drop.
            if ( m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj ) {
                if ( m_SlotList[i].Collision( GameManager.Instance.m_SelectObj.name ) ) {
                    GameManager.Instance.DeleteSelectObj( "success" );
                }
                break;
            }
        }
    }

    public void PauseSound()
    {
        // Forwards pause to every slot so their cooking sounds follow the game's pause state.
        foreach ( var item in m_SlotList ) {
            item.PauseSound();
        }
    }

    public void ResumeSound()
    {
        foreach ( var item in m_SlotList ) {
            item.ResumeSound();
        }
    }
}
