// Stands in for the Unity Ads SDK (UnityEngine.Advertisements), an ad service. A plain stand-in: once
// initialised, an ad is always ready; Show "plays" it for a few seconds of the engine's frame clock on a
// hidden object and then reports Finished to resultCallback. Tests may set Advertisement.TestResult to
// make ads report Skipped or Failed instead.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		internal const float AdLength = 3f;

		static bool s_Initialized;
		static AdPlayer s_Player;

		// For tests only: the result every ad reports from now on (default Finished).
		public static ShowResult TestResult = ShowResult.Finished;

		public static bool isShowing { get { return s_Player != null && s_Player.playing; } }

		public static void Initialize(string gameId, bool testMode)
		{
			s_Initialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return s_Initialized && !isShowing;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (!IsReady(placementId))
			{
				if (callback != null)
					callback(ShowResult.Failed);
				return;
			}
			if (s_Player == null)
			{
				GameObject obj = new GameObject("UnityAds");
				Object.DontDestroyOnLoad(obj);
				s_Player = obj.AddComponent<AdPlayer>();
			}
			s_Player.Play(callback);
		}
	}

	// Counts the ad down on the frame clock, then reports the result.
	internal sealed class AdPlayer : MonoBehaviour
	{
		internal bool playing;
		float remaining;
		Action<ShowResult> callback;

		internal void Play(Action<ShowResult> resultCallback)
		{
			playing = true;
			remaining = Advertisement.AdLength;
			callback = resultCallback;
		}

		void Update()
		{
			if (!playing)
				return;
			remaining -= Time.unscaledDeltaTime;
			if (remaining > 0f)
				return;
			playing = false;
			Action<ShowResult> done = callback;
			callback = null;
			if (done != null)
				done(Advertisement.TestResult);
		}
	}
}
