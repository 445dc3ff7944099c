/*
 * Tests single game components against the running engine driven by the Game helper. Each test
 * starts the game and builds or finds one component. It then drives that component with key
 * presses, posted messages, SendMessage calls or simulated seconds, and asserts on the visible
 * result. Components are attached to inactive objects and switched on only once configured, so
 * their start-up code sees the fields the test set.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SmallPartsTests
{
	// 512 x 512 white with a grey square outline at x, y = 200 and 320 (rows from the bottom).
	const string RING = "iVBORw0KGgoAAAANSUhEUgAAAgAAAAIAAgAAAACbo5OHAAABO0lEQVR42u3bMQ0AIBAEQYIcBKEHPQjCDjj4Dj4kswqmuPbKTq6W5AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB+BPSwcR/QZpQNAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADwArPB3/AAQ3o7nsAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgN8ABwz3wH8IbOcFAAAAAElFTkSuQmCC";
	// The same outline on a 512 x 384 canvas, wider than it is tall.
	const string WIDE_RING = "iVBORw0KGgoAAAANSUhEUgAAAgAAAAGAAgAAAAC0+53CAAAA8ElEQVR42u3bwQkAMAgEQZtMPZaedBAIGvzMfg9hGjD2cAEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADwfrKu5X9AFlYAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgBbA+N9xbwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAOOAAwCJq0t3SFYmAAAAAElFTkSuQmCC";

	/// <summary>
	/// Builds a bare object for button tests, or one with the given component types, and runs
	/// Scenes.FillTree on it before activation so the components start on the finished tree.
	/// </summary>
	static GameObject Added(params Type[] components)
	{
		GameObject go = new GameObject("Part");
		// Unity holds back Awake on an inactive object, so no added component runs before its
		// object is filled and activated.
		go.SetActive(false);
		foreach (Type t in components)
			go.AddComponent(t);
		Scenes.FillTree(go);
		go.SetActive(true);
		return go;
	}

	[Theory]
	[InlineData(RING, 512)]
	[InlineData(WIDE_RING, 384)]
	public void TestPrototypeLoadsShellsimpleOnAAndFillsTheRegionAt256BlackOnS(string png, int height)
	{
		string resources = Game.CopyResources();
		// Writing the decoded image over shellsimple.png in the copied resources makes the game
		// load the test picture in place of its own.
		File.WriteAllBytes(Path.Combine(resources, "shellsimple.png"), Convert.FromBase64String(png));
		Game.Start(resources);
		Test test = Game.Find<Test>();
		// S before any A has nothing to fill.
		Game.Key(KeyCode.S);
		Assert.Null(test.spriteRenderer.sprite);

		Game.Key(KeyCode.A);
		// The texture is read once here, and the checks after S read this same object, so the fill
		// has to change its pixels in place.
		Texture2D tex = test.spriteRenderer.sprite.texture;
		Assert.Equal(new[] { 512, height }, new[] { tex.width, tex.height });
		Assert.Equal(new Color32(255, 255, 255, 255), (Color32)tex.GetPixel(256, 256));
		// After A the image is unchanged: the centre inside the outline is white and x 200 lies on
		// the grey outline.
		Assert.Equal(new Color32(85, 85, 85, 255), (Color32)tex.GetPixel(200, 256));

		// S fills black the region around (256, 256): every point strictly inside the outline
		// turns black, corners 201 and 319 included, the outline at 200 and 320 stays grey, and
		// points outside it, even y 321 just past it, stay white.
		Game.Key(KeyCode.S);
		foreach (int[] p in new[] { new[] { 256, 256 }, new[] { 201, 201 }, new[] { 319, 319 }, new[] { 201, 319 } })
			Assert.Equal(Color.black, tex.GetPixel(p[0], p[1]));
		foreach (int[] p in new[] { new[] { 200, 256 }, new[] { 256, 320 } })
			Assert.Equal(new Color32(85, 85, 85, 255), (Color32)tex.GetPixel(p[0], p[1]));
		foreach (int[] p in new[] { new[] { 100, 100 }, new[] { 256, 321 }, new[] { 400, 256 } })
			Assert.Equal(Color.white, tex.GetPixel(p[0], p[1]));
	}

	// A canvas with no mask image and no texture on its material.
	[Theory]
	[InlineData(false, 1080, 1920)]
	[InlineData(true, 300, 200)]
	public void APaintCanvasWithoutAMaskTakesTheOverrideSizeOrElseTheScreens(bool overrideResolution, int width, int height)
	{
		Game.Start();
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		MeshRenderer renderer = canvas.AddComponent<MeshRenderer>();
		renderer.material = Scenes.NewMaterial("Canvas");
		ixbeZa.MobilePaint paint = canvas.AddComponent<ixbeZa.MobilePaint>();
		paint.myRenderer = renderer;
		paint.createCanvasMesh = false;
		paint.overrideResolution = overrideResolution;
		paint.overrideWidth = 300;
		paint.overrideHeight = 200;
		// Activation runs the paint setup with these fields already set; when overrideResolution
		// is false the 300 x 200 values are ignored and the texture takes the 1080 x 1920 screen
		// size.
		canvas.SetActive(true);

		// targetTexture serves as the material property name under which the canvas texture is
		// stored.
		Texture tex = renderer.material.GetTexture(paint.targetTexture);
		Assert.Equal(new[] { width, height }, new[] { tex.width, tex.height });
	}

	[Fact]
	public void TheHeaderCoinCountEasesToItsTargetUpAndDown()
	{
		Game.Start();
		Game.StepUntil(() => Game.GameShown, "the header");
		HUDCoinAmount hud = Game.Find<HUDCoinAmount>();
		// Starting instantly at 500 means the first target, 800, is reached by counting up and the
		// second, 100, by counting down.
		MessageKit<int>.post(Events.UIEvents.RefreshCoinAmountInstantly, 500);
		foreach (int target in new[] { 800, 100 })
		{
			MessageKit<int>.post(Events.UIEvents.RefreshCoinAmount, target);
			// Ten seconds is allowed for the easing to finish, after which the text must show the
			// exact target.
			Game.Seconds(10f);
			Assert.Equal(target.ToString(), hud.coinText.text);
		}
	}

	[Fact]
	public void ClickPulseSpawnedThroughTrashManGrowsFadesAndGoesBackToThePool()
	{
		Game.Start();
		GameObject prefab = Scenes.Prefab("Pulse", typeof(TrashManRecyclableObject), typeof(tk2dSprite), typeof(ClickPulse));
		// The second round spawns the object that the first round returned to the pool, so a
		// reused pulse must restart its animation.
		for (int round = 0; round < 2; round++)
		{
			GameObject pulse = TrashMan.spawn(prefab);
			pulse.GetComponent<ClickPulse>().SetColor(Color.red);
			// A fresh spawn starts at scale 0.2, whatever state the previous round left the object
			// in.
			Assert.Equal(0.2f, pulse.transform.localScale.x, 3);
			Game.Seconds(0.25f);
			// About halfway through, at 0.25 s, scale lies between 0.5 and 0.7 and alpha between
			// 0.4 and 0.6.
			Assert.InRange(pulse.transform.localScale.x, 0.5f, 0.7f);
			Assert.InRange(pulse.GetComponent<tk2dSprite>().color.a, 0.4f, 0.6f);
			Game.Seconds(0.3f);
			// By 0.55 s in total the pulse has gone inactive, still red with alpha 0, and the pool
			// hands back that same object.
			Assert.False(pulse.activeSelf);
			Assert.Equal(new Color(1, 0, 0, 0), pulse.GetComponent<tk2dSprite>().color);
			Assert.Same(pulse, TrashMan.spawn(prefab));
			TrashMan.despawn(pulse);
		}
	}

	[Fact]
	public void SpawnPrefabSpawnsACopyOfItsPrefabUnderItself()
	{
		Game.Start();
		GameObject prefab = Scenes.Prefab("Thing", typeof(tk2dSprite));
		GameObject spawner = new GameObject("Spawner");
		spawner.SetActive(false);
		spawner.AddComponent<SpawnPrefab>().prefab = prefab;
		spawner.SetActive(true);
		// One frame lets SpawnPrefab act: the copy keeps the plain name "Thing", is active, and
		// the prefab stays without a parent.
		Game.Step();

		Assert.Equal(1, spawner.transform.childCount);
		GameObject copy = spawner.transform.GetChild(0).gameObject;
		Assert.NotSame(prefab, copy);
		Assert.Equal("Thing", copy.name);
		Assert.True(copy.activeInHierarchy);
		Assert.Null(prefab.transform.parent);
	}

	[Fact]
	public void HighlightOnDownGreysOnPressAndRestoresOnRelease()
	{
		Game.Start();
		GameObject button = Added();
		tk2dSprite sprite = Scenes.Child<tk2dSprite>(button, "Sprite");
		sprite.color = Color.yellow;
		button.AddComponent<HighlightOnDown>();
		Game.Step();

		// After 0.15 s the pressed sprite is grey, and OnRelease restores yellow at once, with no
		// further frame stepped.
		button.SendMessage("OnDown");
		Game.Seconds(0.15f);
		Assert.Equal(Color.gray, sprite.color);
		button.SendMessage("OnRelease");
		Assert.Equal(Color.yellow, sprite.color);
	}

	[Fact]
	public void ButtonEventPostsItsValueOnClick()
	{
		Game.Start();
		int posted = 0;
		// The observer is keyed by the enum's integer value, so one OnClick must produce exactly
		// one post.
		MessageKit.addObserver((int)Events.ButtonEvents.LoadLeaderboards, () => posted++);
		GameObject button = Added();
		button.AddComponent<ButtonEvent>().buttonEvent = Events.ButtonEvents.LoadLeaderboards;
		Game.Step();
		button.SendMessage("OnClick");
		Assert.Equal(1, posted);
	}
}
