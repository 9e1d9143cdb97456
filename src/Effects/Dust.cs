/*
 * Spawns a dust burst at each point where this particle system hits an object that has a
 * "DustEffect" child. Each copy is parented to the hit object and destroyed after its start
 * lifetime. Objects without that child, and the object tagged "Player" when Awake ran, are
 * recorded by instance ID so later hits on them return at once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SpaceGame.Effects {
	public class Dust : MonoBehaviour {
		private List<int> skipList = new List<int>();
		/// <summary>
		/// This buffer is reused for every query, and GetCollisionEvents fills it with at most 1000
		/// events.
		/// </summary>
		private ParticleSystem.CollisionEvent[] collisionEvents = new ParticleSystem.CollisionEvent[1000];
		
		void Awake() {
			GameObject ship = GameObject.FindGameObjectWithTag("Player");
			if(ship != null) {
				skipList.Add(ship.GetInstanceID());
			}
		}
		
		void OnParticleCollision(GameObject other) {
			if(skipList.Contains(other.GetInstanceID())) {
				return;
			}

			Transform dustParticles = other.transform.FindChild("DustEffect");
			
			if(dustParticles != null) {
				int numCollisions = particleSystem.GetCollisionEvents(other, collisionEvents);
				for(int i = 0; i < numCollisions; i++) {
					// Copies sit at the hit's x and y, with z fixed at -2.
					GameObject inst = (GameObject)Instantiate(dustParticles.gameObject, new Vector3(collisionEvents[i].intersection.x,
					                                                                                collisionEvents[i].intersection.y,
					                                                                                -2), Quaternion.identity);
					inst.transform.parent = other.transform;
					inst.SetActive(true);
					if(!inst.particleSystem.isPlaying) {
						Debug.Log("Dust collision");
						inst.particleSystem.Play();
					}
					Destroy(inst, inst.particleSystem.startLifetime);
				}
			} else {
				skipList.Add(other.GetInstanceID());
			}
		}
	}
}
