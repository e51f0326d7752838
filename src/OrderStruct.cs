/*
 * Holds one customer order: guest, sequence, hurdle, a main goods list and an add-on goods list,
 * plus income and wait times. It can be built from explicit values, a BSON node or a SimpleJSON
 * node. The two node constructors follow the same steps and key names. Integer values are kept as
 * MemEnc byte arrays and decoded on every property read.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class OrderStruct
{
    private byte[] m_seq;
    private GuestItems m_guest;
    private byte[] m_hurdle;
    /// <summary>
    /// Initialized here for the node constructors, which only append to these lists; the value
    /// constructor replaces both.
    /// </summary>
    private List<GoodsItems> m_order = new List<GoodsItems>();
    private List<GoodsItems> m_add_order = new List<GoodsItems>();
    private byte[] m_income;
    private byte[] m_wait;

    public OrderStruct(GuestItems guest, int seq, int hurdle, List<GoodsItems> goods, int income, int wait)
    {
        m_guest = guest;
        m_seq = MemEnc.SetInt(seq);
        m_hurdle = MemEnc.SetInt(hurdle);
        // Copies goods so later changes to the caller's list do not reach this order. The add-on
        // list starts empty.
        m_order = new List<GoodsItems>(goods);
        m_add_order = new List<GoodsItems>();
        m_income = MemEnc.SetInt(income);
        m_wait = MemEnc.SetInt(wait);
    }

    /// <summary>
    /// A guest name not defined in GuestItems falls back to C_0001 instead of throwing. Every order
    /// and add entry, however, must parse as a GoodsItems name.
    /// </summary>
    public OrderStruct(BSONObject node)
    {
        // set
        if (System.Enum.IsDefined(typeof(GuestItems), node["guest"].stringValue))
        {
            m_guest = (GuestItems)System.Enum.Parse(typeof(GuestItems), node["guest"].stringValue);
        }
        else
        {
            // temp initial
            m_guest = GuestItems.C_0001;
        }

        m_seq = MemEnc.SetInt(node["seq"].int32Value);
        // The key is spelled "hrudle" in both node constructors, so the data must use that
        // spelling.
        m_hurdle = MemEnc.SetInt(node["hrudle"].int32Value);

        SetCheatCustomer();

        BSONArray order = node["order"] as BSONArray;
        BSONArray addorder = node["add"] as BSONArray;

        // sauce
        for (int i = 0; i < order.Count; i++)
        {
            GoodsItems itemglass = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), order[i].stringValue);
            // Main goods fill m_order and add-ons fill m_add_order, each in array order.
            m_order.Add(itemglass);
        }

        // topping
        for (int i = 0; i < addorder.Count; i++)
        {
            GoodsItems itemglass = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), addorder[i].stringValue);
            m_add_order.Add(itemglass);
        }
    }

    public OrderStruct(SimpleJSON.JSONNode node)
    {
        // set
        if (System.Enum.IsDefined(typeof(GuestItems), node["guest"].Value))
        {
            m_guest = (GuestItems)System.Enum.Parse(typeof(GuestItems), node["guest"].Value);
        }
        else
        {
            // temp initial
            m_guest = GuestItems.C_0001;
        }

        m_seq = MemEnc.SetInt(node["seq"].AsInt);
        // Reads the same "hrudle" key as the BSON constructor.
        m_hurdle = MemEnc.SetInt(node["hrudle"].AsInt);

        SetCheatCustomer();

        SimpleJSON.JSONArray order = node["order"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray addorder = node["add"] as SimpleJSON.JSONArray;

        // sauce
        for (int i = 0; i < order.Count; i++)
        {
            GoodsItems itemglass = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), order[i].Value);
            m_order.Add(itemglass);
        }

        // topping
        for (int i = 0; i < addorder.Count; i++)
        {
            GoodsItems itemglass = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), addorder[i].Value);
            m_add_order.Add(itemglass);
        }
    }

    public int IncomeTime
    {
        get
        {
            return MemEnc.GetInt(m_income);
        }
    }

    public int WaitTime
    {
        get
        {
            return MemEnc.GetInt(m_wait);
        }
    }

    private void SetCheatCustomer()
    {
    }

    public int Seq
    {
        get
        {
            return MemEnc.GetInt(m_seq);
        }
    }

    public GuestItems Guest
    {
        get
        {
            return m_guest;
        }
    }

    public int Hurdle
    {
        get
        {
            return MemEnc.GetInt(m_hurdle);
        }
    }

    public List<GoodsItems> Order
    {
        get
        {
            // Returns the stored list, so changes made by callers alter this order.
            return m_order;
        }
    }

    public List<GoodsItems> OrderAdd
    {
        get
        {
            return m_add_order;
        }
    }

    public int OrderCount
    {
        get
        {
            // Counts only main goods; add-ons in OrderAdd are not included.
            return m_order.Count;
        }
    }

    public override string ToString()
    {
        // Income and wait times are not part of this text.
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();

        json.Add("Seq", Seq.ToString());
        json.Add("Guest", Guest.ToString());
        json.Add("Hurdle", Hurdle.ToString());
        foreach (GoodsItems order in Order)
        {
            json["Order"].Add(order.ToString());
        }
        foreach (GoodsItems order in OrderAdd)
        {
            json["OrderAdd"].Add(order.ToString());
        }

        return json.ToString();
    }
}
