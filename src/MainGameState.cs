using Prime31.StateKit;

/// <summary>
/// Plays the level held by CurrentLevelDataHolder (skeleton).
/// </summary>
public class MainGameState : SKState<GameStateMachine>
{
	/// <summary>
	/// How a finished level went: 3, 2, 1 or 0 stars.
	/// </summary>
	public enum ColoredCorrect
	{
		ALL_CORRECT,
		ONE_WRONG,
		TWO_WRONG,
		MORE_THAN_TWO_WRONG
	}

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
