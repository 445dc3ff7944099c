using UnityEngine;

/// <summary>
/// Shows or hides the main menu root on EnableMainMenuUI. It is hidden at Start.
/// </summary>
public class MainMenuUI : MonoBehaviour {

    public GameObject uiRoot;

	void Awake()
	{
		MessageKit<bool>.addObserver(Events.UIEvents.EnableMainMenuUI, OnEnableMainMenu);
	}

    void Start()
    {
		uiRoot.SetActive(false);
    }

	void OnDestroy()
	{
		MessageKit<bool>.removeObserver(Events.UIEvents.EnableMainMenuUI, OnEnableMainMenu);
	}

    void Update()
    {
    }
	
	void OnEnableMainMenu(bool enable)
	{
		uiRoot.SetActive(enable);
	}
}
