/*
 * On its first physics step only, gives the rigidbody an impulse torque about its local z. If
 * either push is nonzero, it also applies a force in world or local space, chosen by global.
 */
using System;

using UnityEngine;

namespace SpaceGame.Effects {
	[Serializable][RequireComponent(typeof(Rigidbody))]
	public class Spin : MonoBehaviour {
		public float torqueZ;
		public float pushX;
		public float pushY;
		public bool global;
		
		private bool runOnce = true;
		
		void FixedUpdate() {
			if(runOnce) {
				Vector3 torqueVector = new Vector3(0, 0, torqueZ);
				if(pushX != 0 || pushY != 0) {
					if(global) {
						// The push uses the default force mode, so it acts for that single step
						// only.
						rigidbody.AddForce(new Vector3(pushX, pushY, 0));
					} else {
						rigidbody.AddRelativeForce(new Vector3(pushX, pushY, 0));
					}
				}
				rigidbody.AddRelativeTorque(torqueVector, ForceMode.Impulse);
				runOnce = false;
			}
		}
	}
}
