// Stands in for the Chartboost SDK (ChartboostSDK): cacheX makes an interstitial, rewarded video
// or More Apps page available, showX uses it up and raises the SDK's events at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseMoreApps;

		// what is cached, as "kind@location"; empty is the reset state
		static readonly HashSet<string> cached = new HashSet<string>();

		static Chartboost()
		{
			Host.Reset += () => {
				cached.Clear();
				didCompleteRewardedVideo = null;
				didDismissRewardedVideo = null;
				didCloseMoreApps = null;
			};
		}

		static string Key(string kind, CBLocation location)
		{
			return kind + "@" + location;
		}

		static bool Use(string kind, CBLocation location)
		{
			return Has(kind, location) && cached.Remove(Key(kind, location));
		}

		// the network may have nothing to show: no video (nor interstitial), or no More Apps page
		static bool Has(string kind, CBLocation location)
		{
			return !(kind == "moreapps" ? Host.NoMoreAppsToShow : Host.NoVideosToShow) && cached.Contains(Key(kind, location));
		}

		public static void cacheInterstitial(CBLocation location) { cached.Add(Key("interstitial", location)); }
		public static bool hasInterstitial(CBLocation location) { return Has("interstitial", location); }

		public static void showInterstitial(CBLocation location)
		{
			Use("interstitial", location);
		}

		public static void cacheRewardedVideo(CBLocation location) { cached.Add(Key("rewardedvideo", location)); }
		public static bool hasRewardedVideo(CBLocation location) { return Has("rewardedvideo", location); }

		// The handlers unsubscribe themselves while being called: each event is read once, when raised.
		public static void showRewardedVideo(CBLocation location)
		{
			if (!Use("rewardedvideo", location))
				return;
			bool closedEarly = Host.ViewerClosesNextAdEarly;
			Host.ViewerClosesNextAdEarly = false;
			if (!closedEarly) {
				Action<CBLocation, int> complete = didCompleteRewardedVideo;
				if (complete != null)
					complete(location, 100);
			}
			Action<CBLocation> dismiss = didDismissRewardedVideo;
			if (dismiss != null)
				dismiss(location);
		}

		public static void cacheMoreApps(CBLocation location) { cached.Add(Key("moreapps", location)); }
		public static bool hasMoreApps(CBLocation location) { return Has("moreapps", location); }

		// The page opens and the viewer closes it at once.
		public static void showMoreApps(CBLocation location)
		{
			if (!Use("moreapps", location))
				return;
			Action<CBLocation> close = didCloseMoreApps;
			if (close != null)
				close(location);
		}
	}
}
