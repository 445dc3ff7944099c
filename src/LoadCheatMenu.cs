/*
 * Only in debug builds, checks the keys every frame: M or five touches opens the cheat menu, and
 * keys 1, 2, 5 and 9 set the time scale.
 */
using UnityEngine;

public class LoadCheatMenu : MonoBehaviour {

	public GameObject cheatMenuGameObject;

	void Start () 
	{
		GameUtils.Assert(cheatMenuGameObject, "assert failed");
	}
	
	void Update () 
	{
		if(Debug.isDebugBuild)
		{
			if(Input.GetKeyDown(KeyCode.M) || Input.touchCount == 5)
			{
				cheatMenuGameObject.SetActive(true);
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha2))
			{
				// Key 2 restores normal speed after the slow or fast settings.
				Time.timeScale = 1.0f;
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha1))
			{
				Time.timeScale= 0.1f;
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha5))
			{
				Time.timeScale = 5;
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha9))
			{
				Time.timeScale = 25;
			}	
		}
	}
}
