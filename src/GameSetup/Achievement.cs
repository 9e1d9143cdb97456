/*
 * Holds an achievement's name and the minimum value each named account stat must reach for the
 * achievement to be earned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameSetup{
	[System.Serializable]
	public class Achievement {
		public const float ACHIEVEMENTACHIEVED = 1;
		public const float ACHIEVEMENTLOCKED = -1;
		public string name;
		public Dictionary<string,float> statsRequired = new Dictionary<string, float>();

		public Achievement (string n, Dictionary<string,float> sR) {
			this.name = n;
			this.statsRequired = sR;
		}
	}
}
