// Stand-in for the community PlayerPrefsX script (not the original): bools and string arrays over PlayerPrefs.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool GetBool(string name, bool defaultValue = false)
	{
		return PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBool(string name, bool value)
	{
		PlayerPrefs.SetInt(name, value ? 1 : 0);
	}

	// Kept as one string, a JSON array; a missing key reads as an empty array.
	public static string[] GetStringArray(string key)
	{
		string json = PlayerPrefs.GetString(key, "");
		return string.IsNullOrEmpty(json) ? new string[0] : JsonSerializer.Deserialize<string[]>(json);
	}

	public static void SetStringArray(string key, string[] stringArray)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray));
	}
}
