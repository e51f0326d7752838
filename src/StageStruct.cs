/*
 * Holds one stage's configuration, built from either a BSON or a SimpleJSON pair of objects: an
 * "open" object listing item names per category and a "setting" object with timings, gold cap,
 * energy cost, star thresholds, optional tiara rewards and a gift-box event. Both constructors
 * fill the same fields in the same order, so the two input formats produce equal state. Numeric
 * values pass through MemEnc.SetInt into byte arrays and are read back through MemEnc.GetInt in
 * the properties. SetOpendItem fills a second, separate set of per-category lists, and ToString
 * writes both sets out as JSON text.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;

public class StageStruct
{

    /// <summary>
    /// Scalar stage values are kept only in the MemEnc byte form; the matching properties decode
    /// them on every read.
    /// </summary>
    byte[] m_stageno;
    byte[] m_playtime;
    byte[] m_waittime;
    byte[] m_next_gem_time;
    byte[] m_maxcoin;


    /// <summary>
    /// Guest and order counts come from constructor arguments, not from the setting object.
    /// </summary>
    byte[] m_guest_cnt;
    byte[] m_order_cnt;


    /// <summary>
    /// Per-category enum lists parsed from the "open" object; these are what the IsOpen overloads
    /// search.
    /// </summary>
    List<BowlItems> m_bowl = new List<BowlItems>();
    List<GoodsItems> m_goods = new List<GoodsItems>();
    List<GuestItems> m_guest = new List<GuestItems>();
    List<MachineItems> m_machine = new List<MachineItems>();
    List<StuffItems> m_stuff = new List<StuffItems>();
    List<TableItems> m_worktable = new List<TableItems>();

    /// <summary>
    /// Raw name strings from all six categories in input order (bowl, goods, guest, machine, stuff,
    /// worktable), including guest names that did not map to a GuestItems value.
    /// </summary>
    List<string> m_allitem = new List<string>();

    /// <summary>
    /// Filled only by SetOpendItem; they stay empty until it is called and are never consulted by
    /// IsOpen.
    /// </summary>
    List<BowlItems> m_opened_bowl = new List<BowlItems>();
    List<GoodsItems> m_opened_goods = new List<GoodsItems>();
    List<GuestItems> m_opened_guest = new List<GuestItems>();
    List<MachineItems> m_opened_machine = new List<MachineItems>();
    List<StuffItems> m_opened_stuff = new List<StuffItems>();
    List<TableItems> m_opened_worktable = new List<TableItems>();

    /// <summary>
    /// Star values in input order; the list is empty if "star" is an empty array.
    /// </summary>
    List<int> m_stars = new List<int>();
    /// <summary>
    /// Stays empty when the setting has no usable "tara_reward" array.
    /// </summary>
    List<int> m_tiara = new List<int>();

    /// <summary>
    /// Unlike the other scalars, the event type and event value are stored as plain values without
    /// MemEnc.
    /// </summary>
    StageGiftBox m_event_type;
    byte[] m_require_energy;
    int m_event_value;

    /// <summary>
    /// Reads the BSON form; every category key in "open" must hold an array, since the loops read
    /// Count on each cast result.
    /// </summary>
    public StageStruct(int stage, BSONObject open, BSONObject setting, int guest_cnt, int order_cnt )
    {
        m_stageno = MemEnc.SetInt(stage);

        m_guest_cnt = MemEnc.SetInt(guest_cnt);
        m_order_cnt = MemEnc.SetInt(order_cnt);

        BSONArray bowl = open["bowl"] as BSONArray;
        BSONArray goods = open["goods"] as BSONArray;
        BSONArray guest = open["guest"] as BSONArray;
        BSONArray machine = open["machine"] as BSONArray;
        BSONArray stuff = open["stuff"] as BSONArray;
        BSONArray worktable = open["worktable"] as BSONArray;

        // Enum.Parse is case-sensitive here and throws for a name that is not a BowlItems member,
        // which aborts construction; goods, machine, stuff and worktable behave the same way.
        for (int i = 0; i < bowl.Count; i++)
        {
            BowlItems item = (BowlItems)Enum.Parse(typeof(BowlItems), bowl[i].stringValue);
            m_bowl.Add(item);

            // The raw string is stored, not the parsed enum's name, so OpenAll matches the
            // spelling used in the input.
            m_allitem.Add(bowl[i].stringValue);
        }
        for (int i = 0; i < goods.Count; i++)
        {
            GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods[i].stringValue);
            m_goods.Add(item);

            m_allitem.Add(goods[i].stringValue);
        }
        for (int i = 0; i < guest.Count; i++)
        {
            GuestItems item;
            // Guests are the only category with a fallback: an unknown name becomes
            // GuestItems.C_0001 instead of throwing. For example, an unknown name "X" adds C_0001
            // to m_guest but "X" to m_allitem, so IsOpen("X") and IsOpen(GuestItems.C_0001) both
            // return true.
            if(Enum.IsDefined(typeof(GuestItems), guest[i].stringValue))
            {
                item = (GuestItems)Enum.Parse(typeof(GuestItems), guest[i].stringValue);
            }
            else
            {
                item = GuestItems.C_0001;
            }

            m_guest.Add(item);

            m_allitem.Add(guest[i].stringValue);
        }
        for (int i = 0; i < machine.Count; i++)
        {
            MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), machine[i].stringValue);
            m_machine.Add(item);

            m_allitem.Add(machine[i].stringValue);
        }
        for (int i = 0; i < stuff.Count; i++)
        {
            StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), stuff[i].stringValue);
            m_stuff.Add(item);

            m_allitem.Add(stuff[i].stringValue);
        }
        for (int i = 0; i < worktable.Count; i++)
        {
            TableItems item = (TableItems)Enum.Parse(typeof(TableItems), worktable[i].stringValue);
            m_worktable.Add(item);

            m_allitem.Add(worktable[i].stringValue);
        }

        // The "star", "play_time", "wait_time", "next_gem_time", "max_gold", "energy",
        // "event_type" and "event_value" keys are all read without a presence check; only
        // "tara_reward" is guarded.
        BSONArray star = setting["star"] as BSONArray;
        m_playtime = MemEnc.SetInt(setting["play_time"].int32Value);
        m_waittime = MemEnc.SetInt(setting["wait_time"].int32Value);
        m_next_gem_time = MemEnc.SetInt(setting["next_gem_time"].int32Value);
        m_maxcoin = MemEnc.SetInt(setting["max_gold"].int32Value);
        m_require_energy = MemEnc.SetInt(setting["energy"].int32Value);

        for (int i = 0; i < star.Count; i++)
        {
            m_stars.Add(star[i].int32Value);
        }

        // ContainsKey makes the tiara rewards optional in the BSON form.
        if(setting.ContainsKey("tara_reward"))
        {
            BSONArray tara = setting["tara_reward"] as BSONArray;

            for (int i = 0; i < tara.Count; i++)
            {
                m_tiara.Add(tara[i].int32Value);
            }
        }

        // The event type string must name a StageGiftBox member exactly, or Enum.Parse throws.
        m_event_type = (StageGiftBox)Enum.Parse(typeof(StageGiftBox), setting["event_type"].stringValue);
        m_event_value = setting["event_value"].int32Value;

    }

    /// <summary>
    /// Same steps as the BSON constructor, reading node.Value for strings and AsInt for numbers.
    /// </summary>
    public StageStruct(int stage, SimpleJSON.JSONNode open, SimpleJSON.JSONNode setting, int guest_cnt, int order_cnt)
    {
        m_stageno = MemEnc.SetInt(stage);

        m_guest_cnt = MemEnc.SetInt(guest_cnt);
        m_order_cnt = MemEnc.SetInt(order_cnt);

        // The "as" cast yields null for a value that is not a JSONArray, and the loop below then
        // fails on Count.
        SimpleJSON.JSONArray bowl = open["bowl"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray goods = open["goods"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray guest = open["guest"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray machine = open["machine"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray stuff = open["stuff"] as SimpleJSON.JSONArray;
        SimpleJSON.JSONArray worktable = open["worktable"] as SimpleJSON.JSONArray;

        for (int i = 0; i < bowl.Count; i++)
        {
            BowlItems item = (BowlItems)Enum.Parse(typeof(BowlItems), bowl[i].Value);
            m_bowl.Add(item);

            m_allitem.Add(bowl[i].Value);
        }
        for (int i = 0; i < goods.Count; i++)
        {
            GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods[i].Value);
            m_goods.Add(item);

            m_allitem.Add(goods[i].Value);
        }
        for (int i = 0; i < guest.Count; i++)
        {
            GuestItems item;
            // Same guest fallback as the BSON constructor, so both formats map unknown guests to
            // C_0001.
            if (Enum.IsDefined(typeof(GuestItems), guest[i].Value))
            {
                item = (GuestItems)Enum.Parse(typeof(GuestItems), guest[i].Value);
            }
            else
            {
                item = GuestItems.C_0001;
            }

            m_guest.Add(item);

            m_allitem.Add(guest[i].Value);
        }
        for (int i = 0; i < machine.Count; i++)
        {
            MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), machine[i].Value);
            m_machine.Add(item);

            m_allitem.Add(machine[i].Value);
        }
        for (int i = 0; i < stuff.Count; i++)
        {
            StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), stuff[i].Value);
            m_stuff.Add(item);

            m_allitem.Add(stuff[i].Value);
        }
        for (int i = 0; i < worktable.Count; i++)
        {
            TableItems item = (TableItems)Enum.Parse(typeof(TableItems), worktable[i].Value);
            m_worktable.Add(item);

            m_allitem.Add(worktable[i].Value);
        }

        SimpleJSON.JSONArray star = setting["star"] as SimpleJSON.JSONArray;
        m_playtime = MemEnc.SetInt(setting["play_time"].AsInt);
        m_waittime = MemEnc.SetInt(setting["wait_time"].AsInt);
        m_next_gem_time = MemEnc.SetInt(setting["next_gem_time"].AsInt);
        m_maxcoin = MemEnc.SetInt(setting["max_gold"].AsInt);
        m_require_energy = MemEnc.SetInt(setting["energy"].AsInt);

        for (int i = 0; i < star.Count; i++)
        {
            m_stars.Add(star[i].AsInt);
        }

        // Testing the runtime type name replaces a key-presence check: anything other than a
        // JSONArray at "tara_reward" skips the loop and leaves m_tiara empty.
        if (setting["tara_reward"].GetType().Name == "JSONArray")
        {
            SimpleJSON.JSONArray tara = setting["tara_reward"] as SimpleJSON.JSONArray;

            for (int i = 0; i < tara.Count; i++)
            {
                m_tiara.Add(tara[i].AsInt);
            }
        }

        m_event_type = (StageGiftBox)Enum.Parse(typeof(StageGiftBox), setting["event_type"].Value);
        m_event_value = setting["event_value"].AsInt;

    }

    /// <summary>
    /// Appends to the m_opened_* lists without clearing them, so calling it twice with the same
    /// names stores each entry twice. Unknown names throw for every category except guest, as in
    /// the constructors; strings here are not added to m_allitem.
    /// </summary>
    public void SetOpendItem(List<string> open_bowl, List<string> open_goods, List<string> open_guest, List<string> open_machine, List<string> open_stuff, List<string> open_worktable)
    {
        for (int i = 0; i < open_bowl.Count; i++)
        {
            BowlItems item = (BowlItems)Enum.Parse(typeof(BowlItems), open_bowl[i]);
            m_opened_bowl.Add(item);
        }
        for (int i = 0; i < open_goods.Count; i++)
        {
            GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), open_goods[i]);
            m_opened_goods.Add(item);
        }
        // An unknown guest name is stored as GuestItems.C_0001, matching the constructors.
        for (int i = 0; i < open_guest.Count; i++)
        {
            GuestItems item;
            if (Enum.IsDefined(typeof(GuestItems), open_guest[i]))
            {
                item = (GuestItems)Enum.Parse(typeof(GuestItems), open_guest[i]);
            }
            else
            {
                item = GuestItems.C_0001;
            }
            m_opened_guest.Add(item);
        }
        for (int i = 0; i < open_machine.Count; i++)
        {
            MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), open_machine[i]);
            m_opened_machine.Add(item);
        }
        for (int i = 0; i < open_stuff.Count; i++)
        {
            StuffItems item = (StuffItems)Enum.Parse(typeof(StuffItems), open_stuff[i]);
            m_opened_stuff.Add(item);
        }
        for (int i = 0; i < open_worktable.Count; i++)
        {
            TableItems item = (TableItems)Enum.Parse(typeof(TableItems), open_worktable[i]);
            m_opened_worktable.Add(item);
        }

    }

    public int Stage
    {
        get
        {
            return MemEnc.GetInt(m_stageno);
        }
    }
    /// <summary>
    /// The Open* properties return the live lists themselves, so a caller that adds or removes
    /// items changes what IsOpen reports.
    /// </summary>
    public List<BowlItems> OpenBowl
    {
        get
        {
            return m_bowl;
        }
    }
    public List<GoodsItems> OpenGoods
    {
        get
        {
            return m_goods;
        }
    }
    public List<GuestItems> OpenGuest
    {
        get
        {
            return m_guest;
        }
    }
    public List<MachineItems> OpenMachine
    {
        get
        {
            return m_machine;
        }
    }
    public List<StuffItems> OpenStuff
    {
        get
        {
            return m_stuff;
        }
    }
    public List<TableItems> OpenWorktable
    {
        get
        {
            return m_worktable;
        }
    }
    /// <summary>
    /// Unlike the typed lists, this can hold guest names that have no GuestItems member.
    /// </summary>
    public List<string> OpenAll
    {
        get
        {
            return m_allitem;
        }
    }
    /// <summary>
    /// The Opened* properties expose the lists filled by SetOpendItem, which are separate from the
    /// Open* lists.
    /// </summary>
    public List<BowlItems> OpenedBowl
    {
        get
        {
            return m_opened_bowl;
        }
    }
    public List<GoodsItems> OpenedGoods
    {
        get
        {
            return m_opened_goods;
        }
    }
    public List<GuestItems> OpenedGuest
    {
        get
        {
            return m_opened_guest;
        }
    }
    public List<MachineItems> OpenedMachine
    {
        get
        {
            return m_opened_machine;
        }
    }
    public List<StuffItems> OpenedStuff
    {
        get
        {
            return m_opened_stuff;
        }
    }
    public List<TableItems> OpenedWorktable
    {
        get
        {
            return m_opened_worktable;
        }
    }
    public int Playtime
    {
        get
        {
            return MemEnc.GetInt(m_playtime);
        }
    }
    public int Waittime
    {
        get
        {
            return MemEnc.GetInt(m_waittime);
        }
    }
    /// <summary>
    /// Decodes the next_gem_time value despite the property name.
    /// </summary>
    public int NextGenTime
    {
        get
        {
            return MemEnc.GetInt(m_next_gem_time);
        }
    }
    public List<int> Stars
    {
        get
        {
            return m_stars;
        }
    }
    /// <summary>
    /// Empty when no tiara rewards were configured.
    /// </summary>
    public List<int> Tiaras
    {
        get
        {
            return m_tiara;
        }
    }
    public int MaxCoin
    {
        get
        {
            return MemEnc.GetInt(m_maxcoin);
        }
    }
    public StageGiftBox EventType
    {
        get
        {
            return m_event_type;
        }
    }
    public int EventValue
    {
        get
        {
            return m_event_value;
        }
    }
    public int RequireEnergy
    {
        get
        {
            return MemEnc.GetInt(m_require_energy);
        }
    }
    public int GuestCount
    {
        get
        {
            return MemEnc.GetInt(m_guest_cnt);
        }
    }
    public int OrderCount
    {
        get
        {
            return MemEnc.GetInt(m_order_cnt);
        }
    }


    /// <summary>
    /// Each typed IsOpen overload does a linear search of the matching Open* list built by the
    /// constructor, not the Opened* list.
    /// </summary>
    public bool IsOpen(BowlItems item)
    {
        if(OpenBowl.Contains(item))
        {
            return true;
        }

        return false;
    }
    public bool IsOpen(GoodsItems item)
    {
        if (OpenGoods.Contains(item))
        {
            return true;
        }

        return false;
    }
    public bool IsOpen(GuestItems item)
    {
        if (OpenGuest.Contains(item))
        {
            return true;
        }

        return false;
    }
    public bool IsOpen(MachineItems item)
    {
        if (OpenMachine.Contains(item))
        {
            return true;
        }

        return false;
    }
    public bool IsOpen(StuffItems item)
    {
        if (OpenStuff.Contains(item))
        {
            return true;
        }

        return false;
    }
    public bool IsOpen(TableItems item)
    {
        if (OpenWorktable.Contains(item))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Matches the exact, case-sensitive raw input string across all categories at once.
    /// </summary>
    public bool IsOpen(string item)
    {
        if (OpenAll.Contains(item))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Produces a JSON object for inspection; every value, numbers included, is written as a
    /// string.
    /// </summary>
    public override string ToString()
    {
        SimpleJSON.JSONClass data = new SimpleJSON.JSONClass();

        data["Stage"] = Stage.ToString();

        // Each category appends one entry per list item under its key, in list order.
        foreach (BowlItems bowl in OpenBowl)
        {
            data["Bowl"].Add(bowl.ToString());
        }

        foreach (GoodsItems goods in OpenGoods)
        {
            data["Goods"].Add(goods.ToString());
        }

        foreach (GuestItems guest in OpenGuest)
        {
            data["Guest"].Add(guest.ToString());
        }

        foreach (MachineItems machine in OpenMachine)
        {
            data["Machine"].Add(machine.ToString());
        }

        foreach (StuffItems stuff in OpenStuff)
        {
            data["Stuff"].Add(stuff.ToString());
        }

        foreach (TableItems worktable in OpenWorktable)
        {
            data["Worktable"].Add(worktable.ToString());
        }


        // The Opened* lists go under their own "Open..." keys, so "Bowl" and "OpenBowl" hold
        // different lists.
        foreach (BowlItems bowl in OpenedBowl)
        {
            data["OpenBowl"].Add(bowl.ToString());
        }

        foreach (GoodsItems goods in OpenedGoods)
        {
            data["OpenGoods"].Add(goods.ToString());
        }

        foreach (GuestItems guest in OpenedGuest)
        {
            data["OpenGuest"].Add(guest.ToString());
        }

        foreach (MachineItems machine in OpenedMachine)
        {
            data["OpenMachine"].Add(machine.ToString());
        }

        foreach (StuffItems stuff in OpenedStuff)
        {
            data["OpenStuff"].Add(stuff.ToString());
        }

        foreach (TableItems worktable in OpenedWorktable)
        {
            data["OpenWorktable"].Add(worktable.ToString());
        }


        data["Playtime"] = Playtime.ToString();
        data["Waittime"] = Waittime.ToString();
        data["NextGenTime"] = NextGenTime.ToString();

        // Star values are appended as strings under "Stars".
        foreach (int star in Stars)
        {
            data["Stars"].Add(star.ToString());
        }


        // MaxCoin is written under the key "MaxGold". Tiaras, RequireEnergy, GuestCount and
        // OrderCount are not written.
        data["MaxGold"] = MaxCoin.ToString();
        data["EventType"] = EventType.ToString();
        data["EventValue"] = EventValue.ToString();

        return data.ToString();
    }
}
