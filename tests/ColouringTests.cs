/*
 * Checks colouring mode, where a logo in a section whose stages all have three stars opens with
 * free colours instead of its puzzle palette. Also checks palette swaps that are free for a time
 * and then paid by a video, and the share screens. Tests launch through Game.Menu with chosen
 * stars, open stage 1 with Play, and read UI state from components found in the scene. Canvas
 * compares painted pixels by locating a section's colour in the completed art. Three configs, each
 * built once from the shipped server config, set the free swap time, turn colouring off, or make a
 * clean build.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ColouringTests
{
	// The swap is free for 5 s here; the other configs switch colouring mode off or make the build clean.
	static readonly string sConfig = Game.Config(c => c["PaletteRefreshVideoDurationSeconds"] = 5);
	static readonly string sNoColouring = Game.Config(c => c["ColouringMode"] = false);
	static readonly string sClean = Game.Config(c => c["AndroidMaxBuildVersionForOfficialList"] = "0.9");

	// A returning player with these stars on the first stages, at the level after them, in the level select.
	static LevelButton[] Launch(string config, params int[] stars) { return Game.Menu(config, stars.Length, stars)[0].levelButtons.ToArray(); }

	// The painted colour of a section: the canvas at one of its pixels.
	static Color32 Canvas(int section)
	{
		// Finds the first pixel of the completed art that matches the section's palette colour,
		// then reads the painted canvas at that same index. The canvas and the completed texture
		// must share size and pixel order, and the section's colour must occur in the art.
		Color32[] map = (Resources.Load("Logos/Completed/" + Play.Level.filenameRoot) as Texture2D).GetPixels32();
		int p = System.Array.FindIndex(map, c => GameUtils.IsSameColor(c, Play.Level.palette[section]));
		return Play.Paint.GetCanvasAsTexture().GetPixels32()[p];
	}

	static Color[] Colours() { return Game.Find<PaletteManager>().paintButtons.Select(b => b.sprite.color).ToArray(); }
	static bool ShareShown(GameCompleteUI ui) { return ui.shareRoot.activeInHierarchy; }
	static bool Shown(GameObject go) { return go.activeInHierarchy; }

	[Fact]
	public void FullSectionOpensColouringModeThatKeepsAndRecordsColours()
	{
		// Seven 3-star stages fill the first section, and every shown level button carries the
		// colouring padlock.
		LevelButton[] buttons = Launch(sConfig, 3, 3, 3, 3, 3, 3, 3);
		Assert.All(buttons.Where(b => b.gameObject.activeSelf), b => Assert.True(b.colouringPadlock.activeSelf));
		Play.Open(1);
		MainGameUI ui = Game.Find<MainGameUI>();
		// In colouring mode the swap button, colouring share button and mode label show, while the
		// hint button, coins and game share button hide.
		Assert.Equal(new[] { true, true, true, false, false, false }, new[] { ui.swapPaletteButton, ui.colouringShareButton,
			ui.colouringModeLabel.gameObject, ui.hintButton, ui.coinsRoot, ui.gameShareButton }.Select(Shown));
		List<PaintButton> palette = Game.Find<PaletteManager>().paintButtons;
		// Five paint buttons show with indices 0-4. The first four are vivid (saturation and
		// brightness at least 0.69) and the fifth is white or black.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, palette.Where(b => Shown(b.gameObject)).Select(b => b.GetPaletteIndex()));
		Assert.All(palette.Take(4), b => Assert.True(new HSBColor(b.sprite.color).s >= 0.69f && new HSBColor(b.sprite.color).b >= 0.69f));
		Assert.Contains(palette[4].sprite.color, new[] { Color.white, Color.black });

		// Painting one section does not mark the logo coloured, the second does, and no end screen
		// follows as it would in a puzzle.
		Play.Pick(3);
		Play.Tap(0);
		Color32 first = palette[3].sprite.color;
		Assert.Equal(first, Canvas(0));
		Assert.False(Player.instance.GetLogoColoured(1));
		Play.Pick(4);
		Play.Tap(1);
		Color32 second = palette[4].sprite.color;
		Assert.Equal(second, Canvas(1));
		Assert.True(Player.instance.GetLogoColoured(1));
		Assert.False(Play.EndScreen.root.activeSelf);

		// Colouring share: no palette colours to guess; back leaves share mode, back again the logo.
		Game.Click(ui.colouringShareButton);
		Game.Step();
		Assert.True(ShareShown(Play.EndScreen));
		Assert.False(Play.EndScreen.sharePaletteIcon1.gameObject.activeSelf);
		Play.Click(Play.BACK);
		Assert.False(ShareShown(Play.EndScreen));
		Game.Seconds(1f);
		Assert.True(Game.GameShown);
		Game.Click(ui.backButton);
		// Reopening the logo finds both colours still on the canvas, so colouring was saved.
		Play.Open(1);
		Assert.Equal(new[] { first, second }, new[] { Canvas(0), Canvas(1) });
	}

	[Fact]
	public void APerfectLastLogoUnlocksColouringWithPadlocksFadingInAndStarsFadingOut()
	{
		// Stage 6 is the last of the seven logos. Picking colour i for section i is the perfect
		// play that earns its three stars.
		Play.Launch(6, sConfig);
		for (int i = 0; i < Play.Level.palette.Count; i++)
			Play.PickAndTap(i, i);
		Play.WaitForEndScreen();
		Play.Click(Play.BACK);
		Game.StepUntil(() => Game.MenuShown && !Game.GameShown, "the level select");
		LevelButton[] buttons = Game.Sections()[0].levelButtons.Where(b => b.gameObject.activeSelf).ToArray();
		// After 4 s each shown button's padlock is fully opaque and its brightest star sprite
		// fully clear, so both fades have finished.
		Game.Seconds(4f);
		Assert.All(buttons, b => Assert.Equal(new[] { 1f, 0f }, new[] { b.colouringPadlock.GetComponent<tk2dSprite>().color.a,
			b.starsRoot.GetComponentsInChildren<tk2dSprite>(true).Max(s => s.color.a) }));
		Assert.All(buttons, b => Assert.True(Shown(b.colouringPadlock)));
	}

	[Fact]
	public void TheServerSwitchHidesEveryShareButton()
	{
		string config = Game.Config(c => c["ShowShareButton"] = false);
		Launch(config, 3);
		Play.Open(1);
		Assert.False(Shown(Game.Find<MainGameUI>().gameShareButton));
		// Three mistakes and then the right colours finish the logo, reaching the puzzle's end
		// screen and its share button.
		for (int i = 0; i < 3; i++)
			Play.PickAndTap(1, 0);
		Play.PickAndTap(0, 0);
		Play.PickAndTap(1, 1);
		Assert.False(Shown(Play.WaitForEndScreen().shareButton));
		// Relaunching with the section full opens the logo in colouring mode, whose own share
		// button must hide as well.
		Launch(config, 3, 3, 3, 3, 3, 3, 3);
		Play.Open(1);
		Assert.False(Shown(Game.Find<MainGameUI>().colouringShareButton));
	}

	[Theory]
	[InlineData(false, 3)]
	[InlineData(true, 2)]
	public void WithoutFullSectionOrConfigLogoOpensAsPuzzle(bool colouringConfig, int lastStars)
	{
		// Either colouring is switched off with a full section, or colouring is on but the last
		// stage has 2 stars. Both leave the logo a puzzle.
		LevelButton[] buttons = Launch(colouringConfig ? sConfig : sNoColouring, 3, 3, 3, 3, 3, 3, lastStars);
		Assert.All(buttons, b => Assert.False(b.colouringPadlock.activeSelf));
		Play.Open(1);
		MainGameUI ui = Game.Find<MainGameUI>();
		Assert.Equal(new[] { false, false, true, true }, new[] { ui.swapPaletteButton, ui.colouringModeLabel.gameObject, ui.hintButton, ui.gameShareButton }.Select(Shown));
		// The shown paint buttons hold exactly the level's palette. Both sides are sorted by red,
		// so button order does not matter.
		Assert.Equal(Play.Level.palette.Select(c => (Color32)c).OrderBy(c => c.r), Game.Find<PaletteManager>().paintButtons
			.Where(b => Shown(b.gameObject)).Select(b => (Color32)b.sprite.color).OrderBy(c => c.r));
	}

	[Fact]
	public void SwapIsFreeUntilTheRefreshTimeThenWaitsForAVideo()
	{
		Launch(sConfig, 3, 3, 3, 3, 3, 3, 3);
		Play.Open(1);
		MainGameUI ui = Game.Find<MainGameUI>();
		Play.Pick(0);
		Play.Tap(0);
		Color32 painted = Canvas(0);
		// posts records the three MessageKit events in order. A free swap posts only
		// InitiatePaletteSwap, while a paid one posts the video request first.
		List<int> posts = new List<int>();
		foreach (int id in new[] { Events.AdEvents.DisplayRewardVideo, Events.AdEvents.RewardedVideoShown, Events.UIEvents.InitiatePaletteSwap })
			MessageKit.addObserver(id, () => posts.Add(id));

		Color[] before = Colours();
		Assert.Equal(0f, ui.videoIconForPaletteSwap.color.a);
		Game.Click(ui.swapPaletteButton);
		Game.Seconds(1.5f);
		Assert.Equal(new[] { Events.UIEvents.InitiatePaletteSwap }, posts);
		// Every paint button's colour changes, while the section already painted keeps its colour.
		Assert.True(Colours().Zip(before, (a, b) => a != b).All(changed => changed));
		Assert.Equal(painted, Canvas(0));

		// Three more seconds pass sConfig's 5 s of free swapping, so the video icon shows fully
		// and the next swap needs a video.
		Game.Seconds(3f);
		Assert.Equal(1f, ui.videoIconForPaletteSwap.color.a);
		before = Colours();
		posts.Clear();
		Game.Click(ui.swapPaletteButton);
		Assert.Equal(new[] { Events.AdEvents.DisplayRewardVideo }, posts);
		Game.Seconds(1.5f);
		// The swap starts inside the video-shown post.
		Assert.Equal(new[] { Events.AdEvents.DisplayRewardVideo, Events.UIEvents.InitiatePaletteSwap, Events.AdEvents.RewardedVideoShown }, posts);
		Assert.NotEqual(before, Colours());
		Assert.Equal(0f, ui.videoIconForPaletteSwap.color.a);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ShareDuringPlayShowsTwoPaletteColoursAndBadges(bool clean)
	{
		// With clean true, sClean's build hides both store badges. The shown icons carry the
		// logo's two palette colours, compared sorted by red.
		Launch(clean ? sClean : sConfig, 3);
		Play.Open(1);
		Game.Click(Game.Find<MainGameUI>().gameShareButton);
		Game.Step();
		GameCompleteUI end = Play.EndScreen;
		Assert.True(ShareShown(end));
		Assert.False(end.bottomBar.activeSelf);
		Assert.Equal(Play.Level.palette.Select(c => (Color32)c).OrderBy(c => c.r), new[] { end.sharePaletteIcon1, end.sharePaletteIcon2 }
			.Where(i => i.gameObject.activeSelf).Select(i => (Color32)i.color).OrderBy(c => c.r));
		Assert.Equal(new[] { !clean, !clean }, new[] { end.googlePlayIcon.activeSelf, end.appleStoreIcon.activeSelf });
		// Back from a share started during play also closes the end screen, and the game shows
		// again after a second.
		Play.Click(Play.BACK);
		Assert.False(ShareShown(end));
		Assert.False(end.root.activeSelf);
		Game.Seconds(1f);
		Assert.True(Game.GameShown);
	}

	[Fact]
	public void ShareAfterZeroStarsGoesBackToTheResults()
	{
		Launch(sConfig, 3);
		Play.Open(1);
		for (int i = 0; i < 3; i++)
			Play.PickAndTap(1, 0);
		Play.PickAndTap(0, 0);
		Play.PickAndTap(1, 1);
		GameCompleteUI end = Play.WaitForEndScreen();
		// Three mistakes leave zero stars, and sharing from these results still shows two distinct
		// palette colours.
		Assert.Equal(0, Play.StarsShown(end));
		Game.Click(end.shareButton);
		Game.Step();
		Assert.True(ShareShown(end));
		Assert.Equal(new[] { true, true, false }, new[] { end.sharePaletteIcon1.gameObject, end.sharePaletteIcon2.gameObject, end.bottomBar }.Select(Shown));
		Assert.NotEqual(end.sharePaletteIcon1.color, end.sharePaletteIcon2.color);
		Play.Click(Play.BACK);
		Assert.False(ShareShown(end));
		Game.Seconds(1f);
		// Back returns to the results and not the game: the end screen, bottom bar and share
		// button all show again.
		Assert.Equal(new[] { true, true, true }, new[] { end.root, end.bottomBar, end.shareButton }.Select(Shown));
		Assert.True(Game.GameShown);
	}
}
