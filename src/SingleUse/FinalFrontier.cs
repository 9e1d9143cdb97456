/*
 * Drives a closing camera sequence: it starts the first track, then each frame zooms the main
 * camera out and pans it until twenty seconds of game time, when it switches tracks once and jumps
 * the camera to x = 1000. The elapsed time is drawn in the corner.
 */
using UnityEngine;
using SpaceGame.SceneSetup;

namespace SpaceGame.SingleUse {
	public class FinalFrontier : MonoBehaviour {

		public AudioClip bgMusic1;
		public AudioClip bgMusic2;
		
		private float orthoRate = 5.0f;
		private float panRateX = -3.0f;
		private float panRateY = -1.0f;

		private bool switchedScene;

		// Use this for initialization
		void Start () {
			if (bgMusic1 != null && SpaceGame.SceneSetup.BGMusic.Load(bgMusic1)) {
				SpaceGame.SceneSetup.BGMusic.Play();
			}
		}
		
		// Update is called once per frame
		void Update () {
			if (!switchedScene) {
				// Lerp from size to size+1 by deltaTime × 5 adds about five units per second; at
				// 0.02 s per frame that is 0.1 per frame.
				Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, Camera.main.orthographicSize+1, Time.deltaTime * orthoRate);
				Camera.main.transform.Translate(new Vector3(Time.deltaTime * panRateX, Time.deltaTime * panRateY, 0.0f));
				// Time.time counts from application start, not scene load, so the switch point
				// depends on how long the game ran before.
				if (Time.time > 20) {
					switchedScene = true;
					if (bgMusic2 != null){
						SpaceGame.SceneSetup.BGMusic.Load(bgMusic2);
						SpaceGame.SceneSetup.BGMusic.Play();
					}
					Camera.main.transform.position = new Vector3(1000, 0, Camera.main.transform.position.z);
				}
			}
			if (Time.time > 35) {
			}
		}
		
		void OnGUI() {
			GUI.Label(new Rect (10, 10, 100, 50), Time.time.ToString());
		}
	}
}
