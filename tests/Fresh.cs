using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SpaceGame.Events;
using SpaceGame.Example;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpaceGame.Tests {
	/// <summary>
	/// A fresh start for each test: an empty preferences file, no objects, and the game's static
	/// state (game data, music and sound players, event bus, menu state) dropped; and the few
	/// steps a player takes, driven through the host's side of the engine.
	/// </summary>
	public static class Fresh {
		public static string Start() {
			string prefs = Path.Combine(Path.GetTempPath(), "spacegame-test-" + Guid.NewGuid().ToString("N") + ".prefs");
			Environment.SetEnvironmentVariable("SPACEGAME_PREFS", prefs);
			NextRun();
			return prefs;
		}

		/// <summary>As if the program were started again: what was saved stays in the file.</summary>
		public static void NextRun() {
			EngineHost.Reset();
			Null(typeof(GameData), "_instance");
			Null(typeof(SpaceGame.SceneSetup.BGMusic), "_instance");
			Null(typeof(SpaceGame.SceneSetup.TwoDSoundPlayer), "_instance");
			Null(typeof(SpaceGame.Events.GameEventManager), "_instance");
			Null(typeof(SpaceGame.Menus.TitleMenu), "actMenu");
			typeof(SpaceGame.Menus.TitleMenu).GetField("startScreenState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			SpaceGame.Menus.LevelMenu.ClearLoadedLevels();
			InputBroker.MuteAxis("Horizontal");
			InputBroker.MuteAxis("Vertical");
			InputBroker.SetEscape(false);
			Scenes.Register();
		}

		static void Null(Type type, string field) {
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>The title scene, one frame in.</summary>
		public static void Title() {
			EngineHost.LoadScene(Scenes.TITLE);
			EngineHost.Frame();
		}

		/// <summary>The title scene and any key pressed: the game data loaded and the base menu open.</summary>
		public static void BaseMenu() {
			Title();
			Press("Space");
			EngineHost.Frames(2);
		}

		/// <summary>Game data loaded as the title screen loads it, and the selected level's scene built.</summary>
		public static void Level(LevelModes mode, string levelName = "Up and Down") {
			GameData.Load();
			GameData.UpdateGameData();
			GameData.SetMode("Driver's Ed", levelName, mode);
			EngineHost.LoadScene(GameData.GetLevel().Value.applicationLevelName);
		}

		/// <summary>The events published since the level was built.</summary>
		public static readonly List<string> Events = new List<string>();

		/// <summary>A fresh start in the first level, built and woken but not started, its events recorded.</summary>
		public static void Recorded(LevelModes mode = LevelModes.story) {
			Start();
			Level(mode);
			Events.Clear();
			GameEventManager.Subscribe((name, value) => Events.Add(name + "=" + value));
		}

		/// <summary>The first level two frames in, and its ship.</summary>
		public static Ship Play(LevelModes mode = LevelModes.story) {
			Recorded(mode);
			EngineHost.Frames(2);
			return Get<Ship>("Player");
		}

		/// <summary>Puts an object somewhere, at rest.</summary>
		public static void Place(Component c, float x, float y) {
			c.transform.position = new Vector3(x, y, 0);
			if (c.rigidbody != null) c.rigidbody.velocity = Vector3.zero;
		}

		/// <summary>Holds the ship on the example level's finish pad until the level ends.</summary>
		public static void Finish(Ship ship) {
			Place(ship, 0, 16);
			EngineHost.Seconds(2.2f);
		}

		public static void Press(string key) {
			EngineHost.Press(key);
			EngineHost.Frame();
		}

		/// <summary>Holds an axis for two frames (the menus move once the stick stops moving), then lets the debounce run out.</summary>
		public static void Tap(string axis, float value) {
			EngineHost.Hold(axis, value);
			EngineHost.Frames(2);
			EngineHost.Hold(axis, 0);
			EngineHost.Seconds(0.5f);
		}

		/// <summary>Runs frames for that much wall-clock time, for menus that time their debounce by it.</summary>
		public static void RealTime(float seconds) {
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end) {
				EngineHost.Frame();
				Thread.Sleep(5);
			}
		}

		public static GameObject Find(string name) { return GameObject.Find(name); }

		public static string Text(string name) { return GameObject.Find(name).GetComponent<tk2dTextMesh>().text; }

		public static T Get<T>(string name) where T : class { return GameObject.Find(name).GetComponent<T>(); }

		/// <summary>A free body at rest on the Main layer, built inactive.</summary>
		public static GameObject Body(string name, float x, float y, float mass = 1f) {
			GameObject go = Scenes.Obj(name);
			go.transform.position = new Vector3(x, y, 0);
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.mass = mass;
			rb.useGravity = false;
			go.AddComponent<SphereCollider>();
			go.layer = LayerMask.NameToLayer("Main");
			return go;
		}
	}
}
