/*
 * Drives the scripted pieces of the game through the event bus and the simulated engine. These are
 * GameEventManager itself, the listeners and ActAfterEvents that run GenericEventOperation lists,
 * trigger pads, mode-specific setup, tutorial and act 1 scene scripts, the intro and trailer
 * scenes, touch controls and the login string handler. Each test builds its objects with
 * Scenes.Obj, wires their fields, activates them and runs a couple of EngineHost frames before
 * publishing, then steps frames or seconds so timed effects land. Fresh.Recorded gives a level
 * with a player ship and a game camera, and assertions on Fresh.Events read the events published
 * during the test.
 */
using System.Collections.Generic;
using System.Reflection;
using SpaceGame.Example;
using SpaceGame.Cam;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using SpaceGame.SingleUse;
using SpaceGame.SingleUse.DriversEd;
using SpaceGame.SingleUse.Tutorial;
using SpaceGame.SingleUse.Act1;
using SpaceGame.Menus;
using SpaceGame.Menus.TouchControls;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J20 to J23 and J25: scripted Fresh.Events, tutorials and act 1 scenes, intro and trailer, touch controls, Kongregate.</summary>
	public class ScriptedEventTests {
		/// <summary>
		/// Builds one operation entry. The target may be null, and the arguments are passed on
		/// unchanged, such as the "Refuel" target type given to addTarget below.
		/// </summary>
		static GenericEventOperation Op(string eventName, GenericEventOperation.eventOperation operation, GameObject target, params string[] arguments) {
			return new GenericEventOperation { eventName = eventName, operation = operation, targetGameObject = target, arguments = arguments };
		}

		/// <summary>
		/// Creates a named object at (x, y) on the z = 0 plane and activates it at once, while the
		/// other objects are activated by the tests only after their fields are wired.
		/// </summary>
		static GameObject Thing(string name, float x, float y) {
			GameObject go = Scenes.Obj(name);
			go.transform.position = new Vector3(x, y, 0);
			go.SetActive(true);
			return go;
		}

		[Fact]
		public void EventsReachSubscribersUntilTheyUnsubscribeOrTheBusIsReset() {
			Fresh.Start();
			List<string> heard = new List<string>();
			GameEventManager.GameEventHandler one = (name, value) => heard.Add("one:" + name + value);
			GameEventManager.GameEventHandler two = (name, value) => heard.Add("two:" + name + value);
			GameEventManager.Subscribe(one);
			GameEventManager.Subscribe(two);
			GameEventManager.Publish("Ping", "1");
			GameEventManager.UnSubscribe(one);
			GameEventManager.Publish("Ping", "2");
			GameEventManager.Reset();
			GameEventManager.Publish("Ping", "3");
			Assert.Equal(new[] { "one:Ping1", "two:Ping1", "two:Ping2" }, heard);
		}

		[Fact]
		public void AListenerTogglesDetachesRetargetsTogglesInputAndEndsTheScene() {
			Fresh.Recorded();
			GameObject lamp = Thing("Lamp", 0, 0);
			GameObject anchor = Thing("Anchor", 0, 0);
			anchor.AddComponent<FixedJoint>();
			GameObject beacon = Thing("Beacon", 0, 60);
			GameObject player = Fresh.Find("Player");
			GameObject listenerGO = Scenes.Obj("Listener");
			GenericGameEventListener listener = listenerGO.AddComponent<GenericGameEventListener>();
			// Two entries share "Switch". The one with the lamp hides the lamp, and the one with a
			// null target hides the listener's own object, as the two asserts after that publish
			// show.
			listener.operations = new List<GenericEventOperation> {
				Op("Switch", GenericEventOperation.eventOperation.toggle, lamp),
				Op("Switch", GenericEventOperation.eventOperation.toggle, null),
				Op("Loose", GenericEventOperation.eventOperation.detachFixedJoint, anchor),
				Op("Show", GenericEventOperation.eventOperation.addTarget, beacon, "Refuel"),
				Op("Hide", GenericEventOperation.eventOperation.removeTarget, beacon),
				Op("Wall", GenericEventOperation.eventOperation.addCollidable, beacon),
				Op("NoWall", GenericEventOperation.eventOperation.removeCollidable, beacon),
				Op("Hands", GenericEventOperation.eventOperation.toggleInput, player),
				Op("Done", GenericEventOperation.eventOperation.endScene, null),
			};
			listenerGO.SetActive(true);
			// Two frames pass before any publish so that start-up code on the new objects and the
			// camera has run.
			EngineHost.Frames(2);
			CameraFollow follow = Fresh.Get<CameraFollow>("Game Camera");
			Camera cam = Fresh.Get<Camera>("Game Camera");
			// With a distance ratio of 1 and a zoom rate of 50, the orthographic size reaches its
			// goal within one frame. Adding the beacon at (0, 60) therefore shows as a size of 60,
			// and removing it drops back to zoomMin, 1.
			follow.zoomDynamically = true;
			follow.zoomDistanceRatio = 1f;
			follow.zoomMin = 1f;
			follow.zoomRate = 50f;

			GameEventManager.Publish("Switch", string.Empty);
			Assert.False(lamp.activeSelf);
			Assert.False(listenerGO.activeSelf);
			GameEventManager.Publish("Loose", string.Empty);
			// Unity removes a destroyed component at the end of the frame, so the missing
			// FixedJoint is checked only after a frame.
			EngineHost.Frame();
			Assert.Null(anchor.GetComponent<FixedJoint>());
			GameEventManager.Publish("Show", string.Empty);
			EngineHost.Frame();
			Assert.Equal(60f, cam.orthographicSize, 2);
			GameEventManager.Publish("Hide", string.Empty);
			EngineHost.Frame();
			Assert.Equal(1f, cam.orthographicSize, 2);
			// addCollidable and removeCollidable widen and restore the zoom in the same way as
			// addTarget and removeTarget.
			GameEventManager.Publish("Wall", string.Empty);
			EngineHost.Frame();
			Assert.Equal(60f, cam.orthographicSize, 2);
			GameEventManager.Publish("NoWall", string.Empty);
			EngineHost.Frame();
			Assert.Equal(1f, cam.orthographicSize, 2);
			GameEventManager.Publish("Hands", string.Empty);
			// toggleInput flips the ship's enableInput, so one publish turns input off while the
			// ship starts with it on.
			Assert.False(player.GetComponent<Ship>().enableInput);
			GameEventManager.Publish("Done", string.Empty);
			EngineHost.Frame();
			// A frame after endScene, an event whose name begins with "ScoresReady:" has been
			// published.
			Assert.Contains(Fresh.Events, e => e.StartsWith("ScoresReady:"));
			// Target type names match regardless of case, as "rEfUeL" shows.
			Assert.Equal(TargetTypes.refuel, TargetedObject.StringToTargetTypes("rEfUeL"));
		}

		[Fact]
		public void ActAfterEventsActsOnceAllItsEventsHaveFired() {
			Fresh.Recorded();
			GameObject door = Thing("Door", 0, 0);
			GameObject go = Scenes.Obj("AfterEvents");
			ActAfterEvents after = go.AddComponent<ActAfterEvents>();
			after.eventsNeedingFired = new List<string> { "KeyA", "KeyB" };
			after.targetOperations = new List<GenericEventOperation> { Op("", GenericEventOperation.eventOperation.toggle, door) };
			go.SetActive(true);
			EngineHost.Frames(2);
			// Each required name counts once no matter how often it fires. Two KeyA publishes
			// leave the door on, and only the first KeyB completes the set and toggles it off.
			GameEventManager.Publish("KeyA", string.Empty);
			GameEventManager.Publish("KeyA", string.Empty);
			Assert.True(door.activeSelf);
			GameEventManager.Publish("KeyB", string.Empty);
			Assert.False(door.activeSelf);
			// The operations have already run, so firing both keys again leaves the door as it is.
			GameEventManager.Publish("KeyA", string.Empty);
			GameEventManager.Publish("KeyB", string.Empty);
			Assert.False(door.activeSelf);

			// One that is destroyed no longer listens.
			GameObject gone = Scenes.Obj("GoneAfterEvents");
			ActAfterEvents goneAfter = gone.AddComponent<ActAfterEvents>();
			goneAfter.eventsNeedingFired = new List<string> { "KeyC" };
			// Shares the door toggle, so if this component still listened after being destroyed,
			// KeyC would turn the door back on.
			goneAfter.targetOperations = after.targetOperations;
			gone.SetActive(true);
			EngineHost.Frames(2);
			// Destroy takes effect at the end of the frame, so a frame passes before KeyC is
			// published.
			Object.Destroy(gone);
			EngineHost.Frame();
			GameEventManager.Publish("KeyC", string.Empty);
			Assert.False(door.activeSelf);
		}

		[Fact]
		public void APadCountsDownWhileThePlayerStaysAndPublishesItsName() {
			Fresh.Recorded();
			GameObject pad = Scenes.Obj("HoldPad");
			pad.transform.position = new Vector3(40, 0, 0);
			pad.AddComponent<BoxCollider>().isTrigger = true;
			pad.GetComponent<BoxCollider>().size = new Vector3(6, 6, 1);
			pad.AddComponent<MeshRenderer>();
			tk2dTextMesh counter = Scenes.Obj("Counter", pad).AddComponent<tk2dTextMesh>();
			CountWhileTriggered count = pad.AddComponent<CountWhileTriggered>();
			count.counterText = counter;
			// The counter shows the seconds left in a countdown of about three seconds. With the
			// ship on the pad for 1.5 s it reads "1", and timesToRegister says how many full holds
			// are still needed.
			count.timesToRegister = 2;
			pad.SetActive(true);
			EngineHost.Frames(2);
			Ship ship = Fresh.Get<Ship>("Player");
			ship.transform.position = new Vector3(40, 0, 0);
			EngineHost.Seconds(1.5f);
			Assert.Equal("1", counter.text);
			// Leaving the pad resets the counter to "3" and tints the pad's material red.
			ship.transform.position = new Vector3(80, 0, 0);
			EngineHost.Frames(2);
			Assert.Equal("3", counter.text);
			Assert.Equal(Color.red, pad.GetComponent<MeshRenderer>().material.color);
			ship.transform.position = new Vector3(40, 0, 0);
			// A hold past three seconds publishes the pad's name as "HoldPad=", hides the counter
			// and lowers timesToRegister from 2 to 1.
			EngineHost.Seconds(3.1f);
			Assert.Contains("HoldPad=", Fresh.Events);
			Assert.False(counter.gameObject.activeSelf);
			Assert.Equal(1, count.timesToRegister);
			// The second registration shows its count again.
			ship.transform.position = new Vector3(80, 0, 0);
			EngineHost.Frames(2);
			ship.transform.position = new Vector3(40, 0, 0);
			EngineHost.Seconds(1.5f);
			Assert.True(counter.gameObject.activeSelf);
			Assert.Equal("1", counter.text);
			// Completing the second hold lowers timesToRegister to 0.
			EngineHost.Seconds(2f);
			Assert.Equal(0, count.timesToRegister);
		}

		[Fact]
		public void ModeOnlyObjectsChangeThingsOnTheirModesEventOnly() {
			// Starts a fuel-mode level. The mode is announced as the "MODE:fuel" event once
			// start-up has run, and only components whose modeType is fuel act on it.
			Fresh.Recorded(LevelModes.fuel);
			GameObject hidden = Scenes.Obj("FuelOnly");
			Scenes.Obj("Canister", hidden);
			hidden.AddComponent<ActivateChildrenOnSpecificMode>().modeType = LevelModes.fuel;
			GameObject other = Scenes.Obj("TimeOnly");
			Scenes.Obj("Clock", other);
			other.AddComponent<ActivateChildrenOnSpecificMode>().modeType = LevelModes.time;
			GameObject camera = Scenes.Obj("CameraRule");
			AlterCameraOnSpecificMode alterCamera = camera.AddComponent<AlterCameraOnSpecificMode>();
			alterCamera.modeType = LevelModes.fuel;
			alterCamera.forceZoomDynamically = true;
			alterCamera.zoomMax = 40f;
			GameObject crate = Scenes.Obj("Crate");
			crate.AddComponent<Rigidbody>().useGravity = false;
			AlterRigidbodyOnSpecificMode heavy = crate.AddComponent<AlterRigidbodyOnSpecificMode>();
			heavy.modeType = LevelModes.fuel;
			heavy.mass = 9f;
			GameObject shipRule = Scenes.Obj("ShipRule");
			AlterShipOnSpecificMode alterShip = shipRule.AddComponent<AlterShipOnSpecificMode>();
			alterShip.modeType = LevelModes.fuel;
			alterShip.fuel = 10f;
			alterShip.startDamage = 20f;
			foreach (GameObject go in new[] { hidden, other, camera, crate, shipRule }) go.SetActive(true);
			// Both child-activating objects switch themselves off as soon as they are activated,
			// and stay off until their own mode's event arrives.
			Assert.False(hidden.activeSelf);
			Assert.False(other.activeSelf);
			EngineHost.Frames(2);

			// Only the fuel object comes back on, with its child. The time-only object stays
			// hidden because its mode never fires.
			Assert.Contains("MODE:fuel=fuel", Fresh.Events);
			Assert.True(hidden.activeSelf);
			Assert.True(hidden.transform.Find("Canister").gameObject.activeSelf);
			Assert.False(other.activeSelf);
			CameraFollow follow = Fresh.Get<CameraFollow>("Game Camera");
			Assert.True(follow.zoomDynamically);
			Assert.Equal(40f, follow.zoomMax);
			// The rigidbody mass is set to 9 and the camera gains dynamic zoom with a zoomMax of
			// 40.
			Assert.Equal(9f, crate.rigidbody.mass);
			Ship ship = Fresh.Get<Ship>("Player");
			Assert.Equal(10f, ship.fuel);
			// The fuel is set to 10, and the startDamage of 20 is taken off the ship's health,
			// which then reads 80.
			Assert.Equal(80f, ship.health);
		}

		/// <summary>
		/// Adds the active "MainText" label that the tutorials write their messages into.
		/// </summary>
		static GameObject MainText() {
			GameObject text = Scenes.Obj("MainText");
			text.AddComponent<tk2dTextMesh>();
			text.SetActive(true);
			return text;
		}

		[Fact]
		public void TutorialsReactToTheirEventsWithTheirTextsAndObjects() {
			Fresh.Recorded();
			GameObject text = MainText();
			tk2dTextMesh mesh = text.GetComponent<tk2dTextMesh>();
			GameObject right = Scenes.Obj("RightTrigger");
			GameObject target = Scenes.Obj("Target");
			GameObject rightPlatform = Scenes.Obj("RightPlatform"), leftPlatform = Scenes.Obj("LeftPlatform");
			GameObject finish = Scenes.Obj("Finish5"), bottom = Thing("Bottom", 0, 0);
			GameObject tutorials = Scenes.Obj("Tutorials");
			tutorials.AddComponent<Tutorial1>().rightTrigger = right;
			tutorials.AddComponent<Tutorial3>();
			Tutorial3_1 t31 = tutorials.AddComponent<Tutorial3_1>();
			t31.rightPlatform = rightPlatform;
			t31.leftPlatform = leftPlatform;
			Tutorial5 t5 = tutorials.AddComponent<Tutorial5>();
			t5.finish = finish;
			t5.landedOnBottom = bottom;
			tutorials.SetActive(true);
			EngineHost.Frames(2);
			Ship ship = Fresh.Get<Ship>("Player");

			// LeftTrigger brings a cheer and shows the right trigger. About two seconds later the
			// label asks to turn right and the rotate-right acceleration becomes 100.
			GameEventManager.Publish("LeftTrigger", string.Empty);
			Assert.Equal("Hazzaaah!", mesh.text);
			Assert.True(right.activeSelf);
			EngineHost.Seconds(2.1f);
			Assert.Equal("Turn Right", mesh.text);
			Assert.Equal(100f, ship.playerRotateRightAcceleration);
			// RightTrigger gives the next cheer and then "Go Forward" with a forward acceleration
			// of 0.3. Two more seconds hide the label.
			GameEventManager.Publish("RightTrigger", string.Empty);
			Assert.Equal("Woohoo!", mesh.text);
			EngineHost.Seconds(2.1f);
			Assert.Equal("Go Forward", mesh.text);
			Assert.Equal(0.3f, ship.currentForwardAcceleration);
			EngineHost.Seconds(2.1f);
			Assert.False(text.activeSelf);

			GameEventManager.Publish("PlanetTrigger", string.Empty);
			Assert.Equal("Take Off!", mesh.text);
			// Timer2 starts the text at "Land ", and the rest appears over time: half a second
			// later it reads "Land (So".
			GameEventManager.Publish("Timer2", string.Empty);
			Assert.Equal("Land ", mesh.text);
			EngineHost.Seconds(0.5f);
			Assert.Equal("Land (So", mesh.text);

			// Each platform event names the next place to fly to and shows the platform that goes
			// with it.
			GameEventManager.Publish("PlatformMiddle", string.Empty);
			Assert.Equal("Now over here!", mesh.text);
			Assert.True(rightPlatform.activeSelf);
			GameEventManager.Publish("PlatformRight", string.Empty);
			Assert.Equal("Quck! Over There!", mesh.text);
			Assert.True(leftPlatform.activeSelf);

			// The finish appears only on the second LandedOnTop. About two seconds after that, the
			// bottom object is hidden.
			GameEventManager.Publish("LandedOnTop", string.Empty);
			Assert.False(finish.activeSelf);
			GameEventManager.Publish("LandedOnTop", string.Empty);
			Assert.True(finish.activeSelf);
			EngineHost.Seconds(2.1f);
			Assert.False(bottom.activeSelf);
		}

		[Fact]
		public void TheStopTutorialWaitsForTheShipToStayStill() {
			Fresh.Recorded();
			GameObject text = MainText();
			GameObject target = Scenes.Obj("Target");
			GameObject tutorial = Scenes.Obj("Tutorial2");
			tutorial.AddComponent<Tutorial2>().target = target;
			tutorial.SetActive(true);
			EngineHost.Frames(2);
			Ship ship = Fresh.Get<Ship>("Player");
			// Zero drag keeps the ship moving at 10 units a second, so 2.5 s pass with the label
			// still empty. Once the ship stops, about two seconds of stillness bring "Hoorah!",
			// and two more bring "Find Target" with the target shown.
			ship.rigidbody.drag = 0f;
			ship.rigidbody.velocity = new Vector3(10, 0, 0);
			EngineHost.Seconds(2.5f);
			Assert.Equal(string.Empty, text.GetComponent<tk2dTextMesh>().text);
			ship.rigidbody.velocity = Vector3.zero;
			EngineHost.Seconds(2.1f);
			Assert.Equal("Hoorah!", text.GetComponent<tk2dTextMesh>().text);
			EngineHost.Seconds(2f);
			Assert.Equal("Find Target", text.GetComponent<tk2dTextMesh>().text);
			Assert.True(target.activeSelf);
		}

		[Fact]
		public void ActOneScenesShowTheFinishAndLabelsOnTheirEvents() {
			Fresh.Recorded();
			GameObject holder4 = Thing("Holder4", 0, 50);
			GameObject finish4 = Scenes.Obj("Finish4", holder4);
			finish4.SetActive(false);
			GameObject land = Scenes.Obj("LandText");
			land.AddComponent<tk2dTextMesh>();
			GameObject finish5 = Scenes.Obj("Finish5");
			GameObject flee = Scenes.Obj("FleeText");
			GameObject scenes = Scenes.Obj("Scenes");
			Act1Scene4 s4 = scenes.AddComponent<Act1Scene4>();
			s4.finish = finish4;
			s4.landTextMesh = land;
			scenes.AddComponent<Act1Scene5>().finish = finish5;
			scenes.AddComponent<Act1Scene6>().fleeTextMesh = flee;
			scenes.SetActive(true);
			EngineHost.Frames(2);
			CameraFollow follow = Fresh.Get<CameraFollow>("Game Camera");
			follow.zoomDynamically = true;
			follow.zoomDistanceRatio = 1f;
			follow.zoomRate = 50f;

			// Act1Scene4 shows the finish only on the third TargetRemoved. It then sets and shows
			// the land label, and a frame later the camera size reaches 50, matching the holder at
			// (0, 50).
			GameEventManager.Publish("TargetRemoved", string.Empty);
			GameEventManager.Publish("TargetRemoved", string.Empty);
			Assert.False(finish4.activeSelf);
			GameEventManager.Publish("TargetRemoved", string.Empty);
			Assert.True(finish4.activeSelf);
			Assert.Equal("Land", land.GetComponent<tk2dTextMesh>().text);
			Assert.True(land.activeSelf);
			EngineHost.Frame();
			Assert.Equal(50f, Fresh.Get<Camera>("Game Camera").orthographicSize, 2);
			// The land label hides itself after about two seconds.
			EngineHost.Seconds(2.1f);
			Assert.False(land.activeSelf);

			// Platform2 shows the flee label but not the finish. Platform3 then shows finish5, and
			// the flee label hides two seconds later.
			GameEventManager.Publish("Platform2", string.Empty);
			Assert.True(flee.activeSelf);
			Assert.False(finish5.activeSelf);
			GameEventManager.Publish("Platform3", string.Empty);
			Assert.True(finish5.activeSelf);
			EngineHost.Seconds(2.1f);
			Assert.False(flee.activeSelf);
		}

		[Fact]
		public void TheIntroRunsItsTimedCameraTargetsInOrder() {
			Fresh.Start();
			EngineHost.LoadScene(SpaceGame.Example.Scenes.INTRO);
			EngineHost.Frames(2);
			Transform cam = Camera.main.transform;
			tk2dCamera settings = Camera.main.GetComponent<tk2dCamera>();
			// The intro camera starts at (-99.8, 49.9) zoomed in below size 2. It moves about ten
			// units in the first second with the background music playing, and by about four
			// seconds it is at x = 0, above the origin and zoomed out past 1.
			Assert.Equal(new Vector3(-99.8f, 49.9f, 0), cam.position);
			Assert.True(settings.CameraSettings.orthographicSize < 2f);
			EngineHost.Seconds(1f);
			Assert.Equal(-89.8f, cam.position.x, 1);
			Assert.True(Fresh.Find("BGMusic").GetComponent<AudioSource>().isPlaying);
			EngineHost.Seconds(3.1f);
			Assert.Equal(0f, cam.position.x, 3);
			Assert.True(cam.position.y > 0f);
			Assert.True(settings.CameraSettings.orthographicSize > 1f);
		}

		[Fact]
		public void TheFinalFrontierZoomsPansAndSwitchesMusicAtTwentySeconds() {
			Fresh.Start();
			GameObject cam = Scenes.Obj("Main Camera", null, "MainCamera");
			cam.AddComponent<Camera>();
			FinalFrontier shot = cam.AddComponent<FinalFrontier>();
			shot.bgMusic1 = EngineHost.Clip("space", 60f);
			shot.bgMusic2 = EngineHost.Clip("frontier", 60f);
			cam.SetActive(true);
			// At ten seconds the camera is near x = -30, zoomed out past size 5, and the "space"
			// clip is playing. Just after twenty seconds it is at x = 1000 with "frontier", and a
			// further second leaves it there.
			EngineHost.Seconds(10f);
			Assert.True(cam.GetComponent<Camera>().orthographicSize > 5f);
			Assert.Equal(-30f, cam.transform.position.x, 0);
			AudioSource music = Fresh.Find("BGMusic").GetComponent<AudioSource>();
			Assert.Equal("space", music.clip.name);
			EngineHost.Seconds(10.1f);
			Assert.Equal(1000f, cam.transform.position.x);
			Assert.Equal("frontier", music.clip.name);
			EngineHost.Seconds(1f);
			Assert.Equal(1000f, cam.transform.position.x);
		}

		[Fact]
		public void TheTrailerMenuMovesItsSelectionAndLoadsLevelSelectOrQuits() {
			Fresh.Start();
			EngineHost.LoadScene(SpaceGame.Example.Scenes.INTRO);
			EngineHost.Frames(2);
			// One push down, then release, moves the highlight to the level select text, shown in
			// green (0.2, 1, 0.2). After about a second animeLines is present, and Fire1 loads
			// titleAndLevelSelect.
			EngineHost.Hold("Vertical", -1);
			EngineHost.Frame();
			EngineHost.Hold("Vertical", 0);
			Assert.Equal(new Color(0.2f, 1f, 0.2f), Fresh.Get<tk2dTextMesh>("levelSelectText").color);
			EngineHost.Seconds(1.1f);
			Assert.NotNull(Fresh.Find("animeLines"));
			Fresh.Press("Fire1");
			Assert.Equal("titleAndLevelSelect", Application.loadedLevelName);

			Fresh.Start();
			EngineHost.LoadScene(SpaceGame.Example.Scenes.INTRO);
			EngineHost.Frames(2);
			EngineHost.Hold("Vertical", -1);
			EngineHost.Frame();
			// Holding down for 0.35 s of real time steps the highlight once more, onto quit, so
			// Fire1 this time asks the engine to quit.
			Fresh.RealTime(0.35f);
			EngineHost.Hold("Vertical", 0);
			Assert.Equal(new Color(0.2f, 1f, 0.2f), Fresh.Get<tk2dTextMesh>("quitSelectText").color);
			Fresh.Press("Fire1");
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void NumberKeysSwitchTheTrailerAnimations() {
			Fresh.Start();
			GameObject go = Scenes.Obj("Trailer");
			TrailerAnimationController controller = go.AddComponent<TrailerAnimationController>();
			GameObject[] anims = new GameObject[7];
			for (int i = 0; i < 7; i++) {
				anims[i] = Thing("anim" + (i + 1), 0, 0);
				// Fills the public fields anim1 to anim7 by reflection, so these strings must
				// match the field names.
				typeof(TrailerAnimationController).GetField("anim" + (i + 1)).SetValue(controller, anims[i]);
			}
			go.SetActive(true);
			EngineHost.Frame();
			// A number key leaves only its matching animation active. Alpha3 shows the third and
			// hides the others, and Alpha7 then the seventh.
			Fresh.Press("Alpha3");
			for (int i = 0; i < 7; i++) Assert.Equal(i == 2, anims[i].activeSelf);
			Fresh.Press("Alpha7");
			for (int i = 0; i < 7; i++) Assert.Equal(i == 6, anims[i].activeSelf);
		}

		/// <summary>
		/// Builds an active container with a thrust button and a left button, plus a separate
		/// ToggleTouchControls that is given the container. The touchEnabled pref alone then
		/// decides whether the container is still shown after start-up.
		/// </summary>
		static GameObject TouchControls(out TouchControl thrust) {
			GameObject container = Scenes.Obj("TouchControls");
			GameObject button = Scenes.Obj("ThrustButton", container);
			thrust = button.AddComponent<TouchControl>();
			thrust.shipControl = SpaceGame.Menus.TouchControls.ShipControls.thrust;
			Scenes.Obj("LeftButton", container).AddComponent<TouchControl>().shipControl = SpaceGame.Menus.TouchControls.ShipControls.left;
			container.SetActive(true);
			GameObject toggle = Scenes.Obj("Toggle");
			toggle.AddComponent<ToggleTouchControls>().touchControlContainer = container;
			toggle.SetActive(true);
			return container;
		}

		[Fact]
		public void TouchControlsShowByThePrefFeedTheShipAndHideAtTheEnd() {
			Fresh.Recorded();
			PlayerPrefs.SetInt("touchEnabled", 1);
			GameObject container = TouchControls(out TouchControl thrust);
			EngineHost.Frames(2);
			Assert.True(container.activeSelf);
			Ship ship = Fresh.Get<Ship>("Player");
			// DoInput feeds the button's axis to InputBroker. Thrust sets Vertical to 1, so in
			// half a second the ship climbs and burns fuel. StopInput sets the axis back to 0, and
			// the left button sets Horizontal to -1.
			thrust.DoInput();
			Assert.Equal(1f, InputBroker.GetAxis("Vertical"));
			EngineHost.Seconds(0.5f);
			Assert.True(ship.rigidbody.velocity.y > 0f);
			Assert.True(ship.fuel < 100f);
			thrust.gameObject.SendMessage("StopInput");
			Assert.Equal(0f, InputBroker.GetAxis("Vertical"));
			container.transform.Find("LeftButton").GetComponent<TouchControl>().DoInput();
			Assert.Equal(-1f, InputBroker.GetAxis("Horizontal"));

			// Pause toggles the container off and on. After a ScoresReady event the container is
			// hidden and stays hidden even when Pause fires again.
			GameEventManager.Publish("Pause", string.Empty);
			Assert.False(container.activeSelf);
			GameEventManager.Publish("Pause", string.Empty);
			Assert.True(container.activeSelf);
			GameEventManager.Publish("ScoresReady:Passed", "0");
			Assert.False(container.activeSelf);
			GameEventManager.Publish("Pause", string.Empty);
			Assert.False(container.activeSelf);
		}

		[Fact]
		public void TouchControlsStayHiddenWhenThePrefIsOff() {
			Fresh.Recorded();
			PlayerPrefs.SetInt("touchEnabled", 0);
			GameObject container = TouchControls(out TouchControl thrust);
			EngineHost.Frames(2);
			Assert.False(container.activeSelf);
			// With the pref off, Pause does not bring the container up.
			GameEventManager.Publish("Pause", string.Empty);
			Assert.False(container.activeSelf);
		}

		[Fact]
		public void TheKongregateLoginStringIsRead() {
			Fresh.Start();
			GameObject go = Scenes.Obj("Kongregate");
			KongregateAPI api = go.AddComponent<KongregateAPI>();
			go.SetActive(true);
			// The login string is split on '|' into a user id, a user name and an auth token, and
			// the handler also marks the game as running on that site. The private fields are read
			// by reflection, so the field name strings must match. The id is parsed as an integer,
			// so a non-numeric id throws FormatException.
			go.SendMessage("OnKongregateAPILoaded", "42|pilot|token-7");
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			Assert.Equal(42, typeof(KongregateAPI).GetField("userId", flags).GetValue(api));
			Assert.Equal("pilot", typeof(KongregateAPI).GetField("username", flags).GetValue(api));
			Assert.Equal("token-7", typeof(KongregateAPI).GetField("gameAuthToken", flags).GetValue(api));
			Assert.Equal(true, typeof(KongregateAPI).GetField("isKongregate", flags).GetValue(api));
			Assert.Throws<System.FormatException>(() => api.OnKongregateAPILoaded("guest|pilot|token"));
		}
	}
}
