/*
 * Player-stats contracts: Stats_LoadPlayerStatsResult adds getPlayerStats to Result, and
 * Stats.loadPlayerStats takes a GoogleApiClient and a bool and returns a PendingResult typed on
 * Stats_LoadPlayerStatsResultObject rather than on the interface.
 */
using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.Native;
using GooglePlayGames;
using GooglePlayGames.Native.Cwrapper;
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
	public interface Stats
	{
		global::Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}
