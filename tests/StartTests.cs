/*
 * Runs whole-game launches through the Game helper and checks which config values end up in
 * PlayerPrefs and which screen opens first. A config path in a fresh temp directory stands for a
 * launch without the server, and keepPrefs lets a second launch reuse what the first one saved.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Area730.Notifications;
using UnityEngine;
using Xunit;

public class StartTests
{
	const string ORDER = "4_leaf_clover_clean\ntraffic_dots_clean\nred_circle_clean";

	// The server's config with values of its own, so what the game keeps can only have come from it.
	static string ServerConfig()
	{
		return Game.Config(c =>
		{
			c["LogoOrder"] = ORDER;
			c["CleanLogoOrder"] = ORDER;
			c["StarCoinReward"] = 777;
		});
	}

	static string[] MenuLogos()
	{
		// Lists the logo of each visible button in the first section, in button order, for
		// comparison with the lines of ORDER.
		return Game.Sections()[0].levelButtons.Where(b => b.gameObject.activeSelf).Select(Game.Logo).ToArray();
	}

	[Fact]
	public void FirstLaunchKeepsTheServerConfigBuildsTheLevelSelectAndPlaysTheFirstLevel()
	{
		Game.Start(config: ServerConfig());
		Game.StepUntil(() => Game.GameShown, "the first level");

		Assert.False(Game.MenuShown);
		Assert.Equal("4_leaf_clover_clean", Play.Level.filenameRoot);
		Assert.Equal(ORDER, PlayerPrefs.GetString("LogoOrder"));
		Assert.Equal(777, PlayerPrefs.GetInt("StarCoinReward"));
		Assert.Equal(ORDER.Split('\n'), MenuLogos());
	}

	[Fact]
	public void SecondLaunchWithoutTheServerStartsFromKeptValuesAndShowsTheMenuOnceStageZeroHasStars()
	{
		Game.Start(config: ServerConfig());
		Game.StepUntil(() => Game.GameShown, "the first level");
		// Two stars on stage zero are what make the next launch open the level select in place of
		// the first level.
		Player.instance.SetStarsEarned(0, 2);

		// With no server values available, the order and reward can come only from the prefs kept
		// from the first launch.
		Game.Start(config: Path.Combine(Game.TempDir("offline"), "parse-config.json"), keepPrefs: true);
		Game.StepUntil(() => Game.MenuShown, "the level select");

		Assert.False(Game.GameShown);
		Assert.Equal(ORDER.Split('\n'), MenuLogos());
		Assert.Equal(2, Game.Sections()[0].levelButtons[0].filledStars.Count(s => s.activeSelf));
		Assert.Equal(777, PlayerPrefs.GetInt("StarCoinReward"));
	}

	[Fact]
	public void FirstLaunchWithoutTheServerPlaysTheFirstLevelWithTheDefaultHintsAndReplays()
	{
		Game.Start(config: Path.Combine(Game.TempDir("offline"), "parse-config.json"));
		Game.StepUntil(() => Game.GameShown, "the first level");

		// Without a config, both hints and owned replays start at 5.
		Assert.Equal(new[] { 5, 5 }, new[] { Play.Hints, Player.instance.ReplaysOwned() });
	}

	[Fact]
	public void AHostRunEndsAsAPlayerLeavingTheAppWithRemindersScheduledAndTheConfigSaved()
	{
		Engine.Reset();
		string prefs = Path.Combine(Game.TempDir("host"), "playerprefs.json");
		PlayerPrefs.filePath = prefs;
		Parse.ParseConfig.filePath = ServerConfig();
		// Calls the host program's non-public static Main with argument "5", using the prefs file
		// and config set just above.
		typeof(Scenes).Assembly.GetType("Host.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "5" } });

		// A scheduled reminder with id 0 shows the run ended as a player leaving the app.
		Assert.Contains(AndroidNotifications.scheduled, n => n.id == 0);
		// Setting the path to null and back before reading makes the reward check go through the
		// prefs file at that path.
		PlayerPrefs.filePath = null;
		PlayerPrefs.filePath = prefs;
		Assert.Equal(777, PlayerPrefs.GetInt("StarCoinReward"));
	}
}
