/*
 * Builds the fish cake machine for item M_21005 and the slots that sit on it, then passes drops
 * and clicks on to those slots. InitFishCakeManager reads the operation and slot levels, fetches
 * the machine data, creates the machine object, and then attaches a FishCakeSlot to each circle
 * collider inside it. CheckCollisionSlot and ClickSlot walk the slot list filled there, so both do
 * nothing until initialisation has created slots. Instance gives a single scene-wide copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class FishCakeManager : MonoBehaviour {
	
	public static FishCakeManager Instance
	{
		get
		{
			// Returns the cached instance if there is one. Otherwise it uses one found in the
			// scene, or else a new empty object carrying the component.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(FishCakeManager)) as FishCakeManager;
				if(_instance == null)
				{
					GameObject obj = new GameObject("FishCakeManager");
					_instance = obj.AddComponent(typeof(FishCakeManager)) as FishCakeManager;
				}
			}
			return _instance;
		}
	}
		
	/// <summary>
	/// Local slot positions, indexed by each slot's place once its colliders are sorted by name.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[]
	{   new Vector3(017.9f,-041.9f, -2.0f), 
		new Vector3(-111.0f, -046.1f, -2.0f),
		new Vector3(081.9f, 035.4f, -1.0f),
		new Vector3(-032.0f, 038.0f, -1.0f)
	};
	private static FishCakeManager _instance = null;
	GameObject m_MachineObj;
	SkeletonAnimation m_Ani;
	public List<FishCakeSlot> m_SlotList = new List<FishCakeSlot>();
	public void InitFishCakeManager(bool open)
	{
		// Any exception while loading or building lands in the catch block. That block removes a
		// half-built machine and falls back to a closed level 1 machine with no slots.
		try
		{
			int cur_operlv  = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_21005.ToString());
			int slot_lv     = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_21005.ToString());

			MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21005, cur_operlv, slot_lv);
			CreateMachine(machine.OperationLv, machine.SlotLv, open);
			CreateSlot(machine);
		}
		catch
		{
			if(m_MachineObj != null)
			{
				GameObject.Destroy(m_MachineObj);
			}
			m_SlotList.Clear();
			CreateMachine(1, 1, false);
		}
	}
	private void CreateMachine(int skin_lv, int slot_lv, bool open)
	{
		GameObject Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_21005_Machine");
		m_MachineObj = (GameObject)GameObject.Instantiate(Prefab);
		
		m_MachineObj.transform.position = new Vector3(-711f,-235f,-130f);
		MyAssetBundle.ChangeShader(m_MachineObj);
		m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
		// The skin is named after the operation level, so level 2 selects skin "2".
		m_Ani.skeleton.SetSkin(skin_lv.ToString());
		if(open)
		{
			m_Ani.state.SetAnimation(0, "1_play", true);
			tk2dSprite[] tile_arr = m_MachineObj.GetComponentsInChildren<tk2dSprite>();

			// Sprites are sorted by name so that the first slot_lv of them are destroyed in a
			// fixed order. With slot_lv 2, the two first-named sprites are destroyed.
			Array.Sort(tile_arr, delegate(tk2dSprite a, tk2dSprite b)
			{
				return string.Compare(a.name, b.name);
			});

			for(int i=0;i<tile_arr.Length;++i)
			{
				if(i < slot_lv)
				{
					GameObject.Destroy(tile_arr[i].gameObject);
				}
			}
		}
		else
		{
			// A closed machine has every circle collider disabled, so raycasts and triggers skip
			// the slots built on them.
			CircleCollider2D[] col_arr = m_MachineObj.GetComponentsInChildren<CircleCollider2D>();
			foreach(CircleCollider2D col in col_arr)
			{
				col.enabled = false;
			}
		}
	}
	private void CreateSlot(MachineStruct machine)
	{
		CircleCollider2D[] col_arr = m_MachineObj.GetComponentsInChildren<CircleCollider2D>();
		
		// Sorting by name gives each collider a stable index, which picks its position in
		// m_SlotPos and its slot id.
		Array.Sort(col_arr, delegate(CircleCollider2D a, CircleCollider2D b)
		{
			return string.Compare(a.name, b.name);
		});

		for(int i = 0; i < col_arr.Length; ++i)
		{
			GameObject obj = col_arr[i].gameObject;
			FishCakeSlot slot = obj.AddComponent<FishCakeSlot>();
			obj.transform.parent = m_MachineObj.transform;
			obj.transform.localPosition = m_SlotPos[i];
			obj.name = MachineItems.M_21003 + "_" + i.ToString();
			// Each slot receives a separate MachineInfo instance built from the same machine data.
			MachineInfo info = new MachineInfo(machine);
			// Only the first SlotCount slots are shown. With SlotCount 2 and four colliders, slots
			// 2 and 3 are initialised hidden with their colliders off.
			if(i < machine.SlotCount)
			{
				slot.InitSlot(info, i, true);
			}
			else
			{
				slot.InitSlot(info, i, false);
			}
			m_SlotList.Add(slot);
		}
	}
	public void CheckCollisionSlot()
	{
		for(int i=0;i<m_SlotList.Count;++i)
		{
			// Only the slot that GameManager recorded as the collision object is asked. The loop
			// stops there whether or not that slot accepts, and only acceptance deletes the
			// selection with "success".
			if(m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if(m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
				{
					GameManager.Instance.DeleteSelectObj("success");
				}
				break;
			}
		}
	}
	public void ClickSlot(GameObject hitObject)
	{
		for(int i=0;i<m_SlotList.Count;++i)
		{
			// The first slot that reports handling the click ends the search.
			if(m_SlotList[i].ClickSlot(hitObject))
			{
				break;
			}
		}
	}
}
