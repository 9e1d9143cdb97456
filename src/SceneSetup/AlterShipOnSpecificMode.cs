/*
 * Overrides fuel, health and landing-gear values on the object tagged "Player" when the mode
 * action fires. Any field left at -1 is skipped.
 */
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class AlterShipOnSpecificMode : SpecificModeOnly {
		private Ship playerShip;
		
		//variables to alter
		public float fuelRate = -1;
		public float fuelMax = -1;
		public float fuel = -1;
		public float healthMax = -1;
		public float health = -1;
		public float startDamage = -1;
		public float landingGearTollerance = -1;
		
		void Awake() {
			base.Awake();
			playerShip = GameObject.FindGameObjectWithTag("Player").GetComponent<Ship>();
		}
		
		/// <summary>
		/// Maxima are set before current values. startDamage goes through TakeDamage after health
		/// is set, so the damage is taken from the new health instead of being assigned.
		/// </summary>
		protected override void Action(string eventName) {
			if(fuelRate != -1) {
				playerShip.fuelRate = fuelRate;
			}
			if(fuelMax != -1) {
				playerShip.fuelMax = fuelMax;
			}
			if(fuel != -1) {
				playerShip.fuel = fuel;
			}
			if(healthMax != -1) {
				playerShip.healthMax = healthMax;
			}
			if(health != -1) {
				playerShip.health = health;
			}
			if(startDamage != -1) {
				playerShip.TakeDamage(startDamage);
			}
			if(landingGearTollerance != -1) {
				playerShip.landingGearTollerance = landingGearTollerance;
			}
		}
	}
}
