/*
 * Applies drag that depends on altitude to rigidbodies inside a spherical atmosphere trigger
 * parented to a body, and attaches a particle effect to them while they are slowed. Start measures
 * the parent's world radius and the thickness of the shell from its surface to this collider's
 * edge. OnTriggerStay turns the distance above the surface into a drag force and drives the
 * effect. OnTriggerExit zeroes the rigidbody's drag, stops emission and destroys the effect once
 * the particle system's duration has passed.
 */
using UnityEngine;

using System.Collections;

namespace SpaceGame.Effects {
	public class Atmosphere : MonoBehaviour {
		private GameObject atmosphereEffect;
		
		private SphereCollider myCollider;
		private int parentColliderID;
		private float parentRadius;
		private float distanceFromSurfaceToSpace;
		public float dragMagicMultiplier = 5f;
		public float effectRateMultiplier = 100000;
		public float effectSizeMultiplier = 25000;
		
		void Start() {
			atmosphereEffect = transform.FindChild("AtmosphereEffect").gameObject;
			myCollider = transform.GetComponent<SphereCollider>();
				
			Transform parent = transform.parent;
			if(parent != null) {
				// These values are set only when a parent exists; otherwise they stay 0.
				parentColliderID = parent.gameObject.collider.GetInstanceID();
				SphereCollider parentCollider = parent.GetComponent<SphereCollider>();
				// Only the x scale converts collider radii to world units. For example, a parent
				// radius of 0.5 at scale 200 gives 100, and an atmosphere radius of 0.75 at scale
				// 200 gives a shell 50 thick.
				parentRadius = parentCollider.radius * parentCollider.transform.lossyScale.x;
				distanceFromSurfaceToSpace = myCollider.radius*transform.lossyScale.x - parentRadius;
			} 
		}
		
		void OnTriggerExit(Collider collider) {
			if(collider.rigidbody != null && collider.tag != "LandingGear") {
				collider.rigidbody.drag = 0;
			}
			
			// The effect is found by the "(Clone)" name that Instantiate gives it in
			// OnTriggerStay. Emission drops to 0 so particles already emitted can play out before
			// the object is destroyed.
			Transform getRidOfEffect = collider.transform.FindChild("AtmosphereEffect(Clone)");
			if(getRidOfEffect != null) {
				Debug.Log(getRidOfEffect.name);
				ParticleSystem pSystem = (ParticleSystem)getRidOfEffect.gameObject.GetComponent(typeof(ParticleSystem));
				pSystem.emissionRate = 0;
				StartCoroutine(DestroyAtmosphereEffect(pSystem.duration, pSystem.gameObject));
			}
		}
		
		void OnTriggerStay(Collider collider) {
			Rigidbody rigidbodyToMove;
			// A player collider moves its parent's rigidbody. Landing gear, colliders without a
			// rigidbody and the parent body's own collider are ignored.
			if(collider.tag == "PlayerCollider") {
				rigidbodyToMove = collider.transform.parent.rigidbody;
			} else if( 
				 collider.tag == "LandingGear" ||
				collider.rigidbody == null ||
				collider.GetInstanceID() == parentColliderID
			) {
				return;
			} else {
				rigidbodyToMove = collider.rigidbody;
			}

			// Get the distance between the current object and it's parent object's surface
			float distFromSurface = Vector3.Distance(collider.transform.position, transform.position) - parentRadius;
			
			// drag = percentOrbitRadius^2U
			float drag = Mathf.Pow(1 - (distFromSurface/distanceFromSurfaceToSpace), 2) * dragMagicMultiplier;
			
			// get the velocity difference
			float velocityDif = (rigidbodyToMove.velocity - rigidbody.velocity).magnitude;
			
			// Find the magnitude of drag force
			float dragForceMagnitude = 0.5f * drag * (velocityDif * velocityDif);
			
			// Invert the objects velocity to get the drag force direction
			Vector3 dragForceDir = rigidbodyToMove.velocity.normalized * -1;
			// Drag falls quadratically from dragMagicMultiplier at the surface to 0 at the outer
			// edge. The force is 0.5 × drag × v², where v is the speed relative to this object's
			// rigidbody, and it pushes against the body's own velocity. Example: shell 50, 25
			// above the surface, multiplier 5 gives drag 1.25; a relative speed of 4 then gives a
			// force of 10.
			if(dragForceMagnitude > 0) {
				Debug.DrawRay(transform.position, rigidbody.velocity, Color.blue);
				Debug.DrawRay(collider.transform.position, rigidbodyToMove.velocity, Color.green);
				Debug.DrawRay(collider.transform.position, dragForceDir * dragForceMagnitude, Color.magenta);
				
				if(atmosphereEffect != null) {
					Transform childEffect = collider.transform.FindChild("AtmosphereEffect(Clone)");
					if(childEffect == null) {
						// The first frame with drag only spawns the effect, one unit along the
						// collider object's local z. Later frames then scale the existing copy.
						GameObject inst = (GameObject)Instantiate(atmosphereEffect);
						inst.transform.parent = collider.gameObject.transform;
						inst.transform.localPosition = new Vector3(0, 0, 1f);
						inst.SetActive(true);
					} else {
						ParticleSystem pSystem = (ParticleSystem)childEffect.gameObject.GetComponent(typeof(ParticleSystem));
						float rate = (dragForceMagnitude*effectRateMultiplier);
				        // The emission rate is capped at 50, while the start size scales with the
				        // force without a cap.
				        pSystem.emissionRate = (rate < 50)? rate:50;
				        pSystem.startSize = (dragForceMagnitude*effectSizeMultiplier);
					}
				}
				
				rigidbodyToMove.AddForce(dragForceDir * dragForceMagnitude);
			}
		}
		
		IEnumerator DestroyAtmosphereEffect(float delay, GameObject pSystem) {
			yield return new WaitForSeconds(delay);
			Debug.Log("Destroying");
			Destroy(pSystem);
		}
	}
}
