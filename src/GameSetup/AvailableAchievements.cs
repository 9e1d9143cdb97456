/*
 * Builds a new list of the built-in achievements on each call.
 */
using System.Collections.Generic;

namespace SpaceGame.GameSetup {
	[System.Serializable]
	public static class AvailableAchievements {

		public static List<Achievement> GetAvailableAchievements() {
			List<Achievement> achievements = new List<Achievement>();
			Dictionary<string,float> statReqs;
			
			// Each achievement gets its own dictionary, so requirements are not shared between
			// them.
			statReqs = new Dictionary<string, float>();
			statReqs.Add("ConeHit", 5);
			achievements.Add(new Achievement("Trail Blazer",statReqs));

			statReqs = new Dictionary<string, float>();
			statReqs.Add("Graduated", 1);
			achievements.Add(new Achievement("A Bright Future",statReqs));
			return achievements;
		}
	}
}
