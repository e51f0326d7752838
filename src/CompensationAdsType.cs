/// <summary>
/// Rewarded ad ids, by the names the static data ("ad_id") and the advertisement info use.
/// None and NONE are the same "no ad" value: both spellings are used by the callers. AD_3001 is the
/// restaurants' income ad (area.json reward.ad_id).
/// </summary>
public enum CompensationAdsType
{
	None = 0,
	NONE = None,
	AD_1001 = 1001,
	AD_1002 = 1002,
	AD_1003 = 1003,
	AD_2001 = 2001,
	AD_2002 = 2002,
	AD_2003 = 2003,
	AD_3001 = 3001,
}
