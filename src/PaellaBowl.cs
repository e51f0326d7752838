/*
 * Represents a paella bowl on one cooking table that collects stuff until its Machine2Goods
 * reports a finished goods item. InitPaellaBowl builds the goods tracker from the M_13001 machine
 * levels, hides every Layer_ sprite and auto-adds S_13001. ChangeBowlImage then shows each layer
 * that holds an added stuff. Stuff dropped on the bowl reaches Collision through
 * PaellaManager.CheckCollisionPaellaBowl, after the trigger callbacks report the overlap to
 * GameManager. Once a goods ID is set, the bowl hands its goods to a new pot at the same table and
 * destroys itself, while a successful move frees the table through Moving.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class PaellaBowl : MonoBehaviour
{
    //------------------------------------------------------------------------------
    // enum, const
    //------------------------------------------------------------------------------

    //------------------------------------------------------------------------------
    // variable
    //------------------------------------------------------------------------------
    public int m_TableID;   // build pod id

    int m_Lv;

    /// <summary>
    /// Scale captured at init. Collision and UnSelected restore it after Selected enlarges the
    /// bowl.
    /// </summary>
    Vector3 m_OrgScale = Vector3.zero;
    /// <summary>
    /// Setup position of the Layer_5 sprite, the base from which ChangeBowlImage offsets it.
    /// </summary>
    Vector3 m_OrgShrimpPos = Vector3.zero;

    TABLE_TYPE m_TableType = TABLE_TYPE.NONE;

    public Machine2Goods m_MachineGoods;
    public GoodsItems m_CompleteGoods;
    // Use this for initialization 

    public void InitPaellaBowl(BowlItems id, Vector3 pos, Vector3 scale, int table_id, TABLE_TYPE table_type)
    {
        m_TableID = table_id;
        m_TableType = table_type;

        // Bowl level, also passed to SetBowl.
        m_Lv = ModelManager.Instance.GetItemData().GetPriceLv("" + id);
        BowlInfo bowl_info = new BowlInfo(JsonParse.Instance.GetItemInfo(id, m_Lv));

        // 머신
        int work_lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_13001.ToString());
        // The goods tracker uses the M_13001 machine data at its current operation and slot
        // levels.
        int save_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());
        MachineStruct machine_info = JsonParse.Instance.GetItemInfo(MachineItems.M_13001, work_lv, save_lv);

        m_MachineGoods = new Machine2Goods(machine_info);
        m_MachineGoods.SetBowl(id, m_Lv);

        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_OrgScale = gameObject.transform.localScale;
        // Name becomes "<id>_<table_id>", e.g. B_13001 on table 2 gives "B_13001_2".
        gameObject.name = id + "_" + table_id;

        tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();

        foreach (tk2dSprite spr in sprs)
        {
            // Every layer starts hidden, and ChangeBowlImage decides which to show.
            if(spr.name.Contains("Layer_"))
            {
                spr.GetComponent<MeshRenderer>().enabled = false;
            }

            if (spr.name.Equals("Layer_5"))
            {
                m_OrgShrimpPos = spr.transform.localPosition;
            }

            // Sprites carrying the bowl ID switch to the art for the machine's operation level,
            // e.g. "B_13001_3" at level 3.
            if(spr.name.Contains("" + id))
            {
                string name = "" + id + "_" + work_lv; 
                spr.SetSprite(name);
            }
        }

        // A new bowl starts with S_13001 already added and drawn.
        AutoInputStuff();

        MyCallBack call_back = gameObject.AddComponent<MyCallBack>();
        // MyCallBack reports moves through Moving.
        call_back.SetCallBack(Moving);
    }

    void Release()
    {
        Destroy(gameObject);
    }

    void AutoInputStuff()
    {
        StuffInfo info = GameManager.Instance.m_Info.GetInfo(StuffItems.S_13001);
        m_MachineGoods.AddStuff(info);

        ChangeBowlImage();
    }

    void ChangeBowlImage()
    {
        // Layer-to-stuff lists come from the shared prefab info for B_13001, and RemoveLayer is
        // called on that same object for each match.
        PrefabBowlInfo prefab_info = GameManager.Instance.m_Info.GetPrefabInfo(BowlItems.B_13001);

        tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();
        // Name order fixes which layer is matched first, which matters because each match calls
        // RemoveLayer.
        System.Array.Sort(sprs, delegate(tk2dSprite lhs, tk2dSprite rhs) {
            return System.String.Compare(lhs.name, rhs.name);
        });

        bool is_shrimp = false;

        foreach (tk2dSprite spr in sprs)
        {
            if (!spr.name.Contains("Layer_"))
            {
                continue;
            }

            List<StuffItems> use_stuff = prefab_info.GetLayer(spr.name);
            bool view = false;

            // A layer is shown when any input stuff appears in its list; view stays false
            // otherwise.
            foreach (StuffInfo stuff in m_MachineGoods.GetInPut())
            {
                if (use_stuff.Contains(stuff.ID))
                {
                    string spr_name = "";

                    // E.g. ID S_13005 with Image 1 gives "S_130051_A". S_13007 takes no suffix and
                    // every other ID takes "_rare".
                    switch (stuff.ID)
                    {
                        case StuffItems.S_13005:
                        case StuffItems.S_13006:
                            spr_name = string.Format("{0}{1}_A", stuff.ID, stuff.Image);
                            break;
                        case StuffItems.S_13007:
                            spr_name = string.Format("{0}{1}", stuff.ID, stuff.Image);
                            break;
                        default:
                            spr_name = string.Format("{0}{1}_rare", stuff.ID, stuff.Image);
                            break;
                    }

                    spr.SetSprite(spr_name);
                    prefab_info.RemoveLayer(spr.name, stuff.ID);

                    view = true;
                }

                // is_shrimp is only ever set here, never cleared. Each layer scans the full input
                // list, so the flag is final by the time Layer_5 is checked.
                if (stuff.ID == StuffItems.S_13002)
                {
                    is_shrimp = true;
                }
            }

            if (spr.name.Equals("Layer_5"))
			{
                // Without S_13002 in the bowl, Layer_5 sits 16 units below its setup position.
                if (!is_shrimp)
                {
                    Vector3 pos = m_OrgShrimpPos;
                    pos.y -= 16f;

                    spr.transform.localPosition = pos;
                }
                else
                {
                    spr.transform.localPosition = m_OrgShrimpPos;
                }
			}

            spr.GetComponent<MeshRenderer>().enabled = view;
        }
    }

    /// <summary>
    /// Returns the ID of the stuff it accepted. Returns StuffItems.None when obj is not named like
    /// stuff, is refused by IsAddStuff, or fails Making.
    /// </summary>
    public StuffItems Collision(GameObject obj)// 충돌하여 들어올때
    {
        StuffItems use_stuff_id = StuffItems.None;

        // Undoes any Selected enlargement before processing.
        gameObject.transform.localScale = m_OrgScale;

        if (obj.name.Contains("S_"))
        {
            Stuff stuff = obj.GetComponent<Stuff>();

            // 들어온 스터프가 이미 있는 스터프라면 false
            if (!m_MachineGoods.IsAddStuff(stuff.m_StuffInfo))
                return StuffItems.None;

            m_MachineGoods.AddStuff(stuff.m_StuffInfo);
            int spend_time = 0;
            // Adding S_13064 triggers Making; if that fails, the stuff is taken back out and
            // refused. Its spend time becomes the pot's burn time.
            if (stuff.m_StuffInfo.ID == StuffItems.S_13064)
            {
                if(!m_MachineGoods.Making(out spend_time))
                {
                    m_MachineGoods.RemoveStuff(stuff.m_StuffInfo);
                    return StuffItems.None;
                }
            }

            ChangeBowlImage();
            use_stuff_id = stuff.m_StuffInfo.ID;
            m_CompleteGoods = m_MachineGoods.CompleteGoodsID;

            if (m_CompleteGoods != GoodsItems.None)
            {
                string ani = m_MachineGoods.GetAnimation();
                // Drops the first character, e.g. "xyz" becomes "yz".
                ani = ani.Substring(1, ani.Length - 1);

                PaellaManager.Instance.CreatePaellaSpine(m_MachineGoods, m_TableID, ani, spend_time);

                // false keeps the table's fire burning for the pot that replaces the bowl.
                PaellaManager.Instance.DeletePaellaBowl(this, false);
                Release();
            }
        }

        return use_stuff_id;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Ignores overlaps while this bowl itself is the dragged selection.
        if (GameManager.Instance.m_SelectObj == gameObject)
            return;

        if (col.gameObject.name.Contains("S_"))
        {
            Stuff stuff = col.gameObject.GetComponent<Stuff>();
            // Only stuff the goods would accept is reported, and a bowl whose goods are not yet
            // set reports nothing.
            if (m_MachineGoods != null && m_MachineGoods.IsAddStuff(stuff.m_StuffInfo))
            {
                // 충돌 관련은 이 Unit의 Trigger에 걸어야 한다.
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // Re-reports the overlap on each stay callback until GameManager already has this bowl as
        // its collision object.
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)
            return;

        GameManager.Instance.TriggerExit(gameObject);
    }

    void Selected()
    {
        // Compounds on each call: 1.0 becomes 1.1, then 1.21. z is set to 1.
        float scale = gameObject.transform.localScale.x;
        scale *= 1.1f;

        gameObject.transform.localScale = new Vector3(scale, scale, 1f);
    }

    void UnSelected()
    {
        gameObject.transform.localScale = m_OrgScale;
    }

    public void Moving(string str)
    {
        // A successful move removes the bowl with its fire turned off and marks its table empty.
        if(str.Equals("success"))
        {
            PaellaManager.Instance.DeletePaellaBowl(this, true);
            ThemeManager.Instance.m_SpanishShop.SetEmptyTable(m_TableID);
        }
    }
}
