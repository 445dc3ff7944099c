using Prime31.StateKit;

/// <summary>
/// The level select: shown on begin, left for the game when a level button loads a level.
/// </summary>
public class MainMenuState : SKState<GameStateMachine>
{
	public override void begin()
	{
		MessageKit<LevelData>.addObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		// Refreshed before it shows, so pending unlock animations play as the menu appears.
		MessageKit.post(Events.UIEvents.RefreshLevelSelect);
		MessageKit<bool>.post(Events.UIEvents.EnableMainMenuUI, true);
	}

	public override void end()
	{
		MessageKit<LevelData>.removeObserver(Events.GameEvents.LoadLevel, OnLoadLevel);
		MessageKit<bool>.post(Events.UIEvents.EnableMainMenuUI, false);
	}

	void OnLoadLevel(LevelData data)
	{
		_machine.changeState<MainGameState>();
	}
}
