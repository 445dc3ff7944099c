/// <summary>
/// Two purchase categories with fixed integer values: Hints 0, Replays 1.
/// </summary>
public enum IAPType
{
	Hints = 0,
	Replays = 1,
}
