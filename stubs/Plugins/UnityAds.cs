// Stands in for the Unity Ads 1.x SDK (namespace UnityEngine.Advertisements): no ad network here, so every
// zone is ready once initialized and a shown video (one line on standard output) finishes at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public string gamerSid;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady(string zoneId)
		{
			return isInitialized;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Console.WriteLine("Unity Ads stand-in: video in zone " + zoneId);
			if (options != null && options.resultCallback != null)
				options.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
