/*
 * Builds a modular ship in place of the example level's classic Player and checks how ShipControls
 * drives and keeps track of its parts. Build puts the parts on one Player-tagged object, fills the
 * shared fields and lets two frames pass; every test calls it first and then works through those
 * fields. The parts add up to a rigidbody mass of 25 (ship 10, engines 2 each, tanks 3 each, hull
 * 5) and to 11 fuel (1 plus 10). The tests follow those totals as parts burn, refuel or leave.
 * Contact damage counts only above a soak of 30.
 */
using System.Collections.Generic;
using SpaceGame.Example;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J10: a ShipControls ship built of engines, fuel tanks and hulls, in the example's level scene.</summary>
	public class ModularShipTests {
		ShipControls ship;
		Engine main, left;
		FuelTank first, second;
		Hull hull;

		/// <summary>
		/// A part is a child at height y with its own 2 by 1 by 1 box collider, and that collider
		/// is what a contact reaches when it hits the part.
		/// </summary>
		static GameObject Part(string name, GameObject parent, float y) {
			GameObject part = Scenes.Obj(name, parent);
			part.transform.localPosition = new Vector3(0, y, 0);
			BoxCollider box = part.AddComponent<BoxCollider>();
			box.size = new Vector3(2, 1, 1);
			return part;
		}

		/// <summary>
		/// The flame's children are the ones the tests look up, InnerCore showing a burn. Each
		/// engine burns 10 fuel a second at full input.
		/// </summary>
		static Engine EnginePart(string name, GameObject parent, float y) {
			GameObject go = Part(name, parent, y);
			GameObject flame = Scenes.Obj("Flame", go);
			flame.AddComponent<AudioSource>().clip = EngineHost.Clip("thrust", 1f);
			Scenes.Obj("InnerCore", flame).AddComponent<ParticleSystem>();
			Scenes.Obj("DustTrigger", flame).AddComponent<ParticleSystem>();
			Scenes.Obj("EffectTrigger", flame);
			Engine engine = go.AddComponent<Engine>();
			engine.forwardAcceleration = 1000f;
			engine.fuelRate = 10f;
			engine.mass = 2f;
			engine.health.healthMax = engine.health.health = 20f;
			return engine;
		}

		/// <summary>
		/// Tanks hold at most 10, and fuel is the starting amount.
		/// </summary>
		static FuelTank Tank(string name, GameObject parent, float y, float fuel) {
			FuelTank tank = Part(name, parent, y).AddComponent<FuelTank>();
			tank.fuel = fuel;
			tank.fuelMax = 10f;
			tank.mass = 3f;
			tank.health.healthMax = tank.health.health = 20f;
			return tank;
		}

		/// <summary>The example's level with its classic ship put away and a modular ship in its place.</summary>
		void Build() {
			Fresh.Recorded();
			// The classic ship loses its Player tag and is deactivated, so the modular ship is the
			// only Player.
			GameObject classic = Fresh.Find("Player");
			classic.tag = "Untagged";
			classic.SetActive(false);

			GameObject go = Scenes.Obj("Modular", null, "Player");
			go.AddComponent<Rigidbody>();
			main = EnginePart("MainEngine", go, -2);
			left = EnginePart("LeftEngine", go, -3);
			first = Tank("FirstTank", go, 1, 1f);
			second = Tank("SecondTank", go, 2, 10f);
			hull = Part("Hull", go, 0).AddComponent<Hull>();
			hull.mass = 5f;
			hull.health.healthMax = hull.health.health = 50f;
			GameObject gear = Part("LandingGear", go, -4);
			gear.tag = "LandingGear";
			GameObject boom = Scenes.Obj("Boom", go);
			boom.SetActive(false);
			ship = go.AddComponent<ShipControls>();
			ship.mass = 10f;
			ship.health.healthMax = ship.health.health = 100f;
			// The destroy effect is the inactive Boom object, which a destroy turns on.
			ship.effects.onDestroyExplosion = boom;
			ship.engines = new List<EngineMapping> {
				new EngineMapping { engine = main, inputType = EngineInputTypes.thrust },
				new EngineMapping { engine = left, inputType = EngineInputTypes.left },
			};
			ship.fuelTanks = new List<FuelTank> { first, second };
			ship.hulls = new List<Hull> { hull };
			ship.shipMovement.enableInput = true;
			go.SetActive(true);
			EngineHost.Frames(2);
		}

		[Fact]
		public void EnginesFireByInputDrainTanksInOrderAndTheEndIsScored() {
			Build();
			Assert.Equal(25f, ship.rigidbody.mass);
			Assert.Equal(11f, ship.GetTotalFuel());
			// Five frames at 0.4 a frame burn 2: the first 1 empties the first tank, and the rest
			// comes from the second.
			EngineHost.Hold("Vertical", 1);
			EngineHost.Frames(5);
			EngineHost.Hold("Vertical", 0);
			// Two engines at 10 a second burn 0.4 a frame: the first tank empties, then the second pays.
			Assert.Equal(0f, first.fuel);
			Assert.Equal(9f, second.fuel, 3);
			Assert.True(ship.rigidbody.velocity.y > 0f);

			// The ship is placed at rest above a pad at x = -15 that gives 50 a second.
			ship.transform.position = new Vector3(-15, 4, 0);
			ship.rigidbody.velocity = Vector3.zero;
			GameObject pad = Scenes.Obj("Pad");
			pad.transform.position = new Vector3(-15, 0, 0);
			pad.AddComponent<Refuel>().fuelPerSecond = 50f;
			pad.GetComponent<BoxCollider>().isTrigger = true;
			pad.SetActive(true);
			EngineHost.Frames(3);
			// The pad's stays fill the first tank before the second.
			Assert.Equal(2f, first.fuel, 3);
			Assert.Equal(9f, second.fuel, 3);

			ship.ExternalSceneFinish();
			EngineHost.Frame();
			Assert.Contains("ShipFinished=", Fresh.Events);
			Assert.Contains("ScoresReady:Passed=1", Fresh.Events);
			// The score is fuel 11 (2 plus 9) at 2, plus health 100 at 3, plus each second left at
			// 5.
			Assert.Equal(11f * 2f + 100f * 3f + (60f - Fresh.Get<Timer>("Timer").GetTime()) * 5f, Fresh.Get<SceneManager>("Scene Setup").GetScores().totalScore, 2);
		}

		[Fact]
		public void PartsTakeDamageAboveTheirSoakAndLeaveTheShipWhenDestroyed() {
			Build();
			GameObject wall = Scenes.Obj("Wall");
			wall.transform.position = new Vector3(0, 10, 0);
			wall.AddComponent<BoxCollider>().size = new Vector3(10, 1, 1);
			wall.SetActive(true);
			ship.rigidbody.drag = 0f;
			// One step of 0.9 brings the top tank just into the wall.
			ship.transform.position = new Vector3(0, 6.2f, 0);
			ship.rigidbody.velocity = new Vector3(0, 45, 0);
			EngineHost.Frame();
			ship.rigidbody.velocity = Vector3.zero;
			// 45 less its soak of 30.
			Assert.Equal(5f, second.health.health, 3);
			Assert.Equal(20f, first.health.health);
			Assert.Equal(50f, hull.health.health);

			// A second hit at 100 destroys the damaged top tank. It leaves the list, its mass of 3
			// comes off (25 to 22), and only the first tank's 1 fuel is left.
			ship.transform.position = new Vector3(0, 5.1f, 0);
			EngineHost.Frame();
			ship.rigidbody.velocity = new Vector3(0, 100, 0);
			EngineHost.Frame();
			Assert.DoesNotContain(second, ship.fuelTanks);
			Assert.Equal(22f, ship.rigidbody.mass);
			Assert.Equal(1f, ship.GetTotalFuel(), 3);
		}

		[Fact]
		public void NoDamageContactsAreIgnored() {
			Build();
			// The same kind of hit on a NoDamage object lets the ship move the full 1.6 a frame at
			// 80 (5.5 to 7.1), and the tank keeps its 20.
			GameObject soft = Scenes.Obj("Cushion", null, "NoDamage");
			soft.transform.position = new Vector3(0, 10, 0);
			soft.AddComponent<BoxCollider>().size = new Vector3(10, 1, 1);
			soft.SetActive(true);
			ship.rigidbody.drag = 0f;
			ship.transform.position = new Vector3(0, 5.5f, 0);
			ship.rigidbody.velocity = new Vector3(0, 80, 0);
			EngineHost.Frame();
			// The top tank now reaches into the cushion.
			Assert.Equal(7.1f, ship.transform.position.y, 3);
			Assert.Equal(20f, second.health.health);
		}

		[Fact]
		public void DestroyingTheShipRemovesEachPartOnceAndPublishesIt() {
			Build();
			// Removing the same engine a second time changes nothing, so mass drops once, 25 to
			// 23. Destroy then strips the hull, the main engine and both tanks back to the ship's
			// own 10.
			ship.RemoveEngine(left);
			ship.RemoveEngine(left);
			Assert.Equal(23f, ship.rigidbody.mass);
			ship.Destroy();
			Assert.Empty(ship.hulls);
			Assert.Empty(ship.engines);
			Assert.Empty(ship.fuelTanks);
			Assert.Equal(10f, ship.rigidbody.mass);
			Assert.Contains("ShipDestroyed=1", Fresh.Events);
			Assert.True(Fresh.Find("Boom").activeSelf);
		}

		[Fact]
		public void AShipWithNoSmolderNoExplosionAndANullPartTakesDamageAndIsPutAway() {
			Build();
			// 50 less the soak of 30 takes 20 off 100.
			ship.TakeDamage(50f);
			Assert.Equal(80f, ship.health.health);
			// This Destroy runs with no explosion set and a null entry among the hulls.
			ship.effects.onDestroyExplosion = null;
			ship.hulls.Add(null);
			// Destroy runs aside, so a loop that never ends fails the test instead of hanging it.
			System.Threading.Thread destroying = new System.Threading.Thread(() => ship.Destroy()) { IsBackground = true };
			destroying.Start();
			Assert.True(destroying.Join(5000));
			Assert.Empty(ship.hulls);
			// 0.6 seconds later the ship's object is inactive.
			EngineHost.Seconds(0.6f);
			Assert.False(ship.gameObject.activeSelf);
		}

		[Fact]
		public void TanksReportWhatTheyCannotSpendOrHold() {
			Build();
			// SpendFuel returns what it could not pay: 4 from 10 leaves 6 and returns 0, and 8
			// from 6 empties the tank and returns 2. Refuel returns what did not fit: 5 into 8 of
			// 10 fills the tank and returns 3. With the first tank full and the second at 9, the
			// ship takes 2, and both tanks end at 10, 20 in all.
			Assert.Equal(0f, second.SpendFuel(4f));
			Assert.Equal(6f, second.fuel);
			Assert.Equal(2f, second.SpendFuel(8f));
			Assert.Equal(0f, second.fuel);
			first.fuel = 8f;
			Assert.Equal(3f, first.Refuel(5f));
			Assert.Equal(10f, first.fuel);
			second.fuel = 9f;
			Assert.True(ship.Refuel(2f));
			Assert.Equal(20f, ship.GetTotalFuel());
		}

		[Fact]
		public void TheLastFuelGivesAPartialBurn() {
			Build();
			Vector3 before = ship.rigidbody.velocity;
			// Fire returns the fuel it used. At 10 a second, a full frame burns 0.2, so 0.1
			// available gives a half burn and half the velocity change. Plenty of fuel burns 0.2
			// and doubles the change, and zero input burns nothing.
			Assert.Equal(0.1f, main.Fire(1f, 0.1f), 4);
			EngineHost.Frame();
			float half = ship.rigidbody.velocity.y - before.y;
			before = ship.rigidbody.velocity;
			Assert.Equal(0.2f, main.Fire(1f, 5f), 4);
			EngineHost.Frame();
			Assert.Equal(2f * half, ship.rigidbody.velocity.y - before.y, 3);
			Assert.Equal(0f, main.Fire(0f, 5f));
		}

		[Fact]
		public void ScriptedActionsFireTheMatchingEngines() {
			Build();
			// Input is off, so only scripted actions fire engines; left is due at 1 second and
			// thrust at 100.
			ship.shipMovement.enableInput = false;
			GameObject script = Scenes.Obj("Script", ship.gameObject);
			script.SetActive(false);
			ScriptedMovement movement = script.AddComponent<ScriptedMovement>();
			movement.actions = new List<ScriptedAction> {
				new ScriptedAction { actionType = ScriptedActionType.left, startTime = 1f, duration = 5f },
				new ScriptedAction { actionType = ScriptedActionType.thrust, startTime = 100f, duration = 5f },
			};
			script.SetActive(true);
			// A frame gap of over a second counts whole: the left action is due, the thrust is not.
			EngineHost.Frame();
			System.Threading.Thread.Sleep(1100);
			EngineHost.Frames(2);
			// Left's InnerCore plays and main's does not, and the fuel falls below 11.
			Assert.True(left.transform.Find("Flame").Find("InnerCore").GetComponent<ParticleSystem>().isPlaying);
			Assert.False(main.transform.Find("Flame").Find("InnerCore").GetComponent<ParticleSystem>().isPlaying);
			Assert.True(ship.GetTotalFuel() < 11f);
		}
	}
}
