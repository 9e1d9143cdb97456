/*
 * Compares an account's stats with achievement requirements and returns the newly earned ones. It
 * records each one as a stat named after the achievement with value 1, so it is skipped later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceGame.GameSetup{
	public static class AchievementManager {
		public const string OVERWRITEEVENTSTRING = "OVERWRITE:";

		public static List<Achievement> Reconcile(Account account) {
			// Checks every achievement from GameData with no stat filter.
			return AchievementManager.Reconcile(GameData.GetAvailableAchievements(), account, string.Empty);
		}

		public static List<Achievement> Reconcile(List<Achievement> availableAchievements, Account account, string statName) {
			List<Achievement> reconciled = new List<Achievement>();
			Dictionary<string,float> acitveStats = account.GetStats();
			foreach (Achievement avAch in availableAchievements) {
				Debug.Log("AchManager looking at availableAch: " + avAch.name);
				if (acitveStats.ContainsKey(avAch.name) && acitveStats[avAch.name] >= Achievement.ACHIEVEMENTACHIEVED) {
					Debug.Log("Account already has achievement: " + avAch.name);
					continue;
				} else if (statName != string.Empty && !avAch.statsRequired.ContainsKey(statName)) {
					Debug.Log("Account doesn't have a stat for " + statName);
					continue;
				} else {
					bool addIt = true;
					// Every required stat must exist and be at least its threshold. For example,
					// ConeHit 5 is met at 5.
					foreach (string key in avAch.statsRequired.Keys) {
						if (!acitveStats.ContainsKey(key)) {
							addIt = false;
							Debug.Log("Account doesn't have the required stat: " + key);
							break;
						} else {
							if (acitveStats[key]<avAch.statsRequired[key]) {
								addIt = false;	
								Debug.Log(key + " " + acitveStats[key] + " < " + avAch.statsRequired[key]);
								break;
							}
						}
					}
					if (addIt) {
						reconciled.Add(avAch);
						// Overwrites rather than adds, so the flag stays exactly 1.
						account.AddStat(avAch.name, Achievement.ACHIEVEMENTACHIEVED, true);
					}
				}
			}
			return reconciled;
		}
	}
}
