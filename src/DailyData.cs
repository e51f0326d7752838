/*
 * Holds the daily login bonus state. DailyBonus wraps one day's reward and stores its ints through
 * MemEnc byte arrays, decoding them on every read. DailyDataManager builds MAX_DAY entries from
 * GameSetting and marks days from server JSON in ReciveBonus. DoCommitBonus marks today as
 * claimed, and the manager also keeps comeback bonus fields and the day's master area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;

public class DailyBonus
{
	private byte[] m_id;
	private MoneyTypes m_reward;
	private byte[] m_rewardcount;
	/// <summary>
	/// Day state as set by DailyDataManager: 0 untouched, 1 new today, 2 past or already taken.
	/// </summary>
	private byte[] m_isnew;

	public DailyBonus(DailyBonusStruct bonus)
	{
		m_id = MemEnc.SetInt(bonus.ID);
		m_isnew = MemEnc.SetInt(0);
		m_reward = bonus.Reward;
		m_rewardcount = MemEnc.SetInt(bonus.RewardCount);
	}

	public int ID { get { return MemEnc.GetInt(m_id); } }
	public MoneyTypes Reward { get { return m_reward; } }
	public int RewardCount { get { return MemEnc.GetInt(m_rewardcount); } }
	public int IsNew { get { return MemEnc.GetInt(m_isnew); } }

	public void SetNew(int isnew)
	{
		m_isnew = MemEnc.SetInt(isnew);
	}
}

public class DailyDataManager
{
	private const int MAX_DAY = 28;

	private DateTime m_utc;
	private byte[] m_todaybonus;
	private Dictionary<int, DailyBonus> m_bonus;
	private AreaItems m_masterarea;

	private JsonParse m_parser;

    private int _ComebackBonusDays;
    private bool _ComebackBonusNew;

	public DailyDataManager()
	{
		m_utc = DateTime.UtcNow;
		m_bonus = new Dictionary<int, DailyBonus>();
		m_parser = JsonParse.Instance;
		m_todaybonus = MemEnc.SetInt(0);
		for (int i = 0; i < MAX_DAY; i++)
		{
			DailyBonusStruct bonus = GameSetting.Instance.GetBonus(i);
			m_bonus[i] = new DailyBonus(bonus);
		}
	}

    public void ReciveBonus(JSONNode node)
	{
		// tdID indexes m_bonus, so it must be in the range 0 to 27 for GetTodayBonus to work. For
		// example, tdID 3 with new 1 sets days 0–2 to 2, day 3 to 1, and leaves days 4–27
		// unchanged.
		int tdID = node["id"].AsInt;
		m_todaybonus = MemEnc.SetInt(tdID);
        
        for (int i = 0; i < MAX_DAY; i++)
        {
			if (tdID == i)
            {
                if (node["new"].AsInt == 1)
                {
                    m_bonus[tdID].SetNew(1);
                }
                else
                {
                    m_bonus[i].SetNew(2);
                }
            }
			if (tdID > i)
			{
				m_bonus[i].SetNew(2);
			}
        }

		// Only a plain value node is read; any other node type leaves m_masterarea unchanged.
		if(node["master"].GetType().Name == "JSONData")
		{
			// Unknown names map to None instead of letting Enum.Parse throw.
			if (!System.Enum.IsDefined(typeof(AreaItems), node["master"].Value))
				m_masterarea = AreaItems.None;
			else
				m_masterarea = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["master"].Value);

			ModelManager.Instance.GetStageModel().SetMasterTodayArea(m_masterarea);
		}
	}

    // 컴백 보상 해주기 다이어리
    public void RecveComebackBonus(JSONNode node)
    {
        _ComebackBonusDays = node["day"].AsInt;

        if (node["new"].AsInt == 0)
            _ComebackBonusNew = false;
        else
            _ComebackBonusNew = true;
    }

    // 컴백보상 해주기
    public bool ShowComebackBonusPopup()
    {
        // Any positive comeback day count means the popup should show.
        if (_ComebackBonusDays > 0)
            return true;

        return false;
    }

    public int GetComebackBonusDays()
    {
        return _ComebackBonusDays;
    }

    public bool GetComebackBonusNew()
    {
        return _ComebackBonusNew;
    }

    public void SetComebackBonusNew(bool flag)
    {
        _ComebackBonusNew = flag;
    }

    public AreaItems GetMasterArea()
    {
        return m_masterarea;
    }

    public DailyBonus GetTodayBonus()
    {
        return m_bonus[MemEnc.GetInt(m_todaybonus)];
    }

    public List<DailyBonus> GetBonusList()
    {
        return m_bonus.Values.ToList<DailyBonus>();
    }

    public void DoCommitBonus()
    {
        // Marks today as taken only in local state.
        m_bonus[MemEnc.GetInt(m_todaybonus)].SetNew(2);
    }
}
