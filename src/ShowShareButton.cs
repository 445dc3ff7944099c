using UnityEngine;

/// <summary>
/// Shows or hides the object it sits on as the game config's ShowShareButton says; it keeps
/// listening while hidden.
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
		gameObject.SetActive(GameConfig.instance.ShowShareButton());
	}
}
