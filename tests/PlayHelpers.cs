using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using ixbeZa;
using Xunit;

/// <summary>
/// Playing a logo as a player does: taps on the canvas, palette picks and button clicks, driving
/// the scene that Game.Start builds.
/// </summary>
public static class Play
{
	public const string BACK = "UI/MainGameUI/GameRoot/Top/Back", CONTINUE = "UI/GameCompleteUI/Root/BottomBar/Continue", REPLAY = "UI/GameCompleteUI/Root/BottomBar/Replay";
	public const string WATCH = "UI/HintStoreUI/StoreRoot/FreeVideo/Watch", OK = "UI/GenericPopUp/Root/Button1";

	public static LevelData Level { get { return CurrentLevelDataHolder.instance.GetCurrentLevelData(); } }
	public static MobilePaint Paint { get { return Game.Find<MobilePaint>(); } }
	public static GameCompleteUI EndScreen { get { return Game.Find<GameCompleteUI>(); } }
	public static GenericPopUp PopUp { get { return At("UI").GetComponentInChildren<GenericPopUp>(true); } }
	public static int Hints { get { return Player.instance.GetNumHintsAvailable(); } }
	public static bool Filling { get { return (bool)typeof(MobilePaint).GetField("mFillingSection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Paint); } }

	/// <summary>The shipped server config with edit applied and no sign-in prompt after a logo.</summary>
	public static string Config(Action<JsonObject> edit = null)
	{
		return Game.Config(c => { c["ShowGooglePlayGamesLoginPopUp"] = false; edit?.Invoke(c); });
	}

	/// <summary>
	/// A returning player with 3 stars on the stages before this one plays it (at stage 0, a new
	/// player plays the first logo); saved runs after those are set.
	/// </summary>
	public static void Launch(int stage, string config, bool keepPrefs = false, Action saved = null)
	{
		Game.Start(config: config, keepPrefs: keepPrefs, saved: () =>
		{
			for (int i = 0; i < stage; i++)
				PlayerPrefs.SetInt("StarsEarned_" + i, 3);
			PlayerPrefs.SetInt("CurrentLevelIndex", stage);
			saved?.Invoke();
		});
		if (stage > 0)
			Open(stage);
		else
			Ready(stage);
	}

	/// <summary>With no hints left, the hint button opens the shop.</summary>
	public static HintStoreUI OpenShop()
	{
		Game.Click(Game.Find<MainGameUI>().hintButton);
		Game.Seconds(1f);
		return Game.Find<HintStoreUI>();
	}

	/// <summary>A scene object by its path under the Main root, e.g. "UI/MainGameUI/GameRoot/Top/Back".</summary>
	public static GameObject At(string path)
	{
		Transform t = GameObject.Find("Main").transform.Find(path);
		Assert.True(t != null, "no " + path);
		return t.gameObject;
	}

	/// <summary>A tap on the button at the path; a button whose collider is off takes no tap.</summary>
	public static void Click(string path)
	{
		GameObject button = At(path);
		BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
		Assert.True(collider == null || collider.enabled, path + " takes no taps now");
		Game.Click(button);
		Game.Step();
	}

	/// <summary>The screen point over a pixel of the section in the level's Completed map (its middle pixel in row order).</summary>
	public static Vector3 ScreenPoint(int section)
	{
		Texture2D map = Resources.Load("Logos/Completed/" + Level.filenameRoot) as Texture2D;
		Color32[] pixels = map.GetPixels32();
		int[] found = Enumerable.Range(0, pixels.Length).Where(i => GameUtils.IsSameColor(pixels[i], Level.palette[section])).ToArray();
		Assert.True(found.Length > 0, "section " + section + " is not in " + Level.filenameRoot);
		int p = found[found.Length / 2];
		Bounds canvas = Paint.GetComponent<MeshRenderer>().bounds;
		Vector3 world = canvas.min + Vector3.Scale(canvas.size, new Vector3((p % map.width + 0.5f) / map.width, (p / map.width + 0.5f) / map.height, 0));
		return Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>A tap on the section with the selected colour; returns once its fill is done.</summary>
	public static void Tap(int section)
	{
		GameObject canvas = Paint.gameObject;
		Input.mousePosition = ScreenPoint(section);
		canvas.SendMessage("OnTouchDown");
		Game.Step();
		canvas.SendMessage("OnTouchRelease");
		Game.Step();
		Settle();
	}

	/// <summary>Opens the stage from the level select and waits until its logo takes taps.</summary>
	public static void Open(int stage)
	{
		Game.StepUntil(() => Game.MenuShown, "the level select");
		Game.Click(Game.Sections()[0].levelButtons[stage]);
		Ready(stage);
	}

	/// <summary>Waits until the stage's logo shows and takes taps.</summary>
	public static void Ready(int stage)
	{
		Game.StepUntil(() => Game.GameShown && Level.stageIndex == stage, "the logo");
		Game.Seconds(1f);
		Settle();
	}

	/// <summary>Steps until no fill (a tap's, a hint's or a prefill) runs.</summary>
	public static void Settle() { Game.StepUntil(() => !Filling, "the fill to end", 1200); }

	/// <summary>Picks the palette colour of this index by its button.</summary>
	public static void Pick(int palette)
	{
		PaintButton button = Game.Find<PaletteManager>().paintButtons.FirstOrDefault(b => b.gameObject.activeInHierarchy && b.GetPaletteIndex() == palette);
		Assert.True(button != null, "no palette button for colour " + palette);
		Game.Click(button);
		Game.Step();
	}

	public static void PickAndTap(int palette, int section) { Pick(palette); Tap(section); }

	/// <summary>Waits for the end screen, until its continue button takes taps and its stars and coins have landed.</summary>
	public static GameCompleteUI WaitForEndScreen()
	{
		Game.StepUntil(() => EndScreen.root.activeSelf && EndScreen.continueButtonCollider.enabled, "the end screen");
		Game.Seconds(1f);
		return EndScreen;
	}

	public static int StarsShown(GameCompleteUI screen) { return screen.stars.Count(s => s.GetFilledStar().activeSelf); }
}
