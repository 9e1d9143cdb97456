/*
 * xUnit tests for the world objects: gravity, atmosphere, gas mines, missiles, shooters, the sun
 * beam, portals, capture platforms and links. Each test starts from Fresh.Start or Play, builds a
 * small scene with Scenes.Obj and Fresh.Body, and sets component fields before calling
 * SetActive(true). It then steps the engine with EngineHost.Frame, Frames or Seconds and asserts
 * on velocities, positions, health, colours and published events. The expected numbers assume a
 * fixed step of 0.02 s, as the worked values in the asserts show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SpaceGame.Example;
using SpaceGame.Anim;
using SpaceGame.Effects;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J16, J17, J18: gravity, atmosphere, hazards, portals, platforms and links.</summary>
	public class WorldObjectTests {
		/// <summary>
		/// Starts a level with a player ship and sets its drag to zero, so the velocities the tests
		/// measure are not reduced by damping.
		/// </summary>
		static Ship Play() {
			Ship ship = Fresh.Play();
			ship.rigidbody.drag = 0f;
			return ship;
		}

		/// <summary>
		/// Builds a trigger box of size by size centred at (x, y). It is returned for the caller to
		/// add components and activate.
		/// </summary>
		static GameObject Trigger(string name, float x, float y, float size) {
			GameObject go = Scenes.Obj(name);
			go.transform.position = new Vector3(x, y, 0);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(size, size, 1);
			box.isTrigger = true;
			return go;
		}

		[Fact]
		public void ParticipantsPullByMassAndDistanceAndCentresOfMassOffsetThePull() {
			Fresh.Start();
			GameObject planet = Fresh.Body("Planet", 0, 0, 100);
			GameObject marker = Scenes.Obj("HasGravity", planet, "GravityParticipant");
			marker.AddComponent<CenterOfMass>().position = new Vector3(10, 0, 0);
			GameObject rock = Fresh.Body("Rock", 10, 10, 1);
			Scenes.Obj("HasLimitedGravity", rock, "GravityParticipant");
			GameObject far = Fresh.Body("Far", 10, 20, 1);
			Scenes.Obj("HasLimitedGravity", far, "GravityParticipant");
			GameObject gravityGO = Scenes.Obj("Gravity");
			Gravity gravity = gravityGO.AddComponent<Gravity>();
			gravity.gravConstant = 10f;
			planet.SetActive(true);
			rock.SetActive(true);
			far.SetActive(true);
			gravityGO.SetActive(true);
			// World gravity is zero, so any velocity seen after the frame comes only from the
			// Gravity component.
			Assert.Equal(Vector3.zero, Physics.gravity);
			EngineHost.Frame();

			// The planet is not moved by the two small bodies in this frame.
			Assert.Equal(Vector3.zero, planet.rigidbody.velocity);
			Vector3 near = rock.rigidbody.velocity;
			// Straight down to the planet's centre of mass at (10, 0): G m1 m2 / r^2 x dt, then dv = F/m x dt.
			Assert.Equal(0f, near.x, 4);
			Assert.Equal(-10f * 100f / 100f * 0.02f * 0.02f, near.y, 5);
			// Far sits at distance 20 from the centre of mass instead of 10, so r squared is 400
			// instead of 100 and its pull is a quarter of Rock's.
			Assert.Equal(near.y / 4f, far.rigidbody.velocity.y, 5);
			// Once Rock is removed from the Gravity component, another frame leaves its velocity
			// unchanged.
			Assert.True(gravity.RemoveGravObject(rock));
			EngineHost.Frame();
			Assert.Equal(near.y, rock.rigidbody.velocity.y, 5);
		}

		[Fact]
		public void AnAtmosphereDragsMoreNearTheSurfaceAndItsEffectFadesOnExit() {
			Fresh.Start();
			Physics.gravity = Vector3.zero;
			GameObject planet = Scenes.Obj("Planet");
			planet.AddComponent<SphereCollider>().radius = 10f;
			GameObject air = Scenes.Obj("Atmosphere", planet);
			// The planet surface has radius 10 and the atmosphere trigger has radius 20. Low at y
			// = 12 is 2 above the surface and High at y = -18 is 8 above it.
			air.AddComponent<SphereCollider>().radius = 20f;
			air.GetComponent<SphereCollider>().isTrigger = true;
			air.AddComponent<Rigidbody>().isKinematic = true;
			GameObject effect = Scenes.Obj("AtmosphereEffect", air);
			effect.AddComponent<ParticleSystem>().duration = 1f;
			effect.SetActive(false);
			air.AddComponent<Atmosphere>();
			GameObject low = Fresh.Body("Low", 0, 12, 1);
			GameObject high = Fresh.Body("High", 0, -18, 1);
			planet.SetActive(true);
			low.SetActive(true);
			high.SetActive(true);
			EngineHost.Frame();
			// Both bodies start at 10 along x, so the difference in drag shows as a difference in
			// speed after two frames.
			low.rigidbody.velocity = new Vector3(10, 0, 0);
			high.rigidbody.velocity = new Vector3(10, 0, 0);
			EngineHost.Frame();
			EngineHost.Frame();
			// (1 - 2/10)^2 x 5 = 3.2 near the surface, (1 - 8/10)^2 x 5 = 0.2 high up.
			Assert.True(low.rigidbody.velocity.x < 7f);
			Assert.True(high.rigidbody.velocity.x > 9.5f);
			// The atmosphere effect is cloned as a child of the body inside it.
			Transform spawned = low.transform.Find("AtmosphereEffect(Clone)");
			Assert.NotNull(spawned);
			Assert.True(spawned.GetComponent<ParticleSystem>().emissionRate > 0f);

			low.rigidbody.drag = 3f;
			// (40, 0) lies outside the radius-20 atmosphere. Drag is set to 3 first to show that
			// exiting sets drag to 0 rather than restoring the earlier value.
			Fresh.Place(low.GetComponent<Rigidbody>(), 40, 0);
			EngineHost.Frame();
			Assert.Equal(0f, low.rigidbody.drag);
			Assert.Equal(0f, spawned.GetComponent<ParticleSystem>().emissionRate);
			// 1.1 s is past the effect's particle duration of 1 s, after which the clone is gone.
			EngineHost.Seconds(1.1f);
			Assert.Null(low.transform.Find("AtmosphereEffect(Clone)"));
		}

		[Fact]
		public void AGasMineArmsFadesExplodesAndPushesAndDamagesThePlayer() {
			Ship ship = Play();
			GameObject mine = Scenes.Obj("Mine");
			mine.transform.position = new Vector3(0, 5, 0);
			mine.AddComponent<tk2dSprite>();
			GameObject gas = Scenes.Obj("Gas", mine);
			gas.AddComponent<SphereCollider>().isTrigger = true;
			BoomGas boom = gas.AddComponent<BoomGas>();
			boom.explosion = Scenes.Obj("Explosion", mine);
			boom.explosion.SetActive(false);
			mine.SetActive(true);
			// The ship sits 1.5 below the mine, inside the gas sphere, which arms the mine within
			// two frames.
			Fresh.Place(ship, 0, 3.5f);
			EngineHost.Frames(2);
			Assert.True(boom.triggered);
			Assert.Equal(LayerMask.NameToLayer("Main"), gas.layer);
			Fresh.Place(ship, 0, 0);
			// Half a second into arming, the sprite's green channel has faded to 0.6. The
			// explosion is still inactive until the 1.1 s mark.
			EngineHost.Seconds(0.5f);
			Assert.Equal(0.6f, mine.GetComponent<tk2dSprite>().color.g, 1);
			Assert.False(boom.explosion.activeSelf);
			EngineHost.Seconds(0.6f);
			Assert.True(boom.explosion.activeSelf);
			// The sphere grows over the explosion time of 1 s and only then is the mine gone.
			EngineHost.Seconds(0.7f);
			Assert.True(ship.health < 100f);
			// The mine is above the ship, so the blast pushes the ship towards negative y.
			Assert.True(ship.rigidbody.velocity.y < 0f);
			Assert.True(mine != null);
			EngineHost.Seconds(0.3f);
			Assert.True(mine == null);

		}

		[Fact]
		public void AMissileHomesExplodesDamagesAndFliesAgainAfterReset() {
			Ship ship = Play();
			GameObject go = Fresh.Body("Missile", 2, -10, 1);
			go.AddComponent<MeshRenderer>();
			Scenes.Obj("boom", go).SetActive(false);
			Scenes.Obj("flame", go).SetActive(false);
			Missile missile = go.AddComponent<Missile>();
			missile.thrust = 2000f;
			missile.flameDelay = 0.1f;
			go.SetActive(true);
			// With flameDelay 0.1, the flame is on by 0.3 s. Homing has given the missile a
			// negative x velocity by then.
			EngineHost.Seconds(0.3f);
			Assert.True(go.transform.Find("flame").gameObject.activeSelf);
			Assert.True(go.rigidbody.velocity.x < 0f);
			EngineHost.Seconds(1f);
			// On exploding, the collider turns into a trigger, the boom child shows and the mesh
			// hides.
			Assert.True(go.GetComponent<SphereCollider>().isTrigger);
			Assert.True(go.transform.Find("boom").gameObject.activeSelf);
			Assert.False(go.GetComponent<MeshRenderer>().enabled);
			Assert.True(ship.health < 100f);

			EngineHost.Seconds(1f);
			Assert.False(go.GetComponent<SphereCollider>().enabled);
			// Reset puts the collider back to a solid, enabled sphere of radius 0.5, hides boom
			// and shows the mesh again.
			missile.Reset();
			Assert.False(go.GetComponent<SphereCollider>().isTrigger);
			Assert.True(go.GetComponent<SphereCollider>().enabled);
			Assert.Equal(0.5f, go.GetComponent<SphereCollider>().radius);
			Assert.False(go.transform.Find("boom").gameObject.activeSelf);
			Assert.True(go.GetComponent<MeshRenderer>().enabled);

			// Reused, it explodes from its starting radius again.
			float health = ship.health;
			Fresh.Place(ship, 2, 0);
			// The reset missile is placed 0.5 above the ship, so the collision happens within
			// three frames.
			Fresh.Place(go.GetComponent<Rigidbody>(), 2, 0.5f);
			EngineHost.Frames(3);
			Assert.True(go.GetComponent<SphereCollider>().enabled);
			// The explosion radius restarts below 1 instead of continuing from the earlier blast.
			Assert.True(go.GetComponent<SphereCollider>().radius < 1f);
			Assert.True(ship.health < health);
		}

		/// <summary>
		/// The shot prefab is a unit-mass body with a HasGravity child.
		/// </summary>
		static GameObject Shot() {
			GameObject shot = Fresh.Body("Shot", 0, 0, 1);
			Scenes.Obj("HasGravity", shot);
			return shot;
		}

		[Fact]
		public void AShooterFiresOnTimeRegistersGravityAndReusesItsPool() {
			Play();
			GameObject go = Scenes.Obj("Shooter");
			go.transform.position = new Vector3(40, 0, 0);
			ObjectShooter shooter = go.AddComponent<ObjectShooter>();
			shooter.objectToShoot = Shot();
			shooter.secondsBetweenShots = 0.5f;
			// A pool of 2 means the third shot reuses the first object instead of creating a new
			// one.
			shooter.poolSize = 2;
			shooter.shotForce = 50f;
			shooter.angle = new Vector3(0, 1, 0);
			Fresh.Get<Gravity>("Gravity").gravConstant = 1f;
			go.SetActive(true);
			EngineHost.Frames(2);
			Assert.Single(shooter.pool);
			GameObject first = shooter.pool.First.Value;
			Assert.Equal(40f, first.transform.position.x, 3);
			// Shot force 50 along +y on mass 1 over one 0.02 s step gives a speed of 1.
			Assert.Equal(1f, first.rigidbody.velocity.y, 3);
			EngineHost.Seconds(0.6f);
			GameObject second = shooter.pool.Last.Value;
			// Registered with the scene's gravity, the two shots pull on each other.
			Assert.True(first.rigidbody.velocity.y < 0.999f);
			Assert.True(second.rigidbody.velocity.y > 1.001f);
			EngineHost.Seconds(0.5f);
			Assert.Equal(2, shooter.pool.Count);
			// The third shot reused the first object and moved it to the end of the list, so the
			// pool stays at 2.
			Assert.Same(first, shooter.pool.Last.Value);
			// Only the two pooled clones are active.
			Assert.Equal(2, EngineHost.ActiveObjects().FindAll(o => o.name == "Shot(Clone)").Count);
		}

		[Fact]
		public void ShootersWaitForTheirGoWordAndRandomShootersAimWithinTheirAngles() {
			Play();
			GameObject go = Scenes.Obj("Shooter");
			ObjectRandomShooter shooter = go.AddComponent<ObjectRandomShooter>();
			shooter.objectToShoot = Shot();
			shooter.shotForce = 50f;
			// With the minimum and maximum angle both 90, the aim is fixed. The shot leaves along
			// +x at 50 x 0.02 = 1.
			shooter.angleMin = shooter.angleMax = 90f;
			shooter.goWord = "Fire!";
			go.SetActive(true);
			EngineHost.Frames(3);
			// No shot is fired before the go word is published.
			Assert.Empty(shooter.pool);
			GameEventManager.Publish("Fire!", string.Empty);
			EngineHost.Frames(2);
			Assert.Equal(1f, shooter.pool.First.Value.rigidbody.velocity.x, 3);
			Assert.Equal(0f, shooter.pool.First.Value.rigidbody.velocity.y, 3);
		}

		[Fact]
		public void TheSunBeamSeesThePlayerUnlessSomethingIsInTheWay() {
			Ship ship = Play();
			Fresh.Place(ship, 0, 40);
			GameObject sun = Scenes.Obj("SunSpot");
			sun.transform.position = new Vector3(50, 40, 0);
			sun.AddComponent<SunBurnSpot>();
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is captured to read the beam's log line. It is restored in the
			// finally block so later tests write to the real console.
			Console.SetOut(log);
			try {
				sun.SetActive(true);
				EngineHost.Frames(2);
				Assert.Contains("Sunbeam hit player", log.ToString());
				GameObject wall = Scenes.Obj("Wall");
				// The wall stands halfway between the sun at x 50 and the ship at x 0, on layer
				// Main, and blocks the beam.
				wall.transform.position = new Vector3(25, 40, 0);
				wall.AddComponent<BoxCollider>().size = new Vector3(2, 10, 1);
				wall.layer = LayerMask.NameToLayer("Main");
				wall.SetActive(true);
				// The log is cleared so the second check sees only output from after the wall
				// appears.
				log.GetStringBuilder().Clear();
				EngineHost.Frames(2);
				Assert.DoesNotContain("Sunbeam hit player", log.ToString());
			} finally {
				Console.SetOut(console);
			}
		}

		[Fact]
		public void AnExitPortalBoostsTheShipAndEndsTheLevel() {
			Ship ship = Play();
			GameObject exit = Trigger("Exit", 30, 0, 4);
			exit.AddComponent<Portal>();
			exit.SetActive(true);
			// The exit box spans x 28 to 32. At 50 units per second the ship moves 1 per frame
			// from x 26 and enters it within two frames.
			Fresh.Place(ship, 26, 0);
			ship.rigidbody.velocity = new Vector3(50, 0, 0);
			EngineHost.Frames(2);
			Assert.True(ship.rigidbody.velocity.x > 60f);
			Assert.Contains(Fresh.Events, e => e.StartsWith("ScoresReady:"));
		}

		/// <summary>
		/// Builds a portal trigger with a 1 s warp sound and a CoolEffect child with emission 10.
		/// That child holds a Big Star PS with emission 20, which is checked later for being
		/// restored.
		/// </summary>
		static InGamePortal PortalAt(string name, float x) {
			GameObject go = Trigger(name, x, 0, 4);
			go.AddComponent<AudioSource>().clip = EngineHost.Clip("warp", 1f);
			GameObject cool = Scenes.Obj("CoolEffect", go);
			cool.AddComponent<ParticleSystem>().emissionRate = 10f;
			Scenes.Obj("Big Star PS", cool).AddComponent<ParticleSystem>().emissionRate = 20f;
			return go.AddComponent<InGamePortal>();
		}

		[Fact]
		public void PortalPairsTeleportWithTheOffsetAndBothRecharge() {
			Ship ship = Play();
			InGamePortal a = PortalAt("PortalA", 30), b = PortalAt("PortalB", 60);
			a.partnerPortal = b.gameObject;
			b.partnerPortal = a.gameObject;
			b.invertX = true;
			a.gameObject.SetActive(true);
			b.gameObject.SetActive(true);
			EngineHost.Frame();
			// The ship enters A at offset (-1.5, 1) from its centre. It arrives 1.5 to the right
			// of and 1 below B at (61.5, -1).
			Fresh.Place(ship, 28.5f, 1);
			EngineHost.Frame();
			Assert.Equal(new Vector3(61.5f, -1, 0), ship.transform.position);
			// After a jump, both portals wait 5 s and the arrival portal plays its sound.
			Assert.Equal(5f, a.waitTime, 1);
			Assert.Equal(5f, b.waitTime, 1);
			Assert.True(b.GetComponent<AudioSource>().isPlaying);

			// Moving out to 88.5 and back into B gives a fresh entry. While recharging, B leaves
			// the ship where it is.
			Fresh.Place(ship, 88.5f, 1);
			EngineHost.Frame();
			Fresh.Place(ship, 58.5f, 1);
			EngineHost.Frame();
			Assert.Equal(new Vector3(58.5f, 1, 0), ship.transform.position);
			// After the 5 s, the wait is back to 0 and the Big Star emission is back to 20.
			EngineHost.Seconds(5f);
			Assert.Equal(0f, a.waitTime);
			Assert.Equal(20f, a.transform.Find("CoolEffect").Find("Big Star PS").GetComponent<ParticleSystem>().emissionRate);

			Fresh.Place(ship, 88.5f, 1);
			EngineHost.Frame();
			Fresh.Place(ship, 58.5f, 1);
			EngineHost.Frame();
			// Inverted in x at the partner: (60 - 58.5) flipped, added to 30.
			Assert.Equal(new Vector3(28.5f, -1, 0), ship.transform.position);
		}

		[Fact]
		public void APlatformPullsDocksWithAJointPublishesBlinksAndReleasesOnUp() {
			Ship ship = Play();
			ship.gameObject.AddComponent<SphereCollider>();
			GameObject root = Scenes.Obj("PlatformRoot");
			root.transform.position = new Vector3(40, 0, 0);
			GameObject platform = Scenes.Obj("Platform", root);
			platform.AddComponent<tk2dSprite>();
			ColorBlink blink = platform.AddComponent<ColorBlink>();
			GameObject dock = Scenes.Obj("Dock", platform);
			dock.AddComponent<BoxCollider>().isTrigger = true;
			dock.GetComponent<BoxCollider>().size = new Vector3(4, 2, 1);
			CapturePlatform capture = dock.AddComponent<CapturePlatform>();
			capture.publishOnCapture = "Docked";
			GameObject puller = Scenes.Obj("Puller", dock);
			// The puller sphere is scaled by 20, so it reaches both the ship at y 7 and the Drone
			// at y -7.
			puller.transform.localScale = new Vector3(20, 20, 1);
			puller.AddComponent<SphereCollider>().isTrigger = true;
			puller.AddComponent<MeshRenderer>();
			CapturePlatformSphere sphere = puller.AddComponent<CapturePlatformSphere>();
			sphere.pullMax = 500f;
			root.SetActive(true);
			GameObject drone = Fresh.Body("Drone", 40, -7);
			// The Drone is tagged Player like the ship, so both are pulled.
			drone.tag = "Player";
			drone.SetActive(true);

			Fresh.Place(ship, 40, 7);
			EngineHost.Frames(3);
			Assert.True(ship.rigidbody.velocity.y < 0f);
			// Another ship leaving lets only that one go.
			Fresh.Place(ship, 47, 0);
			// Moving the Drone out of range must release only the Drone. The ship at x 47 keeps
			// being pulled back towards x 40, so its x velocity falls frame by frame.
			Fresh.Place(drone.rigidbody, 40, -30);
			EngineHost.Frame();
			float vx = ship.rigidbody.velocity.x;
			EngineHost.Frame();
			Assert.True(ship.rigidbody.velocity.x < vx);
			Fresh.Place(ship, 40, 2.5f);
			EngineHost.Frame();
			// Docking publishes the configured name with the dock's name, turns the sprite green
			// and disables the pull sphere.
			Assert.Contains("Docked=Dock", Fresh.Events);
			Assert.Equal(Color.green, platform.GetComponent<tk2dSprite>().color);
			Assert.False(sphere.enabled);
			// A FixedJoint on the platform root holds the ship. A set velocity of 5 does not move
			// it after the first frame.
			FixedJoint joint = root.GetComponent<FixedJoint>();
			Assert.Same(ship.rigidbody, joint.connectedBody);
			ship.rigidbody.velocity = new Vector3(5, 0, 0);
			EngineHost.Frame();
			Vector3 held = ship.transform.position;
			EngineHost.Frames(3);
			Assert.Equal(held, ship.transform.position);

			// Pressing and releasing Vertical removes the joint. The pull sphere is enabled again
			// within 2.1 s.
			EngineHost.Hold("Vertical", 1);
			EngineHost.Frame();
			EngineHost.Hold("Vertical", 0);
			EngineHost.Frame();
			Assert.Null(root.GetComponent<FixedJoint>());
			EngineHost.Seconds(2.1f);
			Assert.True(sphere.enabled);
		}

		[Fact]
		public void ALinkPullsItsParentBackPastItsDistance() {
			Fresh.Start();
			GameObject a = Fresh.Body("A", 0, 0, 1), b = Fresh.Body("B", 20, 0, 1);
			Link linkA = Scenes.Obj("LinkA", a).AddComponent<Link>();
			Link linkB = Scenes.Obj("LinkB", b).AddComponent<Link>();
			linkA.partner = linkB;
			linkB.partner = linkA;
			linkA.maxDistance = linkB.maxDistance = 30f;
			a.SetActive(true);
			b.SetActive(true);
			EngineHost.Frame();
			// At distance 20, inside the maximum of 30, the link applies no force.
			Assert.Equal(Vector3.zero, a.rigidbody.velocity);
			b.transform.position = new Vector3(40, 0, 0);
			linkA.correctionForce = 100f;
			EngineHost.Frame();
			// An excess of 10 x 100 x 0.02 pushes A towards B.
			Assert.Equal(20f * 0.02f, a.rigidbody.velocity.x, 3);
			// B is pulled back towards A as well, with its own correction force left at its
			// default.
			Assert.True(b.rigidbody.velocity.x < 0f);
		}
	}
}
