/*
 * Builds the dimsum steamer: it places the machine, sets its skin and looping animation, and
 * creates five slot objects at fixed offsets. With machine data, the first SlotCount slots work
 * and the rest are covered. Without it, every slot is covered. When GameManager reports a drop,
 * CheckCollisionDimsumSlot passes it to the matching slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class DimsumSteamer : MonoBehaviour {
    const int MAX_DIMSUM_SLOT = 5;

	private Spine.Unity.SkeletonAnimation m_Ani;

    /// <summary>
    /// Indexed by loop counter i in CreateSteamSlot; the five entries line up with MAX_DIMSUM_SLOT.
    /// </summary>
    Vector3[] m_SlotPos = { new Vector3(-26, -68, -5), // Bottom_Left
                            new Vector3(-102, 9, -3),    // Center_Left
                            new Vector3(96, -54, -4),  // Bottom_Right
                            new Vector3(-25, 71, -1),    // Top
                            new Vector3(91, 34, -2)  // Center_Right          
                            };
    List<DimsumSlot> m_SlotList = new List<DimsumSlot>();

    public void InitDimsumSteamer(MachineStruct info)
    {
        // y값이 이상하게되길래 150을 빼줌, 때문에 위치를 잡아줘야 함
        gameObject.transform.position = new Vector3(585, -124, -150);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndDimsumSteamerMotion;
        m_Ani.skeleton.SetToSetupPose();
        // Without machine data, the steamer shows the level 1 skin, idles, and covers every slot
        // with a null machine.
        if (info == null)
        {
            m_Ani.skeleton.SetSkin(1.ToString());
            m_Ani.state.SetAnimation(0, "0_wait", true);
            CreateSteamSlot(0, info);
        }
        else
        {
            m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
            m_Ani.state.SetAnimation(0, "1_play", true);
            CreateSteamSlot(info.SlotCount, info);
            CreateSmoke();
        }

        MyAssetBundle.ChangeShader(this.gameObject);
    }

	void EndDimsumSteamerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
		m_Ani.skeleton.SetToSetupPose();
    }

    void CreateSteamSlot(int cnt, MachineStruct info)
    {
        GameObject normalSlot = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DimsumSlot");
        GameObject coverSlot = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DimsumSlot_Cover");

        // Always five slots. For example, SlotCount 3 opens Bottom_Left, Center_Left and
        // Bottom_Right and covers Top and Center_Right; a count above five still gives five.
        for (int i = 0; i < MAX_DIMSUM_SLOT; i++)
        {
            GameObject slot = (GameObject)Instantiate(normalSlot);
            DimsumSlot dimsumSlot = slot.AddComponent<DimsumSlot>();

            slot.transform.parent = gameObject.transform;
            slot.transform.localPosition = m_SlotPos[i];

            if(info == null){
                dimsumSlot.InitDimsumSlot(null, i, coverSlot);
            }else{
                // Every slot gets its own MachineInfo built from the shared struct, so each clears
                // and fills a separate instance.
                MachineInfo machineInfo = new MachineInfo(info);
                if(i < cnt)
                    dimsumSlot.InitDimsumSlot(machineInfo, i, null);
                else
                    dimsumSlot.InitDimsumSlot(machineInfo, i, coverSlot);
            }

            m_SlotList.Add(dimsumSlot);
        }
    }

    void CreateSmoke()
    {
        GameObject normalSlot = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "DimsumSmoke");
        GameObject slot = (GameObject)Instantiate(normalSlot);
        slot.transform.parent = gameObject.transform;
        slot.transform.localPosition = new Vector3(0, 0, -10);
    }

    public void CheckCollisionDimsumSlot()
    {
        // Finds the slot GameManager marks as collided and offers it the selected object's name.
        // The selected object is deleted with 'success' only if the slot accepts it, and the
        // search stops at the first match.
        for(int i = 0; i < m_SlotList.Count; i++)
        {
            if(m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if(m_SlotList[i].Collision(GameManager.Instance.m_SelectObj.name))
                    GameManager.Instance.DeleteSelectObj("success");
                break;
            }
        }
    }
}
