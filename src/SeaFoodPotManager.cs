/*
 * Builds and maintains the seafood pot machine. It reads the machine's operation and slot levels
 * and looks up its MachineStruct, then places one induction base and one SeaFoodPot per slot at
 * fixed positions. m_SeaFoodPotList is the shared register of live pots. DeleteSeaFoodPot swaps a
 * finished pot for a new one in the same slot, and CheckCollisionSeaFoodPot sends a drop to the
 * pot that is the current collision object. Access goes through a lazily created singleton.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine.Unity;

public class SeaFoodPotManager : MonoBehaviour
{
	////////////////////////////////////////////////////////////////
	// Singleton
	////////////////////////////////////////////////////////////////
	static SeaFoodPotManager _instance = null;
	/// <summary>
	/// Looks for an existing manager in the scene first and creates a new GameObject only when none
	/// is found. OnDestroy clears the cached reference, so the next access searches again.
	/// </summary>
	public static SeaFoodPotManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SeaFoodPotManager)) as SeaFoodPotManager;
				if (_instance == null)
				{
					GameObject container = new GameObject("SeaFoodPotManager");
					_instance = container.AddComponent(typeof(SeaFoodPotManager)) as SeaFoodPotManager;
				}
			}
			return _instance;
		}
	}

	////////////////////////////////////////////////////////////////
	// Mono Function
	////////////////////////////////////////////////////////////////
	void OnDestroy() { _instance = null; }
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Sound
	////////////////////////////////////////////////////////////////
	public void PauseSound() { }
	public void ResumeSound() { }
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Position
	////////////////////////////////////////////////////////////////
	Vector3[] m_InductionPos = new Vector3[]
	{ 
		new Vector3(411.0f, -195.0f, -140.0f),
		new Vector3(344.0f, -68.0f, -140.0f),
		new Vector3(289.0f, 43.0f, -140.0f),
	};

	/// <summary>
	/// Pot positions per slot, paired by index with m_InductionPos.
	/// </summary>
	Vector3[] m_SeaFoodPotPos = new Vector3[]
	{ 
		new Vector3(416.0f, -152.0f, -155.0f),
		new Vector3(348.0f, -32.0f, -150.0f),
		new Vector3(294.0f, 75.0f, -145.0f),
	};
	////////////////////////////////////////////////////////////////

	public List<SeaFoodPot> m_SeaFoodPotList = new List<SeaFoodPot>();

	////////////////////////////////////////////////////////////////
	// Init
	////////////////////////////////////////////////////////////////
	public void InitSeaFoodPotManager()
	{
		int lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_14002.ToString());
		int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_14002.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_14002, lv, slotLv);
		
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14002_Pot");
		// The induction bases are created before the pots and are not tracked afterwards.
		CreateSeaFoodInduction(lv, machine.SlotCount);
		for (int i=0; i<machine.SlotCount; i++)
		{
			CreateSeaFoodPot(i, machine, prefab);
		}
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Create
	////////////////////////////////////////////////////////////////
	void CreateSeaFoodInduction(int lv, int cnt)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14002_Induction");
		for (int i=0; i<cnt; i++)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.localPosition = m_InductionPos[i];
			// The bases shrink by 0.1 per slot (slot 0 at 1.0, slot 2 at 0.8), which matches the
			// scale given to the pots.
			obj.transform.localScale = new Vector3(1.0f - (i * 0.1f), 1.0f - (i * 0.1f), 1.0f);
	
			MyAssetBundle.ChangeShader(obj);
	
			SkeletonAnimation ani = obj.GetComponentInChildren<SkeletonAnimation>();
			// The operation level becomes the skin name, so level 3 selects skin "3".
			ani.skeleton.SetSkin(lv.ToString());
			ani.state.SetAnimation(0, "wait", true);
		}
	}

	void CreateSeaFoodPot(int idx, MachineStruct machine, GameObject prefab)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		// Each pot gets its own MachineInfo, so stuff added to one pot never shows up in another.
		MachineInfo mInfo = new MachineInfo(machine);
		
		SeaFoodPot pot = obj.AddComponent<SeaFoodPot>();
		pot.InitSeaFoodPot(mInfo, idx, m_SeaFoodPotPos[idx], new Vector3(1.0f - (idx * 0.1f), 1.0f - (idx * 0.1f), 1.0f));
		m_SeaFoodPotList.Add(pot);
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Delete
	////////////////////////////////////////////////////////////////
	public void DeleteSeaFoodPot(SeaFoodPot pot)
	{
		int id = pot.m_SlotID;
		m_SeaFoodPotList.Remove(pot);
		NewSeaFoodPot(id);
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Add
	////////////////////////////////////////////////////////////////
	void NewSeaFoodPot(int id)
	{
		// Levels and machine data are read again when the replacement is made, rather than reused
		// from initialisation.
		int lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_14002.ToString());
		int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_14002.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_14002, lv, slotLv);
		
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_14002_Pot");
		CreateSeaFoodPot(id, machine, prefab);
	}
	////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////
	// Etc
	////////////////////////////////////////////////////////////////
	public void CheckCollisionSeaFoodPot()
	{
		for (int i=0; i<m_SeaFoodPotList.Count; i++)
		{
			// Only the first pot that matches GameManager's collision object is tried, and the
			// loop stops there whether or not the drop was accepted.
			if (m_SeaFoodPotList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if (m_SeaFoodPotList[i].Collision(GameManager.Instance.m_SelectObj))
				{
					// DeleteSelectObj receives "success" only when Collision accepted the stuff.
					GameManager.Instance.DeleteSelectObj("success");
				}
				break;
			}
		}
	}
	////////////////////////////////////////////////////////////////
}
