/*
 * Jitters this transform's x and y position, and its rotation around the rotation it had in Start,
 * with intensity decaying every LateUpdate until it reaches zero. At that point the shake ends and
 * the rotation optionally snaps back. ShakeMe either starts a shake or, while one is running, adds
 * to the current intensities.
 */
using UnityEngine;

namespace SpaceGame.Effects {
	public class Shake : MonoBehaviour {
		public float shakeDecay = 0.03f;
		public float shakeIntensity = 1f;
		public float defaultRotationIntensity = 0.01f;
		public float shakePercentIntensify = 2f;
		public bool snapBackRotation = true;
		
		private float currentShakeDecay;
		private float currentShakeIntensity;
		private float currentRotationIntensity;
		private Quaternion originalRotation;
		
		private bool isShaking;
		
		void Start() {
			originalRotation = transform.rotation;
		}
		
		void LateUpdate() {
			if(currentShakeIntensity > 0) {
				// Offsets accumulate on the current position rather than a rest position, and only
				// the rotation is ever restored.
				Vector3 newPos = transform.position + (UnityEngine.Random.insideUnitSphere * currentShakeIntensity);
				Vector3 curPos = transform.position;
				newPos.z = curPos.z;
				transform.position = newPos;
				// Rotation decays at the same rate as position, so it can reach zero first and
				// stop while position still shakes.
				if(currentRotationIntensity > 0) {
					// A random amount is added straight to the z component of the quaternion
					// captured in Start, ignoring any rotation set since then.
					transform.rotation = new Quaternion(originalRotation.x,
					                                    originalRotation.y,
					                                    originalRotation.z + UnityEngine.Random.Range(-currentRotationIntensity,
					                                                                                  currentRotationIntensity),
					                                    originalRotation.w);
				}
				// Decay is per frame, not per second. With the defaults, intensity 1 minus 0.045
				// per frame lasts about 23 frames.
				currentShakeIntensity -= currentShakeDecay;
				currentRotationIntensity -= currentShakeDecay;
			} else if(isShaking) {
				isShaking = false;
				currentShakeIntensity = currentRotationIntensity = 0f;
				if(snapBackRotation) {
					transform.rotation = originalRotation;
				}
			}
		}
		
		public void ShakeMe() {
			ShakeMe(1f, defaultRotationIntensity);
		}
		
		public void ShakeMe(float shakePercentage) {
			ShakeMe(shakePercentage, defaultRotationIntensity);
		}
		
		public void ShakeMe(float shakePercentage, float rotationalShake) {
			if(!isShaking) {
				isShaking = true;
				currentShakeIntensity = shakeIntensity * shakePercentage;
				// Decay is fixed only when a shake starts. Calls during a shake raise the
				// intensities and so lengthen it.
				currentShakeDecay = shakeDecay * 1.5f;
				currentRotationIntensity = rotationalShake * shakePercentage;
			} else {
				currentShakeIntensity += shakeIntensity * shakePercentage;
				currentRotationIntensity += rotationalShake * shakePercentage;				
			}
			
		}
	}
}
