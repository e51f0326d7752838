/*
 * Builds the grill machine and its cooking slots from saved item levels, and routes drop
 * collisions and sound control to the slots. Init reads the operation and slot levels, fetches the
 * matching MachineStruct and instantiates the grill with a level skin and an open or closed
 * animation. For an open grill, each sprite child becomes a VietnamGrillSlot. Any exception during
 * that falls back to a closed level 1 grill with no slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class VietnamGrillManager : MonoBehaviour
{
	GameObject m_GrillObj;
	Spine.Unity.SkeletonAnimation m_Ani;
	/// <summary>
	/// Local slot positions by index, in three rows of two, with z going from -3 on the lowest row
	/// to -1 on the top row; six positions in all.
	/// </summary>
	Vector3[] m_SlotPos = 
	{
		new Vector3(-63.05772f, -95.1922f, -3),
		new Vector3(71.14536f, -95.50395f, -3),
		new Vector3(-83.48964f, 24.18396f, -2),
		new Vector3(39.41232f, 24.21295f, -2),
		new Vector3(-101.586f, 127.6891f, -1),
		new Vector3(7.059692f, 128.328f, -1)
	};

	public List<VietnamGrillSlot> m_SlotList = new List<VietnamGrillSlot>();

	static VietnamGrillManager _instance = null;
	/// <summary>
	/// Returns an existing scene instance, or creates a new GameObject carrying this component when
	/// none is found.
	/// </summary>
	public static VietnamGrillManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance =  FindObjectOfType(typeof(VietnamGrillManager)) as VietnamGrillManager;
				
				if (_instance == null)
				{
					GameObject obj = new GameObject("VietnamGrillManager");
					_instance = obj.AddComponent(typeof(VietnamGrillManager)) as VietnamGrillManager;
				}
			}
			return _instance;
		}
	}
	
	public void InitVietnamGrillManager(bool open)
	{
		try
		{
            int operlv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_15002.ToString());
			int slotLv  = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_15002.ToString());

            MachineStruct machine =  JsonParse.Instance.GetItemInfo(MachineItems.M_15002, operlv, slotLv);			
			CreateVietnamGrill(machine.OperationLv, open);
			
			if(open)
				CreateVietnamSlot(machine);
		}
		catch
		{
			// The fallback grill uses the closed animation and the "lv1" skin, and no slots are
			// created.
			CreateVietnamGrill();
		}
	}
	
	void CreateVietnamGrill()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_15002.ToString()+"_grill");
		m_GrillObj = (GameObject)Instantiate(prefab);
		m_GrillObj.transform.position = new Vector3(242,-151,-120);		
		MyAssetBundle.ChangeShader(m_GrillObj);
	
		m_Ani =  m_GrillObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.SetAnimation(0, "2_closed", true);
		
		m_Ani.skeleton.SetSkin("lv1");
	}
	
	void CreateVietnamGrill(int lv, bool open)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_15002.ToString()+"_grill");
		m_GrillObj = (GameObject)Instantiate(prefab);
		m_GrillObj.transform.position = new Vector3(242,-151,-120);		
		MyAssetBundle.ChangeShader(m_GrillObj);
		
		m_Ani =  m_GrillObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		if(open)
			m_Ani.state.SetAnimation(0, "1_wait", true);
		else
			m_Ani.state.SetAnimation(0, "2_closed", true);
		
		m_Ani.skeleton.SetSkin("lv"+lv);
	}
	
	void CreateVietnamSlot(MachineStruct machine)
	{
		tk2dSprite[] objs = m_GrillObj.GetComponentsInChildren<tk2dSprite>();
		// Sorting by name makes slot index i refer to the same sprite on every run, whatever the
		// hierarchy order.
		System.Array.Sort(objs,
						  delegate (tk2dSprite a, tk2dSprite b) {
							  return string.Compare(a.name, b.name);
						  });
		
		for(int i=0; i<objs.Length; i++)
		{
			GameObject obj = objs[i].gameObject;
			VietnamGrillSlot sc = obj.AddComponent<VietnamGrillSlot>();		
			obj.transform.parent = m_GrillObj.transform;
			// The grill may have no more than six sprite children, since m_SlotPos has six
			// entries.
			obj.transform.localPosition = m_SlotPos[i];
			obj.name = MachineItems.M_15002.ToString()+"_"+i;
			
			// Each slot gets its own MachineInfo built from the same MachineStruct.
			MachineInfo info = new MachineInfo(machine);
			// With SlotCount 4, slots 0 to 3 are opened and slots 4 and 5 are created closed.
			if( i < machine.SlotCount)
			{
				sc.InitVietnamGrillSlot(info, i, true);
			}
			else
			{
				sc.InitVietnamGrillSlot(info, i, false);
			}
			m_SlotList.Add(sc);
		}
	}
	
	public void CheckCollisionVietnamGrill()
	{
		for(int i=0; i<m_SlotList.Count; i++)
		{
			// Only the slot that is GameManager's current collision target handles the drop, and
			// the loop stops there whether or not the slot accepts the item.
			if(m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if(m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
				{
					// When the slot accepts the item, the dragged object is removed through
					// GameManager with the "success" result.
					GameManager.Instance.DeleteSelectObj("success");
				}
				break;
			}
		}
	}
	
	public void PauseSound()
	{
		// Sound calls are forwarded to every slot, open or closed.
		foreach(VietnamGrillSlot slot in m_SlotList)
		{
			slot.PauseSound();
		}
	}
	
	public void ResumeSound()
	{
		foreach(VietnamGrillSlot slot in m_SlotList)
		{
			slot.ResumeSound();
		}
	}
}
