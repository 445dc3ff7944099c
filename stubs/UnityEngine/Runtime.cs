// Stand-in for Unity's runtime services (not the real engine): Time, Input, Screen, Application, SystemInfo, Debug.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0,
		Alpha1 = 49, Alpha2 = 50, Alpha5 = 53, Alpha9 = 57,
		A = 97, M = 109, S = 115,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
	}

	// The host or a test sets the input; a press shows as GetKeyDown in the next frame only.
	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> sNext = new List<KeyValuePair<KeyCode, bool>>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static void PressKey(KeyCode key) { sNext.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void ReleaseKey(KeyCode key) { sNext.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

		internal static void BeginFrame()
		{
			foreach (KeyValuePair<KeyCode, bool> e in sNext)
			{
				if (e.Value && sHeld.Add(e.Key))
					sDown.Add(e.Key);
				else if (!e.Value && sHeld.Remove(e.Key))
					sUp.Add(e.Key);
			}
			sNext.Clear();
		}

		internal static void EndFrame()
		{
			sDown.Clear();
			sUp.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			sHeld.Clear();
			sNext.Clear();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.logopainter";
		public static int targetFrameRate { get; set; } = -1;
		public static string lastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			lastOpenedURL = url;
		}
	}

	public static class SystemInfo
	{
		public static readonly string deviceUniqueIdentifier = Convert.ToHexString(
			SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public static class Debug
	{
#if DEBUG
		public static bool isDebugBuild { get { return true; } }
#else
		public static bool isDebugBuild { get { return false; } }
#endif

		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message, Object context = null) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message, Object context = null) { Console.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}
}
