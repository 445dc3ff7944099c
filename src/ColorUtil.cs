using UnityEngine;

/// <summary>
/// Alpha helpers, usable as extensions (c.ClearAlpha()) or statically (ColorUtil.ClearAlpha(c)).
/// </summary>
public static class ColorUtil
{
	public static Color ClearAlpha(this Color color)
	{
		color.a = 0f;
		return color;
	}

	public static Color FillAlpha(this Color color)
	{
		color.a = 1f;
		return color;
	}

	public static void SetAlpha(tk2dBaseSprite sprite, float alpha)
	{
		Color c = sprite.color;
		c.a = alpha;
		sprite.color = c;
	}
}
