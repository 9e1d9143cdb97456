/*
 * Records one account's progress on a single level at one difficulty: unlock states for the normal
 * mode and five other modes, plus last, best and total results. Numeric results use -1 for
 * "nothing recorded", and Restart returns them there. The record writes and reads itself through a
 * SerializationInfo under keys built from the account id, act order, level order and difficulty
 * name. Account sums its GetScore values and reads its unlock states to decide what is playable.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime;
using UnityEngine;

namespace SpaceGame.GameSetup {
	public class AccountScore {
		public GameAct act;
		public Level level;
		public DifficultySetting difficulty;
		public float version;
		public LevelStates normalState;
		/// <summary>
		/// Mode states start locked, while normalState comes from the constructor.
		/// </summary>
		public LevelStates timeState = LevelStates.locked;
		public LevelStates healthState = LevelStates.locked;
		public LevelStates fuelState = LevelStates.locked;
		public LevelStates challengeState = LevelStates.locked;
		public LevelStates freeState = LevelStates.locked;
		/// <summary>
		/// -1 marks no recorded value. secretsFound instead starts at 0.
		/// </summary>
		public float maxScore = -1;
		public float lastScore = -1;
		public float attempts = -1;
		public float totalScore = -1;
		public float deaths = -1;
		public float bestTime = -1;
		public float bestTimeScore = -1;
		public float bestHealth = -1;
		public float bestHealthScore = -1;
		public float bestFuel = -1;
		public float bestFuelScore = -1;
		public float bestChallengeScore = -1;
		public float secretsFound;

		public AccountScore(GameAct actIn, Level levelIn, DifficultySetting difficultyIn, LevelStates normalStateIn) {
			this.act = actIn;
			this.level = levelIn;
			this.difficulty = difficultyIn;
			this.normalState = normalStateIn;
		}

		/// <summary>
		/// Every key has the prefix
		/// "&lt;account&gt;.&lt;actOrder&gt;.&lt;levelOrder&gt;.&lt;difficulty&gt;.score.", so
		/// account 3, act 1, level 2 on easy writes "3.1.2.easy.score.maxScore". Concatenating the
		/// enum yields its name, which matches the difficulty.ToString() the loader is given. Act
		/// and level are stored by name and states by enum name.
		/// </summary>
		public void AddSerializationInfo(SerializationInfo info,int accountID) {
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.act",act.name);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.level",level.name);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.difficulty",difficulty.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.maxScore",maxScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.lastScore",lastScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.attempts",attempts);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.totalScore",totalScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.deaths",deaths);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestTime",bestTime);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestTimeScore",bestTimeScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestHealth",bestHealth);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestHealthScore",bestHealthScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestFuel",bestFuel);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestFuelScore",bestFuelScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.bestChallengeScore",bestChallengeScore);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.secretsFound",secretsFound);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.version",version);
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.normalState",normalState.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.timeState",timeState.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.healthState",healthState.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.fuelState",fuelState.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.challengeState",challengeState.ToString());
			info.AddValue(accountID+"."+act.order+"."+level.order+"."+difficulty+".score.freeState",freeState.ToString());
		}
		
		/// <summary>
		/// Returns null when the act-name key is missing or the saved act or level no longer
		/// resolves. The score is built from the names stored in the data, not from the orders
		/// used to find it.
		/// </summary>
		public static AccountScore LoadSerializationInfo(SerializationInfo info, int accountID, int actOrder, int levelOrder, string difficulty) {
			bool foundData = false;
			GameAct lAct = null;
			Level lLevel = null;
			// Stays easy when the difficulty key is missing.
			DifficultySetting ds = DifficultySetting.easy;
			try {
				// Only this act-name key sets foundData. The level name is resolved inside that
				// act.
				string act = (string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.act", typeof(string));
				lAct = GameData.GetActByName(act);
				foundData = true;
			}
			catch (SerializationException) {}
			try {
				string level = (string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.level", typeof(string));
				// If the act name no longer resolves, there is no level either.
				lLevel = (lAct != null) ? lAct.GetLevel(level) : null;
			}
			catch (SerializationException) {}
			try {
				ds = (DifficultySetting)Enum.Parse(typeof(DifficultySetting),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.difficulty", typeof(string)));
			}
			catch (SerializationException) {}
			if (foundData && lLevel != null) {
				// Starts from the level's current state, which the saved normalState below
				// replaces when present.
				AccountScore sc = new AccountScore(lAct,lLevel,ds,lLevel.state);
				try {
					sc.normalState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.normalState", typeof(string)));
				}
				catch (SerializationException) {}
				try {
					sc.timeState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.timeState", typeof(string)));
				}
				catch (SerializationException) {}
				try {
					sc.healthState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.healthState", typeof(string)));
				}
				catch (SerializationException) {}
				try {
					sc.fuelState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.fuelState", typeof(string)));
				}
				catch (SerializationException) {}
				try {
					sc.challengeState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.challengeState", typeof(string)));
				}
				catch (SerializationException) {}
				try {
					sc.freeState = (LevelStates)Enum.Parse(typeof(LevelStates),(string)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.freeState", typeof(string)));
				}
				catch (SerializationException) {}
				// Each figure is read on its own, so a missing key keeps the -1 or 0 set by the
				// field initializers.
				try {
					sc.maxScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.maxScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.lastScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.lastScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.attempts = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.attempts", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.totalScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.totalScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.deaths = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.deaths", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestTime = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestTime", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestTimeScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestTimeScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestHealth = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestHealth", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestHealthScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestHealthScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestFuel = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestFuel", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestFuelScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestFuelScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.bestChallengeScore = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.bestChallengeScore", typeof(float));
				}
				catch (SerializationException) {}
				try {
					sc.secretsFound = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.secretsFound", typeof(float));
				}
				catch (SerializationException) {}
				try {
					// A missing version leaves 0, which UpdateAccountScores then compares against
					// the act's version.
					sc.version = (float)info.GetValue(accountID+"."+actOrder+"."+levelOrder+"."+difficulty+".score.version", typeof(float));
				}
				catch (SerializationException) {}
				return sc;
			}
			return null;
		}
		
		/// <summary>
		/// Clears every numeric result back to -1 and secretsFound to 0. Unlock states and version
		/// are left alone, so an unlocked level stays unlocked.
		/// </summary>
		public void Restart() {
			Debug.Log("Scores wiped for " + level.name);
			this.maxScore = -1;
			this.lastScore = -1;
			this.attempts = -1;
			this.totalScore = -1;
			this.deaths = -1;
			this.bestTime = -1;
			this.bestTimeScore = -1;
			this.bestHealth = -1;
			this.bestHealthScore = -1;
			this.bestFuel = -1;
			this.bestFuelScore = -1;
			this.bestChallengeScore = -1;
			this.secretsFound = 0;
		}

		/// <summary>
		/// Adds the five per-mode best scores. An unplayed record gives -5, and one with maxScore
		/// 100 and no other modes played gives 96.
		/// </summary>
		public float GetScore() {
			return maxScore + bestHealthScore + bestFuelScore + bestTimeScore + bestChallengeScore;
		}
		
		/// <summary>
		/// Maps a mode to its best score. Free mode and any unlisted mode give 0.
		/// </summary>
		public float GetScore(LevelModes mode) {
			switch (mode) {
			case LevelModes.story:
				return maxScore;
			case LevelModes.health:
				return bestHealthScore;
			case LevelModes.fuel:
				return bestFuelScore;
			case LevelModes.time:
				return bestTimeScore;
			case LevelModes.challenge:
				return bestChallengeScore;
			case LevelModes.free:
				return 0;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Touches only the normal mode and leaves the other mode states as they are.
		/// </summary>
		public void Unlock() {
			this.normalState = LevelStates.available;
		}

		/// <summary>
		/// Returns true when this call moved timeState to available from some other state, so
		/// callers can tell a fresh unlock from a repeat. timeState serves as the marker because
		/// this method sets all modes together.
		/// </summary>
		public bool UnlockAllModes() {
			bool wasNewAdded = (timeState != LevelStates.available);
			this.normalState = LevelStates.available;
			this.timeState = LevelStates.available;
			this.fuelState = LevelStates.available;
			this.healthState = LevelStates.available;
			this.challengeState = LevelStates.available;
			this.freeState = LevelStates.available;
			return wasNewAdded;
		}

		/// <summary>
		/// Reads timeState alone, the same marker UnlockAllModes reports on.
		/// </summary>
		public bool AllModesUnlucked() {
			return this.timeState == LevelStates.available;	
		}
	}
}
