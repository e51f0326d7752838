/*
 * Provides a singleton that builds the grill machine and its cooking slots.
 * InitFoodTruckBrazierManager reads the operation and slot levels from ModelManager and looks up
 * the machine data. It then spawns the machine prefab and turns each child collider into a
 * FoodTruckBrazierSlot. Drops go through CheckCollisionSlot, which passes the selected object's
 * name to the slot GameManager reports as collided and deletes the selected object on success.
 * Pause and resume of sound are forwarded to every slot.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;


public class FoodTruckBrazierManager : MonoBehaviour
{
    /// <summary>
    /// Lazily finds an existing instance in the scene. If none exists, it creates an empty
    /// GameObject carrying a new one.
    /// </summary>
    public static FoodTruckBrazierManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FoodTruckBrazierManager)) as FoodTruckBrazierManager;

                if (_instance == null)
                {
                    GameObject container = new GameObject("FoodTruckBrazierManager");
                    _instance = container.AddComponent(typeof(FoodTruckBrazierManager)) as FoodTruckBrazierManager;
                }
            }
            return _instance;
        }
    }

    private static FoodTruckBrazierManager _instance = null;

    private GameObject m_MachineObj;
    private SkeletonAnimation m_Ani;

    /// <summary>
    /// Local positions given to slots in name-sorted order, three on the lower row and three on the
    /// upper row. CreateSlot indexes this array by collider order, so it covers up to six slots.
    /// </summary>
    private Vector3[] m_SlotPos = {
                                     new Vector3(-99.9f, -64.1f, -2f),
                                     new Vector3(21f, -64.1f, -2f),
                                     new Vector3(139f, -64.1f, -2f),
                                     new Vector3(-134.2f, 56.8f, -1),
                                     new Vector3(-33.4f, 56.8f, -1),
                                     new Vector3(73.9f, 56.8f, -1f),
                                  };

    public List<FoodTruckBrazierSlot> m_SlotList = new List<FoodTruckBrazierSlot>();

    public void InitFoodTruckBrazierManager(bool open)
    {
        // Any exception during setup destroys the partly built machine and clears the slot list.
        // It then rebuilds a skin-1 machine with open false, so the machine shows "lock", its
        // colliders are disabled and no slots are created.
        try
        {
            int skin_lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_21003.ToString());
            int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_21003.ToString());
            MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_21003, skin_lv, slot_lv);
            CreateMachine(machine.OperationLv, machine.SlotCount, open);
            CreateSlot(machine);
        }
        catch
        {
            if (m_MachineObj != null)
            {
                Destroy(m_MachineObj);
            }
            m_SlotList.Clear();
            CreateMachine(1, 1, false);
        }
    }

    private void CreateMachine(int skin_lv, int slot_lv, bool open)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_21003 + "_Machine");
        m_MachineObj = Instantiate(obj);
        // The machine is placed at a fixed world position.
        m_MachineObj.transform.position = new Vector3(430f, -173f, -130f);

        MyAssetBundle.ChangeShader(m_MachineObj);

        m_Ani = m_MachineObj.GetComponentInChildren<SkeletonAnimation>();
        // The skin is named by operation level. When open, the animation is named by slot count,
        // so three slots play "3".
        m_Ani.skeleton.SetSkin((skin_lv).ToString());
        if (open)
        {
            m_Ani.state.SetAnimation(0, slot_lv.ToString(), true);
        }
        else
        {
            m_Ani.state.SetAnimation(0, "lock", true);
            // A locked machine disables all its child colliders, so nothing can be dropped on it.
            BoxCollider2D[] coll = m_MachineObj.GetComponentsInChildren<BoxCollider2D>();
            foreach (var item in coll)
            {
                item.enabled = false;
            }
        }
    }

    private void CreateSlot(MachineStruct machine)
    {
        // Colliders are sorted by name so that slot index, slot name and m_SlotPos entry follow
        // the collider names rather than the order GetComponentsInChildren returns.
        BoxCollider2D[] coll = m_MachineObj.GetComponentsInChildren<BoxCollider2D>();

        // 이름순으로 정렬
        System.Array.Sort(coll, delegate (BoxCollider2D lhs, BoxCollider2D rhs)
        {
            return string.Compare(lhs.name, rhs.name);
        }
        );

        for (int i = 0; i < coll.Length; i++)
        {
            GameObject obj = coll[i].gameObject;
            FoodTruckBrazierSlot slot = obj.AddComponent<FoodTruckBrazierSlot>();
            obj.transform.parent = m_MachineObj.transform;
            obj.transform.localPosition = m_SlotPos[i];

            obj.name = MachineItems.M_21003 + "_" + i;
            // Each slot gets its own MachineInfo, built from the same machine data.
            MachineInfo info = new MachineInfo(machine);

            // Only the first SlotCount colliders are active. For example, with SlotCount 4, slots
            // 4 and 5 are created with their colliders disabled.
            if (i < machine.SlotCount)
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
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            // The loop stops at the first slot matching the collision target, whether or not the
            // drop succeeded.
            if (m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
                {
                    GameManager.Instance.DeleteSelectObj("success");
                }
                break;
            }
        }
    }

    public void PauseSound()
    {
        foreach (var item in m_SlotList)
        {
            item.PauseSound();
        }
    }

    public void ResumeSound()
    {
        foreach (var item in m_SlotList)
        {
            item.ResumeSound();
        }
    }
}
