/*
 * Holds one upgrade cell: an item id paired with one UpgradeAttribute, plus values derived from
 * the JsonParse tables. These are the icon and level image names, the open stage, the coin and gem
 * cost, and the attribute's value now and at the next level. The constructor and SetLevel both end
 * by calling Update, which recomputes every derived field from ID, Lv, MaxLv and UpgradeAttr.
 */
using UnityEngine;

/// <summary>
/// Holds an upgrade attribute with its value at the current level (Now) and at the next level
/// (Next), as built by Update.
/// </summary>
public class UPGRADE_ITEM_ATTR
{
    public UPGRADE_ITEM_ATTR(UpgradeAttribute attr, int now, int next) 
    {
        Attr = attr;

        Now = now;
        Next = next;
    }

    public UpgradeAttribute Attr { get; set; }

    public int Now { get; set; }

    public int Next { get; set; }
}

public class UPGRADE_CELL_INFOMATION
{
    public UPGRADE_CELL_INFOMATION (string id, string name, int lv, int max, UpgradeAttribute attr)
    {
        ID = id;
        Lv = lv;
        MaxLv = max;
        Name = name;
        ItemType = GameExtern.GetItemType(id);
        UpgradeAttr = attr;
        // KEY joins the id with the attribute's enum name, e.g. id "A" with Slot gives "A_Slot".
        KEY = string.Format("{0}_{1}", id, UpgradeAttr);

        // Update reads ItemType, UpgradeAttr, ID and the levels, so it runs only after all of them
        // are assigned.
        Update();
    }

    public string KEY { get; set; }

    public string ID { get; set; }

    public int Lv { get; set; }

    public int MaxLv { get; set; }

    public string ImageLv { get; set; }

    public string ImageIcon { get; set; }

    public string Name { get; set; }

    public int Gem { get; set; }

    public int Coin { get; set; }

    public int OpenStage { get; set; }

    public ItemTypes ItemType { get; set; }

    public UpgradeAttribute UpgradeAttr { get; set; }

    /// <summary>
    /// This stays null while Lv is 0, because Update returns before building it.
    /// </summary>
    public UPGRADE_ITEM_ATTR m_ItemAttribute;

    public void SetLevel(int lv)
    {
        Lv = lv;

        // Changing the level recomputes every derived field, including icon, cost and values.
        Update();
    }

    private void Update()
    {
        string _upgrade_name = string.Empty;

        // Short codes for the icon name; an attribute outside these six leaves the code empty.
        switch (UpgradeAttr)
        {
            case UpgradeAttribute.OperationTime: _upgrade_name = "T"; break;
            case UpgradeAttribute.Price: _upgrade_name = "P"; break;
            case UpgradeAttribute.Slot: _upgrade_name = "S"; break;
            case UpgradeAttribute.PlayTime: _upgrade_name = "GT"; break;
            case UpgradeAttribute.WaitTime: _upgrade_name = "WT"; break;
            case UpgradeAttribute.Bonus: _upgrade_name = "MT"; break;
        }

        int _level = Lv;
        // The level is raised to at least 1 for the icon only, e.g. ID "A", Price, Lv 0 gives
        // "A_P_1", while ImageLv uses the raw level: MaxLv 5, Lv 0 gives "5_0".
        if (_level <= 0) _level = 1;
        ImageIcon = string.Format("{0}_{1}_{2}", ID, _upgrade_name, _level);

        ImageLv = string.Format("{0}_{1}", MaxLv, Lv);

        // Interior items open at stage 1; other items look up their open stage for the current
        // area.
        if (ItemType == ItemTypes.Interior)
        {
            OpenStage = 1;
        }
        else
        {
            OpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, ID);
        }

        // At level 0, Coin, Gem and m_ItemAttribute are left untouched: they keep their defaults
        // on construction, or their earlier values after SetLevel(0).
        if (Lv == 0) return;

        int _lv_now = Lv;
        int _lv_next = _lv_now + 1;
        // The next level is capped at MaxLv: Lv 5 with MaxLv 5 gives next 5, so Now equals Next
        // and the cost comes from the level-5 row.
        if (_lv_next > MaxLv) _lv_next = _lv_now;

        UpgradeStruct _struct_now = null;
        UpgradeStruct _struct_next = null;

        switch (UpgradeAttr)
        {
            case UpgradeAttribute.Slot:
                _struct_now = JsonParse.Instance.GetUpgradeSlot(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradeSlot(ID, _lv_next);
                break;

            case UpgradeAttribute.OperationTime:
                _struct_now = JsonParse.Instance.GetUpgradeOperationTime(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradeOperationTime(ID, _lv_next);
                break;

            case UpgradeAttribute.Price:
                _struct_now = JsonParse.Instance.GetUpgradePrice(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradePrice(ID, _lv_next);
                break;

            case UpgradeAttribute.PlayTime:
                _struct_now = JsonParse.Instance.GetUpgradePlaytime(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradePlaytime(ID, _lv_next);
                break;

            case UpgradeAttribute.WaitTime:
                _struct_now = JsonParse.Instance.GetUpgradeWaittime(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradeWaittime(ID, _lv_next);
                break;

            case UpgradeAttribute.Bonus:
                _struct_now = JsonParse.Instance.GetUpgradeBonus(ID, _lv_now);
                _struct_next = JsonParse.Instance.GetUpgradeBonus(ID, _lv_next);
                break;
        }

        // Coin and Gem are taken from the next level's row, not the current one.
        Coin = _struct_next.Coin;
        Gem = _struct_next.Gem;

        m_ItemAttribute = new UPGRADE_ITEM_ATTR(UpgradeAttr, _struct_now.Value, _struct_next.Value);
    }
}
