/*
 * Tests the level select's sections, star gates and banners with 40 logos. The logos come from
 * copied resources in which 33 extra logos reuse one shipped logo's art and get rows in
 * leveldata.csv. The server order also lists a logo the level data lacks, and the tests expect it
 * dropped, so stage i shows Logos[i]. Each test launches at a current level with given stars, then
 * checks banners and buttons through BannerShows and ButtonsShow. ButtonsShow reads
 * LevelManager.STAGES_PER_LEVEL buttons per section.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSelectTests
{
	// 40 logos in three sections (18, 18, 4): the shipped seven, then 33 copies of shipped art.
	static readonly string[] Logos = new[] { "4_leaf_clover_clean", "red_circle_clean", "blue_square_clean", "twin_triangles_clean",
		"traffic_dots_clean", "striped_flag_clean", "rainbow_blocks_clean" }.Concat(Enumerable.Range(1, 33).Select(i => "extra_" + i + "_clean")).ToArray();
	/// <summary>
	/// Built once and shared by every test. The config below and the CSV rows both come from Logos,
	/// so their names agree.
	/// </summary>
	static readonly string sResources = MakeResources();
	// The server lists a logo the level data lacks; gates: 6 stars open section 2, 12 open section 3.
	static readonly string sConfig = Game.Config(c =>
	{
		List<string> order = Logos.ToList();
		// The unknown name is inserted third in both orders. ButtonsShow still expects Logos[2] at
		// stage 2, so the game must skip it.
		order.Insert(2, "retired_logo_clean");
		c["LogoOrder"] = string.Join("\n", order);
		c["CleanLogoOrder"] = string.Join("\n", order);
		c["LevelGates"] = "6\n12";
	});

	static string MakeResources()
	{
		string dir = Game.CopyResources();
		string csv = Path.Combine(dir, "leveldata.csv");
		string text = File.ReadAllText(csv).TrimEnd();
		foreach (string logo in Logos.Skip(7))
		{
			foreach (string kind in new[] { "Completed", "Outline", "Thumbnail_Completed", "Thumbnail_Outline" })
				File.Copy(Path.Combine(dir, "Logos", kind, "red_circle_clean.png"), Path.Combine(dir, "Logos", kind, logo + ".png"));
			// Each extra row gives the name twice and a quoted two-colour palette. TrimEnd
			// beforehand keeps a blank line from coming before the new rows.
			text += "\n" + logo + "," + logo + ",\"e53935,fdd835\"";
		}
		File.WriteAllText(csv, text + "\n");
		return dir;
	}

	static LevelSection[] Launch(int currentLevel, params int[] stars) { return Game.Menu(sConfig, currentLevel, stars, sResources); }

	static LevelSeperator Banner(LevelSection section) { return section.GetComponentInChildren<LevelSeperator>(true); }

	static void BannerShows(LevelSection section, bool locked, string level, string stars, string left)
	{
		LevelSeperator banner = Banner(section);
		Assert.Equal(locked, banner.lockedRoot.activeSelf);
		Assert.Equal(new[] { level, stars, left }, new[] { banner.levelText.text, banner.subHeaderText.text, banner.subSubHeaderText.text });
		// Every collider in a locked section is disabled, and every one in an open section is
		// enabled.
		Assert.All(section.GetComponentsInChildren<BoxCollider2D>(true), c => Assert.Equal(!locked, c.enabled));
	}

	// Per button: shown, its logo, available (no cover: up to the current level, in an open section),
	// filled stars; per path: complete into stages up to the current level, else not.
	static void ButtonsShow(LevelSection section, int firstStage, int currentLevel, bool locked, params int[] stars)
	{
		for (int i = 0; i < LevelManager.STAGES_PER_LEVEL; i++)
		{
			LevelButton button = section.levelButtons[i];
			int stage = firstStage + i;
			Assert.Equal(stage < Logos.Length, button.gameObject.activeSelf);
			if (!button.gameObject.activeSelf)
				continue;
			Assert.Equal(Logos[stage], Game.Logo(button));
			Assert.Equal(locked || stage > currentLevel, button.disabledCover.gameObject.activeSelf);
			Assert.Equal(stage < stars.Length ? stars[stage] : 0, button.filledStars.Count(s => s.activeSelf));
			if (i > 0)
				Assert.Equal(new[] { stage <= currentLevel, stage > currentLevel },
					new[] { section.levelPaths[i - 1].pathComplete.activeSelf, section.levelPaths[i - 1].pathNotComplete.activeSelf });
		}
	}

	[Fact]
	public void BelowAGateTheNextSectionIsLockedAndNoneIsBuiltPastIt()
	{
		// Stars 3 and 2 make 5, one short of the 6-star gate, so section 2 is locked and section 3
		// is not built. Section 1's gate is 0, hence -5 left.
		LevelSection[] sections = Launch(20, 3, 2);

		Assert.Equal(2, sections.Length);
		BannerShows(sections[0], false, "Level 1", "5 / 0", "-5 STARS LEFT TO UNLOCK LEVEL 1");
		ButtonsShow(sections[0], 0, 20, false, 3, 2);
		BannerShows(sections[1], true, "Level 2", "5 / 6", "1 STARS LEFT TO UNLOCK LEVEL 2");
		ButtonsShow(sections[1], 18, 20, true);
	}

	[Fact]
	public void AtTheGatesLaterSectionsUnlockAndTheLastShowsOnlyTheLogosLeft()
	{
		// 12 stars meet both gates, so all three sections open. The third holds 40 - 36 = 4 logos,
		// so only its first three paths show, joining them.
		LevelSection[] sections = Launch(4, 3, 3, 3, 3);

		Assert.Equal(3, sections.Length);
		BannerShows(sections[1], false, "Level 2", "12 / 6", "-6 STARS LEFT TO UNLOCK LEVEL 2");
		BannerShows(sections[2], false, "Level 3", "12 / 12", "0 STARS LEFT TO UNLOCK LEVEL 3");
		ButtonsShow(sections[0], 0, 4, false, 3, 3, 3, 3);
		ButtonsShow(sections[1], 18, 4, false);
		ButtonsShow(sections[2], 36, 4, false);
		Assert.Equal(new[] { true, true, true, false }, sections[2].levelPaths.Take(4).Select(p => p.gameObject.activeSelf));
	}

	[Fact]
	public void StarsCrossingAGateUnlockTheSectionOnceTheMenuShows()
	{
		// The player has 5 stars. Saving 1 star on stage 2 makes 6, crossing the first gate.
		LevelSection[] sections = Launch(2, 3, 2);
		int unlocks = 0;
		MessageKit.addObserver(Events.UIEvents.JustUnlockedLevelSection, () => unlocks++);
		Game.Click(sections[0].levelButtons[2]);
		Game.StepUntil(() => Game.GameShown, "the level");

		// the level's end: stars saved, level select refreshed while the game still shows
		Player.instance.SetStarsEarned(2, 1);
		MessageKit.post(Events.UIEvents.RefreshLevelSelect);
		Game.Seconds(3);
		Assert.Equal(1, unlocks);
		// While the game still shows, the unlock is counted once, but section 2 keeps its lock and
		// section 3 is built locked, 6 stars short.
		Assert.True(Banner(sections[1]).lockedRoot.activeSelf);
		Assert.Equal(3, Game.Sections().Length);
		BannerShows(Game.Sections()[2], true, "Level 3", "6 / 12", "6 STARS LEFT TO UNLOCK LEVEL 3");

		Game.Click(Game.Find<MainGameUI>().backButton);
		Game.StepUntil(() => Game.MenuShown, "the level select");
		// Back in the menu the unlock animation clears the lock within 180 frames. The count
		// staying 1 shows it posts no second unlock.
		Game.StepUntil(() => !Banner(sections[1]).lockedRoot.activeSelf, "the unlock animation", 180);
		Assert.Equal(1, unlocks);
		Assert.All(sections[1].GetComponentsInChildren<BoxCollider2D>(true), c => Assert.True(c.enabled));
	}
}
