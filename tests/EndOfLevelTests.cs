/*
 * Tests drive whole levels through the Fresh and EngineHost helpers: they press or hold inputs,
 * step frames, advance game time or wall-clock time, then check which menu objects exist, what
 * their texts say and which level is loaded. The menus ignore input for a short wall-clock
 * debounce, so most tests wait 0.3 s of real time before the next stick move or confirm. A few
 * tests build a menu by hand from Scenes rows and activate it only after all parts are set, so its
 * startup finds every child.
 */
using System.Collections.Generic;
using SpaceGame.Example;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.Menus;
using SpaceGame.SceneSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J12, J13, J15: the end-of-level menus, the pause menus, stats and achievements.</summary>
	public class EndOfLevelTests {
		/// <summary>Moves the navigation menu's cursor one row, as a held stick does, and waits out its wall-clock debounce.</summary>
		static void Stick(string axis, float value) {
			EngineHost.Hold(axis, value);
			EngineHost.Frame();
			EngineHost.Hold(axis, 0);
			Fresh.RealTime(0.3f);
		}

		/// <summary>A passed first level, stepped through notices, money and score to the navigation menu; paused once on the way if asked.</summary>
		Ship ToNavigation(bool pausedFirst = false) {
			// Two Escape presses open and then close the pause menu, so that menu has been built
			// once, while modes were still locked, before the level ends.
			Ship ship = Fresh.Play();
			if (pausedFirst) {
				Fresh.Press("Escape");
				Fresh.Press("Escape");
			}
			Fresh.Finish(ship);
			// The first Fire1 closes the notices and the second closes the money menu. The score
			// menu's stamp shows only after 1.5 s of game time, and then a third Fire1 leaves the
			// score menu.
			Fresh.Press("Fire1");
			Fresh.Press("Fire1");
			EngineHost.Seconds(1.5f);
			Fresh.Press("Fire1");
			// This lets the navigation menu's debounce expire so that the caller's first stick
			// move or confirm is accepted.
			Fresh.RealTime(0.3f);
			return ship;
		}

		[Fact]
		public void NoticesThenMoneyThenScoreThenNavigationToTheNextLevel() {
			Ship ship = Fresh.Play();
			Fresh.Finish(ship);
			Assert.Equal("* New modes unlocked\n", Fresh.Text("notices"));
			Fresh.Press("Fire1");
			Assert.Null(Fresh.Find("noticesMenu"));
			float credited = 0f;
			// The balance sheet's values summed must match the account's debt to three decimals,
			// and the money text must end with that sum written to two decimals.
			foreach (float value in Fresh.Get<SceneManager>("Scene Setup").GetBalanceSheet().Values) credited += value;
			Assert.Equal(credited, GameData.GetAccount().GetDebt(), 3);
			Assert.EndsWith(credited.ToString("F2"), Fresh.Text("moneyValues"));
			Fresh.Press("Fire1");
			Assert.Null(Fresh.Find("levelMoneyMenu"));
			Assert.Null(Fresh.Find("passFail"));
			EngineHost.Seconds(1.5f);
			Assert.Equal("PASS :)", Fresh.Text("passFail"));
			Fresh.Press("Fire1");
			Assert.Null(Fresh.Find("scoreMenu"));
			Assert.Equal("Next Level", Fresh.Text("returnSelectText"));
			Fresh.RealTime(0.3f);
			Fresh.Press("Fire1");
			Assert.Equal("rotate-or-explode", Application.loadedLevelName);
		}

		[Fact]
		public void NavigationRestartsTheLevel() {
			Ship ship = ToNavigation();
			// Rows from the top are Next Level, restart, the mode row and main menu; the cursor
			// starts on the first, so one move down selects restart.
			Stick("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.Equal("up-and-down", Application.loadedLevelName);
			// The reload is expected to have destroyed the old ship, so it compares equal to null.
			Assert.True(ship == null);
		}

		[Fact]
		public void NavigationPlaysAnotherModeOnceAllAreUnlocked() {
			// The pause menu first opened while the modes were locked; the pass shows the mode row again.
			ToNavigation(true);
			Assert.NotNull(Fresh.Find("modeSelect"));
			// Two moves down reach the mode row. Moving right there switches the mode to Time and
			// relabels the restart row, and one move up then confirms that row.
			Stick("Vertical", -1);
			Stick("Vertical", -1);
			Stick("Horizontal", 1);
			Assert.Equal("< Time >", Fresh.Text("modeSelectText"));
			Assert.Equal("Play Time Mode", Fresh.Text("restartSelectText"));
			Stick("Vertical", 1);
			Fresh.Press("Fire1");
			Assert.Equal(LevelModes.time, GameData.GetMode());
			Assert.Equal("up-and-down", Application.loadedLevelName);
		}

		[Fact]
		public void NavigationGoesToTheMainMenu() {
			ToNavigation();
			Stick("Vertical", -1);
			Stick("Vertical", -1);
			Stick("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.Equal("titleAndLevelSelect", Application.loadedLevelName);
		}

		[Fact]
		public void AFailedLevelOffersNoNextLevel() {
			Ship ship = Fresh.Play();
			// Zero health and fuel make the level fail, which is reported as Failed=0 in the
			// ScoresReady event.
			ship.health = 0f;
			ship.fuel = 0f;
			Fresh.Finish(ship);
			Assert.Contains("ScoresReady:Failed=0", Fresh.Events);
			Assert.NotNull(Fresh.Find("levelMoneyMenu"));
			Fresh.Press("Fire1");
			EngineHost.Seconds(1.5f);
			Assert.Equal("FAIL", Fresh.Text("passFail"));
			Fresh.Press("Fire1");
			// A failed level has neither the next-level row nor the mode row, so the cursor starts
			// on Restart and one move down reaches the main menu.
			Assert.Null(Fresh.Find("returnSelect"));
			Assert.Null(Fresh.Find("modeSelect"));
			Assert.Equal("Restart", Fresh.Text("restartSelectText"));
			Fresh.RealTime(0.3f);
			Stick("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.Equal("titleAndLevelSelect", Application.loadedLevelName);
		}

		[Fact]
		public void EndLevelMenuGradesTheScoresAndGoesOn() {
			Ship ship = Fresh.Play();
			Fresh.Finish(ship);
			// The end-level menu is built by hand here: three rows with nextSelect hidden, score
			// texts, a selector, and a stamp that starts inactive. SetPassFail is called before
			// the menu object is activated.
			GameObject end = Scenes.Obj("endLevelMenu");
			foreach (string row in new[] { "restartSelect", "levelSelect", "nextSelect" }) {
				Scenes.Row(row, end, string.Empty, 0);
			}
			end.transform.FindChild("nextSelect").gameObject.SetActive(false);
			Scenes.Obj("ScoreCategories", end).AddComponent<tk2dTextMesh>();
			Scenes.Obj("ScoreValues", end).AddComponent<tk2dTextMesh>();
			Scenes.Obj("selector", end).AddComponent<tk2dSprite>();
			GameObject stamp = Scenes.Obj("stamp", end);
			stamp.AddComponent<tk2dTextMesh>();
			stamp.SetActive(false);
			EndLevelMenu menu = end.AddComponent<EndLevelMenu>();
			menu.passFailDisplay = stamp;
			menu.SetPassFail(true);
			end.SetActive(true);
			// An empty line sits between the three categories and Total.
			Assert.Equal("Time\nDamage\nFuel\n\nTotal\n", Fresh.Text("ScoreCategories"));
			Assert.Equal("PASS :)", stamp.GetComponent<tk2dTextMesh>().text);
			EngineHost.Seconds(1.5f);
			// The stamp that was hidden is shown once 1.5 s of game time has passed.
			Assert.True(stamp.activeSelf);
			Fresh.Press("Fire1");
			EngineHost.Frame();
			Assert.Equal("rotate-or-explode", Application.loadedLevelName);
		}

		[Fact]
		public void EscapePausesAndResumesTheLevel() {
			Ship ship = Fresh.Play();
			Timer timer = Fresh.Get<Timer>("Timer");
			AudioSource music = Fresh.Find("BGMusic").GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			Fresh.Press("Escape");
			// A time scale of zero freezes the level timer, so a further second of engine time
			// leaves its reading unchanged until Escape resumes.
			Assert.Equal(0f, Time.timeScale);
			Assert.False(timer.IsOn());
			Assert.False(music.isPlaying);
			Assert.Equal("Return", Fresh.Text("returnSelectText"));
			float paused = timer.GetTime();
			EngineHost.Seconds(1f);
			Assert.Equal(paused, timer.GetTime());
			Fresh.Press("Escape");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(timer.IsOn());
			Assert.True(music.isPlaying);
			Assert.Null(Fresh.Find("levelInteruptMenu"));
		}

		[Fact]
		public void ThePauseMenuKeysReachTheMainMenu() {
			Fresh.Play();
			Fresh.Press("Escape");
			Fresh.RealTime(0.3f);
			Stick("Vertical", -1);
			Stick("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.Equal("titleAndLevelSelect", Application.loadedLevelName);
		}

		[Fact]
		public void AFireHeldAsThePauseMenuReopensSelectsNothing() {
			Fresh.Play();
			Fresh.Press("Escape");
			Fresh.Press("Escape");
			Fresh.RealTime(0.5f);
			Fresh.Press("Escape");
			Fresh.Press("Fire1");
			Fresh.Press("Fire1");
			Assert.Equal(0f, Time.timeScale);
			Assert.NotNull(Fresh.Find("levelInteruptMenu"));
		}

		/// <summary>Escape pauses the music and Escape again resumes it.</summary>
		static void MusicPausesAndResumes() {
			AudioSource music = Fresh.Find("BGMusic").GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			Fresh.Press("Escape");
			Assert.False(music.isPlaying);
			Fresh.Press("Escape");
			Assert.True(music.isPlaying);
		}

		[Fact]
		public void EscapePausesTheMusicInALevelAfterTheIntroAndAfterRestart() {
			// From the start screen, one confirm, a move down, a confirm and three more confirms,
			// each after the debounce, lead to the first level; the level is checked after two
			// frames.
			Fresh.Start();
			Fresh.BaseMenu();
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			for (int i = 0; i < 3; i++) {
				Fresh.RealTime(0.3f);
				Fresh.Press("Fire1");
			}
			EngineHost.Frames(2);
			Assert.Equal("up-and-down", Application.loadedLevelName);
			MusicPausesAndResumes();
			// The pause menu is confirmed on its starting row, and after two frames the pause and
			// resume of the music must still work.
			Fresh.Press("Escape");
			Fresh.RealTime(0.3f);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			MusicPausesAndResumes();
		}

		[Fact]
		public void ReturnInThePauseMenuResumes() {
			Fresh.Play();
			Fresh.Press("Escape");
			Fresh.RealTime(0.3f);
			// Moving up selects the Return row, and confirming it brings the time scale back to 1
			// and closes the pause menu.
			Stick("Vertical", 1);
			Fresh.Press("Fire1");
			EngineHost.Frame();
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(Fresh.Find("levelInteruptMenu"));
		}

		/// <summary>
		/// Builds an in-level menu with restart, level-select and quit rows, activates it and runs
		/// one frame so that the menu has started before any input arrives.
		/// </summary>
		static void InLevelMenuIn() {
			GameObject menu = Scenes.Obj("inLevelMenu");
			foreach (string row in new[] { "restartSelect", "levelSelect", "quitSelect" }) {
				Scenes.Row(row, menu, string.Empty, 0);
			}
			Scenes.Obj("selector", menu).AddComponent<tk2dSprite>();
			menu.AddComponent<InLevelMenu>();
			menu.SetActive(true);
			EngineHost.Frame();
		}

		[Fact]
		public void InLevelMenuRestartsGoesToLevelSelectAndQuits() {
			Ship ship = Fresh.Play();
			InLevelMenuIn();
			Fresh.Press("Fire1");
			Assert.True(ship == null);
			Assert.Equal("up-and-down", Application.loadedLevelName);

			Fresh.Play();
			InLevelMenuIn();
			// A stick held for a single frame moves the cursor one row, to level select.
			EngineHost.Hold("Vertical", -1);
			EngineHost.Frame();
			EngineHost.Hold("Vertical", 0);
			Fresh.Press("Fire1");
			Assert.Equal("titleAndLevelSelect", Application.loadedLevelName);

			Fresh.Play();
			InLevelMenuIn();
			EngineHost.Hold("Vertical", -1);
			EngineHost.Frame();
			// Keeping the stick held past the 0.3 s debounce moves the cursor a second row, to
			// quit.
			Fresh.RealTime(0.3f);
			EngineHost.Hold("Vertical", 0);
			Fresh.Press("Fire1");
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void StatsAddUpAndAFinishedLevelEarnsEachAchievementOnce() {
			Ship ship = Fresh.Play();
			// Placing the ship here is expected to add exactly 1 to the ConeHit stat within two
			// frames.
			Fresh.Place(ship, 15, -2.2f);
			EngineHost.Frames(2);
			Dictionary<string, float> stats = GameData.GetAccount().GetStats();
			Assert.Equal(1f, stats["ConeHit"]);
			// A plain value is added to the stat (1 + 2 = 3), while the OVERWRITE: prefix replaces
			// it (5).
			GameEventManager.Publish("STAT:ConeHit", "2");
			Assert.Equal(3f, stats["ConeHit"]);
			GameEventManager.Publish("STAT:ConeHit", "OVERWRITE:5");
			Assert.Equal(5f, stats["ConeHit"]);
			Fresh.Finish(ship);
			SceneManager manager = Fresh.Get<SceneManager>("Scene Setup");
			Assert.Contains("Achievement: Trail Blazer", manager.GetNotices());
			Assert.Contains("ConeHit", manager.GetNotices());
			Assert.Equal(Achievement.ACHIEVEMENTACHIEVED, stats["Trail Blazer"]);
			// Nothing is left to award after the level end has granted the achievement, so it is
			// earned only once.
			Assert.Empty(AchievementManager.Reconcile(GameData.GetAccount()));
		}

		[Fact]
		public void AStatPadCanOverwriteAndCountsPlayerCollisions() {
			Ship ship = Fresh.Play();
			// The pad stays inactive until its collider and AddStat settings are in place; with
			// overwrite set, its 4 must replace the 10 already in the stat when the ship touches
			// it.
			GameObject pad = Scenes.Obj("Bumper");
			pad.transform.position = new Vector3(30, 0, 0);
			pad.AddComponent<BoxCollider>();
			AddStat stat = pad.AddComponent<AddStat>();
			stat.statName = "Bumps";
			stat.statValue = 4f;
			stat.onCollision = true;
			stat.overwrite = true;
			pad.SetActive(true);
			GameData.GetAccount().AddStat("Bumps", 10f);
			Fresh.Place(ship, 30, 0);
			EngineHost.Frame();
			Assert.Equal(4f, GameData.GetAccount().GetStats()["Bumps"]);
		}
	}
}
