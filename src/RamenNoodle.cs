/*
 * Builds a ramen noodle machine from three parts: a looping back layer on this object, a separate
 * front layer object, and one RamenNoodleSlot child per slot. Each slot gets its own MachineInfo
 * built from the same MachineStruct, so slots produce independently. InputNoodle hands each new
 * noodle to the first slot that will take it.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class RamenNoodle : MonoBehaviour
{
    /// <summary>
    /// Local positions for the slot children, indexed by slot, so SlotCount must not exceed 4.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[4]{new Vector3(24.0f, 120.0f, -4.0f),
                                         new Vector3(-11.0f, 117.0f, -3.0f),
                                         new Vector3(65.0f, 212.0f, -2.0f),
                                         new Vector3(42.0f, 209.0f, -1.0f)};
                                         

    private List<RamenNoodleSlot> m_SlotList = new List<RamenNoodleSlot>();

    public void InputNoodle()
    {
        for(int i = 0; i < m_SlotList.Count; ++i)
        {
            // Stops at the first slot that accepts, so one call fills at most one slot; if every
            // slot is busy the call does nothing and the caller is not told.
            if(m_SlotList[i].InputNoodle())
                break;        
        }
    }
    
    public void InitNoodle(ModelManager model, MachineStruct machine)
    {
        CreateBack(machine.OperationLv);
        CreateFront(machine.OperationLv);
        this.gameObject.name = machine.ID.ToString();

        for(int i = 0; i < machine.SlotCount; ++i)
        {
            // Slot prefabs are named by zero-based index, e.g. RamenNoodle_0 for the first slot.
            GameObject pref = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RamenNoodle_"+i);
            GameObject obj = (GameObject)Instantiate(pref);
            RamenNoodleSlot slot = obj.AddComponent<RamenNoodleSlot>();
            
            obj.transform.parent = gameObject.transform;
            
            obj.transform.localPosition = m_SlotPos[i];
            
            MachineInfo info = new MachineInfo(machine);
            
            slot.InitNoodleSlot(info, i);
            
            m_SlotList.Add(slot);
        }
        
        MyAssetBundle.ChangeShader( this.gameObject );
    }
    
    private void CreateBack(int lv)
    {
        gameObject.transform.position = new Vector3(-471f, -419.2f, -150.0f);
        SkeletonAnimation ani = gameObject.GetComponent<SkeletonAnimation>();
        // The skin name is the operation level as text, e.g. level 3 uses skin "3".
        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "animation", true);
    }
    
    private void CreateFront(int lv)
    {
        GameObject src = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_9001_Front");
        GameObject obj = (GameObject)Instantiate(src);
        
        obj.transform.position = new Vector3(-464.7f, -418.6f, -160f);
        
        SkeletonAnimation ani = obj.GetComponent<SkeletonAnimation>();
        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "animation", true);
    
        MyAssetBundle.ChangeShader(obj);
    }
    
}
