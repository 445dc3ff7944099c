/*
 * Connects the game's message bus to two ad SDKs. MoPub serves banners, interstitials and rewarded
 * video, and a Google Mobile Ads interstitial serves as a second video source. Requests and
 * display commands arrive as MessageKit messages. SDK callbacks set per-source ready flags, post
 * ReturnToGameplay or ShowVideoError back on the bus, and request replacement ads. Interstitial
 * load failures and rewarded-video play failures arm a timer that Update runs down before one
 * retry. Start must run before any bus message reaches a handler that touches
 * mGoogleInterstitialAd, because that object is created there.
 */
using UnityEngine;

public class MoPubHandler : AdsHandler {
	/// <summary>
	/// Setting a retry flag arms its timer in Update. The flag is cleared as soon as the retry
	/// fires, so each failure callback yields at most one delayed retry.
	/// </summary>
	private bool mRetryLoadingVideo = false;
	private bool mRetryLoadingStatic = false;
	/// <summary>
	/// Seconds since the matching failure. The failure callback resets it to 0, and Update compares
	/// it against TIMEOUT_RETRY_DURATION.
	/// </summary>
	private float mVideoLoadTimeoutElapsed = 0;
	private float mStaticLoadTimeoutElapsed = 0;

	/// <summary>
	/// Set only by onRewardedVideoLoadedEvent and cleared only when OnDisplayRewardVideo shows a
	/// MoPub video.
	/// </summary>
	bool mMopubVideoReady = false;
	/// <summary>
	/// Set by AdmobHandleInterstitialAdLoaded and cleared when OnDisplayRewardVideo shows the
	/// fallback ad.
	/// </summary>
	bool mAdmobVideoReady = false;
	bool mVideoReady = false;
	/// <summary>
	/// Gates the banner analytics event in onAdLoadedEvent. OnCreateBanner and OnDisplayBanner set
	/// it.
	/// </summary>
	bool mBannerEnabled = false;

	/// <summary>
	/// True if either source holds a loaded video, so callers can offer a video even when only the
	/// fallback is loaded.
	/// </summary>
	public override bool IsVideoReady() {
		return mMopubVideoReady || mAdmobVideoReady;
	}

	/// <summary>
	/// Phone or tablet units are chosen on each call: IsPhone picks for interstitials,
	/// IsPhoneBanner for banners. Rewarded video uses the single videoReward unit.
	/// </summary>
	string bannerPhone = "YOUR_MOPUB_BANNER_PHONE_AD_UNIT_ID";
	string bannerTablet = "YOUR_MOPUB_BANNER_TABLET_AD_UNIT_ID";
	string staticPhone = "YOUR_MOPUB_INTERSTITIAL_PHONE_AD_UNIT_ID";
	string staticTablet = "YOUR_MOPUB_INTERSTITIAL_TABLET_AD_UNIT_ID";
	string videoPhone = "YOUR_MOPUB_VIDEO_PHONE_AD_UNIT_ID";
	string videoTablet = "YOUR_MOPUB_VIDEO_TABLET_AD_UNIT_ID";
	string videoReward = "YOUR_MOPUB_REWARDED_VIDEO_AD_UNIT_ID";
	
	string admobVideoUnit = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

	/// <summary>
	/// With 60 frames per second, Update adds about 0.0167 per frame, so the retry fires on the
	/// first frame where elapsed exceeds 5, roughly the 301st frame after the failure.
	/// </summary>
	private float TIMEOUT_RETRY_DURATION = 5f;
	
	void Start () {
		MoPub.reportApplicationOpen();
		MoPub.initializeRewardedVideo();

		// The ad is created here but not loaded. The first load comes from ReceivedGameConfig or
		// from a rewarded-video request.
		mGoogleInterstitialAd = new GoogleMobileAds.Api.InterstitialAd(admobVideoUnit);
		
		mGoogleInterstitialAd.AdFailedToLoad += AdmobHandleInterstitialFailedToLoad;
		// Called when the interstitial ad is closed.
		mGoogleInterstitialAd.AdClosed += AdmobHandleInterstitialAdClosed;
		mGoogleInterstitialAd.AdLoaded += AdmobHandleInterstitialAdLoaded;

		// Bus observers live from Start to OnDestroy, while SDK callbacks live from OnEnable to
		// OnDisable. A disabled handler therefore still answers bus messages but hears no SDK
		// callbacks.
		MessageKit.addObserver(Events.AdEvents.RequestRewardVideo, OnRequestRewardVideo);
		MessageKit.addObserver(Events.AdEvents.RequestInterstitial, OnRequestInterstitial);
		MessageKit.addObserver(Events.AdEvents.DisplayRewardVideo, OnDisplayRewardVideo);
		MessageKit.addObserver(Events.AdEvents.DisplayInterstitial, OnDisplayInterstitial);
		MessageKit.addObserver(Events.AdEvents.CreateBanner, OnCreateBanner);
		MessageKit.addObserver(Events.AdEvents.DisplayBanner, OnDisplayBanner);
		MessageKit.addObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
	}

	void OnDestroy() {
		MessageKit.removeObserver(Events.AdEvents.RequestRewardVideo, OnRequestRewardVideo);
		MessageKit.removeObserver(Events.AdEvents.RequestInterstitial, OnRequestInterstitial);
		MessageKit.removeObserver(Events.AdEvents.DisplayRewardVideo, OnDisplayRewardVideo);
		MessageKit.removeObserver(Events.AdEvents.DisplayInterstitial, OnDisplayInterstitial);
		MessageKit.removeObserver(Events.AdEvents.CreateBanner, OnCreateBanner);
		MessageKit.removeObserver(Events.AdEvents.DisplayBanner, OnDisplayBanner);
		MessageKit.removeObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
	}

	void Update() {
		if (mRetryLoadingVideo) {
			mVideoLoadTimeoutElapsed += Time.deltaTime;
			if (mVideoLoadTimeoutElapsed > TIMEOUT_RETRY_DURATION) {
				mRetryLoadingVideo = false;
				// Calling the handler directly re-requests only the sources whose ready flag is
				// still false.
				OnRequestRewardVideo();
			}
		}
		if (mRetryLoadingStatic) {
			mStaticLoadTimeoutElapsed += Time.deltaTime;
			if (mStaticLoadTimeoutElapsed > TIMEOUT_RETRY_DURATION) {
				mRetryLoadingStatic = false;
				// The interstitial retry is posted on the message bus, so every observer of
				// RequestInterstitial sees it, not just this handler.
				MessageKit.post(Events.AdEvents.RequestInterstitial);
			}
		}
	}

	void LoadAdmobVideo() {
		// Each load builds a fresh AdRequest for the same interstitial object. Config arrival,
		// reward requests, load failure and ad close all call this.
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		mGoogleInterstitialAd.LoadAd(request);
	}
	
	void OnEnable() {
		// MoPubManager events are reached through the type, so these are static events. Removing
		// the handlers in OnDisable stops them from calling into this component while it is
		// disabled.
		MoPubManager.onAdLoadedEvent += onAdLoadedEvent;
		MoPubManager.onAdFailedEvent += onAdFailedEvent;
		MoPubManager.onAdClickedEvent += onAdClickedEvent;
		MoPubManager.onAdExpandedEvent += onAdExpandedEvent;
		MoPubManager.onAdCollapsedEvent += onAdCollapsedEvent;
		
		MoPubManager.onInterstitialLoadedEvent += onInterstitialLoadedEvent;
		MoPubManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
		MoPubManager.onInterstitialShownEvent += onInterstitialShownEvent;
		MoPubManager.onInterstitialClickedEvent += onInterstitialClickedEvent;
		MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissedEvent;
		MoPubManager.onInterstitialExpiredEvent += onInterstitialExpiredEvent;
		
		MoPubManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
		MoPubManager.onRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
		MoPubManager.onRewardedVideoExpiredEvent += onRewardedVideoExpiredEvent;
		
		MoPubManager.onRewardedVideoShownEvent += onRewardedVideoShownEvent;
		MoPubManager.onRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlayEvent;
		MoPubManager.onRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedRewardEvent;
		MoPubManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
	}
	
	void OnDisable() {
		MoPubManager.onAdLoadedEvent -= onAdLoadedEvent;
		MoPubManager.onAdFailedEvent -= onAdFailedEvent;
		MoPubManager.onAdClickedEvent -= onAdClickedEvent;
		MoPubManager.onAdExpandedEvent -= onAdExpandedEvent;
		MoPubManager.onAdCollapsedEvent -= onAdCollapsedEvent;
		
		MoPubManager.onInterstitialLoadedEvent -= onInterstitialLoadedEvent;
		MoPubManager.onInterstitialFailedEvent -= onInterstitialFailedEvent;
		MoPubManager.onInterstitialShownEvent -= onInterstitialShownEvent;
		MoPubManager.onInterstitialClickedEvent -= onInterstitialClickedEvent;
		MoPubManager.onInterstitialDismissedEvent -= onInterstitialDismissedEvent;
		MoPubManager.onInterstitialExpiredEvent -= onInterstitialExpiredEvent;
		
		MoPubManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
		MoPubManager.onRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
		MoPubManager.onRewardedVideoExpiredEvent -= onRewardedVideoExpiredEvent;
		
		MoPubManager.onRewardedVideoShownEvent -= onRewardedVideoShownEvent;
		MoPubManager.onRewardedVideoFailedToPlayEvent -= onRewardedVideoFailedToPlayEvent;
		MoPubManager.onRewardedVideoReceivedRewardEvent -= onRewardedVideoReceivedRewardEvent;
		MoPubManager.onRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	// listen for external events

	void OnReceivedGameConfig() {
		// Game config arrival starts the first fallback load.
		LoadAdmobVideo();
	}

	void OnRequestRewardVideo() {
		// A source that is already ready is skipped, so a loaded ad is not requested again.
		if (!mMopubVideoReady) {
			MoPub.requestRewardedVideo(videoReward);
		}
		if (!mAdmobVideoReady) {
			LoadAdmobVideo();
		}
	}
	void OnRequestInterstitial() {
		MoPub.requestInterstitialAd(IsPhone() ? staticPhone : staticTablet);
	}
	void OnDisplayRewardVideo() {
		// MoPub has priority. The fallback is tried only when MoPub is not ready, and it checks
		// the SDK's IsLoaded rather than mAdmobVideoReady. If neither source has an ad, nothing is
		// shown and no message is posted.
		if (mMopubVideoReady) {
			mMopubVideoReady = false;
			Debug.Log("mopub show rewarded video");
			MoPub.showRewardedVideo(videoReward);
		} else if (mGoogleInterstitialAd.IsLoaded()) {
			mAdmobVideoReady = false;
			Debug.Log("admob show rewarded video");
			mGoogleInterstitialAd.Show();
		}
	}
	void OnDisplayInterstitial() {
		MoPub.showInterstitialAd(IsPhone() ? staticPhone : staticTablet);
	}
	void OnCreateBanner() {
		Debug.Log("show banner");
		// Creates the banner at the bottom centre and shows it at once. OnDisplayBanner only shows
		// the existing banner again.
		MoPub.createBanner(IsPhoneBanner() ? bannerPhone : bannerTablet, MoPubAdPosition.BottomCenter);
		mBannerEnabled = true;
		MoPub.showBanner(true);
	}
	void OnDisplayBanner() {
		mBannerEnabled = true;
		MoPub.showBanner(true);
	}

	
	///////////////////////////////////////////////////////////////////////////
	// listen for MoPub events
	
	void onAdLoadedEvent(float height) { 
		Debug.Log("onAdLoadedEvent. height: " + height);
		// Load callbacks are logged as a shown banner only after the banner has been created or
		// displayed.
		if (mBannerEnabled) {
			AnalyticsHandler.instance.LogEvent("Ads", "Banner Shown", string.Empty, 0);
		}
		
	}
	void onAdFailedEvent() { 
		Debug.Log("onAdFailedEvent" );
	}
	void onAdClickedEvent() { Debug.Log("onAdClickedEvent" ); }
	void onAdExpandedEvent() { Debug.Log("onAdExpandedEvent" ); }
	void onAdCollapsedEvent() { Debug.Log("onAdCollapsedEvent" ); }
	
	
	void onInterstitialLoadedEvent() { Debug.Log("onInterstitialLoadedEvent" ); }
	void onInterstitialFailedEvent() {
		// Arms the interstitial retry. Update posts RequestInterstitial once
		// TIMEOUT_RETRY_DURATION has passed.
		mRetryLoadingStatic = true;
		mStaticLoadTimeoutElapsed = 0;
		Debug.Log("onInterstitialFailedEvent" );
	}
	void onInterstitialShownEvent() { 
		AnalyticsHandler.instance.LogEvent("Ads", "Static Shown", string.Empty, 0);
		Debug.Log("onInterstitialShownEvent" ); 
	}
	void onInterstitialClickedEvent() { Debug.Log("onInterstitialClickedEvent" ); }
	void onInterstitialDismissedEvent() { 
		// After a dismissal or an expiry, the next interstitial is requested immediately, with the
		// same phone or tablet unit.
		MoPub.requestInterstitialAd(IsPhone() ? staticPhone : staticTablet);
		
		Debug.Log("onInterstitialDismissedEvent" );
	}
	void onInterstitialExpiredEvent() { 
		MoPub.requestInterstitialAd(IsPhone() ? staticPhone : staticTablet);
		Debug.Log("onInterstitialExpiredEvent" );
	}

	void onRewardedVideoLoadedEvent(string adUnitId) {
		mMopubVideoReady = true;		
		Debug.Log("onRewardedVideoLoadedEvent: " + adUnitId);
	}
	void onRewardedVideoFailedEvent(string adUnitId) {
		// Load failures and expiries re-request at once, without the Update timer that play
		// failures use.
		MoPub.requestRewardedVideo(videoReward);
		Debug.Log("onRewardedVideoFailedEvent: " + adUnitId);
	}
	void onRewardedVideoExpiredEvent(string adUnitId) {
		MoPub.requestRewardedVideo(videoReward);
		Debug.Log("onRewardedVideoExpiredEvent: " + adUnitId);
	}
	
	void onRewardedVideoShownEvent(string adUnitId) {
		// A new request goes out as soon as a video is shown, so the next video can load while
		// this one plays.
		MoPub.requestRewardedVideo(videoReward);
		Debug.Log("onRewardedVideoShownEvent: " + adUnitId);
	}
	void onRewardedVideoFailedToPlayEvent(string adUnitId) {
		// The ready flag was already cleared in OnDisplayRewardVideo, so the delayed
		// OnRequestRewardVideo asks MoPub for a new video, and asks the fallback as well if it is
		// not ready.
		MessageKit.post(Events.AdEvents.ShowVideoError);
		mRetryLoadingVideo = true;
		mVideoLoadTimeoutElapsed = 0;
		Debug.Log("onRewardedVideoFailedToPlayEvent: " + adUnitId);
	}
	void onRewardedVideoReceivedRewardEvent(MoPubManager.RewardedVideoData rewardedVideoData) {
		Debug.Log("onRewardedVideoReceivedRewardEvent: " + rewardedVideoData );
	}
	void onRewardedVideoClosedEvent(string adUnitId) {
		// Closing hands control back to gameplay before the next video is requested. The fallback
		// close handler does the same.
		MessageKit.post(Events.AdEvents.ReturnToGameplay);
		MoPub.requestRewardedVideo(videoReward);
		Debug.Log("onRewardedVideoClosedEvent: " + adUnitId);
	}
	
	//Admob code
	
	private GoogleMobileAds.Api.InterstitialAd mGoogleInterstitialAd;
	private void AdmobHandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
		// A failed fallback load is retried immediately, not through the Update timer.
		LoadAdmobVideo();
	}
	public void AdmobHandleInterstitialAdLoaded(object sender, System.EventArgs args)
	{
		mAdmobVideoReady = true;
		MonoBehaviour.print("HandleInterstitialLoaded event received.");
	}
	public void AdmobHandleInterstitialAdClosed(object sender, System.EventArgs args)
	{
		MessageKit.post(Events.AdEvents.ReturnToGameplay);
		LoadAdmobVideo();
		MonoBehaviour.print("HandleInterstitialClosed event received");
	}
	
	///////////////////////////////////////////////////////////////////////////
	
	bool IsPhone() {
		// Converts pixels to density-independent units, with 160 dpi as 1. For example, 1080x1920
		// at 480 dpi gives density 3 and 360x640, and the short side 360 is below 768, so the
		// result is phone. 1536x2048 at 320 dpi gives 768x1024, neither side is below its limit,
		// so the result is tablet. If Screen.dpi reports 0, the sizes become infinite and the
		// result is tablet.
		float density = UnityEngine.Screen.dpi/160;
		float width = Screen.width / density;
		float height = Screen.height / density;
		Debug.Log( "isPhone: Density: " + density + ", Width: " + width + ", Height: " + height );
		// A screen is a phone if its short or long side is below the tablet size, so a tablet is
		// a tablet in either orientation.
		return (Mathf.Min(width, height) < 768 || Mathf.Max(width, height) < 1024);
	}

	bool IsPhoneBanner() {
		float density = UnityEngine.Screen.dpi/160;
		float width = Screen.width / density;
		Debug.Log( "isPhoneBanner:  Density: " + density + ", Width: " + width );
		// Only the current width is tested, so the result depends on orientation. A phone at 640
		// dp wide in landscape still gets the phone banner, while a 768 dp portrait tablet gets
		// the tablet banner.
		return (width < 728);
	}

}
