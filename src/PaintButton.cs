/*
 * A palette swatch that other code configures through EnablePaint, SetPaletteColor,
 * SetColouringMode and SetTick. A click on an enabled swatch posts PaintButtonSelected with
 * itself, then posts either its colour (CustomColourSelected) in colouring mode or its palette
 * index (PaintSelected) otherwise. SetTick pops the selection tick in or shrinks it away.
 */
using UnityEngine;
using Prime31.ZestKit;

public class PaintButton : MonoBehaviour
{
	public tk2dBaseSprite sprite;                                                                   // sprite
	public tk2dBaseSprite tick;                                                                     // tick for when colour is chosen

    private Color mPaletteColor;                                                                    // color
	private int mPaletteIndex;																		// index of palette what is in
	private bool mEnabled;																			// flag as to whether it is enabled or not
	private bool mColouringMode;																	// for colour mode

	void Awake()
	{
		GameUtils.Assert(sprite, "assert failed");
		GameUtils.Assert(tick, "assert failed");
	}

	void Start()
	{
	}

	void OnDestroy()
	{
	}

	void Update()
	{
	}

	public int GetPaletteIndex()
	{
		return mPaletteIndex;
	}

	/// <summary>
	/// Disabling also swaps to the unused sprite and resets the tint to white, so SetPaletteColor
	/// must be called again to restore the colour; enabling keeps the current tint.
	/// </summary>
	public void EnablePaint(bool b)
	{
		mEnabled = b;

		if (mEnabled)
		{
			gameObject.SetActive(true);
			sprite.SetSprite("color_palette_circle");
		}
		else
		{
			gameObject.SetActive(false);
			sprite.SetSprite("unused_palette_circle");
			sprite.color = Color.white;
		}
	}

	public void SetPaletteColor(int index, Color c)
	{
		mPaletteIndex = index;
		mPaletteColor = c;
		sprite.color = c;

		// Uses Unity's weighted grayscale (0.299r + 0.587g + 0.114b): white gives 1.0 and takes
		// the white-outlined sprite, while yellow (1, 1, 0) gives 0.886 and keeps the normal one.
		if (c.grayscale > 0.95)
		{
			sprite.SetSprite("color_palette_circle_white");
		}
		else
		{
			sprite.SetSprite("color_palette_circle");
		}
	}

	public void SetTick(bool set)
	{
		if (set)
		{
			// Stops any running tick tween without completing it, so a pending hide cannot
			// deactivate the tick after it has been shown again.
			ZestKit.instance.stopAllTweensWithTarget(tick.gameObject.transform, false);
			tick.gameObject.SetActive(true);
			tick.gameObject.transform.localScale = Vector3.zero;
			tick.gameObject.transform.ZKlocalScaleTo(Vector3.one, 0.15f).start();
		}
		else
		{
			ZestKit.instance.stopAllTweensWithTarget(tick.gameObject.transform, false);
			// Shrinks over 0.1 s; OnCompleteTween deactivates the tick only when this tween
			// finishes.
			tick.gameObject.transform.ZKlocalScaleTo(Vector3.zero, 0.1f).setCompletionHandler(OnCompleteTween).start();
		}
	}

	public void SetColouringMode(bool colouringModeEnabled)
	{
		mColouringMode = colouringModeEnabled;
	}

	private void OnCompleteTween(ITween<Vector3> tween)
	{
		tick.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clicks on a disabled swatch are ignored; PaintButtonSelected is posted before the colour or
	/// index so other swatches can clear their ticks first.
	/// </summary>
	void OnClick()
	{
		if (mEnabled)
		{
            // tell other buttons to set their tick off
            MessageKit<PaintButton>.post(Events.UIEvents.PaintButtonSelected, this);

			if (mColouringMode)
			{
				MessageKit<Color>.post(Events.UIEvents.CustomColourSelected, mPaletteColor);
			}
			else
			{
				// update paint type
				MessageKit<int>.post(Events.UIEvents.PaintSelected, mPaletteIndex);
			}
		}
	}
}
