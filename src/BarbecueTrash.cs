/*
 * Runs the trash can that takes discarded objects in the barbecue shop while it is highlighted.
 * InitBarbecueTrash places it and starts it in WAIT. Selected switches it to OPERATION_READY and
 * UnSelected switches it back. Collision accepts a drop only in OPERATION_READY, clears any bowl
 * and returns to WAIT. Both trigger entry and Collision accept ingredients only when IsGabageSauce
 * passes, and SetNotUse turns both off.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

public class BarbecueTrash : MonoBehaviour
{
    enum TRASH_MOTION
    {
        NONE,
        OPERATION_READY,
        WAIT
    }

    SkeletonAnimation m_Ani;
    TRASH_MOTION m_CurMotion;
    /// <summary>
    /// Once SetNotUse sets this, nothing here clears it, so the can ignores triggers and drops from
    /// then on.
    /// </summary>
    bool m_NotUse;
    public void InitBarbecueTrash(Vector3 pos)
    {
        this.gameObject.name = "Trash";

        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        SetTrashMotion(TRASH_MOTION.WAIT);
        this.gameObject.transform.position = pos;
        MyAssetBundle.ChangeShader(this.gameObject);
    }

    /// <summary>
    /// Ignores a request for the current motion, so repeated Selected calls don't restart the
    /// animation. The field starts as NONE, so the first WAIT does play.
    /// </summary>
    void SetTrashMotion(TRASH_MOTION motion)
    {
        if (m_CurMotion == motion)
        {
            return;
        }

        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case TRASH_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "wait", false);
                break;

            case TRASH_MOTION.OPERATION_READY:
                m_Ani.state.SetAnimation(0, "1_operation_ready", false);
                break;
        }
    }

    public void SetNotUse()
    {
        m_NotUse = true;
    }

    public bool Collision(GameObject obj)
    {
        if (m_NotUse)
        {
            return false;
        }

        if (m_CurMotion == TRASH_MOTION.OPERATION_READY)
        {
            // Clean자재가 아닌 다른 자재
            if (obj.name.Contains("S_") && !IsGabageSauce(obj.name))
            {
                return false;
            }

            // A bowl is cleared from its table and removed from the shop's list through a
            // DeleteBowl message before the drop counts.
            if (obj.name.Contains("B_"))
            {
                Bowl bowl = obj.GetComponent<Bowl>();

                if(bowl != null)
                {
                    bowl.ClearTable();
                    ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl", bowl);
                }
            }

            // Every accepted drop returns the can to WAIT, runs the customer garbage check and
            // sets the shop-wide trash flag.
            SetTrashMotion(TRASH_MOTION.WAIT);
            CustomerManager.Instance.CheckGarbageFeature();
            GameManager.Instance.m_UseTrashCan = true;
            Sound.Play(SND.WASTE_SND);

            return true;
        }
        return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (m_NotUse)
        {
            return;
        }

        // The B_ITEM object is never offered to the can.
        if (col.name.Equals("B_ITEM"))
        {
            return;
        }

        // Clean자재가 아닌 다른 자재
        if (col.gameObject.name.Contains("S_") && !IsGabageSauce(col.name))
        {
            return;
        }

        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
    }

    /// <summary>
    /// Strips a _Raw suffix and then treats an item as garbage if it matches a listed barbecue
    /// ingredient or its item info has MaxPriceLevel 0. For example, "S_19010_Raw" becomes
    /// "S_19010" and matches the list. Names not in the list must parse as StuffItems.
    /// </summary>
    bool IsGabageSauce(string name)
    {
        name = name.Replace("_Raw", string.Empty);

        if (GabageStuff(name))
        {
            return true;
        }
        else
        {
            StuffItems item_id = (StuffItems)Enum.Parse(typeof(StuffItems), name);
            if (JsonParse.Instance.GetItemInfo(item_id).MaxPriceLevel == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches by substring, so any name that contains a listed ID counts, not only an exact match.
    /// </summary>
    bool GabageStuff(string name)
    {
        string[] gabageName = { "S_19001", "S_19004", "S_19010", "S_19013", "S_19016", "S_19019", "S_19022" };

        for (int i = 0; i < gabageName.Length; i++)
        {
            if (name.Contains(gabageName[i]))
            {
                return true;
            }
        }
      
        return false;
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(this.gameObject);
    }

    void Selected()
    {
        if (m_CurMotion == TRASH_MOTION.WAIT)
        {
            SetTrashMotion(TRASH_MOTION.OPERATION_READY);
        }
    }

    void UnSelected()
    {
        if (m_CurMotion == TRASH_MOTION.OPERATION_READY)
        {
            SetTrashMotion(TRASH_MOTION.WAIT);
        }
    }
}
