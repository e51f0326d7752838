/*
 * Tracks one in-app shop campaign. SetConditionInappShopV3 loads the slot entries and the start
 * and end dates from JSON, and marks the data as initialized. SetLimitDate and SetStatus are set
 * separately. The check methods compare Extern.GetCurTime against these dates and the status, and
 * GetLimitTime formats the time remaining until the limit date.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ConditionInappShopV3
{
	DateTime m_startDate;			// スタート日付
	DateTime m_endDate;				// 終了日付
	DateTime m_limitDate;			// 制限日付
	bool m_bInitData;				// データ初期化完了
	Dictionary<int,InappShopV3> m_shopV3 = new Dictionary<int, InappShopV3>();

	/// <summary>
	/// Starts as NotReady, which is the only status for which CheckStatus returns true.
	/// </summary>
	SpecialPackageStatus m_status = SpecialPackageStatus.NotReady;	// 購入状況

	public ConditionInappShopV3()
	{
	}

	public void SetLimitDate( DateTime limit )
	{
		m_limitDate = limit;
	}

	public void SetStatus( SpecialPackageStatus status )
	{
		m_status = status;
	}

	public void SetConditionInappShopV3( JSONNode json, Dictionary<string,Dictionary<string,string>> text )
	{
		m_bInitData = true;
		JSONArray arrayKey = json["key"].AsArray;
		for ( int i = 0; i < arrayKey.Count; i++ )
		{
			string strKey = arrayKey[i].Value;
			// Keys look like slotN; removing "slot" leaves N, so slot3 is stored under 3. A
			// remainder that is not an integer makes int.Parse throw. A repeated slot number keeps
			// its first entry.
			int nSlot = int.Parse( strKey.Replace("slot", string.Empty) );
			if ( !m_shopV3.ContainsKey( nSlot ) )
			{
				InappShopV3 inapp3 = new InappShopV3( json[strKey], nSlot, text );
				m_shopV3.Add( nSlot, inapp3 );
			}
		}
		string strDateStart = json["start_date"].Value;
		m_startDate = DateTime.Parse( strDateStart );
		string strDateEnd = json["end_date"].Value;
		m_endDate = DateTime.Parse( strDateEnd );
	}

	public InappShopV3 GetInappShopV3( int nSlot )
	{
		if ( m_shopV3.ContainsKey(nSlot) )
		{
			return m_shopV3[nSlot];
		}
		return null; 

	}

	/// <summary>
	/// ステータスを確認します。
	/// </summary>
	public bool CheckStatus()
	{
		// Without loaded data, both this check and CheckActiveShopDate report false.
		if ( !m_bInitData )
		{
			return false;
		}

		switch( m_status )
		{
			case SpecialPackageStatus.NotReady :
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ショップの表示期間かを確認します。
	/// </summary>
	public bool CheckActiveShopDate()
	{
		if ( !m_bInitData )
		{
			return false;
		}

		DateTime nowDateTime = Extern.GetCurTime();
		// Both bounds are exclusive, so the shop is not active at the exact start or end tick.
		if ( m_startDate.Ticks < nowDateTime.Ticks &&
		    nowDateTime.Ticks < m_endDate.Ticks )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ショップの購入期限を確認します。
	/// </summary>
	public bool CheckLimitTime()
	{
		DateTime nowDateTime = Extern.GetCurTime();
		// Does not depend on loaded data. Until SetLimitDate is called, m_limitDate is DateTime's
		// default minimum value, so this returns true.
		if ( nowDateTime.Ticks >= m_limitDate.Ticks )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 購入期限残り時間を取得します。
	/// </summary>
	public string GetLimitTime()
	{
		System.TimeSpan limit = m_limitDate - Extern.GetCurTime();
		// Once the limit has passed, or at the exact limit, the result is an empty string.
		if ( limit.Ticks <= 0 )
		{
			return string.Empty;
		}

		string strTime = string.Empty;
		// Only the largest relevant units are shown: 1 day 3 h 5 min gives "1d 3h 5m", 2 h 4 min
		// gives "2h 4m", 45 min gives "45m", and 30 s gives "30s". An exact hour still shows
		// minutes, as in "1h 0m".
		if ( (int)limit.TotalDays > 0 )
		{
			// 1day 20h 60m
			strTime += limit.Days.ToString() + "d ";
			strTime += limit.Hours.ToString() + "h ";
			strTime += limit.Minutes.ToString() + "m";
		}
		else if ( (int)limit.TotalHours > 0 )
		{
			// 20h 60m
			strTime += limit.Hours.ToString() + "h ";
			strTime += limit.Minutes.ToString() + "m";
		}
		else if ( limit.Minutes > 0 )
		{
			// 60m
			strTime += limit.Minutes.ToString() + "m";
		}
		else
		{
			// 109s
			strTime += limit.Seconds.ToString() + "s";
		}
		return strTime;
	}
}
