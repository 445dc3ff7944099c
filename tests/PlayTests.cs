/*
 * Tests that drive the game as a player through the Play helpers: each test launches a stage with
 * a known config, picks colours and taps regions, waits for the fill or the end screen, and then
 * checks the end screen, the saved Player values and the level-select stars. Taps are only sent
 * after Play.Ready has waited for the logo and any fill to finish, and results are only read after
 * WaitForEndScreen, so the stars and coins have landed. Some tests relaunch with kept prefs to
 * check what was saved.
 */
using System.Linq;
using UnityEngine;
using ixbeZa;
using Xunit;

public class PlayTests
{
	// Rewards of their own, so paid coins can only come from the config.
	static readonly string sConfig = Play.Config(c => { c["StarCoinReward"] = 100; c["PerfectScoreReward"] = 1000; });

	/// <summary>
	/// A null config falls back to the shared reward config; earlier stages get 3 stars, so a stage
	/// above 0 is opened from the level select.
	/// </summary>
	static void Open(int stage, string config = null) { Play.Launch(stage, config ?? sConfig); }

	/// <summary>
	/// Palette 1 on section 0 never matches, because a right tap pairs colour i with section i, so
	/// each call is one wrong tap.
	/// </summary>
	static void Wrong(int taps) { for (int i = 0; i < taps; i++) Play.PickAndTap(1, 0); }
	static void Right(params int[] sections) { foreach (int i in sections) Play.PickAndTap(i, i); }
	/// <summary>
	/// Counts palette buttons still active; the tests read it as colours left to paint: 3 on a
	/// fresh three-colour logo, 2 once one region is right.
	/// </summary>
	static int ActiveColours() { return Game.Find<PaletteManager>().paintButtons.Count(b => b.gameObject.activeSelf); }
	static int StarsInMenu(int stage) { return Game.Sections()[0].levelButtons[stage].filledStars.Count(s => s.activeSelf); }
	/// <summary>
	/// Waits for both the menu to show and the game to hide, so a following Open starts from the
	/// level select alone.
	/// </summary>
	static void BackToMenu(string path) { Play.Click(path); Game.StepUntil(() => Game.MenuShown && !Game.GameShown, "the level select"); }

	[Fact]
	public void NewPlayerFinishesTheTutorialLogoWithOneTapForThreeStarsWhichAreKept()
	{
		// No Launch here, so the player is new and the first logo opens straight into the game.
		Game.Start(config: sConfig);
		Game.StepUntil(() => Game.GameShown, "the tutorial logo");
		Game.Seconds(1f);
		Assert.Equal("4_leaf_clover_clean", Play.Level.filenameRoot);
		// The tutorial logo has one active colour and its tick already shows, so Tap is called
		// without Pick.
		Assert.True(Game.Find<PaletteManager>().paintButtons.Single(b => b.gameObject.activeSelf).tick.gameObject.activeSelf);
		int coins = Player.instance.GetCoins();

		Play.Tap(0);
		GameCompleteUI end = Play.WaitForEndScreen();

		Assert.Equal(3, Play.StarsShown(end));
		Assert.True(Play.At(Play.CONTINUE).activeInHierarchy);
		// Relaunching with kept prefs checks what was saved, not what the end screen showed.
		Game.Start(config: sConfig, keepPrefs: true);
		Game.StepUntil(() => Game.MenuShown, "the level select on the next launch");
		// Three stars pay 3 × 100 plus the 1000 perfect reward, so coins rise by 1300, and the
		// next level index is 1.
		Assert.Equal(new object[] { 3, true, 1, coins + 3 * 100 + 1000 },
			new object[] { Player.instance.GetStarsEarned(0), Player.instance.GetLevelCompleted(0), Player.instance.GetCurrentLevelIndex(), Player.instance.GetCoins() });
		Assert.Equal(3, StarsInMenu(0));
	}

	// Red circle (2 colours) after some wrong taps: stars, the end screen, completion, level index and coins.
	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	[InlineData(4, 0)]
	public void WrongTapsCostStars(int wrong, int stars)
	{
		Open(1);
		int coins = Player.instance.GetCoins();
		Wrong(wrong);
		Right(0, 1);
		Assert.Equal(stars, Play.StarsShown(Play.WaitForEndScreen()));
		// Only a result with stars completes the stage and moves the index to 2; for example 2
		// stars add 200 coins with no perfect reward, while 0 stars leave the coins and an index
		// of 1.
		Assert.Equal(new object[] { stars, stars > 0, stars > 0 ? 2 : 1, coins + stars * 100 + (stars == 3 ? 1000 : 0) },
			new object[] { Player.instance.GetStarsEarned(1), Player.instance.GetLevelCompleted(1), Player.instance.GetCurrentLevelIndex(), Player.instance.GetCoins() });
	}

	[Fact]
	public void ALogoLeftByTheBackButtonResumesItsRightRegionsWithNoMistakes()
	{
		Open(2);
		Right(0);
		Wrong(1);
		// The wrong tap is made before leaving, so the 3 stars at the end show the mistake was not
		// kept on resume.
		BackToMenu(Play.BACK);
		Play.Open(2);
		// The blue square has 3 colours; one was right before leaving, so 2 remain.
		Assert.Equal(2, ActiveColours());
		Right(1, 2);
		Assert.Equal(3, Play.StarsShown(Play.WaitForEndScreen()));
	}

	[Fact]
	public void ContinueAfterStarsRunsTheScreenshotTransitionIntoTheNextLogo()
	{
		Open(1);
		Right(0, 1);
		Play.WaitForEndScreen();
		LevelTransition transition = Game.Find<LevelTransition>();
		Play.Click(Play.CONTINUE);
		Game.StepUntil(() => Play.Level.stageIndex == 2, "the next logo");
		// During the transition the screenshot quad sits at z -500, in front of the new logo.
		Assert.Equal(new Vector3(0, 0, -500f), transition.transform.localPosition);
		Texture first = transition.meshRenderer.material.mainTexture;
		// The transition texture is a full-screen capture, so its width equals the screen's.
		Assert.Equal(Screen.width, first.width);
		Game.Seconds(1f);
		Assert.Equal(transition.transitionEndTransform.localPosition, transition.transform.localPosition);
		Assert.Equal(new object[] { "blue_square_clean", true, false, 3 }, new object[] { Play.Level.filenameRoot, Game.GameShown, Play.EndScreen.root.activeSelf, ActiveColours() });
		Right(0, 1, 2);
		Assert.Equal(3, Play.StarsShown(Play.WaitForEndScreen()));
		// The next transition's screenshot replaces the first, which is destroyed.
		Play.Click(Play.CONTINUE);
		Game.StepUntil(() => Play.Level.stageIndex == 3, "the logo after");
		// Unity's == reports a destroyed texture as null, which shows the first screenshot was
		// destroyed when the second was taken.
		Assert.True(first == null && transition.meshRenderer.material.mainTexture != null);
	}

	// Continue after 0 stars, and back from the end screen, both go to the level select showing the new stars.
	[Theory]
	[InlineData(3, Play.CONTINUE, 0)]
	[InlineData(1, Play.BACK, 2)]
	public void LeavingTheEndScreenShowsTheStarsInTheLevelSelect(int wrong, string path, int stars)
	{
		Open(1);
		// Three wrong taps give 0 stars, and one gives 2, matching the rows of WrongTapsCostStars.
		Wrong(wrong);
		Right(0, 1);
		Play.WaitForEndScreen();
		BackToMenu(path);
		Assert.Equal(stars, StarsInMenu(1));
	}

	[Fact]
	public void AFreeReplayRestartsTheLogoWithItsPaletteResetAndAWorseResultKeepsTheBestStars()
	{
		Open(1);
		Right(0, 1);
		GameCompleteUI end = Play.WaitForEndScreen();
		// With the default config the replay is free: neither the video icon nor the replay-count
		// shop shows.
		Assert.False(end.replayVideoIcon.activeSelf || end.loadReplayShopRoot.activeSelf);
		int owned = Player.instance.ReplaysOwned(), coins = Player.instance.GetCoins();
		Play.Click(Play.REPLAY);
		Play.Settle();
		// The end screen closes, both colours come back and no owned replay is spent.
		Assert.Equal(new object[] { false, 2, owned }, new object[] { end.root.activeSelf, ActiveColours(), Player.instance.ReplaysOwned() });
		Wrong(3);
		Right(0);
		// After only one of two regions, a second passes and the end screen must still be closed.
		Game.Seconds(1f);
		Assert.False(end.root.activeSelf);
		Right(1);
		Assert.Equal(0, Play.StarsShown(Play.WaitForEndScreen()));
		// The 0-star replay keeps the earlier 3 stars, and coins stay where they were after the
		// first run, so a worse result pays nothing.
		Assert.Equal(new[] { 3, coins }, new[] { Player.instance.GetStarsEarned(1), Player.instance.GetCoins() });
	}

	[Fact]
	public void AReplayWithTheReplayCountIconSpendsOneOwnedReplay()
	{
		// These settings make replays cost from the first session and turn the furthest-logo free
		// replay off, so the replay-count icon is shown.
		Open(1, Play.Config(c => { c["SessionNumberToRequireRewardVideosToReplay"] = 1; c["ShowReplayPopUp"] = "1,1"; c["FurthestLogoFreeReplay"] = false; }));
		Right(0, 1);
		GameCompleteUI end = Play.WaitForEndScreen();
		int owned = Player.instance.ReplaysOwned();
		Assert.True(end.loadReplayShopRoot.activeSelf);
		Assert.Equal(owned.ToString(), end.replayAmount.text);
		Play.Click(Play.REPLAY);
		Play.Settle();
		// One owned replay is spent and the logo restarts with its 2 colours.
		Assert.Equal(new object[] { owned - 1, false, 2 }, new object[] { Player.instance.ReplaysOwned(), end.root.activeSelf, ActiveColours() });
	}

	// Replays cost from the first session here; the furthest logo's first result replays free.
	[Theory]
	[InlineData(1, true)]
	[InlineData(2, false)]   // an older logo
	public void TheFurthestLogoJustFinishedReplaysFreeWithTheSwitchOn(int currentLevel, bool free)
	{
		// The saved callback runs after Launch sets CurrentLevelIndex, so it overrides it: with 1,
		// stage 1 is the furthest logo; with 2, it is an older one.
		Play.Launch(1, Play.Config(c => c["SessionNumberToRequireRewardVideosToReplay"] = 1), saved: () => PlayerPrefs.SetInt("CurrentLevelIndex", currentLevel));
		Wrong(1);
		Right(0, 1);
		GameCompleteUI end = Play.WaitForEndScreen();
		Assert.Equal(!free, end.replayVideoIcon.activeSelf);
		int owned = Player.instance.ReplaysOwned();
		Play.Click(Play.REPLAY);
		Play.Settle();
		// A paid replay keeps the end screen open and shows the replay pop-up instead, and no
		// owned replay is spent by the click alone.
		Assert.Equal(new object[] { !free, !free, owned }, new object[] { end.root.activeSelf, Play.At("UI/ReplayLogoPopUpUI").activeSelf, Player.instance.ReplaysOwned() });
		// Index 2 in both rows: finishing stage 1 with stars moves 1 to 2, and an index of 2
		// stays.
		Assert.Equal(2, Player.instance.GetCurrentLevelIndex());
	}

	/// <summary>
	/// Two touches sit symmetric about x 540 at distance 2 × to, with deltas giving each finger's
	/// change from the previous spread. For example, from 100 to 400 moves the fingers apart and
	/// zooms in. Every frame must keep the scale between 1 and maxZoomScale.
	/// </summary>
	static void Pinch(float from, float to, int frames = 5)
	{
		for (int f = 0; f < frames; f++)
		{
			Input.touches = new[] { new Touch { position = new Vector2(540 - to, 900), deltaPosition = new Vector2(from - to, 0) }, new Touch { fingerId = 1, position = new Vector2(540 + to, 900), deltaPosition = new Vector2(to - from, 0) } };
			Game.Step();
			float scale = Play.Paint.transform.localScale.x;
			Assert.InRange(scale, 1f, Play.Paint.maxZoomScale);
		}
		Input.touches = new Touch[0];
		// Clearing the touches and sending a release ends the gesture before the next input.
		Play.Paint.gameObject.SendMessage("OnTouchRelease");
		Game.Step();
	}

	[Fact]
	public void PinchZoomStaysWithinItsLimitsAndDragKeepsTheCanvasEdgesOutsideTheView()
	{
		Open(1);
		MobilePaint paint = Play.Paint;
		Pinch(100, 400);
		Assert.Equal(paint.maxZoomScale, paint.transform.localScale.x);
		// Drags far right-down and then far left-up, well past any edge, to test the clamp both
		// ways.
		foreach (float dx in new[] { 4000f, -4000f })
		{
			Input.mousePosition = new Vector3(540, 900, 0);
			paint.gameObject.SendMessage("OnTouchDown");
			for (int f = 1; f <= 20; f++)
			{
				// Over 20 frames the pointer moves dx / 20 each frame, right and down together for
				// positive dx.
				Input.mousePosition = new Vector3(540 + dx * f / 20, 900 - dx * f / 20, 0);
				Game.Step();
			}
			paint.gameObject.SendMessage("OnTouchRelease");
			Game.Seconds(2f);
			Bounds canvas = paint.mCanvasCollider.bounds, view = paint.mCanvasBounds.bounds;
			// The canvas must still cover the whole view, within 0.01, on every side.
			Assert.True(canvas.min.x <= view.min.x + 0.01f && canvas.max.x >= view.max.x - 0.01f && canvas.min.y <= view.min.y + 0.01f && canvas.max.y >= view.max.y - 0.01f, canvas + " inside " + view);
			// The clamp stops the canvas exactly at the edge it was dragged towards, to 2 decimal
			// places.
			Assert.Equal(dx > 0 ? view.min.x : view.max.x, dx > 0 ? canvas.min.x : canvas.max.x, 2);
		}
		Pinch(400, 100);
		Assert.Equal(1f, paint.transform.localScale.x);
	}

	[Fact]
	public void TheZoomTutorialShowsOnItsLogoUntilFinished()
	{
		// Stage 3 is the logo that carries the zoom tutorial.
		Open(3);
		ZoomTutorial tutorial = Game.Find<ZoomTutorial>();
		// The demo zooms in, pans, and zooms back out.
		float zoomed = 1f, panned = 0f;
		// 15 × 60 = 900 frames, enough for the demo to zoom in, pan and zoom out again.
		for (int f = 0; f < 15 * 60; f++)
		{
			Game.Step();
			zoomed = Mathf.Max(zoomed, Play.Paint.transform.localScale.x);
			panned = Mathf.Max(panned, Play.Paint.transform.localPosition.magnitude);
		}
		// Each frame posts only that frame's change, so the zoom follows the dots and no further.
		Assert.True(zoomed > 1.5f && zoomed < 2f && panned > 0.5f, "zoomed " + zoomed + ", panned " + panned);
		// After the demo the canvas is back at scale 1, within 3 decimal places.
		Assert.Equal(1f, Play.Paint.transform.localScale.x, 3);
		Assert.True(tutorial.gameObject.activeSelf);
		int finished = 0;
		MessageKit.addObserver(Events.UIEvents.FinishZoomTutorial, () => finished++);
		Pinch(100, 200);
		Game.Seconds(1f);
		Assert.False(tutorial.gameObject.activeSelf);
		// Only the first pinch dismisses it.
		Pinch(200, 100);
		Game.Seconds(1f);
		Assert.Equal(1, finished);
		Assert.True(Player.instance.ZoomTutorialFinished());
		BackToMenu(Play.BACK);
		Play.Open(3);
		// Once finished, reopening the logo creates no tutorial at all.
		Assert.Null(Object.FindObjectOfType<ZoomTutorial>());
	}
}
