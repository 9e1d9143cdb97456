/*
 * Holds the game's lazily created singleton state: the acts and their levels, the player accounts
 * with their scores, and the current choice of account, act, level, mode and difficulty. Load
 * first fills the act list from the built-in act set, then rebuilds the accounts from a hex string
 * kept in PlayerPrefs, and then brings every account's scores up to date; Save writes the accounts
 * back the same way. Menu and level code call the static setters to choose what to play.
 * LoadNextLevel, the unlock methods and SetAccountNextLevel then walk the linked lists from the
 * selected nodes. Every static member goes through Instance, so the first access of any kind also
 * creates the analytics object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Text;
using System;
using System.Runtime.Serialization;

namespace SpaceGame.GameSetup {

	/// <summary>
	/// Uses custom ISerializable handling, so only the accounts are written and read. Acts are
	/// never serialized and must be rebuilt by LoadAllActs before the saved accounts are read.
	/// </summary>
	[Serializable]
	public class GameData : System.Runtime.Serialization.ISerializable{
// IMPORTANT: Ensure the VERSION matches the build version in project settings.
// this is used to track the product version in game analytics
	    const string VERSION = "KONG-0.4.0"; 

// This is the Google Analytics Tracking code. 
// This is created through google analytics UI after setting up the product.
		const string TRACKINGID = "UA-XXXXXXXX-X";

		/// <summary>
		/// The selected fields are nodes inside accounts, acts and each act's level list rather
		/// than plain values, so code can step to Next to reach the following level or act.
		/// </summary>
		LinkedListNode<Account> selectedAccount;
		LinkedListNode<GameAct> selectedAct;
		LinkedListNode<Level> selectedLevel;
		DifficultySetting selectedDifficulty = DifficultySetting.medium;
		LevelModes selectedMode;
		/// <summary>
		/// Set to false by UpdateGameData while account scores are being rebuilt, and reported by
		/// IsLoaded.
		/// </summary>
		bool loaded = false;
		bool firstPlay = true;

		/// <summary>
		/// UpdateGameData uses this many accounts to fill an empty account list.
		/// </summary>
		public static int MAXACCOUNTS = 3;
		List<Achievement> availableAchievements;		

		LinkedList<Account> accounts = new LinkedList<Account>();
		LinkedList<GameAct> acts = new LinkedList<GameAct>();		

// lists used when updating the GameData
		List<Level> 	levelsToArchive = new List<Level>();
		List<Level>	levelsToRestart = new List<Level>();
		List<Level> 	levelsToAdd = new List<Level> ();

		/// <summary>
		/// Created on first read of Instance. A deserialized GameData does not replace it.
		/// </summary>
		static GameData _instance;

// This actually holds the analytics script, which tracks game progress.
// This gets instantiated when the account data gets retrieved.
		GameObject analyticsGO;
		Analytics analytics;

		// Used for serialization.  Needs to be a default constructor
		public GameData ()
		{
		}

		/// <summary>
		/// Called by BinaryFormatter during Load. LoadAccounts appends to the singleton's account
		/// list, not to this object, so the object Deserialize returns is not needed.
		/// </summary>
		public GameData ( SerializationInfo info , StreamingContext ctxt)
		{
			LoadAccounts (info);
		}

		/// <summary>
		/// The first access builds an empty GameData with the achievement list and a new scene
		/// GameObject carrying the Analytics component, tagged with the tracking id and version
		/// constants. Acts and accounts stay empty until Load runs.
		/// </summary>
		public static GameData Instance {
			get {
				if (_instance==null)  {
					_instance = new GameData ();
					_instance.availableAchievements = AvailableAchievements.GetAvailableAchievements();

					// Instantiating the gameobject which holds the analytics script.
					_instance.analyticsGO = new GameObject ();
					_instance.analyticsGO.name = "Analytics";
					_instance.analytics = _instance.analyticsGO.AddComponent<Analytics> ();
					_instance.analytics.trackingID = TRACKINGID;
					_instance.analytics.appVersion = VERSION;
				} 
				return _instance; 
			} 
		}

		// useful for accounts plugin
		private void SetInstance(GameData gd) {
			// Logs the incoming data's acts and levels before it replaces the singleton outright.
			Debug.Log ("Instance set");
			Spew (gd);
			_instance = gd;
		}

		public static string ByteArrayToString(byte[] ba)
		{
		   // Writes each byte as two lowercase hex digits, so { 0x0A, 0xFF } becomes "0aff" and
		   // the string is twice the array length.
		   StringBuilder hex = new StringBuilder(ba.Length * 2);
		   foreach (byte b in ba)
		     hex.AppendFormat("{0:x2}", b);
		   return hex.ToString();
		}

		public static byte[] StringToByteArray(String hex)
		{
		   // Reverses ByteArrayToString by reading two hex digits per byte: "0aff" gives { 0x0A,
		   // 0xFF }. An odd-length string makes the last Substring call throw, and a non-hex pair
		   // makes Convert.ToByte throw.
		   int numChars = hex.Length;
		   byte[] bytes = new byte[numChars / 2];
		   for (int i = 0; i < numChars; i += 2)
		      bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
		   return bytes;
		}

		public static System.IO.MemoryStream SerializeToStream(object o)
		{
		    // The stream is returned still open with its position at the end. Callers should use
		    // ToArray, as Save does, rather than read from it.
		    System.IO.MemoryStream stream = new System.IO.MemoryStream();
		    IFormatter formatter = new BinaryFormatter();
		    formatter.Serialize(stream, o);
		    return stream;
		}

		public static void Save ()
		{
			// GetObjectData writes only the singleton's accounts. The hex string is stored under
			// the "GameData" key, which Load reads back.
			System.IO.MemoryStream stream = SerializeToStream (Instance);

			string str = ByteArrayToString(stream.ToArray());

			PlayerPrefs.SetString("GameData", str);
			stream.Close ();
			PlayerPrefs.Save ();
		}

		// Only needs to occur on load.  Load the ids of the available acts and their levels into the accounts.  Then sync the information with gameschem.
		// Returns true if the acvount data was loaded from PlayerPrefs.
		public static bool Load () {
		
			// First load from the trusted sources.
			// We need an account list ready for deserialization
			
			Instance.LoadAllActs ();

			// Retrieve any additional GameData stored in player preferences.
			bool loaded = false;
			// GetString returns an empty string when the key has never been saved, which is how a
			// first run is detected.
			string gd_string = PlayerPrefs.GetString ("GameData");
			if (gd_string.Length > 0) {
				var st = StringToByteArray (gd_string);
				var stream = new System.IO.MemoryStream(st);
				var formatter = new BinaryFormatter();
				// Required to convert older gamedata files into new versions
				formatter.Binder = new VersionDeserializationBinder(); 
				// The return value is dropped because the deserialization constructor has already
				// appended each saved account to Instance.accounts.
				formatter.Deserialize(stream);
				stream.Close();
				// if the list got loaded
				if (Instance.accounts.Count > 0) {
					Instance.selectedAccount = Instance.accounts.First;
				}
				Instance.loaded = true;
				loaded = true;
			} else {
				Debug.Log ("PlayerPrefs data is empty.  Assuming it is just the first load and continuing");
				Instance.loaded = true;
			}
		
			// Runs in both branches, so an empty save still gets the default accounts, and saved
			// accounts get their scores brought in line with the current acts.
			UpdateGameData();
			return loaded;
		}

		// Returns true if the GameData is loaded and ready
		public static bool IsLoaded() {
			return Instance.loaded;
		}
	
		// Account scores load all available scores without checking to ensure all scores are loaded.
		// Updaging the data sets the account scores to reflect what should be available.
		public static void UpdateGameData(){
			// Cleared for the duration of the update so IsLoaded reports false while scores are
			// half rebuilt.
			Instance.loaded = false;
			if (Instance.accounts.Count == 0) {
				// Fills an empty list with MAXACCOUNTS fresh accounts, ids 0, 1 and 2 named
				// "Player 1" to "Player 3", and selects the first one.
				Instance.InitializeAccounts ();
				Instance.selectedAccount = Instance.accounts.First;
			}

			// set account data to stay up to date with level states
			foreach (Account acc in Instance.accounts) {
				acc.UpdateAccountScores();
			}

			Instance.loaded = true;
		}

		void UnloadAct(iLoadableAct loadableData) {
			// For each act from the loadable set, removes from every account the scores whose
			// level name matches one of the act's levels, on all difficulties, then removes the
			// act itself from the act list.
			var acts = loadableData.GetActs ();
			foreach (GameAct act in acts) {
				Debug.Log("Removing act '" + act.name + "'");
				foreach (Account acc in Instance.accounts) {
					Debug.Log("Account '" + acc.id + "' has " + acc.scores.Count + " scores. looking for " + act.name);
					foreach ( Level lev in act.levels )
					{
						// FindAll copies the matches into a new list first, so removing them from
						// acc.scores does not change the collection being looped over.
						var scoresToRemove = acc.scores.FindAll(x => x.level.name == lev.name);
						foreach ( var score in scoresToRemove )
						{
							Debug.Log("Removing score '" + score.level.name + "' for difficulty " + score.difficulty);
							acc.scores.Remove(score);
						}
					}
				}
				Instance.acts.Remove (act);
			}
		}

		// Loads the Acts  in a loadable act file into the GameData Act LinkedList
		void LoadActs(iLoadableAct loadableActs) {
			// Appends in the order the loadable set returns them, so act list order follows that
			// source.
			var loadedacts = loadableActs.GetActs ();
			foreach (GameAct act in loadedacts) {
				Instance.acts.AddLast (act);
			}
			Debug.Log (acts.Count + " acts after load");
		}

		// A horrible hack to create the players...
		void InitializeAccounts() {
			for (int i = 0 ; i < MAXACCOUNTS ; i ++) {
				accounts.AddLast (Account.GetNewAccount (i, "Player " + (i + 1)));
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// Reads Instance rather than this, so whichever GameData is serialized, the
			// singleton's accounts are written.
			foreach (var account in Instance.accounts) {
				account.AddSerializationInfo(info);
			}
		}

		void LoadAllActs() {
			Instance.LoadActs (new LoadableActs_DriversEd());
		}

		void LoadAccounts(SerializationInfo info) {
			Debug.Log ("Loading accounts");
			// Reads accounts at index 0, 1, 2 and so on until Account.LoadSerializationInfo
			// returns null, so saved accounts are expected to use consecutive indexes starting at
			// 0.
			int i = 0;
			while (true) {
				Account acc = Account.LoadSerializationInfo(info, i++);
				if (acc != null) {
					Instance.accounts.AddLast(acc);
				} else {
					break;
				}
			}
		}

		public static bool ToggleFirstPlay() {
			// Returns true only on the first call after ClearFirstPlay or startup, and false after
			// that until ClearFirstPlay runs again.
			bool ret = Instance.firstPlay;
			Instance.firstPlay = false;
			return ret;
		}

		public static void ClearFirstPlay() {
			Instance.firstPlay = true;
		}

		public static int GetNextAccountID() {
			// The account count, which equals the next free id while ids run 0 to n-1 as
			// InitializeAccounts creates them.
			return Instance.accounts.Count;
		}

		public static bool SetAccount(int accountID) {

			// little lazy, but it'll run 3 times max
			for (LinkedListNode<Account> acc = Instance.accounts.First; acc != null; acc = acc.Next) {
				// The first account with a matching id wins. When none matches, the current
				// selection is kept and false is returned.
				if (acc.Value.id == accountID) {
					Instance.selectedAccount = acc;
					return true;
				}
			}
			return false;
		}

		public static void SetDifficulty(DifficultySetting newDifficulty) {
			Instance.selectedDifficulty = newDifficulty;
		}

		// Sets the current game mode to load.  false if the game mode is not found.
		public static bool SetMode(String actName, String levelName, LevelModes modeType) {
			for (LinkedListNode<GameAct> a = Instance.acts.First ; a != null ; a = a.Next) {
				// The act is selected as soon as its name matches, even if no level then matches
				// and the method returns false.
				if (a.Value.name == actName) {
					Instance.selectedAct = a;
					for (LinkedListNode<Level> l = a.Value.levels.First ; l != null ; l = l.Next ) {
						// An empty levelName selects the act's first level. Otherwise the first
						// level with that name is selected.
						if (levelName == String.Empty || l.Value.name == levelName) {
							Instance.selectedLevel = l;
							Instance.selectedMode = modeType;
							return true;
						}
					}
				}
			}


			return false;
		}

		// Returns a list of available acts
		public static LinkedList<GameAct> GetActs() {
			return Instance.acts;
		}

		// Returns an  act by a act name.  Name is unique key
		public static GameAct GetActByName(string name) {
			for (LinkedListNode<GameAct> a = Instance.acts.First ; a != null ; a = a.Next) {
				if (a.Value.name == name) {
					return a.Value;
				}
			}
			return null;
		}

		// Returns an  act by its order
		public static GameAct GetActByOrder(int order) {
			for (LinkedListNode<GameAct> a = Instance.acts.First ; a != null ; a = a.Next) {
				// Returns the first act with that order value, or null when none has it.
				if (a.Value.order == order) {
					return a.Value;
				}
			}
			return null;
		}

		public static LinkedListNode<GameAct> GetSelectedAct () {
			return Instance.selectedAct;
		}

		// sets the selected act to edit/view on the mainmenu
		// does not change current act being played
		public static void SetSelectedAct (  LinkedListNode<GameAct> actToSelect ) {
			// Selects the act's first level in story mode. The result of SetMode is not checked,
			// and a null node throws here.
			SetMode(actToSelect.Value.name, String.Empty, LevelModes.story);
		}

		//Gets the select mode to
		public static LevelModes GetMode () {
			return Instance.selectedMode;
		}

		//Gets the selected level to load
		public static LinkedListNode<Level> GetLevel() {
			return Instance.selectedLevel;
		}

		// returns the account to Play
		public static Account GetAccount() {
			if (Instance.selectedAccount != null) {
				return Instance.selectedAccount.Value;
			}
			return null;
		}

		public static DifficultySetting GetDifficulty ( ) {
			return Instance.selectedDifficulty;
		}

		public static string GetDifficultyString ( ) {
			// Maps each difficulty to a display label. Any value outside these five gives the
			// fallback text.
			switch (Instance.selectedDifficulty) {
			case DifficultySetting.supereasy:
				return "Very Easy";
			case DifficultySetting.easy:
				return "Easy";
			case DifficultySetting.medium:
				return "Normal";
			case DifficultySetting.hard:
				return "Hard";
			case DifficultySetting.superhard:
				return "Hardcore";
			}
			return "Difficulty not found";
		}


		public static List<Achievement> GetAvailableAchievements() {
			return Instance.availableAchievements;
		}


		public static void LoadNextLevel()
		{
			GameData.LoadNextLevel (false);
		}

		public static bool LoadNextLevel(bool unlockAsWell ) {
			// Resets the first-play flag so the next ToggleFirstPlay returns true.
			GameData.ClearFirstPlay();

			// if gamedata was set to load a next level... might not be currently playing a level
			if (Instance.selectedLevel.Next != null) {
				Instance.selectedLevel = Instance.selectedLevel.Next;
			
				// don't do the rest if we are currently loading story
				if (GameData.GetMode () != LevelModes.story) {
			
					// In any mode other than story, the selected account and its score for the new
					// level at the current difficulty decide whether that mode can be kept.
					AccountScore accountScore = GameData.GetAccount ().GetAccountScore (Instance.selectedLevel.Value, GameData.GetDifficulty ());
			// if the score was not found then that means that 
				if (accountScore != null) {
						// Each case keeps the current mode only when that mode's state for the new
						// level is available, and otherwise falls back to story. For example, time
						// mode stays time only if timeState is available.
						switch (GetMode ()) {
						case LevelModes.challenge:
							if (accountScore.challengeState == LevelStates.available) {
								Instance.selectedMode = GetMode ();
							} else {
								Instance.selectedMode = LevelModes.story;
							}	
							break;
						case LevelModes.time:
							if (accountScore.timeState == LevelStates.available) {
								Instance.selectedMode = GetMode ();
							} else {
								Instance.selectedMode = LevelModes.story;
							}	
							break;
						case LevelModes.fuel:
							if (accountScore.fuelState == LevelStates.available) {
								Instance.selectedMode = GetMode ();
							} else {
								Instance.selectedMode = LevelModes.story;
							}						
							break;
						case LevelModes.health:
							if (accountScore.healthState == LevelStates.available) {
								Instance.selectedMode = GetMode ();
							} else {
								Instance.selectedMode = LevelModes.story;
							}						
							break;
						case LevelModes.free:
							if (accountScore.freeState == LevelStates.available) {
								Instance.selectedMode = GetMode ();
							} else {
								Instance.selectedMode = LevelModes.story;
							}				
							break;
						}
				} else {
							// With no score for the new level at this difficulty, play falls back
							// to story mode.
							Instance.selectedMode = LevelModes.story;
				}

			
		
			}

			
			Instance.analytics.TrackLevelProgress();
			
			// Opens the Unity scene named by the level's applicationLevelName.
			Application.LoadLevel(Instance.selectedLevel.Value.applicationLevelName);
				return true;
			}

			// no next level, return to the menu
			Debug.LogWarning("No next level to load");
			return false;
		}

		// Loads the Principles mode of the currently selected level.
		public static void ChangeMode(LevelModes levelMode) {
			// Both the account and its score for the selected level at the current difficulty must
			// exist. The mode changes only when AllModesUnlucked reports true, and the level is
			// then reloaded through Level.Load.
			AccountScore modeScore = (GameData.GetAccount () != null) ? GameData.GetAccount ().GetAccountScore (GameData.GetLevel ().Value, GameData.GetDifficulty ()) : null;
			if (modeScore != null && modeScore.AllModesUnlucked ()) {
				Debug.Log ("Changing game mode to " + Level.LevelModesToString (levelMode));
				GameData.SetMode (GameData.GetSelectedAct ().Value.name, GameData.GetLevel ().Value.name, levelMode);
				GameData.GetLevel ().Value.Load ();
			}
		}

		// Unlocks the challenge modes of save account scores on other difficulties.
		// Pass in a highscore object to base it off on
		// ie. challenge was done with easy (say)
		// but we want the other estye modes to unclot as well
		public static bool UnlockOtherModes() {
			bool unlocked = false;
			List<DifficultySetting> ds = new List<DifficultySetting>();
			// Builds the cascade of difficulties from the selected one down: superhard or hard
			// gives hard, medium and easy; medium gives medium and easy; supereasy or easy gives
			// only easy. Superhard and supereasy themselves are never added.
			switch (Instance.selectedDifficulty) {
				case DifficultySetting.superhard:
				case DifficultySetting.hard:
					ds.Add(DifficultySetting.hard);
				goto case DifficultySetting.medium;
				case DifficultySetting.medium:
					ds.Add(DifficultySetting.medium);
				goto case DifficultySetting.easy;
				case DifficultySetting.supereasy:
				case DifficultySetting.easy:
					ds.Add(DifficultySetting.easy);
				break;
			}

			foreach ( DifficultySetting d in ds ) {
				// Uses the selected account and level, so both must be set. Returns true when at
				// least one UnlockAllModes call reports true.
				var score = Instance.selectedAccount.Value.GetAccountScore (Instance.selectedLevel.Value, d);
				if (score != null) {
					if (score.UnlockAllModes ( )) {
						unlocked = true;
					}
				}
			}
			return unlocked;
		}

		// Sets a level to be unlocked on all difficulties that are higher than the selected level difficulty.
		public static void UnlockNextLevel() {
			// Unlocks the next level in the same act. At the end of an act, it unlocks the first
			// level of the next act only when that act's state is locked.
			if (Instance.selectedLevel.Next != null) {
				UnlockLevel (Instance.selectedAccount.Value, Instance.selectedLevel.Next.Value, Instance.selectedDifficulty);
			} else if ( Instance.selectedAct.Next != null && Instance.selectedAct.Next.Value.state == LevelStates.locked ) {
				UnlockLevel (Instance.selectedAccount.Value, Instance.selectedAct.Next.Value.levels.First.Value, Instance.selectedDifficulty);
			}
		}

		// Sets a level to be unlocked on all difficulties that are higher than the selected level difficulty.
		public static void UnlockLevel(Account account, Level level, DifficultySetting ds) {
			List<DifficultySetting> dsList = new List<DifficultySetting>();
			// Same cascade as UnlockOtherModes. For example, medium unlocks the level on medium
			// and easy, and hard unlocks it on hard, medium and easy. Scores missing for a
			// difficulty are skipped.
			switch (ds) {
			case DifficultySetting.superhard:
			case DifficultySetting.hard:
				dsList.Add(DifficultySetting.hard);
				goto case DifficultySetting.medium;
			case DifficultySetting.medium:
				dsList.Add(DifficultySetting.medium);
				goto case DifficultySetting.easy;
			case DifficultySetting.supereasy:
			case DifficultySetting.easy:
				dsList.Add(DifficultySetting.easy);
				break;
			}

			Debug.Log ("Account selected is " + account.id);
			foreach ( DifficultySetting d in dsList ) {			
				var accScore = account.GetAccountScore (level, d);
				if (accScore != null) {
					accScore.Unlock ();
				}
			}
		}

		// Sets the account to come back to the current level
		// (or the next if next is true)
		// the next level is assumed to be loaded unless something otherwise is selected.
		public static void SetAccountNextLevel() {
			GameData.SetAccountNextLevel(false);
		}

		public static void SetAccountNextLevel(bool thisLevel) {
			// Stores act order and level order as the account's return point. thisLevel keeps the
			// current level; otherwise the next level in the act is used, then the first level of
			// the next act, and after the last level of the last act the current level is kept.
			if (thisLevel) {
				Instance.selectedAccount.Value.SetLastLevel( Instance.selectedAct.Value.order, Instance.selectedLevel.Value.order );
			} else if (Instance.selectedLevel.Next != null) {
				Instance.selectedAccount.Value.SetLastLevel( Instance.selectedAct.Value.order, Instance.selectedLevel.Next.Value.order );
			} else if (Instance.selectedLevel.Next == null && Instance.selectedAct.Next != null) {
				Instance.selectedAccount.Value.SetLastLevel( Instance.selectedAct.Next.Value.order, Instance.selectedAct.Next.Value.levels.First.Value.order );
			} else if (Instance.selectedLevel.Next == null && Instance.selectedAct.Next == null) {
				Instance.selectedAccount.Value.SetLastLevel( Instance.selectedAct.Value.order, Instance.selectedLevel.Value.order );								
			}
			
		}

		// test
		public static void TestSpew() {
			// By default only acts and levels are logged, not accounts.
			TestSpew (true, false);
		}

		public static void TestSpew(bool gameData, bool accounts) {
			// gamedata
			if (gameData) {
				Spew (Instance);
			}

			// accounts
			if (accounts) {
				SpewAccounts (Instance);
			}
		}

		private static void Spew ( GameData gd) {
			// Logs each act and each of its levels with order and state.
			Debug.Log ("Spewing... Acts:" + gd.acts.Count);
			foreach (var a in gd.acts) {
				Debug.Log ("Act " + a.name + " : " + a.order + " = " + a.state);
				foreach (var l in a.levels) {
					Debug.Log ("*Level " + l.name + " : " + l.order + " = " + l.state);
				}
			}
		}

		private static void SpewAccounts ( GameData gd ) {

			Debug.Log ("Spewing Accounts");

			
			foreach (var acc in gd.accounts) {
				
				// Lists each account's own acts, then, for every level and every available
				// difficulty, the normalState of that account's score.
				var actlist = acc.GetAvailableActs ();
				
				Debug.Log ("Spewing Account: " + acc.id + ".  Acts: " + actlist.Count);
				
				foreach (var a in actlist) {
					Debug.Log ("Act " + a.name + " : " + a.order + " = " + a.state);
					foreach (var l in a.levels) {
						Debug.Log ("*Level " + l.name + " : " + l.order + " = " + l.state);
						foreach ( var ds in acc.GetAvailableDifficulties() ) {
							var score = acc.GetAccountScore(l, ds);
							Debug.Log("** " + ds.ToString() + " = " + score.normalState.ToString());
						}
					}
				}
			}
		}

	}

}
