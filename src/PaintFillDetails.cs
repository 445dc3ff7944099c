using UnityEngine;

/// <summary>
/// One fill of a section: the colour and palette index used, the section, and the rows the fill
/// wave runs over (alreadyColored is the last row done).
/// </summary>
public class PaintFillDetails
{
	public Color paletteColorUsed;
	public sbyte paletteIndexUsed;
	public sbyte sectionPaletteIndex;
	public Vector3 mouseClickPos;
	public int minY;
	public int maxY;
	public int alreadyColored;
}
