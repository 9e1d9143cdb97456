/*
 * Slides every object tagged "Parallax" on layer 11 in response to the followed object's movement,
 * which defaults to the object tagged "Player". Each FixedUpdate takes that object's displacement
 * since the last step. It then eases each layer toward an offset scaled by the axis multipliers
 * and by the inverse of the layer's z, so layers with larger z move less.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SpaceGame.Effects {
	public class Parallax : MonoBehaviour {
		private const int PARALLAXLAYER = 11;
		
		[SerializeField] public float parallaxMultiplierX = -3f;
		public float parallaxMultiplierY = -1f;
		public float panRate = 1.5f;
		public GameObject followedObject;
		
		private Vector3 lastPosition;
		private List<GameObject> parallaxObjects = new List<GameObject>();
		
		void Start() {
			GameObject[] allObjects = GameObject.FindGameObjectsWithTag("Parallax");
			foreach(GameObject go in allObjects) {
				if(go.layer == PARALLAXLAYER) {
					parallaxObjects.Add(go);
				}
			}
			
			if(followedObject == null) {
				followedObject = GameObject.FindGameObjectWithTag("Player");
				if(followedObject != null) {
					Debug.Log("Setting parallax followed object to " + followedObject.name);
				} else {
					Debug.Log("Could not find object with the player tag");
				}
			}
			
			lastPosition = followedObject.transform.position;
		}
		
		void FixedUpdate() {
			Vector3 dif = followedObject.transform.position - lastPosition;
			lastPosition = followedObject.transform.position;
			
			foreach(GameObject go in parallaxObjects) {
				// Example: at z 10 with dif.x 2 and multiplier -3, the target shifts by -0.6 in x.
				// Lerp with t = deltaTime × panRate, for example 0.02 × 1.5 = 0.03, moves 0.018 of
				// it this step.
				float multiplier = 1/go.transform.position.z;
				go.transform.position = Vector3.Lerp(go.transform.position,
				                                     new Vector3(go.transform.position.x + (dif.x * parallaxMultiplierX * multiplier),
				                                                 go.transform.position.y + (dif.y * parallaxMultiplierY * multiplier),
				                                                 go.transform.position.z),
				                                     Time.deltaTime * panRate);
			}
		}
	}
}
