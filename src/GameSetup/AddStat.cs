using System;
using UnityEngine;

namespace SpaceGame.GameSetup
{
	/// <summary>
	/// Adds a stat to the current account when the player's landing gear or player collider touches
	/// this object.
	/// </summary>
	[System.Serializable]
	public class AddStat : MonoBehaviour
	{
		public string statName;
		public float statValue;
		public bool overwrite;
		public bool onTrigger;
		public bool onCollision;
		private float timeTilNextHit;
		public float delayNextHitTime = 3f;
		public bool isActive = true;

		private void OnTriggerEnter(Collider collider) {
			// Triggers have no cooldown. Every entry counts.
			if ((!isActive || !onTrigger)) {
				return;
			}
			if (collider.tag == "LandingGear" || collider.tag == "PlayerCollider") {
				RegisterStat();
			}
		}
		
		private void OnCollisionEnter(Collision collision) {
			// After a counted collision the next one counts only once delayNextHitTime has passed.
			if (isActive && Time.time >= timeTilNextHit && onCollision) {
				bool isPlayer = false;
				foreach (ContactPoint point in collision.contacts) {
					if (point.thisCollider.tag == "LandingGear" || point.otherCollider.tag == "LandingGear" || point.thisCollider.tag == "PlayerCollider" || point.otherCollider.tag == "PlayerCollider") {
						isPlayer = true;
					}
				}
				if (!isPlayer) {
					return;	
				}
				RegisterStat();
				timeTilNextHit = Time.time + delayNextHitTime;
			}
		}
		
		/// <summary>
		/// Adds to the stat, or replaces it when overwrite is set. With no current account,
		/// nothing is stored.
		/// </summary>
		private void RegisterStat() {
			Account currentAccount = GameData.GetAccount();
			if (currentAccount!=null) {
				currentAccount.AddStat(statName,statValue,overwrite);
			}
		}
	}
}
