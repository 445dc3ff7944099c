namespace ixbeZa
{
	/// <summary>
	/// Work queue for scan-line flood fills; MobilePaint only builds it.
	/// </summary>
	public class FloodFillRangeQueue
	{
		public FloodFillRangeQueue(int capacity)
		{
		}
	}
}
