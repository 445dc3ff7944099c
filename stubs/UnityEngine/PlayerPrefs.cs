// Stand-in for Unity's PlayerPrefs (not the real engine): typed key/values kept in memory, saved as a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store sStore;
		static string sLoadedFrom;

		// null keeps everything in memory (tests). Loaded lazily; a new path is read on the next access.
		public static string filePath { get; set; } = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "logopainter", "playerprefs.json");

		static Store Data
		{
			get
			{
				if (sStore == null || sLoadedFrom != filePath)
				{
					sLoadedFrom = filePath;
					sStore = filePath != null && File.Exists(filePath)
						? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath)) : new Store();
				}
				return sStore;
			}
		}

		public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static void DeleteKey(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		public static void DeleteAll() { sStore = new Store(); sLoadedFrom = filePath; }

		/// <summary>
		/// Nothing reaches the file until Save is called, whereas Unity also writes PlayerPrefs to
		/// disk by itself when the application quits.
		/// </summary>
		public static void Save()
		{
			if (filePath == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			File.WriteAllText(filePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
