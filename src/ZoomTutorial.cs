/*
 * Fades in an overlay, tips and finger dots, then tween completion handlers step through a
 * scripted pinch and pan. While the dots move, Update turns their frame-to-frame motion into
 * PinchZoom and Pan messages. Once FinishedTutorial sets the flag, the next PinchZoom message
 * fades everything out. FadeOut then posts FinishZoomTutorial and deactivates the object. Start
 * must run before the chain so the dots' home positions are captured; OnEnable starts that chain.
 */
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

/// <summary>
/// Plays one chained sequence, with each step started by the previous tween's completion handler:
/// overlay and tips fade in, the two dots pinch toward their end positions, the pan dot visits
/// three steps, then the dots pinch back out. While the dots move, Update posts PinchZoom or
/// Pan so the camera follows the demo.
/// </summary>
public class ZoomTutorial : MonoBehaviour
{
	public tk2dSprite overlay;
	public List<TMPro.TextMeshPro> tipTexts;
	public tk2dSprite fingerDot1;
	public tk2dSprite fingerDot2;
	public GameObject fingerDot1ZoomEndPos;
	public GameObject fingerDot2ZoomEndPos;
	public tk2dSprite panFingerDot;
	public GameObject fingerDotStep1;
	public GameObject fingerDotStep2;
	public GameObject fingerDotStep3;


	/// <summary>
	/// Captured in OnEnable before the overlay is cleared; it is the fade-in target, and its
	/// clear-alpha form is the fade-out target.
	/// </summary>
	Color mOriginalOverlayColor;

	/// <summary>
	/// Set in Start and never changed afterwards, so ZoomOut returns the dots to where they sat in
	/// the scene.
	/// </summary>
	Vector3 mOriginalZoomDot1Pos;
	Vector3 mOriginalZoomDot2Pos;


	/// <summary>
	/// Set only at the end of the sequence. OnPinchZoom reacts only while it is true.
	/// </summary>
	bool mFinishedTutorial = false;
	void Start()
	{
		GameUtils.Assert(overlay, "assert failed");
		GameUtils.Assert(fingerDot1, "assert failed");
		GameUtils.Assert(fingerDot2, "assert failed");
		GameUtils.Assert(fingerDot1ZoomEndPos, "assert failed");
		GameUtils.Assert(fingerDot2ZoomEndPos, "assert failed");
		GameUtils.Assert(panFingerDot, "assert failed");
		GameUtils.Assert(fingerDotStep1, "assert failed");
		GameUtils.Assert(fingerDotStep2, "assert failed");
		GameUtils.Assert(fingerDotStep3, "assert failed");

		// Update also posts PinchZoom while the dots move. Those posts stop (mZooming is cleared)
		// before mFinishedTutorial is set, so the demo never dismisses itself.
		MessageKit<float>.addObserver(Events.UIEvents.PinchZoom, OnPinchZoom);

		mOriginalZoomDot1Pos = fingerDot1.transform.localPosition;
		mOriginalZoomDot2Pos = fingerDot2.transform.localPosition;

		// Start point for the first Pan difference; it is only updated while mPanning is true.
		mPanDotLastPos = panFingerDot.gameObject.transform.localPosition;
	}

	void OnDestroy()
	{
		MessageKit<float>.removeObserver(Events.UIEvents.PinchZoom, OnPinchZoom);
	}

	void OnDisable()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each flag gates one branch of Update. Each is turned on just before its tween starts and off
	/// in the following completion handler.
	/// </summary>
	bool mZooming = false;
	Vector3 mLastZoomDot1Pos;
	Vector3 mLastZoomDot2Pos;

	Vector3 mPanDotLastPos;
	bool mPanning = false;

	void Update()
	{
		if (mZooming)
		{
			// Example: dots 4 units apart on the last frame and 3 units apart now give diff 1, a
			// zoom in; moving apart gives a negative value.
			float distance = (mLastZoomDot1Pos - mLastZoomDot2Pos).magnitude;
			float currDistance = (fingerDot1.transform.localPosition - fingerDot2.transform.localPosition).magnitude;

			// Positive when the dots are closer together than on the last frame.
			float diff = distance - currDistance;

			// Stored every frame so each post carries only this frame's change, not the total
			// since the zoom began.
			mLastZoomDot1Pos = fingerDot1.transform.localPosition;
			mLastZoomDot2Pos = fingerDot2.transform.localPosition;

			MessageKit<float>.post(Events.UIEvents.PinchZoom, diff);
		}


		if (mPanning)
		{
			// Per-frame movement of the pan dot. Posting it as a Vector2 drops z, so (0.1, 0.2, 0)
			// is posted as (0.1, 0.2).
			Vector3 diff = ( panFingerDot.transform.localPosition - mPanDotLastPos );
			mPanDotLastPos = panFingerDot.transform.localPosition;
			MessageKit<Vector2>.post(Events.UIEvents.Pan, diff);
		}
	}

	void OnEnable()
	{
		panFingerDot.color = Color.clear;
		mOriginalOverlayColor = overlay.color;
		overlay.color = Color.clear;

		for (int i = 0; i < tipTexts.Count; ++i)
		{
			tipTexts[i].color = tipTexts[i].color.ClearAlpha();
		}

		fingerDot1.color = fingerDot1.color.ClearAlpha();
		fingerDot2.color = fingerDot2.color.ClearAlpha();

		// Tweening the transform to its current position changes nothing and acts as a 0.5 s wait;
		// its completion handler starts the sequence.
		this.transform.ZKlocalPositionTo(this.transform.localPosition, .5f).setCompletionHandler(StartTutorial).start();
	}

	void StartTutorial(ITween<Vector3> tween)
	{
		// Timing: overlay fades in over 0 to 0.5 s, tips over 0.25 to 0.75 s, zoom dots over 1 to
		// 1.5 s. Only the second dot's tween carries the handler that continues the chain.
		PropertyTweens.colorPropertyTo(overlay, "color", mOriginalOverlayColor, .5f).start();

		for (int i = 0; i < tipTexts.Count; ++i)
		{
			PropertyTweens.colorPropertyTo(tipTexts[i], "color", tipTexts[i].color.FillAlpha(), .5f)
			  .setDelay(.25f).start();
		}

		PropertyTweens.colorPropertyTo(fingerDot1, "color", Color.white.FillAlpha(), .5f).setDelay(1).start();
		PropertyTweens.colorPropertyTo(fingerDot2, "color", Color.white.FillAlpha(), .5f).setDelay(1)
		  .setCompletionHandler(ZoomIn).start();
	}

	void ZoomIn(ITween<Color> tween)
	{
		// Resetting the last positions before mZooming is set makes the first posted diff zero
		// instead of a jump from stale positions.
		mLastZoomDot1Pos = fingerDot1.transform.localPosition;
		mLastZoomDot2Pos = fingerDot2.transform.localPosition;

		mZooming = true;
		fingerDot1.gameObject.transform.ZKlocalPositionTo(fingerDot1ZoomEndPos.transform.localPosition, .4f).start();
		fingerDot2.gameObject.transform.ZKlocalPositionTo(fingerDot2ZoomEndPos.transform.localPosition, .4f)
		  .setCompletionHandler(FadeOutZoomDots).start();
	}

	void FadeOutZoomDots(ITween<Vector3> tween)
	{
		// Cleared first so Update stops posting zoom messages once the dots have arrived.
		mZooming = false;

		PropertyTweens.colorPropertyTo(fingerDot1, "color", Color.white.ClearAlpha(), .5f).start();
		PropertyTweens.colorPropertyTo(fingerDot2, "color", Color.white.ClearAlpha(), .5f)
		  .setCompletionHandler(BringInPanDot).start();
	}

	void BringInPanDot(ITween<Color> tween)
	{
		PropertyTweens.colorPropertyTo(panFingerDot, "color", Color.white.FillAlpha(), .4f)
		  .setCompletionHandler(MoveDotToSpot1).start();
	}

	void MoveDotToSpot1(ITween<Color> tween)
	{
		// Pan difference starts from mPanDotLastPos, the dot's position at Start.
		mPanning = true;
		panFingerDot.transform.ZKlocalPositionTo(fingerDotStep1.transform.localPosition, .4f)
		  .setCompletionHandler(MoveDotToSpot2).start();
		
	}

	void MoveDotToSpot2(ITween<Vector3> tween)
	{
		panFingerDot.transform.ZKlocalPositionTo(fingerDotStep2.transform.localPosition, .6f)
		  .setCompletionHandler(MoveDotToSpot3).start();
	}

	void MoveDotToSpot3(ITween<Vector3> tween)
	{
		panFingerDot.transform.ZKlocalPositionTo(fingerDotStep3.transform.localPosition, .6f)
		  .setCompletionHandler(FadeOutPanDot).start();
	}

	void FadeOutPanDot(ITween<Vector3> tween)
	{
		mPanning = false;
		PropertyTweens.colorPropertyTo(panFingerDot, "color", Color.white.ClearAlpha(), .5f).setCompletionHandler(BringBackZoomDots).start();
	}

	void BringBackZoomDots(ITween<Color> tween)
	{
		PropertyTweens.colorPropertyTo(fingerDot1, "color", Color.white.FillAlpha(), .5f).start();
		PropertyTweens.colorPropertyTo(fingerDot2, "color", Color.white.FillAlpha(), .5f)
		  .setCompletionHandler(ZoomOut).start();
	}

	void ZoomOut(ITween<Color> tween)
	{
		// The dots are at their zoom-in end positions here, so the diffs posted while they move
		// apart are negative.
		mLastZoomDot1Pos = fingerDot1.transform.localPosition;
		mLastZoomDot2Pos = fingerDot2.transform.localPosition;

		mZooming = true;
		fingerDot1.gameObject.transform.ZKlocalPositionTo(mOriginalZoomDot1Pos, .4f).start();
		fingerDot2.gameObject.transform.ZKlocalPositionTo(mOriginalZoomDot2Pos, .4f)
		  .setCompletionHandler(FadeOutZoomDots2).start();
	}

	void FadeOutZoomDots2(ITween<Vector3> tween)
	{
		mZooming = false;

		PropertyTweens.colorPropertyTo(fingerDot1, "color", Color.white.ClearAlpha(), .5f).start();
		PropertyTweens.colorPropertyTo(fingerDot2, "color", Color.white.ClearAlpha(), .5f)
		  .setCompletionHandler(FinishedTutorial).start();
	}

	void FinishedTutorial(ITween<Color> tween)
	{
		mFinishedTutorial = true;
	}

	/// <summary>
	/// Any PinchZoom post, including a player's pinch, dismisses the tutorial once the demo has
	/// finished.
	/// </summary>
	void OnPinchZoom(float zoom)
	{
		if (mFinishedTutorial)
		{
			// Cleared so only the first pinch dismisses the tutorial.
			mFinishedTutorial = false;
			PropertyTweens.colorPropertyTo(overlay, "color", mOriginalOverlayColor.ClearAlpha(), .5f).start();

			for (int i = 0; i < tipTexts.Count; ++i)
			{
				PropertyTweens.colorPropertyTo(tipTexts[i], "color", tipTexts[i].color.ClearAlpha(), .5f).start();
			}

			PropertyTweens.colorPropertyTo(fingerDot1, "color", Color.white.ClearAlpha(), .5f).start();
			// The second dot's fade uses 0.6 s instead of 0.5 s, so its completion comes after the
			// other fades have ended and FadeOut runs last.
			PropertyTweens.colorPropertyTo(fingerDot2, "color", Color.white.ClearAlpha(), .6f)
			  .setCompletionHandler(FadeOut).start();
		}
	}

	void FadeOut(ITween<Color> tween)
	{
		MessageKit.post(Events.UIEvents.FinishZoomTutorial);
		this.gameObject.SetActive(false);
	}
}
