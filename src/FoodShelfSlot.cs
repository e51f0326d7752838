/*
 * Handles a shelf slot that takes a dragged item and shows a copy of it. When GameManager reports
 * this slot as the collision target and the dragged Stuff has m_Index -1, Collision sends
 * "success" to the dragged object's MyCallBack and spawns a Spine copy under the slot. It then
 * disables the slot's collider, so the slot holds one item at a time. The copy gets its own
 * MyCallBack wired to Moving, so a later "success" from it reopens the slot. The trigger callbacks
 * report only four named items to GameManager as overlapping this slot.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;


public class FoodShelfSlot : MonoBehaviour
{
    /// <summary>
    /// Position index of the slot. CreateStuff uses it to pick the tilt and stores it as the copy's
    /// m_Index.
    /// </summary>
    private int m_SlotID;
    private BoxCollider2D m_Collider;

    private GameObject m_StuffObj;
    private Stuff m_Stuff;

    private SkeletonAnimation m_Ani;

    /// <summary>
    /// Caches the collider. A hidden slot starts with the collider disabled, so nothing can be
    /// dropped on it.
    /// </summary>
    public void InitSlot(int id, bool show)
    {
        m_SlotID = id;
        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        if (!show)
        {
            m_Collider.enabled = false;
        }
    }

    #region 충돌처리
    public bool Collision()
    {
        // Acts only when this slot is the current collision target. Copies made here get the slot
        // ID (0 or more) as m_Index, so dragging one of them onto a slot fails this check and
        // returns false.
        if (gameObject == GameManager.Instance.m_CollisionObj)
        {
            Stuff basic = GameManager.Instance.m_SelectObj.GetComponentInChildren<Stuff>();
            if (basic.m_Index == -1)
            {
                MyCallBack callBack = GameManager.Instance.m_SelectObj.GetComponent<MyCallBack>();
                if (callBack != null)
                {
                    callBack.ActionCallBack("success");
                }
                // The dragged object's callback runs before the copy exists. The copy is built
                // from the dragged Stuff's m_StuffInfo.
                CreateStuff(basic);
                Sound.Play(SND.JAPAN_STREET_MOVE_2_SND);
                return true;
            }
        }
        return false;
    }

    private void CreateStuff(Stuff info)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_21003 + "_Stuff");
        m_StuffObj = Instantiate(obj);
        m_StuffObj.transform.parent = gameObject.transform;

        // Slots 0 and 1 tilt the copy by -20 degrees and slot 2 by -9 degrees. Any other ID keeps
        // the prefab's rotation.
        switch (m_SlotID)
        {
            case 0:
            case 1:
                m_StuffObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20f));
                break;
            case 2:
                m_StuffObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -9f));
                break;
        }

        Vector3 pos = gameObject.transform.position;
        m_StuffObj.transform.position = pos;
        m_Stuff = m_StuffObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(info.m_StuffInfo, info.m_StuffInfo.ID.ToString());

        m_Stuff.m_Index = m_SlotID;

        m_Ani = m_StuffObj.GetComponentInChildren<SkeletonAnimation>();

        // 원재료에 맞는 스킨 입히기
        StuffItems temp = GetLowMaterialStuff(info.m_StuffInfo.ID);
        // GetLowMaterialStuff maps the item to its paired ID, for example S_21011 to S_21010. The
        // skin joins that ID with its price level, giving "S_21010_2" at level 2. An unmapped ID
        // yields None and a "None_" skin name.
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(temp.ToString());
        string skin = string.Format("{0}_{1}", temp, price_lv);
        m_Ani.skeleton.SetSkin(skin);

        // The skeleton is reset to setup pose and track 0 is cleared before "6_wait" loops, so no
        // pose from an earlier animation stays on the new skin.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_Ani.state.SetAnimation(0, "6_wait", true);

        // With the collider off, the slot takes no more drops until Moving turns it back on.
        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }

        MyCallBack callBack = m_StuffObj.AddComponent<MyCallBack>();
        callBack.SetCallBack(Moving);
    }

    /// <summary>
    /// Called through the copy's MyCallBack. Only "success" reopens the slot; any other message
    /// leaves the collider as it is.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("success"))
        {
            if (m_Collider != null)
            {
                m_Collider.enabled = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (CheckGetInStuff(col.name))
        {
            GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
        }
    }

    /// <summary>
    /// The name must exactly equal one of these four item names. The list is rebuilt on every call.
    /// </summary>
    bool CheckGetInStuff(string name)
    {
        List<string> list = new List<string>()
        {
            StuffItems.S_21008.ToString(),
            StuffItems.S_21011.ToString(),
            StuffItems.S_21014.ToString(),
            StuffItems.S_21017.ToString()
        };

        foreach (var item in list)
        {
            if (name.Equals(item))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Items not listed here fall through to StuffItems.None.
    /// </summary>
    StuffItems GetLowMaterialStuff(StuffItems item)
    {
        StuffItems info = StuffItems.None;
        switch (item)
        {
            case StuffItems.S_21008:
                info = StuffItems.S_21007;
                break;
            case StuffItems.S_21011:
                info = StuffItems.S_21010;
                break;
            case StuffItems.S_21014:
                info = StuffItems.S_21013;
                break;
            case StuffItems.S_21017:
                info = StuffItems.S_21016;
                break;
        }

        return info;
    }

    /// <summary>
    /// Until the slot becomes the collision target, each stay frame repeats the enter check, so an
    /// item resting on the slot can still claim it.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance == null)
            return;

        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.Instance == null)
            return;
        // No exit is reported when this slot is itself the selected object.
        if (GameManager.Instance.m_SelectObj == gameObject)
            return;

        GameManager.Instance.TriggerExit(gameObject);
    }
    void Selected() { }
    void UnSelected() { }
    #endregion
}
