using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The chef-mission events the server runs, as its last answer gave them (ingame_event_status:
/// one entry per event key). The requests that count towards missions name the events by code.
/// </summary>
public class InGameEvent
{
	private static InGameEvent _instance = null;
	private Dictionary<string, InGameEventData> m_Data = new Dictionary<string, InGameEventData>();
	private List<string> m_Keys = new List<string>();

	public static InGameEvent Instance
	{
		get
		{
			if (_instance == null)
				_instance = new InGameEvent();
			return _instance;
		}
	}

	public void Clear()
	{
		m_Data.Clear();
		m_Keys.Clear();
	}

	// Each answer carries the whole list, so it replaces the one kept.
	public void UpdataData(JSONNode node)
	{
		Clear();
		foreach (string key in node.Keys)
		{
			m_Data[key] = new InGameEventData(node[key]);
			m_Keys.Add(key);
		}
	}

	public List<string> GetInGameKey()
	{
		return new List<string>(m_Keys);
	}

	public InGameEventData GetInGameData(string key)
	{
		InGameEventData data;
		if (m_Data.TryGetValue(key, out data))
			return data;
		return null;
	}

	// The event codes joined by '|', "" when no event runs.
	public string GetIDs()
	{
		List<string> codes = new List<string>();
		foreach (string key in m_Keys)
			codes.Add(m_Data[key].EventCode);
		return string.Join("|", codes.ToArray());
	}
}
