/*
 * Drives the level-complete screen entirely through MessageKit events subscribed in Awake and
 * removed in OnDestroy. On GameCompleted it sets up the share, replay and continue buttons from
 * the result and the player config. It then chains a camera flash, a polaroid fly-in, staggered
 * star animations with coin flights to the coin header, and finally unlocks Continue. A completion
 * that arrives while a hint is showing is stored and replayed from Update once the hint ends. The
 * same root also hosts a share mode and a Google Play Games login pop-up, which reuse the overlay
 * and polaroid and change where Continue leads.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;

public class GameCompleteUI : MonoBehaviour {
	/// <summary>
	/// Base time unit for the result animation: stars start at odd multiples of it (0.3, 0.9, 1.5
	/// s), and coin bursts start at even multiples (0.6, 1.2, 1.8 s).
	/// </summary>
	const float STAR_ANIMATION_DURATION = 0.3f;

	public tk2dSprite backgroundOverlay;
	public tk2dSprite cameraFlash;
	public GameObject polaroidRoot;
	public Renderer paintingCopy;
	public List<CompleteGameStar> stars;
	public GameObject bottomBar;
	public GameObject root;	
	public Transform coinHeaderPosition;
	public tk2dRadialSprite continueCircle;
	public BoxCollider2D continueButtonCollider;	
	public GameObject shareButton;
	public GameObject replayButton;
	public GameObject continueButton;
	public tk2dSprite continueButtonSprite;
	public GameObject replayVideoIcon;
	public tk2dSprite replayButtonSprite;
	public BoxCollider2D replayButtonCollider;
	public GameObject shareRoot;
	public GameObject googlePlayIcon;
	public GameObject appleStoreIcon;	
	public tk2dSprite sharePaletteIcon1;
	public tk2dSprite sharePaletteIcon2;
	public TMPro.TextMeshPro shareQuestion;
	public GameObject loadReplayShopRoot;
	public GameObject tickIcon;
	public TMPro.TextMeshPro replayAmount;
	public TMPro.TextMeshPro colorinStamp;
	public TMPro.TextMeshPro replayHeader;
	public TMPro.TextMeshPro continueHeader;

	public GameObject androidTrophy;
	public GameObject cancelButton;	
	public GameObject googleLoginButton;
	public GameObject playButton;

	/// <summary>
	/// Captured in Awake so that each fly-in can start off-screen and tween back to the authored
	/// layout.
	/// </summary>
	Vector3 mOriginalPolaroidPos;
	/// <summary>
	/// Authored overlay colour; fly-ins clear its alpha first and then tween back to this value.
	/// </summary>
	Color mOriginalOverlayColor;
	/// <summary>
	/// Last result received, kept so that a deferred completion can be replayed and so that the
	/// star logic can read it after the tweens.
	/// </summary>
	MainGameState.ColoredCorrect mHowManyCorrect;
	bool mShowingHint;
	/// <summary>
	/// Set when a completion arrives during a hint; Update consumes it once mShowingHint is false.
	/// </summary>
	bool mCompletionQueued;
	/// <summary>
	/// Authored local position of each filled star, index-aligned with stars, used as the end point
	/// in AnimateStar.
	/// </summary>
	List<Vector3> mStarsOriginalPos;
	/// <summary>
	/// Read when the polaroid lands, so the value held at that moment decides which stars pay
	/// coins.
	/// </summary>
	int mNewStarsEarned;
	/// <summary>
	/// True for any result better than MORE_THAN_TWO_WRONG; Continue then goes to the next level
	/// instead of level select.
	/// </summary>
	bool mEarnedStars;
	/// <summary>
	/// Lets leaving share mode return to the results layout instead of hiding the whole screen;
	/// OnNewGame clears it.
	/// </summary>
	bool mInEndGameState;
	bool mInColouringMode;
	/// <summary>
	/// Set by the login pop-up and cleared by every completion; while it is set, Continue signs in
	/// and plays the next available level.
	/// </summary>
	bool mInAndroidTrophyMode;

	void Awake() {
		GameUtils.Assert( cameraFlash, "assert failed" );
		GameUtils.Assert( paintingCopy, "assert failed" );
		GameUtils.Assert (polaroidRoot, "assert failed");
		GameUtils.Assert (backgroundOverlay, "assert failed");
		GameUtils.Assert (bottomBar, "assert failed");
		GameUtils.Assert (root, "assert failed");		
		GameUtils.Assert (coinHeaderPosition, "assert failed");
		GameUtils.Assert (continueCircle, "assert failed");
		GameUtils.Assert (continueButtonCollider, "assert failed");
		GameUtils.Assert (shareButton, "assert failed");
		GameUtils.Assert (replayButton, "assert failed");
		GameUtils.Assert (continueButton, "assert failed");
		GameUtils.Assert (continueButtonSprite, "assert failed");
		GameUtils.Assert (replayVideoIcon, "assert failed");
		GameUtils.Assert (replayButtonSprite, "assert failed");
		GameUtils.Assert (replayButtonCollider, "assert failed");
		GameUtils.Assert (shareRoot, "assert failed");
		GameUtils.Assert (googlePlayIcon, "assert failed");
		GameUtils.Assert (appleStoreIcon, "assert failed");
		GameUtils.Assert (sharePaletteIcon1, "assert failed");
		GameUtils.Assert (sharePaletteIcon2, "assert failed");
		GameUtils.Assert (shareQuestion, "assert failed");
		GameUtils.Assert (colorinStamp, "assert failed");
		GameUtils.Assert (replayHeader, "assert failed");
		GameUtils.Assert (continueHeader, "assert failed");
		GameUtils.Assert (androidTrophy, "assert failed");
		GameUtils.Assert (cancelButton, "assert failed");
		GameUtils.Assert (googleLoginButton, "assert failed");
		GameUtils.Assert (playButton, "assert failed");

		// Each observer added here has a matching removal in OnDestroy, so a new subscription
		// needs an entry in both places.
		MessageKit.addObserver(Events.GameEvents.NewGame, OnNewGame);
		MessageKit<MainGameState.ColoredCorrect>.addObserver( Events.GameEvents.GameCompleted, OnGameCompleted );
		MessageKit.addObserver(Events.UIEvents.ShowHint, OnShowHint);
		MessageKit<Material>.addObserver(Events.GameEvents.UpdatePaintingTextureReference, OnUpdatePaintingTextureReference);
		MessageKit.addObserver((int)Events.ButtonEvents.CompleteScreenContinue, OnCompleteScreenContinue);
		MessageKit.addObserver((int)Events.ButtonEvents.GooglePlayGamesPopUpCancel, OnGooglePlayGamesPopUpCancel);
		MessageKit.addObserver(Events.UIEvents.DoneFilling, OnDoneFilling);
		MessageKit.addObserver(Events.UIEvents.CloseGameCompleteScreen, OnCloseGameCompleteScreen);
		MessageKit<int>.addObserver(Events.GameEvents.NewStarsEarned, OnNewStarsEarned);
		MessageKit.addObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
		MessageKit.addObserver(Events.UIEvents.DisableReplayButtons, OnDisableReplayButtons);
		MessageKit.addObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
		MessageKit.addObserver(Events.UIEvents.ActivateShareMode, OnActivateShareMode);
		MessageKit.addObserver(Events.UIEvents.DeactivateShareMode, OnDeactivateShareMode);
		MessageKit<List<Color>>.addObserver(Events.UIEvents.UpdateShareColours, OnUpdateShareColours);
		MessageKit<bool>.addObserver(Events.GameEvents.SetColouringMode, SetColouringMode);
		MessageKit.addObserver(Events.UIEvents.RefreshReplayAmount, OnRefreshReplayAmount);
		MessageKit.addObserver(Events.UIEvents.BringInAndroidGPGLoginPopUp, OnBringingGPGLoginPopUp);


		// Snapshots are taken before any tween moves these objects, because every later fly-in
		// animates back to them.
		mOriginalPolaroidPos = polaroidRoot.transform.localPosition;

		mOriginalOverlayColor = backgroundOverlay.color;

		mStarsOriginalPos = new List<Vector3>();
		// Star handling indexes stars 0 to 2, so a three-star result needs at least three entries
		// in this list.
		for (int i = 0; i < stars.Count; ++i) {
			mStarsOriginalPos.Add (stars [i].GetFilledStar ().transform.localPosition);
		}

		// Both headers start hidden, and OnGameCompleted shows at most one of them, based on the
		// result and the player's country.
		continueHeader.gameObject.SetActive(false);
		replayHeader.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {			
		// The screen stays hidden after start-up and appears only through completion, share or
		// login events.
		root.SetActive(false);
		shareRoot.SetActive(false);
	}
	
	void OnDestroy() {
		MessageKit.removeObserver(Events.GameEvents.NewGame, OnNewGame);
		MessageKit<MainGameState.ColoredCorrect>.removeObserver( Events.GameEvents.GameCompleted, OnGameCompleted );
		MessageKit.removeObserver(Events.UIEvents.ShowHint, OnShowHint);
		MessageKit<Material>.removeObserver(Events.GameEvents.UpdatePaintingTextureReference, OnUpdatePaintingTextureReference);
		MessageKit.removeObserver((int)Events.ButtonEvents.CompleteScreenContinue, OnCompleteScreenContinue);
		MessageKit.removeObserver((int)Events.ButtonEvents.GooglePlayGamesPopUpCancel, OnGooglePlayGamesPopUpCancel);
		MessageKit.removeObserver(Events.UIEvents.DoneFilling, OnDoneFilling);
		MessageKit.removeObserver(Events.UIEvents.CloseGameCompleteScreen, OnCloseGameCompleteScreen);
		MessageKit<int>.removeObserver(Events.GameEvents.NewStarsEarned, OnNewStarsEarned);
		MessageKit.removeObserver(Events.AdEvents.NoRewardVideoAvailable, OnNoRewardVideoAvailable);
		MessageKit.removeObserver(Events.UIEvents.DisableReplayButtons, OnDisableReplayButtons);
		MessageKit.removeObserver(Events.AdEvents.RewardedVideoShown, OnRewardedVideoShown);
		MessageKit.removeObserver(Events.UIEvents.ActivateShareMode, OnActivateShareMode);
		MessageKit.removeObserver(Events.UIEvents.DeactivateShareMode, OnDeactivateShareMode);
		MessageKit<List<Color>>.removeObserver(Events.UIEvents.UpdateShareColours, OnUpdateShareColours);
		MessageKit<bool>.removeObserver(Events.GameEvents.SetColouringMode, SetColouringMode);
		MessageKit.removeObserver(Events.UIEvents.RefreshReplayAmount, OnRefreshReplayAmount);
		MessageKit.removeObserver(Events.UIEvents.BringInAndroidGPGLoginPopUp, OnBringingGPGLoginPopUp);
	}

	/// <summary>
	/// The flag is cleared before the call so that the deferred completion runs only once.
	/// </summary>
	void Update(){
		if (mCompletionQueued && !mShowingHint){
			mCompletionQueued = false;
			OnGameCompleted (mHowManyCorrect);
		}
	}
			
	void OnNewGame() {
		mShowingHint = false;
		mInEndGameState = false;
		root.SetActive(false);
	}

	/// <summary>
	/// In login pop-up mode Continue hides the screen and chains sign-in and the next level;
	/// otherwise the route depends on whether stars were earned.
	/// </summary>
	void OnCompleteScreenContinue(){
		if (mInAndroidTrophyMode) {
			root.SetActive (false);	
			MessageKit.post (Events.OnlineEvent.SignIn);
			MessageKit.post (Events.GameEvents.PlayNextAvailableLevel);
		} else {
			if (mEarnedStars == true) {
				MessageKit.post (Events.GameEvents.GotoNextLevel);
			} else {
				MessageKit.post (Events.GameEvents.GotoLevelSelect);
			}
		}
	}

	void OnNewStarsEarned(int newStarsEarned){
		mNewStarsEarned = newStarsEarned;
	}

	/// <summary>
	/// Resets pop-up mode and re-enables the back button before any deferral, so these take effect
	/// even when a hint delays the animation.
	/// </summary>
	void OnGameCompleted( MainGameState.ColoredCorrect correct ) {
		mInAndroidTrophyMode = false;

		MessageKit<bool>.post (Events.UIEvents.EnableBackButton, true);

		mInEndGameState = true;
		mHowManyCorrect = correct;

		cancelButton.SetActive (false);
		paintingCopy.gameObject.SetActive(true);
		googleLoginButton.SetActive (false);
		playButton.SetActive (true);

		// The result and end-game flag are already stored at this point, so Update can replay this
		// call and share mode can restore the layout.
		if (mShowingHint) {
			mCompletionQueued = true;
			return;
		}

		// A failing result offers Share instead of Replay; the replay header also requires an
		// English-speaking country.
		if (mHowManyCorrect == MainGameState.ColoredCorrect.MORE_THAN_TWO_WRONG) {
			shareButton.SetActive (true);
			replayButton.SetActive (false);
			replayHeader.gameObject.SetActive (false);
		} else {
			shareButton.SetActive (false);
			replayButton.SetActive (true);
			if (Player.instance.IsPlayerInEnglishCountry ()) {
				replayHeader.gameObject.SetActive (true);
			}
		}

		// On failure Continue is grey and clickable at once. On success it turns green but stays
		// disabled until OnCompleteLoading runs after the stars finish.
		if( mHowManyCorrect == MainGameState.ColoredCorrect.MORE_THAN_TWO_WRONG) {
			mEarnedStars = false;
			continueButtonCollider.enabled = true;
			continueButtonSprite.color = new Color32 (119, 119, 119, 255);
			continueHeader.gameObject.SetActive (false);
		} else {
			mEarnedStars = true;
			continueButtonCollider.enabled = false;
			continueButtonSprite.color = new Color32 (52, 222, 88, 255);
			if (Player.instance.IsPlayerInEnglishCountry ()) {
				continueHeader.gameObject.SetActive (true);
			}
		}

		// Replay needs an unlock once the session or level count reaches the configured threshold.
		// It is waived when the completed stageIndex equals the player's current level index and
		// the config flag is on.
		bool showsReplay = Player.instance.GetSessionOrLevelDependingOnConfig () >= GameConfig.instance.GetSessionsRequiredToRequireRewardVideosToReplay ();
		LevelData levelData = CurrentLevelDataHolder.instance.GetCurrentLevelData ();
		if (levelData.stageIndex == Player.instance.GetCurrentLevelIndex () && GameConfig.instance.GetFurthestLogoFreeReplayEnabled ()) {
			showsReplay = false;
		}

		if (showsReplay) {
			bool showingReplayCostIcon = false;
			// The shop icon appears only when the pop-up session is configured (above 0), that
			// session has been reached, and the next replay number divides evenly by the
			// iteration. Example: iteration 3 with 2 replays used gives (2+1)%3 == 0, so the icon
			// shows.
			if ((GameConfig.instance.ShowReplayPopUpOnSessionNumber() > 0) && (Player.instance.GetSessionOrLevelDependingOnConfig() >= GameConfig.instance.ShowReplayPopUpOnSessionNumber()) && ((Player.instance.ReplaysUsedThisSession() + 1) % GameConfig.instance.ReplayIterationToShowReplayPopUp() == 0)){
				showingReplayCostIcon = true;
			}
			if (showingReplayCostIcon) {
				replayVideoIcon.SetActive (false);
				loadReplayShopRoot.SetActive (true);
				// With zero replays owned, a tick shows in place of a count; OnRefreshReplayAmount
				// repeats this logic for later updates.
				if (Player.instance.ReplaysOwned () == 0) {
					tickIcon.SetActive (true);
					replayAmount.text = string.Empty;
				} else {
					tickIcon.SetActive (false);
					replayAmount.text = Player.instance.ReplaysOwned ().ToString ();
				}
			} else {
				replayVideoIcon.SetActive (true);
				loadReplayShopRoot.SetActive (false);
			}

		} else {
			replayVideoIcon.SetActive (false);
			loadReplayShopRoot.SetActive (false);
		}

		// The root becomes visible with the overlay and polaroid hidden; they appear only once the
		// flash finishes.
		root.SetActive(true);

		backgroundOverlay.gameObject.SetActive(false);
		polaroidRoot.SetActive(false);
		bottomBar.SetActive (true);
		shareRoot.SetActive (false);
		androidTrophy.SetActive (false);

		// The continue ring starts empty and is filled by a tween scheduled after the stars.
		continueCircle.VisibleAmount = 0.0f;
		cameraFlash.color = ColorUtil.ClearAlpha (cameraFlash.color);			
		// t fades the flash back to the colour cleared just above, over 0.45 s, and then calls
		// BringInPolaroid. It is built first because the 0.1 s flash-to-white tween chains to it,
		// and only that first tween is started.
		Prime31.ZestKit.ITween<Color> t = Prime31.ZestKit.PropertyTweens.colorPropertyTo(cameraFlash, "color", cameraFlash.color, 0.45f ).setCompletionHandler( BringInPolaroid );
		Prime31.ZestKit.PropertyTweens.colorPropertyTo (cameraFlash, "color", Color.white, 0.1f).setNextTween (t).start ();

	}

	/// <summary>
	/// Fades the overlay in, resets the stars to active but unfilled, and flies the polaroid up
	/// from y = -15 with a half turn. The position tween's completion starts the star sequence.
	/// Stars are reactivated because the login pop-up deactivates them.
	/// </summary>
	void BringInPolaroid(Prime31.ZestKit.ITween<Color> tween){
		backgroundOverlay.gameObject.SetActive(true);

		backgroundOverlay.color = ColorUtil.ClearAlpha (backgroundOverlay.color);
		Prime31.ZestKit.PropertyTweens.colorPropertyTo (backgroundOverlay, "color", mOriginalOverlayColor, 0.5f).setDelay (0.1f).start ();

		for (int i = 0; i < stars.Count; ++i) {
			stars [i].gameObject.SetActive (true);
			stars [i].ShowStar (false);
		}

		polaroidRoot.SetActive(true);
		polaroidRoot.transform.localPosition = new Vector3( 0, -15.0f, mOriginalPolaroidPos.z);
		polaroidRoot.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -180.0f);		

		polaroidRoot.transform.ZKlocalRotationTo( Quaternion.identity, 0.5f).setDelay (0.1f).start ();
		polaroidRoot.transform.ZKlocalPositionTo( mOriginalPolaroidPos, 0.5f).setDelay (0.1f).setCompletionHandler( OnCompleteBringInPolaroidGameComplete).start ();
	}
				
	/// <summary>
	/// Maps the result to 0 to 3 stars, animates each star with an optional four-coin burst, then
	/// schedules the Continue unlock and the ring fill. With zero stars nothing is scheduled, and
	/// Continue was already enabled in OnGameCompleted.
	/// </summary>
	void OnCompleteBringInPolaroidGameComplete( Prime31.ZestKit.ITween<Vector3> tween ) {
		int starCount = 0;
		switch (mHowManyCorrect) {
		case MainGameState.ColoredCorrect.MORE_THAN_TWO_WRONG:
			starCount = 0;
			break;
		case MainGameState.ColoredCorrect.TWO_WRONG:
			starCount = 1;
			break;
		case MainGameState.ColoredCorrect.ONE_WRONG:
			starCount = 2;
			break;
		case MainGameState.ColoredCorrect.ALL_CORRECT:
			starCount = 3;
			break;
		}

		// totalDuration delays the ring fill. Example: three stars, all new, gives (0.45 + 0.45) +
		// (0.6 + 0.6) + (0.9 + 0.9) = 3.9 s; with no new stars it is 0.45 + 0.6 + 0.9 = 1.95 s.
		float totalDuration = 0.0f;
		float coinDelay = 0.0f;
		if (starCount > 0) {
			AnimateStar (0, STAR_ANIMATION_DURATION, STAR_ANIMATION_DURATION);
			coinDelay = STAR_ANIMATION_DURATION * 2;
			// Coins only for newly earned stars: star k (1-based) pays when mNewStarsEarned + k >
			// starCount. Example: 3 stars with 1 new pays only the third star.
			if ((mNewStarsEarned + 1 - starCount) > 0) {
				SpawnCoin (stars [0].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay);
				SpawnCoin (stars [0].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.1f);
				SpawnCoin (stars [0].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.2f);
				SpawnCoin (stars [0].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.3f);
				totalDuration += STAR_ANIMATION_DURATION + 0.15f;
			}
			totalDuration += STAR_ANIMATION_DURATION + 0.15f;
		}

		if (starCount > 1) {
			AnimateStar (1, STAR_ANIMATION_DURATION * 3, STAR_ANIMATION_DURATION);
			coinDelay = STAR_ANIMATION_DURATION * 4;
			if ((mNewStarsEarned + 2 - starCount) > 0) {
				SpawnCoin (stars [1].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay);
				SpawnCoin (stars [1].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.1f);
				SpawnCoin (stars [1].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.2f);
				SpawnCoin (stars [1].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.3f);
				totalDuration += STAR_ANIMATION_DURATION * 2;
			}
			totalDuration += STAR_ANIMATION_DURATION * 2;
		}

		if (starCount > 2) {
			AnimateStar (2, STAR_ANIMATION_DURATION * 5, STAR_ANIMATION_DURATION);
			coinDelay = STAR_ANIMATION_DURATION * 6;
			if ((mNewStarsEarned + 3 - starCount) > 0) {
				SpawnCoin (stars [2].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay);
				SpawnCoin (stars [2].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.1f);
				SpawnCoin (stars [2].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.2f);
				SpawnCoin (stars [2].GetFilledStar ().transform.position, coinHeaderPosition.position, coinDelay + 0.3f);
				totalDuration += STAR_ANIMATION_DURATION * 3;
			}
			totalDuration += STAR_ANIMATION_DURATION * 3;
		}

		// This 0.1 s rotation tween on the screen's own transform calls OnCompleteLoading after
		// coinDelay, the start time of the last star's coin burst (0.6, 1.2 or 1.8 s).
		if (starCount != 0) {
			base.gameObject.transform.ZKlocalRotationTo (Quaternion.identity, 0.1f).setDelay (Mathf.Max (coinDelay, 0.0f)).setCompletionHandler (OnCompleteLoading).start ();
			// The ring fills over one second once totalDuration has elapsed.
			Prime31.ZestKit.PropertyTweens.floatPropertyTo (continueCircle, "VisibleAmount", 1.0f, 1.0f).setDelay (totalDuration).start ();
		}

		// The coin display is refreshed at once, and again as each coin lands.
		MessageKit<int>.post (Events.UIEvents.RefreshCoinAmount, Player.instance.GetCoins());
	}		

	void OnCompleteLoading( ITween<Quaternion> tween ) {		
		continueButtonCollider.enabled = true;
	}

	/// <summary>
	/// Spawns a pooled coin at the star and flies it to the header in 0.3 s after the delay. The
	/// coin is set as tween context so that the completion handler despawns this exact instance.
	/// </summary>
	void SpawnCoin(Vector3 from, Vector3 to, float delay){
		GameObject coin = TrashMan.spawn ("Coin", from);
		coin.transform.ZKpositionTo (to, STAR_ANIMATION_DURATION).setContext (coin).setCompletionHandler (OnCompleteCoinTween).setDelay (delay).start ();
	}

	/// <summary>
	/// Each landing re-reads the player's coin total, so the header catches up coin by coin.
	/// </summary>
	void OnCompleteCoinTween(ITween<Vector3> tween){
		MessageKit<int>.post (Events.UIEvents.RefreshCoinAmount, Player.instance.GetCoins());
		TrashMan.despawn( tween.context as GameObject);
	}
		

	/// <summary>
	/// Snaps the filled star to an offset of (0.1, -0.6), a 20 degree tilt, 1.2 scale and zero
	/// alpha. After the delay it tweens position, rotation, scale and alpha back to rest over the
	/// duration, using the authored position from mStarsOriginalPos.
	/// </summary>
	void AnimateStar(int starIndex, float delay, float duration){
		stars [starIndex].ShowStar (true);
		stars [starIndex].GetFilledStar ().transform.localPosition = new Vector3 (0.1f, -0.6f, 0.0f);
		stars [starIndex].GetFilledStar ().transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 20.0f);
		stars [starIndex].GetFilledStar ().transform.localScale = new Vector3 (1.2f, 1.2f, 1.0f);
		ColorUtil.SetAlpha (stars [starIndex].GetFilledStarSprite (), 0.0f);

		stars [starIndex].GetFilledStar ().transform.ZKlocalPositionTo (mStarsOriginalPos[starIndex], duration).setDelay (delay).start ();
		stars [starIndex].GetFilledStar ().transform.ZKlocalRotationTo (Quaternion.identity, duration).setDelay (delay).start ();
		stars [starIndex].GetFilledStar ().transform.ZKlocalScaleTo (Vector3.one, duration).setDelay (delay).start ();
		Prime31.ZestKit.PropertyTweens.colorPropertyTo (stars [starIndex].GetFilledStarSprite (), "color", ColorUtil.FillAlpha (stars [starIndex].GetFilledStarSprite ().color), duration).setDelay (delay).start ();
	}

	void OnUpdatePaintingTextureReference(Material mat){
		paintingCopy.material = mat;
	}

	void OnCloseGameCompleteScreen(){
		root.SetActive(false);
	}

	/// <summary>
	/// Having no video and having shown one both restore the replay button to white and clickable,
	/// undoing OnDisableReplayButtons.
	/// </summary>
	void OnNoRewardVideoAvailable(){
		Debug.Log ("no reward video available");
		replayButtonSprite.color = Color.white;
		replayButtonCollider.enabled = true;
	}

	void OnDisableReplayButtons(){
		Debug.Log ("disable replay button");
		replayButtonSprite.color = Color.grey;
		replayButtonCollider.enabled = false;
	}

	void OnRewardedVideoShown(){
		Debug.Log ("rewarded video shown");
		replayButtonSprite.color = Color.white;
		replayButtonCollider.enabled = true;
	}

	void OnShowHint(){
		mShowingHint = true;
	}

	void OnCompleteBringInPolaroidHint( Prime31.ZestKit.ITween<Vector3> tween ) {

	}

	/// <summary>
	/// Only clears the hint flag; any queued completion then starts on the next Update.
	/// </summary>
	void OnDoneFilling(){
		if (mShowingHint) {
			mShowingHint = false;
		}
	}

	void OnFinishExiting( Prime31.ZestKit.ITween<Vector3> tween ) {

	}

	void SetColouringMode(bool colouringModeOn){
		mInColouringMode = colouringModeOn;
	}

	/// <summary>
	/// Share mode reuses the root but swaps the bottom bar for the share panel. Store icons are
	/// hidden in a clean build, and the stamp shows only when level data exists and is in colouring
	/// mode.
	/// </summary>
	void OnActivateShareMode(){
		root.SetActive(true);
		shareRoot.SetActive (true);
		bottomBar.SetActive (false);
		androidTrophy.SetActive (false);

		appleStoreIcon.SetActive (true);
		googlePlayIcon.SetActive (true);
		if (GameConfig.instance.IsCleanBuild ()) {
			appleStoreIcon.SetActive (false);
			googlePlayIcon.SetActive (false);
		}

		LevelData levelData = CurrentLevelDataHolder.instance.GetCurrentLevelData ();
		if (levelData != null) {
			if (levelData.colouringMode) {
				colorinStamp.gameObject.SetActive (true);
			} else {
				colorinStamp.gameObject.SetActive (false);
			}
		} else {
			colorinStamp.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The root is hidden first and restored with the results layout only if a completion has been
	/// shown since the last new game.
	/// </summary>
	void OnDeactivateShareMode(){
		root.SetActive(false);

		if (mInEndGameState) {
			root.SetActive(true);
			shareRoot.SetActive(false);
			bottomBar.SetActive(true);
		}
	}

	/// <summary>
	/// Palette icons and the question hide when no colours are given or colouring mode is on;
	/// otherwise at least two colours are read. The spelling of "colour" follows the player's
	/// country.
	/// </summary>
	void OnUpdateShareColours(List<Color> colors){
		if (colors == null || mInColouringMode) {
			sharePaletteIcon1.gameObject.SetActive (false);
			sharePaletteIcon2.gameObject.SetActive (false);
			shareQuestion.gameObject.SetActive(false);
		} else {
			sharePaletteIcon1.gameObject.SetActive (true);
			sharePaletteIcon2.gameObject.SetActive (true);

			sharePaletteIcon1.color = colors [0];
			sharePaletteIcon2.color = colors [1];

			shareQuestion.gameObject.SetActive (true);

			if (Player.instance.IsPlayerInUSA ()) {
				shareQuestion.text = "Which color is next!?";
			} else {
				shareQuestion.text = "Which colour is next!?";
			}
		}
	}

	void OnRefreshReplayAmount(){
		if (Player.instance.ReplaysOwned () == 0) {
			tickIcon.SetActive (true);
			replayAmount.text = string.Empty;
		} else {
			tickIcon.SetActive (false);
			replayAmount.text = Player.instance.ReplaysOwned ().ToString ();
		}
	}

	/// <summary>
	/// The login pop-up appears only when the config allows it.
	/// </summary>
	void OnBringingGPGLoginPopUp(){
		if (GameConfig.instance.ShowGooglePlayGamesPopUp ()) {
			BringInGooglePlayLogin ();
		}
	}

	/// <summary>
	/// Reuses the polaroid fly-in without the painting, stars or replay button, and fills the ring
	/// at once. It sets the trophy-mode flag so that Continue signs in, while Cancel just moves on.
	/// </summary>
	void BringInGooglePlayLogin(){
		mInAndroidTrophyMode = true;
		root.SetActive (true);
		googleLoginButton.SetActive (true);
		playButton.SetActive (false);
		shareButton.SetActive (false);
		continueCircle.VisibleAmount = 1.0f;

		androidTrophy.SetActive (true);
		bottomBar.SetActive (true);
		cancelButton.SetActive (true);
		continueHeader.gameObject.SetActive (false);


		backgroundOverlay.gameObject.SetActive(true);
		backgroundOverlay.color = ColorUtil.ClearAlpha (backgroundOverlay.color);
		Prime31.ZestKit.PropertyTweens.colorPropertyTo (backgroundOverlay, "color", mOriginalOverlayColor, 0.5f).setDelay (0.1f).start ();

		paintingCopy.gameObject.SetActive(false);
		replayButton.SetActive (false);

		for (int i = 0; i < stars.Count; ++i) {
			stars [i].gameObject.SetActive (false);
		}

		polaroidRoot.SetActive(true);
		polaroidRoot.transform.localPosition = new Vector3( 0, -15.0f, mOriginalPolaroidPos.z);
		polaroidRoot.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -180.0f);		

		polaroidRoot.transform.ZKlocalRotationTo( Quaternion.identity, 0.5f).setDelay (0.1f).start ();
		polaroidRoot.transform.ZKlocalPositionTo( mOriginalPolaroidPos, 0.5f).setDelay (0.1f).start ();
	}

	/// <summary>
	/// Cancel skips sign-in and goes straight to the next available level.
	/// </summary>
	void OnGooglePlayGamesPopUpCancel(){
		root.SetActive(false);
		MessageKit.post (Events.GameEvents.PlayNextAvailableLevel);
	}
}
