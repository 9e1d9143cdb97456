/*
 * Shows a find-the-target prompt once the player has stayed nearly still. Start looks up the Ship
 * and the MainText mesh. Update adds up the time the ship's speed stays under 5 and resets that
 * total whenever the speed rises. Once the total exceeds timeToStop, stage moves to 1 and the
 * Stopped coroutine shows a message, reveals the target and hides the text four seconds later.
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
	public class Tutorial2 : MonoBehaviour {
		tk2dTextMesh textMesh;
		Ship playerShip;
		public GameObject target;
		private int stage = 0;
		// The time the player must stay stopped before the message shows
		public float timeToStop = 2f;
		private float timeStopped;
		// Use this for initialization
		public void Start () {
			GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
			
			if(playerObject == null) {
				Debug.LogError("Tutorial3 could not find the player's ship FindGameObjectWithTag(Player)");
			} else {				
				playerShip = (Ship) playerObject.GetComponent(typeof(Ship));
			}

			GameObject textMeshObject = GameObject.Find("MainText");
			
			if(textMeshObject == null) {
				Debug.LogError("Tutorial3 could not find the main text mesh Find(MainText)");
			} else {
				textMesh = (tk2dTextMesh) textMeshObject.GetComponent(typeof(tk2dTextMesh));
			}	
		}
		
		void Update () {
			// Check for the player stopping		
			if(stage == 0) {
				if(playerShip.rigidbody.velocity.magnitude < 5f) {
					timeStopped += Time.deltaTime;			
					// Example: with timeToStop at 2 and 60 fps, about 121 slow frames in a row are
					// needed. Setting stage to 1 then stops this check, so the coroutine starts
					// only once.
					if(timeStopped > timeToStop) {
						// Activate message
						stage = 1;
						StartCoroutine(Stopped());
					}
				} else {
					timeStopped = 0f;
				}
			}
		}
		
		IEnumerator Stopped()
		{			
			textMesh.gameObject.SetActive(true);
			textMesh.text = "Hoorah!";
			yield return new WaitForSeconds(2f);
			textMesh.text = "Find Target";
			target.SetActive(true);
			yield return new WaitForSeconds(2f);
			
			textMesh.gameObject.SetActive(false);
		}
	}
}
}
