/*
 * Builds the ramen induction base and the pans for machine M_9002 from the saved operation and
 * slot levels and the JSON machine data. It replaces a pan in the same slot after a successful
 * pickup, and routes drop commits to the pan GameManager marks as collided. With show false, only
 * the idle base is created and no pans are built.
 */
using System.Collections.Generic;
using UnityEngine;

public class RicePanManager : MonoBehaviour {

    static RicePanManager _instance = null;

    /// <summary>
    /// Position and scale tables are indexed by slot, so SlotCount must not exceed their four
    /// entries.
    /// </summary>
    Vector3[] m_PenPos = new Vector3[]
    {
        new Vector3(649.2f, -206.2f, -160f),
        new Vector3(799.3f, -205.8f, -159f),
        new Vector3(588.1f, -116.7f, -158f),
        new Vector3(721.5f, -117.1f, -157f)
    };

    Vector3[] m_Scale = new Vector3[]
    {
        new Vector3(0.9f, 0.9f, 1f),
        new Vector3(0.9f, 0.9f, 1f),
        new Vector3(0.8f, 0.8f, 1f),
        new Vector3(0.8f, 0.8f, 1f)
    };

    public List<RicePan> m_PanList = new List<RicePan>();

    /// <summary>
    /// Finds an existing RicePanManager in the scene, or creates one on a new GameObject; OnDestroy
    /// clears the cached reference.
    /// </summary>
    public static RicePanManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RicePanManager)) as RicePanManager;


                if (_instance == null)
                {
                    var container = new GameObject("RicePanManager");
                    _instance = container.AddComponent(typeof(RicePanManager)) as RicePanManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }


    public void PauseSound()
    {

    }

    public void ResumeSound()
    {

    }

    public void InitRicePanManager(bool show)
    {

        if (show)
        {
            int opLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_9002.ToString());
            int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_9002.ToString());
            MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_9002, opLv, slotLv);

            // The base animation depends on the slot count, so it is created before the pans.
            CreateInduction(show, machine.SlotCount);
            GameObject ricepan = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RamenPan");
            for (int i = 0; i < machine.SlotCount; i++)
            {
                CreateRicePan(i, machine, ricepan);
            }

        }
        else
        {
            CreateInduction(show, 0);
        }
    }


    private void CreateInduction(bool show, int slot)
    {
        
        // The base is placed at a fixed world position and is not kept in any field.
        GameObject prefab = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RamenInduction"));
        prefab.transform.position = new Vector3(688f, -299f, -140f);

        Spine.Unity.SkeletonAnimation ani = prefab.GetComponent<Spine.Unity.SkeletonAnimation>();
        ani.skeleton.SetToSetupPose();
        ani.state.ClearTrack(0);
        if (!show)
        {
            ani.state.SetAnimation(0, "0_wait", true);
        }
        else
        {
            // The animation name uses the slot count twice; for example, 3 slots give
            // "3_play_3lv".
            ani.state.SetAnimation(0, slot + "_play_" + slot + "lv", true);
        }
        MyAssetBundle.ChangeShader(prefab);
    }

    /// <summary>
    /// Each pan gets its own MachineInfo, so ingredients never carry over between slots.
    /// </summary>
    private void CreateRicePan(int idx, MachineStruct machine, GameObject prefab)
    {

        GameObject ricePan = Instantiate(prefab);

        MachineInfo info = new MachineInfo(machine);
        RicePan pan = ricePan.AddComponent<RicePan>();
        pan.InitRicePan(info, idx, m_PenPos[idx], m_Scale[idx]);
        m_PanList.Add(pan);
   
    }

    /// <summary>
    /// The replacement pan keeps the old slot index but is appended to the end of m_PanList, so
    /// list order can stop following slot order.
    /// </summary>
    public void DeleteRicePan(RicePan pan)
    {
        int id = pan.m_SlotID;

        m_PanList.Remove(pan);

        NewRicePan(id);
    }

    /// <summary>
    /// Reads the levels again, so a replacement pan reflects the current operation and slot levels.
    /// </summary>
    private void NewRicePan(int id)
    {
        ModelManager model = ModelManager.Instance;
        int opLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_9002.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_9002.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_9002, opLv, slotLv);

        GameObject ricepan = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RamenPan");
        CreateRicePan(id, machine, ricepan);
    }

    /// <summary>
    /// Commits a drop on the pan GameManager marks as collided and removes the held object with
    /// "success" when the pan accepts it; the loop stops at the first matching pan.
    /// </summary>
    public void CheckCollisionRicePan()
    {

        for (int i = 0; i < m_PanList.Count; i++)
        {
            if (m_PanList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_PanList[i].Collision(GameManager.Instance.m_SelectObj))
                {

                    GameManager.Instance.DeleteSelectObj("success");

                }
                break;
            }
        }
    }

}
