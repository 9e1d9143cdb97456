// Stand-in for the Unity engine (not the real engine): renderers, cameras, audio and particle
// systems keep the state that scripts set and read. Nothing is drawn and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material {
		public Color color = Color.white;
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material shared;
		public Material material { get { return shared ?? (shared = new Material()); } set { shared = value; } }
	}

	public class MeshRenderer : Renderer {}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		/// <summary>The first enabled, active camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in World.objects) {
					if (go.activeInHierarchy && go.tag == "MainCamera") {
						Camera cam = go.GetComponent<Camera>();
						if (cam != null && cam.enabled) return cam;
					}
				}
				return null;
			}
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class AudioClip : Object {
		internal float lengthSeconds;
		public float length { get { return lengthSeconds; } }
	}

	public class AudioSource : Behaviour {
		public float volume = 1f;
		public float pitch = 1f;
		public float panLevel = 1f;
		public AudioClip clip;
		public bool loop;
		public bool mute;
		bool playing, paused;
		float startedAt, playedBeforePause;

		/// <summary>True from Play with a clip until the clip's length passes, or Stop or Pause.</summary>
		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
		}
		public void Play() {
			if (clip == null) return;
			startedAt = Time.realtimeSinceStartup - (paused ? playedBeforePause : 0f);
			playing = true;
			paused = false;
		}
		public void Pause() {
			if (!isPlaying) return;
			playedBeforePause = Time.realtimeSinceStartup - startedAt;
			playing = false;
			paused = true;
		}
		public void Stop() { playing = false; paused = false; }
	}

	public class ParticleSystem : Component {
		public float emissionRate = 10f;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float duration = 5f;
		public bool enableEmission = true;
		bool playing;
		internal readonly List<KeyValuePair<GameObject, CollisionEvent>> collisionEvents = new List<KeyValuePair<GameObject, CollisionEvent>>();

		public struct CollisionEvent {
			public Vector3 intersection;
		}

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		/// <summary>Copies the recorded hits on that object into the array and clears them; returns how many.</summary>
		public int GetCollisionEvents(GameObject go, CollisionEvent[] events) {
			int count = 0;
			foreach (KeyValuePair<GameObject, CollisionEvent> e in collisionEvents) {
				if (e.Key == go && count < events.Length) events[count++] = e.Value;
			}
			collisionEvents.RemoveAll(e => e.Key == go);
			return count;
		}
	}
}
