/*
 * Tracks guest trigger counts and guest quest progress. Init builds per-guest and per-quest tables
 * from JsonParse data, then LoadFile restores counts saved by UpdateQuestHash as a two-element
 * array of triggers and quests. Gameplay progress builds up in buffer tables through AddTrigger
 * and AddQuest. GetTriggerString and GetQuestString serialize those buffers. SetTriggerCount and
 * SetQuestCount apply server counts and zero the buffers.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;

public class GuestQuestManager
{
	private JsonParse m_Parser = JsonParse.Instance;
	private LocalData m_LocalData = LocalData.Instance;

	/// <summary>
	/// Only guests with a nonzero limit get entries here and in the count and buffer tables;
	/// AddTrigger treats a missing key as no quest.
	/// </summary>
	private Dictionary<GuestItems, int> m_TriggerMaxCount = new Dictionary<GuestItems, int>();
	/// <summary>
	/// Pending trigger increments not yet confirmed by the server; SetTriggerCount resets them to
	/// zero.
	/// </summary>
	private Dictionary<GuestItems, int> m_TriggerBuff = new Dictionary<GuestItems, int>();

	private Dictionary<GuestItems, int> m_TriggerCount = new Dictionary<GuestItems, int>();
	/// <summary>
	/// Pending quest increments, serialized by GetQuestString and zeroed by SetQuestCount.
	/// </summary>
	private Dictionary<GuestQuestItems, int> m_QuestBuff = new Dictionary<GuestQuestItems, int>();
	private Dictionary<GuestQuestItems, GuestQuestStruct> m_Quests = new Dictionary<GuestQuestItems, GuestQuestStruct>();

	public GuestQuestManager()
	{
		Init();
		LoadFile();
	}

	public void Init()
	{
		m_TriggerMaxCount.Clear();
		m_TriggerCount.Clear();
		m_TriggerBuff.Clear();
		m_Quests.Clear();
		m_QuestBuff.Clear();

		foreach (GuestItems guest in Enum.GetValues(typeof(GuestItems)))
		{
			if (guest == GuestItems.None) continue;

			int maxCount = m_Parser.GuestQuestTriggerMaxCount(guest);

			if (maxCount == 0) continue;

			m_TriggerMaxCount.Add(guest, maxCount);
			m_TriggerCount.Add(guest, 0);
			m_TriggerBuff.Add(guest, 0);
		}

		foreach (GuestQuestItems quest in Enum.GetValues(typeof(GuestQuestItems)))
		{
			if (quest == GuestQuestItems.None) continue;

			GuestQuestStruct q = m_Parser.GetGuestQuest(quest);
            // Progress is reset before counts are restored from local data or the server.
            q.Clear();
			m_Quests.Add(quest, q);
			m_QuestBuff.Add(quest, 0);
		}
	}

	private void LoadFile()
	{
		JSONArray node = m_LocalData.Load(HashItems.QUEST) as JSONArray;

		// An empty save keeps the cleared state; otherwise index 0 holds triggers and index 1
		// holds quests, the same order UpdateQuestHash writes.
		if (node.Count <= 0) return;

		JSONArray triggerArr = node[0] as JSONArray;
		InitTriggerCount(triggerArr);

		JSONArray questArr = node[1] as JSONArray;
		InitQuestCount(questArr);
	}
    
	/// <summary>
	/// Server rows are objects with "id" and "count"; local rows are arrays of [name, count].
	/// Enum.Parse throws on a name that the enum lacks.
	/// </summary>
	public void InitTriggerCount(JSONArray node, bool from_server = false)
	{
		for (int i = 0; i < node.Count; ++i)
		{
			if (from_server)
			{
				GuestItems key = (GuestItems)(Enum.Parse(typeof(GuestItems), node[i]["id"].Value));
				m_TriggerCount[key] = node[i]["count"].AsInt;
			}
			else
			{
				GuestItems key = (GuestItems)(Enum.Parse(typeof(GuestItems), node[i][0].Value));
				m_TriggerCount[key] = node[i][1].AsInt;
			}
		}
	}

	/// <summary>
	/// Server rows carry "id", "count" and "status"; local rows are arrays of [name, count,
	/// status].
	/// </summary>
	public void InitQuestCount(JSONArray node, bool from_server = false)
	{
		for (int i = 0; i < node.Count; ++i)
		{
			GuestQuestItems key;

			if (from_server)
			{
				key = (GuestQuestItems)(Enum.Parse(typeof(GuestQuestItems), node[i]["id"].Value));
				m_Quests[key].ForceSetCount(node[i]["count"].AsInt, node[i]["status"].AsInt);
			}
			else
			{
				key = (GuestQuestItems)(Enum.Parse(typeof(GuestQuestItems), node[i][0].Value));
				m_Quests[key].ForceSetCount(node[i][1].AsInt, node[i][2].AsInt);
			}
		}
	}

	public void SetTriggerCount(JSONArray node)
	{
		for (int i = 0; i < node.Count; ++i)
		{
			GuestItems key = (GuestItems)(Enum.Parse(typeof(GuestItems), node[i]["id"].Value));
			m_TriggerCount[key] = node[i]["count"].AsInt;
			m_TriggerBuff[key] = 0;
		}
	}

	public void SetQuestCount(JSONArray node)
	{
		for (int i = 0; i < node.Count; ++i)
		{
			GuestQuestItems key;

			key = (GuestQuestItems)(Enum.Parse(typeof(GuestQuestItems), node[i]["id"].Value));

			// A status of 0 resets the quest to count 0 and status 0, ignoring any count that was
			// sent.
			if (node[i]["status"].AsInt != 0)
			{
				m_Quests[key].ForceSetCount(node[i]["count"].AsInt, node[i]["status"].AsInt);
			}
			else
			{
				m_Quests[key].ForceSetCount(0, 0);
			}

			m_QuestBuff[key] = 0;
		}
	}

	public List<GuestItems> GetCompleteTriggers()
	{
		List<GuestItems> items = new List<GuestItems>();

		foreach (GuestItems guest in Enum.GetValues(typeof(GuestItems)))
		{
			if (!m_TriggerMaxCount.ContainsKey(guest)) continue;

			// A trigger counts as complete once its count reaches or passes its limit.
			if (m_TriggerCount[guest] >= m_TriggerMaxCount[guest])
			{
				items.Add(guest);
			}
		}

		return items;
	}

	public List<GuestQuestStruct> GetQuests(GuestQuestStatus state)
	{
		List<GuestQuestStruct> items = new List<GuestQuestStruct>();

		foreach(KeyValuePair<GuestQuestItems, GuestQuestStruct> pair in m_Quests)
		{
			if (pair.Value.Status == state)
				items.Add(pair.Value);
		}

		return items;
	}

	/// <summary>
	/// Returns NoQuest for an untracked guest and OtherQuest while any linked quest is NotEnought.
	/// Otherwise it adds count to the buffer and returns NotEnought.
	/// </summary>
	public QuestTriggerResult AddTrigger(GuestItems guest, int count)
	{
		QuestTriggerResult result = QuestTriggerResult.NotEnought;

		if (!m_TriggerCount.ContainsKey(guest)) return QuestTriggerResult.NoQuest;

		List<GuestQuestItems> quests = m_Parser.GetTriggerQuest(guest);

		// Any related quest still in progress (NotEnought) blocks more trigger progress.
		foreach (GuestQuestItems quest in quests)
		{
			if (m_Quests[quest].Status == GuestQuestStatus.NotEnought)
			{
				return QuestTriggerResult.OtherQuest;
			}
		}

		m_TriggerBuff[guest] += count;

		return result;
	}

	public void AddQuest(GuestQuestItems quest, int count)
	{
		// Buffers progress only for quests in progress that have not yet reached MaxCount.
		if (m_Quests[quest].Status != GuestQuestStatus.NotEnought) return;

		if (m_Quests[quest].Count >= m_Quests[quest].MaxCount) return;

		m_QuestBuff[quest] += count;
	}

	public GuestQuestStruct GetQuest(GuestQuestItems quest)
	{
		return m_Quests[quest];
	}

	/// <summary>
	/// Returns the first linked quest whose status is neither NotEnought nor NoQuest, or null when
	/// none qualifies.
	/// </summary>
	public GuestQuestStruct GetQuestStruct(GuestItems guest)
	{
		List<GuestQuestItems> quests = m_Parser.GetTriggerQuest(guest);

		foreach (GuestQuestItems quest in quests)
		{
			if (m_Quests[quest].Status != GuestQuestStatus.NotEnought && 
				m_Quests[quest].Status != GuestQuestStatus.NoQuest)
			{
				return m_Quests[quest];
			}
		}

		return null;
	}

	public void UpdateQuestHash()
	{
		JSONArray main = new JSONArray();
		JSONArray items = new JSONArray();
		JSONArray quests = new JSONArray();

		foreach (GuestItems item in Enum.GetValues(typeof(GuestItems)))
		{
			if (item == GuestItems.None) continue;
			if (!m_TriggerCount.ContainsKey(item)) continue;
			// Zero counts are left out to keep the save small, and only NotEnought and Complete
			// quests are written below.
			if (m_TriggerCount[item] == 0) continue;

			JSONArray obj = new JSONArray();
			obj.Add(item.ToString());
			obj.Add(m_TriggerCount[item].ToString());
			items.Add(obj);
		}

		foreach (GuestQuestItems quest in Enum.GetValues(typeof(GuestQuestItems)))
		{
			if (!m_Quests.ContainsKey(quest)) continue;

			GuestQuestStruct q = m_Quests[quest];

			if (q.Status != GuestQuestStatus.NotEnought &&
				q.Status != GuestQuestStatus.Complete)
				continue;

			quests.Add(q.LocalData);
		}

		main.Add(items);
		main.Add(quests);

		// Removes every space from the serialized text before saving it under HashItems.QUEST.
		string str = main.ToString().Replace(" ", string.Empty);

		m_LocalData.Save(HashItems.QUEST, str);
	}

	public string GetTriggerString()
	{
		string str = string.Empty;

		foreach (KeyValuePair<GuestItems, int> pair in m_TriggerBuff)
		{
			if (pair.Value <= 0) continue;
			// Entries take the form "Name:count|", and the last bar is cut off below. For example,
			// buffers A=2 and B=1 give "A:2|B:1".
			str += pair.Key + ":" + pair.Value.ToString() + "|";
		}

		if (str.Length == 0) return str;

		return str.Substring(0, str.Length - 1);
	}

	public string GetQuestString()
	{
		string str = string.Empty;

		foreach (KeyValuePair<GuestQuestItems, int> pair in m_QuestBuff)
		{
			if (pair.Value <= 0) continue;
			str += pair.Key + ":" + pair.Value.ToString() + "|";
		}

		if (str.Length == 0) return str;

		return str.Substring(0, str.Length - 1);
	}
}
