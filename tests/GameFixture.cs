using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game as the host does (splash, then "Main") over in-memory PlayerPrefs, and drives it
/// frame by frame. Data defaults to what ships beside the tests; a test may point at its own.
/// </summary>
public static class Game
{
	public const float FRAME = 1f / 60f;
	public static readonly string shippedResources = Path.Combine(AppContext.BaseDirectory, "Resources");
	public static readonly string shippedConfig = Path.Combine(AppContext.BaseDirectory, "parse-config.json");
	static readonly string sTemp = Path.Combine(Path.GetTempPath(), "logopainter-tests-" + Environment.ProcessId);

	static Game()
	{
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(sTemp)) Directory.Delete(sTemp, true); };
	}

	/// <summary>
	/// A new launch: ends any running scene, builds the splash, runs two frames (the splash loads
	/// Main; Main's scripts start and ask for the server config), waits for the config's answer (the
	/// fetch gives it on the thread pool) and runs one frame more, so every script has seen it.
	/// PlayerPrefs start empty (a new user) unless keepPrefs, which keeps what the last launch saved;
	/// saved then runs before the splash, to set a player's saved state.
	/// </summary>
	public static void Start(string resources = null, string config = null, bool keepPrefs = false, Action saved = null)
	{
		Engine.Reset();
		Engine.throwExceptions = true;
		PlayerPrefs.filePath = null;
		if (!keepPrefs)
			PlayerPrefs.DeleteAll();
		Resources.folder = resources ?? shippedResources;
		Parse.ParseConfig.filePath = config ?? shippedConfig;
		saved?.Invoke();
		Scenes.Register();
		Scenes.BuildSplash();
		Step(2);
		Assert.True(SpinWait.SpinUntil(() => GameConfig.instance.ReceivedConfig(), 10000), "no answer to the config fetch");
		Step();
	}

	/// <summary>A returning player with these stars on the first stages, at this level index, in the level select.</summary>
	public static LevelSection[] Menu(string config, int currentLevel, int[] stars, string resources = null)
	{
		Start(resources, config, saved: () =>
		{
			for (int i = 0; i < stars.Length; i++)
				PlayerPrefs.SetInt("StarsEarned_" + i, stars[i]);
			PlayerPrefs.SetInt("CurrentLevelIndex", currentLevel);
		});
		StepUntil(() => MenuShown, "the level select");
		return Sections();
	}

	public static void Step(int frames = 1)
	{
		for (int i = 0; i < frames; i++)
			Engine.Step(FRAME);
	}

	public static void Seconds(float seconds)
	{
		Step(Mathf.CeilToInt(seconds / FRAME));
	}

	/// <summary>Steps until done() holds, failing after maxFrames.</summary>
	public static void StepUntil(Func<bool> done, string what, int maxFrames = 600)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < maxFrames, "timed out after " + maxFrames + " frames waiting for: " + what);
			Step();
		}
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		T found = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(found != null, "no active " + typeof(T).Name);
		return found;
	}

	/// <summary>A tap on a button: OnClick to each of its components, as the touch layer sends it.</summary>
	public static void Click(Component target) { Click(target.gameObject); }

	public static void Click(GameObject target)
	{
		Assert.True(target.activeInHierarchy, target.name + " is not shown");
		target.SendMessage("OnClick");
	}

	/// <summary>A key pressed for a frame, then released.</summary>
	public static void Key(KeyCode key)
	{
		Input.PressKey(key);
		Step();
		Input.ReleaseKey(key);
		Step();
	}

	public static string TempDir(string name)
	{
		string dir = Path.Combine(sTemp, name + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>The shipped server config with edit applied, written to a temp file; returns its path.</summary>
	public static string Config(Action<JsonObject> edit)
	{
		JsonObject config = JsonNode.Parse(File.ReadAllText(shippedConfig)).AsObject();
		edit(config);
		string path = Path.Combine(TempDir("config"), "parse-config.json");
		File.WriteAllText(path, config.ToJsonString());
		return path;
	}

	/// <summary>A copy of the shipped Resources folder to add to; returns its path.</summary>
	public static string CopyResources()
	{
		string dir = TempDir("resources");
		foreach (string file in Directory.GetFiles(shippedResources, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, Path.GetRelativePath(shippedResources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		return dir;
	}

	// The level select's sections, bottom first, and the logo a button shows (its thumbnail's name).
	public static LevelSection[] Sections()
	{
		Transform root = Find<LevelManager>().slideMenuRoot.transform;
		LevelSection[] sections = new LevelSection[root.childCount];
		for (int i = 0; i < sections.Length; i++)
			sections[i] = root.GetChild(i).GetComponent<LevelSection>();
		return sections;
	}

	public static string Logo(LevelButton button)
	{
		Texture shown = button.logoRenderer.material.mainTexture;
		return shown != null ? shown.name : null;
	}

	// What shows: the level select, or the game's screen (false before the Main scene is built).
	public static bool MenuShown { get { MainMenuUI ui = UnityEngine.Object.FindObjectOfType<MainMenuUI>(); return ui != null && ui.uiRoot.activeInHierarchy; } }
	public static bool GameShown { get { MainGameUI ui = UnityEngine.Object.FindObjectOfType<MainGameUI>(); return ui != null && ui.uiRoot.activeInHierarchy; } }
}
