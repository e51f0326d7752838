/*
 * Holds one level of the fire pot, which has two places for a finished dough bowl. InitFirePotSlot
 * marks both places free, then either hides the cover for an open level or disables its collider
 * for a locked one. The trigger callbacks report a waiting bowl with finished goods to GameManager
 * as a drop target. Collision then validates and places the bowl and attaches a MyCallBack whose
 * messages go to Moving. A place is marked taken on placement and freed when Moving receives
 * success.
 */
using UnityEngine;
using System.Collections.Generic;

public class PizzaFirePotSlot : MonoBehaviour
{
    /// <summary>
    /// true means the place is free; each index matches the entry at the same index in m_Pos.
    /// </summary>
    private bool[] m_Empty = new bool[2];
    private List<Vector3> m_Pos;
    private int m_FloorID;

    private byte[] _maketime = null;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    #region Init
    public void InitFirePotSlot(int slot, int maketime, List<Vector3> pos, bool show)
    {
        for (int i = 0; i < m_Empty.Length; i++)
        {
            m_Empty[i] = true;
        }

        m_Pos = pos;
        m_FloorID = slot;

        // When show is false, the level is open: the cover renderer is hidden and z is set to 0. A
        // locked level keeps its cover but loses its collider, so no triggers reach it.
        if (!show)
        {
            gameObject.GetComponent<MeshRenderer>().enabled = false;
            Vector3 pos2 = gameObject.transform.localPosition;
            pos2.z = 0;
            gameObject.transform.localPosition = pos2;
        }
        else
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    #endregion

    public bool Collision(GameObject obj)
    {
        DoughBowl bowl = obj.GetComponent<DoughBowl>();
        if (bowl == null)
        {
            return false;
        }

        if (bowl.m_CompleteGoods == GoodsItems.None)
        {
            // 완성품이 없다.
            return false;
        }

        // A bowl whose m_FloorID is not -1 is already on a level; a set m_PosID sends the bowl
        // back to that same place index.
        if (bowl.m_FloorID != -1)
        {
            // 이미 반죽기(위)에 올라가 있음
            return false;
        }

        int index = -1;
        if (bowl.m_PosID != -1)
        {
            // 이미 반죽통(아래)에 올라가 있는 경우 해당 위치에 놓아야 경우
            index = bowl.m_PosID;
        }
        else
        {
            // 처음으로 이동하는 경우 빈자리에 놓는다.
            index = GetEmptyIndex();
        }

        if (index == -1)
        {
            // 자리가 없다.
            return false;
        }

        // Only bowls whose name contains B_17001 are placed; any other bowl with goods is refused
        // even when a place is free.
        if (obj.name.Contains("B_17001"))
        {
            obj.transform.localPosition = m_Pos[index];
            obj.transform.localScale = new Vector3(1, 1, 1);
            m_Empty[index] = false;
            bowl.SetDataWithFirePot(m_FloorID, index);

            MyCallBack call = bowl.gameObject.AddComponent<MyCallBack>();
            call.SetCallBackWithGameobject(Moving, obj);

            Sound.Play(SND.PIZZA_MOVE_1_SND);
            return true;
        }


        return false;
    }


    void Moving(string str, GameObject obj)
    {
        DoughBowl bowl = obj.GetComponentInChildren<DoughBowl>();
        if (bowl == null)
        {
            return;
        }

        if (str.Equals("catch"))
        {
            bowl.SetCatch(true);
        }
        else
        {
            bowl.SetCatch(false);
        }

        // Any message other than catch clears the catch flag, and only success frees the place,
        // whose index is read back from the bowl's m_PosID.
        if (str.Equals("success"))
        {
            // 옮기기 끝났으면 건드릴수 있도록 한다.
            m_Empty[bowl.m_PosID] = true;
        }
    }

    int GetEmptyIndex()
    {
        // Returns the lowest free index: with [false, true] it returns 1, and with both places
        // taken it returns -1.
        for (int i = 0; i < m_Empty.Length; i++)
        {
            if (m_Empty[i])
            {
                return i;
            }
        }

        return -1;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (GetEmptyIndex() == -1)
        {
            // 자리가 없다.
            return;
        }

        // 이동중에는 충돌 하지 않도록 한다.
        if (GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }

        // Colliders with S_ or Corver in their names are ignored, and only B_ objects go on to the
        // bowl checks.
        if (col.name.Contains("S_") || col.name.Contains("Corver"))
        {
            return;
        }

        if (col.gameObject.name.Contains("B_"))
        {
            DoughBowl bowl = col.GetComponentInChildren<DoughBowl>();
            if (bowl == null)
            {
                return;
            }

            if (bowl.m_CurMotion != DOUGH_BOWL_MOTION.WAIT)
            {
                return;
            }

            if (bowl.m_CompleteGoods != GoodsItems.None)
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
        {
            // 이동중에는 충돌 하지 않도록 한다.
            return;
        }

        // Repeats the enter checks every frame while the colliders overlap, so a bowl that later
        // reaches WAIT or gains finished goods still gets reported.
        OnTriggerEnter2D(col);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }

        GameManager.Instance.TriggerExit(gameObject);
    }

    void Selected()
    {

    }

    void UnSelected()
    {

    }
}
