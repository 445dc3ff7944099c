/*
 * Stretches the splash texture to match the screen's aspect ratio. It loads the scene named by
 * loadLevelName once, on the first Update. Static Hide deactivates the instance that Awake stored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	public string loadLevelName;

	private bool isLoading;

	public static SplashScreen me;

	void Awake()
	{
		me = this;
	}

	void Start()
	{
		GUITexture splash = gameObject.GetComponent<GUITexture>();
		
		//Rescale the texture to cover the entire screen
		float textureRatio = (float)splash.texture.width / splash.texture.height;
		float screenRatio = (float)Screen.width / Screen.height;
		Vector3 scale = Vector3.one;
		if (Screen.width >= Screen.height)
		{
			// Example: a square texture (ratio 1) on a 16:9 screen (ratio about 1.78) gives an x
			// scale of about 0.56.
			scale.x *= textureRatio / screenRatio;
		}
		else
		{
			scale.y *= screenRatio / textureRatio;
		}
		transform.localScale = scale;
	}
	
	void Update()
	{
		if (!isLoading)
		{
			SceneManager.LoadScene(me.loadLevelName);
			
			isLoading = true;
		}
	}

	public static void Hide()
	{
		if (me != null)
		{
			me.gameObject.SetActive(false);
		}
	}
}
