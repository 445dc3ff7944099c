/// <summary>
/// Combinable tile bits in the top byte; FlipX | Rot90 gives 0x05000000.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 0x01000000,
	FlipY = 0x02000000,
	Rot90 = 0x04000000,
}
