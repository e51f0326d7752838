/*
 * Builds a grill with six BurgerGrillSlot children and forwards sound pause and resume to each of
 * them. InitBurgerGrill sets the grill's fixed position, looping wait clip and OperationLv skin,
 * then instantiates one prefab per slot, each with its own MachineInfo built from the same
 * MachineStruct.
 */
using UnityEngine;
using System.Collections.Generic;

public class BurgerGrill : MonoBehaviour
{
    const int MAX_BURGERGRILL_SLOT = 6;
    Spine.Unity.SkeletonAnimation m_Ani;
    /// <summary>
    /// Local positions by slot index, in three rows of two.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[MAX_BURGERGRILL_SLOT] 
    { 
        new Vector3(-86.1364746f, -30.1794395f, -3.0f), 
        new Vector3(62.1336365f, -30.513948f, -3.0f),
        new Vector3(-37.6974564f, 56.5301704f, -2.0f),
        new Vector3(97.1675110f, 56.7392197f, -2.0f),
        new Vector3(7.285889f, 130.782318f, -1.0f),
        new Vector3(125.047508f, 130.573303f, -1.0f)
    };

    public List<BurgerGrillSlot> m_SlotList = new List<BurgerGrillSlot>();

    public void InitBurgerGrill(ModelManager model, MachineStruct machine)
    {
        gameObject.transform.position = new Vector3(-300.0f, -126.0f, -140.0f);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.SetAnimation(0, "grill_wait", true);
        m_Ani.skeleton.SetSkin(machine.OperationLv.ToString());

        for (int i = 0; i < MAX_BURGERGRILL_SLOT; i++)
        {
            // Prefab names count from 1, e.g. i = 2 loads "M_12001_3".
            string sname = MachineItems.M_12001.ToString() + "_" + (i + 1);
            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), sname);
            GameObject slot = (GameObject)Instantiate(prefab);
            BurgerGrillSlot burgerslot = slot.AddComponent<BurgerGrillSlot>();
            slot.transform.parent = gameObject.transform;
            slot.transform.localPosition = m_SlotPos[i];
            slot.name = sname;
            MachineInfo mi = new MachineInfo(machine);
            // Only the first SlotCount slots are opened; the rest are passed false, which disables
            // their collider.
            if (i < machine.SlotCount)
                burgerslot.InitBurgerGrillSlot(mi, i, true);
            else
                burgerslot.InitBurgerGrillSlot(mi, i, false);
            m_SlotList.Add(burgerslot);
        }

        MyAssetBundle.ChangeShader(gameObject);
    }

    public void PauseSound()
    {
        foreach (BurgerGrillSlot slot in m_SlotList)
        {
            slot.PauseSound();
        }
    }

    public void ResumeSound()
    {
        foreach (BurgerGrillSlot slot in m_SlotList)
        {
            slot.ResumeSound();
        }
    }
}
