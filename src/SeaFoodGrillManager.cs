/*
 * Builds the seafood grill machine from its stored levels and turns each sprite under the grill
 * into a SeaFoodGrillSlot. It then sends drop collisions to the slot that was hit and passes pause
 * and resume calls on to every slot's sound. InitSeaFoodManager must run before the other methods,
 * because it fills m_SlotList.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class SeaFoodGrillManager : MonoBehaviour
{
	static SeaFoodGrillManager _instance = null;

	static public SeaFoodGrillManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (SeaFoodGrillManager)FindObjectOfType(typeof(SeaFoodGrillManager));
				if (_instance == null)
				{
					GameObject container = new GameObject("SeaFoodGrillManager");
					_instance = (SeaFoodGrillManager)container.AddComponent(typeof(SeaFoodGrillManager));
				}
			}
			return _instance;
		}
	}


    GameObject m_GrillObj = null;
    Spine.Unity.SkeletonAnimation m_Ani = null;

    /// <summary>
    /// Local positions of the slots by index, rows of two with a z of -3, -2 and -1. A slot's index
    /// is its place after the sprites are sorted by name, so the grill needs no more than six
    /// sprite children.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[] {
        new Vector3(-90.94117f, -72.58476f, -3f),
        new Vector3(67.87999f, -76.75949f, -3f),
        new Vector3(-104.7009f, 27.79095f, -2f),
        new Vector3(37.72261f, 23.70414f, -2f),
        new Vector3(-114.9772f, 113.6518f, -1f),
        new Vector3(11.04567f, 111.9448f, -1f),
    };

    public void InitSeaFoodManager()
    {
        int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_14001.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_14001.ToString());
        MachineStruct master = JsonParse.Instance.GetItemInfo(MachineItems.M_14001, operationLv, slotLv);
        // Both the skin and the slot count come from the master data, so the slot count sets how
        // many slots are open.
        CreateSeaFoodGrill(master.OperationLv);
        CreateSeaFoodSlot(master);
    }

    void CreateSeaFoodGrill(int lv)
    {
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_14001.ToString() + "_grill");
        m_GrillObj = (GameObject)Instantiate(obj);
        m_GrillObj.transform.position = new Vector3(148, -103, -130);
		MyAssetBundle.ChangeShader (m_GrillObj);
		m_Ani = m_GrillObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
		m_Ani.state.SetAnimation (0, "1_wait", true);
		m_Ani.skeleton.SetSkin ("grill_" + lv);
    }

    void CreateSeaFoodSlot(MachineStruct machine)
    {
        tk2dSprite[] objAry = m_GrillObj.GetComponentsInChildren<tk2dSprite>();
        // Sorting by name gives a fixed order, so each sprite always gets the same index, position
        // and M_14001_i name.
        Array.Sort(objAry, delegate (tk2dSprite a, tk2dSprite b)
		{
			return string.Compare(a.name, b.name);
		});
        for (int i = 0; i < objAry.Length; ++i)
        {
            GameObject slot = objAry[i].gameObject;
            SeaFoodGrillSlot comp = slot.AddComponent<SeaFoodGrillSlot>();

            slot.transform.parent = m_GrillObj.transform;
            slot.transform.localPosition = m_SlotPos[i];
            slot.name = MachineItems.M_14001.ToString() + "_" + i.ToString();
            // Each slot gets its own MachineInfo built from the same master, so inputs added to
            // one slot do not affect another.
            MachineInfo mInfo = new MachineInfo(machine);
            // Slots at an index below SlotCount start open, and the rest start locked.
            if (i < machine.SlotCount)
            {
                comp.InitSeaFoodGrillSlot(mInfo, i, true);
            }
            else
            {
				comp.InitSeaFoodGrillSlot (mInfo, i, false);
            }
            m_SlotList.Add(comp);
        }
    }

    public void CheckCollisionSeaFoodGrill()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            // Only the slot that matches GameManager's collision object is tried. If Collision
            // accepts the item, the held object is deleted with "success" and the loop stops at
            // that slot either way.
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

    public List<SeaFoodGrillSlot> m_SlotList = new List<SeaFoodGrillSlot>();

    public void PauseSound() {
        foreach (var slot in m_SlotList) {
            slot.PauseSound();
        }
    }

    public void ResumeSound() {
        foreach (var slot in m_SlotList) {
            slot.ResumeSound();
        }
    }
}
