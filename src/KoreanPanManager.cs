/*
 * Builds the Korean pan station and keeps its list of pans. InitKoreanPanManager reads the M_10002
 * machine record at the saved operation and slot levels, then creates a stove and a pan for each
 * slot plus one fire button whose animation is named after the slot count. When DeleteKoreanPan
 * removes a pan, a new one is built in the same slot from a record read again.
 * CheckCollisionKoreanPan lets the pan that is GameManager's collision object try to take the
 * selected object.
 */
using System.Collections.Generic;
using UnityEngine;

public class KoreanPanManager : MonoBehaviour
{
    private const int MAX_KOREAN_PAN = 6;

    private static KoreanPanManager _instance = null;
    public static KoreanPanManager Instance // singleton pattern
    {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(KoreanPanManager)) as KoreanPanManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("KoreanPanManager");
                    _instance = go.AddComponent(typeof(KoreanPanManager)) as KoreanPanManager;
                }
            }
            return _instance;
        }
    }

	private void OnDestroy()
    {
        _instance = null;
	}

    /// <summary>
    /// Indexed by slot id; the three arrays have six entries each, covering ids 0 to 5 in pairs per
    /// row.
    /// </summary>
    Vector3[] m_StovePos = new Vector3[] {
        new Vector3 (196.4f, -167.9f, -149f), new Vector3 (332.4f, -169.2f, -149f),
        new Vector3 (187f, -76.7f, -144f), new Vector3 (309f, -79f, -144f),
        new Vector3 (174.8f, 3.9f, -139f), new Vector3 (286.9f, 2.2f, -139f)
    };

    Vector3[] m_KoreanPanPos = new Vector3[] {
        new Vector3 (208.8f, -176.6f, -150f), new Vector3 (348.4f, -178.2f, -150f),
        new Vector3 (195.1f, -79.8f, -145f), new Vector3 (325.4f, -81.2f, -145f),
        new Vector3 (179.4f, 6.2f, -140f), new Vector3 (295.7f, 4.1f, -140f)
    };

    /// <summary>
    /// Pairs shrink from full scale to 0.9 and then 0.8.
    /// </summary>
    Vector3[] m_Scale = new Vector3[] {
        new Vector3 (1, 1, 1), new Vector3 (1, 1, 1),
        new Vector3 (0.9f, 0.9f, 1), new Vector3 (0.9f, 0.9f, 1),
        new Vector3 (0.8f, 0.8f, 1), new Vector3 (0.8f, 0.8f, 1)
    };

    /// <summary>
    /// Replacement pans are appended, so list order does not follow slot id after a pan is
    /// replaced.
    /// </summary>
    public List<KoreanPan> m_KoreanPanList = new List<KoreanPan>();

    public void InitKoreanPanManager()
    {
        int itemLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_10002.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_10002.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_10002, itemLv, slotLv);

        // One loaded prefab is shared by every pan built here.
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanPan");
        CreateGasStove(machine.SlotCount);
        CreateFireBtn(machine.SlotCount);
        for (int i = 0; i < machine.SlotCount; ++i)
        {
            CreateKoreanPan(i, machine, prefab);
        }
    }

    void CreateGasStove(int cnt)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanRangeFire");

        for (int i = 0; i < cnt; ++i)
        {
            GameObject newObj = (GameObject)Instantiate(prefab);
            newObj.transform.localPosition = m_StovePos[i];
            newObj.transform.localScale = m_Scale[i];
            MyAssetBundle.ChangeShader(newObj);

            Spine.Unity.SkeletonAnimation spine = newObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            spine.state.SetAnimation(0, "range_fire", true);
        }
    }

    void CreateFireBtn(int cnt)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanRangeBtn");

        GameObject newObj = (GameObject)Instantiate(prefab);
        newObj.transform.localPosition = new Vector3(286.2f, -251f, -140f);
        MyAssetBundle.ChangeShader(newObj);

        Spine.Unity.SkeletonAnimation spine = newObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // The animation name is the slot count, so 4 slots play the animation named 4.
        spine.state.SetAnimation(0, cnt.ToString(), true);
    }

    private void CreateKoreanPan(int idx, MachineStruct machine, GameObject prefab)
    {
        GameObject newObj   = (GameObject)Instantiate(prefab);
        // Each pan gets its own MachineInfo built from the record.
        MachineInfo info    = new MachineInfo(machine);
        KoreanPan pan       = newObj.AddComponent<KoreanPan>();
        pan.InitKoreanPan(info, idx, m_KoreanPanPos[idx], m_Scale[idx]);
        
        m_KoreanPanList.Add(pan);
    }

    public void DeleteKoreanPan(KoreanPan pan)
    {
        // The id is read before removal so the new pan takes the same position and scale.
        int id = pan.m_SlotID;
        m_KoreanPanList.Remove(pan);
        NewKoreanPan(id);
    }

    void NewKoreanPan(int id)
    {
        ModelManager model  = ModelManager.Instance;
        int itemLv          = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_10002.ToString());
        int slotLv          = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_10002.ToString());
        // Levels are read again, so a new pan reflects the levels at the time it replaces the old
        // one.
        MachineStruct info  = JsonParse.Instance.GetItemInfo(MachineItems.M_10002, itemLv, slotLv);
        GameObject prefab   = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "KoreanPan");
        CreateKoreanPan(id, info, prefab);
    }

    public void CheckCollisionKoreanPan()
    {
        for (int i = 0; i < m_KoreanPanList.Count; ++i)
        {
            // Only the pan that is GameManager's collision object is tried, and the loop stops
            // there whether or not it accepts.
            if (m_KoreanPanList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_KoreanPanList[i].Collision(GameManager.Instance.m_SelectObj))
                {
                    // On acceptance the selected object is deleted through GameManager with the
                    // success message.
                    GameManager.Instance.DeleteSelectObj("success");
                }
                break; 
            }
        }
    }
}
