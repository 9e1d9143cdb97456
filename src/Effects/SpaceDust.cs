/*
 * Keeps this particle system at the position of the object tagged "Player" plus its velocity, and
 * scales emission with that ship's speed.
 */
using System;

using UnityEngine;

namespace SpaceGame.Effects {
	[Serializable]
	public class SpaceDust : MonoBehaviour {
		private GameObject playerShip;
		
		private ParticleSystem partSys;
		public float emissionRateMultiplier = 0.05f;
		public float emissionRateMin = 8f;
		public float emissionRateMax = 50f;
		
		void Start() {
			playerShip = GameObject.FindGameObjectWithTag("Player");
			partSys = (ParticleSystem)gameObject.GetComponent(typeof(ParticleSystem));
	    }
		
		void FixedUpdate() {
			transform.position = playerShip.transform.position + playerShip.rigidbody.velocity;
			// For example, speed 400 × 0.05 gives 20, which is within 8..50; speed 100 gives 5,
			// which is raised to 8.
			partSys.emissionRate = Mathf.Clamp(playerShip.rigidbody.velocity.magnitude*emissionRateMultiplier, emissionRateMin, emissionRateMax);
		}
	}
}
