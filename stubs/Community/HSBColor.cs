// Stand-in for the community HSBColor script (not the original): hue, saturation, brightness and alpha, each 0..1.
using UnityEngine;

[System.Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a = 1f)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;
		float hue = 0f;
		if (delta > 0f)
		{
			if (max == color.r)
				hue = (color.g - color.b) / delta;
			else if (max == color.g)
				hue = (color.b - color.r) / delta + 2f;
			else
				hue = (color.r - color.g) / delta + 4f;
			hue /= 6f;
			if (hue < 0f)
				hue += 1f;
		}
		this = new HSBColor(hue, max > 0f ? delta / max : 0f, max, color.a);
	}

	public Color ToColor()
	{
		float v = Mathf.Clamp01(b);
		float sat = Mathf.Clamp01(s);
		float h6 = (h - Mathf.Floor(h)) * 6f;
		int sector = (int)h6 % 6;
		float f = h6 - (int)h6;
		float p = v * (1f - sat);
		float q = v * (1f - sat * f);
		float t = v * (1f - sat * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p, a);
			case 1: return new Color(q, v, p, a);
			case 2: return new Color(p, v, t, a);
			case 3: return new Color(p, q, v, a);
			case 4: return new Color(t, p, v, a);
			default: return new Color(v, p, q, a);
		}
	}
}
