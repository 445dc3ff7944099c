/*
 * Turns pointer input into paint messages. OnTouchDown starts a stroke from Idle and posts
 * PaintStart, Update streams world-space deltas once the pointer has moved far enough, and
 * OnTouchRelease returns to Idle, posting PaintStop only for a tap.
 */
using UnityEngine;

public class PlayerPaintBrush : MonoBehaviour {

	private const float TAP_THRESHOLD = 0.0005f;

	public Camera cam;

	private Vector3 mInitialMousePosition;
	private Vector3 mLastMousePos;
	private bool mDragging;
	private bool mPainting;

	public enum BrushStage { Idle, Painting, Filling, WaitingForFill };
	
	private BrushStage mCurrentBrushStage;

	public BrushStage CurrentBrushState { 
		get { return mCurrentBrushStage; }
		set {
			mCurrentBrushStage = value;
		}
	}

	// Use this for initialization
	void Start () {

	}

	void OnDestroy(){

	}

	// Update is called once per frame
	void Update () {
		switch (mCurrentBrushStage) {
		case BrushStage.Idle:
			break;
		case BrushStage.Painting:
			if(!mDragging){
				// Squared screen distance divided by screen area: on a 1000x1000 screen, a move of
				// about 22.4 pixels exceeds 0.0005.
				float deltaMag = (Input.mousePosition - mInitialMousePosition).sqrMagnitude/(Screen.width*Screen.height);
				if( deltaMag > TAP_THRESHOLD ){
					mDragging = true;
					mPainting = true; // We'll start painting
				}
			}

			if(mDragging){
				Vector3 currentWorldMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
				// The delta is measured from the previous frame, not from the initial touch.
				Vector3 delta = currentWorldMousePos - mLastMousePos;
				mLastMousePos = currentWorldMousePos;

				//Force stop painting when more than one finger touches
				if(Input.touchCount > 1){
					// Only PaintMove stops; TouchMove keeps posting, and painting resumes only
					// after the next touch down.
					OnForcePaintStop();
				}

				if(mPainting){
					MessageKit<Vector2>.post( Events.UIEvents.PaintMove, delta );
				}
				MessageKit<Vector2>.post(Events.UIEvents.TouchMove, delta);
			}
			break;
		}
	}

	void OnTouchDown(){
		switch (CurrentBrushState) {
		case BrushStage.Idle:
			mInitialMousePosition = Input.mousePosition;
			mLastMousePos = cam.ScreenToWorldPoint(mInitialMousePosition);
			mDragging = false;
			mPainting = false;
			CurrentBrushState = BrushStage.Painting;

			MessageKit<Vector3>.post( Events.UIEvents.PaintStart, Input.mousePosition );
			break;
		}

	}

	void OnTouchRelease(){
		switch(CurrentBrushState){
		case BrushStage.Painting:
			CurrentBrushState = BrushStage.Idle;

			// A release before any drag counts as a tap.
			if( ! mDragging ){
				Vector3 currentWorldMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
				MessageKit<Vector3>.post( Events.UIEvents.PaintStop, currentWorldMousePos );
			}
			break;
		}

		MessageKit.post(Events.UIEvents.TouchReleased);
	}

	void OnForcePaintStop(){
		mPainting = false;
	}
}
