using UnityEngine;
using System.Collections;

/// <summary>
/// Covers the screen with a screenshot quad, then slides it to transitionEndTransform when a level
/// starts.
/// </summary>
public class LevelTransition : MonoBehaviour 
{
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Material material;
	public Transform transitionEndTransform;

	// position that the quad goes when not in use
	private Vector3 mOffScreenPos = new Vector3(9999, 9999, 9999);

	// The last screenshot, destroyed when the next one replaces it
	private Texture2D mScreenshot;

	void Awake () 
	{
		GameUtils.Assert( meshFilter, "assert failed" );
		GameUtils.Assert( material, "assert failed" );
		GameUtils.Assert( meshRenderer, "assert failed" );
		GameUtils.Assert( transitionEndTransform, "assert failed" );

		meshRenderer.material = material;

		MessageKit.addObserver(Events.UIEvents.TakeLevelTransitionScreenshot, OnTakeLevelTransitionScreenshot );
		MessageKit.addObserver(Events.UIEvents.StartLevelTransition, OnStartLevelTransition );

		gameObject.transform.localPosition = mOffScreenPos;
	}
	
	void Start ()
	{
		// generate quad for the screenshoit
		// Built in Start from the screen size at that moment; a later resolution change leaves the
		// old aspect.
		meshFilter.mesh = generateQuadMesh();
	}

	void OnDestroy()
	{
		MessageKit.removeObserver(Events.UIEvents.TakeLevelTransitionScreenshot, OnTakeLevelTransitionScreenshot );
		MessageKit.removeObserver(Events.UIEvents.StartLevelTransition, OnStartLevelTransition );
	}

	void Update()
	{

	}

	void OnTakeLevelTransitionScreenshot()
	{
		// screenshot and assign to quad
		StartCoroutine( "GetScreenShot" );
	}

	/// <summary>
	/// Reads the current render target, so it must be called after rendering finishes or the frame
	/// is incomplete.
	/// </summary>
	Texture2D getScreenshotTexture()
	{
		var texture = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
		texture.ReadPixels( new Rect (0, 0, Screen.width, Screen.height), 0, 0, false );
		texture.Apply( false );
		
		return texture;
	}

	Mesh generateQuadMesh()
	{
		float ySize = 5;
		// Height is fixed at 10 units (plus or minus 5) and width follows aspect, e.g. 1920x1080
		// gives xSize of about 8.89.
		float xSize = ySize * ((float)Screen.width/Screen.height);

		return new Mesh
		{
			vertices = new Vector3[]
			{
				new Vector3(-xSize,-ySize,0),
				new Vector3(-xSize, ySize,0),
				new Vector3(xSize,-ySize,0),
				new Vector3(xSize,ySize,0)
			},
			uv = new Vector2[]
			{
				new Vector2(0,0),
				new Vector2(0,1),
				new Vector2(1,0),
				new Vector2(1,1)
			},
			triangles = new int[]
			{
				0,1,2,
				3,2,1
			}
		};
	}

	/// <summary>
	/// Started by name through StartCoroutine so the string must match this method name.
	/// </summary>
	System.Collections.IEnumerator GetScreenShot()
	{
		// wait for world to be rendered to texture
		yield return new WaitForEndOfFrame();
		
		Texture2D tex = getScreenshotTexture();
		if (mScreenshot != null)
			Destroy(mScreenshot);
		mScreenshot = tex;
		meshRenderer.material.mainTexture = tex;
		
		// move the quad up front when we have the screenshot
		gameObject.transform.localPosition = new Vector3( 0, 0, -500f );
		gameObject.transform.localRotation = Quaternion.identity;


		// The level start continues only after the quad covers the screen, hiding the switch.
		MessageKit.post(Events.UIEvents.LevelTransitionScreenShotTaken);
	}

	void OnStartLevelTransition()
	{
		// Position and rotation tweens share the 0.45 s duration so they finish together.
		gameObject.transform.ZKlocalPositionTo( transitionEndTransform.localPosition, 0.45f ).start();
		gameObject.transform.ZKlocalRotationTo( transitionEndTransform.localRotation, 0.45f ).start();
	}
}
