/*
 * Plays a level of the example host through the Fresh and EngineHost helpers and checks the ship's
 * thrust, damage, timer, scoring, saving and unlocking. Each test opens with Fresh.Play or
 * Fresh.Start. Input is held with EngineHost.Hold, and time is moved on with Seconds or Frames.
 * Results are read back from the scene, from GameData or from the Fresh.Events log. Unless a test
 * changes them, the numbers assume Normal difficulty, 100 fuel, 100 health, a 60-second target and
 * a landing-gear tolerance of 30.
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
	/// <summary>J9, J11, J12, J13, J15: a level of the example host played from start to results.</summary>
	public class LevelTests {
		/// <summary>
		/// Best record of the first level (order 10 of act 1) for the current account and
		/// difficulty, which the tests read after a run to see what was kept.
		/// </summary>
		static AccountScore FirstLevelScore() {
			return GameData.GetAccount().GetAccountScore(GameData.GetActByOrder(1).GetLevelByOrder(10), GameData.GetDifficulty());
		}

		/// <summary>
		/// Half a second of thrust costs 2.5 of the 100 fuel, a burn of 5 a second, and lifts the
		/// ship straight up with x unchanged.
		/// </summary>
		[Fact]
		public void ThrustBurnsFuelAlongTheFacingAndTheAxisTurns() {
			Ship ship = Fresh.Play();
			EngineHost.Hold("Vertical", 1);
			EngineHost.Seconds(0.5f);
			EngineHost.Hold("Vertical", 0);
			Assert.Equal(97.5f, ship.fuel, 1);
			Assert.True(ship.transform.position.y > 1f);
			Assert.Equal(0f, ship.transform.position.x, 3);

			Fresh.Place(ship, 0, 0);
			EngineHost.Hold("Horizontal", 1);
			EngineHost.Seconds(0.5f);
			EngineHost.Hold("Horizontal", 0);
			// Half a second on the turn axis leaves z at 310, which is 50 degrees clockwise from
			// 0, so the thrust that follows pushes toward positive x and shows the flame's
			// EffectTrigger.
			Assert.Equal(310f, ship.transform.eulerAngles.z, 0);
			EngineHost.Hold("Vertical", 1);
			EngineHost.Seconds(0.2f);
			Assert.True(ship.rigidbody.velocity.x > 0f);
			Assert.True(ship.transform.Find("Flame").Find("EffectTrigger").gameObject.activeSelf);
		}

		[Fact]
		public void RefuelPadFillsTheTankAndALauncherBoostsThrust() {
			Ship ship = Fresh.Play();
			// The tank is half full, so the pad at x = -15 has room to add more than 2 in a
			// second.
			ship.fuel = 50f;
			Fresh.Place(ship, -15, 0);
			EngineHost.Seconds(1f);
			Assert.True(ship.fuel > 52f);

			// A trigger tagged Launcher at x = 30; two frames inside it raise the forward
			// acceleration to 2250.
			GameObject launcher = Scenes.Obj("Launcher", null, "Launcher");
			launcher.transform.position = new Vector3(30, 0, 0);
			launcher.AddComponent<BoxCollider>().isTrigger = true;
			launcher.SetActive(true);
			Fresh.Place(ship, 30, 0);
			EngineHost.Frames(2);
			Assert.Equal(2250f, ship.currentForwardAcceleration);
		}

		[Fact]
		public void AHardLandingBreaksTheGearAndDamagesWithSmokeAndShake() {
			Ship ship = Fresh.Play();
			// With no drag, the hit comes at the full 50. Zeroing the velocity afterwards keeps
			// later frames from adding more.
			ship.rigidbody.drag = 0f;
			Fresh.Place(ship, 0, -15);
			ship.rigidbody.velocity = new Vector3(0, -50, 0);
			EngineHost.Frame();
			ship.rigidbody.velocity = Vector3.zero;
			// The gear takes the first 30 of the 50.
			Assert.Equal(80f, ship.health, 3);
			Assert.True(ship.transform.Find("LandingGear").Find("LGExplosion").gameObject.activeSelf);
			Assert.False(ship.transform.Find("LandingGear").GetComponent<BoxCollider>().enabled);
			Assert.True(ship.transform.Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
			ParticleSystem cameraSmoke = Fresh.Find("Main Camera").GetComponent<ParticleSystem>();
			// The camera's smoke rate follows the impact speed: 50 times 0.2 is 10.
			Assert.Equal(50f * 0.2f, cameraSmoke.emissionRate, 2);
			// The ship is put where the game camera was and a frame is stepped. The camera is then
			// not on the spot straight behind the ship at z = -10, which is the shake.
			Vector3 before = Fresh.Find("Game Camera").transform.position;
			Fresh.Place(ship, before.x, before.y);
			EngineHost.Frame();
			Assert.NotEqual(new Vector3(ship.transform.position.x, ship.transform.position.y, -10), Fresh.Find("Game Camera").transform.position);
		}

		/// <summary>
		/// At 25 the hit is under the gear's 30, so health stays 100 and the gear keeps its
		/// collider.
		/// </summary>
		[Fact]
		public void LandingGearTakesSoftLandingsAndTheHullTakesEveryHit() {
			Ship ship = Fresh.Play();
			ship.rigidbody.drag = 0f;
			Fresh.Place(ship, 0, -15);
			ship.rigidbody.velocity = new Vector3(0, -25, 0);
			EngineHost.Frame();
			ship.rigidbody.velocity = Vector3.zero;
			Assert.Equal(100f, ship.health);
			Assert.True(ship.transform.Find("LandingGear").GetComponent<BoxCollider>().enabled);

			// With the gear collider off, the hull takes the whole 25 and health falls to 75.
			ship.transform.Find("LandingGear").GetComponent<BoxCollider>().enabled = false;
			Fresh.Place(ship, 0, -15);
			ship.rigidbody.velocity = new Vector3(0, -25, 0);
			EngineHost.Frames(4);
			Assert.Equal(75f, ship.health, 3);
		}

		[Fact]
		public void TooMuchDamageDestroysTheShipAndTheLevelRestarts() {
			Ship ship = Fresh.Play();
			// 150 is more than the 100 left, yet health reads 0. The explosion shows, the hull
			// collider is turned off and one ShipDestroyed event is logged.
			ship.TakeDamage(150f);
			Assert.Equal(0f, ship.health);
			Assert.True(ship.transform.Find("Explosion").gameObject.activeSelf);
			Assert.False(ship.transform.Find("Hull").GetComponent<BoxCollider>().enabled);
			Assert.Contains("ShipDestroyed=1", Fresh.Events);
			// After 1.1 seconds the old ship is gone and a new Player stands in the reloaded
			// up-and-down scene.
			EngineHost.Seconds(1.1f);
			Assert.True(ship == null);
			Assert.NotNull(Fresh.Get<Ship>("Player"));
			Assert.Equal("up-and-down", Application.loadedLevelName);
		}

		[Fact]
		public void LevelRunScoresTheFinishSavesItAndUnlocksTheNextLevelAndModes() {
			Ship ship = Fresh.Play();
			// A one-time expense of -20 named Parking, keyed to ConeHit at 1, which the balance
			// sheet lists after the run.
			GameObject expense = Scenes.Obj("Expense");
			OneTimeExpense fine = expense.AddComponent<OneTimeExpense>();
			fine.expenseName = "Parking";
			fine.expenseValue = -20f;
			fine.conditionKey = "ConeHit";
			fine.conditionValue = 1f;
			expense.SetActive(true);
			// The story mode is announced as the level starts, before any time passes.
			Assert.Contains("MODE:story=story", Fresh.Events);
			EngineHost.Seconds(1f);
			Fresh.Finish(ship);

			Assert.Contains("ScoresReady:Passed=1", Fresh.Events);
			SceneManager manager = Fresh.Get<SceneManager>("Scene Setup");
			ScoreValues scores = manager.GetScores();
			float time = Fresh.Get<Timer>("Timer").GetTime();
			// The run's time sets both the score's time part, at 5 a second left, and the sheet's
			// Time Bonus, which counts each second left as 1.
			Assert.InRange(time, 2f, 3.5f);
			// Fuel 100 x 2, health 100 x 3, and the seconds left x 5.
			Assert.Equal(500f + (60f - time) * 5f, scores.totalScore, 2);
			Dictionary<string, float> sheet = manager.GetBalanceSheet();
			Assert.Equal(100f, sheet["Pay"]);
			Assert.Equal(-20f, sheet["Parking"]);
			Assert.Equal(60f - time, sheet["Time Bonus"], 2);
			AccountScore score = FirstLevelScore();
			Assert.Equal(scores.totalScore, score.maxScore);
			// Attempts start at -1; the run counts once.
			Assert.Equal(0f, score.attempts);
			// Finishing opens time mode on this level, unlocks level 20 on Normal and clears the
			// new-account flag.
			Assert.Equal(LevelStates.available, score.timeState);
			Assert.False(GameData.GetAccount().newAccount);
			Assert.Equal(LevelStates.available, GameData.GetAccount().IsLevelAvailable(GameData.GetActByOrder(1).GetLevelByOrder(20), DifficultySetting.medium));
			Assert.Contains("New modes unlocked", manager.GetNotices());

			// A new run that loads the save sees the same best score, so the finish was written
			// out.
			Fresh.NextRun();
			GameData.Load();
			Assert.Equal(scores.totalScore, FirstLevelScore().maxScore);
		}

		[Fact]
		public void DifficultyScalesShipScoreAndTimer() {
			// Hard is set before the level loads, and two frames let the scene set up. Fuel,
			// health and gear tolerance scale by 0.75 (100 to 75, 30 to 22.5). The score weight
			// scales by the inverse, about 1.333, and the target time becomes 54.
			Fresh.Start();
			GameData.SetDifficulty(DifficultySetting.hard);
			Fresh.Level(LevelModes.story);
			EngineHost.Frames(2);
			Ship ship = Fresh.Get<Ship>("Player");
			Assert.Equal(75f, ship.fuelMax);
			Assert.Equal(75f, ship.fuel);
			Assert.Equal(75f, ship.healthMax);
			Assert.Equal(22.5f, ship.landingGearTollerance);
			Assert.Equal(1f / 0.75f, Fresh.Get<Score>("Score").difficultyWeight, 3);
			Assert.Equal(54f, Fresh.Get<Timer>("Timer").targetTime, 3);
		}

		[Fact]
		public void TimerCountsDownOnItsLabelAndPublishesItsTimes() {
			// After 2.5 seconds one Timer2= event is out, the label shows 57 for the 57.5 seconds
			// left, and GetTime reads 2.5.
			Fresh.Play();
			EngineHost.Seconds(2.5f);
			Assert.Single(Fresh.Events.FindAll(e => e == "Timer2="));
			Assert.Equal("57", Fresh.Text("TimerLabel"));
			Assert.Equal(2.5f, Fresh.Get<Timer>("Timer").GetTime(), 1);
		}

		[Fact]
		public void TimeOutDestroysTheShipCountsTheAttemptAndRestartsTheLevel() {
			Ship ship = Fresh.Play();
			// The timer is 0.05 seconds short of the 60-second limit, so five frames run out the
			// clock. The attempt counts (from -1 to 0), but maxScore stays -1 and the label is
			// removed. After the reload the timer starts again near zero.
			Fresh.Get<Timer>("Timer").timeElapsed = 59.95f;
			EngineHost.Frames(5);
			Assert.Contains("ShipDestroyed=1", Fresh.Events);
			Assert.Equal(0f, FirstLevelScore().attempts);
			Assert.Equal(-1f, FirstLevelScore().maxScore);
			Assert.Null(Fresh.Find("TimerLabel"));
			EngineHost.Seconds(1.1f);
			Assert.True(ship == null);
			Assert.True(Fresh.Get<Timer>("Timer").GetTime() < 0.5f);
		}

		[Fact]
		public void ScoresWeighModesAndGradesFallInBands() {
			// Fuel mode with a fuel weight of 10: fuel 20 gives 200, and health 50 at 3 gives 150.
			// 70 seconds with the limit off give no time bonus, 350 in all. That run fails, keeps
			// 0.2 of the tank as best fuel and leaves level 40 locked. The score menu then reads
			// FAIL, 150 short of bronze at 500.
			Ship ship = Fresh.Play(LevelModes.fuel);
			Score score = Fresh.Get<Score>("Score");
			score.weights[(int)LevelModes.fuel].fuelWeight = 10f;
			ship.fuel = 20f;
			ship.health = 50f;
			Fresh.Get<Timer>("Timer").timeElapsed = 70f;
			Fresh.Get<Timer>("Timer").timeLimited = false;
			Fresh.Finish(ship);
			Assert.Contains("ScoresReady:Failed=0", Fresh.Events);
			Assert.Equal(350f, Fresh.Get<SceneManager>("Scene Setup").GetScores().totalScore);
			Assert.Equal(0.2f, FirstLevelScore().bestFuel);
			Assert.Equal(LevelStates.locked, GameData.GetAccount().IsLevelAvailable(GameData.GetActByOrder(1).GetLevelByOrder(40), DifficultySetting.medium));
			EngineHost.Frame();
			Fresh.Press("Fire1");
			EngineHost.Seconds(1.5f);
			Assert.Equal("FAIL", Fresh.Text("passFail"));
			Assert.Equal("150 more for bronze", Fresh.Text("flavorText"));

			// Each total is built exactly by ScoreMenuGrade. Under 700 passes with 60 to go for
			// silver, under 900 adds a smile and 100 to go for gold, and 950 gets AWESOME.
			foreach (float total in new[] { 640f, 800f, 950f }) {
				ScoreMenuGrade(total, out string stamp, out string flavor);
				Assert.Equal(total < 700 ? "PASS" : total < 900 ? "PASS :)" : "PASS :)\nAWESOME!", stamp);
				Assert.Equal(total < 700 ? "60 more for silver" : total < 900 ? "100 more for gold" : "You're a shooting star!", flavor);
			}
		}

		/// <summary>The score menu's grade for a total, through a fresh level whose weights give exactly that.</summary>
		void ScoreMenuGrade(float total, out string stamp, out string flavor) {
			// Fuel weight 0, full health of 100 weighted total/100, and 60 seconds spent with a
			// time bonus of 0 make the score exactly total; for 640 the health weight is 6.4.
			Ship ship = Fresh.Play();
			Fresh.Get<Timer>("Timer").timeLimited = false;
			Fresh.Get<Timer>("Timer").timeElapsed = 60f;
			Score score = Fresh.Get<Score>("Score");
			score.weights[0].fuelWeight = 0f;
			score.weights[0].healthWeight = total / 100f;
			Fresh.Finish(ship);
			// Two presses with a frame between bring the score menu to its grade, which is read
			// after 1.5 seconds.
			Fresh.Press("Fire1");
			EngineHost.Frame();
			Fresh.Press("Fire1");
			EngineHost.Seconds(1.5f);
			stamp = Fresh.Text("passFail");
			flavor = Fresh.Text("flavorText");
		}

		[Fact]
		public void TheTimeBonusCountsSecondsLeftAndIsNotNegative() {
			// A bare Timer: 15 seconds left at 2 each is 30. Ten seconds over gives 0, or -20 once
			// negative bonuses are allowed.
			Fresh.Start();
			GameObject go = Scenes.Obj("Timer");
			Timer timer = go.AddComponent<Timer>();
			timer.targetTime = 60f;
			timer.bonusPerSecond = 2f;
			timer.timeElapsed = 45f;
			Assert.Equal(30f, timer.GetTimeBonus().Value);
			timer.timeElapsed = 70f;
			Assert.Equal(0f, timer.GetTimeBonus().Value);
			timer.hasNegativeBonus = true;
			Assert.Equal(-20f, timer.GetTimeBonus().Value);
		}

		[Fact]
		public void UnlockingALevelOpensItOnThatDifficultyAndTheEasierOnes() {
			Fresh.Start();
			GameData.Load();
			Account account = GameData.GetAccount();
			Level fourth = GameData.GetActByOrder(1).GetLevelByOrder(40);
			// Unlocking level 40 on Normal opens it on Easy and Normal but not on Hard.
			GameData.UnlockLevel(account, fourth, DifficultySetting.medium);
			Assert.Equal(LevelStates.available, account.IsLevelAvailable(fourth, DifficultySetting.easy));
			Assert.Equal(LevelStates.available, account.IsLevelAvailable(fourth, DifficultySetting.medium));
			Assert.Equal(LevelStates.locked, account.IsLevelAvailable(fourth, DifficultySetting.hard));
		}

		[Fact]
		public void TheNextLevelKeepsTheModeOnlyWhereThatModeIsUnlocked() {
			Fresh.Start();
			GameData.Load();
			// Time mode is not unlocked on Turning, so moving on from Up and Down drops back to
			// story.
			GameData.SetMode("Driver's Ed", "Up and Down", LevelModes.time);
			GameData.LoadNextLevel();
			Assert.Equal(LevelModes.story, GameData.GetMode());
			Assert.Equal("Turning", GameData.GetLevel().Value.name);

			// Once every mode is open on level 30, fuel mode carries over, and the next frame
			// loads the rotation scene. No level follows Thanks!, so LoadNextLevel returns false.
			GameData.GetAccount().GetAccountScore(GameData.GetActByOrder(1).GetLevelByOrder(30), DifficultySetting.medium).UnlockAllModes();
			GameData.SetMode("Driver's Ed", "Turning", LevelModes.fuel);
			Assert.True(GameData.LoadNextLevel(true));
			Assert.Equal(LevelModes.fuel, GameData.GetMode());
			EngineHost.Frame();
			Assert.Equal("rotation", Application.loadedLevelName);

			GameData.SetMode("Driver's Ed", "Thanks!", LevelModes.story);
			Assert.False(GameData.LoadNextLevel(true));
		}
	}
}
