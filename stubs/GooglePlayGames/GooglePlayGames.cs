// Stands in for the Google Play Games plug-in for Unity (GooglePlayGames, Com.Google.Android.Gms): only
// the types that the plug-in fragments under src/GooglePlayGames and src/Com name, with no behaviour.
// TokenClient is internal in the plug-in; here it is public so the game's assembly can see it.
namespace GooglePlayGames
{
	public interface TokenClient { }
}

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration { }
	public enum CommonStatusCodes { }
	public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public abstract class PlatformConfiguration { }
}

// Imported by the fragments with no type used; a namespace exists in a referenced assembly only through
// a type, so an internal one keeps it.
namespace GooglePlayGames.Native.Cwrapper
{
	internal static class NamespaceAnchor { }
}

namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
	public class GoogleApiClient { }
	public abstract class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats { }
	public class Stats_LoadPlayerStatsResultObject { }
}
