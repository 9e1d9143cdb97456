/*
 * Fires a prefab at a fixed interval from a local offset, reusing instances through a capped pool.
 * When goWord is set, shooting waits for a game event with that name. LateUpdate counts down the
 * timer and calls ShootPrefab. ShootPrefab either recycles the oldest instance and calls Reset on
 * its iResetable components, or creates a new one and registers it with the "Gravity" object. It
 * then zeroes the instance's motion, places it and pushes it along GetShotDirection, which
 * subclasses can override.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.SceneSetup;

namespace SpaceGame.Effects {
	[Serializable]
	public class ObjectShooter : MonoBehaviour {
		public GameObject objectToShoot;
		public float secondsBetweenShots = 10f;
		public float shotForce;
		public float shotTorque;
		public Vector3 startLocalPosition;
		public Vector3 angle;
		public int poolSize = 10;
		public LinkedList<GameObject> pool;
		
		private Gravity gravity;
		
		/// <summary>
		/// The timer starts at 0, so the first shot fires on the first LateUpdate once shooting is
		/// enabled.
		/// </summary>
		private float timeTilNextShot;

		private bool shooting = true;
		public string goWord = string.Empty;
		private GameEventManager.GameEventHandler listenerDelegate;

		void Awake() {
			// With a go word set, ObjectShooterListener turns shooting on when that event arrives,
			// and nothing here turns it off again.
			if(goWord != string.Empty) {
				shooting = false;
				listenerDelegate = new GameEventManager.GameEventHandler(ObjectShooterListener);
				GameEventManager.Subscribe(listenerDelegate);
			}
		}
		
		void Start() {
			// A zero angle falls back to world-forward before the direction is transformed.
			if(angle == Vector3.zero) {
				angle = Vector3.forward;
			}
			GameObject gravObj = GameObject.Find("Gravity");
			if(gravObj != null) {
				gravity = (Gravity)gravObj.GetComponent(typeof(Gravity));
			}
			this.pool = new LinkedList<GameObject>();
		}
		
		void LateUpdate() {
			if(shooting) {
				if(timeTilNextShot <= 0) {
					ShootPrefab();
					timeTilNextShot = secondsBetweenShots;
				} else {
					timeTilNextShot -= Time.deltaTime;
				}
			}
		}
		
		private void ShootPrefab() {
			GameObject objectInst;
			// Once poolSize instances exist, the oldest is reused and moved to the back, so the
			// count never grows past poolSize.
			if(pool.Count >= poolSize) {
				objectInst = pool.First.Value;
				pool.RemoveFirst();
				
				foreach(Component comp in objectInst.GetComponents<Component>()) {
					if(comp is iResetable) {
						iResetable resetable = (iResetable)comp;
						resetable.Reset();
					}
				}
				
			} else {
				objectInst = (GameObject)Instantiate(objectToShoot);
				
				// A "HasGravity" child takes precedence over "HasLimitedGravity", and they pass
				// true and false respectively. Without a Gravity object, or with neither child,
				// nothing is registered.
				if(objectInst.transform.FindChild("HasGravity") != null && gravity != null) {
					gravity.AddGravObject(objectInst, Vector3.zero, true);
				} else if(objectInst.transform.FindChild("HasLimitedGravity") != null && gravity != null) {
					gravity.AddGravObject(objectInst, Vector3.zero, false);
				}
			}
			
			objectInst.rigidbody.velocity = Vector3.zero;
			objectInst.rigidbody.angularVelocity = Vector3.zero;
			
			pool.AddLast(objectInst);
			if(!objectInst.activeSelf) {
				objectInst.SetActive(true);
			}
			objectInst.transform.position = transform.TransformPoint(startLocalPosition);
			Vector3 torque = new Vector3(0f, 0f, shotTorque);
			objectInst.rigidbody.AddRelativeTorque(torque, ForceMode.Impulse);
			// The direction is converted from this shooter's local space to world space and
			// normalised, so shotForce alone sets the strength.
			objectInst.rigidbody.AddForce(transform.TransformDirection(GetShotDirection()).normalized*shotForce);
		}

		protected void ObjectShooterListener(string eventName, string value) {
			if(eventName == goWord) {
				shooting = true;
			}
		}
		
		protected virtual Vector3 GetShotDirection() {
			return angle;
		}
	}
}
