/*
 * Runs the in-game HUD entirely through MessageKit events, subscribing in Awake and unsubscribing
 * in OnDestroy. Its handlers switch buttons between game mode and colouring mode, fly coins to the
 * coin counter or down to a lose line, and animate the canvas between level select and the game.
 * The two transitions share mTransitionFromPos and mFromLevelButton, which TransitionStoreFromPos
 * and TransitionStoreFromButton must set before the transition messages arrive. Each transition
 * ends by posting its own "Complete" event from a tween completion handler. Google Play sign-in
 * and sign-out messages swap the login button for the achievements and leaderboards buttons.
 */
using UnityEngine;
using Prime31.ZestKit;

public class MainGameUI : MonoBehaviour
{
	public GameObject uiRoot;
	public GameObject coinsRoot;
	public Transform coinsLosePos;
	public tk2dSprite background;
	public GameObject topRoot;
	public GameObject bottomRoot;
	public GameObject canvas;
	public tk2dSprite backgroundCanvas;
    public GameObject transitionRoot;
    public Transform transitionStart;
	public GameObject hintButton;
	public GameObject swapPaletteButton;
	public GameObject gameShareButton;
	public GameObject colouringShareButton;
	public tk2dSprite videoIconForPaletteSwap;
	public GameObject tutorialPrefab;
	public GameObject spiralHintButtonRoot;
	public GameObject englishHintButtonRoot;
    public GameObject achievementsButtonRoot;
    public GameObject leaderboardsButtonRoot;
	public GameObject googlePlayLogin;
	public GameObject backButton;
	public TMPro.TextMeshPro colouringModeLabel;

	/// <summary>
	/// World position the canvas grows from and shrinks back to. TransitionStoreFromPos sets
	/// it, so that message must arrive before a transition. Otherwise the canvas starts at x 0, y
	/// 0.
	/// </summary>
	private Vector3 mTransitionFromPos;

	/// <summary>
	/// Canvas world position captured in Awake, before any tween moves it; the forward transition
	/// flies the canvas back here, and the source button's sprite is placed 15 units below its z.
	/// </summary>
	private Vector3 mOriginalCanvasPos;
	/// <summary>
	/// Level button the current transition started from, or null. It is hidden when the forward
	/// transition completes and shown again by the reverse transition or when OnStoreFromButton
	/// replaces it.
	/// </summary>
	private LevelButton mFromLevelButton;
	private bool mLoadingFirstLevel;

	void Awake()
	{
		// Every serialized reference is checked here, because Start and the handlers dereference
		// them without null checks.
		GameUtils.Assert(uiRoot, "assert failed");
		GameUtils.Assert(coinsRoot, "assert failed");
		GameUtils.Assert(coinsLosePos, "assert failed");
		GameUtils.Assert(background, "assert failed");
		GameUtils.Assert(topRoot, "assert failed");
		GameUtils.Assert(bottomRoot, "assert failed");
		GameUtils.Assert(canvas, "assert failed");
		GameUtils.Assert(backgroundCanvas, "assert failed");
		GameUtils.Assert(transitionRoot, "assert failed");
		GameUtils.Assert(transitionStart, "assert failed");
		GameUtils.Assert(hintButton, "assert failed");
		GameUtils.Assert(swapPaletteButton, "assert failed");
		GameUtils.Assert(gameShareButton, "assert failed");
		GameUtils.Assert(colouringShareButton, "assert failed");
		GameUtils.Assert(videoIconForPaletteSwap, "assert failed");
		GameUtils.Assert(tutorialPrefab, "assert failed");
		GameUtils.Assert(spiralHintButtonRoot, "assert failed");
		GameUtils.Assert(englishHintButtonRoot, "assert failed");
		GameUtils.Assert(achievementsButtonRoot, "assert failed");
		GameUtils.Assert(leaderboardsButtonRoot, "assert failed");
		GameUtils.Assert(backButton, "assert failed");
		GameUtils.Assert(googlePlayLogin, "assert failed");
		GameUtils.Assert(colouringModeLabel, "assert failed");

		// Registered in Awake so handlers are in place before any Start in the scene posts
		// messages; each addObserver has a matching removeObserver in OnDestroy.
		MessageKit<bool>.addObserver(Events.UIEvents.EnableMainGameUI, OnEnableMainGame);
		MessageKit.addObserver(Events.UIEvents.TransitionFromLevelSelectToGame, OnTransitionFromLevelSelectToGame);
		MessageKit.addObserver(Events.UIEvents.TransitionFromGameToLevelSelect, OnTransitionFromGameToLevelSelect);
		MessageKit<GameObject>.addObserver(Events.GameEvents.RewardCoin, OnRewardCoin);
		MessageKit<GameObject>.addObserver(Events.GameEvents.LoseCoin, OnLoseCoin);
		MessageKit<Vector3>.addObserver(Events.UIEvents.TransitionStoreFromPos, OnTransitionStoreFromPos);
		MessageKit<LevelButton>.addObserver(Events.UIEvents.TransitionStoreFromButton, OnStoreFromButton);
        MessageKit.addObserver(Events.UIEvents.StartLevelTransition, OnStartLevelTransition);
		MessageKit<bool>.addObserver(Events.GameEvents.SetColouringMode, OnSetColourMode);
		MessageKit<bool>.addObserver(Events.UIEvents.SetVideoRequiredToPaletteSwap, OnSetVideoRequiredToPaletteSwap);
		MessageKit.addObserver(Events.GameEvents.LoadTutorial, OnLoadTutorial);
		MessageKit<bool>.addObserver(Events.UIEvents.EnableBackButton, OnEnableBackButton);
		MessageKit.addObserver(Events.OnlineEvent.GooglePlaySignedIn, OnGooglePlaySignIn);
		MessageKit.addObserver(Events.OnlineEvent.GooglePlaySignedOut, OnGooglePlaySignedOut);

		// Taken before any transition so later tweens have a fixed resting position to return to.
		mOriginalCanvasPos = canvas.transform.position;
	}

	void Start()
	{
		// The HUD stays hidden until EnableMainGameUI(true) or TransitionFromLevelSelectToGame
		// activates it.
		uiRoot.SetActive(false);
		achievementsButtonRoot.SetActive (false);
		googlePlayLogin.SetActive (false);
		leaderboardsButtonRoot.SetActive(false);
		// The sign-in button shows only on non-Amazon builds. Achievements and leaderboards stay
		// hidden until GooglePlaySignedIn.
		if(GameConfig.instance.AMAZON_BUILD == false)
		{
			googlePlayLogin.SetActive (true);
		}
	}

	void OnDestroy()
	{
		MessageKit<bool>.removeObserver(Events.UIEvents.EnableMainGameUI, OnEnableMainGame);
		MessageKit.removeObserver(Events.UIEvents.TransitionFromLevelSelectToGame, OnTransitionFromLevelSelectToGame);
		MessageKit.removeObserver(Events.UIEvents.TransitionFromGameToLevelSelect, OnTransitionFromGameToLevelSelect);
		MessageKit<GameObject>.removeObserver(Events.GameEvents.RewardCoin, OnRewardCoin);
		MessageKit<GameObject>.removeObserver(Events.GameEvents.LoseCoin, OnLoseCoin);
		MessageKit<Vector3>.removeObserver(Events.UIEvents.TransitionStoreFromPos, OnTransitionStoreFromPos);
		MessageKit<LevelButton>.removeObserver(Events.UIEvents.TransitionStoreFromButton, OnStoreFromButton);
		MessageKit.removeObserver(Events.UIEvents.StartLevelTransition, OnStartLevelTransition);
		MessageKit<bool>.removeObserver(Events.GameEvents.SetColouringMode, OnSetColourMode);
		MessageKit<bool>.removeObserver(Events.UIEvents.SetVideoRequiredToPaletteSwap, OnSetVideoRequiredToPaletteSwap);
		MessageKit.removeObserver(Events.GameEvents.LoadTutorial, OnLoadTutorial);
		MessageKit<bool>.removeObserver(Events.UIEvents.EnableBackButton, OnEnableBackButton);
		MessageKit.removeObserver(Events.OnlineEvent.GooglePlaySignedIn, OnGooglePlaySignIn);
		MessageKit.removeObserver(Events.OnlineEvent.GooglePlaySignedOut, OnGooglePlaySignedOut);
	}

	/// <summary>
	/// Picks the hint button by country: the unused variant is hidden and the public hintButton
	/// field is pointed at the other, so the toggle below and later calls act on the right one.
	/// mode true means colouring mode: palette swap, colouring share and the mode label show, while
	/// hint, game share and coins hide; false is the reverse.
	/// </summary>
	private void OnSetColourMode(bool mode)
	{
		if(Player.instance.IsPlayerInEnglishCountry ())
		{
			spiralHintButtonRoot.SetActive (false);
			hintButton = englishHintButtonRoot;
		}
		else
		{
			englishHintButtonRoot.SetActive (false);
			hintButton = spiralHintButtonRoot;
		}

		hintButton.SetActive(!mode);
		swapPaletteButton.SetActive(mode);
		gameShareButton.SetActive(!mode);
		colouringShareButton.SetActive(mode);
		coinsRoot.SetActive(!mode);
		colouringModeLabel.gameObject.SetActive(mode);
		// The label text uses the US spelling only when IsPlayerInUSA is true.
		colouringModeLabel.text = Player.instance.IsPlayerInUSA() ? "COLORING BOOK MODE" : "COLOURING BOOK MODE";
	}

	private void OnRewardCoin(GameObject coin)
	{
		// The coin waits 0.5 s, then moves for 0.3 s to the coin counter with z offset by -10. The
		// coin is set as the tween context so the completion handler can recover it and despawn
		// it.
		coin.transform.ZKpositionTo(coinsRoot.transform.position + new Vector3(0.0f, 0.0f, -10.0f), 0.3f).setContext(coin).setCompletionHandler(OnCompleteRewardCoin).setDelay(0.5f).start();
	}

	private void OnLoseCoin(GameObject coin)
	{
		// Keeps the coin's own x and takes only y and z (minus 10) from the lose marker, so the
		// coin drops straight down; e.g. a coin at x 2 ends at x 2.
		Vector3 newPos = new Vector3(coin.transform.position.x, coinsLosePos.transform.position.y, coinsLosePos.transform.position.z - 10);
		coin.transform.ZKpositionTo(newPos, 0.3f).setContext(coin).setCompletionHandler(OnCompleteLoseCoin).setDelay(0.5f).start();
	}

	private void OnCompleteRewardCoin(ITween<Vector3> tween)
	{
		// Hands the coin back to TrashMan at once; the cast relies on setContext having stored the
		// coin GameObject.
		TrashMan.despawnAfterDelay((GameObject)tween.context, 0f);
	}

	private void OnCompleteLoseCoin(ITween<Vector3> tween)
	{
		TrashMan.despawnAfterDelay((GameObject)tween.context, 0f);
	}

	private void OnEnableMainGame(bool enable)
	{
		uiRoot.SetActive(enable);
	}

	private void OnLoadFirstLevel()
	{
		mLoadingFirstLevel = true;
	}

	/// <summary>
	/// Timeline: from 0 to 0.3 s both backgrounds fade in from alpha 0 and the canvas flies from
	/// mTransitionFromPos to its original position while scaling from 0.3 to 1; from 0.3 to 0.6 s
	/// the top and bottom bars slide in from y 3 and y -3.
	/// </summary>
	private void OnTransitionFromLevelSelectToGame()
	{
		Debug.Log("OnTransitionFromLevelSelectToGame");
		uiRoot.SetActive(true);

		// background
		background.color = ColorUtil.ClearAlpha(background.color);
		// Tweening to Color.white also resets any RGB tint, not just the alpha.
		PropertyTweens.colorPropertyTo(background, "color", Color.white, 0.3f).start();

		// background canvas
		backgroundCanvas.color = ColorUtil.ClearAlpha(backgroundCanvas.color);
		PropertyTweens.colorPropertyTo(backgroundCanvas, "color", Color.white, 0.3f).start();

		// top root
		topRoot.transform.localPosition = new Vector3(0, 3, 0);
		topRoot.transform.ZKlocalPositionTo(Vector3.zero, 0.3f).setDelay(0.3f).start();

		// bottom root
		bottomRoot.transform.localPosition = new Vector3(0, -3, 0);
		bottomRoot.transform.ZKlocalPositionTo(Vector3.zero, 0.3f).setDelay(0.3f).start();

		// canvas
		canvas.transform.position = new Vector3(mTransitionFromPos.x, mTransitionFromPos.y, canvas.transform.position.z);
		canvas.transform.ZKpositionTo(mOriginalCanvasPos, 0.3f).start();
		// The canvas starts as a 30% thumbnail at the source position, e.g. at (2, 1) it grows
		// from 0.3 to 1 while moving to mOriginalCanvasPos.
		canvas.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f);
		canvas.transform.ZKlocalScaleTo(Vector3.one, 0.3f).start();

		// The source button's background sprite is placed 15 units below the canvas z. It flies to
		// the origin, stretches to 4 by 5 and fades out. Its completion hides the button and posts
		// TransitionFromLevelSelectToGameComplete.
		if (mFromLevelButton != null)
		{
			tk2dSprite buttonBgSprite = mFromLevelButton.GetBackgroundSprite();
			if (buttonBgSprite != null)
			{
				buttonBgSprite.gameObject.transform.position = new Vector3(buttonBgSprite.gameObject.transform.position.x, buttonBgSprite.gameObject.transform.position.y, mOriginalCanvasPos.z - 15.0f);
				buttonBgSprite.gameObject.transform.ZKpositionTo(new Vector3(0, 0, buttonBgSprite.transform.position.z), 0.3f).start();

				// Only the scale tween carries the completion handler; the position and colour
				// tweens share its 0.3 s duration, so they end together.
				buttonBgSprite.gameObject.transform.ZKlocalScaleTo(new Vector3(4.0f, 5.0f, 1.0f), 0.3f).setCompletionHandler(OnCompleteButtonTween).start();

				PropertyTweens.colorPropertyTo(buttonBgSprite, "color", ColorUtil.ClearAlpha(buttonBgSprite.color), 0.3f).start();
			}
		}
		else
		{
			// With no source button, this 0.1 s tween to the current position only exists so
			// OnCompleteButtonTween still runs and the transition still completes.
			transform.ZKlocalPositionTo(transform.localPosition, 0.1f).setCompletionHandler(OnCompleteButtonTween).start();
		}
	}

	private void OnEnableBackButton(bool enable)
	{
		backButton.SetActive(enable);
	}

	/// <summary>
	/// Mirrors the forward transition: the bars slide out over the first 0.3 s, then from 0.3 to
	/// 0.6 s the backgrounds fade, the canvas shrinks back to the stored position at 0.3 scale, and
	/// the button sprite returns. The source button is reactivated at once so its sprite is visible
	/// while animating back.
	/// </summary>
	private void OnTransitionFromGameToLevelSelect()
	{
		if (mFromLevelButton != null)
		{
			mFromLevelButton.gameObject.SetActive(true);
        }

		// background
		PropertyTweens.colorPropertyTo(background, "color", ColorUtil.ClearAlpha(background.color), 0.3f).setDelay(0.3f).start();

		// background canvas
		PropertyTweens.colorPropertyTo(backgroundCanvas, "color", ColorUtil.ClearAlpha(backgroundCanvas.color), 0.3f).setDelay(0.3f).start();

		// top root
		topRoot.transform.ZKlocalPositionTo(new Vector3(0, 3, 0), 0.3f).start();

		// bottom root
		bottomRoot.transform.ZKlocalPositionTo(new Vector3(0, -3, 0), 0.3f).start();

		// canvas
		canvas.transform.ZKpositionTo(new Vector3(mTransitionFromPos.x, mTransitionFromPos.y, canvas.transform.position.z), 0.3f).setDelay(0.3f).start();
		// This tween ends last, at 0.6 s, so its completion handler finishes the whole transition.
		canvas.transform.ZKlocalScaleTo(new Vector3(0.3f, 0.3f, 1.0f), 0.3f).setDelay(0.3f).setCompletionHandler(OnCompleteTransitionToLevelSelect).start();

		if (mFromLevelButton != null)
		{
			tk2dSprite buttonBgSprite = mFromLevelButton.GetBackgroundSprite();
			if (buttonBgSprite != null)
			{
				// Puts the sprite back at the world origin where the forward transition left it,
				// keeping its current z, then tweens it to the button's original local position.
				buttonBgSprite.gameObject.transform.position = new Vector3(0, 0, buttonBgSprite.transform.position.z);
				buttonBgSprite.gameObject.transform.ZKlocalPositionTo(mFromLevelButton.GetBackgroundSpriteOriginalLocalPos(), 0.3f).setDelay(0.3f).start();
				// Restarts from the 4 by 5 stretch the forward transition ended on, shrinking to 1
				// with alpha filling back in.
				buttonBgSprite.gameObject.transform.localScale = new Vector3(4.0f, 5.0f, 1.0f);
				buttonBgSprite.gameObject.transform.ZKlocalScaleTo(Vector3.one, 0.3f).setDelay(0.3f).start();
				PropertyTweens.colorPropertyTo(buttonBgSprite, "color", ColorUtil.FillAlpha(buttonBgSprite.color), 0.3f).setDelay(0.3f).start();
			}
		}
	}

	private void OnCompleteTransitionToLevelSelect(ITween<Vector3> tween)
	{
		// The HUD is hidden only after every tween has finished, then listeners are told the
		// return to level select is done.
		uiRoot.SetActive(false);
		MessageKit.post(Events.UIEvents.TransitionFromGameToLevelSelectComplete);
	}

	private void OnCompleteButtonTween(ITween<Vector3> tween)
	{
		if (mFromLevelButton != null)
		{
			// The source button is hidden once its sprite has filled the screen, so only the game
			// view remains.
			mFromLevelButton.gameObject.SetActive(false);
		}

		MessageKit.post(Events.UIEvents.TransitionFromLevelSelectToGameComplete);
	}

	private void OnTransitionStoreFromPos(Vector3 pos)
	{
		mTransitionFromPos = pos;
	}

	/// <summary>
	/// Before replacing the stored button, the previous one is reactivated and its sprite's local
	/// position, scale and alpha are reset, so it looks as it did before any transition whether or
	/// not the reverse transition ran. Passing null makes the next forward transition take the
	/// no-button path.
	/// </summary>
	private void OnStoreFromButton(LevelButton button)
	{
		if (mFromLevelButton != null)
		{
			mFromLevelButton.gameObject.SetActive(true);
			tk2dSprite buttonBgSprite = mFromLevelButton.GetBackgroundSprite();
			if (buttonBgSprite != null)
			{
				buttonBgSprite.gameObject.transform.localPosition = mFromLevelButton.GetBackgroundSpriteOriginalLocalPos();
				buttonBgSprite.gameObject.transform.localScale = Vector3.one;
				buttonBgSprite.color = ColorUtil.FillAlpha(buttonBgSprite.color);
			}
		}

		mFromLevelButton = button;
	}

	/// <summary>
	/// Snaps transitionRoot to transitionStart's local position and rotation, then tweens both to
	/// zero position and identity rotation over 0.45 s.
	/// </summary>
	private void OnStartLevelTransition()
	{
		transitionRoot.gameObject.transform.localPosition = transitionStart.transform.localPosition;
		transitionRoot.gameObject.transform.localRotation = transitionStart.transform.localRotation;

		transitionRoot.gameObject.transform.ZKlocalPositionTo(Vector3.zero, 0.45f).start();
		transitionRoot.gameObject.transform.ZKlocalRotationTo(Quaternion.identity, 0.45f).start();
	}

	/// <summary>
	/// Fades the video icon's alpha in or out over 0.3 s; the icon's GameObject stays active either
	/// way.
	/// </summary>
	private void OnSetVideoRequiredToPaletteSwap(bool required)
	{
		if (required)
		{
			PropertyTweens.colorPropertyTo(videoIconForPaletteSwap, "color", ColorUtil.FillAlpha(videoIconForPaletteSwap.color), 0.3f).start();
		}
		else
		{
			PropertyTweens.colorPropertyTo(videoIconForPaletteSwap, "color", ColorUtil.ClearAlpha(videoIconForPaletteSwap.color), 0.3f).start();
		}
	}

	/// <summary>
	/// Each LoadTutorial message creates a new instance, parented under uiRoot at its origin so it
	/// shows and hides with the HUD.
	/// </summary>
	private void OnLoadTutorial()
	{
		GameObject tutorial = Instantiate(tutorialPrefab);
		tutorial.transform.parent = uiRoot.transform;
		tutorial.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Ignored when AMAZON_BUILD is true, so those builds keep the buttons as Start left them.
	/// </summary>
	private void OnGooglePlaySignIn()
	{
		if (GameConfig.instance.AMAZON_BUILD == false)
		{
			achievementsButtonRoot.SetActive(true);
			leaderboardsButtonRoot.SetActive(true);
			googlePlayLogin.SetActive (false);
		}
	}

	/// <summary>
	/// Reverses OnGooglePlaySignIn, again only when AMAZON_BUILD is false.
	/// </summary>
	private void OnGooglePlaySignedOut()
	{
		if (GameConfig.instance.AMAZON_BUILD == false)
		{
			achievementsButtonRoot.SetActive(false);
			leaderboardsButtonRoot.SetActive(false);
			googlePlayLogin.SetActive (true);
		}
	}
}
