/*
 * Creates the wok slots and keeps them filled. Init builds a gas stove for each of the MAX_WOK
 * positions. It then creates woks only for the slot count given by the machine's current operation
 * and slot levels, using the same index for stove, position and scale. When a wok reports success,
 * DeleteWok turns its stove off and creates a fresh wok in that slot with freshly read levels.
 * CheckCollisionWok gives the dragged object to the wok GameManager marks as the collision target.
 */
using System.Collections.Generic;
using UnityEngine;

public class WokManager : MonoBehaviour
{
	private const int MAX_WOK = 5;

	public static WokManager Instance
    {
        get
        {
            if (WokManager._instance == null)
            {
                // Returns an existing WokManager in the scene if there is one. Otherwise a new
                // GameObject is created to hold it.
                WokManager._instance = FindObjectOfType(typeof(WokManager)) as WokManager;
                if (WokManager._instance == null)
                {
					GameObject go = new GameObject("WokManager");
					WokManager._instance = go.AddComponent(typeof(WokManager)) as WokManager;
                }
            }

            return WokManager._instance;
        }
    }

    private static WokManager _instance = null;
    public List<WokGasStove> m_GasStoveList = new List<WokGasStove>();
    public List<Wok> m_WokList = new List<Wok>();

    private Vector3[] m_StovePos = {
        new Vector3(0f, -104f, -155f),
        new Vector3(-190f, -120f, -155f),
        new Vector3(190f, -120f, -155f),
        new Vector3(-100f, -5f, -150f),
        new Vector3(100f, -5f, -150f)
    };

    /// <summary>
    /// Each wok sits at the same x and y as its stove, 5 units lower in z. A slot ID indexes all
    /// three arrays, so SlotCount must not exceed MAX_WOK.
    /// </summary>
    private Vector3[] m_WokPos = {
        new Vector3(0f, -104f, -160f),
        new Vector3(-190f, -120f, -160f),
        new Vector3(190f, -120f, -160f),
        new Vector3(-100f, -5f, -155f),
        new Vector3(100f, -5f, -155f)
    };

	private Vector3[] m_Scale = {
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(0.9f, 0.9f, 1f),
        new Vector3(0.9f, 0.9f, 1f)
	};

    void OnDestroy()
    {
        // Clearing the static reference lets the next Instance access find or create a live
        // manager instead of returning a destroyed one.
        WokManager._instance = null;
    }

    public void InitWokManager()
	{
        CreateGasStove();

		int operation = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_6001.ToString());
		int slot = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_6001.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_6001, operation, slot);

		var prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Wok_" + operation);
		// Slot IDs run 0 to SlotCount-1, so a level with fewer slots leaves the higher stoves
		// empty and OFF.
		for (int i = 0; i < machine.SlotCount; ++i)
		{
			CreateWok(i, machine, prefab);
		}
	}

    private void CreateGasStove()
    {
		var prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_6001_Slot");
        for (int i = 0; i < MAX_WOK; ++i)
		{
			var obj = GameObject.Instantiate(prefab);
			WokGasStove comp = obj.AddComponent<WokGasStove>();
            comp.InitWokGasStove(m_StovePos[i], m_Scale[i]);
			m_GasStoveList.Add(comp);
		} 
    }

    private void CreateWok(int idx, MachineStruct machine, GameObject prefab)
    {
		GameObject obj = (GameObject)Instantiate(prefab);
		MachineInfo info = new MachineInfo(machine);
		var comp = obj.AddComponent<Wok>();
		comp.InitWok(info, idx, m_WokPos[idx], m_Scale[idx]);
		m_WokList.Add(comp);
    }

    public void DeleteWok(Wok pan)
    {
        Instance.m_GasStoveList[pan.m_SlotID].SetWokGasStoveMotion(WOK_GASSTOVE_MOTION.OFF);
        int id = pan.m_SlotID;
        // The replacement is appended to the list rather than put back at the old index, so list
        // order does not match slot order.
        m_WokList.Remove(pan);
        NewWok(id);
    }

    private void NewWok(int id)
    {
        ModelManager mm = ModelManager.Instance;

		// Levels are read again for every replacement, so a wok created after an upgrade uses the
		// new level's data and prefab.
		int operation = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_6001.ToString());
		int slot = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_6001.ToString());
		MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_6001, operation, slot);

		var prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Wok_" + operation);
        CreateWok(id, machine, prefab);
    }

	public void CheckCollisionWok()
	{
		for (int i = 0; i < m_WokList.Count; ++i)
		{
			// Stops at the first wok that matches the collision target. The selected object is
			// deleted as "success" only if that wok accepts it.
			if (m_WokList[i].gameObject == GameManager.Instance.m_CollisionObj)
			{
				if (m_WokList[i].Collision(GameManager.Instance.m_SelectObj))
					GameManager.Instance.DeleteSelectObj("success");

				break;
			}
		}
	}
}
