/*
 * Builds the gas stove's burners for a machine: one fire for each used slot, a cover over each
 * unused slot index up to six, and one PastaPan per used slot. Each object is placed from parallel
 * per-slot position and scale tables. The pans it creates are kept in m_PanList, which the sound
 * pause and resume calls walk. DeletePan swaps a given pan for a fresh one in the same slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class GasStove : MonoBehaviour
{
    /// <summary>
    /// The tables below each have MAX_COVER entries indexed by slot, so a machine's SlotCount must
    /// not exceed six.
    /// </summary>
    private const int MAX_COVER = 6;

    private Vector3[] m_CoverPos =
    {
        new Vector3(0f, 0f, 0f),
        new Vector3(404.5f, -223.5f, -150f),
        new Vector3(252.4f, -135.2f, -150f),
        new Vector3(368.7f, -135.9f, -150f),
        new Vector3(229.8f, -58.1f, -150f),
        new Vector3(336.7f, -59.6f, -150f),
    };

    private Vector3[] m_FirePos =
    {
        new Vector3(272.2f, -210.6f, -150f),
        new Vector3(403.6f, -213.5f, -150f),
        new Vector3(248.5f, -128.8f, -150f),
        new Vector3(369, -128.7f, -150f),
        new Vector3(227.3f, -52.3f, -150f),
        new Vector3(335.4f, -53.5f, -150f)
    };

    private Vector3[] m_PanPos =
    {
        new Vector3(268f, -220f, -160f),
        new Vector3(402.4f, -219.2f, -160f),
        new Vector3(246.5f, -132.1f, -158f),
        new Vector3(365.4f, -131.2f, -158f),
        new Vector3(224.5f, -54.6f, -156f),
        new Vector3(336.4f, -55.5f, -156f)
    };

    private Vector3[] m_Scale =
    {
        new Vector3(1.2f, 1.2f, 1f),
        new Vector3(1.2f, 1.2f, 1f),
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 1f, 1f),
        new Vector3(0.9f, 0.9f, 1f),
        new Vector3(0.9f, 0.9f, 1f),
    };

    public List<PastaPan> m_PanList = new List<PastaPan>();

    public void PauseSound()
    {
        for(int i=0;i<m_PanList.Count;++i)
        {
            m_PanList[i].PauseSound();
        }
    }

    public void ResumeSound()
    {
        for (int i = 0; i < m_PanList.Count; ++i)
        {
            m_PanList[i].ResumeSound();
        }
    }

    public void InitGasStove(MachineStruct machine)
    {
        for (int i = 0; i < machine.SlotCount; ++i)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(
                GameExtern.Instance.GetAreaString(),
                "StoveFire");

            GameObject fire = GameObject.Instantiate(prefab);

            fire.transform.position = m_FirePos[i];
            fire.transform.localScale = m_Scale[i];

            MyAssetBundle.ChangeShader(fire);
        }

        // Covers start at index SlotCount. For example, SlotCount 2 loads StoveCover_2 through
        // StoveCover_5 and places each at m_CoverPos of the same index.
        for (int i = 0; i < MAX_COVER; ++i)
        {
            if(i < machine.SlotCount)
            {
                continue;
            }
            else
            {
                GameObject prefab = MyAssetBundle.LoadPrefab(
                GameExtern.Instance.GetAreaString(),
                ("StoveCover_" + i));

                GameObject cover = GameObject.Instantiate(prefab);
                cover.transform.position = m_CoverPos[i];
            }
        }

        for (int i = 0; i < machine.SlotCount; ++i)
        {
            CreatePan(i, machine);
        }



    }

    public void CreatePan(int idx,MachineStruct machine)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(
                GameExtern.Instance.GetAreaString(),
                "PastaPan");

        GameObject pan = GameObject.Instantiate(prefab);
        // Fires and covers take world positions, but the pan is parented to the stove and placed
        // by localPosition.
        pan.transform.parent = gameObject.transform;
        pan.transform.localPosition = m_PanPos[idx];
        pan.transform.localScale = m_Scale[idx];

        PastaPan pasta = pan.AddComponent<PastaPan>();

        // Each pan gets a new MachineInfo built from the machine data.
        MachineInfo info = new MachineInfo(machine);

        pasta.InitPastaPan(info, idx);

        m_PanList.Add(pasta);
        
    }

    public void DeletePan(PastaPan pan)
    {
        // The slot id is read before removal so the replacement pan lands in the same slot. The
        // removed pan's GameObject is not destroyed here.
        int new_id = pan.m_SlotID;

        m_PanList.Remove(pan);

        NewPan(new_id);
    }

    private void NewPan(int new_id)
    {
        // The replacement is built from the M_2002 operation and slot levels read now from
        // ModelManager, not from the MachineStruct passed to InitGasStove.
        ModelManager model = ModelManager.Instance;

        int lv = model.GetItemData().GetOperationLv(
            MachineItems.M_2002.ToString());

        int slot = model.GetItemData().GetSlotLv(
            MachineItems.M_2002.ToString());

        MachineStruct machine =
            JsonParse.Instance.GetItemInfo(
                MachineItems.M_2002,
                lv,slot);

        CreatePan(new_id,machine);
    }
}
