using Prime31.StateKit;

/// <summary>
/// First state: waits for the server config, then picks the first level or the menu (skeleton).
/// </summary>
public class SplashScreenState : SKState<GameStateMachine>
{
	public override void begin()
	{
	}

	public override void update(float deltaTime)
	{
	}

	public override void end()
	{
	}
}
