/// <summary>
/// A pixel position.
/// </summary>
public struct TwoDPoint
{
	public int x;
	public int y;

	public TwoDPoint(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
