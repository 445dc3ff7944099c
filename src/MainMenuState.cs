using Prime31.StateKit;

/// <summary>
/// The level select (skeleton).
/// </summary>
public class MainMenuState : SKState<GameStateMachine>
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
