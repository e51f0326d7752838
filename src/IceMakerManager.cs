/*
 * Builds the ice machine object, creates one clickable slot per machine slot, and forwards pause,
 * resume and clicks to those slots. InitIceMaker reads the stored operation and slot levels and
 * fetches the machine data for them. It then starts the back, light and front animations and
 * creates each slot with its own MachineInfo at a fixed position under the machine. CheckClickIce
 * hit-tests the pointer and calls CreateStuff on the slot whose object was hit.
 */
using UnityEngine;

using Spine.Unity;


using System.Collections.Generic;

public class IceMakerManager : MonoBehaviour
{
    private static IceMakerManager _instance = null;
    /// <summary>
    /// Lazy singleton: the first access reuses an IceMakerManager found in the scene or creates a
    /// new object holding one.
    /// </summary>
    public static IceMakerManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(IceMakerManager)) as IceMakerManager;
                if (_instance == null)
                {
                    GameObject manager_container = new GameObject("IceMakerManager");
                    _instance = manager_container.AddComponent(typeof(IceMakerManager)) as IceMakerManager;
                }
            }
            return _instance;
        }
    }

    private GameObject m_IceMaker = null;

    /// <summary>
    /// Local slot positions indexed by slot number; there are five entries, so a SlotCount above 5
    /// throws in CreateIceMakerSlot.
    /// </summary>
    private Vector3[] m_IcePos = {
        new Vector3(28.29f, -35.1f, -10.0f),
        new Vector3(133.4f, -32.89f, -10.0f),
        new Vector3(-77.3f, -32.89f, -10.0f),
        new Vector3(-29.5f, -9.0f, -5.0f),
        new Vector3(78.89f, -9.0f, -5.0f)
    };

    /// <summary>
    /// Filled in slot order by CreateIceMakerSlot; Pause, Resume and clicks all go through this
    /// list.
    /// </summary>
    private List<IceMakerSlot> m_IceMakerSlotList = new List<IceMakerSlot>();

    public void Pause()
    {
        for(int i = 0; i < m_IceMakerSlotList.Count; i++)
        {
            m_IceMakerSlotList[i].Pause();
        }
    }

    public void Resume()
    {
        for (int i = 0; i < m_IceMakerSlotList.Count; i++)
        {
            m_IceMakerSlotList[i].Resume();
        }
    }

    public void InitIceMaker()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IceMaker");
        
        m_IceMaker = GameObject.Instantiate(prefab);
        m_IceMaker.transform.localPosition = new Vector3(-493.8f, -456.4f, -70f);
        
        SkeletonAnimation backAni = m_IceMaker.transform.Find("Back").gameObject.GetComponent<SkeletonAnimation>();
        backAni.state.SetAnimation(0, "play", true);
        
        SkeletonAnimation lightAni = m_IceMaker.transform.Find("Light").gameObject.GetComponent<SkeletonAnimation>();
        lightAni.state.SetAnimation(0, "play", true);

        SkeletonAnimation frontAni = m_IceMaker.transform.Find("Front").gameObject.GetComponent<SkeletonAnimation>();

        int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_20001.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_20001.ToString());

        MachineStruct info = JsonParse.Instance.GetItemInfo(MachineItems.M_20001, operationLv, slotLv);

        frontAni.state.ClearTrack(0);
        frontAni.skeleton.SetToSetupPose();
        // The front animation is chosen by level; for example, OperationLv 2 plays "play_lv2".
        frontAni.state.SetAnimation(0, "play_lv"+ info.OperationLv, true);

        MyAssetBundle.ChangeShader(m_IceMaker);

        GameObject iceStuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IceStuff");

        for(int i = 0; i < info.SlotCount; i++)
        {
            CreateIceMakerSlot(i, info, iceStuffPrefab);
        }
    }

    /////////////////////////////////////////////////////////////////

    private void CreateIceMakerSlot(int idx, MachineStruct machine, GameObject prefab)
    {
        GameObject newObj = GameObject.Instantiate(prefab);

        // Each slot gets its own MachineInfo built from the shared machine data, so slots keep
        // separate state.
        MachineInfo info = new MachineInfo(machine);
        IceMakerSlot slot = newObj.AddComponent<IceMakerSlot>();
        slot.InitIceMakerSlot(info, idx, m_IcePos[idx], m_IceMaker.transform);

        m_IceMakerSlotList.Add(slot);
    }

    /////////////////////////////////////////////////////////////////

    public void CheckClickIce()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // A zero-direction 2D raycast returns the collider lying under the point itself.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

        if (hit.collider != null)
        {
            for (int i = 0; i < m_IceMakerSlotList.Count; i++)
            {
                if (hit.collider.gameObject == m_IceMakerSlotList[i].gameObject)
                {
                    m_IceMakerSlotList[i].CreateStuff();
                    // Stops at the first matching slot.
                    break;
                }
            }
        }
    }
}
