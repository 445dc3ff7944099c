/*
 * Runs one level as a StateKit state. begin subscribes its handlers to MessageKit events and
 * starts the level; end removes the same handlers and hides the game UI. StartLevel reads the
 * current level, builds a per-pixel section map from the Completed texture, posts the set-up
 * events and restores saved progress as prefills. PaintedSection events then mark sections done:
 * in puzzle mode a wrong colour counts as a mistake, and the last right section calls EndLevel,
 * which scores stars and coins into Player. Replay and palette swap can wait on a rewarded video,
 * tracked by flags that the video-shown, no-video and pop-up-closed events settle.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.StateKit;

/// <summary>
/// Plays the level held by CurrentLevelDataHolder, and again on each LoadLevel while in it. Puzzle
/// mode: section i is right when painted with palette colour i; the level ends when every palette
/// colour's section is right. Colouring mode: the colours are saved per section.
/// </summary>
public class MainGameState : SKState<GameStateMachine>
{
	/// <summary>
	/// How a finished level went: 3, 2, 1 or 0 stars.
	/// </summary>
	public enum ColoredCorrect
	{
		/// <summary>
		/// EndLevel uses these values as numbers: it casts the mistake count, capped at 3, to this
		/// enum and awards 3 minus the value in stars, so the order must stay.
		/// </summary>
		ALL_CORRECT,
		ONE_WRONG,
		TWO_WRONG,
		MORE_THAN_TWO_WRONG
	}

	/// <summary>
	/// Set by each StartLevel; ReplayLevel posts this same object back through LoadLevel.
	/// </summary>
	LevelData mLevel;
	/// <summary>
	/// True only when the level asks for colouring mode and GameConfig enables it; otherwise the
	/// level plays as a puzzle.
	/// </summary>
	bool mColouring;
	/// <summary>
	/// Indexed by palette index: the section has pixels in the map / is right (puzzle) or coloured.
	/// </summary>
	bool[] mSectionUsed;
	/// <summary>
	/// LoadSections rebuilds both arrays on every start, sized to the palette count, so each
	/// palette index is a valid index into them.
	/// </summary>
	bool[] mSectionDone;
	/// <summary>
	/// Wrong paints since this level started; EndLevel turns the count into stars.
	/// </summary>
	int mMistakes;
	/// <summary>
	/// Set by EndLevel and cleared by StartLevel; while set, puzzle paints are ignored.
	/// </summary>
	bool mEnded;
	/// <summary>
	/// Captured in EndLevel before the current level index moves, so OnReplayLevel can still apply
	/// the furthest-logo free replay.
	/// </summary>
	bool mFurthestLogo;
	/// <summary>
	/// Mirrors PaintFilling; OnHint starts no hint while a fill runs.
	/// </summary>
	bool mFilling;
	bool mSharing;
	/// <summary>
	/// Set on the first next-level request and never cleared in this class.
	/// </summary>
	bool mAskedSignIn;
	/// <summary>
	/// Set once the transition screenshot is taken; the next StartLevel clears it and posts
	/// StartLevelTransition.
	/// </summary>
	bool mNextLevelTransition;
	/// <summary>
	/// While set, a shown rewarded video replays the level; OnVideoDropped clears it.
	/// </summary>
	bool mWaitingReplayVideo;
	bool mWaitingPaletteVideo;
	bool mVideoRequiredToSwap;
	/// <summary>
	/// Seconds of colouring play since the start or the last video-paid swap.
	/// </summary>
	float mSwapTimer;

	public override void begin()
	{
		// Each observer added here has a matching remove in end; a handler added without its
		// removal would keep firing after the state is left.
		MessageKit<LevelData>.addObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		MessageKit<PaintedSectionData>.addObserver(Events.GameEvents.PaintedSection, OnPaintedSection);
		MessageKit<bool>.addObserver(Events.GameEvents.PaintFilling, OnPaintFilling);
		MessageKit.addObserver((int)Events.ButtonEvents.Hint, OnHint);
		MessageKit.addObserver((int)Events.ButtonEvents.GameBackButton, OnGameBackButton);
		MessageKit.addObserver((int)Events.ButtonEvents.ReplayLevel, OnReplayLevel);
		MessageKit.addObserver((int)Events.ButtonEvents.ShareGame, OnShareGame);
		MessageKit.addObserver((int)Events.ButtonEvents.SwapPalette, OnSwapPalette);
		MessageKit.addObserver((int)Events.ButtonEvents.CloseReplayLogoPopUp, OnVideoDropped);
		MessageKit.addObserver(Events.AdEvents.NoRewardVideoAvailable, OnVideoDropped);
		MessageKit.addObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
		MessageKit.addObserver(Events.GameEvents.GotoNextLevel, OnGotoNextLevel);
		MessageKit.addObserver(Events.GameEvents.GotoLevelSelect, GotoLevelSelect);
		MessageKit.addObserver(Events.UIEvents.LevelTransitionScreenShotTaken, OnLevelTransitionScreenShotTaken);
		MessageKit.addObserver(Events.UIEvents.TransitionFromGameToLevelSelectComplete, OnTransitionToLevelSelectComplete);
		MessageKit.addObserver(Events.UIEvents.FinishZoomTutorial, OnFinishZoomTutorial);

		StartLevel();
	}

	public override void update(float deltaTime)
	{
		// In colouring mode a palette swap costs a video once the refresh time has passed.
		if (!mColouring || mVideoRequiredToSwap)
			return;

		mSwapTimer += deltaTime;
		// For example, with a refresh time of 60 seconds at 30 frames a second, the flag turns on
		// around frame 1800. After that, update returns early until a video resets it.
		if (mSwapTimer >= GameConfig.instance.GetPaletteRefreshVideoDurationSeconds())
		{
			mVideoRequiredToSwap = true;
			MessageKit<bool>.post(Events.UIEvents.SetVideoRequiredToPaletteSwap, true);
		}
	}

	public override void end()
	{
		MessageKit<LevelData>.removeObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		MessageKit<PaintedSectionData>.removeObserver(Events.GameEvents.PaintedSection, OnPaintedSection);
		MessageKit<bool>.removeObserver(Events.GameEvents.PaintFilling, OnPaintFilling);
		MessageKit.removeObserver((int)Events.ButtonEvents.Hint, OnHint);
		MessageKit.removeObserver((int)Events.ButtonEvents.GameBackButton, OnGameBackButton);
		MessageKit.removeObserver((int)Events.ButtonEvents.ReplayLevel, OnReplayLevel);
		MessageKit.removeObserver((int)Events.ButtonEvents.ShareGame, OnShareGame);
		MessageKit.removeObserver((int)Events.ButtonEvents.SwapPalette, OnSwapPalette);
		MessageKit.removeObserver((int)Events.ButtonEvents.CloseReplayLogoPopUp, OnVideoDropped);
		MessageKit.removeObserver(Events.AdEvents.NoRewardVideoAvailable, OnVideoDropped);
		MessageKit.removeObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
		MessageKit.removeObserver(Events.GameEvents.GotoNextLevel, OnGotoNextLevel);
		MessageKit.removeObserver(Events.GameEvents.GotoLevelSelect, GotoLevelSelect);
		MessageKit.removeObserver(Events.UIEvents.LevelTransitionScreenShotTaken, OnLevelTransitionScreenShotTaken);
		MessageKit.removeObserver(Events.UIEvents.TransitionFromGameToLevelSelectComplete, OnTransitionToLevelSelectComplete);
		MessageKit.removeObserver(Events.UIEvents.FinishZoomTutorial, OnFinishZoomTutorial);

		MessageKit<bool>.post(Events.UIEvents.EnableMainGameUI, false);
	}

	void OnLoadLevel(LevelData data)
	{
		// The argument is not used; StartLevel reads the level from CurrentLevelDataHolder
		// instead.
		StartLevel();
	}

	void StartLevel()
	{
		mLevel = CurrentLevelDataHolder.instance.GetCurrentLevelData();
		int stage = mLevel.stageIndex;
		mColouring = mLevel.colouringMode && GameConfig.instance.ColouringModeEnabled();
		mMistakes = 0;
		mEnded = false;
		mSharing = false;
		mWaitingReplayVideo = false;
		mWaitingPaletteVideo = false;
		mSwapTimer = 0.0f;
		// Every start hides the swap's video icon: the swap is free again.
		mVideoRequiredToSwap = false;
		MessageKit<bool>.post(Events.UIEvents.SetVideoRequiredToPaletteSwap, false);

		MessageKit<bool>.post(Events.UIEvents.EnableMainGameUI, true);
		MessageKit<bool>.post(Events.GameEvents.SetColouringMode, mColouring);
		MessageKit<Texture2D>.post(Events.GameEvents.LoadMaskTexture, Resources.Load("Logos/Outline/" + mLevel.filenameRoot) as Texture2D);
		// LoadSections must run before the mode loops below, because it allocates the mSectionUsed
		// and mSectionDone arrays that they read.
		MessageKit<sbyte[,]>.post(Events.GameEvents.LoadPixelLockData, LoadSections());
		MessageKit.post(Events.UIEvents.TransitionFromLevelSelectToGame);
		MessageKit.post(Events.GameEvents.NewGame);

		// The prefills come after NewGame, which clears the canvas and its pending prefills.
		if (mColouring)
		{
			MessageKit.post(Events.UIEvents.LoadNewColouringPalette);
			Dictionary<int, Color> colours = new Dictionary<int, Color>();
			// mSectionDone starts all false here, so a section counts as coloured only once a
			// PaintedSection arrives for it. Only sections that have pixels are looked up, and
			// only a GetCustomColor result of 0 adds a colour.
			for (int i = 0; i < mSectionUsed.Length; ++i)
			{
				Color c;
				if (mSectionUsed[i] && Player.instance.GetCustomColor(stage, i, out c) == 0)
					colours[i] = c;
			}
			if (colours.Count > 0)
				MessageKit<Dictionary<int, Color>>.post(Events.GameEvents.PrefillCustomColours, colours);
		}
		else
		{
			// Sections saved right count as right now and again when their prefill ends.
			Dictionary<int, int> rightSections = new Dictionary<int, int>();
			for (int i = 0; i < mSectionUsed.Length; ++i)
			{
				// Done flags are rebuilt from saved progress; a section with no pixels stays
				// false.
				mSectionDone[i] = mSectionUsed[i] && Player.instance.GetPlayerCorrectPaletteIndex(stage, i);
				// Each entry maps a section to the palette index painted into it, which for a
				// right section is the same index.
				if (mSectionDone[i])
					rightSections[i] = i;
			}
			if (rightSections.Count > 0)
				MessageKit<Dictionary<int, int>>.post(Events.GameEvents.PrefillColorsNotHint, rightSections);
		}

		// The zoom tutorial loads only on the configured stage, until OnFinishZoomTutorial records
		// it finished.
		if (stage == GameConfig.instance.GetLogoToStartZoomTutorial() && !Player.instance.ZoomTutorialFinished())
			MessageKit.post(Events.GameEvents.LoadTutorial);

		if (mNextLevelTransition)
		{
			mNextLevelTransition = false;
			MessageKit.post(Events.UIEvents.StartLevelTransition);
		}
	}

	/// <summary>
	/// A pixel's section is the index of its palette colour in the Completed map (exact match), else
	/// -1, as [x, y] with row 0 at the bottom.
	/// </summary>
	sbyte[,] LoadSections()
	{
		Texture2D map = Resources.Load("Logos/Completed/" + mLevel.filenameRoot) as Texture2D;
		// GetPixels32 lays rows out left to right, bottom to top, so pixel (x, y) is element y *
		// width + x; in a 4-wide map, (1, 2) is element 9.
		Color32[] pixels = map.GetPixels32();
		int count = mLevel.palette.Count;
		Color32[] palette = new Color32[count];
		for (int i = 0; i < count; ++i)
			palette[i] = mLevel.palette[i];

		mSectionUsed = new bool[count];
		mSectionDone = new bool[count];
		// Sections are stored as sbyte, so a palette index fits only up to 127; -1 marks a pixel
		// that matches no palette colour.
		sbyte[,] sections = new sbyte[map.width, map.height];
		for (int y = 0; y < map.height; ++y)
		{
			for (int x = 0; x < map.width; ++x)
			{
				sbyte section = -1;
				// The first matching palette colour wins, so a later duplicate colour never gets
				// pixels and stays unused.
				for (int i = 0; i < count; ++i)
				{
					if (GameUtils.IsSameColor(pixels[y * map.width + x], palette[i]))
					{
						section = (sbyte)i;
						mSectionUsed[i] = true;
						break;
					}
				}
				sections[x, y] = section;
			}
		}
		return sections;
	}

	bool AllSectionsDone()
	{
		// Sections without pixels don't count, so a map with no used section returns true.
		for (int i = 0; i < mSectionUsed.Length; ++i)
		{
			if (mSectionUsed[i] && !mSectionDone[i])
				return false;
		}
		return true;
	}

	void OnPaintFilling(bool filling)
	{
		mFilling = filling;
	}

	void OnPaintedSection(PaintedSectionData data)
	{
		int section = data.sectionPaletteIndex;
		if (mColouring)
		{
			// In colouring mode any colour counts. The colour is saved, and the achievement is
			// posted only the first time Player records the whole logo as coloured.
			Player.instance.SetCustomColour(mLevel.stageIndex, section, data.color);
			mSectionDone[section] = true;
			if (AllSectionsDone() && !Player.instance.GetLogoColoured(mLevel.stageIndex))
			{
				Player.instance.SetLogoColoured(mLevel.stageIndex);
				MessageKit.post(Events.OnlineEvent.Track5ColourLogoAchievement);
			}
			return;
		}

		// Prefills finishing after the end must not save right answers again.
		if (mEnded)
			return;

		// A coin spawns at the paint point for either outcome and is handed to the reward or lose
		// event.
		GameObject coin = TrashMan.spawn("Coin", data.initialPaintPosition);
		// A paint is right when the painted palette index equals the section's own index: section
		// 2 painted with colour 2 is right, with colour 4 it is a mistake.
		if (section == data.paintedColorPaletteIndex)
		{
			Player.instance.SetCorrectPaletteIndex(mLevel.stageIndex, section);
			mSectionDone[section] = true;
			MessageKit<int>.post(Events.UIEvents.DisablePaletteColor, section);
			MessageKit<GameObject>.post(Events.GameEvents.RewardCoin, coin);
			if (AllSectionsDone())
				EndLevel();
		}
		else
		{
			++mMistakes;
			MessageKit<GameObject>.post(Events.GameEvents.LoseCoin, coin);
		}
	}

	void EndLevel()
	{
		mEnded = true;
		int stage = mLevel.stageIndex;
		Player player = Player.instance;
		GameConfig config = GameConfig.instance;

		// 0 / 1 / 2 / more mistakes give 3 / 2 / 1 / 0 stars.
		ColoredCorrect result = (ColoredCorrect)Mathf.Min(mMistakes, 3);
		// For example, 1 mistake gives ONE_WRONG (1) and 2 stars; 5 mistakes are capped at 3 and
		// give 0 stars.
		int stars = 3 - (int)result;
		int starsBefore = player.GetStarsEarned(stage);
		// Only stars above the previous best earn coins: replaying a 2-star level for 3 stars
		// gives 1 new star. This play's stars are passed on even when fewer than before.
		int newStars = Mathf.Max(stars - starsBefore, 0);
		player.SetStarsEarned(stage, stars);
		if (stars > 0)
			player.SetLevelCompleted(stage);

		// For example, with a star reward of 10 and a perfect reward of 50, going from 1 to 3
		// stars gives 2 * 10 + 50 = 70 coins; a second perfect play gives 0.
		int coins = newStars * config.GetStarCoinReward();
		if (stars == 3 && starsBefore < 3)
			coins += config.GetPerfectScoreReward();
		player.AddCoins(coins);

		// Saved right sections are cleared, so the next start of this stage prefills none.
		player.ResetCorrectPaletteProgress(stage);
		player.IncrementLogosCompleted();

		// Counted after SetLevelCompleted above, so a first completion of this stage is included.
		int logosCompleted = 0;
		for (int i = 0; i < player.GetNumberLevels(); ++i)
		{
			if (player.GetLevelCompleted(i))
				++logosCompleted;
		}

		MessageKit<int>.post(Events.GameEvents.NewStarsEarned, newStars);
		// The end screen picks the replay icon while this logo still counts as the furthest; the
		// index moves past it only then, before the level select is refreshed.
		mFurthestLogo = stage == player.GetCurrentLevelIndex();
		MessageKit<ColoredCorrect>.post(Events.GameEvents.GameCompleted, result);
		// The next stage unlocks only with at least one star, and only when this stage is at or
		// past the current index; replays of earlier stages leave the index alone.
		if (stars > 0 && player.GetCurrentLevelIndex() <= stage)
			player.SetCurrentLevelIndex(stage + 1);
		MessageKit.post(Events.UIEvents.RefreshLevelSelect);
		MessageKit<int>.post(Events.OnlineEvent.TrackLogoAchievement, logosCompleted);
		// For example, if STAGES_PER_LEVEL were 10, stage 23 would belong to level section 2.
		int levelSection = stage / LevelManager.STAGES_PER_LEVEL;
		if (player.GetSectionCompleted(levelSection))
			MessageKit<int>.post(Events.OnlineEvent.TrackSectionCompletedAchievement, levelSection);
		MessageKit.post(Events.AdEvents.ShowInterstitial);
	}

	void OnHint()
	{
		// With no hints left, the store opens even during a fill; with hints, nothing happens
		// while a fill runs.
		if (Player.instance.GetNumHintsAvailable() <= 0)
		{
			MessageKit.post(Events.UIEvents.ShowHintStore);
			return;
		}
		if (mFilling)
			return;

		// Fills the lowest-numbered unfinished section with its own right colour and spends one
		// hint. If every used section is done, no hint is spent.
		for (int i = 0; i < mSectionUsed.Length; ++i)
		{
			if (mSectionUsed[i] && !mSectionDone[i])
			{
				PaintFillDetails details = new PaintFillDetails();
				details.sectionPaletteIndex = (sbyte)i;
				details.paletteIndexUsed = (sbyte)i;
				details.paletteColorUsed = mLevel.palette[i];
				MessageKit<PaintFillDetails>.post(Events.GameEvents.HintFill, details);
				Player.instance.UseHint();
				MessageKit.post(Events.GameEvents.UseUpHint);
				return;
			}
		}
	}

	void OnGameBackButton()
	{
		// Back first leaves share mode; only a press outside share mode leaves the level.
		if (mSharing)
		{
			mSharing = false;
			MessageKit.post(Events.UIEvents.DeactivateShareMode);
			return;
		}
		GotoLevelSelect();
	}

	void GotoLevelSelect()
	{
		MessageKit.post(Events.UIEvents.CloseGameCompleteScreen);
		MessageKit.post(Events.UIEvents.TransitionFromGameToLevelSelect);
	}

	void OnTransitionToLevelSelectComplete()
	{
		// The state changes only once the transition reports complete; end then removes the
		// observers.
		_machine.changeState<MainMenuState>();
	}

	void OnGotoNextLevel()
	{
		// The sign-in prompt replaces the first next-level of a session; its buttons go on to
		// the next available level themselves.
		bool firstTime = !mAskedSignIn;
		mAskedSignIn = true;
		if (firstTime && !GameConfig.instance.AMAZON_BUILD && !Social.localUser.authenticated && GameConfig.instance.ShowGooglePlayGamesPopUp())
		{
			MessageKit.post(Events.UIEvents.BringInAndroidGPGLoginPopUp);
			return;
		}
		// The next level loads only after the screenshot, in OnLevelTransitionScreenShotTaken.
		MessageKit.post(Events.UIEvents.TakeLevelTransitionScreenshot);
	}

	void OnLevelTransitionScreenShotTaken()
	{
		mNextLevelTransition = true;
		MessageKit.post(Events.UIEvents.CloseGameCompleteScreen);
		MessageKit.post(Events.GameEvents.LoadNextLevel);
	}

	void OnReplayLevel()
	{
		Player player = Player.instance;
		GameConfig config = GameConfig.instance;
		// Same rule as GameCompleteUI.OnGameCompleted used to pick the replay icon, with the
		// furthest logo as it was then.
		int sessionOrLevel = player.GetSessionOrLevelDependingOnConfig();
		bool showsReplay = sessionOrLevel >= config.GetSessionsRequiredToRequireRewardVideosToReplay();
		if (mFurthestLogo && config.GetFurthestLogoFreeReplayEnabled())
			showsReplay = false;
		// For example, with an iteration of 3 and 2 replays used this session, (2 + 1) % 3 == 0,
		// so this replay shows the cost icon.
		bool costIcon = config.ShowReplayPopUpOnSessionNumber() > 0 && sessionOrLevel >= config.ShowReplayPopUpOnSessionNumber() && (player.ReplaysUsedThisSession() + 1) % config.ReplayIterationToShowReplayPopUp() == 0;

		// There are three outcomes: a free replay, a replay paid with an owned replay when the
		// cost icon shows, or a wait for a rewarded video.
		if (!showsReplay)
		{
			ReplayLevel();
		}
		else if (costIcon && player.ReplaysOwned() > 0)
		{
			player.UseReplay();
			ReplayLevel();
		}
		else
		{
			// ReplayLevel then runs from OnRewardedVideoShown, unless OnVideoDropped clears the
			// wait first.
			mWaitingReplayVideo = true;
			MessageKit.post(Events.UIEvents.ShowReplayLogoPopUp);
		}
	}

	void ReplayLevel()
	{
		LevelData level = mLevel;
		MessageKit.post(Events.UIEvents.CloseGameCompleteScreen);
		// The cache event is posted before LoadLevel, because StartLevel reads the level back from
		// CurrentLevelDataHolder.
		MessageKit<LevelData>.post(Events.GameEvents.CacheCurrentLevelData, level);
		MessageKit<LevelData>.post(Events.GameEvents.LoadLevel, level);
		Player.instance.IncrementReplaysUsedThisSession();
	}

	void OnShareGame()
	{
		// Colouring mode sends null colours. Puzzle mode sends the palette shuffled, and a
		// one-colour palette is padded to two copies of that colour.
		List<Color> colours = null;
		if (!mColouring)
		{
			colours = new List<Color>(mLevel.palette);
			GameUtils.Shuffle(colours);
			if (colours.Count < 2)
				colours.Add(colours[0]);
		}
		mSharing = true;
		MessageKit<List<Color>>.post(Events.UIEvents.UpdateShareColours, colours);
		MessageKit.post(Events.UIEvents.ActivateShareMode);
	}

	void OnSwapPalette()
	{
		if (mVideoRequiredToSwap)
		{
			mWaitingPaletteVideo = true;
			MessageKit<string>.post(Events.AdEvents.ShowRewardedVideo, "Palette");
			return;
		}
		MessageKit.post(Events.UIEvents.InitiatePaletteSwap);
	}

	void OnRewardedVideoShown()
	{
		// Both waits are checked. The palette branch also resets the timer and the video
		// requirement, so swaps are free again for another refresh period.
		if (mWaitingPaletteVideo)
		{
			mWaitingPaletteVideo = false;
			mVideoRequiredToSwap = false;
			mSwapTimer = 0.0f;
			MessageKit<bool>.post(Events.UIEvents.SetVideoRequiredToPaletteSwap, false);
			MessageKit.post(Events.UIEvents.InitiatePaletteSwap);
		}
		if (mWaitingReplayVideo)
		{
			mWaitingReplayVideo = false;
			ReplayLevel();
		}
	}

	/// <summary>
	/// A closed pop-up or a missing video ends the wait, so a later video for something else does
	/// not replay or swap.
	/// </summary>
	void OnVideoDropped()
	{
		mWaitingReplayVideo = false;
		mWaitingPaletteVideo = false;
	}

	void OnFinishZoomTutorial()
	{
		Player.instance.SetTutorialFinished();
		MessageKit.post(Events.OnlineEvent.TrackZoomAchievement);
	}
}
