namespace ixbeZa
{
	/// <summary>
	/// Work queue for scan-line flood fills, sized once by MobilePaint.
	/// </summary>
	public class FloodFillRangeQueue
	{
		public readonly int capacity;

		public FloodFillRangeQueue(int capacity)
		{
			this.capacity = capacity;
		}
	}
}
