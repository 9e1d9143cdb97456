/*
 * Builds each scene of the game in code and records which scene names exist. Register fills
 * EngineHost.scenes with the title, then the intro, then every level of every act in order, and
 * installs Build as the builder the engine calls on a load. Build picks one of three builders by
 * name, and every name other than the title and the intro gets the same level layout. Each builder
 * makes root objects with Obj, adds children, components and field values, and switches the roots
 * on only at its end. Small helpers such as Row, Menu and Slide keep the child names and field
 * links that the menu scripts expect.
 */
using System.Collections.Generic;
using UnityEngine;
using SpaceGame.Anim;
using SpaceGame.Cam;
using SpaceGame.Cam.Gui;
using SpaceGame.Effects;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.Menus;
using SpaceGame.SceneSetup;
using SpaceGame.SingleUse;
using SpaceGame.Utility;

namespace SpaceGame.Example {
	/// <summary>
	/// Builds the objects that the game's scene files would hold, named as the scripts look them up
	/// and with their fields set as an inspector would set them. Objects are built inactive, then
	/// activated, so that Awake sees what a scene load gives it.
	/// </summary>
	public static class Scenes {
		/// <summary>
		/// Build compares against these two names, and any other name is treated as a level.
		/// </summary>
		public const string TITLE = "titleAndLevelSelect";
		public const string INTRO = "de-establishing-shot";

		/// <summary>Registers every scene in build order and the builder the engine calls on a load.</summary>
		public static void Register() {
			// The list is cleared first, so a second call to Register rebuilds it instead of
			// appending a copy. The title always sits at index 0 and the intro at index 1.
			EngineHost.scenes.Clear();
			EngineHost.scenes.Add(TITLE);
			EngineHost.scenes.Add(INTRO);
			// The loadable sets are walked in this order, and their level names are appended
			// without a duplicate check. A name shared by two levels is therefore listed twice.
			iLoadableAct[] loadable = { new LoadableActs_DriversEd(), new LoadableActs_PizzaDelivery(), new LoadableActs_GarbageCollector(), new LoadableActs_Test() };
			foreach (iLoadableAct acts in loadable) {
				foreach (GameAct act in acts.GetActs()) {
					foreach (Level level in act.levels) EngineHost.scenes.Add(level.applicationLevelName);
				}
			}
			// The builder is set only after the scene list is complete.
			EngineHost.sceneBuilder = Build;
		}

		public static void Build(string scene) {
			// This is plain string equality. Every other name, including one that Register never
			// added, falls through to BuildLevel.
			if (scene == TITLE) BuildTitle();
			else if (scene == INTRO) BuildIntro();
			else BuildLevel();
		}

		/// <summary>
		/// This shorthand is for menu and effect sounds, which all pass the same second argument.
		/// Music and engine sounds call EngineHost.Clip directly with their own value.
		/// </summary>
		static AudioClip Clip(string name) { return EngineHost.Clip(name, 0.2f); }

		/// <summary>A scene object: a root is built inactive, a child sits at its parent's origin.</summary>
		public static GameObject Obj(string name, GameObject parent = null, string tag = null) {
			// A child is not deactivated itself. It stays active but is inactive in the hierarchy
			// until its root is switched on, so components added to it wait for that moment before
			// Awake runs.
			GameObject go = new GameObject(name);
			if (parent == null) go.SetActive(false);
			else {
				// Assigning the parent keeps the world position, so the next line resets it. For
				// example, Main Camera created under Game Camera at (0, 0, -10) would otherwise
				// get local (0, 0, 10) and stay at the world origin.
				go.transform.parent = parent.transform;
				go.transform.localPosition = Vector3.zero;
			}
			// The tag is set after parenting. Null leaves the tag the new object starts with.
			if (tag != null) go.tag = tag;
			return go;
		}

		static GameObject At(GameObject go, float x, float y) {
			// This sets the local position, so x and y are measured from the parent's origin, and
			// z is always 0.
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		static tk2dTextMesh Text(string name, GameObject parent, string text = "") {
			tk2dTextMesh mesh = Obj(name, parent).AddComponent<tk2dTextMesh>();
			mesh.text = text;
			return mesh;
		}

		/// <summary>A menu row: an object with a UI item and its "&lt;name&gt;Text" label.</summary>
		public static GameObject Row(string name, GameObject parent, string text, float y) {
			// The label is a child named after the row plus "Text". For example, playerSelect gets
			// playerSelectText.
			GameObject row = At(Obj(name, parent), 0, y);
			row.AddComponent<tk2dUIItem>();
			Text(name + "Text", row, text);
			return row;
		}

		static T Menu<T>(string name, GameObject parent, GameObject gui) where T : TitleMenu {
			GameObject go = Obj(name, parent);
			// The menu object is switched off on its own as well as through its root. It therefore
			// stays inactive even after the root is activated, and all its fields are filled while
			// nothing on it has woken.
			go.SetActive(false);
			T menu = go.AddComponent<T>();
			menu.mainGUIWindow = gui;
			menu.cursorMove = Clip("cursorMove");
			menu.cursorSelect = Clip("cursorSelect");
			go.AddComponent<AudioSource>();
			// Each menu gets its own selector sprite as a child.
			Obj("selector", go).AddComponent<tk2dSprite>();
			return menu;
		}

		/// <summary>
		/// The in position is the parent's origin and the out position is straight up or down by
		/// outY. The object starts at the out position, 600 for a background and -600 for doors.
		/// </summary>
		static void Slide(GUIScreenAnimation anim, float outY) {
			anim.inPosition = Vector3.zero;
			anim.outPosition = new Vector3(0, outY, 0);
			anim.transform.localPosition = anim.outPosition;
		}

		// ---- title and level select ----
		static void BuildTitle() {
			GameObject gui = Obj("GUI");
			GameObject background = Obj("GUIBackground", gui);
			Slide(background.AddComponent<GUIScreenAnimation>(), 600);
			GameObject screen = Obj("Screen", background);
			// Screen is the parent of every menu and starts hidden, so no menu shows when GUI is
			// activated.
			screen.SetActive(false);
			Slide(Obj("Doors", gui).AddComponent<Door5Animation>(), -600);

			BaseMenu baseMenu = Menu<BaseMenu>("baseMenu", screen, gui);
			string[] rows = { "playerSelect", "difficultySelect", "continueSelect", "actSelect", "storeSelect", "optionsSelect", "quitSelect" };
			string[] labels = { "Player", "Difficulty", "Continue", "Select Job", "Store", "Options", "Quit" };
			// Rows run down from y 40 in steps of 15, for example playerSelect at 40, actSelect at
			// -5 and quitSelect at -50. The rows and labels arrays must stay the same length and
			// in step.
			for (int i = 0; i < rows.Length; i++) Row(rows[i], baseMenu.gameObject, labels[i], 40 - 15 * i);
			// FindChild finds a direct child even when it is inactive. storeSelect is built like
			// the others and then hidden, which leaves its slot at y -20 empty.
			baseMenu.transform.FindChild("storeSelect").gameObject.SetActive(false);

			ActMenu actMenu = Menu<ActMenu>("actMenu", screen, gui);
			LevelMenu levelMenu = Menu<LevelMenu>("LevelMenus", screen, gui);
			LevelModeMenu modeMenu = Menu<LevelModeMenu>("modeMenu", screen, gui);
			OptionsMenu optionsMenu = Menu<OptionsMenu>("optionsMenu", screen, gui);
			Menu<StoreMenu>("storeMenu", screen, gui);

			// Prefabs is never activated here, so the templates under it and their ActClick and
			// LevelClick components never wake. The menus reach them only through the fields set
			// below.
			GameObject prefabs = Obj("Prefabs");
			GameObject actPrefab = Obj("actPrefab", prefabs);
			// The click script on each template points back at the menu object that uses it.
			actPrefab.AddComponent<ActClick>().actMenuGO = actMenu.gameObject;
			Text("Text", actPrefab);
			GameObject levelMenuPrefab = Obj("levelMenuPrefab", prefabs);
			Text("LevelName", levelMenuPrefab);
			Obj("UP", levelMenuPrefab);
			Obj("DOWN", levelMenuPrefab);
			GameObject levelSelectPrefab = Obj("levelSelectPrefab", prefabs);
			levelSelectPrefab.AddComponent<LevelClick>().levelMenuGO = levelMenu.gameObject;
			Text("Text", levelSelectPrefab);
			Text("CompletePercentage", levelSelectPrefab);
			Obj("levelSelectBG", levelSelectPrefab).AddComponent<tk2dSprite>();

			actMenu.actPrefab = actPrefab;
			actMenu.levelMenuGO = levelMenu.gameObject;
			levelMenu.levelMenuPrefab = levelMenuPrefab;
			levelMenu.levelSelectPrefab = levelSelectPrefab;
			levelMenu.levelModeMenuGO = modeMenu.gameObject;

			// The names, the labels and the modeRows indexes line up with the field assignments
			// that follow. Reordering one array without the others wires a row to the wrong field.
			string[] modes = { "backModeSelect", "normalModeSelect", "timeModeSelect", "fuelModeSelect", "healthModeSelect", "challengeModeSelect", "freeModeSelect" };
			string[] modeLabels = { "Back", "Normal", "Time", "Fuel", "Health", "Challenge", "Free" };
			GameObject[] modeRows = new GameObject[modes.Length];
			for (int i = 0; i < modes.Length; i++) {
				// Mode rows are built by hand instead of with Row. Each gets a LevelModeClick, a
				// Text label and an empty Value text but no UI item, and they sit at y 40 down to
				// -50.
				modeRows[i] = At(Obj(modes[i], modeMenu.gameObject), 0, 40 - 15 * i);
				modeRows[i].AddComponent<LevelModeClick>().levelModeMenuGO = modeMenu.gameObject;
				Text("Text", modeRows[i], modeLabels[i]);
				Text("Value", modeRows[i]);
			}
			modeMenu.backModeSelect = modeRows[0];
			modeMenu.normalModeSelect = modeRows[1];
			modeMenu.timeModeSelect = modeRows[2];
			modeMenu.fuelModeSelect = modeRows[3];
			modeMenu.healthModeSelect = modeRows[4];
			modeMenu.challengeModeSelect = modeRows[5];
			modeMenu.freeModeSelect = modeRows[6];

			// The options rows sit under a Sound child at y 30, 15 and 0. The back row above them
			// at 45 has only a Text child.
			GameObject sound = Obj("Sound", optionsMenu.gameObject);
			Row("masterSelect", sound, "Master", 30);
			Row("musicSelect", sound, "Music", 15);
			Row("effectSelect", sound, "S.E.", 0);
			Text("Text", At(Obj("backModeSelect", optionsMenu.gameObject), 0, 45), "Back");

			GameObject title = Obj("title");
			title.AddComponent<AudioSource>();
			TitleScreen titleScreen = title.AddComponent<TitleScreen>();
			titleScreen.mainGUIWindow = gui;
			titleScreen.cursorMove = Clip("cursorMove");
			titleScreen.cursorSelect = Clip("cursorSelect");
			// The reset prompt starts hidden and is handed to TitleScreen as its GameObject.
			tk2dTextMesh reset = Text("resetDataText", title, "Delete saved data? (Y)");
			reset.gameObject.SetActive(false);
			titleScreen.resetDataText = reset.gameObject;
			Text("pressAnyKey", title, "Press any key");

			GameObject sceneTest = Obj("SceneTest");
			Obj("TestButton", sceneTest).AddComponent<tk2dUIItem>();
			Obj("MainDropDownMenu", sceneTest).AddComponent<tk2dUIDropDownMenu>();
			sceneTest.AddComponent<MainMenu>();

			// Roots wake in this order: GUI, then title, then SceneTest. Prefabs and the hidden
			// Screen subtree stay asleep.
			gui.SetActive(true);
			title.SetActive(true);
			sceneTest.SetActive(true);
		}

		// ---- intro ----
		static void BuildIntro() {
			// The intro camera is a root of its own, tagged MainCamera.
			GameObject cam = Obj("Main Camera", null, "MainCamera");
			cam.AddComponent<Camera>();
			cam.AddComponent<tk2dCamera>();
			IntroAnimation intro = cam.AddComponent<IntroAnimation>();
			intro.bgMusic1 = EngineHost.Clip("intro-music", 60f);
			// Two timed targets whose windows meet at 4. Their values are passed as they stand.
			intro.cameraTargets = new List<CameraTimedTarget> {
				new CameraTimedTarget { timeStart = 0, timeFinish = 4, pan = new CameraPanSettings { start = new Vector2(-100, 50), speedX = 10, speedY = -5 }, ortho = new CameraOrthoSettings { start = 2, finish = 1, speed = 1 } },
				new CameraTimedTarget { timeStart = 4, timeFinish = 8, pan = new CameraPanSettings { start = new Vector2(0, 0), speedX = 0, speedY = 5 }, ortho = new CameraOrthoSettings { start = 1, finish = 3, speed = 1 } },
			};

			GameObject menu = Obj("trailerMenu");
			menu.AddComponent<AudioSource>();
			Row("restartSelect", menu, "Restart", 20);
			Row("levelSelect", menu, "Level Select", 0);
			Row("quitSelect", menu, "Quit", -20);
			Obj("selector", menu).AddComponent<tk2dSprite>();
			// TrailerMenu is added after its rows and selector exist, and all of this happens
			// before the menu is activated.
			TrailerMenu trailer = menu.AddComponent<TrailerMenu>();
			trailer.cursorMove = Clip("cursorMove");
			trailer.cursorSelect = Clip("cursorSelect");
			// animeLines starts hidden under the menu.
			trailer.animeLines = Obj("animeLines", menu);
			trailer.animeLines.SetActive(false);

			// The camera is activated first, so IntroAnimation wakes before TrailerMenu.
			cam.SetActive(true);
			menu.SetActive(true);
		}

		// ---- a level ----
		static void BuildLevel() {
			GameObject setup = Obj("Scene Setup");
			// The root's own audio source carries the hooray clip, and SceneManager is added
			// afterwards on the same object.
			setup.AddComponent<AudioSource>().clip = Clip("hooray");
			Obj("Gravity", setup).AddComponent<Gravity>();
			SceneManager sceneManager = setup.AddComponent<SceneManager>();
			sceneManager.bgMusic = EngineHost.Clip("level-music", 90f);

			GameObject timerGO = Obj("Timer", null, "Timer");
			Timer timer = timerGO.AddComponent<Timer>();
			// A 60-second limit with a single publish time at 2. All of it is set before the Timer
			// root is activated.
			timer.targetTime = 60f;
			timer.timeLimited = true;
			timer.publishTimes = new List<float> { 2f };

			GameObject scoreGO = Obj("Score", null, "Score");
			Score score = scoreGO.AddComponent<Score>();
			score.pay = 100f;
			score.weights = new List<ScoreWeight>();
			// One weight is added per LevelModes value, each with the same fuel, health and time
			// weights. A new mode therefore gets a weight without any change here.
			foreach (LevelModes mode in System.Enum.GetValues(typeof(LevelModes))) {
				score.weights.Add(new ScoreWeight { modeName = mode, fuelWeight = 2f, healthWeight = 3f, timeWeight = 5f });
			}

			GameObject gameCamera = Obj("Game Camera", null, "GameCamera");
			// The camera is placed before Main Camera is created. The child's reset to local zero
			// then puts it at world (0, 0, -10) with its parent.
			gameCamera.transform.position = new Vector3(0, 0, -10);
			gameCamera.AddComponent<Camera>().orthographicSize = 20f;
			gameCamera.AddComponent<CameraFollow>();
			gameCamera.AddComponent<Shake>();
			GameObject mainCamera = Obj("Main Camera", gameCamera, "MainCamera");
			mainCamera.AddComponent<Camera>();
			mainCamera.AddComponent<ParticleSystem>();
			mainCamera.AddComponent<CameraSmoke>();

			GameObject ship = BuildShip();

			// The three pads are trigger boxes on the Main layer. Finish at (0, 16) is 10 by 6,
			// Refuel at (-15, 0) is 4 by 4, and the cone at (15, 0) is 2 by 2.
			GameObject finish = At(Obj("FinishPad", null, "Finish"), 0, 16);
			Pad(finish, 10, 6);
			GameObject refuel = At(Obj("RefuelPad", null, "Refuel"), -15, 0);
			Pad(refuel, 4, 4);
			GameObject cone = At(Obj("Cone"), 15, 0);
			Pad(cone, 2, 2);
			AddStat coneStat = cone.AddComponent<AddStat>();
			coneStat.statName = "ConeHit";
			coneStat.statValue = 1f;
			coneStat.onTrigger = true;
			// The rock is a solid 40 by 4 box, not a trigger, and stays on layer 0.
			GameObject rock = At(Obj("Rock"), 0, -20);
			rock.AddComponent<BoxCollider>().size = new Vector3(40, 4, 1);

			GameObject levelGui = BuildLevelGui();

			// Roots wake in this order, Game Camera first and the level GUI last. Activating Game
			// Camera also wakes its Main Camera child.
			foreach (GameObject go in new[] { gameCamera, setup, timerGO, scoreGO, ship, finish, refuel, cone, rock, levelGui }) go.SetActive(true);
		}

		/// <summary>
		/// Turns an object into a trigger box of the given width and height, depth 1, on the Main
		/// layer. It is used for the two pads and the cone.
		/// </summary>
		static void Pad(GameObject pad, float width, float height) {
			BoxCollider box = pad.AddComponent<BoxCollider>();
			box.size = new Vector3(width, height, 1);
			box.isTrigger = true;
			pad.layer = LayerMask.NameToLayer("Main");
		}

		static GameObject BuildShip() {
			GameObject ship = Obj("Player", null, "Player");
			// The layer is set here before the hull and landing gear copy it below.
			ship.layer = LayerMask.NameToLayer("Main");
			Rigidbody body = ship.AddComponent<Rigidbody>();
			body.drag = 2f;
			ship.AddComponent<MeshRenderer>();
			ship.AddComponent<tk2dSprite>();
			ship.AddComponent<CreateColliders>();
			ship.AddComponent<PlayRandomizedSound>().clips.Add(Clip("hit"));

			GameObject flame = Obj("Flame", ship);
			flame.AddComponent<AudioSource>().clip = EngineHost.Clip("thrust", 1f);
			Obj("InnerCore", flame).AddComponent<ParticleSystem>();
			Obj("DustTrigger", flame).AddComponent<ParticleSystem>();
			// EffectTrigger starts hidden, while InnerCore and DustTrigger stay active under
			// Flame.
			Obj("EffectTrigger", flame).SetActive(false);
			GameObject smoke = Obj("Smoke", ship);
			smoke.AddComponent<ParticleSystem>();
			smoke.AddComponent<AudioSource>().clip = EngineHost.Clip("fire", 1f);

			GameObject hull = Obj("Hull", ship, "PlayerCollider");
			hull.layer = ship.layer;
			hull.AddComponent<BoxCollider>().size = new Vector3(2, 3, 1);
			// The gear box spans y -2.5 to -1.5, just under the hull box, which spans -1.5 to 1.5.
			GameObject gear = At(Obj("LandingGear", ship, "LandingGear"), 0, -2);
			gear.layer = ship.layer;
			gear.AddComponent<BoxCollider>().size = new Vector3(3, 1, 1);
			Obj("LGExplosion", gear).SetActive(false);

			GameObject explosion = Obj("Explosion", ship);
			explosion.AddComponent<PlayRandomizedSound>().clips.Add(Clip("boom"));
			// The explosion starts hidden and is handed to Ship below.
			explosion.SetActive(false);

			// Ship is added last on the player, after all its children and colliders exist.
			Ship s = ship.AddComponent<Ship>();
			s.explosion = explosion;
			// The chained assignments start health and fuel full, at 100 each.
			s.healthMax = s.health = 100f;
			s.fuelMax = s.fuel = 100f;
			s.fuelRate = 5f;
			s.playerForwardAcceleration = 1500f;
			s.playerRotateLeftAcceleration = s.playerRotateRightAcceleration = 100f;
			s.enableInput = true;
			return ship;
		}

		static GameObject BuildLevelGui() {
			GameObject gui = Obj("Level GUI");
			// These are the same slide offsets as the title GUI: background out at 600, doors at
			// -600.
			Slide(Obj("GUIBackground", gui).AddComponent<GUIScreenAnimation>(), 600);
			Slide(Obj("Doors", gui).AddComponent<Door5Animation>(), -600);
			Text("TimerLabel", gui).gameObject.AddComponent<TimerGUI>();
			GameObject menus = Obj("Menus", gui);

			// Each level menu is switched off on its own and gets an audio source, a continue row
			// at y -40 and its texts before its script is added.
			GameObject notices = Obj("noticesMenu", menus);
			notices.SetActive(false);
			notices.AddComponent<AudioSource>();
			Row("continue", notices, "Continue", -40);
			Text("notices", notices);
			notices.AddComponent<NoticesMenu>().moneyMenuNext = true;

			GameObject money = Obj("levelMoneyMenu", menus);
			money.SetActive(false);
			money.AddComponent<AudioSource>();
			Row("continue", money, "Continue", -40);
			Text("moneyCategories", money);
			Text("moneyValues", money);
			money.AddComponent<MoneyMenu>();

			GameObject scoreMenu = Obj("scoreMenu", menus);
			scoreMenu.SetActive(false);
			scoreMenu.AddComponent<AudioSource>();
			Row("continueSelect", scoreMenu, "Continue", -40);
			Text("flavorText", scoreMenu);
			Text("ScoreCategories", scoreMenu);
			Text("ScoreValues", scoreMenu);
			// The pass or fail stamp starts hidden and is handed to ScoreMenu together with its
			// sound.
			tk2dTextMesh stamp = Text("passFail", scoreMenu);
			stamp.gameObject.SetActive(false);
			ScoreMenu score = scoreMenu.AddComponent<ScoreMenu>();
			score.passFailDisplay = stamp.gameObject;
			score.stampSound = Clip("stamp");

			GameObject nav = Obj("levelInteruptMenu", menus);
			nav.SetActive(false);
			nav.AddComponent<AudioSource>();
			// The interrupt menu rows run from y 30 down to -15 in steps of 15, with a selector
			// added after them.
			Row("returnSelect", nav, "Return", 30);
			Row("restartSelect", nav, "Restart", 15);
			Row("modeSelect", nav, "Mode", 0);
			Row("mainMenuSelect", nav, "Main Menu", -15);
			Obj("selector", nav).AddComponent<tk2dSprite>();
			NavigationMenu navigation = nav.AddComponent<NavigationMenu>();
			navigation.cursorMove = Clip("cursorMove");
			navigation.cursorSelect = Clip("cursorSelect");

			// LevelMenuActivation sits on the GUI root and is given the interrupt, score and
			// notices menus, all of them still inactive at this point.
			LevelMenuActivation activation = gui.AddComponent<LevelMenuActivation>();
			activation.levelInteruptMenu = nav;
			activation.scoreMenu = scoreMenu;
			activation.noticeMenu = notices;
			return gui;
		}
	}
}
