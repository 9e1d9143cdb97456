/*
 * Keeps one player's progress: a score record for every act, level and difficulty, plus money, an
 * interest rate and a dictionary of named stat counters. A new account builds its scores from the
 * acts in GameData. A saved account is rebuilt from a SerializationInfo under keys prefixed by its
 * id, and each AccountScore writes and reads its own entries. Queries over the score list decide
 * which acts and levels are offered and add up scores. Stats grow through AddStat and are compared
 * by HasStat and by the achievement checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace SpaceGame.GameSetup {

	public class Account {
		public const string STATEVENTSTRING = "STAT:";
		
		public int id;
		public string name;
		/// <summary>
		/// Holds one AccountScore per act, level and difficulty. Lookups below match level and
		/// difficulty by reference, while restarts match act and level by name.
		/// </summary>
		public List<AccountScore> scores = new List<AccountScore>();
		public int lastActOrder = 1;
		public int lastLevelOrder = 10;
		public float money;
		public float interestRate = .000137f;
		/// <summary>
		/// Set on creation. On load it becomes true when no saved score has ever been played.
		/// </summary>
		public bool newAccount;
		/// <summary>
		/// Keyed by stat name. It also holds achievement flags, because AchievementManager stores
		/// each earned achievement's name here with value 1.
		/// </summary>
		private Dictionary<string, float> stats = new Dictionary<string, float>();
		private Dictionary<string,float> bills = new Dictionary<string, float>();

		public Account() {}
		
		public static Account GetNewAccount(int id, string name) {
			Account account = new Account();
			account.id = id;
			account.name = name;
			account.InitializeScores();
			account.newAccount = true;
			return account;
		}
		
		private void InitializeScores() {
			foreach (GameAct act in GameData.GetActs()) {
				foreach (Level level in act.levels) {
					// Makes three records per level, each starting in the level's own state. For
					// example, 2 acts of 5 levels each give 30 scores.
					foreach (DifficultySetting difficulty in GetAvailableDifficulties()) {
						AccountScore ascore = new AccountScore(act, level, difficulty, level.state);
						scores.Add(ascore);
						Debug.Log("Adding new score for " + ascore.level.name + " " + ascore.difficulty);
					}
				}
			}
		}
		
		public void RestartLevels(List<Level> levsToRestart) {
			foreach (Level lev in levsToRestart) {
				// Matching by act and level names catches the record for every difficulty, so one
				// level resets three records. Only the numeric results are wiped, not the unlock
				// states.
				List<AccountScore> s = scores.FindAll(x => x.act.name == lev.act.name && x.level.name == lev.name);
				foreach (AccountScore a in s) {
					if (a!=null) {
						Debug.Log("RESETTING SCORE FOR " + a.level.name + " for user " + id);
						a.Restart();
					}
				}
			}
		}
		
		/// <summary>
		/// A level with existing scores has them restarted. A level with none goes through the
		/// loop once as null, so the else branch adds its scores.
		/// </summary>
		public void AddLevels(List<Level> levelsToAdd) {
			Debug.Log("Adding " + levelsToAdd.Count + " levels to account #" + id);
			foreach (Level levelToAdd in levelsToAdd) {
				// Matching is by names, so a level object rebuilt from data still finds its
				// earlier scores.
				List<AccountScore> s = scores.FindAll(x => x.act.name == levelToAdd.act.name && x.level.name == levelToAdd.name);
				if (s.Count == 0) { s.Add(null); }
				foreach (AccountScore a in s) {
					if (a!=null) {
						Debug.Log("Restarting instead of Adding level " + levelToAdd.name + " to account #" + id);
						a.Restart();
					} else {
						Debug.Log("Adding level " + levelToAdd.name + " to account #" + id);
						foreach (DifficultySetting difficulty in GetAvailableDifficulties()) {
							AccountScore ascore = new AccountScore(levelToAdd.act, levelToAdd, difficulty, levelToAdd.state);
							scores.Add(ascore);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes flat keys of the form "&lt;id&gt;.account.&lt;field&gt;". For example, account 3
		/// stores its money under "3.account.money", so distinct ids keep accounts' keys apart in
		/// one SerializationInfo.
		/// </summary>
		public void AddSerializationInfo(SerializationInfo info) {
			info.AddValue(id+".account.id", id);
			info.AddValue(id+".account.name", name);
			info.AddValue(id+".account.lastActOrder", lastActOrder);
			info.AddValue(id+".account.lastLevelOrder", lastLevelOrder);
			info.AddValue(id+".account.money", money);
			info.AddValue(id+".account.interestRate", interestRate);
			// Stats are written as numbered key/value pairs from 0 upward with no count, and the
			// loader reads until the first missing index.
			int i = 0;
			foreach (string key in stats.Keys) {
				info.AddValue(id+".account.stats.key."+i.ToString(), key);
				info.AddValue(id+".account.stats.value."+i.ToString(), stats[key]);
				i++;
			}
			if (scores!=null) {
				foreach (AccountScore score in scores) {
					score.AddSerializationInfo(info,id);
				}
			}
			return;
		}
		
		/// <summary>
		/// Returns null when the id key is absent. Every other field is read in its own try, so a
		/// missing key keeps the value from the field initializer.
		/// </summary>
		public static Account LoadSerializationInfo(SerializationInfo info, int accountID) {
			Debug.Log("Account serialization is being loaded");
			bool foundAccount = false;
			Account account = new Account();
			try {
				account.id = (int)info.GetValue(accountID+".account.id", typeof(int));
				foundAccount = true;
			}
			catch (SerializationException) {}
			try {
				account.name = (string)info.GetValue(accountID+".account.name", typeof(string));
			}
			catch (SerializationException) {}
			try {
				account.lastActOrder = (int)info.GetValue(accountID+".account.lastActOrder", typeof(int));
			}
			catch (SerializationException) {}
			try {
				account.lastLevelOrder = (int)info.GetValue(accountID+".account.lastLevelOrder", typeof(int));
			}
			catch (SerializationException) {}
			try {
				account.money = (float)info.GetValue(accountID+".account.money", typeof(float));
			}
			catch (SerializationException) {}
			try {
				account.interestRate = (float)info.GetValue(accountID+".account.interestRate", typeof(float));
			}
			catch (SerializationException) {}
			try {
				// The loop ends only through the exception GetValue throws for a missing name. For
				// example, with stats 0 and 1 saved, index 2 ends it.
				account.stats = new Dictionary<string, float>();
				int i = 0;
				while (true) {
					string key = (string)info.GetValue(accountID+".account.stats.key."+i.ToString(), typeof(string));
					float val = (float)info.GetValue(accountID+".account.stats.value."+i.ToString(), typeof(float));
					account.AddStat(key,val);
					i++;
				}
			}
			catch (SerializationException) {}
			if (foundAccount) {
				bool foundScore = false;
				// Scores are looked up from the current GameData layout, not from what was saved.
				// Any combination with no loadable score gets a fresh record, so the list still
				// covers every act, level and difficulty.
				foreach (GameAct act in GameData.GetActs()) {
					foreach (Level level in act.levels) {
						foreach (DifficultySetting difficulty in account.GetAvailableDifficulties()) {
							AccountScore score = AccountScore.LoadSerializationInfo(info, account.id, act.order, level.order, difficulty.ToString());
							if (score!=null) {
								account.scores.Add(score);
								if (!foundScore) {
									if (score.maxScore > -1) {
										foundScore = true;
									}
								}
							} else {
								account.scores.Add(new AccountScore(act, level, difficulty, level.state));
							}
						}
					}
				}
				// An account whose loaded scores all still have maxScore -1 counts as new.
				account.newAccount = !foundScore;
				return account;
			}
			return null;
		}

		/// <summary>
		/// Wipes the results of any score whose version differs from its act's, then stamps the
		/// act's version so the wipe happens once per change. Unlock states stay as they were.
		/// </summary>
		public void UpdateAccountScores() {
			//Go through all account scores.
			foreach (GameAct act in GameData.GetActs()) {
				foreach (Level level in act.levels) {
					foreach (DifficultySetting difficulty in GetAvailableDifficulties()) {
						AccountScore score = scores.Find(x => x.difficulty == difficulty && x.level == level);
						if (score.version != act.version) {
							score.Restart();				
							score.version = act.version;
						}
					}
				}
			}
		}

		public DifficultySetting[] GetAvailableDifficulties() {
			return new DifficultySetting[] { DifficultySetting.easy, DifficultySetting.medium, DifficultySetting.hard };	
		}
		
		/// <summary>
		/// Filters by the difficulty currently selected in GameData. An act is offered when at
		/// least one of its levels is available, and acts come back once each, sorted by ascending
		/// order.
		/// </summary>
		public LinkedList<GameAct> GetAvailableActs() {
			List<GameAct> returnList = new List<GameAct>();
			//Set availability
			foreach (AccountScore score in scores) {
				if (score.difficulty == GameData.GetDifficulty() && score.normalState == LevelStates.available && !returnList.Contains(score.act)) {
					returnList.Add(score.act);
				}
			}
			//Sort returnList based on order
			returnList.Sort(delegate(GameAct x, GameAct y) {
				return x.order.CompareTo(y.order);	
			});
			return new LinkedList<GameAct>(returnList);
		}
		
		/// <summary>
		/// Each level appears once even when several of its records are available, and the result
		/// is sorted by level order.
		/// </summary>
		public List<Level> GetAvailableLevels(GameAct act, DifficultySetting difficulty) {
			List<Level> returnList = new List<Level>();
			foreach (AccountScore score in scores) {
				if (score.normalState == LevelStates.available && score.act == act && !returnList.Contains(score.level)) {
					returnList.Add(score.level);
				}
			}
			//Sort returnList based on level order
			returnList.Sort(delegate(Level x, Level y) {
				return x.order.CompareTo(y.order);	
			});
			return returnList;
		}
		
		/// <summary>
		/// Returns the first score whose level and difficulty match by reference, or null after a
		/// log line.
		/// </summary>
		public AccountScore GetAccountScore(Level level, DifficultySetting difficulty) {
			foreach (AccountScore score in scores) {
				if (score.difficulty == difficulty && score.level == level) {
					return score;
				}					
			}
			Debug.Log("Account score not found for " + level.name + " + " + difficulty);
			return null;
		}
		
		/// <summary>
		/// Sums GetScore over all records, including unplayed ones, which each add -5 from their
		/// five -1 fields.
		/// </summary>
		public float GetTotalScore() {
			float ret = 0f;
			foreach (AccountScore score in scores) {
				ret += score.GetScore();
			}
			return ret;	
		}

		public float GetTotalScore(LevelModes mode) {
			float ret = 0f;
			foreach (AccountScore score in scores) {
				ret += score.GetScore(mode);
			}
			return ret;	
		}

		/// <summary>
		/// Gives the same sum, limited to records of one difficulty.
		/// </summary>
		public float GetTotalScore(DifficultySetting ds) {
			float ret = 0f;
			foreach (AccountScore score in scores) {
				if (score.difficulty!=ds) { continue; } 
				ret += score.GetScore();
			}
			return ret;	
		}

		/// <summary>
		/// Returns the normal-mode state of the matching record, or archived when the account has
		/// no record for that level and difficulty.
		/// </summary>
		public LevelStates IsLevelAvailable(Level level, DifficultySetting difficulty) {
			foreach (AccountScore score in scores) {
				if (score.difficulty == difficulty && score.level == level) {
					return score.normalState;
				}					
			}
			return LevelStates.archived;
		}

		/// <summary>
		/// Asking for more bills than exist copies them all. Otherwise it picks exactly
		/// numberOfBills distinct entries at random, so asking for all of them returns each in
		/// random order.
		/// </summary>
		public Dictionary<string, float> GetBills(int numberOfBills) {
			Dictionary<string,float> returnBills = new Dictionary<string, float>();
			if (numberOfBills > bills.Count) {
				foreach (string key in bills.Keys) {
					returnBills.Add(key,bills[key]);
				}
			} else {
				List<string> billKeys = new List<string>(bills.Keys);
				List<int> randomIndexes = new List<int>();
				for (int i = 0; i < numberOfBills; i++) {
					// The int overload of Range excludes its maximum, so indexes run from 0 to
					// Count-1. Redrawing while an index is taken keeps the picks distinct: asking
					// for 2 of 4 bills returns two different entries.
					int randIndex = UnityEngine.Random.Range(0, bills.Count);
					while (randomIndexes.Contains(randIndex)) {
						randIndex = UnityEngine.Random.Range(0, bills.Count);
					}
					randomIndexes.Add(randIndex);
					string key = billKeys[randIndex];
					returnBills.Add(key,bills[key]);
				}
			}
			return returnBills;
		}
		
		public float GetDebt() {
			return money;
		}

		public float GetInterestRate() {
			return interestRate;	
		}
		
		public Dictionary<string, float> GetStats() {
			return stats;
		}

		public void AlterFunds(float change) {
			money += change;	
		}
		
		/// <summary>
		/// With lessThan the stat must be strictly below value, and otherwise at or above it. For
		/// example, stat 3 against 5 is true with lessThan and false without. A missing key returns
		/// missingKeyOK.
		/// </summary>
		public bool HasStat(string key, float value, bool lessThan, bool missingKeyOK) {
			if (stats.ContainsKey(key)) {
				Debug.Log("Account has a stat " + key + " = " + stats[key]);
				if (lessThan && stats[key] < value || !lessThan && stats[key] >= value) {
					Debug.Log("Account has a stat " + key + " = " + stats[key] + (lessThan ? " < " : " > ") + value);
					return true;
				}
				Debug.Log("HasStat Returning false");
			} else if (missingKeyOK) {
				Debug.Log("Account did not have stat " + key + " and that's ok");
				return true;
			}
			return false;
		}

		public float AddStat(string key, float value) {
			return this.AddStat(key, value, false);
		}

		/// <summary>
		/// A missing key starts at 0. With existing 2 and value 3, the additive result is 5 and the
		/// overwrite result is 3. The new value is returned.
		/// </summary>
		public float AddStat(string key, float value, bool overwrite) {
			float currVal = 0f;
			if (stats.ContainsKey(key)) {
				currVal = stats[key];
			}
			Debug.Log("Adding account stat- " + key + ":" + value + (overwrite ? " overwrite" : " additive") );
			float newVal = value + (overwrite ? 0f : currVal);
			stats[key] = newVal;
			return newVal;
		}

		public void SetLastLevel(int actOrder, int levelOrder) {
			lastActOrder = actOrder;
			lastLevelOrder = levelOrder;	
			Debug.Log("Setting lastAct = " + lastActOrder + ", level = " + lastLevelOrder);
		}
	}
}
