/*
 * Parses a product recipe from BSON: product id, bowl, effect and five ordered groups of stuffs,
 * then joins the groups into one combined list. All lists are built once in the constructor, and
 * the getters return the stored instances.
 */
using Kernys.Bson;
using System.Collections.Generic;
using System.Linq;

public class ProductStruct
{
    private ProductItems m_id;
    private BowlItems m_bowl;
    private FX_Effect m_effect;
    private List<StuffItems> m_group1 = new List<StuffItems>();
    private List<StuffItems> m_group2 = new List<StuffItems>();
    private List<StuffItems> m_group3 = new List<StuffItems>();
    private List<StuffItems> m_group4 = new List<StuffItems>();
    private List<StuffItems> m_group5 = new List<StuffItems>();
    /// <summary>
    /// Holds group1 through group5 concatenated in that order and built once. For example, groups
    /// [A,B], [], [C], [], [D] give [A,B,C,D], and duplicates across groups are kept. Editing a
    /// group later through its getter does not update this list.
    /// </summary>
    private List<StuffItems> m_stuff = new List<StuffItems>();

    public ProductStruct(BSONObject node)
    {
        m_id = (ProductItems)System.Enum.Parse(typeof(ProductItems), node["id"].stringValue);
        m_bowl = (BowlItems)System.Enum.Parse(typeof(BowlItems), node["bowl"].stringValue);
        // The effect is cast from an int without checking that FX_Effect defines it.
        m_effect = (FX_Effect)node["effect"].int32Value;

        // set sauce
        BSONArray group1 = node["group1"] as BSONArray;
        // All five group arrays are read unconditionally, and each entry must be a StuffItems name
        // or Enum.Parse throws.
        BSONArray group2 = node["group2"] as BSONArray;
        BSONArray group3 = node["group3"] as BSONArray;
        BSONArray group4 = node["group4"] as BSONArray;
        BSONArray group5 = node["group5"] as BSONArray;

        // Each loop keeps its array's order, which the combined list relies on.
        for (int i = 0; i < group1.Count; i++)
        {
            m_group1.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group1[i].stringValue));
        }
        for (int i = 0; i < group2.Count; i++)
        {
            m_group2.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group2[i].stringValue));
        }
        for (int i = 0; i < group3.Count; i++)
        {
            m_group3.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group3[i].stringValue));
        }
        for (int i = 0; i < group4.Count; i++)
        {
            m_group4.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group4[i].stringValue));
        }
        for (int i = 0; i < group5.Count; i++)
        {
            m_group5.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), group5[i].stringValue));
        }

        // total stuff list
        m_stuff = m_group1.Concat(m_group2).Concat(m_group3).Concat(m_group4).Concat(m_group5).ToList();
    }

    public ProductItems ID
    {
        get
        {
            return m_id;
        }
    }

    public BowlItems Bowl
    {
        get
        {
            return m_bowl;
        }
    }

    public FX_Effect Effect
    {
        get
        {
            return m_effect;
        }
    }

    public List<StuffItems> Group1
    {
        get
        {
            return m_group1;
        }
    }

    public List<StuffItems> Group2
    {
        get
        {
            return m_group2;
        }
    }

    public List<StuffItems> Group3
    {
        get
        {
            return m_group3;
        }
    }

    public List<StuffItems> Group4
    {
        get
        {
            return m_group4;
        }
    }

    public List<StuffItems> Group5
    {
        get
        {
            return m_group5;
        }
    }

    public List<StuffItems> Stuff
    {
        get
        {
            // Returns the stored combined list, which can differ from the groups after they are
            // changed.
            return m_stuff;
        }
    }

    /// <summary>
    /// Each stuff appears twice in the output, once under its group and once under Stuff.
    /// </summary>
    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();

        json["ID"] = ID.ToString();
        json["Bowl"] = Bowl.ToString();
        foreach (StuffItems stuff in Group1)
        {
            json["Group1"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Group2)
        {
            json["Group2"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Group3)
        {
            json["Group3"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Group4)
        {
            json["Group4"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Group5)
        {
            json["Group5"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Stuff)
        {
            json["Stuff"].Add(stuff.ToString());
        }

        return json.ToString();
    }
}
