/*
 * Describes one compensation ad: its type, a cooldown in minutes read from the time key, and a
 * RewardStruct built from the moneycode and value keys. The parameterless constructor gives a None
 * entry with zero cooldown and a RewardStruct of -1 and 0.
 */
using System;
using Kernys.Bson;

// <asset name="CompensationAds" directory="Custom/JsonFormat">
// <summary version="1.2">CompensationAdsパラメータ情報を定義する</summary>
// <slot>_package.txt#GameContents</slot>
// <slot>JsonData/Compensation_Ads.txt</slot>
// </asset>

public class CompensationAds
{
	public CompensationAds()
	{
		this.Type			= CompensationAdsType.None;
		this.CoolMins		= 0;
		this.Reward			= new RewardStruct(-1, 0);
	}
	public CompensationAds( CompensationAdsType type, BSONObject bson )
	{
		this.Type			= type;
		this.CoolMins		= bson["time"].int32Value;
		this.Reward			= new RewardStruct(bson["moneycode"].int32Value, bson["value"].int32Value);
	}

	public CompensationAdsType Type { get; private set; }

	public int CoolMins { get; private set; }

	public RewardStruct Reward { get; private set; }
}
