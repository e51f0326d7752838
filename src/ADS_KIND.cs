/// <summary>
/// Rewarded ads that are not compensation ads (UnityAdsManager.ShowRewardedAd).
/// </summary>
public enum ADS_KIND
{
	FREE_TICKET,
}
