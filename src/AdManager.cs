using UnityEngine;
using System;

/// <summary>
/// Rewarded video caps and ad flows. Videos are capped per regen window (VideoCapPerHour within
/// FreeVideoHourlyRegenTimeMinutes of the window's first watch) and per calendar day; the window's
/// expiry and the counts are kept in PlayerPrefs.
/// </summary>
public class AdManager : MonoBehaviour
{
	public static AdManager instance { get; private set; }

	public AdsHandler adsHandler;

	bool mVideoReady = false;
	bool mWaitingOnVideo = false;
	string mPlacement = string.Empty;

	void Awake()
	{
		instance = this;
		GameUtils.Assert(adsHandler, "assert failed");

		MessageKit.addObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit<string>.addObserver(Events.AdEvents.ShowRewardedVideo, OnShowRewardedVideo);
		MessageKit.addObserver(Events.AdEvents.ReturnToGameplay, OnReturnToGameplay);
		MessageKit.addObserver(Events.AdEvents.ShowVideoError, OnShowVideoError);
		MessageKit.addObserver(Events.AdEvents.ShowInterstitial, OnShowInterstitial);
	}

	void OnDestroy()
	{
		MessageKit.removeObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit<string>.removeObserver(Events.AdEvents.ShowRewardedVideo, OnShowRewardedVideo);
		MessageKit.removeObserver(Events.AdEvents.ReturnToGameplay, OnReturnToGameplay);
		MessageKit.removeObserver(Events.AdEvents.ShowVideoError, OnShowVideoError);
		MessageKit.removeObserver(Events.AdEvents.ShowInterstitial, OnShowInterstitial);
	}

	void Update()
	{
		bool ready = adsHandler.IsVideoReady();
		if (ready != mVideoReady)
		{
			mVideoReady = ready;
			MessageKit.post(ready ? Events.AdEvents.RewardVideoReady : Events.AdEvents.RewardVideoNotReady);
		}
	}

	void OnReceivedGameConfig()
	{
		MessageKit.post(Events.AdEvents.RequestRewardVideo);
		MessageKit.post(Events.AdEvents.RequestInterstitial);
		if (Player.instance.GetSessionOrLevelDependingOnConfig() >= GameConfig.instance.SessionsRequiredToShowBanner())
			MessageKit.post(Events.AdEvents.CreateBanner);
	}

	void OnShowRewardedVideo(string placement)
	{
		if (!FreeVideoAvailable() || !adsHandler.IsVideoReady())
		{
			MessageKit.post(Events.AdEvents.NoRewardVideoAvailable);
			return;
		}
		mPlacement = placement;
		mWaitingOnVideo = true;
		MessageKit.post(Events.AdEvents.DisplayRewardVideo);
	}

	void OnReturnToGameplay()
	{
		if (!mWaitingOnVideo)
			return;
		mWaitingOnVideo = false;
		RecordVideoWatch();
		AnalyticsHandler.instance.LogEvent("Ads", "Rewarded Video Shown", mPlacement, 0);
		MessageKit.post(Events.AdEvents.PreRewardPlayerWithItem);
		MessageKit.post(Events.AdEvents.RewardedVideoShown);
	}

	void OnShowVideoError()
	{
		if (!mWaitingOnVideo)
			return;
		mWaitingOnVideo = false;
		MessageKit.post(Events.AdEvents.NoRewardVideoAvailable);
	}

	/// <summary>
	/// Every LogoIterationNumberToShowStaticAd() logos of a session (a rewarded video restarts the
	/// count), from session SessionsRequiredToShowStaticAd() on.
	/// </summary>
	void OnShowInterstitial()
	{
		Player player = Player.instance;
		if (player.GetSessionOrLevelDependingOnConfig() >= GameConfig.instance.SessionsRequiredToShowStaticAd() && player.GetLogosCompletedNumber() >= GameConfig.instance.LogoIterationNumberToShowStaticAd())
		{
			player.ResetSessionLogosCompleted();
			MessageKit.post(Events.AdEvents.DisplayInterstitial);
		}
	}

	DateTime GetTime(string key)
	{
		return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0")));
	}

	void RecordVideoWatch()
	{
		DateTime now = DateTime.Now;
		if (now >= GetTime("VideoHourExpiry"))
		{
			PlayerPrefs.SetString("VideoHourExpiry", now.AddMinutes(GameConfig.instance.FreeVideoHourlyRegenTimeMinutes()).Ticks.ToString());
			PlayerPrefs.SetInt("VideoHourCount", 0);
		}
		PlayerPrefs.SetInt("VideoHourCount", PlayerPrefs.GetInt("VideoHourCount", 0) + 1);
		if (GetTime("VideoDay") != now.Date)
		{
			PlayerPrefs.SetString("VideoDay", now.Date.Ticks.ToString());
			PlayerPrefs.SetInt("VideoDayCount", 0);
		}
		PlayerPrefs.SetInt("VideoDayCount", PlayerPrefs.GetInt("VideoDayCount", 0) + 1);
		PlayerPrefs.Save();
	}

	int VideosThisHour()
	{
		return DateTime.Now < GetTime("VideoHourExpiry") ? PlayerPrefs.GetInt("VideoHourCount", 0) : 0;
	}

	public bool FreeVideoAvailable()
	{
		return !ReachedVideoCapPerDay() && VideosThisHour() < GameConfig.instance.VideoCapPerHour();
	}

	public bool ReachedVideoCapPerDay()
	{
		return GetTime("VideoDay") == DateTime.Today && PlayerPrefs.GetInt("VideoDayCount", 0) >= GameConfig.instance.VideoCapPerDay();
	}

	/// <summary>
	/// Until the current regen window ends; zero or less when it has passed.
	/// </summary>
	public double GetMillisecondsUntilHrVideoWatchExpiry()
	{
		return (GetTime("VideoHourExpiry") - DateTime.Now).TotalMilliseconds;
	}

	/// <summary>
	/// Time until the next free video as "mm:ss" (minutes in total): the end of the regen window, or
	/// midnight once the day's cap is reached; "00:00" while one is free.
	/// </summary>
	public string CountDownToNextFreeVideo()
	{
		TimeSpan left = TimeSpan.Zero;
		if (ReachedVideoCapPerDay())
			left = DateTime.Today.AddDays(1) - DateTime.Now;
		else if (!FreeVideoAvailable())
			left = GetTime("VideoHourExpiry") - DateTime.Now;
		if (left < TimeSpan.Zero)
			left = TimeSpan.Zero;
		return string.Format("{0:D2}:{1:D2}", (int)left.TotalMinutes, left.Seconds);
	}
}
