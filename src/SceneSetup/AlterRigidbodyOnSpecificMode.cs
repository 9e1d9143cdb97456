/*
 * Sets this object's Rigidbody mass when the mode action fires. RequireComponent ensures the
 * Rigidbody exists.
 */
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	[RequireComponent (typeof(Rigidbody))]
	public class AlterRigidbodyOnSpecificMode : SpecificModeOnly {
		//variables to alter
		public float mass = -1;

		
		void Awake() {		
			base.Awake();
		}
		
		protected override void Action(string eventName) {
			// -1 keeps the current mass.
			if(mass != -1) {
				rigidbody.mass = mass;
			}
		}
	}
}
