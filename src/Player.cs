/*
 * Keeps the player's saved progress and counters in PlayerPrefs under string keys, mirrors several
 * of them in fields, and serves them through a static instance. Awake counts the session and
 * registers message handlers. Start loads coins, install data and replay timers, and the
 * ReceivedGameConfig message later loads hints and replays, since their defaults come from
 * GameConfig. Update logs session analytics once, steps a small state machine for signing in to
 * Parse, and grants timed free replays. The Parse callbacks only set mParseState, so the follow-up
 * Parse calls and message posts run from Update.
 */
using UnityEngine;
using System;
using Parse;

public class Player : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so other scripts can read it from their Start onward; a second Player would
	/// replace the first.
	/// </summary>
	public static Player instance{ get; private set;}

	/// <summary>
	/// 100 is only the starting balance when "PlayerCoins" has never been saved, because Start
	/// reads the saved value with this as the default.
	/// </summary>
	private int mCoins = 100;
	private int mHintsAvailable = 0;
	private int mNumberLevels = 0;
	private int mSessionNumber = 0;
	private DateTime mFirstInstalledDate;
	private int mSessionLogosCompleted = 0;
	private string mInstallVersion;
	private ParseUser mParseUser;
	private int mReplaysUsedThisSession = 0;
	private int mReplaysOwned = 0;
	private DateTime mFreeReplayExpiry;
	private bool mFirstFrame = true;
	private bool mIsUSA = false;
	private bool mIsInEnglishSpeakingCountry = true;
	private bool mWentThroughZoomTutorial = false;
	private bool mGooglePlayGamesAutoLogin = false;
	private string mParseID;
	private string mParsePassword;
	private bool mSeenColouringBookInfoPopUp = false;
	private DateTime mFreeReplayRefreshExpiry;
	/// <summary>
	/// Written both from Update and from Parse task continuations; Update reads it each frame and
	/// moves it on.
	/// </summary>
	private ParseState mParseState = ParseState.Finished;

	void Awake() {
		instance = this;
		MessageKit<int>.addObserver (Events.GameEvents.UpdateMaxLevels, OnUpdateMaxLevels);
		MessageKit.addObserver (Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
		MessageKit.addObserver (Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit<string>.addObserver (Events.IAPEvent.UpdateLocale, OnUpdateLocale);
		MessageKit<string>.addObserver (Events.OnlineEvent.UpdateDeviceToken, OnUpdateDeviceToken);

		mGooglePlayGamesAutoLogin = PlayerPrefsX.GetBool ("googlePlayGamesAutoLogin", false);

		// The first launch reads the default 0 and stores 1, so a session number of 1 marks a
		// fresh install for Start.
		mSessionNumber = PlayerPrefs.GetInt ("SessionNumber", mSessionNumber);
		++mSessionNumber;
		PlayerPrefs.SetInt ("SessionNumber", mSessionNumber);

		mSeenColouringBookInfoPopUp = PlayerPrefsX.GetBool ("SeenColouringBookInfoPopUp", false);
	}

	void Start () {
		// Start posts this value at once so the coin display matches the saved balance without
		// animating.
		mCoins = PlayerPrefs.GetInt ("PlayerCoins", mCoins);

		mInstallVersion = PlayerPrefs.GetString ("InstallVersion", mInstallVersion);
		// Only the first session records the running app version; later sessions keep whatever was
		// stored then.
		if (mSessionNumber == 1) {
			PlayerPrefs.SetString ("InstallVersion", Application.version);
		}
		mInstallVersion = PlayerPrefs.GetString ("InstallVersion", mInstallVersion);
		// An install that was already past its first session when this key was introduced has no
		// value, so it is treated as version "1.0".
		if (string.IsNullOrEmpty (mInstallVersion)) {
			PlayerPrefs.SetString ("InstallVersion", "1.0");
			mInstallVersion = "1.0";
		}
		// On the first run the default is now and is saved back, so that moment stays the install
		// date for every later session.
		string instDate = PlayerPrefs.GetString ("FirstInstalled", System.DateTime.Now.ToString());
		mFirstInstalledDate = System.DateTime.Parse(instDate);
		PlayerPrefs.SetString ("FirstInstalled", instDate);

		MessageKit<int>.post (Events.UIEvents.RefreshCoinAmountInstantly, mCoins);

		// With no saved expiry the default is now, so FreeReplayAvailable finds it already passed
		// and grants the first daily replay.
		string dateExpiry = PlayerPrefs.GetString ("FreeReplayExpiry", System.DateTime.Now.ToString());
		mFreeReplayExpiry = System.DateTime.Parse (dateExpiry);

		string dateRefreshExpiry = PlayerPrefs.GetString ("FreeReplayRefreshTimeLeft", System.DateTime.Now.ToString ());
		mFreeReplayRefreshExpiry = System.DateTime.Parse (dateRefreshExpiry);

		mWentThroughZoomTutorial = PlayerPrefsX.GetBool ("FinishedZoomTutorial", false);

		// Each install signs in with a random secret of its own, kept on the device, so knowing the
		// device identifier is not enough to sign in as this player.
		mParsePassword = PlayerPrefs.GetString ("ParsePassword", Guid.NewGuid ().ToString ("N"));
		PlayerPrefs.SetString ("ParsePassword", mParsePassword);

		PlayerPrefs.Save ();
		mParseID = SystemInfo.deviceUniqueIdentifier;
		Debug.Log ("parse id is " + mParseID);

		// Sign-in only starts when something sets mParseState to LogIn; from Finished the Update
		// switch does nothing.
		mParseState = ParseState.Finished;
	}

	void OnReceivedGameConfig() {
		// Hints default to the GameConfig starting amount, which is why they load here rather than
		// in Start; until then the count is 0.
		mHintsAvailable = PlayerPrefs.GetInt ("HintsAmount", GameConfig.instance.GetHintsGivenAtStart ());
		MessageKit<int>.post (Events.UIEvents.RefreshHintAmount, mHintsAvailable);

		mReplaysOwned = PlayerPrefs.GetInt ("ReplaysOwned", GameConfig.instance.GetReplaysGivenAtStart());
	}

	void Update() {
		// these two parts are here since AnalyticsHandler is Awakened in the second frame, not the first
		if (mFirstFrame) {
			mFirstFrame = false;
			AnalyticsHandler.instance.LogEvent ("General", "Start Session", "Number", mSessionNumber);
			// Adding one makes the install day itself day 1: half a day gives floor(0.5 + 1) = 1,
			// and 2.3 days give 3.
			int daysInstalled 		= Mathf.FloorToInt((float)(System.DateTime.Now - mFirstInstalledDate).TotalDays + 1.0f);
			AnalyticsHandler.instance.LogEvent ("General", "Day", "Number", daysInstalled);
			AnalyticsHandler.instance.LogEvent ("General", "Hint Balance", "Number", GetNumHintsAvailable ());
			AnalyticsHandler.instance.LogEvent ("Player Progress", "Stars Total", "Number", GetTotalStarsEarned ());
		}
			
		// LogIn starts a login and waits in LoggingIn; a failed login moves to SignUp, which waits
		// in SigningUp. Success of either reaches LoggedIn, which posts GetDeviceToken, saves the
		// installation and finishes. A failed sign-up passes through Failed to Finished with no
		// retry.
		switch (mParseState) {
		case ParseState.LogIn:
			LogInToParse ();
			mParseState = ParseState.LoggingIn;
			break;
		case ParseState.SignUp:
			SignUpToParse ();
			mParseState = ParseState.SigningUp;
			break;
		case ParseState.Failed:
			mParseState = ParseState.Finished;
			break;
		case ParseState.LoggedIn:
			MessageKit.post (Events.OnlineEvent.GetDeviceToken);
			ParseInstallation.CurrentInstallation.SaveAsync(); // triggers push token saving
			mParseState = ParseState.Finished;
			break;
		case ParseState.Finished:
			break;
		}

		// When timed refreshes are on, an empty stock past the refresh time is topped up here;
		// AddReplays makes the count non-zero, so this runs once per refresh.
		if (GameConfig.instance.GetFreeReplaysPerRefresh () > 0) {
			if (ReplaysOwned () == 0 && System.DateTime.Now > mFreeReplayRefreshExpiry) {
				AddReplays (GameConfig.instance.GetFreeReplaysPerRefresh ());
			}
		}
	}

	void OnDestroy() {
		MessageKit<int>.removeObserver (Events.GameEvents.UpdateMaxLevels, OnUpdateMaxLevels);
		MessageKit.removeObserver (Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);

		MessageKit.removeObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit<string>.removeObserver (Events.IAPEvent.UpdateLocale, OnUpdateLocale);
		MessageKit<string>.removeObserver (Events.OnlineEvent.UpdateDeviceToken, OnUpdateDeviceToken);
	}

	/// <summary>
	/// The continuation may run off the main thread, so it only records the outcome in mParseState
	/// and the current user for Update to act on.
	/// </summary>
	void LogInToParse() {
		try {
			ParseUser.LogInAsync(mParseID, mParsePassword).ContinueWith(t => {
				if (t.IsFaulted || t.IsCanceled){
					Debug.Log("failed to login " + t.Exception.ToString());
					// Any login failure, including an account that does not exist yet, leads to a
					// sign-up attempt with the same identifier and password.
					mParseState = ParseState.SignUp;
				} else {
					Debug.Log("logged in");
					mParseState = ParseState.LoggedIn;
					mParseUser = ParseUser.CurrentUser;
				}
			});
		} catch(Exception e) {
			Debug.Log (e.ToString ());
		}
	}

	/// <summary>
	/// Creates the account with the same identifier and password the login used, so later sessions
	/// can log in with them.
	/// </summary>
	void SignUpToParse() {
		mParseUser = new ParseUser ();
		mParseUser.Username = mParseID;
		mParseUser.Password = mParsePassword;

		try {
			mParseUser.SignUpAsync ().ContinueWith (t => {
				if (t.IsFaulted || t.IsCanceled) {
					Debug.Log ("failed to signup");
					mParseState = ParseState.Failed;
				} else {
					mParseState = ParseState.LoggedIn;
					Debug.Log ("logged in");
				}
			});
		} catch(Exception) {
			Debug.Log ("failed to login");
		}
	}

	/// <summary>
	/// Ignored until a Parse user exists; otherwise the token is stored on the user and saved
	/// through SaveParseUserData.
	/// </summary>
	void OnUpdateDeviceToken(string token) {
		if (mParseUser != null) {
			mParseUser ["DeviceToken"] = token;
			SaveParseUserData ();
		}
	}

	void OnUpdateLocale(string locale) {
		// Two-letter codes get "D" appended, so "US" becomes "USD" and is matched against the same
		// list as three-letter codes.
		if (locale.Length == 2) {
			locale += "D"; // make sure to convert all locales to three letter codes
		}
		if (locale.CompareTo ("USD") == 0) {
			mIsUSA = true;
		} else {
			mIsUSA = false;
		}
		// An empty locale is counted as English speaking, like the listed codes; any other code
		// clears the flag.
		switch (locale) {
		case "":
		case "AUD":
		case "NZD":
		case "GBP":
		case "CAD":
		case "USD":
		case "ZWD":
		case "TTD":
		case "SGD":
		case "JMD":
		case "EUR":
		case "GYD":
		case "DOP":
		case "BZD":
		case "BBD":
		case "BSD":
		case "UGX":
		case "NGN":
		case "LSL":
		case "KES":
		case "GHS":
			mIsInEnglishSpeakingCountry = true;
			break;
		default:
			mIsInEnglishSpeakingCountry = false;
			break;
		}
	}

	void OnUpdateMaxLevels(int levels) {
		mNumberLevels = levels;
	}

	public int GetNumberLevels() {
		return mNumberLevels;
	}

	public int GetNumHintsAvailable() {
		return mHintsAvailable;
	}

	public void UseHint() {
		AnalyticsHandler.instance.LogEvent ("Player Action", "Use Hint", string.Empty, 0);
		mHintsAvailable--;
		PlayerPrefs.SetInt ("HintsAmount", mHintsAvailable);
		PlayerPrefs.Save ();
		MessageKit<int>.post (Events.UIEvents.RefreshHintAmount, mHintsAvailable);
	}

	public void GiveHints(int amount) {
		mHintsAvailable += amount;
		PlayerPrefs.SetInt ("HintsAmount", mHintsAvailable);
		PlayerPrefs.Save ();
		MessageKit<int>.post (Events.UIEvents.RefreshHintAmount, mHintsAvailable);
	}

	public void SetCurrentLevelIndex(int levelIndex) {
		PlayerPrefs.SetInt ("CurrentLevelIndex", levelIndex);
	}

	public int GetCurrentLevelIndex() {
		return PlayerPrefs.GetInt ("CurrentLevelIndex", 0);
	}

	public bool GetLevelCompleted(int levelIndex) {
		return PlayerPrefsX.GetBool ("LevelCompleted_" + levelIndex.ToString (), false);
	}
		
	public void SetLevelCompleted(int levelIndex) {
		PlayerPrefsX.SetBool ("LevelCompleted_" + levelIndex.ToString (), true);
	}

	public int GetStarsEarned(int levelIndex) {
		return PlayerPrefs.GetInt ("StarsEarned_" + levelIndex.ToString (), 0);
	}
		
	public void SetStarsEarned(int levelIndex, int stars) {
		// Keeps only the best result: a replay earning fewer stars than the stored count leaves it
		// unchanged.
		if (stars > GetStarsEarned (levelIndex)) {
			PlayerPrefs.SetInt ("StarsEarned_" + levelIndex, stars);
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// A section spans STAGES_PER_LEVEL consecutive level indices starting at section times
	/// STAGES_PER_LEVEL, cut off at the known level count. It is complete only when each of those
	/// levels has exactly 3 stars, and an empty range returns true.
	/// </summary>
	public bool GetSectionCompleted(int levelSection) {
		int startLevel = levelSection * LevelManager.STAGES_PER_LEVEL;
		int min = Mathf.Min (startLevel + LevelManager.STAGES_PER_LEVEL, mNumberLevels);
		for (int i = levelSection * LevelManager.STAGES_PER_LEVEL; i < min; i++) {
			if (GetStarsEarned (i) != 3) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns 0 until UpdateMaxLevels sets the level count. LogosColored behaves the same way.
	/// </summary>
	public int GetTotalStarsEarned() {
		int total = 0;
		for (int i = 0; i < mNumberLevels; ++i) {
			total += PlayerPrefs.GetInt ("StarsEarned_" + i, 0);
		}
		return total;
	}

	public int GetCoins() {
		return mCoins;
	}

	public void SetLogoColoured(int stageIndex) {
		PlayerPrefsX.SetBool ("StageColored_" + stageIndex, true);
		PlayerPrefs.Save ();
	}

	public bool GetLogoColoured(int stageIndex) {
		return PlayerPrefsX.GetBool ("StageColored_" + stageIndex);
	}

	/// <summary>
	/// Counts levels 0 to the level count minus one that have their coloured flag set.
	/// </summary>
	public int LogosColored() {
		int colouredCount = 0;
		for (int i = 0; i < GetNumberLevels (); ++i) {
			colouredCount += GetLogoColoured (i) ? 1 : 0;
		}
		return colouredCount;
	}

	public void AddCoins(int amount) {
		mCoins += amount;
		PlayerPrefs.SetInt ("PlayerCoins", mCoins);
		PlayerPrefs.Save ();
		// The leaderboard is sent the new coin total, not the amount added.
		MessageKit<int>.post (Events.OnlineEvent.TrackLeaderboardScore, mCoins);
	}

	public void SetCorrectPaletteIndex(int stageIndex, int paletteIndex) {
		PlayerPrefsX.SetBool ("CorrectPaletteIndex_" + stageIndex + "_" + paletteIndex, true);
		PlayerPrefs.Save ();
	}

	public bool GetPlayerCorrectPaletteIndex(int stageIndex, int paletteIndex) {
		return PlayerPrefsX.GetBool ("CorrectPaletteIndex_" + stageIndex + "_" + paletteIndex, false);
	}

	/// <summary>
	/// Clears the correct flag for palette indices 0 to NUM_PALETTE_COLORS minus one of the stage.
	/// </summary>
	public void ResetCorrectPaletteProgress(int stageIndex) {
		for (int i = 0; i < GameConfig.NUM_PALETTE_COLORS; ++i) {
			PlayerPrefsX.SetBool ("CorrectPaletteIndex_" + stageIndex + "_" + i, false);
		}
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Written without PlayerPrefs.Save; it is flushed by the next Save here, by ManualSave, or by
	/// Unity on quit.
	/// </summary>
	public void SetPaletteProgress(int stageIndex, int sectionIndex, int paletteIndex) {
		PlayerPrefs.SetInt ("PaletteProgress_" + stageIndex + "_" + sectionIndex, paletteIndex);
	}

	public int GetPaletteProgress(int stageIndex, int sectionIndex) {
		string key = "PaletteProgress_" + stageIndex + "_" + sectionIndex;
		// -1 means no progress stored for this stage and section.
		return PlayerPrefs.GetInt (key, -1);
	}

	public void SetCustomColour(int stageIndex, int sectionIndex, Color c) {
		PlayerPrefs.SetString ("CustomColouring_" + stageIndex + "_" + sectionIndex, GameUtils.ColorToHex (c));
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Returns -1 and black when no custom colour is stored, otherwise 0 with the colour parsed
	/// from its saved hex text.
	/// </summary>
	public int GetCustomColor(int stageIndex, int sectionIndex, out Color c) {
		string colHex = PlayerPrefs.GetString ("CustomColouring_" + stageIndex + "_" + sectionIndex, string.Empty);
		if (string.IsNullOrEmpty(colHex)) {
			c = Color.black;
			return -1;
		} else {
			c = GameUtils.HexToColor (colHex);
			return 0;
		}
	}

	public bool UsedFreeReplay(int stageIndex) {
		return PlayerPrefsX.GetBool ("UsedFreeReplay_" + stageIndex.ToString ());
	}

	public void UseFreeReplay(int stageIndex, bool use = true) {
		PlayerPrefsX.SetBool ("UsedFreeReplay_" + stageIndex.ToString (), use);
	}

	public void ManualSave() {
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Writes -1, the value GetPaletteProgress treats as no progress, for section indices 0 to
	/// NUM_PALETTE_COLORS minus one.
	/// </summary>
	public void ResetPaletteProgress(int stageIndex) {
		for (int i = 0; i < GameConfig.NUM_PALETTE_COLORS; ++i) {
			string key = "PaletteProgress_" + stageIndex + "_" + i;
			PlayerPrefs.SetInt (key, -1);
		}
	}

	public int GetSessionNumber() {
		return mSessionNumber;
	}

	public void IncrementLogosCompleted() {
		mSessionLogosCompleted++;
	}

	public int GetLogosCompletedNumber() {
		return mSessionLogosCompleted;
	}

	public void ResetSessionLogosCompleted() {
		mSessionLogosCompleted = 0;
	}

	/// <summary>
	/// Watching a rewarded video restarts the count of logos completed this session.
	/// </summary>
	void OnRewardedVideoShown() {
		ResetSessionLogosCompleted ();
	}

	public bool SeenWatchAdWarningPopUp() {
		return PlayerPrefsX.GetBool("SeenWatchAdWarningPopUp", false);
	}

	public void SetWatchedAdWarningPopUp() {
		PlayerPrefsX.SetBool("SeenWatchAdWarningPopUp", true);
		PlayerPrefs.Save ();
	}

	public bool SeenRateForHint() {
		return PlayerPrefsX.GetBool ("SeenRateForHint", false);
	}

	public void SetRateForHintSeen() {
		PlayerPrefsX.SetBool ("SeenRateForHint", true);
		PlayerPrefs.Save ();
	}

	public string GetInstallVersion() {
		return mInstallVersion;
	}

	/// <summary>
	/// Unlike the analytics day in Update this counts from 0, so the install day gives 0.
	/// </summary>
	public int DaysInstalled() {
		return Mathf.FloorToInt ((float)(System.DateTime.Now - mFirstInstalledDate).TotalDays);
	}

	public void IncrementReplaysUsedThisSession() {
		mReplaysUsedThisSession++;
	}

	public int ReplaysUsedThisSession() {
		return mReplaysUsedThisSession;
	}

	public void AddReplays(int amount) {
		mReplaysOwned += amount;
		PlayerPrefs.SetInt ("ReplaysOwned", mReplaysOwned);
		PlayerPrefs.Save ();
		MessageKit.post (Events.UIEvents.RefreshReplayAmount);
	}

	/// <summary>
	/// Reaching zero starts the refresh timer that Update checks: the expiry is set to now plus the
	/// configured hours and saved.
	/// </summary>
	public void UseReplay() {
		mReplaysOwned--;
		PlayerPrefs.SetInt ("ReplaysOwned", mReplaysOwned);
		PlayerPrefs.Save ();
		MessageKit.post (Events.UIEvents.RefreshReplayAmount);
		if (mReplaysOwned == 0) {
			mFreeReplayRefreshExpiry = System.DateTime.Now.AddHours (GameConfig.instance.GetFreeReplaysPerRefreshTimeHours ());
			PlayerPrefs.SetString ("FreeReplayRefreshTimeLeft", mFreeReplayRefreshExpiry.ToString());
			PlayerPrefs.Save ();
		}
	}

	public int ReplaysOwned() {
		return mReplaysOwned;
	}

	/// <summary>
	/// Daily free replays only apply when timed refreshes are off. A true result also moves the
	/// expiry to next midnight, so the call itself uses up that day's replay and further calls
	/// return false until then.
	/// </summary>
	public bool FreeReplayAvailable() {
		if (GameConfig.instance.GetFreeReplaysPerRefresh () > 0) {
			return false;
		}
		if (System.DateTime.Now > mFreeReplayExpiry) {
			mFreeReplayExpiry = System.DateTime.Today.AddDays(1);
			PlayerPrefs.SetString ("FreeReplayExpiry", mFreeReplayExpiry.ToString());
			PlayerPrefs.Save ();
			return true;
		}
		return false;
	}

	public string FreeReplayRefreshExpiry() {
		// Formats the hours, minutes and seconds parts of the remaining time as two-digit fields.
		System.TimeSpan timeLeft = mFreeReplayRefreshExpiry - System.DateTime.Now;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
	}

	/// <summary>
	/// Negative once the refresh time has passed.
	/// </summary>
	public double GetMillisecondsUntilFreeReplayRefreshExpiry() {
		return (mFreeReplayRefreshExpiry - System.DateTime.Now).TotalMilliseconds;
	}

	public int GetSessionOrLevelDependingOnConfig() {
		if (GameConfig.instance.GetUseLevelsAsSessionCount ()) {
			// Integer division: level index 40 gives 40 / 18 = 2, and adding 1 gives 3.
			return GetCurrentLevelIndex () / LevelManager.STAGES_PER_LEVEL + 1;
		} else {
			return GetSessionNumber ();
		}

	}

	void SaveParseUserData()
	{
		// Only saves when the user has unsaved changes, such as a new device token.
		if (mParseUser != null && mParseUser.IsDirty) {
			// saving username and device token
			mParseUser.SaveAsync().ContinueWith (t => {
				if (t.IsFaulted || t.IsCanceled) {
					Debug.Log ("failed saving");
				} else {
					Debug.Log ("saved");
				}
			});
		}
	}

	public bool IsPlayerInUSA() {
		return mIsUSA;
	}

	public bool ZoomTutorialFinished() {
		return mWentThroughZoomTutorial;
	}

	public void SetTutorialFinished() {
		// Saved to PlayerPrefs without an explicit Save call.
		mWentThroughZoomTutorial = true;
		PlayerPrefsX.SetBool ("FinishedZoomTutorial", mWentThroughZoomTutorial);
	}

	public bool GetGooglePlayGamesAutoLogin() {
		return mGooglePlayGamesAutoLogin;
	}

	public void SetGooglePlayGamesAutoLogin(bool autoLogin) {
		// Does nothing when GameConfig's AMAZON_BUILD flag is set; otherwise it writes and saves
		// only when the value actually changes.
		if (!GameConfig.instance.AMAZON_BUILD) {
			if (autoLogin && !mGooglePlayGamesAutoLogin) {
				mGooglePlayGamesAutoLogin = true;
				PlayerPrefsX.SetBool ("googlePlayGamesAutoLogin", mGooglePlayGamesAutoLogin);
				PlayerPrefs.Save ();
			}

			if (!autoLogin && mGooglePlayGamesAutoLogin) {
				mGooglePlayGamesAutoLogin = false;
				PlayerPrefsX.SetBool ("googlePlayGamesAutoLogin", mGooglePlayGamesAutoLogin);
				PlayerPrefs.Save ();
			}
		}
	}

	public bool IsPlayerInEnglishCountry() {
		return mIsInEnglishSpeakingCountry;
	}

	public bool DidPurchaseItem() {
		return PlayerPrefsX.GetBool ("purchasedItem");
	}

	public void SetPurchasedItem() {
		PlayerPrefsX.SetBool ("purchasedItem", true);
		PlayerPrefs.Save ();
	}

	public bool GetSeenColouringBookInfoPopUp() {
		return mSeenColouringBookInfoPopUp;
	}

	public void SetSeenColourignBookInfoPopUp() {
		mSeenColouringBookInfoPopUp = true;
		PlayerPrefsX.SetBool ("SeenColouringBookInfoPopUp", mSeenColouringBookInfoPopUp);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Steps of the Parse sign-in handled by the switch in Update; LoggingIn and SigningUp are
	/// waiting states left only by the task continuations.
	/// </summary>
	enum ParseState
	{
		LogIn,
		LoggingIn,
		SignUp,
		SigningUp,
		Failed,
		LoggedIn,
		Finished
	}
}
