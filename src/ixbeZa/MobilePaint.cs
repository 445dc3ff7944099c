/*
 * Turns pointer input, game events and a per-pixel section map into paint on a texture that a
 * renderer shows on a canvas quad. Awake subscribes handlers to MessageKit, validates settings and
 * builds the byte buffer mPixels. Handlers then write into that buffer with brush circles and
 * Bresenham lines, with instant fills, or with a timed wave fill that Update advances each frame.
 * Update also eases the canvas toward the pan and zoom target, and uploads mPixels to the texture
 * when textureNeedsUpdate is set. mPixelPaletteData arrives by event and must be set before
 * painting starts, since OnPaintStart and every fill index it by pixel. Sections that count as
 * done are reported by posting PaintedSection.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.EventSystems;

#endregion

namespace ixbeZa
{
	/// <summary>
	/// Fill state lives in mFillingSection, mAutoFillingCorrectColors and mPauseFill. While
	/// mFillingSection is true, OnPaintStart, OnPaintMove and OnPaintStop return at once and
	/// OnHintFill does nothing, so only one fill, or one batch of prefilled sections, runs at a
	/// time.
	/// </summary>
	public class MobilePaint : MonoBehaviour
	{
		/// <summary>
		/// Reference screen height. InitializeEverything scales canvasSizeAdjust by Screen.height /
		/// 480, so a 960 pixel tall screen doubles it.
		/// </summary>
		const float BASE_HEIGHT = 480f;
		/// <summary>
		/// Seconds a wave fill takes from its start row to its top row. Update divides the elapsed
		/// time by it to get the fill fraction.
		/// </summary>
		const float FILLING_DURATION = 2f;
		/// <summary>
		/// Horizontal shift, in wave texture columns, that the wave pattern moves over a whole
		/// fill. FillColorWave multiplies it by the fill fraction.
		/// </summary>
		const float WAVE_SPEED = 600f;
		/// <summary>
		/// Rows below a section's lowest row where the fill front starts, so the wave band rises
		/// into the section before solid colour appears.
		/// </summary>
		const int FILL_START_BUFFER = 50;

		/// <summary>
		/// Upper limit for the uniform scale set by OnPinchZoom; the lower limit is 1.
		/// </summary>
		public float maxZoomScale;

		public bool enableMouse = true;
        public bool enableTouch = false;
		public bool createCanvasMesh = true;

		[Space(10)]

		public LayerMask paintLayerMask;
		public RectTransform referenceArea;

		[Space(10)]

		public bool connectBrushStokes = true;
		public bool hiQualityBrush = false; // slower
		public Color32 mPaintColor = new Color32(255, 0, 0, 255);

		// parametrized brush size
		float mBrushSizeVelocity = 0f;
		/// <summary>
		/// Only GetCanvasAsTexture reads this; it divides the canvas width and height by it.
		/// </summary>
		public float resolutionScaler = 1f; // brush size up/down, 1=normal size, 2=2x as big
		public int brushSize = 24;
		public int brushSizeMin = 1;
		public int brushSizeMax = 64;

		public bool realTimeTexUpdate = true; // true=update texture immediately on each brush stroke, false=update at set speed
		/// <summary>
		/// Time after which a throttled upload may run. Update moves it ahead by textureUpdateSpeed
		/// on each upload.
		/// </summary>
		float nextTextureUpdate = 0;
		public float textureUpdateSpeed = 0.1f; // used if realTimeTexUpdate is false
		public bool useAdditiveColors = false;
		public float brushAlphaStrength = 0.01f;
		/// <summary>
		/// Holds 255 / brushAlphaStrength, as set by SetBrushAlphaStrength.
		/// </summary>
		private float brushAlphaStrengthVal = 0.01f;
		/// <summary>
		/// Lerp fraction for additive painting, set by SetPaintColor to paint alpha /
		/// brushAlphaStrengthVal. Alpha 255 with strength 0.01 gives 0.01, so each dab moves a
		/// channel 1% toward the paint colour.
		/// </summary>
		private float alphaLerpVal = 0.1f;

		// palette draw helpers
		int brushSizeX2 = 48;
		/// <summary>
		/// Brush lookup values: brushSizeX2 is the square side 2r, brushSizeXbrushSize is r squared
		/// for the circle test, and brushSizeX4 is 4r squared, the cell count of the 2r by 2r
		/// square that DrawCircle walks.
		/// </summary>
		int brushSizeXbrushSize = 576;
		int brushSizeX4 = 96;
		/// <summary>
		/// Spacing for low-quality strokes: DrawLine stamps a circle every brushSizeDiv4 + 1 steps.
		/// Only SetBrushSize recomputes it; InitializeEverything leaves it as it is.
		/// </summary>
		int brushSizeDiv4 = 24 / 4;

		/// <summary>
		/// Set by OnPaintMove after a stroke. OnTouchReleased clears it and runs the completion
		/// check only when it is set.
		/// </summary>
		bool mPaintingWithBrush = false;

		[Space(10)]

		public DrawMode drawMode;
		public bool useLockArea = false;
		public bool useMaskLayerOnly = false; // Only paint on mask pixels (alpha >0)
		public bool smoothenMaskEdges = false;
		public bool useThreshold = false;
		public byte paintThreshold = 128;

		[Space(10)]

		public bool getAreaSize = false;
		/// <summary>
		/// Texture pixel under the press that began the current section paint, set in OnPaintStart.
		/// CheckForCompletedSection turns it into the world position it posts.
		/// </summary>
		int initialX;
		int initialY;

		public bool canDrawOnBlack = true; // enable for checking always the alpha pixel, when drawing (fix for, new Color32(0,0,0,0); being mask somehow)
		public Vector2 canvasSizeAdjust = new Vector2(0f, 0f); // when collider is in different size than painting canvas, helps to adjust drawing area better
		public FilterMode filterMode = FilterMode.Point;


		public bool useMaskImage; // needed for fast pixelLock check/assignin, otherwise we would need to use GetPixel(), many times (slow)
		public Texture2D maskTex;

		public BoxCollider2D playfieldBounds;

		public string targetTexture = "_MainTex"; // set other custom named texture if not using standard _MainTex
		public Color32 clearColor = new Color32(255, 255, 255, 255);

		[Space(10)]

		public bool undoEnabled = false;
		byte[] undoPixels;

		// these are used externally (QuickStart scene)
		public bool hideUIWhilePainting = true;

		public Renderer myRenderer;

		/// <summary>
		/// RGBA byte buffers of mTexWidth * mTexHeight * 4, with pixel (x, y) at (y * mTexWidth +
		/// x) * 4. mPixels is the live canvas uploaded to tex, mMaskPixels the mask read by
		/// ReadMaskImage, mClearPixels the image ClearImageWithImage restores, and mLockMaskPixels
		/// the lock mask DrawCircle tests in additive mode.
		/// </summary>
		byte[] mPixels, mMaskPixels, mClearPixels, mLockMaskPixels;

		/// <summary>
		/// Section number for every texture pixel, indexed [x, y]. OnPaintStart treats -1 as no
		/// section, and every fill paints exactly the pixels whose entry equals the section number.
		/// </summary>
		sbyte[,] mPixelPaletteData;

		/// <summary>
		/// Section under the current press. -3 means none, and OnPaintStop only starts a fill when
		/// the value is 0 or more.
		/// </summary>
		sbyte mCurrentPixelPaletteIndex = 0;
		sbyte mSelectedColor = 0;
		sbyte mColorUsed = 0;

		bool mPaintSectionInputDown = false;
		float scaleAdjust = 1f;
		Texture2D tex;
		public bool overrideResolution = false;
		public int overrideWidth = 1024;
		public int overrideHeight = 1024;

		int mTexWidth, mTexHeight;

		Vector3 mVelocity = Vector3.zero;


		Touch touch;
		Camera cam;
		RaycastHit hit;
		/// <summary>
		/// Set when a drag leaves the canvas, so the next hit starts a new stroke instead of
		/// joining to the point where the pointer left.
		/// </summary>
		bool wentOutside = false;
		bool usingClearingImage = false;
		Vector2 pixelUV, pixelUVOld;
		[HideInInspector]
		public bool textureNeedsUpdate = false;

		/// <summary>
		/// Created once in InitializeEverything, with room scaled from the texture size.
		/// </summary>
		FloodFillRangeQueue mFloodFillRanges;
		Color32 mHitColor;
		int mFullArea, mAlreadyFilled;

		List<Color> mCurrentPalette;

		/// <summary>
		/// Fill that Update drives when mAutoFillingCorrectColors is false. StartFill stores it
		/// together with its row range.
		/// </summary>
		PaintFillDetails mCurrentPaintFillDetails;
		/// <summary>
		/// Sections that Update fills together while mAutoFillingCorrectColors is true. OnNewGame
		/// and OnPrefillCustomColors clear it; OnPrefillColors appends to it.
		/// </summary>
		List<PaintFillDetails> mPrefilledColors = new List<PaintFillDetails>();

		bool mFillingSection = false;
		/// <summary>
		/// Seconds since the current fill started. It grows only while the fill is not paused, so a
		/// paused fill resumes at the same fraction.
		/// </summary>
		float mFillingElapsedTime;
		/// <summary>
		/// Pixels of the fill_wave resource; an alpha above zero marks where the wave pattern is
		/// drawn. mWaveHeight is its row count and sets the height of the wave band.
		/// </summary>
		Color32[] mFillWavePixels;
		int mWaveHeight;
		bool mPauseFill;
		bool mGameCompleted;

		bool mColouringMode;
		bool mAutoFillingCorrectColors;

		public Color32 mColouringPaintColour = new Color32(255, 0, 0, 255 );

		Vector3 mCurrentPosTarget;
		/// <summary>
		/// Sections filled by a hint or by a hinted prefill. OnPaintStop refuses to refill them.
		/// </summary>
		List<sbyte> mAreasAlreadyHinted = new List<sbyte>();

		/// <summary>
		/// mCanvasBounds is the visible area and mCanvasCollider is the canvas. CheckBoundaries
		/// compares their extents to clamp mCurrentPosTarget.
		/// </summary>
		public BoxCollider2D mCanvasBounds;
		public BoxCollider2D mCanvasCollider;

		bool mPaintSelected;

		EventSystem eventSystem;

        public event AreaWasPainted AreaPaintedEvent;
        /// <summary>
        /// Signature for AreaPaintedEvent: a full pixel count, a filled count, the filled fraction
        /// and a world point.
        /// </summary>
        public delegate void AreaWasPainted( int fullArea, int filledArea, float percentageFilled, Vector3 point );

        /// <summary>
        /// Order matters here. myRenderer must be resolved before StartupValidation reads its
        /// material. StartupValidation loads the wave texture and may turn off useMaskImage before
        /// InitializeEverything sizes the buffers from that flag.
        /// </summary>
        void Awake ()
        {
            cam = Camera.main;

            if (myRenderer == null) {
                myRenderer = GetComponent<Renderer> ();
            }

            MessageKit<Vector3>.addObserver (Events.UIEvents.PaintStart, OnPaintStart);
            MessageKit<Vector2>.addObserver (Events.UIEvents.PaintMove, OnPaintMove);
            MessageKit<Vector3>.addObserver (Events.UIEvents.PaintStop, OnPaintStop);
            MessageKit.addObserver (Events.UIEvents.TouchReleased, OnTouchReleased);
            MessageKit.addObserver (Events.GameEvents.NewGame, OnNewGame);
            MessageKit<MainGameState.ColoredCorrect>.addObserver (Events.GameEvents.GameCompleted, OnGameCompleted);
            MessageKit<LevelData>.addObserver (Events.GameEvents.LoadLevel, OnLoadLevel);
            MessageKit<int>.addObserver (Events.UIEvents.PaintSelected, OnPaintSelected);
            MessageKit<float>.addObserver (Events.UIEvents.PinchZoom, OnPinchZoom);
            MessageKit<Vector2>.addObserver (Events.UIEvents.Pan, OnPan);
            MessageKit<Texture2D>.addObserver ( Events.GameEvents.LoadMaskTexture, OnLoadMaskTexture );
            MessageKit<sbyte[,]>.addObserver ( Events.GameEvents.LoadPixelLockData, OnLoadPixelLockData );
            MessageKit<PaintFillDetails>.addObserver ( Events.GameEvents.HintFill, OnHintFill );
            MessageKit<bool>.addObserver ( Events.UIEvents.PauseFill, OnPauseFill );
            MessageKit<int>.addObserver (Events.UIEvents.DisablePaletteColor, OnDisablePaletteColor);
            MessageKit<System.Collections.Generic.Dictionary<int,int>>.addObserver( Events.GameEvents.PrefillColors, OnPrefillColors );
            MessageKit<System.Collections.Generic.Dictionary<int,int>>.addObserver( Events.GameEvents.PrefillColorsNotHint, OnPrefillColorsNotHint);
            MessageKit<System.Collections.Generic.Dictionary<int,Color>>.addObserver( Events.GameEvents.PrefillCustomColours, OnPrefillCustomColors );
            MessageKit<bool>.addObserver(Events.GameEvents.SetColouringMode, OnSetColouringMode);
            MessageKit<Color>.addObserver(Events.UIEvents.CustomColourSelected, OnCustomPaintSelected);

            StartupValidation ();

            InitializeEverything ();
        }


		/// <summary>
		/// Removes every observer that Awake adds, all twenty of them, so MessageKit holds no
		/// handler bound to this destroyed component.
		/// </summary>
		void OnDestroy ()
		{
			MessageKit<Vector3>.removeObserver (Events.UIEvents.PaintStart, OnPaintStart);
			MessageKit<Vector2>.removeObserver (Events.UIEvents.PaintMove, OnPaintMove);
			MessageKit.removeObserver (Events.UIEvents.TouchReleased, OnTouchReleased);
			MessageKit.removeObserver (Events.GameEvents.NewGame, OnNewGame);
			MessageKit<MainGameState.ColoredCorrect>.removeObserver (Events.GameEvents.GameCompleted, OnGameCompleted);
			MessageKit<LevelData>.removeObserver (Events.GameEvents.LoadLevel, OnLoadLevel);
			MessageKit<Vector3>.removeObserver (Events.UIEvents.PaintStop, OnPaintStop);
			MessageKit<int>.removeObserver (Events.UIEvents.PaintSelected, OnPaintSelected);
			MessageKit<float>.removeObserver (Events.UIEvents.PinchZoom, OnPinchZoom);
			MessageKit<Vector2>.removeObserver (Events.UIEvents.Pan, OnPan);
			MessageKit<Texture2D>.removeObserver ( Events.GameEvents.LoadMaskTexture, OnLoadMaskTexture );
			MessageKit<sbyte[,]>.removeObserver ( Events.GameEvents.LoadPixelLockData, OnLoadPixelLockData );
			MessageKit<PaintFillDetails>.removeObserver ( Events.GameEvents.HintFill, OnHintFill );
			MessageKit<bool>.removeObserver ( Events.UIEvents.PauseFill, OnPauseFill );
			MessageKit<int>.removeObserver (Events.UIEvents.DisablePaletteColor, OnDisablePaletteColor);
			MessageKit<System.Collections.Generic.Dictionary<int,int>>.removeObserver( Events.GameEvents.PrefillColors, OnPrefillColors );
			MessageKit<System.Collections.Generic.Dictionary<int,int>>.removeObserver( Events.GameEvents.PrefillColorsNotHint, OnPrefillColorsNotHint);
			MessageKit<System.Collections.Generic.Dictionary<int,Color>>.removeObserver( Events.GameEvents.PrefillCustomColours, OnPrefillCustomColors );
			MessageKit<bool>.removeObserver(Events.GameEvents.SetColouringMode, OnSetColouringMode);
			MessageKit<Color>.removeObserver(Events.UIEvents.CustomColourSelected, OnCustomPaintSelected);
			
		}


		/// <summary>
		/// Resets fill, selection, hint and prefill state, posts PaintFilling false, clears the
		/// canvas and drops the zoom to 1. The position target goes to zero, and Update eases the
		/// canvas back there.
		/// </summary>
		void OnNewGame ()
		{
			mGameCompleted = false;
			mAutoFillingCorrectColors = false;
			mFillingSection = false;
			MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
			mPaintSelected = false;
			mCurrentPosTarget = Vector3.zero;
			mCurrentPixelPaletteIndex = -3;
			ClearImage ();
			mAreasAlreadyHinted.Clear ();
			transform.localScale = Vector3.one;
			mPrefilledColors.Clear ();
		}

		/// <summary>
		/// Once set, pinch zoom, pan and OnPaintStop are ignored until OnNewGame clears it.
		/// </summary>
		void OnGameCompleted (MainGameState.ColoredCorrect correct)
		{
			mGameCompleted = true;
		}

		/// <summary>
		/// The palette is needed before any palette-based fill or completion check, because those
		/// index it by palette number.
		/// </summary>
		void OnLoadLevel ( LevelData data )
		{
			mCurrentPalette = data.palette;
		}

		/// <summary>
		/// Logs setting conflicts and corrects the ones it can. useMaskImage goes off when there is
		/// no mask, and override sizes below 0 or above 8192 are clamped to 1..8192, so 9000
		/// becomes 8192 and -5 becomes 1.
		/// </summary>
		void StartupValidation ()
		{
            if (useMaskImage && maskTex == null) {
                Debug.LogWarning ("maskImage is not assigned. Setting 'useMaskImage' to false", gameObject);
                useMaskImage = false;

                if (overrideResolution) {
                     Debug.LogWarning ("overrideResolution cannot be used, when useMaskImage is true", gameObject);
                }
            }

            if (!myRenderer.material.HasProperty (targetTexture)) {
                Debug.LogError ("Fatal error: Current shader doesn't have a property: '" + targetTexture + "'", gameObject);
            }

            if (enableMouse && enableTouch) {
                Debug.LogWarning ("You have enabled both Mouse & Touch, that can cause problems. Also UI hiding won't work..", gameObject);
            }

            if ( getAreaSize ) 
            {
                if ( !useThreshold || !useMaskLayerOnly )
                {
                    Debug.LogWarning ("getAreaSize is enabled, but both useThreshold or useMaskLayerOnly are not enabled, getAreaSize might not work", gameObject);
                }
            }

            // mask paint layer is not set
            if ( paintLayerMask.value == 0 )
            {
                Debug.LogWarning ("paintLayerMask is set 'nothing', assign same layer where the drawing canvas is", gameObject);
            }

            if (overrideResolution) {
                if (overrideWidth<0 || overrideWidth>8192) {
                    Debug.LogWarning ("Invalid overrideWidth:" + overrideWidth, gameObject);
                    overrideWidth = Mathf.Clamp (overrideWidth, 1, 8192);
                }
                if (overrideHeight<0 || overrideHeight>8192) {
                    Debug.LogWarning ("Invalid overrideHeight:" + overrideHeight, gameObject);
                    overrideHeight = Mathf.Clamp (overrideHeight, 1, 8192);
                }
            }

            // Loads the wave pattern that FillColorWave samples; this has to happen before the
            // first fill frame.
            Texture2D tmp = Resources.Load ( "fill_wave" ) as Texture2D;
            mFillWavePixels = tmp.GetPixels32 ();
            mWaveHeight = tmp.height; 
        }




		/// <summary>
		/// Builds the canvas: its size, the texture on the material, the pixel buffer, the cleared
		/// state, and the undo and lock buffers. When the material already has a texture in
		/// targetTexture, that texture's size wins and its pixels become the clearing image.
		/// Otherwise a new texture is made at the mask size, the override size or the screen size.
		/// </summary>
		public void InitializeEverything ()
		{
			// reset brushSize values
			brushSizeX2 = brushSize << 1;
			brushSizeXbrushSize = brushSize * brushSize;
			brushSizeX4 = brushSizeXbrushSize << 2;

			SetBrushAlphaStrength ( brushAlphaStrength );
			SetPaintColor ( mPaintColor );

			float adjustScale = 1f / BASE_HEIGHT;
			 
			// Example: a 1440 pixel tall screen with scaleAdjust 1 gives 1440 / 480 = 3, which
			// triples canvasSizeAdjust.
			float myAspectFactor = Screen.height * adjustScale * scaleAdjust;

			canvasSizeAdjust *= myAspectFactor ;

			if(createCanvasMesh)
				CreateCanvasQuad ();

            // With a mask the buffers start at 512 by 512; SetMaskImage later replaces that size
            // with the mask's own.
            if (useMaskImage) {
                mTexWidth = 512;
                mTexHeight = 512;
            } else {
                // Without a mask the canvas takes the override size, or else the screen's.
                mTexWidth = overrideResolution ? overrideWidth : Screen.width;
                mTexHeight = overrideResolution ? overrideHeight : Screen.height;
            }

            if (myRenderer.material.GetTexture (targetTexture) == null) {
                tex = new Texture2D (mTexWidth, mTexHeight, TextureFormat.RGBA32, false);
                myRenderer.material.SetTexture (targetTexture, tex);
                mPixels = new byte[mTexWidth * mTexHeight * 4];
            } 
            else 
            {
                // second texture is already assigned, use its dimensions
                usingClearingImage = true;

                if (overrideResolution) {
                    Debug.LogWarning ("overrideResolution is not used, when canvas texture is assiged to material, we need to use the texture size");
                }

                mTexWidth = myRenderer.material.GetTexture (targetTexture).width;
                mTexHeight = myRenderer.material.GetTexture (targetTexture).height;

                // create pixel buffer and assign mPixels inside
                mPixels = new byte[mTexWidth * mTexHeight * 4];

                tex = new Texture2D (mTexWidth, mTexHeight, TextureFormat.RGBA32, false);
                // ReadClearingImage reads the material's current texture, so it must run before
                // SetTexture swaps in tex.
                ReadClearingImage (); // copy pixels to mPixels
                myRenderer.material.SetTexture (targetTexture, tex);
            }

            // Fills mPixels and uploads it. On a first call undoPixels is still null, so no undo
            // copy is taken here.
            ClearImage ();

            tex.filterMode = filterMode;
            tex.wrapMode = TextureWrapMode.Clamp;

            MessageKit<Material>.post (Events.GameEvents.UpdatePaintingTextureReference, myRenderer.material);

            if (undoEnabled) {
                undoPixels = new byte[mTexWidth*mTexHeight*4];
                // The undo buffer starts out as the cleared canvas.
                Array.Copy ( mPixels, undoPixels, mPixels.Length );
            }

            if (useLockArea) {
                mLockMaskPixels = new byte[mTexWidth * mTexHeight * 4];
            }

            if ( mFloodFillRanges == null ) {
                // Capacity is five times the average side: (512 + 512) / 2 * 5 = 2560 for a 512 by
                // 512 canvas. The queue is made only once.
                mFloodFillRanges = new FloodFillRangeQueue ( ( (mTexWidth + mTexHeight)/2) * 5);
            }
		}





		void OnLoadMaskTexture ( Texture2D tex )
		{
			SetMaskImage ( tex );
		}


		/// <summary>
		/// Stores the array reference, so later reads see the array the sender holds.
		/// </summary>
		void OnLoadPixelLockData ( sbyte[,] pixelLockData )
		{
			mPixelPaletteData = pixelLockData;
		}

		/// <summary>
		/// The selection flag and index are set even when paletteIndex is past the end of the
		/// palette; the brush colour only changes for an index inside it.
		/// </summary>
		void OnPaintSelected (int paletteIndex)
		{
			mSelectedColor = (sbyte) paletteIndex;
			mPaintSelected = true;
			if ( mCurrentPalette.Count > paletteIndex )
				SetPaintColor ( mCurrentPalette [ paletteIndex ] );
		}

		/// <summary>
		/// Colouring-mode selection: the colour goes both to the brush and to
		/// mColouringPaintColour, which OnPaintStop uses for fills.
		/// </summary>
		void OnCustomPaintSelected (Color c)
		{
			mPaintSelected = true;
			mColouringPaintColour = c;
			SetPaintColor (c);
		}

		/// <summary>
		/// Positive pixels zoom out: scale 2 with 10 pixels becomes 2 - 10 / 20 = 1.5, then clamps
		/// to 1..maxZoomScale. Bounds are rechecked because the canvas collider's extents grow with
		/// scale. The short smooth time nearly snaps to the target.
		/// </summary>
		void OnPinchZoom (float pixels)
		{
			if ( mGameCompleted )
				return;

			float tmpScale = gameObject.transform.localScale.x;
			
			tmpScale -= pixels / 20f;
			tmpScale = Mathf.Clamp ( tmpScale, 1f, maxZoomScale );

			transform.localScale = new Vector3 ( tmpScale, tmpScale, 1f );

			CheckBoundaries ();

			gameObject.transform.localPosition = Vector3.SmoothDamp ( gameObject.transform.localPosition, mCurrentPosTarget, ref mVelocity, 0.01f );
		}

		/// <summary>
		/// Pan deltas accumulate in the target, not in the transform; Update keeps easing toward
		/// the target after this call.
		/// </summary>
		void OnPan (Vector2 pos)
		{
			if ( mGameCompleted )
				return;
			mCurrentPosTarget += new Vector3 ( pos.x, pos.y, 0f );

			CheckBoundaries ();

			gameObject.transform.localPosition = Vector3.SmoothDamp ( gameObject.transform.localPosition, mCurrentPosTarget, ref mVelocity, 0.01f );
		}

		/// <summary>
		/// On each axis, if the canvas is larger than the view, the target is kept so that neither
		/// canvas edge comes inside the view's edge; otherwise the axis is centred at 0. Example:
		/// canvas extent 8 and view extent 5 allow x in -3..3, so a target of 4 meets 4 - 8 &gt; -5
		/// and is set to -5 + 8 = 3.
		/// </summary>
		void CheckBoundaries ()
		{
			if ( mCanvasCollider.bounds.extents.x > mCanvasBounds.bounds.extents.x ) {
				if ( mCurrentPosTarget.x + mCanvasCollider.bounds.extents.x < mCanvasBounds.bounds.extents.x ) {
					mCurrentPosTarget = new Vector3 ( mCanvasBounds.bounds.extents.x - mCanvasCollider.bounds.extents.x, mCurrentPosTarget.y, mCurrentPosTarget.z );
				}
				else if ( mCurrentPosTarget.x - mCanvasCollider.bounds.extents.x > -mCanvasBounds.bounds.extents.x ) {
					mCurrentPosTarget = new Vector3 ( -mCanvasBounds.bounds.extents.x + mCanvasCollider.bounds.extents.x, mCurrentPosTarget.y, mCurrentPosTarget.z );
				}
			}
			else {
				mCurrentPosTarget = new Vector3 ( 0, mCurrentPosTarget.y, mCurrentPosTarget.z );
			}
			 
			if ( mCanvasCollider.bounds.extents.y > mCanvasBounds.bounds.extents.y ) {
				if ( mCurrentPosTarget.y + mCanvasCollider.bounds.extents.y < mCanvasBounds.bounds.extents.y ) {
					mCurrentPosTarget = new Vector3 ( mCurrentPosTarget.x, mCanvasBounds.bounds.extents.y - mCanvasCollider.bounds.extents.y, mCurrentPosTarget.z );
				}
				else if ( mCurrentPosTarget.y - mCanvasCollider.bounds.extents.y > -mCanvasBounds.bounds.extents.y ) {
					mCurrentPosTarget = new Vector3 ( mCurrentPosTarget.x, -mCanvasBounds.bounds.extents.y + mCanvasCollider.bounds.extents.y, mCurrentPosTarget.z );
				}
			}
			else {
				mCurrentPosTarget = new Vector3 ( mCurrentPosTarget.x, 0f, mCurrentPosTarget.z );
			}
		}




		void Update ()
		{
			//
			// Wave Filling
			//

			if ( mFillingSection && !mPauseFill ) 
			{
				// Prefill path: every queued section advances on one shared timer, so they all
				// finish together.
				if ( mAutoFillingCorrectColors ) {
					mFillingElapsedTime += Time.deltaTime;

					// Example: 0.5 s into a fill gives 0.25. With minY 50 and maxY 300,
					// alreadyColored becomes ceil(250 * 0.25) + 50 = 113, and the next frame
					// paints from row 114.
					float percent = mFillingElapsedTime / FILLING_DURATION;

					if (percent >= 1f)
						percent = 1f;

					for ( int i = 0; i < mPrefilledColors.Count; ++i )
					{
						PaintFillDetails p = mPrefilledColors [ i ];

						// In colouring mode with instant fill, the section is painted whole and
						// percent is forced to 1, so the fill ends this frame.
						if (mColouringMode && GameConfig.instance.GetInstantFillBrushMode()) {
							FillInstant (p.sectionPaletteIndex, p.paletteIndexUsed, p.paletteColorUsed);
							percent = 1f;
						} else {
							FillColorWave ( p.sectionPaletteIndex, p.paletteIndexUsed, percent, p.minY, p.maxY, mPrefilledColors[i].alreadyColored, p.paletteColorUsed );
						}
						
						// Records the highest fully painted row with the same formula
						// FillColorWave uses, so the next frame starts just above it.
						mPrefilledColors [ i ].alreadyColored = Mathf.CeilToInt( ( p.maxY - p.minY ) * percent ) + p.minY;
					}

					// Sections are checked for completion only after every prefilled section is
					// full. PaintFilling false is posted before those checks.
					if (percent >= 1f) {
						mFillingSection = false;
						MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
						mAutoFillingCorrectColors = false;
						MessageKit.post ( Events.UIEvents.DoneFilling );

						for ( int i = 0; i < mPrefilledColors.Count; ++i ) {
							PaintFillDetails p = mPrefilledColors [ i ];
							CheckForCompletedSection ( p.sectionPaletteIndex, p.paletteIndexUsed, p.paletteColorUsed);
						}
					}
				}
				else {
					mFillingElapsedTime += Time.deltaTime;

					float percent = mFillingElapsedTime / FILLING_DURATION;

					if (percent >= 1f)
						percent = 1f;


					if (mColouringMode && GameConfig.instance.GetInstantFillBrushMode()) {
						FillInstant (mCurrentPaintFillDetails.sectionPaletteIndex, mCurrentPaintFillDetails.paletteIndexUsed, mCurrentPaintFillDetails.paletteColorUsed);
						percent = 1f;
					} else {
						FillColorWave ( mCurrentPaintFillDetails.sectionPaletteIndex, mCurrentPaintFillDetails.paletteIndexUsed, percent, mCurrentPaintFillDetails.minY, mCurrentPaintFillDetails.maxY, mCurrentPaintFillDetails.alreadyColored, mCurrentPaintFillDetails.paletteColorUsed );
					}
					mCurrentPaintFillDetails.alreadyColored = Mathf.CeilToInt( ( mCurrentPaintFillDetails.maxY - mCurrentPaintFillDetails.minY ) * percent ) + mCurrentPaintFillDetails.minY;

					if (percent >= 1f) {
						mFillingSection = false;
						MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
						MessageKit.post ( Events.UIEvents.DoneFilling );

						// Completion is checked once, after PaintFilling false and DoneFilling
						// have been posted.
						CheckForCompletedSection ( mCurrentPaintFillDetails.sectionPaletteIndex, mCurrentPaintFillDetails.paletteIndexUsed, mCurrentPaintFillDetails.paletteColorUsed );
					}
				}
			}

			//
			// Transform canvas
			//
			gameObject.transform.localPosition = Vector3.SmoothDamp ( gameObject.transform.localPosition, mCurrentPosTarget, ref mVelocity, 0.2f );

			//
			// Texture To Screen Update
			//

			if (textureNeedsUpdate) {
				// Without real-time updates, uploads are throttled to one per textureUpdateSpeed
				// seconds. A value of 0.1 allows about ten uploads a second, and strokes in
				// between build up in mPixels.
				if (realTimeTexUpdate || Time.time > nextTextureUpdate) {
					nextTextureUpdate = Time.time + textureUpdateSpeed;
					UpdateTexture ();
				}
			}
		}

		#region Events


		/// <summary>
		/// Finds the section under the pointer and arms OnPaintStop. The hit's texture coordinate
		/// is scaled to pixels, so u 0.25 on a 512 wide texture gives x 128. A miss leaves the
		/// index at -3, so a release over nothing starts no fill.
		/// </summary>
		void OnPaintStart ( Vector3 pos )
		{
			if ( mFillingSection ) {
				return;
			}

			mCurrentPixelPaletteIndex = -3;
			// Brush size is reset from the game config at each press, because OnPaintMove changes
			// it with drag speed.
			SetBrushSize ( GameConfig.instance.GetBrushSize() );

			RaycastHit hit;

			if ( !Physics.Raycast ( cam.ScreenPointToRay ( Input.mousePosition ), out hit, Mathf.Infinity, paintLayerMask ) ) {
				return;
			}

			int x = (int)( hit.textureCoord.x * mTexWidth );
			int y = (int)( hit.textureCoord.y * mTexHeight );

			mCurrentPixelPaletteIndex = mPixelPaletteData [ x, y ];

			// -1 marks pixels outside every section; mapping it to -3 makes it the same as no hit.
			if ( mCurrentPixelPaletteIndex == -1 ) {
				mCurrentPixelPaletteIndex = -3;
			}



			if ( !Physics.Raycast ( cam.ScreenPointToRay ( Input.mousePosition ), out hit, Mathf.Infinity, paintLayerMask ) ) {
				return;
			}

			// Start point of the stroke in float pixel coordinates; the first OnPaintMove draws
			// its line from here.
			pixelUV = hit.textureCoord;
			pixelUV.x *= mTexWidth;
			pixelUV.y *= mTexHeight;

			initialX = x;
			initialY = y;

			mPaintSectionInputDown = true;
		}

		/// <summary>
		/// Ends a brush stroke in colouring mode. Only when OnPaintMove has painted since the last
		/// release does it log the stroke and check whether the section under the press now counts
		/// as done.
		/// </summary>
		void OnTouchReleased ()
		{
			if (GameConfig.instance.GetAllowPaintBrushMode()) {
				if (mColouringMode) {
					if (mPaintingWithBrush) {

						AnalyticsHandler.instance.LogEvent ("Colouring Mode", "Paint Colour", string.Empty, 0);

						mPaintingWithBrush = false;

						CheckForCompletedSection (mCurrentPixelPaletteIndex, mSelectedColor, mPaintColor);
					}
				}
			}
		}

		/// <summary>
		/// Free brush painting is allowed only in colouring mode, with brush mode on and a paint
		/// selected. Each move stamps a circle at the hit and, when connectBrushStokes is on, a
		/// line back to the previous point.
		/// </summary>
		void OnPaintMove ( Vector2 pos )
		{
			if ( mFillingSection ) {
				return;
			}

			// can't paint in fill mode (yet)
			if (!GameConfig.instance.GetAllowPaintBrushMode () || mColouringMode == false)
				return;

			if ( !mPaintSelected )
				return;

			RaycastHit hit;

			if ( !Physics.Raycast ( cam.ScreenPointToRay ( Input.mousePosition ), out hit, Mathf.Infinity, paintLayerMask ) ) {
				wentOutside = true;
				return;
			}

			pixelUVOld = pixelUV;
			pixelUV = hit.textureCoord;
			pixelUV.x *= mTexWidth;
			pixelUV.y *= mTexHeight;

			// Reset pixelUVOld if just entering drawing area (to avoid a visible stroke).
			if (wentOutside) {
				pixelUVOld = pixelUV;
				wentOutside = false;
			}

			switch (drawMode) {
				case DrawMode.Default:
					// This circle at the current point also covers the end of the line, which the
					// spaced stamps of DrawLine can skip.
					DrawCircle ((int)pixelUV.x, (int)pixelUV.y);
					break;
				default:
					Debug.LogError ("Unknown drawMode");
					break;
			}
			textureNeedsUpdate = true;


			// Auto adjust brush size when drawing faster. drag speed in pixels (speedwise)
			float speed = (pixelUV - pixelUVOld).magnitude;
			if ( speed > 0) {
				speed = Mathf.Clamp ( speed, brushSizeMin, brushSizeMax );
				SetBrushSize ( Mathf.RoundToInt ( Mathf.SmoothDamp ( brushSize, speed, ref mBrushSizeVelocity, 0.5f ) ) );
			}

			// Connect brush stroke between current and last position to get smooth stroke.

			if (connectBrushStokes && textureNeedsUpdate) {
				switch (drawMode) {
					case DrawMode.Default:
						DrawLine (pixelUVOld, pixelUV);
						break;
					default:
						break;
				}
				pixelUVOld = pixelUV;
				textureNeedsUpdate = true;
			}

			mPaintingWithBrush = true;
		}

		/// <summary>
		/// Turns a press and release on a section into a fill. It needs the press flag from
		/// OnPaintStart, a selected paint and a section index of 0 or more, and it skips hinted
		/// sections. StartFill runs before PaintFill is posted because it fills in the row range of
		/// details.
		/// </summary>
		void OnPaintStop ( Vector3 mouseWorldPos )
		{
			if ( mGameCompleted )
				return;

			if ( mFillingSection ) {
				return;
			}

			if ( !mPaintSectionInputDown )
				return;

			mPaintSectionInputDown = false;

			if (GameConfig.instance.GetAllowPaintBrushMode () && mColouringMode) {
				
			}

			if ( mPaintSelected && mCurrentPixelPaletteIndex >= 0) {
				if ( mAreasAlreadyHinted.Contains ( mCurrentPixelPaletteIndex ) ) // already hinted area, don't allow changing it
				{
					return;
				}

                PaintFillDetails details = new PaintFillDetails ();

                if ( mColouringMode ) {
                    details.paletteColorUsed = mColouringPaintColour;
                } else {
                    // Outside colouring mode, the fill colour comes from the palette by the
                    // selected index.
                    details.paletteColorUsed = mCurrentPalette [ mSelectedColor ];
                }

				details.paletteIndexUsed = mSelectedColor;
				details.sectionPaletteIndex = mCurrentPixelPaletteIndex;
				details.mouseClickPos = mouseWorldPos;
				mColorUsed = mSelectedColor;

				StartFill ( details );

                MessageKit<PaintFillDetails>.post ( Events.GameEvents.PaintFill, details );
			}
		}

		/// <summary>
		/// StartFill scans for mCurrentPixelPaletteIndex, so that field is set to the hinted
		/// section before the call. Hints that arrive during a fill are dropped.
		/// </summary>
		void OnHintFill ( PaintFillDetails details )
		{
            if ( !mFillingSection )
            {
                mColorUsed = details.sectionPaletteIndex;
                mCurrentPixelPaletteIndex = details.sectionPaletteIndex;
                StartFill ( details );
                mAreasAlreadyHinted.Add ( mCurrentPixelPaletteIndex );
                MessageKit<int>.post ( Events.UIEvents.DisablePaletteColor, details.sectionPaletteIndex );
                MessageKit.post ( Events.UIEvents.ShowHint );
            }
        }

        /// <summary>
        /// Replaces the prefill queue with one entry per section, each with its own colour and
        /// palette index -1. The row range comes from a full scan of the section map for each
        /// section, so the cost grows with sections times pixels.
        /// </summary>
        void OnPrefillCustomColors (Dictionary<int, Color> prefilledSections)
        {
            mPrefilledColors.Clear ();

            foreach ( var item in prefilledSections ) {
                PaintFillDetails details = new PaintFillDetails ();
                int sectionNumber = item.Key;
                Color sectionColor = item.Value;

                // Get Min/Max values of section

                int minY = int.MaxValue;
                int maxY = 0;

                for ( int x = 0; x < mTexWidth; ++x ) {
                    for ( int y = 0; y < mTexHeight; ++y ) {
                        if ( mPixelPaletteData [ x, y ] == (sbyte) sectionNumber ) {
                            if ( y > maxY )
                                maxY = y;

                            if ( y < minY )
                                minY = y;
                        }
                    }
                }

                details.paletteIndexUsed = -1;
                details.sectionPaletteIndex = (sbyte) sectionNumber;
                details.paletteColorUsed = sectionColor;
                details.minY = minY - FILL_START_BUFFER;
                details.maxY = maxY;
                // alreadyColored sits one row below the section, so the first row painted is the
                // section's lowest.
                details.alreadyColored = minY - 1;

                mPrefilledColors.Add ( details );
            }

            mAutoFillingCorrectColors = true;
            mFillingSection = true;
            MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
            mFillingElapsedTime = 0f;
        }

		/// <summary>
		/// Entries from PrefillColors are marked as hinted; entries from PrefillColorsNotHint are
		/// not.
		/// </summary>
		void OnPrefillColors (Dictionary<int, int> prefilledPaletteIndicies)
		{
            OnPrefillColors ( prefilledPaletteIndicies, true );
        }

        void OnPrefillColorsNotHint ( Dictionary<int,int> prefilledPaletteIndicies )
        {
            OnPrefillColors ( prefilledPaletteIndicies, false );
        }

        /// <summary>
        /// Appends to mPrefilledColors without clearing it, using pairs of section number and
        /// palette index. paletteColorUsed is left as created, so the palette colour applies
        /// outside colouring mode.
        /// </summary>
        void OnPrefillColors (Dictionary<int,int> prefilledPaletteIndicies, bool alreadyHinted)
        {
            foreach ( var item in prefilledPaletteIndicies ) {
                PaintFillDetails details = new PaintFillDetails ();
                int sectionNumber = item.Key;
                int paletteIndex = item.Value;

                // Get Min/Max values of section

                int minY = int.MaxValue;
                int maxY = 0;

                for ( int x = 0; x < mTexWidth; ++x ) {
                    for ( int y = 0; y < mTexHeight; ++y ) {
                        if ( mPixelPaletteData [ x, y ] == (sbyte) sectionNumber ) {
                            if ( y > maxY )
                                maxY = y;

                            if ( y < minY )
                                minY = y;
                        }
                    }
                }

                details.paletteIndexUsed = (sbyte) paletteIndex;
                details.sectionPaletteIndex = (sbyte)sectionNumber;

                if (alreadyHinted)
                    mAreasAlreadyHinted.Add (details.sectionPaletteIndex);
                
                details.minY = minY - FILL_START_BUFFER;
                details.maxY = maxY;
                details.alreadyColored = minY - 1;

                mPrefilledColors.Add ( details );
            }

            mAutoFillingCorrectColors = true;
            mFillingSection = true;
            MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
            mFillingElapsedTime = 0f;

        }

        /// <summary>
        /// Finds the lowest and highest rows of the section held in mCurrentPixelPaletteIndex, not
        /// details.sectionPaletteIndex, so callers must set that field first. Example: rows
        /// 120..300 give minY 70, maxY 300 and alreadyColored 119.
        /// </summary>
        void StartFill ( PaintFillDetails details ) {
            int minY = int.MaxValue;
            int maxY = 0;

            for ( int x = 0; x < mTexWidth; ++x ) {
                for ( int y = 0; y < mTexHeight; ++y ) {
                    if ( mPixelPaletteData [ x, y ] == mCurrentPixelPaletteIndex ) {
                        if ( y > maxY )
                            maxY = y;

                        if ( y < minY )
                            minY = y;
                    }
                }
            }

            details.maxY = maxY;
            details.minY = minY - FILL_START_BUFFER;
            details.alreadyColored = minY - 1;

            mCurrentPaintFillDetails = details;
            mFillingSection = true;

            MessageKit<bool>.post (Events.GameEvents.PaintFilling, mFillingSection);
            mFillingElapsedTime = 0f;
        }

        void OnSetColouringMode ( bool enabled )
        {
            mColouringMode = enabled;
        }

        /// <summary>
        /// Posts PaintedSection when a section counts as done. Outside colouring mode, a
        /// palette index at or beyond the palette size returns without posting. Wave and instant fills always count as
        /// done; free-brush colouring counts only when getAreaSize, useLockArea and
        /// useMaskLayerOnly are all on and the pixel check passes.
        /// </summary>
        void CheckForCompletedSection ( sbyte pixelLockNumber, sbyte paletteIndexUsed, Color c )
		{
			// For a palette index past the end of the palette there is nothing to compare against
			// outside colouring mode.
			if ( !mColouringMode && mCurrentPalette.Count <= paletteIndexUsed ) {
				return;
			}

            Color32 colorUsed;

            if ( mColouringMode ) {
                colorUsed = c;
            } else {
                colorUsed = mCurrentPalette [ paletteIndexUsed ];
            }

			// do bounds check, if color is correct, check pixels
			bool sectionComplete = false;

			// With brush mode on in colouring mode, every caller goes through the pixel count, and
			// the section counts as done only when all three flags are set. In any other mode it
			// counts as done at once.
			if (GameConfig.instance.GetAllowPaintBrushMode () && mColouringMode ) {
				if ( getAreaSize && useLockArea && useMaskLayerOnly ) {
					int totalPixelsForArea = 0; // count all pixels belonging to that section
					int correctColoredPixels = 0; // count how many of those pixels have correct color
					float percentageComplete = 0f; // % of correctly colored pixels belonging to that section
					int sumX = 0;
					int sumY = 0;

					int minX = mTexWidth, minY = mTexHeight, maxX = 0, maxY = 0;

					for ( int x = 0; x < mTexWidth; x++ ) {
						for ( int y = 0; y < mTexHeight; y++ ) {
							if ( mPixelPaletteData [ x, y ] == pixelLockNumber ) {
								if ( x + y < minX + minY ) {
									minX = x;
									minY = y;
								}
								if ( x + y > maxX + maxY ) {
									maxX = x;
									maxY = y;
								}

								sumX += x;
								sumY += y;
								totalPixelsForArea++;

								// A pixel counts only if all four bytes match the colour used
								// exactly, so additive blending that leaves a channel one step
								// short does not count.
								if ( IsSameColor ( colorUsed, mPixels [ ( mTexWidth * y + x ) * 4 ], mPixels [ ( mTexWidth * y + x ) * 4 + 1 ], mPixels [ ( mTexWidth * y + x ) * 4 + 2 ], mPixels [ ( mTexWidth * y + x ) * 4 + 3 ] ) ) {
									correctColoredPixels++;
								}
							}
						}
					} //for x

					// A section with no pixels gives 0 / 0, a float NaN, which fails the test
					// below. 995 of 1000 pixels gives exactly 0.995 and fails; 996 passes.
					percentageComplete = (float)correctColoredPixels / totalPixelsForArea;

					if ( percentageComplete > 0.995f ) // some pixels might not fill correctly, so just go 99.5% 
					{
						sectionComplete = true;
					}
				}
			} else {
				sectionComplete = true;
			}


			if ( sectionComplete ) {
                PaintedSectionData data = new PaintedSectionData();
                // PixelToWorld gives an offset from the canvas centre. Adding the transform
                // position makes it a world point, which is then moved 10 units toward negative z.
                data.initialPaintPosition = PixelToWorld ( initialX, initialY ) + gameObject.transform.position + new Vector3 ( 0f, 0f, -10f );
                data.x = initialX;
                data.y = initialY;
                data.color = colorUsed;
                data.paintedColorPaletteIndex = paletteIndexUsed;
                data.sectionPaletteIndex = pixelLockNumber;

                MessageKit<PaintedSectionData>.post ( Events.GameEvents.PaintedSection, data );
			}
		}


		#endregion Events

		#region Texture
  
		/// <summary>
		/// Clears the flag first, then uploads the whole mPixels buffer in one call. Apply(false)
		/// skips mipmaps, which the texture was created without.
		/// </summary>
		void UpdateTexture ()
		{
			if ( !textureNeedsUpdate ) {
				return;
			}

			textureNeedsUpdate = false;

			tex.LoadRawTextureData ( mPixels );
			tex.Apply ( false );
		}

		/// <summary>
		/// Paints every pixel of the section at once, with the palette colour or, in colouring
		/// mode, the custom colour, and flags an upload.
		/// </summary>
		void FillInstant ( sbyte pixelLockNumber, sbyte paletteIndexUsed, Color customColor )
		{
            Color32 colorToUse;

            if ( mColouringMode ) {
                colorToUse = customColor;
            } else {
                colorToUse = mCurrentPalette [ paletteIndexUsed ];
            }

			for ( int y = 0; y < mTexHeight; y++ ) {
				for ( int x = 0; x < mTexWidth; x++ ) {
					if ( mPixelPaletteData [ x, y ] == pixelLockNumber ) {
						int pixel = ( ( y * mTexWidth ) + x ) << 2;
                        mPixels[pixel] = colorToUse.r;
                        mPixels[pixel+1] = colorToUse.g;
                        mPixels[pixel+2] = colorToUse.b;
                        mPixels[pixel+3] = colorToUse.a;
					}
				}
			}

			textureNeedsUpdate = true;
		}

		/// <summary>
		/// Draws one frame of a fill rising from minY to maxY. Rows from alreadyFinishedY + 1 up to
		/// the front get the final colour. Above the front, a band in a paler wave colour is
		/// stamped where the wave texture is opaque, and the four rows just above the front are
		/// filled solid with it. A second copy of the pattern, scrolled the other way, is drawn
		/// over the band in the final colour. Wave passes stop below maxY, and the last frame, at
		/// percent 1, paints up to maxY in solid colour.
		/// </summary>
		void FillColorWave ( sbyte pixelLockNumber, sbyte paletteIndexUsed, float percent, int minY, int maxY, int alreadyFinishedY, Color customColor )
		{
			if ( !mColouringMode &&mCurrentPalette.Count <= paletteIndexUsed ) {
				return;
			}

            Color32 colorToUse;

            if ( mColouringMode ) {
                colorToUse = customColor;
            } else {
                colorToUse = mCurrentPalette [ paletteIndexUsed ];
            }

            // Front row: with minY 50, maxY 300 and percent 0.5, ceil(125) + 50 = 175.
            int allCompleteIndex = Mathf.CeilToInt ( ( maxY - minY ) * percent ) + minY;

            for (int y = alreadyFinishedY + 1; y <= allCompleteIndex; ++y) {
                // Rows below zero come from the start buffer under a section near the bottom edge,
                // and are skipped.
                if (y< 0)
                    continue;

                    for ( int x = 0; x < mTexWidth; ++x ) {
                        if (mPixelPaletteData[x,y] == pixelLockNumber) {
                            int pixel = (y * mTexWidth + x) << 2;
                            mPixels[pixel] = colorToUse.r;
                            mPixels[pixel + 1] = colorToUse.g;
                            mPixels[pixel + 2] = colorToUse.b;
                            mPixels[pixel + 3] = colorToUse.a;
                        }
                    }
            }

            HSBColor hsvColor = new HSBColor ( colorToUse );

            // Saturated colours get half their saturation. Greys and whites, with saturation below
            // 0.1, are set to half brightness instead, so the wave still shows against them.
            if (hsvColor.s >= 0.1f) {
                hsvColor.s *= 0.5f;
            } else {
                hsvColor.b = 0.5f;
            }

            Color32 waveColor = hsvColor.ToColor ();

            // At percent 0.5 the offset is 300, so column 400 reads wave column (400 + 300) % 512
            // = 188.
            int xTempOffset = Mathf.FloorToInt ( percent * WAVE_SPEED );

            int waveYStart = allCompleteIndex + 5;
            
            for ( int y = waveYStart; y < waveYStart + mWaveHeight; ++y ) {
                for ( int x = 0; x < mTexWidth; ++x ) {
                    if (y >= maxY || y < 0)
                        continue;

                    if ( mPixelPaletteData [ x, y ] != pixelLockNumber ) {
                        continue;
                    }

                    int xWaveIndex = ( x + xTempOffset ) % 512;

                    if ( mFillWavePixels [ ( y- waveYStart)* mTexWidth + xWaveIndex].a >0) {
                        int pixel = ( y * mTexWidth + x ) << 2;
                        mPixels [ pixel ] = waveColor.r;
                        mPixels [ pixel + 1 ] = waveColor.g;
                        mPixels [ pixel + 2 ] = waveColor.b;
                        mPixels [ pixel + 3 ] = 255;
                    }


                }
            }

            // Fills the four rows between the front and waveYStart with the wave colour.
            for ( int y = allCompleteIndex + 1; y < waveYStart; ++y ) {
                for ( int x = 0; x < mTexWidth; ++x ) {
                    if ( y >= maxY || y < 0 )
                        continue;

                    if ( mPixelPaletteData [ x, y ] != pixelLockNumber ) {
                        continue;
                    }


                    int pixel = ( y * mTexWidth + x ) << 2;
                    mPixels [ pixel ] = waveColor.r;
                    mPixels [ pixel + 1 ] = waveColor.g;
                    mPixels [ pixel + 2 ] = waveColor.b;
                    mPixels [ pixel + 3 ] = 255;
                }
            }

            // The second pattern scrolls the other way: at percent 0.5, column 100 reads ((100 -
            // 300) % 512 + 512) % 512 = 312.
            int xTempOffset2 = Mathf.FloorToInt ( -percent * WAVE_SPEED );

            for ( int y = allCompleteIndex + 1; y < allCompleteIndex + mWaveHeight; ++y ) {
                for ( int x = 0; x < mTexWidth; ++x ) {
                    if ( y >= maxY || y < 0 )
                        continue;

                    if ( mPixelPaletteData [ x, y ] != pixelLockNumber ) {
                        continue;
                    }

                    // The offset is negative here, so the remainder is brought back into 0..511.
                    int xWaveIndex = ( ( x + xTempOffset2 ) % 512 + 512 ) % 512;

                    // This pass runs after the paler band, so where both patterns are opaque the
                    // final colour wins.
                    if ( mFillWavePixels [ ( y- allCompleteIndex  )* mTexWidth + xWaveIndex].a >0) {
                        int pixel = ( y * mTexWidth + x ) << 2;
                        mPixels [ pixel ] = colorToUse.r;
                        mPixels [ pixel + 1 ] = colorToUse.g;
                        mPixels [ pixel + 2 ] = colorToUse.b;
                        mPixels [ pixel + 3 ] = 255;
                    }


                }
            }

            textureNeedsUpdate = true;
        }

        /// <summary>
        /// Paints every pixel of the section with the given colour, alpha included, and flags an
        /// upload.
        /// </summary>
        void FillAllColor ( sbyte pixelLockNumber, Color32 color )
		{
			for ( int x = 0; x < mTexWidth; x++ ) {
				for ( int y = 0; y < mTexHeight; y++ ) {
					if ( mPixelPaletteData [ x, y ] == pixelLockNumber ) {
						int pixel = ( ( y * mTexWidth ) + x ) << 2;
                        mPixels [ pixel ] = color.r;
                        mPixels [ pixel + 1 ] = color.g;
                        mPixels [ pixel + 2 ] = color.b;
                        mPixels [ pixel + 3 ] = color.a;
					}
				}
			}

			textureNeedsUpdate = true;
		}

		#endregion Texture



		/// <summary>
		/// Walks the 2r by 2r square around (x, y); index i gives column i % 2r and row i / 2r,
		/// each offset by -r. Cells outside radius r or off the texture are skipped. Example with r
		/// = 2: i = 5 gives offsets (-1, -1), and 1 + 1 &lt;= 4, so the cell is painted. Offsets
		/// run from -r to r - 1, so the stamp is one pixel wider on the low side.
		/// </summary>
		public void DrawCircle ( int x, int y )
		{
			int pixelPosition = 0;

			for ( int i = 0; i < brushSizeX4; ++i ) {
				int xx = ( i % brushSizeX2 ) - brushSize;
				int yy = ( i / brushSizeX2 ) - brushSize;

				if ( ( ( xx * xx ) + ( yy * yy ) ) > brushSizeXbrushSize ) {
					continue;
				}

				if ( x + xx < 0 || y + yy < 0 || x + xx >= mTexWidth || y + yy >= mTexHeight ) {
					continue;
				}

				pixelPosition = ( ( mTexWidth * ( y + yy ) ) + ( x + xx ) ) << 2;

				if ( useAdditiveColors ) {

                    // Additive mode blends each channel toward the paint colour by alphaLerpVal;
                    // with the lock on, only pixels whose lock byte is 1 change.
                    if ( !useLockArea ||
                         ( useLockArea && mLockMaskPixels [ pixelPosition ] == 1 )
                       )
                    {
                        mPixels[pixelPosition] = ByteLerp(mPixels[pixelPosition], mPaintColor.r, alphaLerpVal);
                        mPixels[pixelPosition + 1] = ByteLerp(mPixels[pixelPosition + 1], mPaintColor.g, alphaLerpVal);
                        mPixels[pixelPosition + 2] = ByteLerp(mPixels[pixelPosition + 2], mPaintColor.b, alphaLerpVal);
                        mPixels[pixelPosition + 3] = ByteLerp(mPixels[pixelPosition + 3], mPaintColor.a, alphaLerpVal);
                    }

				}
				else 
                { // create solid color
					// Solid mode with the lock on paints only pixels of the section under the
					// press, so strokes stay inside that section.
					if ( !useLockArea || ( useLockArea && 
                                            mPixelPaletteData [ x+xx, y+yy ] == mCurrentPixelPaletteIndex
                                         ))  
                    {
                        mPixels [ pixelPosition ] = mPaintColor.r;
						mPixels [ pixelPosition + 1 ] = mPaintColor.g;
						mPixels [ pixelPosition + 2 ] = mPaintColor.b;
						mPixels [ pixelPosition + 3 ] = mPaintColor.a;
					}
				}
			}
		}

		/// <summary>
		/// True when the two bytes differ by at most paintThreshold. The three XORs swap them so
		/// that a &gt;= b: 100 and 180 become 180 and 100, a difference of 80, within the default
		/// 128.
		/// </summary>
		bool CompareThreshold(byte a, byte b)
		{
			// if reversed, switch them
			if(a < b)
			{
				a ^= b;
				b ^= a;
				a ^= b;
			}

			return (a-b <= paintThreshold);
		}



		/// <summary>
		/// True when each channel of the mask pixel at byte offset pixel is within paintThreshold
		/// of mHitColor.
		/// </summary>
		protected bool CheckPixel ( ref int pixel )
		{
			return ( CompareThreshold ( mMaskPixels [ pixel ], mHitColor.r ) &&
						CompareThreshold ( mMaskPixels [ pixel + 1 ], mHitColor.g ) &&
						CompareThreshold ( mMaskPixels [ pixel + 2 ], mHitColor.b ) &&
						CompareThreshold ( mMaskPixels [ pixel + 3 ], mHitColor.a ) );
		}

		/// <summary>
		/// Exact match on all four channels, used to count correctly coloured pixels.
		/// </summary>
		bool IsSameColor ( Color32 a, byte r, byte g, byte b, byte alpha )
		{
			return ( a.r == r && a.g == g && a.b == b && a.a == alpha );
		}

		#region bresenham brush strokes

		/// <summary>
		/// Bresenham walk from start to end that stamps brush circles along the way. Each step
		/// moves along one axis only, so a diagonal of n pixels takes 2n steps.
		/// </summary>
		public void DrawLine ( int startX, int startY, int endX, int endY )
		{
			int absx = endX - startX;
			// Branch-free absolute value: absx >> 31 is -1 for negatives and 0 otherwise, and +
			// binds before ^, so -5 becomes (-5 - 1) ^ -1 = 5.
			int absXDistance = absx + ( absx >> 31 ) ^ ( absx >> 31 );
			
			absx = endY - startY;
			int absYDistance = absx + ( absx >> 31 ) ^ ( absx >> 31 );
							
			int stepX = startX < endX ? 1 : -1;
			int stepY = startY < endY ? 1 : -1;
			
			// err tracks the distance from the ideal line, and its sign decides which axis steps
			// next.
			int err = absXDistance - absYDistance;
			
			int hqRun = 0;

			while (true)
			{
				if(hiQualityBrush)
				{
					// full brush size everytime, but slower if drawing very big brushstrokes (on 1024x1024)
					DrawCircle(startX, startY);
				}
				else
				{
					// wider stepping to create gaps, for faster draw with large brushes
					
					hqRun++;
				
					// draw a brush circle only every brushSizeDiv4 steps
					if(hqRun > brushSizeDiv4) 
					{
						hqRun = 0;
						DrawCircle(startX, startY);
					}	
				}

				// The end test comes after the stamp, so in high-quality mode the end point is
				// stamped too.
				if ( startX == endX && startY == endY )
				{
					break;
				}

				int e2 = 2 * err;

				if ( e2 > -absYDistance )
				{
					err -= absYDistance;
					startX += stepX;
				} else if ( e2 < absXDistance ) {
					err += absXDistance;
					startY += stepY;
				}
			}
		}		

		/// <summary>
		/// Truncates the float pixel coordinates before the walk.
		/// </summary>
		public void DrawLine(Vector2 start, Vector2 end)
		{
			DrawLine((int)start.x, (int)start.y, (int)end.x, (int)end.y);
		}


		#endregion

		#region Util methods

		/// <summary>
		/// Undoes last paint action, if enabled (undoEnabled)
		/// </summary>
		public void DoUndo()
		{
			// Restores the snapshot taken by the last ClearImage or GrabUndoBuffer, and uploads it
			// directly.
			if (undoEnabled) {
				Array.Copy (undoPixels, mPixels, undoPixels.Length);
				// since we copy to mPixels, we need to load at least once, since UpdateTexture() doesn't always do that
				tex.LoadRawTextureData(undoPixels);
				tex.Apply(false);
			}
		}

		/// <summary>
		/// Clears image to the clearing image if one is used, otherwise to clearColor
		/// </summary>
		public void ClearImage()
		{
			// The current canvas becomes the undo snapshot before it is wiped.
			if (undoEnabled && undoPixels!=null) {
				Array.Copy (mPixels, undoPixels, mPixels.Length);
			}

			if (usingClearingImage) {
				// copy original (mClearPixels) texture to current
				ClearImageWithImage();
			}
			else {
				// create image with size [mTexWidth,mTexHeight] that has color of clearColor 
				int idx = 0;
				// Writes clearColor to every pixel in sequence, which matches the (y * width + x)
				// * 4 layout.
				for (int y=0; y<mTexHeight; ++y) {
					for (int x=0; x<mTexWidth; ++x) {
						mPixels[idx] = clearColor.r;
						mPixels[idx+1] = clearColor.g;
						mPixels[idx+2] = clearColor.b;
						mPixels[idx+3] = clearColor.a;
						idx+=4;
					}
				}

				tex.LoadRawTextureData(mPixels);
				tex.Apply (false);
			}
		}

		public void ClearImageWithImage()
		{
			//  could also just change reference, but this one is safer
			Array.Copy(mClearPixels, 0, mPixels, 0, mClearPixels.Length);
			// since we copy to mPixels, we need to load at least once, since UpdateTexture() doesn't always do that
			tex.LoadRawTextureData (mClearPixels);
			tex.Apply(false);
		}

		/// <summary>
		/// Reads mask (Region) using maskTex texture
		/// </summary>
		public void ReadMaskImage()
		{
			// Converts the float pixels of maskTex to bytes by multiplying by 255 and truncating,
			// so 0.5 becomes 127. The buffer is sized from mTexWidth and mTexHeight, which
			// SetMaskImage sets to the mask's size just before.
			mMaskPixels = new byte[mTexWidth*mTexHeight*4];

			Color[] dump = maskTex.GetPixels();
			for (int cc=0; cc<dump.Length; cc++)
			{
				mMaskPixels[cc*4] = (byte)(dump[cc].r*255);
				mMaskPixels[cc*4+1] = (byte)(dump[cc].g*255);
				mMaskPixels[cc*4+2] = (byte)(dump[cc].b*255);
				mMaskPixels[cc*4+3] = (byte)(dump[cc].a*255);
			}
		}

		/// <summary>
		/// Reads clearImage texture. clearImage is saved in material <targetTexture> as texture
		/// </summary>
		public void ReadClearingImage()
		{
			// Copies the material's texture into tex, then reads each pixel back into mClearPixels
			// with the same byte conversion as ReadMaskImage. mTexWidth and mTexHeight must
			// already match that texture's size.
			mClearPixels = new byte[mTexWidth*mTexHeight*4];

			tex.SetPixels32(((Texture2D)myRenderer.material.GetTexture(targetTexture)).GetPixels32());
			tex.Apply(false);

			int pixel = 0;
			for(int y=0;y<mTexHeight;y++) {
				for(int x=0;x<mTexWidth;x++) {
					Color d = tex.GetPixel(x,y);
					mClearPixels[pixel] = (byte)(d.r*255);
					mClearPixels[pixel+1] = (byte)(d.g*255);
					mClearPixels[pixel+2] = (byte)(d.b*255);
					mClearPixels[pixel+3] = (byte)(d.a*255);
					pixel+=4;
				}
			}

		}





		// builds the canvas quad mesh over playfieldBounds
		void CreateCanvasQuad ()
		{
			// Corners run bottom-left, top-left, top-right, bottom-right of playfieldBounds, with
			// matching UVs, so texture coordinate (0, 0) sits at the lower-left corner.
			Mesh m = GetComponent<MeshFilter>().mesh;
			m.Clear ();

			m.vertices = new Vector3[] {
				new Vector3 ( playfieldBounds.bounds.min.x, playfieldBounds.bounds.min.y, 0 ),
				new Vector3 ( playfieldBounds.bounds.min.x, playfieldBounds.bounds.max.y, 0 ),
				new Vector3 ( playfieldBounds.bounds.max.x, playfieldBounds.bounds.max.y, 0 ),
				new Vector3 ( playfieldBounds.bounds.max.x, playfieldBounds.bounds.min.y, 0 ),
			};

			m.uv = new Vector2[] {
				new Vector2 (0, 0),
				new Vector2 (0, 1),
				new Vector2(1, 1),
				new Vector2 (1, 0)
			};
			// Two triangles, 0-1-2 and 0-2-3, cover the quad.
			m.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			m.RecalculateNormals (); // calculate stuff if material uses normal/bump etc
			m.tangents = new Vector4[] { new Vector4 (1f, 0f, 0f, -1f), new Vector4 (1f, 0f, 0f, -1f), new Vector4 (1f, 0f, 0f, -1f), new Vector4 (1f, 0f, 0f, -1f) }; // must, otherwise wont work properly for normal-mapped shaders etc

			// add mesh collider always (we need it for raytest)
			gameObject.AddComponent<MeshCollider>();
		}

		/// <summary>
		/// Deselects the paint only if it is the one disabled, so OnPaintMove and OnPaintStop stop
		/// acting until another paint is picked.
		/// </summary>
		void OnDisablePaletteColor ( int paletteIndex )
		{
			if (mSelectedColor == paletteIndex) 
			{
				mPaintSelected = false;
			}
		}



		/// <summary>
		/// Sets the brush size, validation included
		/// </summary>
		public void SetBrushSize( int newSize )
		{
			// Clamped to 1..999. For r = 24 the precalculated values are brushSizeX2 48,
			// brushSizeXbrushSize 576 and brushSizeX4 2304.
			brushSize = Mathf.Clamp(newSize, 1, 999);

			// reset brush precalculated values
			brushSizeX2 = brushSize << 1;
			brushSizeXbrushSize = brushSize * brushSize;
			brushSizeX4 = brushSizeXbrushSize << 2;
			// Stamp spacing for DrawLine: 0 in high quality, otherwise r / 4 rounded down, which
			// is 6 for r = 24.
			brushSizeDiv4 = (hiQualityBrush) ? 0 : brushSize >> 2;
		}



		/// <summary>
		/// Sets the brush to use dragging (lines) like usual paint brush
		/// </summary>
		public void SetDrawModeBrush ()
		{
			drawMode = DrawMode.Default;
		}

		/// <summary>
		/// Sets the brush to use filling from clicked position
		/// </summary>
		public void SetDrawModeFill ()
		{
			drawMode = DrawMode.FloodFill;
		}

		/// <summary>
		/// Returns Texture2D of current paint image
		/// </summary>
		public Texture2D GetCanvasAsTexture()
		{
			// A separate texture, so later strokes do not change it; its size is the canvas size
			// divided by resolutionScaler.
			Texture2D copyTexture = new Texture2D((int)(mTexWidth/resolutionScaler), (int)(mTexHeight/resolutionScaler), TextureFormat.RGBA32, false);
			copyTexture.LoadRawTextureData (mPixels);
			copyTexture.Apply(false);
			return copyTexture;
		}


		/// <summary>
		/// Maps a pixel to an offset from the renderer's centre. Pixel 512 of 512 on a canvas 10
		/// units wide gives (1 - 0.5) * 10 = 5, and the middle pixel gives 0. z is always 0.
		/// </summary>
		public Vector3 PixelToWorld(int x, int y)
		{
			Vector3 pixelPoint = new Vector3(x,y,0);

			float horzSize = myRenderer.bounds.size.x;
			float vertSize = myRenderer.bounds.size.y;
			float myFactorX = (( (pixelPoint.x)/mTexWidth) - 0.5f); 
			float myFactorY = (( (pixelPoint.y)/mTexHeight) - 0.5f); 
			return new Vector3 (myFactorX*horzSize, myFactorY*vertSize, 0); 
		}


		public void SetPaintColor(Color32 newColor)
		{
			mPaintColor = newColor;

			// SetBrushAlphaStrength runs first, so alphaLerpVal uses the current strength.
			SetBrushAlphaStrength(brushAlphaStrength);
			alphaLerpVal = mPaintColor.a / brushAlphaStrengthVal;
		}

		/// <summary>
		/// Sets the brush alpha strength.
		/// </summary>
		public void SetBrushAlphaStrength(float val)
		{
			// Stores 255 divided by the strength: 0.01 gives 25500, so the lerp fraction becomes
			// alpha / 25500. A strength of 0 gives infinity and a lerp fraction of 0.
			brushAlphaStrengthVal = 255f / val;
		}


		/// <summary>
		/// Moves value1 toward value2 by amount and truncates the result: 100 toward 200 by 0.01
		/// gives 101.
		/// </summary>
		private byte ByteLerp(byte value1, byte value2, float amount) {
			return (byte) (value1 + (value2-value1)*amount);
		}


		#endregion

		void GrabUndoBuffer ()
		{
			// Snapshots the canvas for DoUndo. undoPixels exists only if undoEnabled was on when
			// InitializeEverything ran.
			Array.Copy ( mPixels, undoPixels, mPixels.Length );
		}

		/// <summary>
		/// Sets the mask image to be used with lockarea and masking regions of image.
		/// </summary>
		public void SetMaskImage(Texture2D newtex)
		{
            // Materials named CanvasWithAlpha or CanvasDefault turn masking off. Any other
            // material takes the mask as _MaskTex, the canvas size becomes the mask's, and
            // ReadMaskImage reads the mask into bytes.
            if (myRenderer.material.name.StartsWith ("CanvasWithAlpha") || myRenderer.material.name.StartsWith ("CanvasDefault")) {
                Debug.LogWarning ("CanvasWithAlpha and CanvasDefault materials do not support using MaskImage (layer). Disabling 'useMaskImage'");
                Debug.LogWarning ("CanvasWithAlpha and CanvasDefault materials do not support using MaskImage (layer). Disabling 'useMaskLayerOnly'");
                useMaskLayerOnly = false;
                useMaskImage = false;
                maskTex = null;
            }
            else
            {
                maskTex = newtex;
                mTexWidth = newtex.width;
                mTexHeight = newtex.height;
                myRenderer.material.SetTexture("_MaskTex", newtex);

                ReadMaskImage();

                textureNeedsUpdate = true;
            }
        }

		void OnPauseFill ( bool pause )
		{
			// Pausing freezes both fill progress and the timer in Update; the canvas still pans
			// and uploads.
			mPauseFill = pause;
		}
	}
}
