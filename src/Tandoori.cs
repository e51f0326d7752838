/*
 * Builds six slot objects from one prefab, places each at a fixed local position under this
 * object, and forwards pause and resume to them. Each slot gets its own MachineInfo built from the
 * same MachineStruct, and only the first SlotCount slots are set up as active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 커리 가게 탄도리 전자레인지 그룹 클래스
/// </summary>
public class Tandoori : MonoBehaviour
{
    /// <summary>
    /// There is one entry per slot. The loop in InitTandoori indexes all six, so this array's
    /// length and that loop bound must match.
    /// </summary>
    private Vector3[] m_SlotPos = new Vector3[]
    {
        new Vector3(306.0f, -196.0f, -150.0f),  // top_left
        new Vector3(464.0f, -211.0f, -150.0f),  // top_right
        new Vector3(275.0f, -89.0f, -145.0f),   // center_left
        new Vector3(423.0f, -104.0f, -145.0f),  // center_right
        new Vector3(243.0f, 7.0f, -140.0f),     // bottom_left
        new Vector3(383.0f, -9.0f, -140.0f)     // bottom_right
    }; 

    /// <summary>
    /// Holds the slots in index order, the same order as their names and positions.
    /// </summary>
    public List<TandooriSlot> m_SlotList = new List<TandooriSlot>(); // 출력시 차례로 출력하기위한 리스트

    public void InitTandoori(ModelManager model, MachineStruct machine)
    {
        // slot prefab load
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_7001_Slot");

        // slot setting
        for (int i = 0; i < 6; i++)
        {
            string name = "M_7001_" + i;

            GameObject slot = Instantiate(prefab);
            TandooriSlot slotinfo = slot.AddComponent<TandooriSlot>();

            slot.transform.parent = gameObject.transform;
            slot.transform.localPosition = m_SlotPos[i];
            slot.name = name;

            // A new MachineInfo for each slot keeps the slots' cooking state separate.
            MachineInfo slotmachine = new MachineInfo(machine);

            // Example: a SlotCount of 4 makes slots 0 to 3 active and slots 4 and 5 inactive; with
            // six or more, all six are active.
            if (i < machine.SlotCount)
            {
                slotinfo.InitTandooriSlot(slotmachine, i, true);
            }
            else
            {
                slotinfo.InitTandooriSlot(slotmachine, i, false);
            }

            m_SlotList.Add(slotinfo);
        }

        MyAssetBundle.ChangeShader(gameObject);
    }

    public void Pause()
    {
        // Forwards to every slot in list order, inactive ones included.
        for(int i=0; i<m_SlotList.Count; ++i)
        {
            m_SlotList[i].Pause();
        }
    }

    public void Resume()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            m_SlotList[i].Resume();
        }
    }
}
