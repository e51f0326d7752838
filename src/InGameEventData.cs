using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One chef-mission event of ingame_event_status: {event_code, resource_id, title, explain, area,
/// status, count, max_count, end_date, reward: [{type, value}]}. area is ALL or an area name (the
/// explain text then takes the area's theme name); status 1 is running, 2 reward ready, 0 done;
/// type is a MoneyTypes number.
/// </summary>
public class InGameEventData
{
	public string EventCode { get; private set; }
	public string ResourceID { get; private set; }
	public string Title { get; private set; }
	public string Explain { get; private set; }
	public AREA Area { get; private set; }
	public int Status { get; private set; }
	public List<KeyValuePair<MoneyTypes, int>> Reward { get; private set; }
	int m_Count;
	int m_MaxCount;
	DateTime m_EndDate;

	public InGameEventData(JSONNode node)
	{
		EventCode = node["event_code"].Value;
		ResourceID = node["resource_id"].Value;
		Title = node["title"].Value;
		Explain = node["explain"].Value;
		Area = Enum.IsDefined(typeof(AREA), node["area"].Value) ? (AREA)Enum.Parse(typeof(AREA), node["area"].Value) : AREA.ALL;
		Status = node["status"].AsInt;
		m_Count = node["count"].AsInt;
		m_MaxCount = node["max_count"].AsInt;
		m_EndDate = DateTime.Parse(node["end_date"].Value);
		Reward = new List<KeyValuePair<MoneyTypes, int>>();
		JSONArray reward = node["reward"] as JSONArray;
		for (int i = 0; reward != null && i < reward.Count; i++)
		{
			Reward.Add(new KeyValuePair<MoneyTypes, int>((MoneyTypes)reward[i]["type"].AsInt, reward[i]["value"].AsInt));
		}
	}

	/// <summary>
	/// "3/10"
	/// </summary>
	public string ProgressCount()
	{
		return string.Format("{0}/{1}", Math.Min(m_Count, m_MaxCount), m_MaxCount);
	}

	public float ProgressPercent()
	{
		return m_MaxCount > 0 ? Math.Min(1f, (float)m_Count / m_MaxCount) : 0f;
	}

	/// <summary>
	/// The end of the event in local time, "2024/01/31 09:00".
	/// </summary>
	public string LimitEventDate()
	{
		return m_EndDate.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
	}
}

/// <summary>
/// Area of a chef mission; ALL is every area. A_000n is n, as in AreaItems.
/// </summary>
public enum AREA
{
	ALL = 0,
	A_0001 = 1,
	A_0002 = 2,
	A_0003 = 3,
	A_0004 = 4,
	A_0005 = 5,
	A_0006 = 6,
	A_0007 = 7,
	A_0008 = 8,
	A_0009 = 9,
	A_0010 = 10,
	A_0011 = 11,
	A_0012 = 12,
	A_0013 = 13,
	A_0014 = 14,
	A_0015 = 15,
	A_0016 = 16,
	A_0017 = 17,
	A_0018 = 18,
	A_0019 = 19,
	A_0020 = 20,
	A_0021 = 21,
}
