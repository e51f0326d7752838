using System;
using Kernys.Bson;

/// <summary>
/// A collaboration skin for one area (setting.collabo): {area, name, start_date, end_date}. While
/// it runs, the area's prefabs named with the prefix name are used.
/// </summary>
public class CollaboEvent
{
	public AreaItems Area { get; private set; }
	public string CollaboName { get; private set; }
	DateTime m_StartDate;
	DateTime m_EndDate;

	public CollaboEvent(BSONObject node)
	{
		Area = (AreaItems)Enum.Parse(typeof(AreaItems), node["area"].stringValue);
		CollaboName = node["name"].stringValue;
		m_StartDate = DateTime.Parse(node["start_date"].stringValue);
		m_EndDate = DateTime.Parse(node["end_date"].stringValue);
	}

	public bool IsActive
	{
		get
		{
			DateTime now = Extern.GetCurTime();
			return m_StartDate <= now && now < m_EndDate;
		}
	}
}
