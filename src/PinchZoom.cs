using UnityEngine;

/// <summary>
/// Turns two-finger input into zoom amounts (message 1006) and passes drags on as pan moves
/// (message 1007), depending on whether the current level is in colouring mode.
/// </summary>
public class PinchZoom : MonoBehaviour {
	const float ZOOM_THRESHOLD = 2.0f;

	bool mZooming = false;
	bool mColouringMode = false;

	void Awake() {
		MessageKit<Vector2>.addObserver (1049, OnTouchMove);
		MessageKit.addObserver (1009, OnTouchReleased);
		MessageKit.addObserver (2001, OnNewGame);
	}

	void OnDestroy() {
		MessageKit<Vector2>.removeObserver (1049, OnTouchMove);
		MessageKit.removeObserver (1009, OnTouchReleased);
		MessageKit.removeObserver (2001, OnNewGame);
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
			// until touch release (1009) clears it.
			if (mZooming) {
				MessageKit<float>.post (1006, deltaMagnitudeDiff);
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
				MessageKit<Vector2>.post (1007, v);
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
