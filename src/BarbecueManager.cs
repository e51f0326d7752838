/*
 * Builds the barbecue grill row of up to ten positions: the first SlotCount get working slots and
 * the rest get lock decorations. Drops and sound calls are routed only to the working slots. The
 * Instance getter finds an existing manager or creates one, and OnDestroy clears it so the next
 * lookup searches again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BarbecueManager : MonoBehaviour
{
	private static BarbecueManager _instance = null;
	private const int MAX_BARBECUE_SLOT = 10;

	/// <summary>
	/// Local positions by slot index, in left/right pairs that move outward and down from the
	/// centre.
	/// </summary>
	private Vector3[] m_SlotPos = new Vector3[]{
		new Vector3(-105, 0, -120), new Vector3(99, 2, -120),
		new Vector3(-302, -16, -120), new Vector3(292, -18, -120),
		new Vector3(-495, -48, -120), new Vector3(483, -54, -120),
		new Vector3(-672, -109, -120), new Vector3(664, -109, -120),
		new Vector3(-847, -209, -120), new Vector3(841, -206, -120)
	};

	public List<BarbecueSlot> m_SlotList = new List<BarbecueSlot>();

	public static BarbecueManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BarbecueManager)) as BarbecueManager;
				if (_instance == null)
				{
					GameObject obj = new GameObject("BarbecueManager");
					_instance = obj.AddComponent(typeof(BarbecueManager)) as BarbecueManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void InitBarbecue(MachineStruct machine)
	{
		// Example: SlotCount 4 gives working slots 0 to 3 and locks at 4 to 9; a SlotCount above
		// ten still stops at ten.
		for (int i = 0; i < MAX_BARBECUE_SLOT; ++i)
		{
			if (i < machine.SlotCount)
			{
				string id = "M_19001_" + i;
				GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "BarbecueSlot_" + i);
				GameObject obj = (GameObject)Instantiate(prefab);
				BarbecueSlot slot = obj.AddComponent<BarbecueSlot>();

				obj.transform.parent = gameObject.transform;
				obj.transform.localPosition = m_SlotPos[i];
				obj.name = id;

				// Each slot gets its own MachineInfo built from the same MachineStruct.
				MachineInfo info = new MachineInfo(machine);
				slot.InitBarbecueSlot(info, i);
				m_SlotList.Add(slot);
			}
			else
			{
				GameObject prefab = null;
				// Even indices sit on the left of their pair and odd indices on the right.
				if (i % 2 == 0)
				{
					prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Lock_Left");
				}
				else
				{
					prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Lock_Right");
				}
				GameObject obj = (GameObject)Instantiate(prefab);
				// Lock objects get a BarbecueSlot component but are not initialised or added to
				// m_SlotList, so collision and sound calls skip them.
				BarbecueSlot slot = obj.AddComponent<BarbecueSlot>();

				obj.transform.parent = gameObject.transform;
				obj.transform.localPosition = m_SlotPos[i];
			}
		}

		MyAssetBundle.ChangeShader(gameObject);
	}

	public void CheckCollision()
	{
		for (int i = 0; i < m_SlotList.Count; ++i)
		{
			if (m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if (m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
				{
					GameManager.Instance.DeleteSelectObj("success");
				}
				// The search stops at the first matching slot, whether or not the drop succeeded.
				break;
			}
		}
	}

	public void PauseSound() 
	{
		foreach (BarbecueSlot slot in m_SlotList)
		{
			slot.PauseSound();
		}
	}

	public void ResumeSound()
	{
		foreach (BarbecueSlot slot in m_SlotList)
		{
			slot.ResumeSound();
		}
	}
}
