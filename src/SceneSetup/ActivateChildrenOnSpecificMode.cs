/*
 * Keeps a hierarchy switched off until the mode action fires, then switches all of it on.
 */
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class ActivateChildrenOnSpecificMode : SpecificModeOnly {
		Transform[] children;
		
		void Awake() {
			// GetComponentsInChildren also returns this object's own Transform, so the object
			// itself is turned off here and back on in Action.
			children = GetComponentsInChildren<Transform>();
			foreach(Transform child in children) {
				child.gameObject.SetActive(false);
			}
			
			base.Awake();
		}
		
		protected override void Action(string eventName) {
			if(name=="Health")
				Debug.Log("Health activating children");
			foreach(Transform child in children) {
				child.gameObject.SetActive(true);
			}
		}
	}
}
