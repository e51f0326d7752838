/*
 * Area definitions are built from BSON nodes plus a localized text table: unlock prices for four
 * steps, tip and time bonuses, five auto-sales tiers and five stage-reset prices. AreaStruct's
 * constructor reads every value once from a fixed set of keys. It wraps each unlock step in an
 * AreaBuyPrice and each sales tier in an AreaAutoSales. Numeric values are held as MemEnc byte
 * arrays and decoded again on each getter call. Callers then pick a sales tier by star count or by
 * grade, and a reset price by how many resets have already happened.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

/// <summary>
/// Star, gem and coin requirements for one unlock step. The plain ints are passed through
/// MemEnc.SetInt once in the constructor, and each property calls MemEnc.GetInt on every read, so
/// the fields themselves only ever hold byte arrays.
/// </summary>
public class AreaBuyPrice
{
    private byte[] m_StarRequire;
    private byte[] m_GemRequire;
    private byte[] m_CoinRequire;
    public AreaBuyPrice(int star, int gem, int coin)
    {
        m_StarRequire = MemEnc.SetInt(star);
        m_GemRequire = MemEnc.SetInt(gem);
        m_CoinRequire = MemEnc.SetInt(coin);
    }

    public int RequireStar
    {
        get
        {
            return MemEnc.GetInt(m_StarRequire);
        }
    }
    public int RequireGem
    {
        get
        {
            return MemEnc.GetInt(m_GemRequire);
        }
    }
    public int RequireCoin
    {
        get
        {
            return MemEnc.GetInt(m_CoinRequire);
        }
    }
}
/// <summary>
/// One auto-sales tier: its grade number, the star count needed to reach it and the money it earns.
/// Values use the same MemEnc byte-array storage as AreaBuyPrice.
/// </summary>
public class AreaAutoSales
{
    private byte[] m_Grade;
    private byte[] m_RequireStar;
    private byte[] m_EarnMoney;
    public AreaAutoSales(int grade, int star, int coin)
    {
        m_Grade = MemEnc.SetInt(grade);
        m_RequireStar = MemEnc.SetInt(star);
        m_EarnMoney = MemEnc.SetInt(coin);
    }
    public int Grade
    {
        get
        {
            return MemEnc.GetInt(m_Grade);
        }
    }
    public int RequireStar
    {
        get
        {
            return MemEnc.GetInt(m_RequireStar);
        }
    }
    public int EarnMoney
    {
        get
        {
            return MemEnc.GetInt(m_EarnMoney);
        }
    }
}
/// <summary>
/// One area's full configuration, built once from its BSON node and read through getters
/// afterwards.
/// </summary>
public class AreaStruct
{
    private AreaItems m_id;
    private int m_stage;
    private AreaBuyPrice m_Open1;
    private AreaBuyPrice m_Open2;
    private AreaBuyPrice m_Open3;
    private AreaBuyPrice m_Open4;

    private string m_image;

    private byte[] m_tip_able;
    private byte[] m_tip_bonus;
    private byte[] m_time_bonus;

    private AreaAutoSales m_autosales_1;
    private AreaAutoSales m_autosales_2;
    private AreaAutoSales m_autosales_3;
    private AreaAutoSales m_autosales_4;
    private AreaAutoSales m_autosales_5;

    private byte[] m_stage_reset_1;
    private byte[] m_stage_reset_2;
    private byte[] m_stage_reset_3;
    private byte[] m_stage_reset_4;
    private byte[] m_stage_reset_5;

    private string m_name;
    private string m_description1;
    private string m_description2;

    /// <summary>
    /// The id string must match an AreaItems member exactly, or Enum.Parse throws. The same id
    /// string is also the key into the text table further down.
    /// </summary>
    public AreaStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        m_id = (AreaItems)Enum.Parse(typeof(AreaItems), node["id"].stringValue);
        m_stage = node["stages"].int32Value;

        m_Open1 = new AreaBuyPrice(node["cost1_require_star"].int32Value, node["cost1_gem"].int32Value, node["cost1_coin"].int32Value);
        m_Open2 = new AreaBuyPrice(node["cost2_require_star"].int32Value, node["cost2_gem"].int32Value, node["cost2_coin"].int32Value);
        m_Open3 = new AreaBuyPrice(node["cost3_require_star"].int32Value, node["cost3_gem"].int32Value, node["cost3_coin"].int32Value);
        m_Open4 = new AreaBuyPrice(node["cost4_require_star"].int32Value, node["cost4_gem"].int32Value, node["cost4_coin"].int32Value);

        // Tip values arrive as whole percentages and are stored as fractions, so a node value of
        // 25 becomes 0.25f; time_bonus is kept as the raw int.
        m_tip_able = MemEnc.SetFloat(node["tip_able"].int32Value / 100.0f);
        m_tip_bonus = MemEnc.SetFloat(node["tip_bonus"].int32Value / 100.0f);
        m_time_bonus = MemEnc.SetInt(node["time_bonus"].int32Value);

        // Grades 1 to 5 are fixed here rather than read from the node, and GetSalesGroupFromGarde
        // depends on this numbering.
        m_autosales_1 = new AreaAutoSales(1, node["sale_require_1"].int32Value, node["auto_sales_1"].int32Value);
        m_autosales_2 = new AreaAutoSales(2, node["sale_require_2"].int32Value, node["auto_sales_2"].int32Value);
        m_autosales_3 = new AreaAutoSales(3, node["sale_require_3"].int32Value, node["auto_sales_3"].int32Value);
        m_autosales_4 = new AreaAutoSales(4, node["sale_require_4"].int32Value, node["auto_sales_4"].int32Value);
        m_autosales_5 = new AreaAutoSales(5, node["sale_require_5"].int32Value, node["auto_sales_5"].int32Value);

        m_stage_reset_1 = MemEnc.SetInt(node["master_reset_1"].int32Value);
        m_stage_reset_2 = MemEnc.SetInt(node["master_reset_2"].int32Value);
        m_stage_reset_3 = MemEnc.SetInt(node["master_reset_3"].int32Value);
        m_stage_reset_4 = MemEnc.SetInt(node["master_reset_4"].int32Value);
        m_stage_reset_5 = MemEnc.SetInt(node["master_reset_5"].int32Value);

        // An area with no entry in the text table gets empty strings instead of failing. If the
        // entry exists but lacks name, description1 or description2, the Dictionary indexer throws
        // KeyNotFoundException.
        if (text.ContainsKey(node["id"].stringValue))
        {
            m_name = text[node["id"].stringValue]["name"];
            m_description1 = text[node["id"].stringValue]["description1"];
            m_description2 = text[node["id"].stringValue]["description2"];
        }
        else
        {
            m_name = string.Empty;
            m_description1 = string.Empty;
            m_description2 = string.Empty;
        }
    }

    public AreaItems ID
    {
        get
        {
            return m_id;
        }
    }
    public int StageCount
    {
        get
        {
            return m_stage;
        }
    }
    public AreaBuyPrice Open1
    {
        get
        {
            return m_Open1;
        }
    }
    public AreaBuyPrice Open2
    {
        get
        {
            return m_Open2;
        }
    }
    public AreaBuyPrice Open3
    {
        get
        {
            return m_Open3;
        }
    }
    public AreaBuyPrice Open4
    {
        get
        {
            return m_Open4;
        }
    }

    public float TipAble
    {
        get
        {
            return MemEnc.GetFloat(m_tip_able);
        }
    }
    public float TipBonus
    {
        get
        {
            return MemEnc.GetFloat(m_tip_bonus);
        }
    }
    public int TimeBonus
    {
        get
        {
            return MemEnc.GetInt(m_time_bonus);
        }
    }

    public AreaAutoSales AutoSales1
    {
        get
        {
            return m_autosales_1;
        }
    }
    public AreaAutoSales AutoSales2
    {
        get
        {
            return m_autosales_2;
        }
    }
    public AreaAutoSales AutoSales3
    {
        get
        {
            return m_autosales_3;
        }
    }
    public AreaAutoSales AutoSales4
    {
        get
        {
            return m_autosales_4;
        }
    }
    public AreaAutoSales AutoSales5
    {
        get
        {
            return m_autosales_5;
        }
    }

    /// <summary>
    /// Looks up the price of the next reset, given how many resets have already happened.
    /// </summary>
    public int ResetPrice(int count)
    {
        int price = 0;
        // Shifts the zero-based count onto the one-based field numbering: count 0 reads
        // master_reset_1, and count 4 reads master_reset_5.
        count++;
        switch (count)
        {
            case 1:
                price = MemEnc.GetInt(m_stage_reset_1);
                break;
            case 2:
                price = MemEnc.GetInt(m_stage_reset_2);
                break;
            case 3:
                price = MemEnc.GetInt(m_stage_reset_3);
                break;
            case 4:
                price = MemEnc.GetInt(m_stage_reset_4);
                break;
            case 5:
                price = MemEnc.GetInt(m_stage_reset_5);
                break;
            // Anything past the fifth reset, and any negative count, is charged the fifth price.
            // For example, count 7 becomes 8 and falls here, and count -1 becomes 0 and also falls
            // here.
            default:
                price = MemEnc.GetInt(m_stage_reset_5);
                break;
        }
        return price;
    }
    /// <summary>
    /// Returns the highest tier whose RequireStar is at or below star, checking from tier 5
    /// downward. With requirements 0, 10, 30, 60 and 100, star 45 fails tiers 5 and 4 and returns
    /// tier 3. Returns null when star is below tier 1's requirement. If the configured requirements
    /// are not ascending, the first match in this top-down order wins.
    /// </summary>
    public AreaAutoSales GetSalesGroup(int star)
    {
        if (star >= AutoSales5.RequireStar)
        {
            return AutoSales5;
        }
        else if (star >= AutoSales4.RequireStar)
        {
            return AutoSales4;
        }
        else if (star >= AutoSales3.RequireStar)
        {
            return AutoSales3;
        }
        else if (star >= AutoSales2.RequireStar)
        {
            return AutoSales2;
        }
        else if (star >= AutoSales1.RequireStar)
        {
            return AutoSales1;
        }
        return null;
    }
    /// <summary>
    /// Maps grades 1 to 5 directly to the tier fields; any other grade returns null.
    /// </summary>
    public AreaAutoSales GetSalesGroupFromGarde(int grade)
    {
        switch (grade)
        {
            case 1:
                return AutoSales1;
            case 2:
                return AutoSales2;
            case 3:
                return AutoSales3;
            case 4:
                return AutoSales4;
            case 5:
                return AutoSales5;
        }
        return null;
    }

    public string Name
    {
        get
        {
            return m_name;
        }
    }
    public string Description1
    {
        get
        {
            return m_description1;
        }
    }
    public string Description2
    {
        get
        {
            return m_description2;
        }
    }
    /// <summary>
    /// Builds a SimpleJSON object with only the gem cost of each unlock step plus the id, stage
    /// count and texts. Star and coin costs, bonuses and sales tiers are left out.
    /// </summary>
    public override string ToString()
    {
        var jc = new SimpleJSON.JSONClass();
        jc.Add("ID", ID.ToString());
        jc.Add("Stage", StageCount.ToString());
        jc.Add("Open1", Open1.RequireGem.ToString());
        jc.Add("Open2", Open2.RequireGem.ToString());
        jc.Add("Open3", Open3.RequireGem.ToString());
        jc.Add("Open4", Open4.RequireGem.ToString());
        jc.Add("Name", Name.ToString());
        jc.Add("Description1", Description1.ToString());
        jc.Add("Description2", Description2.ToString());
        return jc.ToString();
    }
}
