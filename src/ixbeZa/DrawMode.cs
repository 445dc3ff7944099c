/*
 * Two values a drawing mode can take: Default and FloodFill.
 */
namespace ixbeZa
{
	public enum DrawMode
	{
		Default,
		FloodFill
	}
}
