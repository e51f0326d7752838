/*
 * Builds the food shelf machine for item M_21004 and a FoodShelfSlot on each of its box colliders,
 * then offers drops to those slots. InitFoodShelfManager reads the operation and slot levels,
 * looks up the machine data, and creates the machine before its slots, because CreateSlot searches
 * the machine object for colliders. If anything throws, the half-built machine is removed and a
 * locked machine without slots is built instead. CheckCollisionShelf walks the slots in index
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class FoodShelfManager : MonoBehaviour {
	
	public static FoodShelfManager Instance
	{
		get
		{
			// The cached instance is used first, then one found in the scene, then a newly created
			// object.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(FoodShelfManager)) as FoodShelfManager;
				if(_instance == null)
				{
					GameObject obj = new GameObject("FoodShelfManager");
					_instance = obj.AddComponent(typeof(FoodShelfManager)) as FoodShelfManager;
				}
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Local slot positions by index after sorting by name. Depth steps from -1 to -4 along the
	/// shelf.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[]
	{   new Vector3(-123.3f, 2.1f, -1.0f),  
		new Vector3(-049.5f, 1.7f, -2.0f),
		new Vector3(030.6f, 2.09f, -3.0f),
		new Vector3(107.5f, 2.09f, -4.0f)
	};
	private static FoodShelfManager _instance = null;
	GameObject m_MachineObj;
    SkeletonAnimation m_Ani;
    private List<FoodShelfSlot> m_SlotList = new List<FoodShelfSlot>();
    public void InitFoodShelfManager(bool open)
	{
		try
		{
			int cur_operlv  = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_21004.ToString());
			int slot_lv     = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_21004.ToString());
            MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21004, cur_operlv, slot_lv);
            CreateMachine(machine, open);
			CreateSlot(machine);
		}
		catch
		{
			if (m_MachineObj != null)
			{
				GameObject.Destroy(m_MachineObj);
			}
			m_SlotList.Clear();
            CreateMachine();
		}
	}
	/// <summary>
	/// The fallback machine only loops the "lock" animation and creates no slots.
	/// </summary>
	private void CreateMachine()
	{
		GameObject Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21004_Machine");
		m_MachineObj = (GameObject)GameObject.Instantiate(Prefab);
		m_MachineObj.transform.position = new Vector3(360f, 34f, -120f);
		MyAssetBundle.ChangeShader(m_MachineObj);
		m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.SetAnimation(0, "lock", true);
	}
    private void CreateMachine(MachineStruct machine, bool open)
    {
        GameObject Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21004_Machine");
        m_MachineObj = (GameObject)GameObject.Instantiate(Prefab);
        m_MachineObj.transform.position = new Vector3(360f, 34f, -120f);
        MyAssetBundle.ChangeShader(m_MachineObj);
        m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
		if(open)            
		{
        	// The open animation is named by the slot count, so SlotCount 3 plays "3".
        	m_Ani.state.SetAnimation(0, machine.SlotCount.ToString(), true);
		}
		else
		{
        	m_Ani.state.SetAnimation(0, "lock", true);
			
			// A locked shelf disables all box colliders, so its slots cannot be hit.
			BoxCollider2D[] col_arr = m_MachineObj.GetComponentsInChildren<BoxCollider2D>();
            foreach(BoxCollider2D col in col_arr)
            {
                col.enabled = false;
            }
		}
    }
	private void CreateSlot(MachineStruct machine)
	{
		BoxCollider2D[] col_arr = m_MachineObj.GetComponentsInChildren<BoxCollider2D>();
		
		// Name order fixes each collider's index, which picks its position, its name suffix and
		// its slot id.
		Array.Sort(col_arr, delegate(BoxCollider2D a, BoxCollider2D b)
		{
			return string.Compare(a.name, b.name);
		});

		for(int i = 0; i < col_arr.Length; ++i)
		{
			GameObject obj = col_arr[i].gameObject;
			FoodShelfSlot slot = obj.AddComponent<FoodShelfSlot>();
			obj.transform.parent = m_MachineObj.transform;
			obj.transform.localPosition = m_SlotPos[i];
			obj.name = MachineItems.M_21004 + "_" + i.ToString();
			// Slots beyond SlotCount are initialised hidden.
			if(i < machine.SlotCount)
			{
				slot.InitSlot(i, true);
			}
			else
			{
				slot.InitSlot(i, false);
			}
            m_SlotList.Add(slot);
		}
	}
    public void CheckCollisionShelf()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            // The first slot whose Collision returns true ends the walk, and later slots are not
            // asked.
            if (m_SlotList[i].Collision())
            {
                return;
            }
        }
    }
}
