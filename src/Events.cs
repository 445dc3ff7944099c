/*
 * Integer event codes, grouped into nested static classes with one block of numbers per area: UI
 * from 1000, game from 2001, ads from 3000, purchases from 4000, cheats from 5000 and online from
 * 6000. The blocks do not overlap, so a code's value also tells which area it belongs to.
 * ButtonEvents is the one enum, numbered from 0 and so below every block. Being const, each value
 * is copied into calling code when that code is compiled.
 */
using UnityEngine;

public static class Events
{
	/// <summary>
	/// Ad codes run from 3000 to 3017. 3009 is unassigned and separates the status codes from the
	/// Request/Display group that starts at 3010, so 3009 or 3018 can take a new ad code without a
	/// clash.
	/// </summary>
	public static class AdEvents
	{
		public const int ShowRewardedVideo = 3000;
		public const int RewardedVideoShown = 3001;
		public const int LoadRewardedVideo = 3002;
		public const int NoRewardVideoAvailable = 3003;
		public const int ShowInterstitial = 3004;
		public const int ShowBanner = 3005;
		
		public const int RewardVideoReady = 3006;
		public const int RewardVideoNotReady = 3007;
		public const int PreRewardPlayerWithItem = 3008;

		public const int RequestRewardVideo = 3010;
		public const int RequestInterstitial = 3011;
		public const int DisplayRewardVideo = 3012;
		public const int DisplayInterstitial = 3013;
		public const int CreateBanner = 3014;
		public const int DisplayBanner = 3015;

		public const int ShowVideoError = 3016;
		public const int ReturnToGameplay = 3017;
	}

	/// <summary>
	/// Unlike the other groups, this is an enum with implicit values. Only NewGame is pinned, to 0,
	/// and each later member takes the previous value plus one, so GenericPopUpButton2 is 24.
	/// Inserting a member before the end shifts every later value by one and changes what any
	/// stored integer means, so new buttons belong at the end.
	/// </summary>
	public enum ButtonEvents
	{
		NewGame = 0,
		FloodFill,
		ShareGame,
		GameBackButton,
		SettingsButton,
		Hint,
		CompleteScreenContinue,
		FreeHintWatchVideo,
		CloseHintStore,
		ReplayLevel,
		GenericPopUpButton1,
		CloseReplayLogoPopUp,
		WatchVideoAd,
		Contact,
		CloseSettings,
		ShareMainMenu,
		CoinPressed,
		SwapPalette,
		CloseReplayShop,
		ReplayWatchVideo,
		LoadAchievements,
		LoadLeaderboards,
		GooglePlayGamesPopUpCancel,
		GooglePlayLogin,
		/// <summary>
		/// GenericPopUpButton1 is 10 and this member is 24, so the two pop-up buttons do not have
		/// consecutive values.
		/// </summary>
		GenericPopUpButton2
	};

	/// <summary>
	/// Cheat codes run from 5000 to 5005. LoadTutorial here is 5005, which is not the same code as
	/// GameEvents.LoadTutorial (2030).
	/// </summary>
	public static class CheatEvents
	{
		public const int COMPLETE_GAME = 5000;
		public const int UnlockLevels = 5001;
		public const int FakeUnlockLevel = 5002;
		public const int FakeColoringMode = 5003;
		public const int FakeColorUnlock = 5004;
		public const int LoadTutorial = 5005;
	}
	
	/// <summary>
	/// Game codes start at 2001, not 2000, and run without gaps to 2034. NewGame here is 2001 and
	/// has no tie to ButtonEvents.NewGame, which is 0.
	/// </summary>
	public static class GameEvents
	{ 
		public const int NewGame = 2001;
		public const int PaintedSection = 2002;
		public const int LoadLevel = 2003;
		public const int CacheCurrentLevelData = 2004;
		public const int LoadMaskTexture = 2005;
		public const int LoadPixelLockData = 2006;
		/// <summary>
		/// RewardCoins (2007) and RewardCoin (2008) differ only by the final s, so a typo selects
		/// the other code without any compile error.
		/// </summary>
		public const int RewardCoins = 2007;
		public const int RewardCoin = 2008;
		public const int PaintFill = 2009;
		public const int CheckForCompletedSection = 2010;
		public const int LoseCoin = 2011;
		public const int GameCompleted = 2012;
		public const int UpdatePaintingTextureReference = 2013;
		public const int HintFill = 2014;
		public const int UseUpHint = 2015;
		public const int UpdateMaxLevels = 2016;
		public const int ReceivedGameConfig = 2017;
		public const int PrefillColors = 2018;
		public const int LoadNextLevel = 2019;
		public const int NewStarsEarned = 2020;
		public const int GotoNextLevel = 2021;
		public const int GotoLevelSelect = 2022;
		public const int ShareImage = 2023;
		public const int FinishSharingImage = 2024;
		public const int SendNotification = 2025;
		/// <summary>
		/// Names mix the spellings colour and color (SetColouringMode, PrefillColors,
		/// PrefillCustomColours), so check the exact name when you refer to a code.
		/// </summary>
		public const int SetColouringMode = 2026;
		public const int PrefillCustomColours = 2027;
		public const int PrefillColorsNotHint = 2028;
		public const int UpdatedGameConfig = 2029;
		public const int LoadTutorial = 2030;
		public const int LoadFirstLevel = 2031;
		public const int PlayNextAvailableLevel = 2032;
		public const int StoragePermissionResult = 2033;
		public const int PaintFilling = 2034;
	}

	/// <summary>
	/// Purchase codes run from 4000 to 4008 with no gaps.
	/// </summary>
	public static class IAPEvent
	{ 
		public const int PurchaseItem = 4000;
		public const int LoadProducts = 4001;
		public const int ProductsLoaded = 4002;
		public const int ItemPurchased = 4003;
		public const int PurchaseError = 4004;
		public const int LoadIAPPacksFromParse = 4005;
		public const int UpdateLocale = 4006;
		public const int ColourModePackAvailable = 4007;
		public const int ShowNextLevelCheckIAP = 4008;
	}

	/// <summary>
	/// Online codes run from 6000 to 6010 with no gaps.
	/// </summary>
	public static class OnlineEvent
	{ 
		public const int TrackLogoAchievement = 6000;
		public const int TrackLeaderboardScore = 6001;
		public const int TrackZoomAchievement = 6002;
		public const int TrackSectionCompletedAchievement = 6003;
		public const int Track5ColourLogoAchievement = 6004;
		public const int RegisterForPush = 6005;
		public const int SignIn = 6006;
		public const int GooglePlaySignedIn = 6007;
		public const int GooglePlaySignedOut = 6008;
		public const int GetDeviceToken = 6009;
		public const int UpdateDeviceToken = 6010;
	}

	/// <summary>
	/// UI codes start at 1000. 1004 is skipped between PaintMove (1003) and PaintSelected (1005),
	/// so 58 members span 1000 to 1058, and 1004 is also free for a new code.
	/// </summary>
	public static class UIEvents
	{ 
		public const int MainMenu = 1000;
		public const int PaintStart = 1001;
		public const int PaintStop = 1002;
		public const int PaintMove = 1003;
		public const int PaintSelected = 1005;
		public const int PinchZoom = 1006;
		public const int Pan = 1007;
		public const int PaintButtonSelected = 1008;
		public const int TouchReleased = 1009;
		public const int EnableMainMenuUI = 1010;
		public const int EnableMainGameUI = 1011;
		public const int RefreshHintAmount = 1012;
		public const int ShowHintStore = 1013;
		public const int ShowHint = 1014;
		public const int PauseFill = 1015;
		public const int DoneFilling = 1016;
		public const int RefreshLevelSelect = 1017;
		public const int TransitionFromLevelSelectToGame = 1018;
		public const int TransitionStoreFromPos = 1019;
		public const int TransitionStoreFromButton = 1020;
		public const int TransitionFromGameToLevelSelect = 1021;
		public const int DisablePaletteColor = 1022;
		public const int RecalculateLevelSelectBoundary = 1023;
		public const int RefreshCoinAmount = 1024;
		public const int RefreshCoinAmountInstantly = 1025;
		public const int TransitionFromLevelSelectToGameComplete = 1026;
		public const int TakeLevelTransitionScreenshot = 1027;
		public const int LevelTransitionScreenShotTaken = 1028;
		public const int StartLevelTransition = 1029;
		public const int CloseGameCompleteScreen = 1030;
		public const int LevelSelectReady = 1031;
		public const int PanToLastUnlockedLevel = 1032;
		public const int JustUnlockedLevelSection = 1033;
		public const int PanLevelSelectToLocalPosition = 1034;
		public const int ShowGenericPopUp = 1035;
		public const int UpdateStoresWithIAP = 1036;
		public const int ShowReplayLogoPopUp = 1037;
		public const int DisableReplayButtons = 1038;
		public const int ActivateShareMode = 1039;
		public const int DeactivateShareMode = 1040;
		public const int PrepareShareColours = 1041;
		public const int UpdateShareColours = 1042;
		public const int LoadNewColouringPalette = 1043;
		public const int CustomColourSelected = 1044;
		public const int InitiatePaletteSwap = 1045;
		public const int SetVideoRequiredToPaletteSwap = 1046;
		public const int ShowReplayStore = 1047;
		public const int RefreshReplayAmount = 1048;
		public const int TouchMove = 1049;
		public const int JustUnlockedColoringSection = 1050;
		public const int EnableBackButton = 1051;
		public const int BringInAndroidGPGLoginPopUp = 1052;
		public const int ForcePanLevelSelectToLocalPosition = 1053;
		public const int TransitionFromGameToLevelSelectComplete = 1054;
		public const int RecalculateAvailableLevelSelectBoundary = 1055;
		public const int ShiftClouds = 1056;
		public const int ShowShareLink = 1057;
		/// <summary>
		/// Highest UI code so far; the next free number in this block is 1059.
		/// </summary>
		public const int FinishZoomTutorial = 1058;

	}
}
