/*
 * Connects game events to Google Play Games achievements and a leaderboard through Unity's Social
 * API. Start registers handlers with MessageKit, and OnDestroy removes the same ten registrations.
 * Each reporting handler first checks that the build is not for Amazon and that the local user is
 * authenticated, and otherwise does nothing. A successful sign-in, whether automatic at start,
 * from a button, or before opening an achievements or leaderboard screen, goes through
 * GooglePlaySignedIn. That method sets mSignedIn and the auto-login preference that Start reads on
 * the next launch, and OnApplicationPause clears both when the session has been lost.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Parse;

public class LeaderboardsAchievements : MonoBehaviour {

	/// <summary>
	/// Handlers that take an int are registered on the MessageKit&lt;int&gt; channel and the rest
	/// on the plain channel. Each removal in OnDestroy must use the same channel, event and
	/// handler, or the registration stays in place.
	/// </summary>
	void Start() {
		MessageKit<int>.addObserver(Events.OnlineEvent.TrackLogoAchievement, OnTrackLogoAchievement);
		MessageKit<int>.addObserver(Events.OnlineEvent.TrackSectionCompletedAchievement, OnTrackSectionCompletedAchievement);
		MessageKit.addObserver(Events.OnlineEvent.TrackZoomAchievement, OnTrackZoomAchievement);
		MessageKit<int>.addObserver(Events.OnlineEvent.TrackLeaderboardScore, OnTrackLeaderboardScore);
		MessageKit.addObserver((int)Events.ButtonEvents.CoinPressed, OnCoinPressed);
		MessageKit.addObserver((int)Events.ButtonEvents.LoadAchievements, OnLoadAchievements);
		MessageKit.addObserver((int)Events.ButtonEvents.LoadLeaderboards, OnLoadLeaderboards);
		MessageKit.addObserver(Events.OnlineEvent.Track5ColourLogoAchievement, OnTrackLogosColouredAchievement);
		MessageKit.addObserver(Events.OnlineEvent.SignIn, OnSignIn);
        MessageKit.addObserver((int)Events.ButtonEvents.GooglePlayLogin, OnSignIn);

        // Amazon builds still register every handler, but they never activate Play Games or try
        // automatic sign-in here.
        if (!GameConfig.instance.AMAZON_BUILD)
		{
			// Activation comes before any use of Social.localUser, so the later Social calls go to
			// Google Play Games.
			PlayGamesPlatform.Activate();

			// Automatic sign-in runs only when an earlier successful sign-in stored the
			// preference; OnApplicationPause turns it off again.
			if (Player.instance.GetGooglePlayGamesAutoLogin())
			{
				Social.localUser.Authenticate((bool success) =>
				{
					if (success)
					{
						GooglePlaySignedIn();
					}
					// The result is logged either way; a failed attempt leaves mSignedIn false and
					// the preference unchanged.
					Debug.Log("logged in gpg " + success);
				});
			}
		}
	}

	/// <summary>
	/// Unregisters exactly the pairs added in Start, so a destroyed component gets no more
	/// messages.
	/// </summary>
	void OnDestroy() {
		MessageKit<int>.removeObserver(Events.OnlineEvent.TrackLogoAchievement, OnTrackLogoAchievement);
		MessageKit<int>.removeObserver(Events.OnlineEvent.TrackSectionCompletedAchievement, OnTrackSectionCompletedAchievement);
		MessageKit.removeObserver(Events.OnlineEvent.TrackZoomAchievement, OnTrackZoomAchievement);
		MessageKit<int>.removeObserver(Events.OnlineEvent.TrackLeaderboardScore, OnTrackLeaderboardScore);
		MessageKit.removeObserver((int)Events.ButtonEvents.CoinPressed, OnCoinPressed);
		MessageKit.removeObserver((int)Events.ButtonEvents.LoadAchievements, OnLoadAchievements);
		MessageKit.removeObserver((int)Events.ButtonEvents.LoadLeaderboards, OnLoadLeaderboards);
		MessageKit.removeObserver(Events.OnlineEvent.Track5ColourLogoAchievement, OnTrackLogosColouredAchievement);
		MessageKit.removeObserver(Events.OnlineEvent.SignIn, OnSignIn);
        MessageKit.removeObserver((int)Events.ButtonEvents.GooglePlayLogin, OnSignIn);
    }

	void OnTrackLogoAchievement(int logosCompleted)
	{
		if (!GameConfig.instance.AMAZON_BUILD && Social.localUser.authenticated) {			
			// Each target's progress is logosCompleted divided by the target, times 100, and all
			// twenty targets from 10 to 200 are reported on every call. With 25 logos, the 10
			// target gets 250, the 20 target 125 and the 30 target about 83.3. The float divisor
			// keeps 25 / 30 from truncating to 0. Values above 100 are passed on as computed.
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_10", logosCompleted / 10f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_20", logosCompleted / 20f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_30", logosCompleted / 30f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_40", logosCompleted / 40f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_50", logosCompleted / 50f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_60", logosCompleted / 60f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_70", logosCompleted / 70f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_80", logosCompleted / 80f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_90", logosCompleted / 90f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_100", logosCompleted / 100f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_110", logosCompleted / 110f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_120", logosCompleted / 120f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_130", logosCompleted / 130f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_140", logosCompleted / 140f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_150", logosCompleted / 150f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_160", logosCompleted / 160f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_170", logosCompleted / 170f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_180", logosCompleted / 180f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_190", logosCompleted / 190f * 100f, OnProgressCallback);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_200", logosCompleted / 200f * 100f, OnProgressCallback);
		}
	}

	/// <summary>
	/// Each section number from 0 to 19 unlocks its own achievement at full progress. Any other
	/// value matches no case and reports nothing.
	/// </summary>
	void OnTrackSectionCompletedAchievement(int section) {
		if (!GameConfig.instance.AMAZON_BUILD && Social.localUser.authenticated) {
		switch (section)
		{
			case 0:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_0", 100.0, OnProgressCallback);
					break;
			case 1:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_1", 100.0, OnProgressCallback);
					break;
			case 2:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_2", 100.0, OnProgressCallback);
					break;
			case 3:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_3", 100.0, OnProgressCallback);
					break;
			case 4:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_4", 100.0, OnProgressCallback);
					break;
			case 5:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_5", 100.0, OnProgressCallback);
					break;
			case 6:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_6", 100.0, OnProgressCallback);
					break;
			case 7:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_7", 100.0, OnProgressCallback);
					break;
			case 8:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_8", 100.0, OnProgressCallback);
					break;
			case 9:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_9", 100.0, OnProgressCallback);
					break;
			case 10:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_10", 100.0, OnProgressCallback);
					break;
			case 11:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_11", 100.0, OnProgressCallback);
					break;
			case 12:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_12", 100.0, OnProgressCallback);
					break;
			case 13:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_13", 100.0, OnProgressCallback);
					break;
			case 14:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_14", 100.0, OnProgressCallback);
					break;
			case 15:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_15", 100.0, OnProgressCallback);
					break;
			case 16:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_16", 100.0, OnProgressCallback);
					break;
			case 17:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_17", 100.0, OnProgressCallback);
					break;
			case 18:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_18", 100.0, OnProgressCallback);
					break;
			case 19:
					Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_SECTION_19", 100.0, OnProgressCallback);
					break;
			}
		}
	}

	void OnTrackZoomAchievement()
	{
		if (!GameConfig.instance.AMAZON_BUILD && Social.localUser.authenticated) {
			// Reported at 100 in one step, so a single event unlocks it.
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_ZOOM", 100.0, OnProgressCallback);
		}
	}

	void OnTrackLeaderboardScore(int score)
	{
		if (!GameConfig.instance.AMAZON_BUILD && Social.localUser.authenticated) {
			// The same score is sent twice, once through the Play Games instance and once through
			// the Social API, and both results are logged by OnScoreCallback.
			PlayGamesPlatform.Instance.ReportScore (score, "YOUR_LEADERBOARD_ID", OnScoreCallback);
            Social.ReportScore(score, "YOUR_LEADERBOARD_ID", OnScoreCallback);
        }
	}

	/// <summary>
	/// Shared by every achievement report; it only logs the outcome and does not retry.
	/// </summary>
	void OnProgressCallback(bool successful)
	{
		Debug.Log ("play games achievement call successful : " + successful);
	}

	void OnScoreCallback(bool successful)
	{
		Debug.Log ("play games leaderboard call successful : " + successful);
	}

	void OnCoinPressed()
	{
	}

	/// <summary>
	/// When the user is not signed in, this first asks for authentication and opens the
	/// achievements list only on success; a failed or cancelled attempt shows nothing.
	/// </summary>
	void OnLoadAchievements()
	{
		if (!GameConfig.instance.AMAZON_BUILD) 
		{
			if(Social.localUser.authenticated)
			{
				PlayGamesPlatform.Instance.ShowAchievementsUI ();
			}
			else
			{
				Social.localUser.Authenticate ((bool success) =>
				{
					if (success)
					{
						GooglePlaySignedIn();
						Social.ShowAchievementsUI ();
					}
				});
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as OnLoadAchievements: show the leaderboard directly when signed
	/// in, otherwise authenticate first and show it only on success.
	/// </summary>
	void OnLoadLeaderboards()
	{
		if (!GameConfig.instance.AMAZON_BUILD) 
		{
			if(Social.localUser.authenticated)
			{
				PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
			}
			else
			{
				Social.localUser.Authenticate ((bool success) =>
				{
					if (success)
					{
						GooglePlaySignedIn();
						PlayGamesPlatform.Instance.ShowLeaderboardUI ("YOUR_LEADERBOARD_ID");
					}
				});
			}
		}
	}

	void OnTrackLogosColouredAchievement()
	{
		if (!GameConfig.instance.AMAZON_BUILD && Social.localUser.authenticated) {
			// Reported at 100 in one step, so the first event unlocks it.
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_LOGOS_COLOURED", 100.0, OnProgressCallback);
		}
	}

	/// <summary>
	/// Handles both SignIn and the GooglePlayLogin button. It calls Authenticate without checking the Amazon
	/// flag.
	/// </summary>
	void OnSignIn()
	{
		// A successful sign-in here follows the same path as automatic sign-in, so it also saves
		// the auto-login preference.
		Social.localUser.Authenticate((bool success) =>
		{
			if (success)
			{
				GooglePlaySignedIn();
			}
		});
	}

	/// <summary>
	/// Set only by GooglePlaySignedIn and cleared only by OnApplicationPause. It tells a lost
	/// session apart from one that never started.
	/// </summary>
	bool mSignedIn = false;

	/// <summary>
	/// Called for every successful sign-in path. It turns automatic sign-in on for later launches
	/// and posts GooglePlaySignedIn.
	/// </summary>
	void GooglePlaySignedIn()
	{
		mSignedIn = true;

		Player.instance.SetGooglePlayGamesAutoLogin(true);

		// Posted after the preference is stored, so a listener that reads it sees auto-login
		// enabled.
		MessageKit.post(Events.OnlineEvent.GooglePlaySignedIn);
	}

	/// <summary>
	/// On resume (pauseStatus false), a sign-in that was lost while away posts GooglePlaySignedOut and
	/// turns automatic sign-in off, so the next launch does not retry silently.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		// Checking mSignedIn means a player who never signed in gets no sign-out message on
		// resume.
		if (!pauseStatus && mSignedIn && !Social.localUser.authenticated)
		{
			mSignedIn = false;

			MessageKit.post(Events.OnlineEvent.GooglePlaySignedOut);

			Player.instance.SetGooglePlayGamesAutoLogin(false);
		}
	}
}
