/*
 * Scripted step for one level: after the third "TargetRemoved" event it reveals the finish object,
 * shows a "Land" label for two seconds and points the game camera at the finish's parent. It
 * subscribes only when both the finish and label objects are assigned.
 */
using UnityEngine;
using System.Collections;
using SpaceGame.Events;
using SpaceGame.Cam;
using System.Collections.Generic;

namespace SpaceGame.SingleUse.Act1 {

	[System.Serializable]
	public class Act1Scene4 : MonoBehaviour {
		public GameObject finish;
		public GameObject landTextMesh;
		private int targetsCollected;
		
		private GameEventManager.GameEventHandler listenerDelegate;

		public void Start() {
			if (finish != null && landTextMesh != null) {
				listenerDelegate = new GameEventManager.GameEventHandler(Listener);
				GameEventManager.Subscribe(listenerDelegate);
			}	else {
				Debug.Log("Act1Scene4 not given a landTextMesh and/or a finish object");
			}
		}
		
		private void Listener(string eventName, string value) {
			if (eventName == "TargetRemoved") {
				// Only the exact third event triggers; later removals change nothing.
				if (++targetsCollected == 3) {
					finish.SetActive(true);
					((tk2dTextMesh)landTextMesh.GetComponent(typeof(tk2dTextMesh))).text = "Land";
					landTextMesh.SetActive(true);
					// The camera is looked up by tag at this moment and must exist.
					CameraFollow cameraFollow = (CameraFollow)GameObject.FindGameObjectWithTag("GameCamera").GetComponent("CameraFollow");
					cameraFollow.AddTarget(finish.transform.parent.gameObject, TargetTypes.land, true);
					cameraFollow.AddCollidable(finish.transform.parent.gameObject);
					StartCoroutine(DeactivateLandLabel());
				}
			}
		}
		
		private IEnumerator DeactivateLandLabel() {
			yield return new WaitForSeconds(2.0f);
			landTextMesh.SetActive(false);
		}
	}
}
