/*
 * Shows a flee label for two seconds each time a "Platform2" event arrives; without an assigned
 * label it does not subscribe.
 */
using UnityEngine;
using System.Collections;
using SpaceGame.Events;

namespace SpaceGame.SingleUse.Act1 {
	
	[System.Serializable]
	public class Act1Scene6 : MonoBehaviour {
		public GameObject fleeTextMesh;
		
		private GameEventManager.GameEventHandler listenerDelegate;
		
		public void Start() {
			if (fleeTextMesh != null) {
				listenerDelegate = new GameEventManager.GameEventHandler(Listener);
				GameEventManager.Subscribe(listenerDelegate);
			}	else {
				Debug.Log("Act1Scene6 not given a fleeTextMesh and/or a finish object");
			}
		}
		
		private void Listener(string eventName, string value) {
			if (eventName == "Platform2") {
				fleeTextMesh.SetActive(true);
				StartCoroutine(DeactivateFleeLabel());
			}
		}
		
		/// <summary>
		/// Waits two seconds of scaled time, so a pause keeps the label on screen.
		/// </summary>
		private IEnumerator DeactivateFleeLabel() {
			yield return new WaitForSeconds(2.0f);
			fleeTextMesh.SetActive(false);
		}
	}
}
