/*
 * Item and shop definitions are parsed from BSON nodes and localized text. InGameItemsStruct holds
 * one item: its area, item enum, optional special item, version, price and stage, with numbers
 * kept as MemEnc byte arrays. InGameItemShop holds a product's regular and special price and a
 * derived rate, plus an expiry length. It also runs a sale lifecycle: OnSale or SetSaleState moves
 * it out of SaleState.NotReady and sets StartDate, and EndDate is StartDate plus the expiry.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;
using UnityEngine;

/// <summary>
/// Read-only item definition; every value is fixed at construction.
/// </summary>
public class InGameItemsStruct
{
    private byte[] m_id;

    public AreaItems Area { get; private set; }
    private InGameItems m_itemid;
    private InGameItems m_spcialitemid;
    private int m_itemtype;
    private string m_version;

    private byte[] m_price;
    private byte[] m_stage;

    private string m_name;
    private string m_description1;
    private string m_description2;


    /// <summary>
    /// Unlike the shop class, this takes the item's own flat text dictionary, and name,
    /// description1 and description2 must all be present or the indexer throws.
    /// </summary>
    public InGameItemsStruct(BSONObject node, Dictionary<string, string> text)
    {
        Area = (AreaItems)Enum.Parse(typeof(AreaItems), node["area_id"].stringValue);
        m_id = MemEnc.SetInt(node["id"].int32Value);
        m_itemid = (InGameItems)Enum.Parse(typeof(InGameItems), node["item_id"].stringValue);
        // A missing spcial_item key, or a value that is not a defined InGameItems name, quietly
        // becomes None instead of making Enum.Parse throw.
        if (node.ContainsKey("spcial_item"))
        {
            if (Enum.IsDefined(typeof(InGameItems), node["spcial_item"].stringValue))
            {
                m_spcialitemid = (InGameItems)Enum.Parse(typeof(InGameItems), node["spcial_item"].stringValue);
            }
            else
            {
                m_spcialitemid = InGameItems.None;
            }
        }
        else
        {
            m_spcialitemid = InGameItems.None;
        }
        m_version = node["version"].stringValue;
        m_price = MemEnc.SetInt(node["price"].int32Value);
        m_stage = MemEnc.SetInt(node["stage"].int32Value);
        // item_type is only read for items tied to a real area; items whose area is None always
        // report type 0.
        if (Area != AreaItems.None)
        {
            m_itemtype = node["item_type"].int32Value;
        }
        else
        {
            m_itemtype = 0;
        }

        m_name = text["name"];
        m_description1 = text["description1"];
        m_description2 = text["description2"];
    }

    public int ID
    {
        get
        {
            return MemEnc.GetInt(m_id);
        }
    }
    public InGameItems ItemID
    {
        get
        {
            return m_itemid;
        }
    }
    /// <summary>
    /// Joins the item enum name and version with a colon, so each version of the same item gets a
    /// distinct purchase key.
    /// </summary>
    public string BuyID
    {
        get
        {
            return m_itemid.ToString() + ":" + m_version;
        }
    }
    public InGameItems SpcialItemId
    {
        get
        {
            return m_spcialitemid;
        }
    }
    public int Price
    {
        get
        {
            return MemEnc.GetInt(m_price);
        }
    }
    public int Stage
    {
        get
        {
            return MemEnc.GetInt(m_stage);
        }
    }
    public int ItemType
    {
        get
        {
            return m_itemtype;
        }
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

    public override string ToString()
    {
        var jc = new SimpleJSON.JSONClass();
        jc.Add("ID", ID.ToString());
        jc.Add("ItemID", ItemID.ToString());
        jc.Add("Version", m_version.ToString());
        jc.Add("SpcialItemId", SpcialItemId.ToString());
        jc.Add("Price", Price.ToString());
        jc.Add("Stage", Stage.ToString());
        jc.Add("Name", Name.ToString());
        jc.Add("Description1", Description1.ToString());
        jc.Add("Description2", Description2.ToString());
        return jc.ToString();
    }
}
/// <summary>
/// Shop entry whose sale state starts as NotReady, the enum's zero value, until OnSale or
/// SetSaleState changes it.
/// </summary>
public class InGameItemShop
{
    private AreaItems m_Area;
    private byte[] m_Stage;

    private InGameItems m_ProductId;
    private string m_Version;
    private string m_Name;
    private string m_description1;
    private string m_description2;
    private TimeSpan m_Exprie;

    private byte[] m_Price;
    private byte[] m_SpcialPrice;
    private byte[] m_Rate;
    private byte[] m_Icon;

    private SaleState m_IsSale;
    private DateTime m_StartDate;
    private DateTime m_EndDate;
    public InGameItemShop(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        m_ProductId = (InGameItems)Enum.Parse(typeof(InGameItems), node["product_id"].stringValue);

        m_Version = node["version"].stringValue;

        // The product id must exist in the text table with all three keys, otherwise the
        // Dictionary indexer throws.
        m_Name = text[node["product_id"].stringValue]["name"];
        m_description1 = text[node["product_id"].stringValue]["description1"];
        m_description2 = text[node["product_id"].stringValue]["description2"];

        // Both prices arrive as strings and go through int.Parse, which throws on non-numeric or
        // out-of-range text.
        m_Price = MemEnc.SetInt(int.Parse(node["price"].stringValue));
        m_SpcialPrice = MemEnc.SetInt(int.Parse(node["spcial_price"].stringValue));
        // The special price as a percentage of the regular price: price 200 and special 150 give
        // 75. This has to run after both prices are stored, because it reads them back through the
        // properties. Since the division is done in float, a zero price gives infinity or NaN
        // rather than an exception.
        m_Rate = MemEnc.SetFloat((SpcialPrice / (float)Price) * 100);
        m_Icon = MemEnc.SetInt(node["icon"].int32Value);

        m_Area = (AreaItems)Enum.Parse(typeof(AreaItems), node["area_id"].stringValue);

        m_Stage = MemEnc.SetInt(node["stage"].int32Value);
        // The expire value is counted in whole days, and it is added to the start date to produce
        // EndDate.
        m_Exprie = TimeSpan.FromDays(node["expire"].int32Value);
    }
    /// <summary>
    /// Restores a sale from a saved state number and start date. The int is cast to SaleState
    /// without a range check. The date string is parsed with DateTime.Parse under the current
    /// culture.
    /// </summary>
    public void SetSaleState(string start, int state)
    {
        m_IsSale = (SaleState)state;
        m_StartDate = DateTime.Parse(start);
        m_EndDate = m_StartDate + m_Exprie;
    }
    /// <summary>
    /// Changes only the state; StartDate and EndDate keep whatever values they had.
    /// </summary>
    public void SetSaleState(int state)
    {
        m_IsSale = (SaleState)state;
    }
    /// <summary>
    /// Starts the sale at most once. It returns true only on the NotReady to Sale transition, which
    /// happens when the given stage has reached the item's Stage. Entries already on sale or sold
    /// out, and stages still too low, return false and change nothing.
    /// </summary>
    public bool OnSale(int stage)
    {
        if (m_IsSale != SaleState.NotReady)
        {
            return false;
        }
        else if (Stage <= stage)
        {
            m_IsSale = SaleState.Sale;
            m_StartDate = Extern.GetCurTime();
            m_EndDate = m_StartDate + m_Exprie;
            return true;
        }
        return false;
    }

    public AreaItems Area
    {
        get
        {
            return m_Area;
        }
    }
    public int Stage
    {
        get
        {
            return MemEnc.GetInt(m_Stage);
        }
    }
    public InGameItems ProductId
    {
        get
        {
            return m_ProductId;
        }
    }
    public string Version
    {
        get
        {
            return m_Version;
        }
    }
    public string Name
    {
        get
        {
            return m_Name;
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
    public TimeSpan Exprie
    {
        get
        {
            return m_Exprie;
        }
    }

    public int Price
    {
        get
        {
            return MemEnc.GetInt(m_Price);
        }
    }
    public int SpcialPrice
    {
        get
        {
            return MemEnc.GetInt(m_SpcialPrice);
        }
    }
    public float Rate
    {
        get
        {
            return MemEnc.GetFloat(m_Rate);
        }
    }
    public int Icon
    {
        get
        {
            return MemEnc.GetInt(m_Icon);
        }
    }

    public SaleState IsSale
    {
        get
        {
            return m_IsSale;
        }
    }
    public DateTime StartDate
    {
        get
        {
            return m_StartDate;
        }
    }
    public DateTime EndDate
    {
        get
        {
            return m_EndDate;
        }
    }
    public override string ToString()
    {
        var jc = new SimpleJSON.JSONClass();
        jc.Add("ProductId", ProductId.ToString());
        jc.Add("Version", Version.ToString());
        jc.Add("Name", Name.ToString());
        jc.Add("Price", Price.ToString());
        jc.Add("SpcialPrice", SpcialPrice.ToString());
        jc.Add("Area", Area.ToString());
        jc.Add("Stage", Stage.ToString());
        jc.Add("IsSale", IsSale.ToString());
        jc.Add("StartDate", StartDate.ToString());
        jc.Add("EndDate", EndDate.ToString());
        return jc.ToString();
    }
}
/// <summary>
/// NotReady is the zero value, so new InGameItemShop objects start in this state.
/// </summary>
public enum SaleState
{
    NotReady, Sale, SoldOut
}
