using UnityEngine;

/// <summary>
/// Listens for the game config update; the handler currently does nothing.
/// </summary>
public class ShowShareButton : MonoBehaviour
{
	void Awake()
	{
		MessageKit.addObserver(MessageName.UpdateGameConfigComplete, OnUpdatedGameConfig);
	}
	
	void OnDestroy()
	{
		MessageKit.removeObserver(MessageName.UpdateGameConfigComplete, OnUpdatedGameConfig);
	}

	void OnUpdatedGameConfig()
	{
	}
}
