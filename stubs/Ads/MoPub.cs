// Stand-in for the MoPub ads SDK (not the real network): requests load, or fail by a setting; its events arrive at the end of the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static class MoPub
{
	/// <summary>Setting: every request fails (the failed event is raised instead of the loaded one).</summary>
	public static bool requestsFail = false;
	/// <summary>Setting: a loaded video fails to play when shown.</summary>
	public static bool videosFailToPlay = false;
	public static bool bannerShown;

	public static void reportApplicationOpen() { Debug.Log("MoPub: application open"); }
	public static void initializeRewardedVideo() { }
	public static void requestRewardedVideo(string adUnitId) { MoPubManager.Request(adUnitId, true); }
	public static void requestInterstitialAd(string adUnitId) { MoPubManager.Request(adUnitId, false); }
	public static void showRewardedVideo(string adUnitId) { MoPubManager.Show(adUnitId, true); }
	public static void showInterstitialAd(string adUnitId) { MoPubManager.Show(adUnitId, false); }
	public static void createBanner(string adUnitId, MoPubAdPosition position) { MoPubManager.Banner(); }
	public static void showBanner(bool shouldShow) { bannerShown = shouldShow; }
}

public class MoPubManager
{
	public class RewardedVideoData
	{
		public string adUnitId;
		public override string ToString() { return adUnitId; }
	}

#pragma warning disable 67 // the clicked, expanded, collapsed and expired events never happen here
	public static event Action<float> onAdLoadedEvent;
	public static event Action onAdFailedEvent, onAdClickedEvent, onAdExpandedEvent, onAdCollapsedEvent;
	public static event Action onInterstitialLoadedEvent, onInterstitialFailedEvent, onInterstitialShownEvent, onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialExpiredEvent;
	public static event Action<string> onRewardedVideoLoadedEvent, onRewardedVideoFailedEvent, onRewardedVideoExpiredEvent, onRewardedVideoShownEvent, onRewardedVideoFailedToPlayEvent, onRewardedVideoClosedEvent;
	public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
#pragma warning restore 67

	static HashSet<string> sLoaded = new HashSet<string>();

	static MoPubManager()
	{
		Engine.onReset += () => { sLoaded.Clear(); MoPub.bannerShown = false; };
	}

	internal static void Request(string adUnitId, bool video)
	{
		AdDispatch.Later(() =>
		{
			if (MoPub.requestsFail)
			{
				if (video) onRewardedVideoFailedEvent?.Invoke(adUnitId); else onInterstitialFailedEvent?.Invoke();
				return;
			}
			sLoaded.Add(adUnitId);
			if (video) onRewardedVideoLoadedEvent?.Invoke(adUnitId); else onInterstitialLoadedEvent?.Invoke();
		});
	}

	/// <summary>A loaded video shows, rewards and closes; an unloaded one, or any while videosFailToPlay, fails to play. An unloaded interstitial shows nothing.</summary>
	internal static void Show(string adUnitId, bool video)
	{
		AdDispatch.Later(() =>
		{
			if (!sLoaded.Remove(adUnitId) || (video && MoPub.videosFailToPlay))
			{
				if (video) onRewardedVideoFailedToPlayEvent?.Invoke(adUnitId);
				return;
			}
			if (video)
			{
				onRewardedVideoShownEvent?.Invoke(adUnitId);
				onRewardedVideoReceivedRewardEvent?.Invoke(new RewardedVideoData { adUnitId = adUnitId });
				onRewardedVideoClosedEvent?.Invoke(adUnitId);
			}
			else
			{
				onInterstitialShownEvent?.Invoke();
				onInterstitialDismissedEvent?.Invoke();
			}
		});
	}

	internal static void Banner()
	{
		// 50 dp: the height of a phone banner
		AdDispatch.Later(() => { if (MoPub.requestsFail) onAdFailedEvent?.Invoke(); else onAdLoadedEvent?.Invoke(50f); });
	}
}

/// <summary>Delivers the ad networks' callbacks at the end of the next frame, as the real SDKs do asynchronously.</summary>
internal static class AdDispatch
{
	static List<Action> sPending = new List<Action>();

	static AdDispatch()
	{
		Engine.onFrame += Flush;
		Engine.onReset += () => sPending.Clear();
	}

	public static void Later(Action action)
	{
		sPending.Add(action);
	}

	static void Flush()
	{
		List<Action> now = sPending;
		sPending = new List<Action>();
		foreach (Action a in now) a();
	}
}
