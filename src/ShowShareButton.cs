using UnityEngine;

/// <summary>
/// Listens for the game config update; the handler currently does nothing.
/// </summary>
public class ShowShareButton : MonoBehaviour
{
	void Awake()
	{
		MessageKit.addObserver(Events.GameEvents.UpdatedGameConfig, OnUpdatedGameConfig);
	}
	
	void OnDestroy()
	{
		MessageKit.removeObserver(Events.GameEvents.UpdatedGameConfig, OnUpdatedGameConfig);
	}

	void OnUpdatedGameConfig()
	{
	}
}
