/*
 * Sets up the noodle machine. It positions and skins its own Spine back layer and a separate front
 * layer by operation level. It then creates one NoodleSlot child per machine slot and keeps them
 * in m_SlotList. Pause, Resume and the sound calls forward to every slot, and a click on the
 * machine selects the finished product nearest the pointer.
 */
using System.Collections.Generic;
using UnityEngine;

public class Noodle : MonoBehaviour
{
    /// <summary>
    /// Local positions for up to four slots, so SlotCount must be at most four.
    /// </summary>
    private Vector3[] m_SlotPos =
    {
        new Vector3(-50f,13f,-4f),
        new Vector3(49f,13f,-3f),
        new Vector3(-87f,84f,-2f),
        new Vector3(6,84f,-1f)
    };

    private List<NoodleSlot> m_SlotList = new List<NoodleSlot>();

    public void Pause()
    {
        for(int i=0;i<m_SlotList.Count;++i)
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

    public void PauseSound()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            m_SlotList[i].PauseSound();
        }
    }

    public void ResumeSound()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            m_SlotList[i].ResumeSound();
        }
    }

    public void InitNoodle(ModelManager model, MachineStruct machine)
    {
        // CreateBack also moves this machine to its fixed world position before the slots are
        // attached to it as children.
        CreateBack(machine.OperationLv);
        CreateFront(machine.OperationLv);

        // ClickNoodleMachine passes this name to the tutorial manager, so it gives the expected
        // result only after InitNoodle has run.
        gameObject.name = MachineItems.M_2001.ToString();

        for (int i = 0; i < machine.SlotCount; ++i)
        {
            GameObject prefab = MyAssetBundle.LoadPrefab(
                GameExtern.Instance.GetAreaString(),
                "Noodle_Slot");

            GameObject slot = GameObject.Instantiate(prefab);

            NoodleSlot noodle = slot.AddComponent<NoodleSlot>();

            slot.transform.parent = gameObject.transform;
            slot.transform.localPosition = m_SlotPos[i];

            MachineInfo info = new MachineInfo(machine);
            
            noodle.InitNoodleSlot(info,i);

            m_SlotList.Add(noodle);
        }

        MyAssetBundle.ChangeShader(gameObject);
    }

    private void CreateBack(int lv)
    {
        gameObject.transform.position = 
            new Vector3(630f,-302f, -150f);

        Spine.Unity.SkeletonAnimation ani =
            gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();

        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "1_wait", true);
    }

    private void CreateFront(int lv)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(
            GameExtern.Instance.GetAreaString(),
            "Noodle_Front");

        GameObject front = GameObject.Instantiate(prefab);

        // Levels outside 1 to 3 keep the prefab's own position, but the skin is still named by the
        // level number.
        switch(lv)
        {
            case 1:
                front.transform.position =
                    new Vector3(625f, -535f, -160f);
                break;

            case 2:
                front.transform.position =
                    new Vector3(627f, -535f, -160f);
                break;

            case 3:
                front.transform.position =
                    new Vector3(628f, -535f, -160f);
                break;
        }

        Spine.Unity.SkeletonAnimation ani =
            front.GetComponent<Spine.Unity.SkeletonAnimation>();

        ani.skeleton.SetSkin(lv.ToString());
        ani.state.SetAnimation(0, "animation", true);

        MyAssetBundle.ChangeShader(front);
    }

    public void ClickNoodleMachine()
    {
        // Clicks are ignored when the tutorial manager does not allow this machine's button.
        if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
        {
            return;
        }

        FindNoodle();
    }

    private void FindNoodle()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Only slots that currently hold a product object are measured. A product must be under
        // 100 units from the pointer in the XY plane to be picked.
        int select_idx = -1;
        int max_value = 100;
        int distance = 100;

        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            if (m_SlotList[i].m_ProductObj)
            {
                // The distance is truncated to an int, so 40.7 and 40.2 both become 40. Because
                // the comparison is strict, the earlier slot wins that tie.
                int len = (int)Vector2.Distance(
                    mousePos,
                    m_SlotList[i].m_ProductObj.transform.position);

                if (len >= distance) continue;

                if (len < max_value)
                {
                    max_value = len;
                    select_idx = i;
                }
            }
        }

        // Nothing is selected when no product is close enough.
        if (select_idx == -1) return;

        GameManager.Instance.SelectObject(
            m_SlotList[select_idx].m_ProductObj);
    }
}
