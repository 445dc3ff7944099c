/*
 * Holds tunable game settings, filling each from a fetched Parse config, else the value last saved
 * to PlayerPrefs, else a built-in default. Awake publishes the instance, Start fires an
 * asynchronous fetch, and Update polls the flag the fetch's callback sets, so values are applied
 * on the main thread. LoadConfigFromParse reads every key through GetConfigInt, GetConfigBool or
 * GetConfigString, which also persist any fetched value, then rebuilds the logo order and posts
 * UpdatedGameConfig. Sessions other than the first get cached values and ReceivedGameConfig on the
 * first Update; the first session gets ReceivedGameConfig only once the fetch succeeds or fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Parse;

public class GameConfig : MonoBehaviour
{
	public static int NUM_PALETTE_COLORS = 5;
	
	public bool AMAZON_BUILD = false;
	
	/// <summary>
	/// Set only by GetConfig's callback and null until the fetch resolves, so until then the config
	/// readers fall back to PlayerPrefs or their defaults.
	/// </summary>
	ParseConfig mConfig;

	private static GameConfig s_Instance;

	// Keys
	public string FLURRY_KEY_ANDROID;
	public string FLURRY_KEY_IOS;
	public string FLURRY_KEY_AMAZON;

	void Awake()
	{
		// Published in Awake so instance is set before this object's Start and Update run.
		s_Instance = this;
		Application.targetFrameRate = 60;
		// make sure we never sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// create levels
		mLevelGates = new List<int>();
	}

	
	bool mInitialized   = false;
	// Volatile, so Update sees mConfig, set before it on the fetch's thread, once it sees the flag.
	volatile bool mReceivedConfig = false;
	bool mRetryGettingConfig = false;
	bool mSavedParseValues = false;
	/// <summary>
	/// Unlike mReceivedConfig, this is set only when the fetch succeeds, not when the callback
	/// falls back to the SDK's current config.
	/// </summary>
	bool mReceivedParseConfig = false;
	float mDelayRetryDuration = 1.0f;

	void Start()
	{

		// The call returns before the fetch completes; the fetched values are applied later from
		// Update.
		GetConfig();
	}

	public bool ReceivedConfig()
	{
		return mReceivedConfig;
	}

	void OnDestroy()
	{
	}
	float mDelayRetry 	= 0.0f;



	void Update()
	{
		// check for parse config if we didn't get one first time
		if (!mReceivedConfig && mRetryGettingConfig)
		{
			// Counts mDelayRetry down before fetching again; clearing mRetryGettingConfig first
			// keeps later frames from starting another fetch while this one is pending.
			if (mDelayRetry > 0.0f)
			{
				// retry after a little while
				mDelayRetry -= Time.deltaTime;
			}
			else
			{
				mRetryGettingConfig = false;
				GetConfig();
			}
		}

		if (!mInitialized)
		{
			mInitialized = true;
		
			// Sessions other than the first apply cached or default values at once and announce
			// the config without waiting for the network; the first session waits for the fetch to
			// resolve.
			if (Player.instance.GetSessionNumber() != 1)
			{
				// in the event that we can't get the parse config, use defaults we have already saved to disk
				LoadConfigFromParse();
			
				// set this all to till we can get the config response back
				MessageKit.post(Events.GameEvents.ReceivedGameConfig);
			}
		}

		if (!mSavedParseValues)
		{
			// Runs once, on the first Update after the callback sets mReceivedConfig. For sessions
			// other than the first this is a second load, overwriting the early cached values with
			// fetched ones.
			if (mReceivedConfig)
			{
				mSavedParseValues = true;
			
				LoadConfigFromParse();

				// A saved value that differs from Application.version is replaced by the running
				// version and written back.
				mGameVersionLastSaved = PlayerPrefs.GetString("GameVersionLastSaved", "1.52");
				if (!mGameVersionLastSaved.Equals(Application.version))
				{
					// reset it
					mGameVersionLastSaved = Application.version;
					PlayerPrefs.SetString("GameVersionLastSaved", mGameVersionLastSaved);
				}

				// always reset the stuff for first session
				if (Player.instance.GetSessionNumber() == 1)
				{
					MessageKit.post(Events.GameEvents.ReceivedGameConfig);
				}
			}
		}
		
	}

	/// <summary>
	/// Every read passes the field's current value as its fallback, so a second call keeps what the
	/// first call loaded when a key is still missing. The logo source and mCleanBuild must be
	/// settled before ProcessLogoOrder, and UpdatedGameConfig is posted last so listeners see
	/// finished values.
	/// </summary>
	void LoadConfigFromParse()
	{
		mBrushSize = GetConfigInt("PaintBrushSizeInPixels", mBrushSize);
		mInstantFillBrushMode = GetConfigBool("InstantFillBrushMode", mInstantFillBrushMode);
		mAllowZoom = GetConfigBool("AllowZoom", mAllowZoom);
		mWeekendPushNotification = GetConfigBool("WeekendPushNotification", mWeekendPushNotification);
		mColouringMode = GetConfigBool("ColouringMode", mColouringMode);
		mColouringModeAmazon = GetConfigBool("ColouringModeAmazon", mColouringModeAmazon);
		mShowColouringModeInMenu = GetConfigBool("ShowColouringModeIconInMenu", mShowColouringModeInMenu);
		
		mPaletteRefreshVideoDurationSeconds = GetConfigInt("PaletteRefreshVideoDurationSeconds", mPaletteRefreshVideoDurationSeconds);

		// IAP
		mIAPHintPack1 = GetConfigInt("IAPHintPack1", mIAPHintPack1);
		mIAPHintPack2 = GetConfigInt("IAPHintPack2", mIAPHintPack2);
		mIAPHintPack3 = GetConfigInt("IAPHintPack3", mIAPHintPack3);
		mIAPHintPack4 = GetConfigInt("IAPHintPack4", mIAPHintPack4);

		mIAPReplayPack1 = GetConfigInt("IAPReplayPack1", mIAPReplayPack1);
		mIAPReplayPack2 = GetConfigInt("IAPReplayPack2", mIAPReplayPack2);
		mIAPReplayPack3 = GetConfigInt("IAPReplayPack3", mIAPReplayPack3);
		mIAPReplayPack4 = GetConfigInt("IAPReplayPack4", mIAPReplayPack4);

		// Built after the pack reads, so the posted dictionary carries fetched or cached sizes,
		// keyed by the same names used as config keys. Add throws on a duplicate key, so each name
		// appears once.
		Dictionary<string, int> iapValues = new Dictionary<string, int>();
		iapValues.Add("IAPHintPack1", mIAPHintPack1);
		iapValues.Add("IAPHintPack2", mIAPHintPack2);
		iapValues.Add("IAPHintPack3", mIAPHintPack3);
		iapValues.Add("IAPHintPack4", mIAPHintPack4);

		iapValues.Add("IAPReplayPack1", mIAPReplayPack1);
		iapValues.Add("IAPReplayPack2", mIAPReplayPack2);
		iapValues.Add("IAPReplayPack3", mIAPReplayPack3);
		iapValues.Add("IAPReplayPack4", mIAPReplayPack4);
		MessageKit<Dictionary<string, int>>.post(Events.IAPEvent.LoadIAPPacksFromParse, iapValues);
		// END IAP

		mLogoToStartZoomTutorial = GetConfigInt("TutorialLogo", mLogoToStartZoomTutorial);
		
		mLogoOrder        = PlayerPrefs.GetString("LogoOrder", String.Empty);
		
		// get config string as well, for this version of the game
		string configLogoOrder = GetConfigString("LogoOrder", String.Empty);
		string cleanConfigLogoOrder = GetConfigString("CleanLogoOrder", String.Empty);
		
		mAllowPaintBrushMode = GetConfigBool("AllowPaintBrushMode", mAllowPaintBrushMode);
		
		// The config's LogoOrder replaces the PlayerPrefs value read above; GetConfigString
		// already falls back to that same PlayerPrefs key when nothing was fetched.
		mLogoOrder        = configLogoOrder;

		// System.Version needs at least major and minor parts. An install version at or below the
		// max keeps the regular list; equal versions compare as 0, so an install matching the max
		// is not clean. Only a newer install switches to CleanLogoOrder.
		Version currVersion = new Version(Player.instance.GetInstallVersion());
		// With no max version fetched or cached, "0.0" leaves every install above it, so the build
		// stays clean as mCleanBuild's default says.
		string sMaxVersion = GetConfigString("AndroidMaxBuildVersionForOfficialList", "0.0");
		Version maxVersion = new Version(sMaxVersion);
		if (currVersion.CompareTo(maxVersion) <= 0)
		{
			// is not "Clean" build
			mCleanBuild = false;
		} else {
			// is Clean build
			mCleanBuild = true;
			mLogoOrder = cleanConfigLogoOrder;
		}
		
		mPerfectScoreReward = GetConfigInt("PerfectScoreReward", mPerfectScoreReward);
		mStarCoinReward = GetConfigInt("StarCoinReward", mStarCoinReward);
		
		mSessionNumberToRequireRewardVideosToReplay = GetConfigInt("SessionNumberToRequireRewardVideosToReplay", mSessionNumberToRequireRewardVideosToReplay);
		mHintsRewardedForRewardVideo = GetConfigInt("HintsRewardedForRewardVideo", mHintsRewardedForRewardVideo);
		mSessionsRequiredToShowBanner = GetConfigInt("Banner", mSessionsRequiredToShowBanner);
		
		// StaticAds holds the session number, then the logo iteration, comma-separated, and
		// int.Parse needs both parts: "3,4" gives 3 and 4. With nothing fetched or cached, the
		// "0,0" default sets both to 0, replacing the 2 and 3 the fields start with.
		mStaticAdString = GetConfigString("StaticAds", mStaticAdString);
		string[] staticAdStrings = mStaticAdString.Split(',');
		mSessionNumberRequiredToShowStaticAd = int.Parse(staticAdStrings[0]);
		mNumLogoIterationToShowStaticAd = int.Parse(staticAdStrings[1]);
	
		// Same two-integer format, session number then replay iteration; the "0,0" default sets
		// the iteration to 0, replacing its initial 1.
		mShowReplayPopUpString = GetConfigString("ShowReplayPopUp", mShowReplayPopUpString);
		string[] replayPopUpStrings = mShowReplayPopUpString.Split(',');
		mSessionNumberRequiredToShowReplayPopUp	= int.Parse(replayPopUpStrings[0]);
		mReplayIterationToShowReplayPopUp = int.Parse(replayPopUpStrings[1]);

		// Credits per refresh, then the refresh period in hours; with the "0,0" default the period
		// becomes 0, not the field's initial 24.
		mFreeReplayCreditsPerHours = GetConfigString("FreeReplayCreditsPerHours", mFreeReplayCreditsPerHours);
		string[] refreshStrings = mFreeReplayCreditsPerHours.Split(','); 
		mFreeReplayCreditsPerRefresh = int.Parse(refreshStrings[0]);
		mFreeReplayCreditsRefreshTimeHours			= int.Parse(refreshStrings[1]);
		
		// video cap
		string videoCapStr = GetConfigString("VideoCapPerHourPerDay", "2,6");
		// Hourly cap, then daily cap; the "2,6" fallback matches the fields' starting values, so a
		// missing key changes nothing.
		string[] videoCapStrings = videoCapStr.Split(',');
		mVideoCapPerHour = int.Parse(videoCapStrings[0]);
		mVideoCapPerDay = int.Parse(videoCapStrings[1]);
		
		// One star total per line, for levels 1, 2 and so on; RemoveEmptyEntries drops blank
		// lines, and every remaining line must parse as an int. The list is cleared first so a
		// second load does not append.
		string levelGates = GetConfigString("LevelGates", String.Empty);
		mLevelGates.Clear();
		string[] splitGates = levelGates.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < splitGates.Length; ++i)
		{
			mLevelGates.Add(int.Parse(splitGates[i]));
		}

		mFirstReplayFreeFirstSession = GetConfigBool("FirstReplayFreeFirstSession", mFirstReplayFreeFirstSession);
		
		string startHints = GetConfigString("StartHintsReplays", "5,5");
		// Hints, then replays granted at start; the "5,5" fallback equals the field defaults.
		string[] startHintsStrings = startHints.Split(',');
		mHintsGivenAtStart = int.Parse(startHintsStrings[0]);
		mReplaysGivenAtStart = int.Parse(startHintsStrings[1]);

		mUseLevelsAsSessionCount = GetConfigBool("UseLevelsAsSessionCount", mUseLevelsAsSessionCount);
		mFirstReplayFreeOnly = GetConfigInt("FirstReplayFreeOnly", mFirstReplayFreeOnly);
		mFirstReplayFreePriorLogos = GetConfigInt("FirstReplayFreePriorLogos", mFirstReplayFreePriorLogos);

		mPushNotificationNonActivityRequiredHours = GetConfigInt("PushNotificationNonActivityRequiredHours", mPushNotificationNonActivityRequiredHours);

		mSendPushForHourlyFreeVideos = GetConfigBool("SendPushForHourlyFreeVideos", mSendPushForHourlyFreeVideos);
		mFreeVideoHourlyRegenTimeMinutes = GetConfigInt("FreeVideoHourlyRegenTimeMinutes", mFreeVideoHourlyRegenTimeMinutes);

		mShowGooglePlayGamesPopUp = GetConfigBool("ShowGooglePlayGamesLoginPopUp", mShowGooglePlayGamesPopUp);
		
		mShowShareButton = GetConfigBool("ShowShareButton", mShowShareButton);
		mRateForHintsReplays = GetConfigInt("RateForHintsReplays", mRateForHintsReplays);
		
		mFurthestLogoFreeReplayEnabled = GetConfigBool("FurthestLogoFreeReplay", mFurthestLogoFreeReplayEnabled);

		ProcessLogoOrder();
		
		MessageKit.post(Events.GameEvents.UpdatedGameConfig);
	}
	
	int mBrushSize = 32;
	public int GetBrushSize()
	{
		return mBrushSize;
	}

	bool mInstantFillBrushMode = true;
	public bool GetInstantFillBrushMode()
	{
		return mInstantFillBrushMode;
	}

	bool mAllowZoom = true;
	public bool GetAllowZoom()
	{
		return mAllowZoom;
	}

	// return the total number of stars needed for a level to unlock
	public int GetLevelGate(int levelIndex)
	{
		// Level 0 needs no stars. Level n reads gate n-1 when the list holds it, else falls back
		// to 40 stars per level: with two gates loaded, level 3 returns (3-1)*40 = 80.
		if (levelIndex == 0) return 0;
		
		if (mLevelGates.Count > levelIndex - 1)
		{            
			return mLevelGates[levelIndex - 1];    // ex. level 2 is the 1, since that's when it gets unlocked
		} else {
			return (levelIndex - 1) * 40;
		}
	}

	string mLogoOrder = string.Empty;

	List<string> mLogoOrderList = new List<string>();
	/// <summary>
	/// Returns the field itself; ProcessLogoOrder assigns a new list on each load, so a reference
	/// taken earlier keeps the old order.
	/// </summary>
	public List<string> GetLogoOrder()
	{
		return mLogoOrderList;
	}

	int mStarCoinReward = 500;
	public int GetStarCoinReward()
	{
		return mStarCoinReward;
	}

	int mPerfectScoreReward = 3000;
	public int GetPerfectScoreReward()
	{
		return mPerfectScoreReward;
	}

	int mSessionNumberToRequireRewardVideosToReplay;
	public int GetSessionsRequiredToRequireRewardVideosToReplay()
	{
		return mSessionNumberToRequireRewardVideosToReplay;
	}
	
	int mHintsRewardedForRewardVideo;
	public int GetHintsGivenForRewardVideo()
	{
		return mHintsRewardedForRewardVideo;
	}
	
	int mSessionsRequiredToShowBanner = 1;
	public int SessionsRequiredToShowBanner()
	{
		return mSessionsRequiredToShowBanner;
	}
	
	string mStaticAdString = "0,0";
	int mSessionNumberRequiredToShowStaticAd = 2;
	int mNumLogoIterationToShowStaticAd = 3;
	
	public int SessionsRequiredToShowStaticAd()
	{
		return mSessionNumberRequiredToShowStaticAd;
	}

	public int LogoIterationNumberToShowStaticAd()
	{
		return mNumLogoIterationToShowStaticAd;
	}

	// default to a clean build (legacy), clean build doesn not store all logos to device
	bool mCleanBuild = true;
	
	public bool IsCleanBuild()
	{
		return mCleanBuild;
	}
	
	bool mWeekendPushNotification = false;
	
	public bool SendWeekendPush()
	{
		return mWeekendPushNotification;
	}

	bool mColouringMode = false;
	bool mColouringModeAmazon = false;
	public bool ColouringModeEnabled()
	{
		// Amazon builds read the separate ColouringModeAmazon key.
		if (AMAZON_BUILD)
		{
			return mColouringModeAmazon;
		}
		return mColouringMode;
	}
	
	bool mShowColouringModeInMenu = true;
	public bool ShowColouringModeIconInMenu()
	{
		return mShowColouringModeInMenu;
	}


	int mPaletteRefreshVideoDurationSeconds = 60;
	public int GetPaletteRefreshVideoDurationSeconds()
	{
		return mPaletteRefreshVideoDurationSeconds;
	}
	
	int mIAPHintPack1		= 5;
	int mIAPHintPack2 		= 20;
	int mIAPHintPack3 		= 40;
	int mIAPHintPack4 		= 100;

	int mIAPReplayPack1		= 5;
	int mIAPReplayPack2 	= 20;
	int mIAPReplayPack3 	= 40;
	int mIAPReplayPack4 	= 100;
	
	
	string mShowReplayPopUpString = "0,0";
	int mSessionNumberRequiredToShowReplayPopUp = 0;
	int mReplayIterationToShowReplayPopUp = 1;

	public int ShowReplayPopUpOnSessionNumber()
	{
		return mSessionNumberRequiredToShowReplayPopUp;
	}

	public int ReplayIterationToShowReplayPopUp()
	{
		return mReplayIterationToShowReplayPopUp;
	}

	bool mAllowPaintBrushMode = false;

	public bool GetAllowPaintBrushMode()
	{
		return mAllowPaintBrushMode;
	}
	
	int mVideoCapPerHour = 2;

	int mVideoCapPerDay = 6;
	
	public int VideoCapPerHour()
	{
		return mVideoCapPerHour;
	}
	public int VideoCapPerDay()
	{
		return mVideoCapPerDay;
	}
	
	
	/// <summary>
	/// Created in Awake; LoadConfigFromParse clears and refills it, and that runs only from Update,
	/// after Awake.
	/// </summary>
	List<int> mLevelGates = null;
	
	bool mFirstReplayFreeFirstSession = false;
	public bool FirstReplayFreeFirstSessionOnly()
	{
		return mFirstReplayFreeFirstSession;
	}
	
	int mHintsGivenAtStart		= 5;
	int mReplaysGivenAtStart	= 5;
	
	public int GetHintsGivenAtStart()
	{
		return mHintsGivenAtStart;
	}

	public int GetReplaysGivenAtStart()
	{
		return mReplaysGivenAtStart;
	}
	
	bool mUseLevelsAsSessionCount = false;
	public bool GetUseLevelsAsSessionCount()
	{
		return mUseLevelsAsSessionCount;
	}

	int mFirstReplayFreeOnly = 5;
	int mFirstReplayFreePriorLogos = 5;
	
	public int GetFirstReplayFreeOnlyLevelOrSession()
	{
		return mFirstReplayFreeOnly;
	}
	
	public int GetFirstReplayFreePriorLogos()
	{
		return mFirstReplayFreePriorLogos;
	}

	int mPushNotificationNonActivityRequiredHours = 8;
	
	public int GetPushNotificationNonActivityRequiredHours()
	{
		return mPushNotificationNonActivityRequiredHours;
	}

	public bool ReceivedParseConfig()
	{
		return mReceivedParseConfig;
	}


	int mLogoToStartZoomTutorial = 5;
	
	public int GetLogoToStartZoomTutorial()
	{
		return mLogoToStartZoomTutorial;
	}
	
	string mGameVersionLastSaved = "1.52";
	
	bool mSendPushForHourlyFreeVideos = false;
	public bool SendPushForHourlyFreeVideos()
	{
		return mSendPushForHourlyFreeVideos;
	}
	
	int mFreeVideoHourlyRegenTimeMinutes = 60;
	public int FreeVideoHourlyRegenTimeMinutes()
	{
		return mFreeVideoHourlyRegenTimeMinutes;
	}

	bool mShowGooglePlayGamesPopUp = true;
	public bool ShowGooglePlayGamesPopUp()
	{
		return mShowGooglePlayGamesPopUp;
	}
	
	bool mShowShareButton = false;
	public bool ShowShareButton()
	{
		return mShowShareButton;
	}
	
	int mRateForHintsReplays = 1;
	public int GetRateForHintsReplays()
	{
		return mRateForHintsReplays;
	}
	
	string mFreeReplayCreditsPerHours = "0,0";
	int mFreeReplayCreditsPerRefresh = 0;
	int mFreeReplayCreditsRefreshTimeHours = 24;
	public int GetFreeReplaysPerRefresh()
	{
		return mFreeReplayCreditsPerRefresh;
	}
	public int GetFreeReplaysPerRefreshTimeHours()
	{
		return mFreeReplayCreditsRefreshTimeHours;
	}
	
	bool mFurthestLogoFreeReplayEnabled = false;
	public bool GetFurthestLogoFreeReplayEnabled()
	{
		return mFurthestLogoFreeReplayEnabled;
	}
	
	/// <summary>
	/// A fetched value wins and is written to PlayerPrefs under the same key, so later runs without
	/// a fetch reuse it. Otherwise the saved value is used, and defaultVal only if nothing was ever
	/// saved. Any exception from TryGetValue is treated as not found.
	/// </summary>
	int GetConfigInt(string ID, int defaultVal)
	{
		int val = 0;
		bool foundconfigVal = false;
		try
		{
			
			foundconfigVal = (mConfig != null) ? mConfig.TryGetValue(ID, out val) : false;
		} catch (Exception) {
		}
		
		
		if (foundconfigVal)
		{
			PlayerPrefs.SetInt(ID, val);
		} else {

			val = PlayerPrefs.GetInt(ID, defaultVal);
		}
		return val;
	}
	
	/// <summary>
	/// Booleans are stored in PlayerPrefs as 1 or 0; any nonzero saved int reads back as true.
	/// </summary>
	bool GetConfigBool(string ID, bool defaultVal)
	{
		bool val = false;
		bool foundconfigVal = false;

		try
		{
			foundconfigVal = (mConfig != null) ? mConfig.TryGetValue(ID, out val) : false;
		} catch (Exception) {
		}
		
		if (foundconfigVal)
		{
			PlayerPrefs.SetInt(ID, val ? 1 : 0);
		} else {
			val = PlayerPrefs.GetInt(ID, (defaultVal ? 1 : 0)) != 0;
		}
		return val;
	}
	
	/// <summary>
	/// Same order as GetConfigInt: fetch, persist, then fall back. An empty fetched string is still
	/// saved and returned.
	/// </summary>
	string GetConfigString(string ID, string defaultVal)
	{
		string val = String.Empty;
		
		bool foundconfigVal = false;
		try
		{
			foundconfigVal = (mConfig != null) ? mConfig.TryGetValue(ID, out val) : false;
		} catch (Exception) {
		}

		if (foundconfigVal)
		{
			PlayerPrefs.SetString(ID, val);
		} else {
			val = PlayerPrefs.GetString(ID, defaultVal);
		}
		return val;
	}
	
	/// <summary>
	/// On failure the callback takes ParseConfig.CurrentConfig and still sets mReceivedConfig, so
	/// Update proceeds with whatever the SDK holds; only success sets mReceivedParseConfig.
	/// </summary>
	public void GetConfig()
	{
		ParseConfig.GetAsync().ContinueWith(t => 
		                             {
			if (t.IsFaulted)
			{
				Debug.Log("error getting config " + t.Exception);
				mConfig = ParseConfig.CurrentConfig;
				mReceivedConfig = true;
			} else {
				Debug.Log("received parse config");
				mConfig = t.Result;
				mReceivedConfig = true;
				mReceivedParseConfig = true;
			}
		});
	}
	
	public static GameConfig instance {
		get {
			return GameConfig.s_Instance;
		}
		private set {
			GameConfig.s_Instance = value;
		}
	}

	/// <summary>
	/// Clean builds take the config list as is. Otherwise, config logos missing from the stored
	/// InstalledLogoOrder list are appended, and installed entries no longer in the config are
	/// overwritten in place with the clean clover logo, so every index is kept. Example: stored [a,
	/// b] with config [b, c] becomes [a, b, c], then [4_leaf_clover_clean, b, c].
	/// </summary>
	void ProcessLogoOrder()
	{
		string[] allLogosFromConfig = mLogoOrder.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
		if (mCleanBuild)
		{
			Debug.Log("is clean build, don't save installed list");
			mLogoOrderList = new List<string>(allLogosFromConfig);
		} else {
			string[]installedLogos = PlayerPrefsX.GetStringArray("InstalledLogoOrder");
			if (installedLogos.Length > 0)
			{
				Debug.Log("checking for new logos");
				List<string> installedLogosList = new List<string>(installedLogos);
				bool saveToDisk = false;
				// check for new logos, and add to our list
				for (int i = 0; i < allLogosFromConfig.Length; ++i)
				{
					if (!installedLogosList.Contains(allLogosFromConfig[i]))
					{
						// Only additions set saveToDisk, so a run that only replaces entries
						// leaves the stored array as it was, while mLogoOrderList still holds the
						// replacements.
						saveToDisk = true;
						installedLogosList.Add(allLogosFromConfig[i]);
					}
				}
				
				// check for logos we don't have in our config, that are still installed, replace with clean logo (this corrects logos that were added then removed, since we would have updated our local installed list to record it as being installed
				for (int i = 0; i < installedLogosList.Count; ++i)
				{
					// no clean logos should be replaced
					if (String.Compare("4_leaf_clover_clean", installedLogosList[i]) == 0) continue;
					// check that they exist in our new config
					bool foundInNewConfig = false;
					for (int j = 0; j < allLogosFromConfig.Length; ++j)
					{
						if (String.Compare(installedLogosList[i], allLogosFromConfig[j]) == 0)
						{
							foundInNewConfig = true;
							break;
						}
					}
					if (!foundInNewConfig)
					{
						Debug.Log("removing logo " + installedLogosList[i]);
						installedLogosList[i] = "4_leaf_clover_clean";	// set to default clean logo, so we don't waste time deleting and re-downloading
					}
				}
				if (saveToDisk) PlayerPrefsX.SetStringArray("InstalledLogoOrder", installedLogosList.ToArray());
				mLogoOrderList = installedLogosList;
			} else {
				// An empty stored array means nothing was recorded yet, so the full config list is
				// saved as the installed order.
				Debug.Log("first time settings installed dirty list");
				List<string> installedLogosList = new List<string>(allLogosFromConfig);
				PlayerPrefsX.SetStringArray("InstalledLogoOrder", installedLogosList.ToArray());
				mLogoOrderList = installedLogosList;
			}
		}
	}
}
