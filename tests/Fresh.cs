using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpaceGame.Tests {
	/// <summary>
	/// A fresh start for each test: an empty preferences file, no objects, and the game's static
	/// state (game data, music and sound players, event bus, menu state) dropped.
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
			Null(typeof(SpaceGame.GameSetup.GameData), "_instance");
			Null(typeof(SpaceGame.SceneSetup.BGMusic), "_instance");
			Null(typeof(SpaceGame.SceneSetup.TwoDSoundPlayer), "_instance");
			Null(typeof(SpaceGame.Events.GameEventManager), "_instance");
			Null(typeof(SpaceGame.Menus.TitleMenu), "actMenu");
			typeof(SpaceGame.Menus.TitleMenu).GetField("startScreenState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			SpaceGame.Menus.LevelMenu.ClearLoadedLevels();
		}

		static void Null(Type type, string field) {
			type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
	}
}
