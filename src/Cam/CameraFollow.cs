using System.Collections.Generic;

using UnityEngine;

namespace SpaceGame.Cam {
	/// <summary>
	/// Keeps the game camera centred on the player. With zoomDynamically the view eases out to
	/// show the farthest active target or collidable; the zoom spheres the player is in add their
	/// amounts on top.
	/// </summary>
	public class CameraFollow : MonoBehaviour {
		public bool zoomDynamically;
		public float zoomDistanceRatio = 0.6f;
		public float zoomMin = 10f;
		public float zoomMax = 100f;
		public float zoomRate = 2f;
		public bool useZoomedOutIcon;
		public bool useIcon;
		
		private List<TargetedObject> targets = new List<TargetedObject>();
		private List<GameObject> collidables = new List<GameObject>();
		private List<float> zoomSphereAmounts = new List<float>();
		private Camera cam;
		private float baseSize;
		private bool paused;
		
		void Awake() {
			cam = GetComponent<Camera>();
			baseSize = cam.orthographicSize;
		}
		
		void LateUpdate() {
			if(paused) {
				return;
			}
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if(player == null) {
				return;
			}
			Vector3 playerPosition = player.transform.position;
			transform.position = new Vector3(playerPosition.x, playerPosition.y, transform.position.z);
			
			float size = baseSize;
			if(zoomDynamically) {
				size = Mathf.Clamp(zoomDistanceRatio * FarthestDistance(playerPosition), zoomMin, zoomMax);
			}
			foreach(float amount in zoomSphereAmounts) {
				size += amount;
			}
			cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, size, Time.deltaTime * zoomRate);
		}
		
		private float FarthestDistance(Vector3 from) {
			float farthest = 0f;
			foreach(TargetedObject target in targets) {
				if(target.active && target.gameObject != null && target.gameObject.activeInHierarchy) {
					farthest = Mathf.Max(farthest, Vector3.Distance(from, target.gameObject.transform.position));
				}
			}
			foreach(GameObject collidable in collidables) {
				if(collidable != null && collidable.activeInHierarchy) {
					farthest = Mathf.Max(farthest, Vector3.Distance(from, collidable.transform.position));
				}
			}
			return farthest;
		}
		
		public void AddTarget(GameObject go) {
			AddTarget(go, TargetTypes.land, true);
		}
		
		public void AddTarget(GameObject go, TargetTypes type, bool active) {
			targets.Add(new TargetedObject(go, type, active));
		}
		
		public void RemoveTarget(GameObject go) {
			targets.RemoveAll(delegate(TargetedObject x) {
				return x.gameObject == go;
			});
		}
		
		public void RemoveAllTargets() {
			targets.Clear();
		}
		
		public void AddCollidable(GameObject go) {
			collidables.Add(go);
		}
		
		public void RemoveCollidable(GameObject go) {
			collidables.Remove(go);
		}
		
		public void Pause() {
			paused = true;
		}
		
		public void Unpause() {
			paused = false;
		}
		
		/// <summary>
		/// A sphere's amount is kept once, however many of the player's colliders enter it, so one
		/// removal releases it wholly.
		/// </summary>
		public void AddZoomSphereTarget(float amount, bool showIcon) {
			if(!zoomSphereAmounts.Contains(amount)) {
				zoomSphereAmounts.Add(amount);
			}
			useIcon = showIcon;
		}
		
		/// <summary>
		/// Removes that amount; nothing when there is none.
		/// </summary>
		public void RemoveZoomSphereTarget(float amount) {
			zoomSphereAmounts.Remove(amount);
			if(zoomSphereAmounts.Count == 0) {
				useIcon = false;
			}
		}
	}
}
