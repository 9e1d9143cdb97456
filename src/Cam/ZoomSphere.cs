/*
 * Keeps a camera zoom active while at least one object on the "Main" layer is inside this trigger.
 * Each qualifying entry asks CameraFollow to add the zoom and is recorded once in
 * triggeringObjects. Update and OnTriggerExit remove objects from that list, and the zoom amount
 * is released when the list empties. Start must find an object tagged "GameCamera", because every
 * path calls into camFollow.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SpaceGame.Cam {
	public class ZoomSphere : MonoBehaviour {
		public float zoomAmount;
		public List<GameObject> triggeringObjects = new List<GameObject>();
		
		private CameraFollow camFollow;
		
		public bool useIcon;
		private int affectedLayer;
		
		void Awake() {
			affectedLayer = LayerMask.NameToLayer("Main");
		}
		
		void Start() {
			GameObject camObject = GameObject.FindGameObjectWithTag("GameCamera");
			camFollow = camObject.GetComponent<CameraFollow>();
		}
		
		void Update() {
			if(triggeringObjects.Count == 0) {
				return;
			}
			
			// Objects that were destroyed or deactivated are swept out here, so the list can empty
			// even when no trigger exit arrives for them.
			List<GameObject> toDelete = triggeringObjects.FindAll(delegate(GameObject x) {
				return (x == null || !x.activeSelf);
			});
			
			foreach(GameObject go in toDelete) {
				triggeringObjects.Remove(go);
			}
			
			if(triggeringObjects.Count == 0) {
				// The early return above skips frames that start with an empty list, so this call
				// happens only on the frame the sweep empties it.
				camFollow.RemoveZoomSphereTarget(zoomAmount);	
			}
		}
		
		void OnTriggerEnter(Collider other) {
			if(other.gameObject.layer != affectedLayer || other.tag == "IgnoreZoom") {
				return;
			}
			
			// The zoom is requested on every qualifying entry, even for an object already listed.
			// The list itself stays unique by instance ID.
			camFollow.AddZoomSphereTarget(zoomAmount, useIcon);
			if(!triggeringObjects.Find(delegate(GameObject x) {
				return x.GetInstanceID() == other.gameObject.GetInstanceID();
			})) {
				triggeringObjects.Add(other.gameObject);
			}
		}
		
		void OnTriggerExit(Collider other) {
			if(other.gameObject.layer != affectedLayer) {
				return;
			}
			
			RemoveCollider(other.gameObject);
		}
		
		void RemoveCollider(GameObject go) {
			triggeringObjects.Remove(go);
			if(triggeringObjects.Count == 0) {
				Debug.Log("Unsetting zoom of " + zoomAmount);
				camFollow.RemoveZoomSphereTarget(zoomAmount);	
			}
		}
	}
}
