/*
 * Keeps the player's currencies, energy and timers, ad counts and shop sold-out tags, filled from
 * server JSON by Update. Numeric balances sit behind int properties as MemEnc byte arrays. Update
 * overwrites a field only when its JSON node has the expected SimpleJSON type, so a partial
 * response leaves the other values as they were. After that it always recomputes the next energy
 * charge time. AddEnergy advances the charge clock by whole intervals and adds that many energy
 * points. Sold-out tags only accumulate: Update adds them and nothing here removes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class UserData
{
	byte[] _Coin;
	byte[] _Gem;
	byte[] _Ticket;      // スピン回数
	byte[] _RankTicket;  // ランキング参加チケット
	byte[] _Energy;      // 体力
	byte[] _Tiara;		//ティアラ
	byte[] _Heart;		//愛情度

	int _TvAdsCount;
	int _NeonAdsCount;

	DateTime _FreeEnergyTime;
	DateTime _PowerBallSpinTime;
	DateTime _EnergyChargingTime;

	DateTime _EnergyNextChargeTime;

	// レストラン通貨生成時間（ロード時）
	Dictionary<AreaItems, DateTime> _RestaurantTime = new Dictionary<AreaItems, DateTime>();

	String m_UserID = String.Empty;

	LocalData m_LocalData = LocalData.Instance;

	List<string> m_SoldOutSpecialShop = new List<string>(); // スペシャルショップ -売り切れタグ

	Dictionary<string, List<string>> m_SoldOutEventShop = new Dictionary<string, List<string>>();// イベントショップ -売り切れタグ

	public UserData()
	{
		// Every area starts at default(DateTime), so the dictionary has a key for every defined
		// area before any update.
		foreach( AreaItems area_id in System.Enum.GetValues(typeof(AreaItems)))
		{
			_RestaurantTime[area_id] = default(DateTime);
		}
	}

	public int GetTvCount
	{
		get { return _TvAdsCount; }
	}

	public int GetNeonCount
	{
		get { return _NeonAdsCount; }
		set { _NeonAdsCount = value; }
	}

	public int Heart
	{
		get { return MemEnc.GetInt( _Heart ); }
		set { _Heart = MemEnc.SetInt( value ); }
	}

	public int Coin
	{
		get { return MemEnc.GetInt( _Coin ); }
		set { _Coin = MemEnc.SetInt( value ); }
	}

	public int Gem{
		get { return MemEnc.GetInt( _Gem ); }
		set { _Gem = MemEnc.SetInt( value ); }
	}

	public int Ticket{
		get { return MemEnc.GetInt( _Ticket ); }
		set { _Ticket = MemEnc.SetInt( value ); }
	}

	public int RankingTicket{
		get { return MemEnc.GetInt( _RankTicket ); }
		set { _RankTicket = MemEnc.SetInt( value ); }
	}

	public int Energy{
		get { return MemEnc.GetInt( _Energy ); }
		set { _Energy = MemEnc.SetInt( value ); }
	}

	public int Tiara{
		get { return MemEnc.GetInt( _Tiara ); }
		set { _Tiara = MemEnc.SetInt( value ); }
	}


	public DateTime PowerBallSpinTime {
		get { return _PowerBallSpinTime; }
	}

	public DateTime FreeEnergyTime {
		get { return _FreeEnergyTime; }
	}

	public DateTime EnergyNextChargeTime {
		get { return _EnergyNextChargeTime; }
	}

	public DateTime EnergyChargingTime {
		get { return _EnergyChargingTime; }
		set { _EnergyChargingTime = value; }
	}

	public bool IsFreeTime {
		get {
			// True while the current time has not passed FreeEnergyTime, including when the two
			// are equal.
			if( Extern.GetCurTime() > FreeEnergyTime )
			{
				return false;
			}
			return true;
		}
	}

	public string UserID {
		get { return m_UserID; }
	}

	public void Update( JSONNode json )
	{

		// Nodes are told apart by SimpleJSON class name: JSONData for a value, JSONClass for an
		// object, JSONArray for a list. A node of any other class leaves the field unchanged.
		if( json["limit_product_list"].GetType().Name == "JSONClass" )
		{
			SetSoldOutEventShop( json["limit_product_list"]["event"] );
			SetSoldOutSpecialShop( json["limit_product_list"]["once"] as JSONArray );
		}


		//=========================================================
		// --- 一般
		if( json["coin"].GetType().Name == "JSONData" ) {
			Coin = json["coin"].AsInt;
		}

		if( json["gem"].GetType().Name == "JSONData" ) {
			Gem = json["gem"].AsInt;
		}

		if( json["ticket"].GetType().Name == "JSONData" ) {
			Ticket = json["ticket"].AsInt;
		}

		if( json["participation_ticket"].GetType().Name == "JSONData" )
		{
			RankingTicket = json["participation_ticket"].AsInt;
		}

		if( json["energy"].GetType().Name == "JSONData" ) {
			Energy = json["energy"].AsInt;
		}

		if( json["heart_point"].GetType().Name == "JSONData" ) {
			Heart = json["heart_point"].AsInt;
		}

		if( json["tiara"].GetType().Name == "JSONData" ) {
			Tiara = json["tiara"].AsInt;
		}

		if( json["free_power_ball_time"].GetType().Name == "JSONData" ) {
			_PowerBallSpinTime = DateTime.Parse( json["free_power_ball_time"].Value );
		}

		if( json["energy_free"].GetType().Name == "JSONData" ) {
			_FreeEnergyTime = DateTime.Parse( json["energy_free"].Value );
		}

		if( json["energy_charge_time"].GetType().Name == "JSONData" ) {
			_EnergyChargingTime = DateTime.Parse( json["energy_charge_time"].Value );
		}

		if( json["user_id"].GetType().Name == "JSONData" )
		{
			// Each dash in the ID becomes '0'; for example, "ab-cd" becomes "ab0cd".
			m_UserID = json["user_id"].Value.Replace( '-', '0' );
		}

		// レストラン通貨生成時間
		if( json["restaurant_time"].GetType().Name == "JSONArray" )
		{
			for( int i=0; i < json["restaurant_time"].Count; i++ )
			{
				// Entries whose area_id is not an AreaItems name are skipped; the rest overwrite
				// that area's next time.
				if( !System.Enum.IsDefined( typeof(AreaItems), json["restaurant_time"][i]["area_id"].Value ) ) continue;

				AreaItems area_id = (AreaItems)System.Enum.Parse( typeof(AreaItems), json["restaurant_time"][i]["area_id"].Value );
				DateTime restaurant_time = DateTime.Parse( json["restaurant_time"][i]["next_time"].Value );


				if( _RestaurantTime.ContainsKey( area_id ) )
				{
					_RestaurantTime[area_id] = restaurant_time;
				}
			}
		}

		if( json["tv_ads"].GetType().Name == "JSONClass" )
		{
			_TvAdsCount = json["tv_ads"]["count"].AsInt;
		}

		//=========================================================
		SetEnergy();
	}

	public DateTime GetNextRestaurantTime( AreaItems area_id )
	{
		// Every defined area has a key from the constructor, so only a value outside the enum
		// throws KeyNotFoundException.
		return _RestaurantTime[area_id];
	}

	/// <summary>
	/// Only gem and coin are written, both as strings.
	/// </summary>
	public override string ToString()
	{
		var json = new JSONClass();
		json["gem"] = Gem.ToString();
		json["coin"] = Coin.ToString();
		return json.ToString();
	}

	/// <summary>
	/// The next charge is one charging interval after the last charge time; for example, with a 300
	/// s interval, a charge 100 s ago means the next one is 200 s from now.
	/// </summary>
	public void SetEnergy()
	{
		int maxenergy = JsonParse.Instance.GetSettingValue( SettingType.MaxEnergy );
		int charge = JsonParse.Instance.GetSettingValue( SettingType.EnergyChargingTime );

		// 次回のライフ回復時間
		_EnergyNextChargeTime = _EnergyChargingTime.AddSeconds( charge );
	}

	public void AddEnergy()
	{
		int maxenergy = JsonParse.Instance.GetSettingValue( SettingType.MaxEnergy );
		int charge = JsonParse.Instance.GetSettingValue( SettingType.EnergyChargingTime );
		TimeSpan timeSpan = Extern.GetCurTime() - _EnergyChargingTime;

		// Counts whole intervals elapsed, with one second of slack. For example, 700 s elapsed
		// with a 300 s interval gives (700+1)/300 = 2 points, and the clock moves forward 600 s,
		// so the remaining 100 s count toward the next point.
		int e1 = (int)((timeSpan.TotalSeconds + 1) / charge);
		int e2 = e1 * charge;
		// 体力回復時間
		_EnergyChargingTime = _EnergyChargingTime.AddSeconds( e2 );
		_EnergyNextChargeTime = _EnergyChargingTime.AddSeconds( charge );
		// 体力を反映
		Energy += e1;

		// Energy gained from the clock is capped at the configured maximum.
		if(Energy > maxenergy)
		{
			Energy = maxenergy;
		}
	}

	private void SetSoldOutSpecialShop( JSONArray array )
	{
		for( int i=0; i < array.Count; i++ )
		{
			// Each tag is added once, so repeated updates do not create duplicates.
			if( !m_SoldOutSpecialShop.Contains( array[i] ) )
			{
				m_SoldOutSpecialShop.Add( array[i] );
			}
		}
	}


	/// <summary>
	/// Creates a list for an event key the first time it appears, then appends only tags not
	/// already in it.
	/// </summary>
	private void SetSoldOutEventShop( JSONNode json )
	{
		foreach( string key in json.Keys)
		{
			if( !m_SoldOutEventShop.ContainsKey( key ) )
			{
				m_SoldOutEventShop.Add( key, new List<string>() );
			}

			JSONArray array = json[key] as JSONArray;
			for( int i=0 ; i < array.Count; i++ )
			{
				if( !m_SoldOutEventShop[key].Contains( array[i] ) )
				{
					m_SoldOutEventShop[key].Add( array[i] );
				}
			}
		}
	}

	public bool IsSoldOutSpecialShop( string id )
	{
		if( m_SoldOutSpecialShop.Contains( id ) )
		{
			return true;
		}
		return false;
	}


	public bool IsSoldOutSpecialEvent( string event_id, string id )
	{
		// An empty event ID throws; an unknown event, or a tag not listed for that event, returns
		// false.
		if( event_id.Equals( string.Empty ) )
		{
			throw new Exception();
		}

		if( !m_SoldOutEventShop.ContainsKey( event_id ) )
		{
			return false;
		}

		if( !m_SoldOutEventShop[event_id].Contains( id ) )
		{
			return false;
		}
		return true;
	}

	/*		補償無料広告		*/
	public bool CheckCoolTimeForCompensationAdsTime( CompensationAdsType type )
	{
		AdvertisementInfo info = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForFree freeController = info.GetAdvertisementDataForFree( type );
		AdvertisementDataForDay dayController = info.GetAdvertisementDataForDay( type );
		DateTime resetFree = info.GetResetTimeForFree();

		if( freeController!=null ){

			if( freeController.m_nNowStep < freeController.m_nLimit ){
				return true;
			}
		}
		else if( dayController!=null ){
			if( dayController.m_nNowStep < dayController.m_nLimit ){
				return true;
			}
		}

		return false;
	} /*CheckCoolTimeForCompensationAdsTime()*/

}//UserData
