/*
 * Covers Google Play Games sign-in, achievement and leaderboard reports, reminders scheduled on
 * pause, the debug cheat menu and an Amazon build. Launch lets sign-in succeed unless a test flips
 * PlayGamesPlatform.signInSucceeds, and it starts in the first level. SignInState packs five flags
 * that tests compare with Out and In. Reports are read from the strings in Local.reports, and
 * reminders from AndroidNotifications.scheduled, which pausing fills and resuming empties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Area730.Notifications;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class OnlineTests
{
	// A new player (or, with keepPrefs, the same one again) in the first level.
	static void Launch(bool keepPrefs = false, string config = null, Action saved = null)
	{
		PlayGamesPlatform.signInSucceeds = true;
		Game.Start(config: config, keepPrefs: keepPrefs, saved: saved);
		Game.StepUntil(() => Game.GameShown, "the first level");
	}

	// The one-colour tutorial logo coloured right: the level ends with three stars.
	static void CompleteLevel()
	{
		// An empty PaintedSectionData completes the one-colour tutorial logo, and one step lets
		// the game react.
		MessageKit<PaintedSectionData>.post(Events.GameEvents.PaintedSection, new PaintedSectionData());
		Game.Step();
	}

	// Achievements, leaderboard, sign-in button shown; signed in; automatic sign-in on.
	static bool[] SignInState()
	{
		MainGameUI ui = Game.Find<MainGameUI>();
		return new[] { ui.achievementsButtonRoot.activeSelf, ui.leaderboardsButtonRoot.activeSelf, ui.googlePlayLogin.activeSelf,
			Social.localUser.authenticated, Player.instance.GetGooglePlayGamesAutoLogin() };
	}

	/// <summary>
	/// Out means only the sign-in button shows and nobody is signed in; In is the reverse.
	/// </summary>
	static readonly bool[] Out = { false, false, true, false, false }, In = { true, true, false, true, true };

	[Fact]
	public void SigningInShowsAchievementsAndLeaderboardAndSignsInAutomaticallyOnTheNextLaunch()
	{
		Launch();
		Assert.Equal(Out, SignInState());
		// A failed sign-in leaves every flag as it was.
		PlayGamesPlatform.signInSucceeds = false;
		Game.Click(Game.Find<MainGameUI>().googlePlayLogin);
		Game.Step(2);
		Assert.Equal(Out, SignInState());

		PlayGamesPlatform.signInSucceeds = true;
		Game.Click(Game.Find<MainGameUI>().googlePlayLogin);
		Game.Step(2);
		Assert.Equal(In, SignInState());
		Game.Click(Game.Find<MainGameUI>().achievementsButtonRoot);
		Game.Click(Game.Find<MainGameUI>().leaderboardsButtonRoot);
		// Each button adds one report, and the leaderboard's report carries its id.
		Assert.Equal(new[] { "show achievements", "show leaderboard YOUR_LEADERBOARD_ID" }, Local.reports);

		// With prefs kept, automatic sign-in restores In without a click.
		Launch(keepPrefs: true);
		Game.Step();
		Assert.Equal(In, SignInState());
	}

	[Fact]
	public void LogosSectionsAndCoinsAreReportedAsProgressAndScore()
	{
		// Stages 1-6 done with three stars before: colouring stage 0 completes all seven logos, section 0.
		Launch(saved: () =>
		{
			// Stages 1-6 plus stage 0 make 7 logos: 70% of 10, 35% of 20 and 3.5% of 200.
			for (int i = 1; i < 7; i++)
			{
				PlayerPrefsX.SetBool("LevelCompleted_" + i, true);
				PlayerPrefs.SetInt("StarsEarned_" + i, 3);
			}
		});
		Game.Click(Game.Find<MainGameUI>().googlePlayLogin);
		Game.Step(2);
		CompleteLevel();

		// Three-word reports become a map from "kind id" to the last value reported, so a repeated
		// report keeps only the newest. Values are parsed with the invariant culture, so a
		// comma-decimal locale cannot break them.
		Dictionary<string, double> reported = Local.reports.Select(r => r.Split(' ')).Where(r => r.Length == 3)
			.GroupBy(r => r[0] + " " + r[1]).ToDictionary(g => g.Key, g => double.Parse(g.Last()[2], CultureInfo.InvariantCulture));
		Assert.Equal(70, reported["progress YOUR_ACHIEVEMENT_ID_LOGOS_10"], 3);
		Assert.Equal(35, reported["progress YOUR_ACHIEVEMENT_ID_LOGOS_20"], 3);
		Assert.Equal(3.5, reported["progress YOUR_ACHIEVEMENT_ID_LOGOS_200"], 3);
		Assert.Equal(100, reported["progress YOUR_ACHIEVEMENT_ID_SECTION_0"]);
		Assert.False(reported.ContainsKey("progress YOUR_ACHIEVEMENT_ID_SECTION_1"));
		Assert.Equal(Player.instance.GetCoins(), reported["score YOUR_LEADERBOARD_ID"]);
	}

	[Fact]
	public void ASessionLostWhileAwaySignsOutAndTurnsAutomaticSignInOff()
	{
		Launch();
		Game.Click(Game.Find<MainGameUI>().googlePlayLogin);
		Game.Step(2);
		// A pause and resume while the session holds keeps the player signed in.
		Engine.Pause(true);
		Engine.Pause(false);
		Assert.Equal(In, SignInState());

		Engine.Pause(true);
		// A sign-out during the pause is seen on resume. It turns automatic sign-in off, so the
		// next launch stays out.
		PlayGamesPlatform.Instance.SignOut();
		Engine.Pause(false);
		Assert.Equal(Out, SignInState());
		Launch(keepPrefs: true);
		Game.Step(2);
		Assert.Equal(Out, SignInState());
	}

	[Fact]
	public void AnAmazonBuildNeitherSignsInNorReports()
	{
		Launch(saved: () => PlayerPrefsX.SetBool("googlePlayGamesAutoLogin", true));
		// Main is rebuilt alone after an engine reset, so AMAZON_BUILD is set before Main's first
		// frame. The saved automatic sign-in flag stays on, but no sign-in happens.
		Engine.Reset();
		Scenes.BuildMain();
		Game.Find<GameConfig>().AMAZON_BUILD = true;
		Game.Step();
		Game.StepUntil(() => Game.GameShown, "the first level");
		Assert.Equal(new[] { false, false, false, false, true }, SignInState());

		// A sign-in posted directly does authenticate, yet completing a level still reports
		// nothing.
		MessageKit.post(Events.OnlineEvent.SignIn);
		Game.Step(2);
		Assert.True(Social.localUser.authenticated);
		CompleteLevel();
		Assert.Empty(Local.reports);
	}

	[Theory]
	[InlineData("GoogleLogin", true)]
	[InlineData("Cancel", false)]
	public void TheEndScreenPromptSignsInOnItsLoginButtonAndPlaysTheNextLevelEitherWay(string button, bool signsIn)
	{
		Launch();
		CompleteLevel();
		GameCompleteUI end = Game.Find<GameCompleteUI>();
		Game.StepUntil(() => end.continueButton.activeInHierarchy, "the end screen");
		Game.Click(end.continueButton);
		// The sign-in prompt appears while stage 0 is still loaded. Either of its buttons moves on
		// to stage 1.
		Game.StepUntil(() => end.googleLoginButton.activeInHierarchy && end.cancelButton.activeInHierarchy, "the sign-in prompt");
		Assert.Equal(0, Play.Level.stageIndex);

		Game.Click(button == "GoogleLogin" ? end.googleLoginButton : end.cancelButton);
		Game.StepUntil(() => Play.Level.stageIndex == 1 && Game.GameShown, "the next level");
		Game.Step(2);
		Assert.False(end.root.activeSelf);
		Assert.Equal(signsIn ? In : Out, SignInState());
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheRemindersCalledForAndComingBackCancelsThem()
	{
		Launch(config: Game.Config(c => c["WeekendPushNotification"] = true));
		// On a Friday or Saturday the config's weekend reminder, id 1, is also scheduled.
		bool weekend = DateTime.Now.DayOfWeek == DayOfWeek.Friday || DateTime.Now.DayOfWeek == DayOfWeek.Saturday;
		Func<int[]> ids = () => AndroidNotifications.scheduled.Select(n => n.id).OrderBy(i => i).ToArray();

		// A new player: replays owned, no video watched: the picture (and weekend) reminder only.
		Engine.Pause(true);
		Assert.Equal(weekend ? new[] { 0, 1 } : new[] { 0 }, ids());
		Notification picture = AndroidNotifications.scheduled[0];
		// The picture reminder's text depends on whether its delay lands tomorrow.
		bool tomorrow = DateTime.Now.AddMilliseconds(picture.delay).Date != DateTime.Today;
		Assert.Equal(tomorrow ? "Get a free replay now!" : "Color in " + Play.Level.levelname + " now!", picture.body);
		Engine.Pause(false);
		Assert.Empty(AndroidNotifications.scheduled);

		// A video watched (its hour running) and no replays left.
		bool shown = false;
		MessageKit.addObserver(Events.AdEvents.RewardedVideoShown, () => shown = true);
		// Watching a hint video and spending every replay adds the video reminder, id 2, and the
		// replay reminder, id 3.
		MessageKit<string>.post(Events.AdEvents.ShowRewardedVideo, "Hint");
		Game.StepUntil(() => shown, "the video");
		while (Player.instance.ReplaysOwned() > 0)
			Player.instance.UseReplay();
		Engine.Pause(true);
		Assert.Equal(weekend ? new[] { 0, 1, 2, 3 } : new[] { 0, 2, 3 }, ids());
		Notification video = AndroidNotifications.scheduled.Single(n => n.id == 2), replays = AndroidNotifications.scheduled.Single(n => n.id == 3);
		// Delays are in milliseconds: 3,600,000 is one hour. The lower bounds allow up to 10 s for
		// time already spent.
		Assert.InRange(video.delay, 3590000, 3600000);
		Assert.Equal("Collect 2 Free Replays!", replays.body);
		Assert.InRange(replays.delay, 24 * 3600000 - 10000, 24 * 3600000);
		Engine.Pause(false);
		Assert.Empty(AndroidNotifications.scheduled);
	}

	[Fact]
	public void InADebugBuildMOpensTheCheatMenuAndNumberKeysSetTheTimeScale()
	{
		Launch();
		GameObject menu = Game.Find<LoadCheatMenu>().cheatMenuGameObject;
		Assert.False(menu.activeSelf);
		Game.Key(KeyCode.M);
		// The cheat menu and the time-scale keys act only in a debug build; otherwise the scale
		// stays 1.
		Assert.Equal(Debug.isDebugBuild, menu.activeSelf);
		// Keys 1, 5 and 9 set 0.1, 5 and 25, and ending on key 2 sets the scale back to 1.
		foreach (var (key, scale) in new[] { (KeyCode.Alpha1, 0.1f), (KeyCode.Alpha5, 5f), (KeyCode.Alpha9, 25f), (KeyCode.Alpha2, 1f) })
		{
			Game.Key(key);
			Assert.Equal(Debug.isDebugBuild ? scale : 1f, Time.timeScale);
		}
	}

	[Fact]
	public void UnlockLevelsMarks48StagesDoneAndRefreshesTheMap()
	{
		Launch();
		// Stage 6 starts covered, because a new player is on stage 0.
		LevelButton stage6 = Game.Sections()[0].levelButtons[6];
		Assert.True(stage6.disabledCover.gameObject.activeSelf);
		Game.Key(KeyCode.M);
		Game.Click(Game.Find<LoadCheatMenu>().cheatMenuGameObject.transform.Find("UnlockLevels"));
		Game.Step();

		// Stages 0-47 are completed and 48 is not, with the current index at 48. Stage 6 losing
		// its cover and showing three stars proves the map was refreshed.
		Assert.All(Enumerable.Range(0, 48), i => Assert.True(Player.instance.GetLevelCompleted(i)));
		Assert.False(Player.instance.GetLevelCompleted(48));
		Assert.Equal(48, Player.instance.GetCurrentLevelIndex());
		Assert.False(stage6.disabledCover.gameObject.activeSelf);
		Assert.Equal(3, stage6.filledStars.Count(s => s.activeSelf));
	}
}
