/*
 * Builds the game's scene hierarchy in code. Register gives SceneManager a builder for "Main", and
 * the splash's SplashScreen is told to load that name. BuildMain creates the root inactive, adds
 * the camera, the managers, the UI and a test object, then runs Fill over every component and only
 * then activates the root, so each component wakes with its fields set. Templates come from Prefab
 * and stay outside the scene, because Child makes children of a prefab prefabs too. The helpers
 * Child, Many, Button and Box add named children; Fill and Make invent whatever the build left
 * unassigned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using ixbeZa;

/// <summary>
/// Builds the game's two scenes as the scene files would: the splash and "Main". Explicit data
/// settings first, then Fill gives every still unassigned object field a fresh child.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Layer of the painting canvas; paintLayerMask is built from it as 1 &lt;&lt; 8 = 256, so
	/// changing this value moves both together.
	/// </summary>
	const int PAINT_LAYER = 8;

	public static void Register()
	{
		// The builder runs each time "Main" is loaded, so every load gets a fresh hierarchy. This
		// must be registered before the splash asks for "Main".
		SceneManager.Register("Main", () => BuildMain());
	}

	public static GameObject BuildSplash()
	{
		GameObject splash = new GameObject("Splash");
		// Inactive while its components are added, so SplashScreen already has loadLevelName when
		// the object is switched on.
		splash.SetActive(false);
		splash.AddComponent<GUITexture>().texture = new Texture2D(270, 480);
		splash.AddComponent<SplashScreen>().loadLevelName = "Main";
		splash.SetActive(true);
		return splash;
	}

	public static GameObject BuildMain()
	{
		GameObject root = new GameObject("Main");
		// Kept inactive until the Fill pass below has run, so no component wakes with an
		// unassigned field.
		root.SetActive(false);

		GameObject camObj = Child(root, "Main Camera");
		camObj.tag = "MainCamera";
		camObj.transform.localPosition = new Vector3(0, 0, -10);
		Camera cam = camObj.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5;

		// BuildManagers returns the LevelManager because BuildUI has to set its slideMenuRoot
		// under the level-select UI.
		LevelManager levels = BuildManagers(root);
		BuildUI(root, cam, levels);
		BuildPrototype(root);

		// The true argument includes inactive objects, such as the hidden cheat menu, in the fill.
		foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
			Fill(b);
		root.SetActive(true);
		return root;
	}

	static LevelManager BuildManagers(GameObject root)
	{
		GameObject managers = Child(root, "Managers");
		Child<GameConfig>(managers, "GameConfig");
		Child<Player>(managers, "Player");
		Child<GameStateManager>(managers, "GameStateManager");
		Child<CurrentLevelDataHolder>(managers, "CurrentLevelDataHolder");
		Child<AnalyticsHandler>(managers, "AnalyticsHandler");
		// Two components share this object. When Fill resolves an AdManager field, Make first
		// looks for a matching component on the same object before it creates a child.
		GameObject ads = Child(managers, "AdManager");
		ads.AddComponent<MoPubHandler>();
		ads.AddComponent<AdManager>();
		Child<StoreManager>(managers, "StoreManager");
		LoadIAPObject iap = Child<LoadIAPObject>(managers, "IAP");
		// Both fields get templates carrying an IAPHandler. As prefabs they stay outside the scene
		// until something clones them.
		iap.gplayIAP = Prefab("gplayIAP", typeof(IAPHandler));
		iap.amazonIAP = Prefab("amazonIAP", typeof(IAPHandler));
		Child<LeaderboardsAchievements>(managers, "LeaderboardsAchievements");
		Child<PushNotificationHandler>(managers, "PushNotificationHandler");
		Child<PinchZoom>(managers, "PinchZoom");

		LevelManager levels = Child<LevelManager>(managers, "LevelManager");
		levels.levelSectionPrefab = LevelSectionPrefab();
		levels.levelLockPrefab = Prefab("LevelLock", typeof(LevelSeperator));

		TrashMan trash = Child<TrashMan>(managers, "TrashMan");
		// Fill has not run yet at this point, so this Add relies on TrashMan having created
		// recycleBinCollection itself.
		trash.recycleBinCollection.Add(new TrashManRecycleBin { prefab = Prefab("Coin", typeof(tk2dSprite)) });
		return levels;
	}

	static void BuildUI(GameObject root, Camera cam, LevelManager levels)
	{
		// Each screen hangs under "UI". Fields set explicitly here are skipped by the later Fill,
		// because Fill only touches fields that are still null.
		GameObject ui = Child(root, "UI");

		// level select
		MainMenuUI menu = Child<MainMenuUI>(ui, "MainMenuUI");
		menu.uiRoot = Child(menu.gameObject, "LevelSelect");
		// LevelManager's slide menu lives under the menu's uiRoot, so it shows and hides with the
		// level-select screen.
		levels.slideMenuRoot = Child(menu.uiRoot, "SlideMenu");

		// game UI
		MainGameUI game = Child<MainGameUI>(ui, "MainGameUI");
		game.uiRoot = Child(game.gameObject, "GameRoot");
		game.background = Child<tk2dSprite>(game.uiRoot, "Background");
		game.backgroundCanvas = Child<tk2dSprite>(game.uiRoot, "BackgroundCanvas");
		game.canvas = Child(game.uiRoot, "CanvasRoot");

		// painting canvas: first, so it hears NewGame before the palette auto-selects a colour
		GameObject canvas = Child(game.canvas, "Canvas");
		// Children made later through Child copy their parent's layer, so anything under the
		// canvas also lands on this layer.
		canvas.layer = PAINT_LAYER;
		canvas.AddComponent<MeshFilter>().mesh = new Mesh();
		MeshRenderer canvasRenderer = canvas.AddComponent<MeshRenderer>();
		canvasRenderer.material = NewMaterial("CanvasMask");
		MobilePaint paint = canvas.AddComponent<MobilePaint>();
		paint.myRenderer = canvasRenderer;
		paint.maxZoomScale = 4f;
		// A mask with only PAINT_LAYER set, matching the canvas's own layer above.
		paint.paintLayerMask = 1 << PAINT_LAYER;
		paint.useMaskImage = true;
		paint.maskTex = new Texture2D(512, 512);
		// The playfield box and the canvas collider below are both 5.4 by 5.4. The view box is
		// larger, at 5.6 by 6.4.
		paint.playfieldBounds = Box(game.canvas, "Playfield", new Vector2(5.4f, 5.4f));
		paint.mCanvasBounds = Box(game.canvas, "View", new Vector2(5.6f, 6.4f));
		paint.mCanvasCollider = canvas.AddComponent<BoxCollider2D>();
		paint.mCanvasCollider.size = new Vector2(5.4f, 5.4f);
		canvas.AddComponent<PlayerPaintBrush>().cam = cam;

		game.topRoot = Child(game.uiRoot, "Top");
		game.bottomRoot = Child(game.uiRoot, "Bottom");
		game.transitionRoot = Child(game.uiRoot, "TransitionRoot");
		// Start point 12 units above the game root.
		game.transitionStart = Child(game.uiRoot, "TransitionStart").transform;
		game.transitionStart.localPosition = new Vector3(0, 12, 0);
		game.coinsRoot = Button(game.topRoot, "Coins", Events.ButtonEvents.CoinPressed);
		game.coinsRoot.transform.localPosition = new Vector3(1.8f, 4.3f, 0);
		game.coinsRoot.AddComponent<HUDCoinAmount>();
		game.coinsLosePos = Child(game.uiRoot, "CoinsLosePos").transform;
		game.coinsLosePos.localPosition = new Vector3(0, -6, 0);
		game.backButton = Button(game.topRoot, "Back", Events.ButtonEvents.GameBackButton);
		// the server's switch shows or hides the share buttons' parent; MainGameUI toggles the buttons
		GameObject shareButtons = Child<ShowShareButton>(game.topRoot, "ShareButtons").gameObject;
		game.gameShareButton = Button(shareButtons, "Share", Events.ButtonEvents.ShareGame);
		game.colouringShareButton = Button(shareButtons, "ColouringShare", Events.ButtonEvents.ShareGame);
		game.achievementsButtonRoot = Button(game.topRoot, "Achievements", Events.ButtonEvents.LoadAchievements);
		game.leaderboardsButtonRoot = Button(game.topRoot, "Leaderboards", Events.ButtonEvents.LoadLeaderboards);
		game.googlePlayLogin = Button(game.topRoot, "GooglePlayLogin", Events.ButtonEvents.GooglePlayLogin);
		game.tutorialPrefab = ZoomTutorialPrefab();

		// palette
		PaletteManager palette = Child<PaletteManager>(game.bottomRoot, "Palette");
		// Buttons are spaced one unit apart from x = -2. With five colours, for example, they sit
		// at -2, -1, 0, 1 and 2.
		palette.paintButtons = Many<PaintButton>(palette.gameObject, "PaintButton", GameConfig.NUM_PALETTE_COLORS);
		for (int i = 0; i < palette.paintButtons.Count; i++)
			palette.paintButtons[i].transform.localPosition = new Vector3(-2f + i, 0, 0);
		palette.englishHintButtonRoot = HintRoot(palette.gameObject, "EnglishHint");
		palette.spiralHintButtonRoot = HintRoot(palette.gameObject, "SpiralHint");
		// Both hint roots are built, and the English one starts as the active hint button.
		palette.hintButton = palette.englishHintButtonRoot;
		palette.swapPalette = Button(palette.gameObject, "SwapPalette", Events.ButtonEvents.SwapPalette);
		// MainGameUI receives the same objects as the palette, so both scripts drive one set of
		// buttons rather than copies.
		game.hintButton = palette.englishHintButtonRoot.gameObject;
		game.englishHintButtonRoot = palette.englishHintButtonRoot.gameObject;
		game.spiralHintButtonRoot = palette.spiralHintButtonRoot.gameObject;
		game.swapPaletteButton = palette.swapPalette;
		game.videoIconForPaletteSwap = Child<tk2dSprite>(palette.swapPalette, "VideoIcon");

		// results screen
		GameCompleteUI complete = Child<GameCompleteUI>(ui, "GameCompleteUI");
		complete.root = Child(complete.gameObject, "Root");
		complete.bottomBar = Child(complete.root, "BottomBar");
		complete.polaroidRoot = Child(complete.root, "Polaroid");
		// Three stars at x = -1, 0 and 1, set 2.5 units below the polaroid's centre.
		complete.stars = Many<CompleteGameStar>(complete.polaroidRoot, "Star", 3);
		for (int i = 0; i < complete.stars.Count; i++)
			complete.stars[i].transform.localPosition = new Vector3(i - 1, -2.5f, 0);
		complete.continueButton = Button(complete.bottomBar, "Continue", Events.ButtonEvents.CompleteScreenContinue);
		complete.continueButtonSprite = complete.continueButton.AddComponent<tk2dSprite>();
		complete.continueButtonCollider = complete.continueButton.AddComponent<BoxCollider2D>();
		complete.continueCircle = Child<tk2dRadialSprite>(complete.continueButton, "Circle");
		// Play and GoogleLogin post the same CompleteScreenContinue event as Continue, so what
		// they do is decided by whoever handles that event.
		complete.playButton = Button(complete.bottomBar, "Play", Events.ButtonEvents.CompleteScreenContinue);
		complete.replayButton = Button(complete.bottomBar, "Replay", Events.ButtonEvents.ReplayLevel);
		complete.replayButtonSprite = complete.replayButton.AddComponent<tk2dSprite>();
		complete.replayButtonCollider = complete.replayButton.AddComponent<BoxCollider2D>();
		complete.replayVideoIcon = Child(complete.replayButton, "VideoIcon");
		complete.loadReplayShopRoot = Child(complete.replayButton, "ReplayShop");
		complete.tickIcon = Child(complete.loadReplayShopRoot, "Tick");
		complete.replayAmount = Child<TMPro.TextMeshPro>(complete.loadReplayShopRoot, "Amount");
		// This share button is nested inside its own ShowShareButton object, the same pattern as
		// the in-game share buttons.
		complete.shareButton = Button(Child<ShowShareButton>(complete.bottomBar, "ShareButton").gameObject, "Share", Events.ButtonEvents.ShareGame);
		complete.googleLoginButton = Button(complete.bottomBar, "GoogleLogin", Events.ButtonEvents.CompleteScreenContinue);
		complete.cancelButton = Button(complete.bottomBar, "Cancel", Events.ButtonEvents.GooglePlayGamesPopUpCancel);
		complete.backgroundOverlay = Child<tk2dSprite>(complete.root, "Overlay");
		complete.backgroundOverlay.color = new Color(0, 0, 0, 0.6f);
		complete.shareRoot = Child(complete.root, "ShareRoot");
		complete.sharePaletteIcon1 = Child<tk2dSprite>(complete.shareRoot, "PaletteIcon1");
		complete.sharePaletteIcon2 = Child<tk2dSprite>(complete.shareRoot, "PaletteIcon2");
		complete.shareQuestion = Child<TMPro.TextMeshPro>(complete.shareRoot, "Question");
		complete.appleStoreIcon = Child(complete.shareRoot, "AppleStore");
		complete.googlePlayIcon = Child(complete.shareRoot, "GooglePlay");
		complete.colorinStamp = Child<TMPro.TextMeshPro>(complete.shareRoot, "Stamp");

		// hint store
		HintStoreUI store = Child<HintStoreUI>(ui, "HintStoreUI");
		// The hint store keeps the palette's English hint transform, not a copy of it.
		store.hintButton = palette.englishHintButtonRoot.transform;
		store.storeRoot = Child(store.gameObject, "StoreRoot");
		store.storeProducts = Many<StoreProductHint>(store.storeRoot, "Product", 3);
		// A curve from (0,0) to (1,1) that eases at both ends.
		store.easeInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		store.freeVideoRoot = Child(store.storeRoot, "FreeVideo");
		GameObject watch = Button(store.freeVideoRoot, "Watch", Events.ButtonEvents.FreeHintWatchVideo);
		store.watchVideoButtonSprite = watch.AddComponent<tk2dSprite>();
		store.watchVideoButtonCollider = watch.AddComponent<BoxCollider2D>();
		store.watchVideoButtonText = Child<TMPro.TextMeshPro>(watch, "Text");
		// The close button is kept in no field; its ButtonEvent alone carries the action.
		Button(store.storeRoot, "Close", Events.ButtonEvents.CloseHintStore);

		// pop-ups
		GenericPopUp popUp = Child<GenericPopUp>(ui, "GenericPopUp");
		popUp.root = Child(popUp.gameObject, "Root");
		popUp.button1 = Button(popUp.root, "Button1", Events.ButtonEvents.GenericPopUpButton1);
		popUp.button2 = Button(popUp.root, "Button2", Events.ButtonEvents.GenericPopUpButton2);
		popUp.button1Text = Child<TMPro.TextMeshPro>(popUp.button1, "Text");
		popUp.button2Text = Child<TMPro.TextMeshPro>(popUp.button2, "Text");
		popUp.twoButtonPosForButton1 = Child(popUp.root, "TwoButtonPos");
		// With two buttons shown, button1 can take this slot at x = -1, while alone it sits at x =
		// 0. Button2 sits at x = 1.
		popUp.twoButtonPosForButton1.transform.localPosition = new Vector3(-1, -1, 0);
		popUp.button1.transform.localPosition = new Vector3(0, -1, 0);
		popUp.button2.transform.localPosition = new Vector3(1, -1, 0);

		ReplayLogoPopUpUI replay = Child<ReplayLogoPopUpUI>(ui, "ReplayLogoPopUpUI");
		replay.root = Child(replay.gameObject, "Root");
		GameObject watchReplay = Button(replay.root, "Button", Events.ButtonEvents.WatchVideoAd);
		replay.buttonSprite = watchReplay.AddComponent<tk2dSprite>();
		replay.buttonCollider = watchReplay.AddComponent<BoxCollider2D>();
		Button(replay.root, "Close", Events.ButtonEvents.CloseReplayLogoPopUp);

		// level transition quad
		LevelTransition transition = Child<LevelTransition>(ui, "LevelTransition");
		transition.meshFilter = transition.gameObject.AddComponent<MeshFilter>();
		transition.meshRenderer = transition.gameObject.AddComponent<MeshRenderer>();
		transition.material = NewMaterial("LevelTransition");
		transition.transitionEndTransform = Child(ui, "LevelTransitionEnd").transform;
		// The transition ends 15 units below the UI and 500 units toward the camera on z.
		transition.transitionEndTransform.localPosition = new Vector3(0, -15, -500);

		// cheat menu
		GameObject cheats = Child(ui, "CheatMenu");
		// Each cheat value is cast to ButtonEvents so that the same ButtonEvent component can
		// carry it.
		Button(cheats, "CompleteGame", (Events.ButtonEvents)Events.CheatEvents.COMPLETE_GAME);
		Button(cheats, "UnlockLevels", (Events.ButtonEvents)Events.CheatEvents.UnlockLevels);
		Button(cheats, "FakeUnlockLevel", (Events.ButtonEvents)Events.CheatEvents.FakeUnlockLevel);
		Button(cheats, "FakeColouringMode", (Events.ButtonEvents)Events.CheatEvents.FakeColoringMode);
		Button(cheats, "FakeColorUnlock", (Events.ButtonEvents)Events.CheatEvents.FakeColorUnlock);
		Button(cheats, "LoadTutorial", (Events.ButtonEvents)Events.CheatEvents.LoadTutorial);
		// Hidden here but still filled, since the fill pass includes inactive objects.
		// LoadCheatMenu keeps the reference to show it.
		cheats.SetActive(false);
		Child<LoadCheatMenu>(ui, "LoadCheatMenu").cheatMenuGameObject = cheats;
	}

	static void BuildPrototype(GameObject root)
	{
		// A lone object with a SpriteRenderer and the Test script; its fields are filled like the
		// rest.
		GameObject test = Child(root, "Test");
		test.AddComponent<SpriteRenderer>();
		test.AddComponent<Test>();
	}

	static HintButton HintRoot(GameObject parent, string name)
	{
		// Both hint roots use the Hint event and sit at the same spot, (2.2, 1.2), in the palette.
		GameObject go = Button(parent, name, Events.ButtonEvents.Hint);
		go.transform.localPosition = new Vector3(2.2f, 1.2f, 0);
		return go.AddComponent<HintButton>();
	}

	static GameObject LevelSectionPrefab()
	{
		// The template every level section is cloned from. Its children are prefabs as well,
		// because Child follows the parent.
		GameObject prefab = Prefab("LevelSection");
		LevelSection section = prefab.AddComponent<LevelSection>();
		section.levelButtons = Many<LevelButton>(prefab, "LevelButton", LevelManager.STAGES_PER_LEVEL);
		// There is one path fewer than there are buttons, since each path joins button i to button
		// i + 1.
		section.levelPaths = Many<LevelPath>(prefab, "LevelPath", LevelManager.STAGES_PER_LEVEL - 1);
		for (int i = 0; i < section.levelButtons.Count; i++)
		{
			LevelButton button = section.levelButtons[i];
			// a zig-zag of three columns, six rows up the section
			button.transform.localPosition = new Vector3(((i / 3) % 2 == 0 ? i % 3 - 1 : 1 - i % 3) * 1.7f, -6f + (i / 3) * 3.4f, 0);
			button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
			button.starsRoot = Child(button.gameObject, "Stars");
			// Many hands back each star's existing Transform, and these are converted to their
			// GameObjects.
			button.stars = Many<Transform>(button.starsRoot, "Star", 3).ConvertAll(t => t.gameObject);
			// a filled star sits inside its outline, so hiding or fading the star takes both
			button.filledStars = button.stars.ConvertAll(star => Child(star, "Filled" + star.name));
			foreach (GameObject star in button.stars)
				star.AddComponent<tk2dSprite>();
			foreach (GameObject star in button.filledStars)
				star.AddComponent<tk2dSprite>();
			button.colouringPadlock = Child(button.gameObject, "Padlock");
			// The padlock is a child sprite of its own, placed at the button's centre.
			button.colouringPadlock.AddComponent<tk2dSprite>();
		}
		for (int i = 0; i < section.levelPaths.Count; i++)
			section.levelPaths[i].transform.localPosition = (section.levelButtons[i].transform.localPosition + section.levelButtons[i + 1].transform.localPosition) * 0.5f;
		// Fills the template once here. Clones then start out with every field already set.
		FillTree(prefab);
		return prefab;
	}

	static GameObject ZoomTutorialPrefab()
	{
		GameObject prefab = Prefab("ZoomTutorial");
		ZoomTutorial tutorial = prefab.AddComponent<ZoomTutorial>();
		tutorial.tipTexts = Many<TMPro.TextMeshPro>(prefab, "Tip", 2);
		tutorial.overlay = Child<tk2dSprite>(prefab, "Overlay");
		// A 70% black overlay behind the tips.
		tutorial.overlay.color = new Color(0, 0, 0, 0.7f);
		tutorial.fingerDot1 = Child<tk2dSprite>(prefab, "FingerDot1");
		tutorial.fingerDot2 = Child<tk2dSprite>(prefab, "FingerDot2");
		tutorial.fingerDot1.transform.localPosition = new Vector3(-0.5f, -0.5f, 0);
		tutorial.fingerDot2.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
		tutorial.fingerDot1ZoomEndPos = Child(prefab, "FingerDot1End");
		tutorial.fingerDot2ZoomEndPos = Child(prefab, "FingerDot2End");
		// The pinch dots start one unit apart diagonally and spread outward to (-2.5, -7.5) and
		// (2.5, 7.5).
		tutorial.fingerDot1ZoomEndPos.transform.localPosition = new Vector3(-2.5f, -7.5f, 0);
		tutorial.fingerDot2ZoomEndPos.transform.localPosition = new Vector3(2.5f, 7.5f, 0);
		tutorial.panFingerDot = Child<tk2dSprite>(prefab, "PanDot");
		tutorial.fingerDotStep1 = Child(prefab, "PanStep1");
		tutorial.fingerDotStep2 = Child(prefab, "PanStep2");
		tutorial.fingerDotStep3 = Child(prefab, "PanStep3");
		// The pan dot visits three positions relative to the prefab: (1,0), (-1,1) and back to the
		// centre.
		tutorial.fingerDotStep1.transform.localPosition = new Vector3(1, 0, 0);
		tutorial.fingerDotStep2.transform.localPosition = new Vector3(-1, 1, 0);
		tutorial.fingerDotStep3.transform.localPosition = new Vector3(0, 0, 0);
		FillTree(prefab);
		return prefab;
	}

	// ---- helpers ----

	/// <summary>
	/// A template outside the scene: it never wakes; Instantiate / TrashMan clone it into the scene.
	/// </summary>
	public static GameObject Prefab(string name, params Type[] components)
	{
		// A template made by CreatePrefab rather than new GameObject, so nothing built under it
		// enters the scene.
		GameObject go = GameObject.CreatePrefab(name);
		foreach (Type t in components)
			go.AddComponent(t);
		// Components are filled when they are created. Any component added to the template after
		// this call needs FillTree again.
		FillTree(go);
		return go;
	}

	public static Material NewMaterial(string name)
	{
		// Every material built here uses the Unlit/Texture shader; only the name differs.
		Material m = new Material(Shader.Find("Unlit/Texture"));
		m.name = name;
		return m;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		// A prefab parent gets a prefab child, so a template never mixes with scene objects. Each
		// child starts at its parent's origin with its parent's layer.
		GameObject go = parent.isPrefab ? GameObject.CreatePrefab(name) : new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.layer = parent.layer;
		return go;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// Children are named with their index appended, for example Star0, Star1 and Star2. A count of
	/// zero returns an empty list.
	/// </summary>
	public static List<T> Many<T>(GameObject parent, string name, int count) where T : Component
	{
		List<T> list = new List<T>();
		for (int i = 0; i < count; i++)
		{
			GameObject go = Child(parent, name + i);
			// Every GameObject already has a Transform, so for that type the existing one is
			// returned instead of adding a new one.
			list.Add(typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>());
		}
		return list;
	}

	static GameObject Button(GameObject parent, string name, Events.ButtonEvents buttonEvent)
	{
		GameObject go = Child(parent, name);
		// The returned object's ButtonEvent carries the event, and callers may add sprites or
		// colliders to it.
		go.AddComponent<ButtonEvent>().buttonEvent = buttonEvent;
		return go;
	}

	static BoxCollider2D Box(GameObject parent, string name, Vector2 size)
	{
		// A child collider, not attached to the caller, sized in local units.
		BoxCollider2D box = Child<BoxCollider2D>(parent, name);
		box.size = size;
		return box;
	}

	public static void FillTree(GameObject go)
	{
		// Covers the object itself and all descendants, including inactive ones.
		foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
			Fill(b);
	}

	/// <summary>
	/// Gives each unassigned serialized field of a game component what a scene file would hold:
	/// a component of that type on the same object, else a fresh child named after the field;
	/// empty lists and strings for the rest. New game components are filled in turn.
	/// </summary>
	public static void Fill(Component c)
	{
		// Only types from the game's own assembly are walked. The loop stops at the first base
		// type outside it, such as MonoBehaviour.
		Assembly game = typeof(GameConfig).Assembly;
		for (Type type = c.GetType(); type != null && type.Assembly == game; type = type.BaseType)
		{
			// DeclaredOnly makes each class in the chain contribute its own fields, private ones
			// included, exactly once.
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// This follows Unity's serialization rule: fields that are public or marked
				// SerializeField, and not NonSerialized.
				if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
					continue;
				Type t = f.FieldType;
				object value = f.GetValue(c);
				if (t == typeof(string))
				{
					if (value == null)
						f.SetValue(c, "");
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
				{
					// The value is compared as a UnityEngine.Object, so Unity's own equality
					// decides whether it counts as unassigned.
					if (value as UnityEngine.Object == null)
					{
						object made = Make(c.gameObject, f.Name, t);
						// When Make returns null the field stays unassigned; Fill reports nothing.
						if (made != null)
							f.SetValue(c, made);
					}
				}
				else if (value == null && (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))))
				{
					// Only null arrays and List<> fields get an empty instance. Lists that are
					// already set and other collection types are left as they are.
					f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
				}
			}
		}
	}

	static object Make(GameObject owner, string name, Type t)
	{
		// The order of the checks matters: GameObject, Transform and Material are handled before
		// the general component path.
		if (t == typeof(GameObject))
			return Child(owner, name);
		if (t == typeof(Transform))
			return Child(owner, name).transform;
		// Transform subclasses are left unassigned.
		if (typeof(Transform).IsAssignableFrom(t))
			return null;
		if (t == typeof(Material))
			return NewMaterial(name);
		// Assets that are not components, such as textures or meshes, are never invented.
		if (!typeof(Component).IsAssignableFrom(t))
			return null;
		// A component of the type on the owner wins. For example, a field typed to the component's
		// own class resolves to that component itself, so it does not recurse.
		Component same = owner.GetComponent(t);
		if (same != null)
			return same;
		// The abstract Renderer and tk2dBaseSprite are replaced by concrete types; any other
		// abstract type is left null.
		if (t == typeof(Renderer))
			t = typeof(MeshRenderer);
		else if (t == typeof(tk2dBaseSprite))
			t = typeof(tk2dSprite);
		if (t.IsAbstract)
			return null;
		GameObject go = Child(owner, name);
		if (t == typeof(MeshRenderer))
			go.AddComponent<MeshFilter>().mesh = new Mesh();
		Component made = go.AddComponent(t);
		if (made is Renderer)
			((Renderer)made).material = NewMaterial(name);
		if (made is MonoBehaviour)
			Fill(made);
		return made;
	}
}
