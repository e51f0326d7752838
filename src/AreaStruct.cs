/*
 * Builds read-only area parameters from a BSON node. AreaStructV2 splits the node into its info,
 * open and reward sub-objects. It creates four AreaStructOpen unlock-cost entries and five
 * AreaStructReward auto-sales grades, and takes the name and descriptions from a text table keyed
 * by the area ID's enum name. Grade-dependent values are read from keys formed by appending a
 * number, so the node needs reset1 to reset5 under info, star/gem/cony 1 to 4 under open, and
 * level/normal/advertisement 1 to 5 under reward. Callers pick a sales grade by star count with
 * GetSalesGroup or by number with GetSalesGroupFromGarde.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Kernys.Bson;

// <asset name="GameContents (Area)" directory="Custom/JsonFormat">
// <summary version="2.3">エリアパラメータ情報を定義する</summary>
// <slot>_package.txt#GameContents</slot>
// <slot>./Area.txt</slot>
// </asset>

public class AreaStructOpen
{
	/// <summary>
	/// 現在の条件を構築する。
	/// </summary>
	public AreaStructOpen( BSONObject node, int method )
	{
		// The method number is appended to each key, so method 2 reads star2, gem2 and cony2 from
		// the same node.
		this.RequireStar			= node["star"+method.ToString()].int32Value;
		this.RequireGem				= node["gem"+method.ToString()].int32Value;
		this.RequireCony			= node["cony"+method.ToString()].int32Value;
	}

	/// <summary>
	/// 必要スター数を取得。
	/// </summary>
	public int RequireStar { get; private set; }

	/// <summary>
	/// 必要ジェム数を取得。
	/// </summary>
	public int RequireGem { get; private set; }

	/// <summary>
	/// 必要コニー数を取得。
	/// </summary>
	public int RequireCony { get; private set; }
}

/// <summary>
/// Holds one auto-sales grade. Amounts and the star threshold vary per grade, while both cooldowns
/// and the ad ID come from shared keys and are the same for every grade built from one node.
/// </summary>
public class AreaStructReward
{
	/// <summary>
	/// 自動売り上げの報酬を取得する。
	/// </summary>
	public AreaStructReward( BSONObject node, int grade )
	{
		// Enum.IsDefined with a string matches an exact member name, so an unknown or differently
		// cased ad_id falls back to None instead of making Enum.Parse throw.
		if ( Enum.IsDefined(typeof(CompensationAdsType), node["ad_id"].stringValue) )
		{
			this.AdvertiseID	= (CompensationAdsType)Enum.Parse(typeof(CompensationAdsType), node["ad_id"].stringValue);
		}else{
			this.AdvertiseID	= CompensationAdsType.None;
		}
		this.Grade				= grade;
		// For grade 3 this reads level3, normal3 and advertisement3. The level value is the star
		// count that GetSalesGroup compares against.
		this.RequireStars		= node["level"+this.Grade.ToString()].int32Value;
		this.NormalReward		= node["normal"+this.Grade.ToString()].int32Value;
		this.NormalCooldown		= node["normal_cooldown"].int32Value;
		this.AdvertiseReward	= node["advertisement"+this.Grade.ToString()].int32Value;
		this.AdvertiseCooldown	= node["advertisement_cooldown"].int32Value;
	}

	/// <summary>
	/// 広告IDを取得する。
	/// </summary>
	/// <value>Advertise identifier.</value>
	public CompensationAdsType AdvertiseID { get; private set; }

	/// <summary>
	/// レベルを取得する。
	/// </summary>
	public int Grade { get; private set; }

	/// <summary>
	/// 必要スター数を取得する。
	/// </summary>
	public int RequireStars { get; private set; }

	/// <summary>
	/// 通常報酬を取得する。
	/// </summary>
	public int NormalReward { get; private set; }

	/// <summary>
	/// 通常クールダウンを取得する。
	/// </summary>
	public int NormalCooldown { get; private set; }

	/// <summary>
	/// 広告報酬を取得する。
	/// </summary>
	public int AdvertiseReward { get; private set; }

	/// <summary>
	/// 広告クールダウンを取得する。
	/// </summary>
	public int AdvertiseCooldown { get; private set; }
}

/// <summary>
/// Area definition combining basic stage info, master-mode reset prices, unlock requirements,
/// auto-sales grades and localized text.
/// </summary>
public class AreaStructV2
{
	public AreaStructV2( AreaItems area, BSONObject node, Dictionary<string,Dictionary<string,string>> text )
	{
		this.ID					= area;
		// The node must contain info, open and reward objects; the reads below index into them
		// directly.
		var info				= node["info"] as Kernys.Bson.BSONObject;
		var open				= node["open"] as Kernys.Bson.BSONObject;
		var reward				= node["reward"] as Kernys.Bson.BSONObject;

		//// 基本情報
		this.NormalStage		= info["normal_stage"].int32Value;
		this.MasterStage		= info["master_stage"].int32Value;
		this.TimeBonus			= info["time_bonus"].int32Value;
		// Both tip values are stored as strings holding percentages and become fractions here,
		// e.g. "15" becomes 0.15.
		this.TipBonus			= float.Parse(info["tip_bonus"].stringValue) / 100f;
		this.TipAble			= float.Parse(info["tip_enable"].stringValue) / 100f;

		//// リセット料金
		this.MasterModeReset	= null;
		// Keys 1 to 5 match reset1 to reset5; ResetPrice shifts its argument by one to index into
		// this map.
		this.MasterModeReset	= new Dictionary<int, int>();
		this.MasterModeReset.Add( 1, info["reset1"].int32Value );
		this.MasterModeReset.Add( 2, info["reset2"].int32Value );
		this.MasterModeReset.Add( 3, info["reset3"].int32Value );
		this.MasterModeReset.Add( 4, info["reset4"].int32Value );
		this.MasterModeReset.Add( 5, info["reset5"].int32Value );

		//// 解放条件
		this.RequirePreviousArea	= null;
		this.RequirePreviousArea	= new List<AreaItems>();
		// Each entry must be an AreaItems member name, because Enum.Parse throws on any other
		// string and aborts the constructor.
		var require				= open["require_area"] as Kernys.Bson.BSONArray;
		for ( int i=0 ; i<require.Count ; ++i )
		{
			AreaItems areaType = (AreaItems)Enum.Parse(typeof(AreaItems), open["require_area"][i].stringValue);
			this.RequirePreviousArea.Add(areaType);
		}
		this.AreaOpenPrice		= null;
		this.AreaOpenPrice		= new Dictionary<int, AreaStructOpen>();
		// Index 0 to 3 holds open methods 1 to 4, so Open1 reads index 0, which was built from
		// star1, gem1 and cony1.
		this.AreaOpenPrice.Add( 0, new AreaStructOpen(open, 1) );
		this.AreaOpenPrice.Add( 1, new AreaStructOpen(open, 2) );
		this.AreaOpenPrice.Add( 2, new AreaStructOpen(open, 3) );
		this.AreaOpenPrice.Add( 3, new AreaStructOpen(open, 4) );

		//// 解放報酬
		if ( Enum.IsDefined(typeof(CompensationAdsType), reward["ad_id"].stringValue) ) {
			this.AdvertiseID	= (CompensationAdsType)Enum.Parse(typeof(CompensationAdsType), reward["ad_id"].stringValue);
		} else {
			this.AdvertiseID	= CompensationAdsType.None;
		}
		this.AreaLevelReward	= null;
		this.AreaLevelReward	= new Dictionary<int, AreaStructReward>();
		// Dictionary keys equal the grade numbers 1 to 5, which is what the AutoSales properties
		// and GetSalesGroupFromGarde rely on.
		this.AreaLevelReward.Add( 1, new AreaStructReward(reward, 1) );
		this.AreaLevelReward.Add( 2, new AreaStructReward(reward, 2) );
		this.AreaLevelReward.Add( 3, new AreaStructReward(reward, 3) );
		this.AreaLevelReward.Add( 4, new AreaStructReward(reward, 4) );
		this.AreaLevelReward.Add( 5, new AreaStructReward(reward, 5) );

		//// 名称
		if ( text.ContainsKey(this.ID.ToString()) ) {
			this.Name				= text[this.ID.ToString()]["name"];
			this.Description1		= text[this.ID.ToString()]["description1"];
			this.Description2		= text[this.ID.ToString()]["description2"];
		} else {
			this.Name				= string.Empty;
			this.Description1		= string.Empty;
			this.Description2		= string.Empty;
		}
	}

	public AreaItems ID { get; private set; }
	/// <summary>
	/// Reset prices keyed 1 to 5; private, so callers go through ResetPrice.
	/// </summary>
	private Dictionary<int, int> MasterModeReset { get; set; }

	#region "Basic info"

	public int NormalStage { get; private set; }

	public int MasterStage { get; private set; }

	public int TimeBonus { get; private set; }

	public float TipBonus { get; private set; }

	public float TipAble { get; private set; }

	#endregion

	#region "Reset info"

	/// <summary>
	/// 回数分のリセット料金を返却する。
	/// </summary>
	public int ResetPrice( int count )
	{
		// A zero-based count becomes a one-based key: count 0 returns reset1 and count 4 returns
		// reset5. Any count whose key is missing, such as 7 (key 8) or -1 (key 0), returns reset5.
		// Only counts below -1 return 0.
		count++;
		if ( count < 0 ) { return 0; }
		if ( MasterModeReset.ContainsKey(count) ) {
			return MasterModeReset[count];
		}
		return MasterModeReset[5];
	}

	#endregion

	#region "Dependence info"

	public List<AreaItems> RequirePreviousArea { get; private set; }

	/// <summary>
	/// 解放に必要なスター数を求めます。
	/// </summary>
	public Dictionary<int, AreaStructOpen> AreaOpenPrice { get; private set; }

	/// <summary>
	/// These read AreaOpenPrice by zero-based index, unlike the AutoSales properties, which read
	/// AreaLevelReward by one-based grade.
	/// </summary>
	public AreaStructOpen Open1 { get { return this.AreaOpenPrice[0]; } }

	public AreaStructOpen Open2 { get { return this.AreaOpenPrice[1]; } }

	public AreaStructOpen Open3 { get { return this.AreaOpenPrice[2]; } }

	public AreaStructOpen Open4 { get { return this.AreaOpenPrice[3]; } }

	#endregion

	#region "Reward info"

	/// <summary>
	/// 報酬のタイプを定義
	/// </summary>
	public CompensationAdsType AdvertiseID { get; private set; }

	/// <summary>
	/// 自動売り上げの報酬
	/// </summary>
	public Dictionary<int, AreaStructReward> AreaLevelReward { get; private set; }

	/// <summary>
	/// 自動売り上げの取得
	/// </summary>
	public AreaStructReward AutoSales1 { get { return AreaLevelReward[1]; } }

	/// <summary>
	/// 自動売り上げの取得
	/// </summary>
	public AreaStructReward AutoSales2 { get { return AreaLevelReward[2]; } }

	/// <summary>
	/// 自動売り上げの取得
	/// </summary>
	public AreaStructReward AutoSales3 { get { return AreaLevelReward[3]; } }

	/// <summary>
	/// 自動売り上げの取得
	/// </summary>
	public AreaStructReward AutoSales4 { get { return AreaLevelReward[4]; } }

	/// <summary>
	/// 自動売り上げの取得
	/// </summary>
	public AreaStructReward AutoSales5 { get { return AreaLevelReward[5]; } }

	/// <summary>
	/// Checks grades from 5 down to 1 and returns the highest grade whose RequireStars the star
	/// count reaches. For example, with thresholds 5, 10, 20, 40 and 80, a count of 25 returns
	/// grade 3. A count below grade 1's threshold returns null.
	/// </summary>
	public AreaStructReward GetSalesGroup( int star )
	{
		if ( star >= AutoSales5.RequireStars ) {
			return AutoSales5;
		} else if ( star >= AutoSales4.RequireStars ) {
			return AutoSales4;
		} else if ( star >= AutoSales3.RequireStars ) {
			return AutoSales3;
		} else if ( star >= AutoSales2.RequireStars ) {
			return AutoSales2;
		} else if ( star >= AutoSales1.RequireStars ) {
			return AutoSales1;
		}
		return null;
	}

	/// <summary>
	/// Returns the grade with exactly this number, or null for anything outside 1 to 5.
	/// </summary>
	public AreaStructReward GetSalesGroupFromGarde( int grade )
	{
		switch ( grade ) {
		case 1:
			return AutoSales1;
		case 2:
			return AutoSales2;
		case 3:
			return AutoSales3;
		case 4:
			return AutoSales4;
		case 5:
			return AutoSales5;
		}
		return null;
	}

	#endregion

	/// <summary>
	/// 名前を取得
	/// </summary>
	public string Name { get; private set; }
	public string Description1 { get; private set; }
	public string Description2 { get; private set; }
}
