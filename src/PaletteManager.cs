/*
 * Manages the row of paint buttons. On level load it deals the palette colours onto buttons in
 * shuffled order. It keeps at most one button ticked, disables buttons by palette index, and
 * slides the buttons, hint button and swap button in and out with ZestKit tweens on screen
 * transitions. A palette swap drops the buttons, refills them with random colours, with slot 4
 * alternating between white and black, and raises them again. mSwapping blocks a second swap until
 * the final tween completes. All input arrives as MessageKit messages, registered in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;

/// <summary>
/// One painted section: grid coordinates, its colour, two palette indices stored as sbyte, the
/// first paint position, and the positions of its coin rewards.
/// </summary>
[System.Serializable]
public class PaintedSectionData {
	public int x;
	public int y;
	public Color32 color;
	public sbyte sectionPaletteIndex;
	public sbyte paintedColorPaletteIndex;
	public Vector3 initialPaintPosition = Vector3.zero;
	public List<Vector3> coinRewardPositions;

}

public class PaletteManager : MonoBehaviour {
	//Public inspector field
	public HintButton hintButton;
	public List<PaintButton> paintButtons;
	public GameObject swapPalette;
	public HintButton spiralHintButtonRoot;
	public HintButton englishHintButtonRoot;

	/// <summary>
	/// An index into paintButtons, not a palette index. It stays -1 until OnLoadLevel sets it, and
	/// it is read only while mAutoSelectFirstColor is true.
	/// </summary>
	int mIndexToAutoSelect = -1;
	void Awake() {	//About to be created
		GameUtils.Assert( hintButton, "assert failed" );		//hintButton assigned in inspector ?
		GameUtils.Assert( swapPalette, "assert failed" );		//swapPalette assigned in inspector ?
		GameUtils.Assert( spiralHintButtonRoot, "assert failed" );		//spiralHintButtonRoot assigned in inspector ?
		GameUtils.Assert( englishHintButtonRoot, "assert failed" );		//englishHintButtonRoot assigned in inspector ?
		MessageKit<LevelData>.addObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		MessageKit.addObserver(Events.GameEvents.NewGame, OnNewGame);
		MessageKit<PaintButton>.addObserver(Events.UIEvents.PaintButtonSelected, OnPaintButtonSelected);
		MessageKit.addObserver(Events.UIEvents.TransitionFromLevelSelectToGame, OnTransitionFromLevelSelectToGame);
		MessageKit.addObserver(Events.UIEvents.TransitionFromGameToLevelSelect, OnTransitionFromGameToLevelSelect);
		MessageKit<int>.addObserver(Events.UIEvents.DisablePaletteColor, OnDisablePaletteColor);
		MessageKit.addObserver(Events.UIEvents.LoadNewColouringPalette, OnLoadNewPalette);
		MessageKit.addObserver(Events.UIEvents.InitiatePaletteSwap, OnSwapPalette);

	}

	// Use this for initialization
	void Start() {	//About to be called
	}

	void OnDestroy() {	//About to be destroyed
		MessageKit<LevelData>.removeObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		MessageKit.removeObserver(Events.GameEvents.NewGame, OnNewGame);
		MessageKit<PaintButton>.removeObserver(Events.UIEvents.PaintButtonSelected, OnPaintButtonSelected);
		MessageKit.removeObserver(Events.UIEvents.TransitionFromLevelSelectToGame, OnTransitionFromLevelSelectToGame);
		MessageKit.removeObserver(Events.UIEvents.TransitionFromGameToLevelSelect, OnTransitionFromGameToLevelSelect);
		MessageKit<int>.removeObserver(Events.UIEvents.DisablePaletteColor, OnDisablePaletteColor);
		MessageKit.removeObserver(Events.UIEvents.LoadNewColouringPalette, OnLoadNewPalette);
		MessageKit.removeObserver(Events.UIEvents.InitiatePaletteSwap, OnSwapPalette);
	}

	void OnLoadLevel(LevelData data) {
		// Every button is reset first, so buttons beyond the new palette size stay disabled.
		for (int i = 0; i < paintButtons.Count; i++) {
			paintButtons[i].EnablePaint(false);
			paintButtons[i].SetTick(false);
			paintButtons[i].SetColouringMode(false);
		}

		//Randomise palette selection
		int numPaletteColours = data.palette.Count;
		List<int> randomColourIndices = new List<int>();
		for (int i = 0; i < numPaletteColours; ++i) {
			randomColourIndices.Add(i);
		}
		// Example: with 3 colours shuffled to [2,0,1], button 2 gets colour 0, button 0 gets
		// colour 1 and button 1 gets colour 2. The palette size must not exceed
		// paintButtons.Count, because the indices reach palette size minus 1.
		GameUtils.Shuffle(randomColourIndices);

		for (int i = 0; i < data.palette.Count; i++) {
			paintButtons[randomColourIndices[i]].EnablePaint(true);
			paintButtons[randomColourIndices[i]].SetPaletteColor(i, data.palette[i]);
		}
		// Cleared on every load so a previous level's auto-selection does not carry over.
		mAutoSelectFirstColor = false;
		// Auto-selection happens only on stage 0 while stage 0 has no stars. It picks the button
		// holding palette colour 0, which matches PaintSelected 0 in OnNewGame.
		if (data.stageIndex == 0 && Player.instance.GetStarsEarned(0) == 0) {
			mAutoSelectFirstColor = true;
			mIndexToAutoSelect = randomColourIndices[0];
		}
	}

	bool mAutoSelectFirstColor = false;
	void OnNewGame() {
		// All ticks are cleared before the optional auto-select, so a new game with no auto-select
		// starts with nothing ticked.
		for (int i = 0; i < paintButtons.Count; i++) {
			paintButtons[i].SetTick(false);
		}
		if (mAutoSelectFirstColor) {
			// Selects the button directly instead of posting PaintButtonSelected, so other
			// observers of that message are not told. The current paint is set to palette index 0
			// separately.
			OnPaintButtonSelected( paintButtons[mIndexToAutoSelect]);
			MessageKit<int>.post(Events.UIEvents.PaintSelected, 0);
		}
	}

	void OnPaintButtonSelected( PaintButton button ) {
		AnalyticsHandler.instance.LogEvent("Player Action", "Select Colour", string.Empty, 0);
		
		for (int i = 0; i < paintButtons.Count; i++) {
			// Buttons are compared by reference. A button that is not in the list clears every
			// tick.
			paintButtons[i].SetTick(button == paintButtons[i]);
		}
	}

	void OnDisablePaletteColor( int paletteIndex) {
		for (int i = 0; i < paintButtons.Count; i++) {
			// Stops at the first button holding this palette index. An index that no button holds
			// changes nothing.
			if (paintButtons[i].GetPaletteIndex() == paletteIndex) {
				paintButtons[i].EnablePaint(false);
				paintButtons[i].SetTick(false);
				return;
			}
		}
	}

	void OnTransitionFromLevelSelectToGame() {
		// Replaces whatever hintButton held with one of the two roots. The exit transition then
		// animates the chosen root.
		if (Player.instance.IsPlayerInEnglishCountry()) {
			hintButton = englishHintButtonRoot;
		}
		else {
			hintButton = spiralHintButtonRoot;
		}

		// Snaps the button to y -3, then tweens it to 0 over 0.3 s after a 0.3 s delay.
		hintButton.gameObject.transform.localPosition = new Vector3(hintButton.gameObject.transform.localPosition.x, -3f, hintButton.gameObject.transform.localPosition.z);
		hintButton.gameObject.transform.ZKlocalPositionTo(new Vector3(hintButton.gameObject.transform.localPosition.x, 0f, hintButton.gameObject.transform.localPosition.z), 0.3f).setDelay(0.3f).start();

        swapPalette.gameObject.transform.localPosition = new Vector3(swapPalette.gameObject.transform.localPosition.x, -3f, swapPalette.gameObject.transform.localPosition.z);
		swapPalette.gameObject.transform.ZKlocalPositionTo(new Vector3(swapPalette.gameObject.transform.localPosition.x, 0f, swapPalette.gameObject.transform.localPosition.z), 0.3f ).setDelay( 0.3f ).start();

		for (int i = 0; i < paintButtons.Count; i++)
		{
			paintButtons[i].gameObject.transform.localPosition = new Vector3(paintButtons[i].gameObject.transform.localPosition.x, -3f, paintButtons[i].gameObject.transform.localPosition.z);
            // The delay shrinks as the index grows. With 6 buttons, button 0 waits 0.45 s and
            // button 5 waits 0.325 s, so the last button rises first.
            paintButtons[i].gameObject.transform.ZKlocalPositionTo(new Vector3(paintButtons[i].gameObject.transform.localPosition.x, 0f, paintButtons[i].gameObject.transform.localPosition.z), 0.3f).setDelay( 0.3f + (paintButtons.Count - i) *0.025f).start();
		}
	}

	void OnTransitionFromGameToLevelSelect()
	{
        // The hint and swap buttons wait 0.025 s per button, the same delay as one step past the
        // last button in the drop below. With 6 buttons that is 0.15 s. Nothing is snapped before
        // the tween, so each drop starts from the current position.
        hintButton.gameObject.transform.ZKlocalPositionTo(new Vector3(hintButton.gameObject.transform.localPosition.x, -3f, hintButton.gameObject.transform.localPosition.z), 0.3f).setDelay( 0.025f * paintButtons.Count).start();

        swapPalette.gameObject.transform.ZKlocalPositionTo(new Vector3(swapPalette.gameObject.transform.localPosition.x, -3f, swapPalette.gameObject.transform.localPosition.z), 0.3f).setDelay(0.025f * paintButtons.Count).start();

		for (int i = 0; i < paintButtons.Count; i++) {
            paintButtons[i].gameObject.transform.ZKlocalPositionTo(new Vector3(paintButtons[i].gameObject.transform.localPosition.x, -3f, paintButtons[i].gameObject.transform.localPosition.z), 0.3f).setDelay(i * 0.025f).start();
		}
	}

    bool mSwapping = false;

	void OnSwapPalette()
	{
		// A swap request that arrives during a running swap is ignored, not queued.
		if (mSwapping)
			return;

		mSwapping = true;
		
		for (int i = 0; i < paintButtons.Count; i++)
		{
            var tween = paintButtons[i].gameObject.transform.ZKlocalPositionTo( new Vector3(paintButtons[i].gameObject.transform.localPosition.x, -3f, paintButtons[i].gameObject.transform.localPosition.z), 0.3f ).setDelay(i * 0.025f);
			// All tweens share the same duration, so the last button, with the largest delay,
			// finishes last. Only it gets the handler, so ChangeColouringModePalette runs once,
			// after every button is down.
			if (i == paintButtons.Count - 1)
				tween.setCompletionHandler(ChangeColouringModePalette);

            tween.start();
		}
	}

	
	void ChangeColouringModePalette(ITween<Vector3> tween)
	{
        // Recolours while the buttons are off screen, then snaps them to -3 and raises them with
        // the same reversed stagger as the entry transition.
        OnLoadNewPalette();
		
		for (int i = 0; i < paintButtons.Count; i++)
		{
            paintButtons[i].gameObject.transform.localPosition = new Vector3(paintButtons[i].gameObject.transform.localPosition.x, -3f, paintButtons[i].gameObject.transform.localPosition.z);
            var tween2 = paintButtons[i].gameObject.transform.ZKlocalPositionTo(new Vector3(paintButtons[i].gameObject.transform.localPosition.x, 0f, paintButtons[i].gameObject.transform.localPosition.z), 0.3f).setDelay(0.3f + (paintButtons.Count - i) * 0.025f);
			// The stagger runs in reverse here, so the first button lands last and ends the swap.
			if (i == 0)
				tween2.setCompletionHandler(OnCompleteSwapping);

            tween2.start();
		}
	}

	void OnCompleteSwapping( ITween<Vector3> tween )
	{
		mSwapping = false;
	}
	
	bool mShowWhiteForColouring = false;
	
	void OnLoadNewPalette()
	{
		// Disabling goes through the message so every observer of DisablePaletteColor reacts,
		// not only these buttons.
		for (int i = 0; i < GameConfig.NUM_PALETTE_COLORS; ++i) {
			// Disables palette indices 0 to NUM_PALETTE_COLORS minus 1 before the buttons are
			// refilled.
			MessageKit<int>.post(Events.UIEvents.DisablePaletteColor, i);
		}
		
		// Toggled on each call, so the first call puts white in slot 4 and each later call
		// alternates between black and white.
		mShowWhiteForColouring = !mShowWhiteForColouring;

		List<Color> colors = new List<Color>();

		// Slot 4 gets the fixed colour and every other slot gets a random colour.
		for( int i = 0; i < GameConfig.NUM_PALETTE_COLORS; ++i ) {
			if( i == 4 ) {
				if (mShowWhiteForColouring) {
					colors.Add(Color.white);
				} else {
					colors.Add(Color.black);
				}
				continue;
			}

			colors.Add (getRandomColor());

		}

		for( int i = 0; i < colors.Count; ++i ) {
			
			// Colours go to buttons in index order, without the shuffle OnLoadLevel uses. Colours
			// beyond the number of buttons are dropped.
			if( paintButtons.Count > i ) {
				paintButtons[i].EnablePaint( true );
				paintButtons[i].SetPaletteColor( i, colors[i] );
				paintButtons[i].SetColouringMode( true );
			}
			
		}
	}
	
	Color getRandomColor() {
		// Hue is fully random, while saturation and brightness are drawn from 0.7 to 1, so every
		// swap colour is strongly saturated and bright.
		return new HSBColor(UnityEngine.Random.value,UnityEngine.Random.Range(0.7f, 1f),UnityEngine.Random.Range(0.7f, 1f)).ToColor();
	}
}
