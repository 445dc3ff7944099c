using Prime31.StateKit;

/// <summary>
/// First state: waits for the server config, then sends a new player (no stars on stage 0) to the
/// first level and everyone else to the level select.
/// </summary>
public class SplashScreenState : SKState<GameStateMachine>
{
	public override void update(float deltaTime)
	{
		if (!GameConfig.instance.ReceivedConfig())
			return;

		if (Player.instance.GetStarsEarned(0) == 0)
		{
			_machine.changeState<LoadFirstLevelState>();
		}
		else
		{
			_machine.changeState<MainMenuState>();
		}
	}
}
