/*
 * Keeps per-area upgrade levels for game items and saves them through LocalData as a compact JSON
 * string. ItemModel owns one ItemData per area (every AreaItems value except None), loads each
 * from saved data, then calls the Init overloads so every known item has an entry. Each ItemData
 * holds six name-to-level tables, addressed as "0" to "5" both in Update and in the saved form.
 * Level reads go to the area last chosen by SetArea, SetDefault or Update. Server replies enter
 * through ItemModel.Update, and each change ends in UpdateHash, which writes that area's tables
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Level tables for one area, each keyed by the item's enum name as a string. Init or Update must
/// create an item's entry before Open or a getter uses it, since those read the dictionary indexer
/// and throw KeyNotFoundException on a missing key.
/// </summary>
public class ItemData
{
    private AreaItems m_area;
    /// <summary>
    /// Table "0", filled for machine items; 0 means not yet opened.
    /// </summary>
    private Dictionary<string, int> m_Operation = new Dictionary<string, int>();
    /// <summary>
    /// Table "1", filled for machine and worktable items.
    /// </summary>
    private Dictionary<string, int> m_Slot      = new Dictionary<string, int>();
    /// <summary>
    /// Table "2", shared by bowl and stuff items, so their names must not collide.
    /// </summary>
    private Dictionary<string, int> m_Price     = new Dictionary<string, int>();
    /// <summary>
    /// Tables "3" to "5" are only seeded by the InteriorItems Init.
    /// </summary>
    private Dictionary<string, int> m_Playtime  = new Dictionary<string, int>();
    private Dictionary<string, int> m_Waittime  = new Dictionary<string, int>();
    private Dictionary<string, int> m_Bonus     = new Dictionary<string, int>();

    private LocalData m_LocalData = LocalData.Instance;

    /// <summary>
    /// With reload false the tables start empty and nothing is read from storage, which is what
    /// ItemModel.Clear() uses to discard saved levels.
    /// </summary>
    public ItemData(AreaItems area, bool reload = true)
    {
        m_area = area;

        // アイテム情報取得
        if (reload)
        {
            // The saved form is an array of [tableId, [[itemName, level], ...]] pairs, as written
            // by UpdateHash.
            JSONNode jn = m_LocalData.Load(m_area, HashItems.ITEMS);

            for (int i = 0; i < jn.Count; i++)
            {
                JSONNode model = jn[i][1];
                for (int j = 0; j < model.Count; j++)
                {
                    // Each saved pair goes through Update, so an unknown table id is ignored
                    // instead of failing the load.
                    Update(jn[i][0].Value, model[j][0].Value, model[j][1].AsInt);
                }
            }
        }
    }

    /// <summary>
    /// The forced form resets both tables to 0. The plain form only fills names that are missing,
    /// so levels loaded in the constructor survive the call.
    /// </summary>
    public void Init(MachineItems item, bool force = false)
    {
        if (force)
        {
            m_Operation[item.ToString()] = 0;
            m_Slot[item.ToString()] = 0;
        }
        else
        {
            if (!m_Operation.ContainsKey(item.ToString())) m_Operation[item.ToString()] = 0;
            if (!m_Slot.ContainsKey(item.ToString())) m_Slot[item.ToString()] = 0;
        }

    }
    /// <summary>
    /// Raises a level of 0 to 1 and leaves any higher level alone, so a stage's starting items
    /// never lose upgrades. Both entries must already exist.
    /// </summary>
    public void Open(MachineItems item)
    {
        // 未開放時解放する
        if (m_Operation[item.ToString()] == 0)
        {
            m_Operation[item.ToString()] = 1;
        }
        if (m_Slot[item.ToString()] == 0)
        {
            m_Slot[item.ToString()] = 1;
        }

    }
    /// <summary>
    /// Worktable items only have a slot level.
    /// </summary>
    public void Init(TableItems item, bool force = false)
    {
        if (force)
        {
            m_Slot[item.ToString()] = 0;
        }
        else
        {
            if (!m_Slot.ContainsKey(item.ToString())) m_Slot[item.ToString()] = 0;
        }

    }
    public void Open(TableItems item)
    {
        // 未開放時解放する
        if (m_Slot[item.ToString()] == 0)
        {
            m_Slot[item.ToString()] = 1;
        }
    }
    /// <summary>
    /// Bowl items use only the price table, as stuff items do below.
    /// </summary>
    public void Init(BowlItems item, bool force = false)
    {
        if (force)
        {
            m_Price[item.ToString()] = 0;
        }
        else
        {
            if (!m_Price.ContainsKey(item.ToString())) m_Price[item.ToString()] = 0;
        }

    }
    public void Open(BowlItems item)
    {
        // 未開放時解放する
        if (m_Price[item.ToString()] == 0)
        {
            m_Price[item.ToString()] = 1;
        }
    }
    public void Init(StuffItems item, bool force = false)
    {
        if (force)
        {
            m_Price[item.ToString()] = 0;
        }
        else
        {
            if (!m_Price.ContainsKey(item.ToString())) m_Price[item.ToString()] = 0;
        }

    }
    public void Open(StuffItems item)
    {

        // 未開放時解放する
        if (m_Price[item.ToString()] == 0)
        {
            m_Price[item.ToString()] = 1;
        }
    }
    /// <summary>
    /// Interior items start at 1, not 0, in each of the three tables whose maximum level from
    /// JsonParse is above 0. A table with maximum 0 gets a 0 entry.
    /// </summary>
    public void Init(InteriorItems item, bool force = false)
    {
        JsonParse jp = JsonParse.Instance;

        if (force)
        {
            // With force, only tables whose maximum is above 0 are reset to 1. An existing entry
            // in any other table keeps its value.
            if (jp.GetItemInfo(item).MaxPlaytimeLevel > 0)
            {
                m_Playtime[item.ToString()] = 1;
            }
            if (jp.GetItemInfo(item).MaxWaittimeLevel > 0)
            {
                m_Waittime[item.ToString()] = 1;
            }
            if (jp.GetItemInfo(item).MaxBonusLevel > 0)
            {
                m_Bonus[item.ToString()] = 1;
            }
        }
        else
        {
            // Without force, an existing entry is kept, as in the other overloads.
            if (jp.GetItemInfo(item).MaxPlaytimeLevel > 0 && !m_Playtime.ContainsKey(item.ToString()))
                m_Playtime[item.ToString()] = 1;
            if (jp.GetItemInfo(item).MaxWaittimeLevel > 0 && !m_Waittime.ContainsKey(item.ToString()))
                m_Waittime[item.ToString()] = 1;
            if (jp.GetItemInfo(item).MaxBonusLevel > 0 && !m_Bonus.ContainsKey(item.ToString()))
                m_Bonus[item.ToString()] = 1;
        }
        // Ensures all three tables hold a key for this item whatever its maximums, so the getters
        // can read it.
        if (!m_Playtime.ContainsKey(item.ToString())) m_Playtime[item.ToString()] = 0;
        if (!m_Waittime.ContainsKey(item.ToString())) m_Waittime[item.ToString()] = 0;
        if (!m_Bonus.ContainsKey(item.ToString())) m_Bonus[item.ToString()] = 0;
    }

    /// <summary>
    /// Writes a level into the table named by func_id, creating the entry if needed. An id outside
    /// "0" to "5" changes nothing.
    /// </summary>
    public void Update(string func_id, string item, int lv)
    {
        switch (func_id)
        {
            case "0":
                m_Operation[item] = lv;
                break;
            case "1":
                m_Slot[item] = lv;
                break;
            case "2":
                m_Price[item] = lv;
                break;
            case "3":
                m_Playtime[item] = lv;
                break;
            case "4":
                m_Waittime[item] = lv;
                break;
            case "5":
                m_Bonus[item] = lv;
                break;
        }
    }

    /// <summary>
    /// The area's levels are serialised in table order 0 to 5, and tables with nothing to store are
    /// dropped.
    /// </summary>
    public void UpdateHash()
    {
        JSONArray ja = new JSONArray();

        JSONArray ope = JsonSerialization(0, m_Operation);
        JSONArray slo = JsonSerialization(1, m_Slot);
        JSONArray pri = JsonSerialization(2, m_Price);
        JSONArray play = JsonSerialization(3, m_Playtime);
        JSONArray wat = JsonSerialization(4, m_Waittime);
        JSONArray bon = JsonSerialization(5, m_Bonus);

        // 空の配列は弾く
        if (ope.Count > 0) ja.Add(ope);
        if (slo.Count > 0) ja.Add(slo);
        if (pri.Count > 0) ja.Add(pri);
        if (play.Count > 0) ja.Add(play);
        if (wat.Count > 0) ja.Add(wat);
        if (bon.Count > 0) ja.Add(bon);


        // 半角スペースは除去
        String test = ja.ToString().Replace(" ", string.Empty);

        // Spaces are removed from the JSON text before it is saved. The stored string is what
        // GetHash later reads back through LocalData.
        m_LocalData.Save(m_area, HashItems.ITEMS, test);
    }

    public string GetHash()
    {
        return m_LocalData.GetHash(m_area, HashItems.ITEMS);
    }

    /// <summary>
    /// Builds [key, [[name, level], ...]] for one table. For example, a price table {"B_1": 3,
    /// "B_0": 1} with key 2 gives ["2",[["B_1","3"]]]. Names and levels are written as strings, and
    /// the constructor reads levels back with AsInt.
    /// </summary>
    private JSONArray JsonSerialization(int key, Dictionary<string, int> source)
    {
        JSONArray ja = new JSONArray();

        // 登録順ばらばらで、数値版で辞書を作ると保存するたび順序が変わってしまうのでアルファベット順にしておく
        List<string> copy = source.Keys.ToList<string>();
        // Sorting the names keeps the saved string identical across saves when the levels are
        // unchanged, whatever order the entries were added in.
        copy.Sort();

        ja.Add(key.ToString());

        // ここでレベル2以上のものだけ作る
        for (int i = 0; i < copy.Count; i++)
        {
            // Levels 0 and 1 are not saved. On load, those items keep the value Init or Open gives
            // them.
            if (source[copy[i]] < 2) continue;

            JSONArray arg_ja = new JSONArray();
            arg_ja.Add(copy[i].ToString());
            arg_ja.Add(source[copy[i]].ToString());
            // The entry list is built by adding to element 1, which follows the key string at
            // element 0.
            ja[1].Add(arg_ja);
        }

        // A table with no level of 2 or more returns an empty array, so UpdateHash leaves it out.
        if (ja[1].Count == 0) return new JSONArray();

        return ja;
    }

    /// <summary>
    /// These getters throw for an item name with no entry in the table.
    /// </summary>
    internal int GetOperationLv(string item)
    {
        return m_Operation[item];
    }

    internal int GetSlotLv(string item)
    {
        return m_Slot[item];
    }

    internal int GetPriceLv(string item)
    {
        return m_Price[item];
    }
    internal int GetPlaytimeLv(string item)
    {
        return m_Playtime[item];
    }
    internal int GetWaittimeLv(string item)
    {
        return m_Waittime[item];
    }
    internal int GetBonusLv(string item)
    {
        return m_Bonus[item];
    }
}

/// <summary>
/// Routes item data to the right area and keeps the selected area for level queries.
/// </summary>
public class ItemModel
{
    /// <summary>
    /// Starts as the enum's default value until SetArea, SetDefault or Update sets it.
    /// </summary>
    private AreaItems m_selected;
    private Dictionary<AreaItems, ItemData> m_itemdata = new Dictionary<AreaItems, ItemData>();

    private JsonParse m_Parser = JsonParse.Instance;

    /// <summary>
    /// Loads saved levels for every area first, then runs the plain Init for every item of each
    /// category in the area JsonParse gives for it. Items missing from the save get default levels
    /// and saved ones are kept.
    /// </summary>
    public ItemModel()
    {
        foreach (AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if (item == AreaItems.None) continue;
            m_itemdata[item] = new ItemData(item, true);
        }

        foreach (MachineItems item in Enum.GetValues(typeof(MachineItems)))
        {
            if (item == MachineItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (TableItems item in Enum.GetValues(typeof(TableItems)))
        {
            // T_0000 is skipped along with None, so it never gets a slot entry.
            if (item == TableItems.None || item == TableItems.T_0000) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (BowlItems item in Enum.GetValues(typeof(BowlItems)))
        {
            if (item == BowlItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (StuffItems item in Enum.GetValues(typeof(StuffItems)))
        {
            if (item == StuffItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (InteriorItems item in Enum.GetValues(typeof(InteriorItems)))
        {
            if (item == InteriorItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
    }


    /// <summary>
    /// Discards all saved levels. Every area is rebuilt without loading, given default entries, and
    /// then saved, which overwrites the stored data for all areas.
    /// </summary>
    public void Clear()
    {
        m_itemdata.Clear();

        foreach (AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if (item == AreaItems.None) continue;
            m_itemdata[item] = new ItemData(item, false);
        }

        foreach (MachineItems item in Enum.GetValues(typeof(MachineItems)))
        {
            if (item == MachineItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (TableItems item in Enum.GetValues(typeof(TableItems)))
        {
            if (item == TableItems.None || item == TableItems.T_0000) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (BowlItems item in Enum.GetValues(typeof(BowlItems)))
        {
            if (item == BowlItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (StuffItems item in Enum.GetValues(typeof(StuffItems)))
        {
            if (item == StuffItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }
        foreach (InteriorItems item in Enum.GetValues(typeof(InteriorItems)))
        {
            if (item == InteriorItems.None) continue;

            AreaItems area_id = m_Parser.GetItemInfo(item).Area;

            m_itemdata[area_id].Init(item);
        }

        // 全アイテムデータ更新
        foreach (AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if (item == AreaItems.None) continue;
            m_itemdata[item].UpdateHash();
        }

    }

    /// <summary>
    /// Force-resets only the items JsonParse assigns to area_id, then saves that area alone. Other
    /// areas stay as they are in memory and in storage.
    /// </summary>
    public void Clear(AreaItems area_id)
    {
        foreach (MachineItems item in Enum.GetValues(typeof(MachineItems)))
        {
            if (item == MachineItems.None) continue;

            AreaItems area = m_Parser.GetItemInfo(item).Area;

            if (area == area_id)
                m_itemdata[area].Init(item, true);
        }
        foreach (TableItems item in Enum.GetValues(typeof(TableItems)))
        {
            if (item == TableItems.None || item == TableItems.T_0000) continue;

            AreaItems area = m_Parser.GetItemInfo(item).Area;

            if (area == area_id)
                m_itemdata[area].Init(item, true);
        }
        foreach (BowlItems item in Enum.GetValues(typeof(BowlItems)))
        {
            if (item == BowlItems.None) continue;

            AreaItems area = m_Parser.GetItemInfo(item).Area;

            if (area == area_id)
                m_itemdata[area].Init(item, true);
        }
        foreach (StuffItems item in Enum.GetValues(typeof(StuffItems)))
        {
            if (item == StuffItems.None) continue;

            AreaItems area = m_Parser.GetItemInfo(item).Area;

            if (area == area_id)
                m_itemdata[area].Init(item, true);
        }
        foreach (InteriorItems item in Enum.GetValues(typeof(InteriorItems)))
        {
            if (item == InteriorItems.None) continue;

            AreaItems area = m_Parser.GetItemInfo(item).Area;

            if (area == area_id)
                m_itemdata[area].Init(item, true);
        }

        // エリアのデータ更新
        foreach (AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if (item == AreaItems.None) continue;

            // Only the chosen area is saved.
            if (item == area_id)
                m_itemdata[item].UpdateHash();
        }
    }

    public int GetOperationLv(string item)
    {
        return m_itemdata[m_selected].GetOperationLv(item);
    }

    public int GetSlotLv(string item)
    {
        return m_itemdata[m_selected].GetSlotLv(item);
    }

    public int GetPriceLv(string item)
    {
        // サーバーに存在しないアイテムは1
        if (item == "None")
        {
            // The name "None" always reads as price level 1 and never touches the tables.
            return 1;
        }

        return m_itemdata[m_selected].GetPriceLv(item);
    }
    public int GetPlaytimeLv(string item)
    {
        return m_itemdata[m_selected].GetPlaytimeLv(item);
    }
    public int GetWaittimeLv(string item)
    {
        return m_itemdata[m_selected].GetWaittimeLv(item);
    }
    public int GetBonusLv(string item)
    {
        return m_itemdata[m_selected].GetBonusLv(item);
    }
    public string GetHash(AreaItems area)
    {
        return m_itemdata[area].GetHash();
    }

    public void SetArea(AreaItems area)
    {
        m_selected = area;
    }

    // エリアに初期開放アイテムをセットする
    public void SetDefault(AreaItems area, int stage)
    {
        // Also makes this area the selected one for later level reads.
        m_selected = area;

        // インデックスを調整
        int max_stage = m_Parser.GetNormalStageCount(area);
        // The stage number is moved up by one only while it is below the area's stage count. With
        // 10 stages, 3 reads stage 4's settings and 10 stays 10.
        if (max_stage > stage)
        {
            stage++;
        }

        StageStruct ss = m_Parser.GetNormalStageSetting(area, stage);

        // Opens the machines, worktables, bowls and stuff that the stage settings list as
        // available. Interior items are not opened here.
        foreach (MachineItems item in ss.OpenedMachine)
        {
            m_itemdata[area].Open(item);
        }

        foreach (TableItems item in ss.OpenedWorktable)
        {
            m_itemdata[area].Open(item);
        }

        foreach (BowlItems item in ss.OpenedBowl)
        {
            m_itemdata[area].Open(item);
        }

        foreach (StuffItems item in ss.OpenedStuff)
        {
            m_itemdata[area].Open(item);
        }

    }

    // アイテムの改造状況更新。
    public void Update(string area, JSONNode items, Cmds cmd)
    {
        // The area name must match an AreaItems name, or Enum.Parse throws before anything
        // changes.
        m_selected = (AreaItems)Enum.Parse(typeof(AreaItems), area);

        // For ITEM_INFO the area is rebuilt first: it is reset, saved, and its starting items are
        // reopened for the clear stage. The server's levels are then applied on top of that.
        if (cmd == Cmds.ITEM_INFO)
        {
            // 現在のエリアのみ初期化
            Clear(m_selected);

            // デフォルトアイテム追加
            SetDefault(m_selected, ModelManager.Instance.GetStageModel().GetClearStage());
        }

        // Each of the six groups "0" to "5" in the reply is copied into the table of the same id.
        // Other commands apply only these levels over the current values.
        foreach (string key in items["0"].Keys)
        {
            m_itemdata[m_selected].Update("0", key, items["0"][key].AsInt);
        }

        foreach (string key in items["1"].Keys)
        {
            m_itemdata[m_selected].Update("1", key, items["1"][key].AsInt);
        }

        foreach (string key in items["2"].Keys)
        {
            m_itemdata[m_selected].Update("2", key, items["2"][key].AsInt);
        }

        foreach (string key in items["3"].Keys)
        {
            m_itemdata[m_selected].Update("3", key, items["3"][key].AsInt);
        }

        foreach (string key in items["4"].Keys)
        {
            m_itemdata[m_selected].Update("4", key, items["4"][key].AsInt);
        }

        foreach (string key in items["5"].Keys)
        {
            m_itemdata[m_selected].Update("5", key, items["5"][key].AsInt);
        }

        // 更新
        m_itemdata[m_selected].UpdateHash();
    }
}
