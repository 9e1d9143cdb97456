using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace SpaceGame.Example {
	/// <summary>
	/// Starts the game at the title scene and reads commands from standard input, one a line
	/// ('#' starts a comment): press KEY, axis NAME VALUE, wait SECONDS, click NAME,
	/// send NAME METHOD, move NAME X Y, show. End of input or Application.Quit ends it.
	/// </summary>
	public static class Program {
		public static void Main(string[] args) {
			Scenes.Register();
			EngineHost.LoadScene(Scenes.TITLE);
			Frames(1);
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				line = line.Trim();
				if (line.Length == 0) continue;
				Console.WriteLine("> " + line);
				try {
					Run(line);
				} catch (Exception e) when (e is FormatException || e is ArgumentException) {
					Console.WriteLine("? " + e.Message);
				}
			}
			// The engine saves the preferences whenever the game closes, not only on Quit.
			PlayerPrefs.Save();
			Console.WriteLine("Game ended");
		}

		static void Run(string line) {
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (command) {
			case "press":
				EngineHost.Press(rest);
				Frames(1);
				break;
			case "axis":
				EngineHost.Hold(words[0], Number(words[1]));
				break;
			case "wait":
				Frames((int)Math.Round(Number(rest) / Time.FRAME));
				break;
			case "click":
				Named(rest).SendMessage("OnMouseDown");
				Frames(1);
				break;
			case "send": {
				int last = rest.LastIndexOf(' ');
				Named(rest.Substring(0, last)).SendMessage(rest.Substring(last + 1));
				Frames(1);
				break;
			}
			case "move": {
				string name = string.Join(" ", words, 0, words.Length - 2);
				Transform t = Named(name).transform;
				t.position = new Vector3(Number(words[words.Length - 2]), Number(words[words.Length - 1]), t.position.z);
				break;
			}
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("? commands: press KEY, axis NAME VALUE, wait SECONDS, click NAME, send NAME METHOD, move NAME X Y, show");
				break;
			}
		}

		static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

		static GameObject Named(string name) {
			GameObject go = GameObject.Find(name);
			if (go == null) throw new ArgumentException("no active object named " + name);
			return go;
		}

		/// <summary>Runs frames paced to the wall clock, 0.02 s each.</summary>
		static void Frames(int count) {
			Stopwatch clock = Stopwatch.StartNew();
			for (int i = 1; i <= count && !EngineHost.QuitRequested; i++) {
				EngineHost.Frame();
				int ahead = (int)(i * Time.FRAME * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0) Thread.Sleep(ahead);
			}
		}

		static void Show() {
			Console.WriteLine("scene " + Application.loadedLevelName);
			foreach (GameObject go in EngineHost.ActiveObjects()) {
				tk2dTextMesh mesh = go.GetComponent<tk2dTextMesh>();
				if (mesh != null && mesh.text.Length > 0) Console.WriteLine("  " + (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name + ": " + mesh.text.Replace("\n", " | "));
				Camera cam = go.GetComponent<Camera>();
				if (cam != null) Console.WriteLine("  camera " + go.name + " at " + go.transform.position + " size " + cam.orthographicSize.ToString("F1"));
			}
		}
	}
}
