using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Small helpers shared by the game scripts.
/// </summary>
public static class GameUtils
{
	/// <summary>
	/// Logs the message as an error when the condition is false; a UnityEngine.Object passes
	/// through its implicit bool, so an unassigned inspector field fails.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
			Debug.LogError(message);
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random.
	/// </summary>
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static bool IsSameColor(Color32 a, Color32 b)
	{
		return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
	}

	/// <summary>
	/// RRGGBBAA, upper case, no leading '#'.
	/// </summary>
	public static string ColorToHex(Color color)
	{
		Color32 c = color;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
	}

	/// <summary>
	/// Reads what ColorToHex writes.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}
}
