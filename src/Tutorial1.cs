/*
 * Scripts a turning tutorial around two trigger events. Start looks up the player's Ship and the
 * MainText mesh and subscribes to game events only when both are found. A LeftTrigger event
 * praises the player, straightens the ship and reveals the right trigger, then after two seconds
 * spins the ship right. A RightTrigger event straightens the ship again, then after two seconds
 * pushes it forward and two seconds later hides the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpaceGame.GameObjects;
using SpaceGame.Events;

namespace SpaceGame {
	using HashTable = System.Collections.Hashtable;

namespace SingleUse.Tutorial {	
	[System.Serializable]
	public class Tutorial1 : MonoBehaviour {
		GameEventManager.GameEventHandler listenerDelegate;
		tk2dTextMesh textMesh;
		Ship playerShip;
		public GameObject rightTrigger;
		
		
		// Use this for initialization
		public void Start () {
			GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
			
			if(playerObject == null) {
				Debug.LogError("Tutorial1 could not find the player's ship FindGameObjectWithTag(Player)");
			} else {
				playerShip = (Ship) playerObject.GetComponent(typeof(Ship));
			}

			GameObject textMeshObject = GameObject.Find("MainText");
			
			if(textMeshObject == null) {
				Debug.LogError("Tutorial1 could not find the main text mesh Find(MainText)");
			} else {
				textMesh = (tk2dTextMesh) textMeshObject.GetComponent(typeof(tk2dTextMesh));
			}
			
			// Arm the listener if both objects are found
			if(textMeshObject != null && playerObject != null) {
				Debug.Log("Registering Tutorial1 listener");
				listenerDelegate = new GameEventManager.GameEventHandler(Listener);
				GameEventManager.Subscribe(listenerDelegate);	
			}
		}
		
		protected void Listener (string eventName, string value) {
			if(eventName == "LeftTrigger") {
				textMesh.text = "Hazzaaah!";
				StartCoroutine(TurnRight());
			} else if (eventName == "RightTrigger") {
				textMesh.text = "Woohoo!";
				StartCoroutine(GoForward());
			}
		}
		
		IEnumerator TurnRight()
		{			
			playerShip.playerRotateLeftAcceleration = 0;
			// Sets the rotation to (0, 1, 0) degrees, replacing whatever turn the ship had made.
			playerShip.transform.eulerAngles = Vector3.up;
			rightTrigger.SetActive(true);
			yield return new WaitForSeconds(2f);
		
			// Turn the ship to the right
			playerShip.playerRotateLeftAcceleration = 0;
			// Left acceleration is zeroed again after the wait, so only the right turn applies
			// from here.
			playerShip.playerRotateRightAcceleration = 100;
			textMesh.text = "Turn Right";
		}
		
		IEnumerator GoForward()
		{		
			playerShip.playerRotateRightAcceleration = 0;
			playerShip.transform.eulerAngles = Vector3.up;
			yield return new WaitForSeconds(2f);
			
			// Move the ship forward
			playerShip.currentForwardAcceleration = 0.3f;
			textMesh.text = "Go Forward";
			yield return new WaitForSeconds(2f);
			
			textMesh.gameObject.SetActive(false);
		}
	}
}
}
