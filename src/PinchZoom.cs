using UnityEngine;

/// <summary>
/// Turns two-finger input into zoom amounts (PinchZoom) and passes drags on as pan moves
/// (Pan), depending on whether the current level is in colouring mode.
/// </summary>
public class PinchZoom : MonoBehaviour {
	const float ZOOM_THRESHOLD = 2.0f;

	bool mZooming = false;
	bool mColouringMode = false;

	void Awake() {
		MessageKit<Vector2>.addObserver (Events.UIEvents.TouchMove, OnTouchMove);
		MessageKit.addObserver (Events.UIEvents.TouchReleased, OnTouchReleased);
		MessageKit.addObserver (Events.GameEvents.NewGame, OnNewGame);
	}

	void OnDestroy() {
		MessageKit<Vector2>.removeObserver (Events.UIEvents.TouchMove, OnTouchMove);
		MessageKit.removeObserver (Events.UIEvents.TouchReleased, OnTouchReleased);
		MessageKit.removeObserver (Events.GameEvents.NewGame, OnNewGame);
	}

	void Update() {
		// to prevent from going too fast, we check if zoom distance is larger than threshold
		if (GameConfig.instance.GetAllowZoom () && Input.touchCount == 2) {
			Touch touchZero = Input.GetTouch (0);
			Touch touchOne = Input.GetTouch (1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Positive when the fingers move closer: a previous gap of 100 and a current gap of 96
			// give 4.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			if (Mathf.Abs (deltaMagnitudeDiff) > ZOOM_THRESHOLD) {
				mZooming = true;
			}

			// Once past the threshold, zooming stays latched, so smaller changes keep posting
			// until touch release (TouchReleased) clears it.
			if (mZooming) {
				MessageKit<float>.post (Events.UIEvents.PinchZoom, deltaMagnitudeDiff);
			}
		}
	}

	void OnTouchMove(Vector2 v)
	{
		if (GameConfig.instance.GetAllowZoom ()) {
			bool allowMoving = false;
			if (mColouringMode) {
				if (GameConfig.instance.GetAllowPaintBrushMode ()) {
					// one or zero fingers for colouring mode with paintbrush mode on. only allow movement while using two
					if (Input.touchCount == 2) {
						allowMoving = true;
					}
				} else {
					// all touch moves are allowed for colouring mode
					allowMoving = true;
				}
			} else {
				// not a colouring mode. allow move only while one finger at a time
				if (Input.touchCount != 2) {
					allowMoving = true;
				}
			}

			if (allowMoving) {
				MessageKit<Vector2>.post (Events.UIEvents.Pan, v);
			}
		}
	}

	void OnTouchReleased() {
		mZooming = false;
	}

	void OnNewGame() {
		LevelData data = CurrentLevelDataHolder.instance.GetCurrentLevelData ();
		if (data.colouringMode) {
			mColouringMode = true;
		} else {
			mColouringMode = false;
		}
	}
}
