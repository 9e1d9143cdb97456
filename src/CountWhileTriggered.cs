using UnityEngine;
using System.Collections;
using SpaceGame.GameObjects;
using SpaceGame.Events;
using SpaceGame.SceneSetup;

namespace SpaceGame {
	using HashTable = System.Collections.Hashtable;
	
namespace SingleUse.DriversEd {	
	/*
	 * This script counts down while the player is in the trigger, if they
	 * leave the trigger it resets.  When the counter reaches zero it fires
	 * an event that other scripts can listen for
	 */
	[System.Serializable]
	public class CountWhileTriggered : MonoBehaviour {
		public tk2dTextMesh counterText;
		// Number of times the timer should fire, default is 1
		public int timesToRegister = 1;
		// Time in seconds to countdown
		public float timeToCollide = 3f;
		// Sound to play a boop to teach which way
		public AudioClip boop;
		// Sound to play when the countdown completes
		public AudioClip congrats;
		
		private float timeLeft;
		private float lastTimeLeft;
		/// <summary>
		/// This counts the player colliders currently inside the trigger, since a ship can enter
		/// with both the body and the landing gear.
		/// </summary>
		private float playerObjectsIn = 0f;
		private MeshRenderer meshRenderer;
		
		// Use this for initialization
		void Start () {
			lastTimeLeft = timeToCollide;
			timeLeft = timeToCollide;
			meshRenderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		}
		
		// Update is called once per frame
		void Update () {
			// The count only runs while at least one player collider is inside, at least one
			// registration is left, and time remains.
			if(playerObjectsIn > 0f && timesToRegister > 0 && timeLeft > 0f) {
				timeLeft -= Time.deltaTime;
				if(timeLeft <= 0f) {
					// Each completion uses up one registration; once none are left, the enter and
					// exit handlers do nothing, so the pad stays finished.
					timesToRegister--;
					timeLeft = 0f;
					counterText.text = string.Empty;
					// The event is named after this GameObject, so listeners have to match on that
					// name.
					GameEventManager.Publish(this.name, string.Empty);
					counterText.gameObject.SetActive(false);
					// Play a congrats sound
					TwoDSoundPlayer.Play(congrats, 1f);
				}
				else {
					counterText.text = Mathf.Floor(timeLeft).ToString();
					
					// This is true only on the frame the time drops below a whole second. For
					// example, from 2.1 to 1.98 it is true because 1.98 is less than 2, so one
					// boop plays per second.
					if(timeLeft < Mathf.Floor(lastTimeLeft)) {
						
						// Play a congrats sound
						if(timeLeft <= 0f) {
							TwoDSoundPlayer.Play(congrats, 1f);
						} else {						
							TwoDSoundPlayer.Play(boop, 1f);
						}
					}
				}
				
				// Change the color of the floor
				MeshRenderer mr = (MeshRenderer) GetComponent(typeof(MeshRenderer));
				if(mr != null) {
					Color goal = Color.green;
					// The pad is split into thirds. With timeToCollide at 3, it shows red at 2 or
					// more, yellow from 1 up to 2, and green below 1.
					float step = timeToCollide * 0.333f;					
					
					if(timeLeft >= (step * 2)) {
						goal = Color.red;
					} else if (timeLeft >= step) {
						goal = Color.yellow;
					} else {
						goal = Color.green;
					}
					
					// The colour blends toward the goal at twice deltaTime per frame, so the floor
					// fades instead of snapping to the new colour.
					mr.material.color = new Color(
						Mathf.Lerp(mr.material.color.r, goal.r, Time.deltaTime * 2f),
						Mathf.Lerp(mr.material.color.g, goal.g, Time.deltaTime * 2f),
						Mathf.Lerp(mr.material.color.b, goal.b, Time.deltaTime * 2f)
					);
				}
			
			
				lastTimeLeft = timeLeft;
			}
		}
		
		void OnTriggerEnter (Collider triggerObject) {
			if(timesToRegister > 0) {
				if(triggerObject.tag == "PlayerCollider" || triggerObject.tag == "LandingGear") {
					if(playerObjectsIn == 0f) {
						counterText.text = timeLeft.ToString();
						// Play a boop
						TwoDSoundPlayer.Play(boop, 1f);
					}
					playerObjectsIn ++;
				}
			}
		}
		
		void OnTriggerExit (Collider triggerObject) {
			if(timesToRegister > 0) {
				if(triggerObject.tag == "PlayerCollider" || triggerObject.tag == "LandingGear") {
				
					// The count never goes below zero, so an exit with no matching enter only logs
					// a message.
					if(playerObjectsIn > 0f) {
						playerObjectsIn --;
						if(playerObjectsIn == 0f) {						
							// Set the clock back
							timeLeft = timeToCollide;
							counterText.text = timeLeft.ToString();
							counterText.gameObject.SetActive(true);
							meshRenderer.material.color = Color.red;
						}
					} else {
						Debug.Log("Somehow more player objects have left then went in");
					}
				}
			}
		}
	}
}	
}
