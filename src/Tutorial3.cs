/*
 * Shows landing and take-off prompts in response to game events. Start finds the MainText mesh and
 * subscribes only if it exists, since both coroutines write to it. Timer2 types out a landing hint
 * and PlanetTrigger shows a take-off message; each turns the text on and hides it after its delay.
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
	public class Tutorial3 : MonoBehaviour {
		GameEventManager.GameEventHandler listenerDelegate;
		tk2dTextMesh textMesh;
		
		// Use this for initialization
		public void Start () {
			GameObject textMeshObject = GameObject.Find("MainText");
			
			// Register the object
			if(textMeshObject == null) {
				Debug.LogError("Tutorial3 could not find the main text mesh Find(MainText)");
			} else {
				textMesh = (tk2dTextMesh) textMeshObject.GetComponent(typeof(tk2dTextMesh));
			}
			
			// Arm the listener if the text mesh is found
			if(textMeshObject != null) {
				Debug.Log("Registering Tutorial3 listener");
				listenerDelegate = new GameEventManager.GameEventHandler(Listener);
				GameEventManager.Subscribe(listenerDelegate);	
			}
		}
		
		protected void Listener (string eventName, string value) {
			if(eventName == "Timer2") {
				StartCoroutine(Softly());
			}
			// Take off signal
			if(eventName == "PlanetTrigger") {
				StartCoroutine(TakeOff());
			}
		}
		
		/// <summary>
		/// Types out the landing message a letter at a time
		/// </summary>
		IEnumerator Softly () {
			string landSoftly = "Land (Softly)";
			textMesh.gameObject.SetActive(true);
			
			// Typing starts at 5 characters and adds one every 0.15 s up to all 13. That is 9
			// steps, about 1.35 s in all, before the 2 s hold.
			int stringLength = 5;
			while(stringLength <= landSoftly.Length) {
				textMesh.text = landSoftly.Substring(0, stringLength);
				yield return new WaitForSeconds(0.15f);
				stringLength ++;									
			}
						
			yield return new WaitForSeconds(2f);		
			textMesh.gameObject.SetActive(false);
		}
		
		IEnumerator TakeOff() {
			textMesh.gameObject.SetActive(true);
			textMesh.text = "Take Off!";
			yield return new WaitForSeconds(2f);
			
			textMesh.gameObject.SetActive(false);
		}
	}
}
}
