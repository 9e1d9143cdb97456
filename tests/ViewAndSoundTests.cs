/*
 * Exercises the camera's follow and zoom, the view effects (zoom spheres, shake, parallax, space
 * dust, dust bursts, the timer label) and the two audio helpers, BGMusic and TwoDSoundPlayer.
 * Tests build scenes with Fresh and Scenes.Obj, step the simulated engine with EngineHost, and
 * check positions, orthographic sizes, volumes and pitches. Sizes are compared to a few decimal
 * places because the camera eases toward its goal size.
 */
using System.Collections.Generic;
using SpaceGame.Example;
using SpaceGame.Cam;
using SpaceGame.Effects;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J19 and J24: the camera and view effects, and the music and sound players.</summary>
	public class ViewAndSoundTests {
		[Fact]
		public void TheCameraFollowsThePlayerZoomsOutToItsTargetsAndPauses() {
			Ship ship = Fresh.Play();
			CameraFollow follow = Fresh.Get<CameraFollow>("Game Camera");
			Camera cam = Fresh.Get<Camera>("Game Camera");
			ship.transform.position = new Vector3(10, 5, 0);
			EngineHost.Frame();
			// The camera takes the ship's x and y and keeps z at -10, and its default size is 20.
			Assert.Equal(new Vector3(10, 5, -10), cam.transform.position);
			Assert.Equal(20f, cam.orthographicSize);

			follow.zoomDynamically = true;
			follow.zoomDistanceRatio = 1f;
			follow.zoomMin = 5f;
			follow.zoomRate = 50f;
			GameObject target = Scenes.Obj("Target");
			target.transform.position = new Vector3(10, 35, 0);
			target.SetActive(true);
			follow.AddTarget(target, TargetTypes.land, true);
			// With ratio 1 and zoomRate 50 the size reaches the target's distance within a frame.
			// (10, 35) is 30 above the ship at (10, 5), giving 30, and once the target is inactive
			// the size falls to zoomMin, 5.
			EngineHost.Frame();
			Assert.Equal(30f, cam.orthographicSize, 3);
			target.SetActive(false);
			EngineHost.Frame();
			Assert.Equal(5f, cam.orthographicSize, 3);
			// A collidable also counts toward the zoom, so the size becomes the distance from the
			// ship to the rock.
			follow.AddCollidable(Fresh.Find("Rock"));
			EngineHost.Frame();
			Assert.Equal(Vector3.Distance(ship.transform.position, Fresh.Find("Rock").transform.position), cam.orthographicSize, 3);

			// While paused, the camera stays at x = 10 after the ship moves to -10. Unpause lets
			// it catch up in one frame.
			follow.Pause();
			ship.transform.position = new Vector3(-10, 0, 0);
			EngineHost.Frame();
			Assert.Equal(10f, cam.transform.position.x);
			follow.Unpause();
			EngineHost.Frame();
			Assert.Equal(-10f, cam.transform.position.x);
		}

		/// <summary>A zoom sphere of amount 10 at (50, 0), built inactive; the camera eases to its size within a frame.</summary>
		static GameObject ZoomSphereAt50() {
			Fresh.Get<CameraFollow>("Game Camera").zoomRate = 50f;
			GameObject sphere = Scenes.Obj("ZoomSphere");
			sphere.transform.position = new Vector3(50, 0, 0);
			sphere.AddComponent<SphereCollider>().radius = 5f;
			sphere.GetComponent<SphereCollider>().isTrigger = true;
			sphere.AddComponent<ZoomSphere>().zoomAmount = 10f;
			return sphere;
		}

		[Fact]
		public void AZoomSphereAddsItsAmountWhileEnteredAndReleasesOnExitOrWhenTheObjectIsGone() {
			Fresh.Play();
			Camera cam = Fresh.Get<Camera>("Game Camera");
			GameObject sphere = ZoomSphereAt50();
			GameObject rock = Fresh.Body("Rock", 50, 20);
			sphere.SetActive(true);
			rock.SetActive(true);
			EngineHost.Frame();
			// The rock starts at (50, 20), outside the sphere of radius 5. Moving it to (50, 2)
			// enters the sphere and adds the zoomAmount of 10 to the default 20, giving 30, and
			// moving it back out returns the size to 20.
			rock.transform.position = new Vector3(50, 2, 0);
			EngineHost.Frames(2);
			Assert.Equal(30f, cam.orthographicSize, 3);
			rock.transform.position = new Vector3(50, 20, 0);
			EngineHost.Frames(2);
			Assert.Equal(20f, cam.orthographicSize, 3);

			rock.transform.position = new Vector3(50, 2, 0);
			EngineHost.Frames(2);
			Assert.Equal(30f, cam.orthographicSize, 3);
			// Deactivating an object while it is inside the sphere also releases its amount and
			// clears it from triggeringObjects, without any exit taking place.
			rock.SetActive(false);
			EngineHost.Frames(2);
			Assert.Equal(20f, cam.orthographicSize, 3);
			Assert.Empty(sphere.GetComponent<ZoomSphere>().triggeringObjects);
		}

		[Fact]
		public void TheShipsTwoCollidersLeavingAZoomSphereReleaseItsWholeAmount() {
			Ship ship = Fresh.Play();
			Camera cam = Fresh.Get<Camera>("Game Camera");
			ZoomSphereAt50().SetActive(true);
			Fresh.Place(ship, 50, 0);
			EngineHost.Frames(2);
			// The size reads 30 with the ship inside and 20 once it is back at the origin, so the
			// ship's entry and exit add and release the amount exactly once.
			Assert.Equal(30f, cam.orthographicSize, 3);
			Fresh.Place(ship, 0, 0);
			EngineHost.Frames(2);
			Assert.Equal(20f, cam.orthographicSize, 3);
		}

		[Fact]
		public void ShakeJittersInThePlaneAndDecaysBack() {
			Fresh.Start();
			GameObject cam = Scenes.Obj("Camera");
			cam.transform.position = new Vector3(0, 0, -10);
			Shake shake = cam.AddComponent<Shake>();
			cam.SetActive(true);
			EngineHost.Frame();
			// The rotation is taken after a frame has run. ShakeMe(1) moves the camera in x and y
			// only, keeping z at -10. After 30 frames the position no longer changes between
			// frames, and the rotation matches this starting rotation.
			Quaternion original = cam.transform.rotation;
			shake.ShakeMe(1f);
			EngineHost.Frame();
			Assert.NotEqual(new Vector3(0, 0, -10), cam.transform.position);
			Assert.Equal(-10f, cam.transform.position.z);
			EngineHost.Frames(30);
			Vector3 settled = cam.transform.position;
			EngineHost.Frame();
			Assert.Equal(settled, cam.transform.position);
			Assert.Equal(original.eulerAngles, cam.transform.rotation.eulerAngles);
		}

		[Fact]
		public void ParallaxLayersMoveAgainstTheMotion() {
			Fresh.Start();
			GameObject player = Fresh.Body("Player", 0, 0);
			player.tag = "Player";
			GameObject far = Scenes.Obj("Stars", null, "Parallax");
			far.layer = 11;
			far.transform.position = new Vector3(0, 0, 10);
			GameObject other = Scenes.Obj("Cloud", null, "Parallax");
			GameObject bg = Scenes.Obj("Background");
			bg.AddComponent<ParallaxBG>().parallaxFactor = 0.5f;
			GameObject cam = Scenes.Obj("Game Camera");
			cam.AddComponent<Parallax>();
			foreach (GameObject go in new[] { player, far, other, bg, cam }) go.SetActive(true);
			EngineHost.Frame();
			// Only the object on layer 11 moves against the player's motion, while the other
			// Parallax-tagged object stays at the origin. The background goes to -0.5 times the
			// camera's local (4, 2), which is (-2, -1).
			player.transform.position = new Vector3(10, 10, 0);
			cam.transform.localPosition = new Vector3(4, 2, 0);
			EngineHost.Frame();
			Assert.True(far.transform.position.x < 0f);
			Assert.True(far.transform.position.y < 0f);
			Assert.Equal(Vector3.zero, other.transform.position);
			Assert.Equal(new Vector3(-2, -1, 0), bg.transform.localPosition);
		}

		[Fact]
		public void SpaceDustRidesAheadOfTheShipAndEmitsBySpeed() {
			Fresh.Start();
			GameObject player = Fresh.Body("Player", 0, 0);
			player.tag = "Player";
			GameObject dust = Scenes.Obj("SpaceDust");
			dust.AddComponent<ParticleSystem>();
			dust.AddComponent<SpaceDust>();
			player.SetActive(true);
			dust.SetActive(true);
			EngineHost.Frame();
			// Emission follows speed: 400 units a second gives a rate of 20, and a stopped ship
			// gives 8.
			player.rigidbody.velocity = new Vector3(400, 0, 0);
			EngineHost.Frame();
			Assert.Equal(20f, dust.GetComponent<ParticleSystem>().emissionRate, 3);
			// Placed before the step moves the ship: where it was, plus one second of velocity.
			Assert.Equal(400f, dust.transform.position.x, 2);
			player.rigidbody.velocity = Vector3.zero;
			EngineHost.Frame();
			Assert.Equal(8f, dust.GetComponent<ParticleSystem>().emissionRate);
		}

		[Fact]
		public void DustBurstsWhereParticlesHitAndSkipsThePlayer() {
			Fresh.Start();
			GameObject player = Fresh.Body("Player", 0, 0);
			player.tag = "Player";
			Scenes.Obj("DustEffect", player).AddComponent<ParticleSystem>();
			GameObject rock = Fresh.Body("Rock", 20, 0);
			GameObject effect = Scenes.Obj("DustEffect", rock);
			effect.AddComponent<ParticleSystem>().startLifetime = 1f;
			effect.SetActive(false);
			GameObject bare = Fresh.Body("Bare", 40, 0);
			GameObject thruster = Scenes.Obj("Thruster");
			ParticleSystem flame = thruster.AddComponent<ParticleSystem>();
			thruster.AddComponent<Dust>();
			foreach (GameObject go in new[] { player, rock, bare, thruster }) go.SetActive(true);
			// A hit at (19, 1, 5) clones the rock's inactive DustEffect as a child at that x and
			// y, sets z to -2 and plays it. Hits on the player, or on an object with no
			// DustEffect, add nothing, and the clone is gone once its one-second lifetime has
			// passed.
			EngineHost.ParticleHit(flame, rock, new Vector3(19, 1, 5));
			Transform burst = rock.transform.Find("DustEffect(Clone)");
			Assert.NotNull(burst);
			Assert.Equal(new Vector3(19, 1, -2), burst.position);
			Assert.True(burst.GetComponent<ParticleSystem>().isPlaying);
			EngineHost.ParticleHit(flame, player, Vector3.zero);
			EngineHost.ParticleHit(flame, bare, Vector3.zero);
			Assert.Null(player.transform.Find("DustEffect(Clone)"));
			EngineHost.Seconds(1.1f);
			Assert.Null(rock.transform.Find("DustEffect(Clone)"));
		}

		[Fact]
		public void TheTimerLabelCountsUpWhenTheTimeIsNotLimited() {
			Fresh.Start();
			Fresh.Level(LevelModes.free);
			// With timeLimited off, the label counts whole seconds upward, so it reads "3" after
			// 3.1 s.
			Fresh.Get<Timer>("Timer").timeLimited = false;
			EngineHost.Seconds(3.1f);
			Assert.Equal("3", Fresh.Text("TimerLabel"));
		}

		[Fact]
		public void MusicLoadsOnceLoopsPausesAndFollowsTheMusicVolume() {
			Fresh.Start();
			PlayerPrefs.SetFloat("MusicVolume", 0.5f);
			AudioClip song = EngineHost.Clip("song", 1f);
			// A second Load with another clip named "song" returns false. The source volume reads
			// 0.2 with the MusicVolume pref at 0.5, and 0.4 after UpdateVolume with the pref at 1.
			Assert.True(BGMusic.Load(song));
			Assert.False(BGMusic.Load(EngineHost.Clip("song", 1f)));
			BGMusic.SetLoop(true);
			BGMusic.Play();
			AudioSource source = Fresh.Find("BGMusic").GetComponent<AudioSource>();
			Assert.Equal(0.2f, source.volume, 3);
			EngineHost.Seconds(2f);
			Assert.True(source.isPlaying);
			// Each Pause toggles the music between paused and playing. Loading a new scene does
			// not stop it.
			GameEventManager.Publish("Pause", string.Empty);
			Assert.False(source.isPlaying);
			GameEventManager.Publish("Pause", string.Empty);
			Assert.True(source.isPlaying);
			PlayerPrefs.SetFloat("MusicVolume", 1f);
			BGMusic.UpdateVolume();
			Assert.Equal(0.4f, source.volume, 3);
			EngineHost.LoadScene(SpaceGame.Example.Scenes.INTRO);
			Assert.True(source.isPlaying);
		}

		[Fact]
		public void EffectsTakeAFreeSourceAtTheEffectsVolumeAndWaitWhenAllFiveAreBusy() {
			Fresh.Start();
			PlayerPrefs.SetFloat("SEVolume", 0.5f);
			List<AudioClip> clips = new List<AudioClip>();
			for (int i = 0; i < 6; i++) {
				clips.Add(EngineHost.Clip("effect" + i, 1f));
				// Six clips are requested at once, but the pool holds five sources, so the sixth
				// waits until a one-second clip ends. Volume is 0.8 times the SEVolume of 0.5,
				// giving 0.4, and the 1.5 pitch is used as given.
				TwoDSoundPlayer.Play(clips[i], 0.8f, 1.5f);
			}
			EngineHost.Frame();
			AudioSource[] sources = Fresh.Find("TwoDSoundPlayer").GetComponents<AudioSource>();
			AudioSource first = System.Array.Find(sources, s => s.clip == clips[0]);
			Assert.Equal(0.4f, first.volume, 3);
			Assert.Equal(1.5f, first.pitch);
			Assert.Equal(5, System.Array.FindAll(sources, s => s.isPlaying).Length);
			Assert.Null(System.Array.Find(sources, s => s.clip == clips[5]));
			EngineHost.Seconds(1.1f);
			sources = Fresh.Find("TwoDSoundPlayer").GetComponents<AudioSource>();
			Assert.True(System.Array.Find(sources, s => s.clip == clips[5]).isPlaying);
			// The pool keeps its five sources.
			Assert.Equal(5, sources.Length);
		}

		[Fact]
		public void HitSoundsScaleWithImpactAndVaryThePitch() {
			Fresh.Start();
			PlayerPrefs.SetFloat("SEVolume", 0.8f);
			GameObject wall = Scenes.Obj("Wall");
			wall.AddComponent<BoxCollider>().size = new Vector3(1, 20, 1);
			GameObject can = Fresh.Body("Can", -2.2f, 0);
			can.AddComponent<AudioSource>().clip = EngineHost.Clip("clank", 1f);
			PlaySoundOnHit hit = can.AddComponent<PlaySoundOnHit>();
			hit.pitchOffsetMin = 0.1f;
			hit.pitchOffsetMax = 0.2f;
			wall.SetActive(true);
			can.SetActive(true);
			can.rigidbody.velocity = new Vector3(100, 0, 0);
			// A hit at 100 units a second plays the clank at volume 0.4 with the SEVolume at 0.8,
			// and at pitch 1 plus an offset between 0.1 and 0.2.
			EngineHost.Frame();
			AudioSource source = can.GetComponent<AudioSource>();
			Assert.True(source.isPlaying);
			Assert.Equal(0.4f, source.volume, 3);
			Assert.InRange(source.pitch, 1.1f, 1.2f);

			// The can is first set at rest 3 units left of the wall for a frame, then started 1.05
			// units away at 10 units a second, so the second, slower impact gives a volume of
			// 0.16.
			can.transform.position = new Vector3(-3, 0, 0);
			can.rigidbody.velocity = Vector3.zero;
			EngineHost.Frame();
			can.transform.position = new Vector3(-1.05f, 0, 0);
			can.rigidbody.velocity = new Vector3(10, 0, 0);
			EngineHost.Frame();
			Assert.Equal(0.16f, source.volume, 3);
		}
	}
}
