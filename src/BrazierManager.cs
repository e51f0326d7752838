/*
 * Builds the grill slots for machine M_10003 using the saved operation and slot levels and the
 * JSON machine data, creating one Brazier per slot with its own MachineInfo. It also routes the
 * commit of a drop to the slot that GameManager marks as collided. Init must be called before
 * CheckCollisionBrizier, because m_SlotList stays empty until Init runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrazierManager : MonoBehaviour
{

    const int MAX_BRAZIER = 3;


    static BrazierManager _instance = null;

    /// <summary>
    /// Init indexes this array by slot, so SlotCount must not exceed its three entries.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[] {
        new Vector3 (785f, -251f, -95f),
        new Vector3 (684f, -140f, -90f),
        new Vector3 (599f, -39f, -85f)
    };

    public List<Brazier> m_SlotList = new List<Brazier>();

    /// <summary>
    /// Finds an existing BrazierManager in the scene, or creates one on a new GameObject; OnDestroy
    /// clears the cached reference so the next access searches again.
    /// </summary>
    public static BrazierManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BrazierManager)) as BrazierManager;

                if (_instance == null)
                {
                    var container = new GameObject("BrazierManager");
                    _instance = container.AddComponent(typeof(BrazierManager)) as BrazierManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Init()
    {
        int opLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_10003.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_10003.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_10003, opLv, slotLv);

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Brazier");

        for (int i = 0; i < machine.SlotCount; i++)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            Brazier donut = obj.AddComponent<Brazier>();
            obj.transform.parent = gameObject.transform;
            obj.transform.localPosition = m_SlotPos[i];
            // Each later slot is 10% smaller: 1.0, 0.9 and 0.8 for slots 0 to 2.
            obj.transform.localScale = new Vector3(1f - (0.1f * i), 1f - (0.1f * i), 1f);
            obj.name = MachineItems.M_10003.ToString() + "_" + (i + 1);

            MachineInfo info = new MachineInfo(machine);

            donut.InitBrazier(info, i);

            m_SlotList.Add(donut);

            Spine.Unity.SkeletonAnimation ani = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            // The base skin is named by the operation level number alone, for example "2".
            ani.skeleton.SetSkin(info.OperationLv.ToString());

            ani.state.SetAnimation(0, "1_play", true);
        }

        MyAssetBundle.ChangeShader(gameObject);

    }


    /// <summary>
    /// Finds the slot GameManager marked as collided and, when its Collision accepts the drop,
    /// tells GameManager to remove the held object with "success". The loop stops at the first
    /// matching slot, whether or not the drop was accepted.
    /// </summary>
    public void CheckCollisionBrizier()
    {

        for (int i = 0; i < m_SlotList.Count; i++)
        {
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
}
