/*
 * Builds the pancake station of up to six stove positions: the first SlotCount get a burning stove
 * and a pan, and the rest are closed by covers. Each pan has its own MachineInfo and is tracked in
 * m_CakePanList, which routes drops from GameManager. When a pan is removed through DeleteCakePan,
 * a new pan is built at the same slot from machine data read again from the current levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanCakePanManager : MonoBehaviour
{
	private static PanCakePanManager _instance = null;
	private const int MAX_CAKE_PAN = 6;

	/// <summary>
	/// Stove positions for each slot, in three rows of two; farther rows sit higher and have a
	/// larger z.
	/// </summary>
	private Vector3[] m_FirePos = new Vector3[]{
		new Vector3(-464.3f, -221.1f, -149), new Vector3(-315.7f, -220.7f, -149),
		new Vector3(-414.8f, -110.5f, -144), new Vector3(-275.5f, -109.5f, -144),
		new Vector3(-368.2f, -9.9f, -139), new Vector3(-242.8f, -9.4f, -139)
	};
	/// <summary>
	/// Pan positions, each one unit lower in z than the stove at the same index.
	/// </summary>
	private Vector3[] m_CakePanPos = new Vector3[]{
		new Vector3(-462.5f, -238.9f, -150), new Vector3(-306.2f, -243.2f, -150),
		new Vector3(-412, -118, -145), new Vector3(-268, -123, -145),
		new Vector3(-365, -13.1f, -140), new Vector3(-237, -15, -140)
	};
	/// <summary>
	/// Scale shared by stoves and pans: 1 for the front row, then 0.9 and 0.8 for the rows behind.
	/// </summary>
	private Vector3[] m_Scale = new Vector3[]{
		new Vector3(1, 1, 1), new Vector3(1, 1, 1),
		new Vector3(0.9f, 0.9f, 1), new Vector3(0.9f, 0.9f, 1),
		new Vector3(0.8f, 0.8f, 1), new Vector3(0.8f, 0.8f, 1)
	};

	public List<PanCakePan> m_CakePanList = new List<PanCakePan>();

	public static PanCakePanManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PanCakePanManager)) as PanCakePanManager;
				if (_instance == null)
				{
					GameObject obj = new GameObject("PanCakePanManager");
					_instance = obj.AddComponent(typeof(PanCakePanManager)) as PanCakePanManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void PauseSound() { }
	public void ResumeSound() { }

	public void InitPanCakePanManager()
	{
		int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_18001.ToString());
		int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_18001.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_18001, operationLv, slotLv);

		GameObject cake_pan_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakePan");

		// Example: SlotCount 4 gives stoves and pans at 0 to 3 and covers at 4 and 5. All three
		// arrays hold six entries, so SlotCount must not exceed MAX_CAKE_PAN.
		CreateCorver(machine.SlotCount);
		CreateGasStove(machine.SlotCount);
		for (int i = 0; i < machine.SlotCount; ++i)
		{
			CreateCakePan(i, machine, cake_pan_prefab);
		}
	}

	private void CreateCorver(int cnt)
	{
		for (int i = cnt; i < MAX_CAKE_PAN; ++i)
		{
			// Cover prefabs are named per slot and placed at that slot's stove position.
			GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Corver_" + i);
			GameObject des = (GameObject)Instantiate(obj);
			des.transform.localPosition = m_FirePos[i];
		}
	}

	private void CreateGasStove(int cnt)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakeRangeFire");
		for (int i = 0; i < cnt; ++i)
		{
			GameObject fire = (GameObject)Instantiate(prefab);
			fire.transform.localPosition = m_FirePos[i];
			fire.transform.localScale = m_Scale[i];

			Spine.Unity.SkeletonAnimation ani = fire.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

			ani.state.SetAnimation(0, "1_play", true);

			MyAssetBundle.ChangeShader(fire);
		}
	}

	private void CreateCakePan(int idx, MachineStruct machine, GameObject prefab)
	{
		GameObject obj = (GameObject)Instantiate(prefab);

		MachineInfo info = new MachineInfo(machine);
		PanCakePan cakePan = obj.AddComponent<PanCakePan>();
		cakePan.InitCakePan(info, idx, m_CakePanPos[idx], m_Scale[idx]);

		m_CakePanList.Add(cakePan);
	}

	public void DeleteCakePan(PanCakePan pan)
	{
		int slotId = pan.m_SlotID;
		m_CakePanList.Remove(pan);
		// The replacement keeps the slot index, so it reuses that slot's position and scale; it is
		// appended to the end of the list, not put back in its old place.
		NewCakePan(slotId);
	}

	private void NewCakePan(int id)
	{
		ModelManager model = ModelManager.Instance;

		// Levels are read again here, so upgrades made since start apply to the new pan.
		int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_18001.ToString());
		int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_18001.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_18001, operationLv, slotLv);

		GameObject cake_pan_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CakePan");

		CreateCakePan(id, machine, cake_pan_prefab);
	}

	public void CheckCollisionCakePan()
	{
		for (int i = 0; i < m_CakePanList.Count; ++i)
		{
			if(m_CakePanList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				// Only the first pan whose object matches the collision object receives the
				// selected object.
				m_CakePanList[i].Collision(GameManager.Instance.m_SelectObj);
				break;
			}
		}
	}
}
