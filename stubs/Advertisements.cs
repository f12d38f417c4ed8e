// Stands in for Unity Ads (UnityEngine.Advertisements): Initialize makes an ad ready, Show plays it
// at once and reports Finished, or Skipped when the host says the viewer closes it early.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		// Initial values are the reset values: a class first touched after Boot needs no reset.
		public static bool isInitialized;
		public static bool allowPrecache;

		static Advertisement()
		{
			Host.Reset += () => {
				isInitialized = false;
				allowPrecache = false;
			};
		}

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		// Unity Ads refills its ad right after one is shown, so once set up an ad is ready unless the network has none.
		public static bool isReady(string placementId = null)
		{
			return isInitialized && !Host.NoVideosToShow;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = ShowResult.Failed;
			if (isReady(placementId)) {
				result = ShowResult.Finished;
				if (Host.ViewerClosesNextAdEarly) {
					Host.ViewerClosesNextAdEarly = false;
					result = ShowResult.Skipped;
				}
			}
			if (options != null && options.resultCallback != null)
				options.resultCallback(result);
		}
	}
}
