/*
 * Leads the player between platforms in response to game events. Start finds the MainText mesh and
 * subscribes only if it exists. PlatformMiddle shows a message and activates the right platform;
 * PlatformRight shows another message and activates the left one. Each message is hidden two
 * seconds later.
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
	public class Tutorial3_1 : MonoBehaviour {
		public GameObject rightPlatform;
		public GameObject leftPlatform;
		GameEventManager.GameEventHandler listenerDelegate;
		tk2dTextMesh textMesh;
		
		// Use this for initialization
		public void Start () {
			GameObject textMeshObject = GameObject.Find("MainText");
			
			// Register the object
			if(textMeshObject == null) {
				Debug.LogError("Tutorial3_1 could not find the main text mesh Find(MainText)");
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
			if(eventName == "PlatformMiddle") {
				textMesh.text = "Now over here!";
				textMesh.gameObject.SetActive(true);
				StartCoroutine(TurnOffText());
				rightPlatform.SetActive(true);
			}
			if(eventName == "PlatformRight") {
				textMesh.text = "Quck! Over There!";
				textMesh.gameObject.SetActive(true);
				StartCoroutine(TurnOffText());
				leftPlatform.SetActive(true);
			}
		}
				
		/// <summary>
		/// Each message starts its own timer and none are cancelled. So if a second message appears
		/// less than 2 s after the first, it is hidden when the first timer ends.
		/// </summary>
		IEnumerator TurnOffText () {		
			yield return new WaitForSeconds(2f);		
			textMesh.gameObject.SetActive(false);
		}
	}
}
}
