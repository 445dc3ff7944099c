/*
 * Drives the ad flows end to end through the Game and Play helpers: hint-shop rewarded videos, the
 * hourly and daily video caps, the replay pop-up's video, load retries, and when the banner and
 * interstitials start. Each test launches a player whose saved hints are zeroed, then turns on
 * static failure switches such as MoPub.requestsFail and InterstitialAd.requestsFail, or counts
 * MoPubManager events through handlers it subscribes. A finally block turns the switches off and
 * unsubscribes, because those statics outlive the test and would change the tests that run after
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using Xunit;

public class AdTests
{
	/// <summary>
	/// Hierarchy path of the replay pop-up's watch-video button, given to Play.At and Play.Click in
	/// the replay test.
	/// </summary>
	const string WATCH_REPLAY = "UI/ReplayLogoPopUpUI/Root/Button";

	// A player with no hints plays the stage (3 stars on those before it; a new player plays the first logo), in this session.
	static void Launch(string config, int stage = 2, int session = 1, bool keepPrefs = false, Action saved = null)
	{
		// Each earlier session is a full launch stepped two frames. The loop's update sets
		// keepPrefs after the first pass, so later sessions keep what was saved. Session 1 runs
		// the loop zero times. Example: session 3 launches twice, the first time honouring the
		// caller's keepPrefs and the second keeping prefs, before the Play.Launch below.
		for (int s = 1; s < session; s++, keepPrefs = true)
		{
			Game.Start(config: config, keepPrefs: keepPrefs);
			Game.Step(2);
		}
		Play.Launch(stage, config, keepPrefs, () =>
		{
			// Zeroing HintsAmount in the saved callback, before the splash is built, lets tests
			// count granted hints from 0. The caller's callback runs after it, so it can add its
			// own saved state.
			PlayerPrefs.SetInt("HintsAmount", 0);
			saved?.Invoke();
		});
	}

	// Opens the shop, taps "watch a video" and lets it run; returns the hints granted.
	static int Watch()
	{
		Play.OpenShop();
		// Hints are read after the shop opens and again half a second after the tap, so the
		// difference is only what the video granted.
		int hints = Play.Hints;
		Play.Click(Play.WATCH);
		Game.Seconds(0.5f);
		return Play.Hints - hints;
	}

	// The pop-up's OK spends the granted hint on the logo.
	static void Ok() { Play.Click(Play.OK); Play.Settle(); }

	[Theory]
	[InlineData(false)]
	[InlineData(true)]   // MoPub has no video: the AdMob interstitial serves it
	public void HintShopVideoGrantsTheConfiguredHintsWithAPopUp(bool moPubFails)
	{
		// Counts MoPub rewarded videos shown. With MoPub failing it must stay 0 while 3 hints
		// still arrive, which shows the reward came from the interstitial instead.
		int moPubVideos = 0;
		Action<string> onShown = u => moPubVideos++;
		MoPubManager.onRewardedVideoShownEvent += onShown;
		MoPub.requestsFail = moPubFails;
		try
		{
			Launch(Play.Config(c => c["HintsRewardedForRewardVideo"] = 3));
			Assert.Equal(3, Watch());
			Assert.Equal(moPubFails ? 0 : 1, moPubVideos);
			Assert.True(Play.PopUp.gameObject.activeSelf);
			Assert.Equal(new[] { "Free Hints", "Received 3 Hints!" }, new[] { Play.PopUp.titleText.text, Play.PopUp.messageText.text });
		}
		finally { MoPub.requestsFail = false; MoPubManager.onRewardedVideoShownEvent -= onShown; }
	}

	[Theory]
	[InlineData(false)]   // no network has a video
	[InlineData(true)]    // 1 an hour, watched
	public void WithNoVideoReadyOrTheHourlyCapReachedWatchComesBackAndGrantsNothing(bool capped)
	{
		// With capped false both networks fail, so no video is ready. With capped true both work,
		// so one video can be watched to reach the cap of 1 an hour.
		MoPub.requestsFail = InterstitialAd.requestsFail = !capped;
		try
		{
			Launch(Play.Config(c => c["VideoCapPerHourPerDay"] = "1,6"));
			if (capped)
			{
				Assert.Equal(1, Watch());
				Ok();
			}
			HintStoreUI store = Play.OpenShop();
			// When capped, the button shows minutes:seconds left in the hour, 59:xx right after
			// the watch. With no video it reads Free.
			Assert.Matches(capped ? "^59:[0-5][0-9]$" : "^Free$", store.watchVideoButtonText.text);
			Play.Click(Play.WATCH);
			// The collider is enabled again right after the tap, so the button came back instead
			// of waiting on a video.
			Assert.True(store.watchVideoButtonCollider.enabled);
			Game.Seconds(1f);
			Assert.Equal(0, Play.Hints);
			Assert.False(Play.PopUp.gameObject.activeSelf);
		}
		finally { MoPub.requestsFail = InterstitialAd.requestsFail = false; }
	}

	[Fact]
	public void DayCapStopsVideosWithACountdownToMidnightUntilTheNextDay()
	{
		// The hourly figure is 5 and the daily one 2, in the same order as the "1,6" above, so the
		// third watch of the day grants nothing.
		string config = Play.Config(c => c["VideoCapPerHourPerDay"] = "5,2");
		Launch(config);
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(1, Watch());
			Ok();
		}
		Assert.Equal(0, Watch());
		string[] shown = Game.Find<HintStoreUI>().watchVideoButtonText.text.Split(':');
		// The countdown's minutes are the minutes left until midnight. The lower bound allows one
		// minute for rounding and elapsed time, and the upper bound is a day's 1440 minutes.
		Assert.InRange(int.Parse(shown[0]), (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalMinutes - 1, 24 * 60);

		// The next day: the day's count was kept under yesterday's date.
		Launch(config, keepPrefs: true, saved: () => PlayerPrefs.SetString("VideoDay", DateTime.Today.AddDays(-1).Ticks.ToString()));
		// One hint granted after the relaunch shows that the two watches counted under the old day
		// no longer block.
		Assert.Equal(1, Watch());
	}

	// Third session, the furthest logo not free: a replay needs a video (its first replay shows no replay count).
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ReplayPopUpVideoReplaysTheLogoAndWithoutOneItsButtonComesBack(bool videoReady)
	{
		// videoReady switches both networks together, so with false no network has any video.
		MoPub.requestsFail = InterstitialAd.requestsFail = !videoReady;
		try
		{
			// Tapping section 0 finishes the logo, so the end screen's replay opens the video
			// pop-up instead of replaying.
			Launch(Play.Config(c => c["FurthestLogoFreeReplay"] = false), stage: 0, session: 3);
			Play.Tap(0);
			GameCompleteUI end = Play.WaitForEndScreen();
			Play.Click(Play.REPLAY);
			Game.Seconds(0.5f);
			Assert.True(end.root.activeSelf);
			Assert.True(Play.At(WATCH_REPLAY).activeInHierarchy);
			Play.Click(WATCH_REPLAY);
			Game.Seconds(0.5f);
			// A played video uses one replay and hides the end screen. Without one the end screen
			// stays, and the pop-up's collider is enabled again for another try.
			Assert.Equal(videoReady ? 1 : 0, Player.instance.ReplaysUsedThisSession());
			Assert.Equal(!videoReady, end.root.activeSelf);
			Assert.True(Play.At("UI").GetComponentInChildren<ReplayLogoPopUpUI>(true).buttonCollider.enabled);
		}
		finally { MoPub.requestsFail = InterstitialAd.requestsFail = false; }
	}

	[Fact]
	public void FailedInterstitialLoadIsRequestedAgainAfterTheRetryDelay()
	{
		// The retry is checked by its timing: nothing loads within 4.9 s of the failure, and one
		// load lands by 5.1 s. Failures are switched off as soon as the first one is seen, and
		// failed staying at 1 shows that no other request failed.
		int failed = 0, loaded = 0;
		Action onFailed = () => failed++, onLoaded = () => loaded++;
		MoPubManager.onInterstitialFailedEvent += onFailed;
		MoPubManager.onInterstitialLoadedEvent += onLoaded;
		MoPub.requestsFail = true;
		try
		{
			Game.Start(config: Play.Config());
			Game.StepUntil(() => failed > 0, "the interstitial load to fail");
			MoPub.requestsFail = false;
			Game.Seconds(4.9f);
			Assert.Equal(0, loaded);
			Game.Seconds(0.2f);
			Assert.Equal(new[] { 1, 1 }, new[] { failed, loaded });
		}
		finally
		{
			MoPub.requestsFail = false;
			MoPubManager.onInterstitialFailedEvent -= onFailed;
			MoPubManager.onInterstitialLoadedEvent -= onLoaded;
		}
	}

	[Fact]
	public void VideoThatFailsToPlayGrantsNothingAndIsRequestedAgainAfterTheRetryDelay()
	{
		// Launch runs before the handler is hooked, so loads during start-up are not counted.
		Launch(Play.Config());
		int loaded = 0;
		Action<string> onLoaded = u => loaded++;
		MoPubManager.onRewardedVideoLoadedEvent += onLoaded;
		// The video fails when shown. Failure is turned off after the tap so that the reload after
		// the retry delay succeeds, between 4.9 and 5.1 s as in the interstitial test.
		MoPub.videosFailToPlay = true;
		try
		{
			HintStoreUI store = Play.OpenShop();
			Play.Click(Play.WATCH);
			Assert.True(store.watchVideoButtonCollider.enabled);
			MoPub.videosFailToPlay = false;
			Game.Seconds(4.9f);
			Assert.Equal(0, loaded);
			Game.Seconds(0.2f);
			Assert.Equal(1, loaded);
			Assert.Equal(0, Play.Hints);
			Assert.False(Play.PopUp.gameObject.activeSelf);
		}
		finally { MoPub.videosFailToPlay = false; MoPubManager.onRewardedVideoLoadedEvent -= onLoaded; }
	}

	// Banner from session 2; interstitials from session 2, every second logo of the session.
	[Theory]
	[InlineData(1, false, new[] { 0, 0, 0 })]
	[InlineData(2, true, new[] { 0, 1, 1 })]
	public void BannerAndInterstitialsStartFromTheConfiguredSessionAndLogoCount(int session, bool banner, int[] interstitials)
	{
		int shown = 0;
		Action onShown = () => shown++;
		MoPubManager.onInterstitialShownEvent += onShown;
		try
		{
			// Banner 2 and StaticAds "2,2" set the session and logo counts from the comment above.
			// Stage 0 is played in the chosen session.
			Launch(Play.Config(c => { c["Banner"] = 2; c["StaticAds"] = "2,2"; }), stage: 0, session: session);
			Assert.Equal(banner, MoPub.bannerShown);
			List<int> seen = new List<int>();
			// Each pass plays logo 0, replaying after the first pass, and records the running
			// interstitial count at its end screen. In session 2, {0,1,1} means the second end
			// screen brought one interstitial and the third none more.
			foreach (int unused in interstitials)
			{
				if (seen.Count > 0)
				{
					Play.Click(Play.REPLAY);
					Play.Settle();
				}
				Play.PickAndTap(0, 0);
				Play.WaitForEndScreen();
				seen.Add(shown);
			}
			Assert.Equal(interstitials, seen);
		}
		finally { MoPubManager.onInterstitialShownEvent -= onShown; }
	}
}
