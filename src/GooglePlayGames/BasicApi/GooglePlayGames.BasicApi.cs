/*
 * Play Games options and contracts: popup gravity, data source and leaderboard enums, invitation
 * and progress callbacks, and the internal IClientImpl interface.
 */
using System;
using System.Runtime.CompilerServices;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
}
namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Values equal Android's Gravity bit masks, so TOP | CENTER_HORIZONTAL gives 49 even without a
	/// Flags attribute.
	/// </summary>
	public enum Gravity
	{
		TOP = 48,
		BOTTOM = 80,
		LEFT = 3,
		RIGHT = 5,
		CENTER_HORIZONTAL = 1
	}
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}
	/// <summary>
	/// Numbering starts at 1, so the default value 0 matches no named member here or in the next
	/// two enums.
	/// </summary>
	public enum LeaderboardCollection
	{
		Public = 1,
		Social = 2
	}
	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered = 2
	}
	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly = 2,
		AllTime = 3
	}
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
		TokenClient CreateTokenClient(bool reset);
		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
