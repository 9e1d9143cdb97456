/*
 * Counts LandedOnTop events. On the second one it activates the finish object and, two seconds
 * later, deactivates landedOnBottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpaceGame.GameObjects;
using SpaceGame.Events;

namespace SpaceGame {
	using HashTable = System.Collections.Hashtable;

namespace SingleUse.Tutorial {	
	/*
	 * Handles setup and dismantling of the Tutorial 5
	 */
	[System.Serializable]
	public class Tutorial5 : MonoBehaviour {
		GameEventManager.GameEventHandler listenerDelegate;
		public GameObject finish;
		public GameObject landedOnBottom;
		private int landingsOnBottom;
		// Use this for initialization
		void Start () {
			// Arm the listener
			listenerDelegate = new GameEventManager.GameEventHandler(Listener);
			GameEventManager.Subscribe(listenerDelegate);	
		}
		
		protected void Listener (string eventName, string value) {
			if(eventName == "LandedOnTop") {			
				// The pre-increment compared with 2 fires exactly once; the third and later
				// landings only raise the count.
				if(++landingsOnBottom == 2) {
					finish.SetActive(true);
					StartCoroutine(TurnOffBottom());
				}
			}
		}
		
		IEnumerator TurnOffBottom () {		
			yield return new WaitForSeconds(2f);
			landedOnBottom.SetActive(false);
		}
	}
}
}
