// Stands in for the GameAnalytics SDK for Unity (GameAnalyticsSDK.GameAnalytics), an analytics service.
// A plain stand-in: the component the logo scene looks for and switches on; it records nothing. The SDK's
// enums are already in src/GameAnalyticsSDK.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public class GameAnalytics : MonoBehaviour
	{
	}
}
