// Stand-in for the Unity engine (not the real engine): time, input, scene loading, saved
// preferences, logging and the host's side of the frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class Time {
		public const float FRAME = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return FRAME * timeScale; } }
		public static float fixedDeltaTime { get { return FRAME; } }
		public static float time { get; internal set; }
		/// <summary>Unscaled: runs on while the time scale is 0.</summary>
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftBracket, RightBracket, UpArrow, DownArrow, LeftArrow, RightArrow
	}

	public static class Input {
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<string> buttonsDown = new HashSet<string>();

		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
		public static bool GetButton(string buttonName) { return buttonsDown.Contains(buttonName); }
		public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }
	}

	public static class Application {
		internal static string pendingLevel;
		internal static bool quitRequested;
		public static int loadedLevel { get { return EngineHost.scenes.IndexOf(loadedLevelName); } }
		public static string loadedLevelName { get; internal set; } = string.Empty;

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) { pendingLevel = name; }
		public static void LoadLevel(int index) {
			if (index < 0 || index >= EngineHost.scenes.Count) { Debug.LogError("Level index " + index + " couldn't be loaded"); return; }
			pendingLevel = EngineHost.scenes[index];
		}
		/// <summary>Saves the preferences, as the engine does on quitting, and tells the host to stop.</summary>
		public static void Quit() {
			PlayerPrefs.Save();
			quitRequested = true;
		}
	}

	/// <summary>Values kept in memory, read from a plain text file at first use and written by Save.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		internal static string FilePath {
			get {
				string path = Environment.GetEnvironmentVariable("SPACEGAME_PREFS");
				return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spacegame-prefs") : path;
			}
		}

		internal static void Forget() { values = null; }

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Unescape(parts[1]), text = Unescape(parts[2]);
						switch (parts[0]) {
						case "f": values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
						case "i": values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
						default: values[key] = text; break;
						}
					}
				}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) {
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
				} else b.Append(s[i]);
			}
			return b.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static float GetFloat(string key) { return Values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
		public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save() {
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Values) {
				string type = p.Value is float ? "f" : p.Value is int ? "i" : "s";
				string text = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString());
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>Draws nothing: the renderer is not rebuilt.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
	}

	public static class GUI {
		/// <summary>Draws nothing: the renderer is not rebuilt.</summary>
		public static void Label(Rect position, string text) {}
	}

	/// <summary>
	/// The host's side of the engine: the members that only the program running the game uses
	/// (the scene list and builder, frames, input, particle hits, a fresh start).
	/// </summary>
	public static class EngineHost {
		/// <summary>Scene names in build order; a scene's index is its place here.</summary>
		public static readonly List<string> scenes = new List<string>();
		/// <summary>Builds the named scene's objects; called on every load.</summary>
		public static Action<string> sceneBuilder;
		public static bool QuitRequested { get { return Application.quitRequested; } }

		public static void LoadScene(string name) {
			Application.pendingLevel = null;
			foreach (GameObject go in World.objects.ToArray()) {
				if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) World.DestroyNow(go);
			}
			if (!scenes.Contains(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Application.loadedLevelName = name;
			sceneBuilder?.Invoke(name);
		}

		/// <summary>One frame: starts, fixed step and physics, updates, coroutines, late updates, GUI, destroys, a pending load.</summary>
		public static void Frame() {
			World.frame++;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += Time.FRAME;
			foreach (MonoBehaviour b in World.behaviours.ToArray()) {
				if (b.onEnabled && !b.started && !b.destroyed) { b.started = true; World.Call(b, "Start", null); }
			}
			if (Time.timeScale > 0f) {
				Pass("FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			Pass("Update");
			World.RunRoutines();
			Pass("LateUpdate");
			Pass("OnGUI");
			World.ProcessDestroys();
			if (Application.pendingLevel != null) LoadScene(Application.pendingLevel);
			Input.keysDown.Clear();
			Input.buttonsDown.Clear();
		}

		static void Pass(string message) {
			foreach (MonoBehaviour b in World.behaviours.ToArray()) {
				if (b.onEnabled && b.started && !b.destroyed) World.Call(b, message, null);
			}
		}

		public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
		public static void Seconds(float seconds) { Frames((int)Math.Round(seconds / Time.FRAME)); }

		/// <summary>A key (a KeyCode name) or a button (Fire1, Fire3) pressed for the next frame.</summary>
		public static void Press(string name) {
			if (Enum.TryParse(name, out KeyCode key)) Input.keysDown.Add(key); else Input.buttonsDown.Add(name);
		}
		/// <summary>Holds an axis (Horizontal, Vertical) at a value until changed.</summary>
		public static void Hold(string axis, float value) { Input.axes[axis] = value; }

		public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, lengthSeconds = length }; }

		/// <summary>Records a particle hit on an object and sends OnParticleCollision to the system's object.</summary>
		public static void ParticleHit(ParticleSystem system, GameObject other, Vector3 point) {
			system.collisionEvents.Add(new KeyValuePair<GameObject, ParticleSystem.CollisionEvent>(other, new ParticleSystem.CollisionEvent { intersection = point }));
			World.Broadcast(system.gameObject, "OnParticleCollision", other);
		}

		/// <summary>The objects active in the scene now, in creation order.</summary>
		public static List<GameObject> ActiveObjects() { return World.objects.FindAll(go => go.activeInHierarchy); }

		/// <summary>Drops every object, queued input and the in-memory preferences: a fresh start of the program.</summary>
		public static void Reset() {
			foreach (GameObject go in World.objects.ToArray()) {
				if (go.transform.parent == null && !go.destroyed) World.DestroyNow(go);
			}
			World.objects.Clear();
			World.behaviours.Clear();
			World.routines.Clear();
			World.destroyQueue.Clear();
			Input.axes.Clear();
			Input.keysDown.Clear();
			Input.buttonsDown.Clear();
			Application.pendingLevel = null;
			Application.quitRequested = false;
			Application.loadedLevelName = string.Empty;
			Time.timeScale = 1f;
			Time.time = 0f;
			Time.realtimeSinceStartup = 0f;
			Physics.Reset();
			AudioListener.volume = 1f;
			PlayerPrefs.Forget();
		}
	}
}
