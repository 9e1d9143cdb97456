/*
 * Scripted step that reveals the finish object once two landing events, "Platform2" or
 * "Platform3", have arrived, and adds it as a camera target. Every matching event counts, so the
 * same platform reported twice also reaches two.
 */
using UnityEngine;
using SpaceGame.GameObjects;
using SpaceGame.Events;
using SpaceGame.Cam;

namespace SpaceGame.SingleUse.Act1 {
	[System.Serializable]
	public class Act1Scene5 : MonoBehaviour {
		public GameObject finish;
		
		private CameraFollow gameCamFollow;
		
		private int targetsLandedOn;
		
		private GameEventManager.GameEventHandler listenerDelegate;
		
		public void Start() {
			if (finish != null) {
				listenerDelegate = new GameEventManager.GameEventHandler(Listener);
				GameEventManager.Subscribe(listenerDelegate);
			}	else {
				Debug.Log("Act1Scene4 not given a finish object");
			}
			
			// The named camera is cached here; the tagged one is looked up only when the finish
			// appears.
			GameObject gameCameraObject = GameObject.Find("Game Camera");
			if (gameCameraObject!=null) {
				gameCamFollow = (CameraFollow)gameCameraObject.GetComponent(typeof(CameraFollow));
			}
		}
		
		private void Listener(string eventName, string value) {
			if (eventName == "Platform2" || eventName == "Platform3") {
				// Only the exact second event triggers; later landings change nothing.
				if (++targetsLandedOn == 2) {
					Debug.Log("Ready for end of game");
					finish.SetActive(true);
					if (gameCamFollow != null) {
						gameCamFollow.AddTarget(finish);
					}
					CameraFollow cameraFollow = (CameraFollow)GameObject.FindGameObjectWithTag("GameCamera").GetComponent("CameraFollow");
					// The named camera is usually the tagged one; the finish is added to it once.
					if (cameraFollow != gameCamFollow) {
						cameraFollow.AddTarget(finish);
					}
				}
			}
		}
	}
}
