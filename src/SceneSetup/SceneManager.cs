/*
 * Runs one level: on load it picks the play mode, finds the player ship, timer and score
 * components, applies difficulty, starts music and listens on the game event bus. Play can end
 * through the ship's finish event, a timer expiry, a "ShipFinished" event or InvokeSceneFinished,
 * and all but a failing timeout run the SceneFinished coroutine. SaveGame writes the current
 * mode's records into the account score and saves the game. GetScores and GetBalanceSheet compute
 * their values once and cache them for later readers. Pause and Unpause share the timer state and
 * Time.timeScale through StopPhysics and StartPhysics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SpaceGame.Cam;
using SpaceGame.GameSetup;
using SpaceGame.GameObjects;
using SpaceGame.Events;

namespace SpaceGame.SceneSetup {

	[Serializable]
	public class SceneManager : MonoBehaviour {
		public bool autoStartTime = true;
		/// <summary>
		/// Last non-zero Time.timeScale, which StartPhysics restores; starting at 1 means a scene
		/// entered with time frozen resumes at normal speed.
		/// </summary>
		public float timeScaleBeforePause = 1.0f;
		public bool failOnTimeOut = true;
		/// <summary>
		/// Filled through AddExpense; each entry is charged on the balance sheet only when its
		/// account condition holds.
		/// </summary>
		private List<Expense> expenses = new List<Expense>();
		/// <summary>
		/// Upper bound handed to Score.GetBalanceSheet; the number of bills drawn is random and
		/// below this value, so 2 gives zero or one bill.
		/// </summary>
		public int maxBills = 2;

		/// <summary>
		/// When true the end-of-scene event carries Passed or Failed; when false it is plain
		/// "ScoresReady".
		/// </summary>
		public bool canScoreFail = true;

		/// <summary>
		/// Mode used when no saved game is loaded.
		/// </summary>
		public LevelModes testMode;
		private  LevelModes thisMode;
		/// <summary>
		/// Account record for this level and difficulty; stays null without a loaded game, and then
		/// SaveGame writes nothing.
		/// </summary>
		private AccountScore thisScore;

		public AudioClip bgMusic;

		private Timer timer;
		private bool timerWasOnBeforePause = false;
		private bool paused;
		private Score scoreObject;
		private ScoreValues scoreValues;
		private Dictionary<string, float> balanceSheet;
		/// <summary>
		/// Stat events, achievements and mode unlocks collected during play; their count is
		/// published with the scores-ready event.
		/// </summary>
		private LinkedList<string> notices = new LinkedList<string>();
		/// <summary>
		/// Stats written to the account only when the level is passed.
		/// </summary>
		public List<StatHelper> statsOnComplete = new List<StatHelper>();
		/// <summary>
		/// Set by SaveGame so that timer expiries after the result is saved are ignored.
		/// </summary>
		private bool sceneFinished = false;

		private Ship playerShip;
		private ShipControls playerShipControls;

		private CameraFollow gameCamFollow;

		private GameEventManager.GameEventHandler listenerDelegate;

		private AudioSource hooraySound;

		public GameObject winEffects;

		/// <summary>
		/// Clears the event bus for the new scene before subscribing this object's listener;
		/// OnDisable removes it again.
		/// </summary>
		void Awake() {
			GameEventManager.Reset();
			listenerDelegate = new GameEventManager.GameEventHandler(SceneManagerListener);
			GameEventManager.Subscribe(listenerDelegate);
		}

		// Use this for initialization
		void Start () {
			//Initialize random number generator
			UnityEngine.Random.seed = DateTime.Now.Second;

			// If time is frozen on entry, the saved scale (1 unless changed) is restored so
			// physics runs.
			if (Time.timeScale == 0.0f) {
				StartPhysics();
			}

			//Set Mode
			thisMode = GameData.GetMode();
			// With a loaded game the account score is fetched; in both branches the mode is
			// published as "MODE:<mode>" so mode-specific objects can react.
			if (GameData.IsLoaded()) {
				thisScore = GameData.GetAccount().GetAccountScore(GameData.GetLevel().Value, GameData.GetDifficulty());
				GameEventManager.Publish("MODE:"+thisMode, thisMode.ToString());
			}	else {
				thisMode = testMode;
				GameEventManager.Publish("MODE:"+thisMode, thisMode.ToString());
			}

			GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

			if (playerObject != null){
				playerShip = playerObject.GetComponent<Ship>();
				if (playerShip != null) {
					// The ship's own finish event leads into SceneFinished.
					playerShip.SceneFinish += new GameObjects.Ship.SceneFinishedHandler(ShipFinished);
				}
				playerShipControls = playerObject.GetComponent<ShipControls>();
				if (playerShipControls != null) {
				}
			}

			// Timer and Score are found by tag and must exist in the scene; the calls below assume
			// both.
			timer = (Timer)GameObject.FindGameObjectWithTag("Timer").GetComponent(typeof(Timer));
			if (!autoStartTime) {
				timer.TurnOff();
			}
			// Expiry goes to TimeExpired, which either fails the level or finishes it.
			timer.TimeExpired += new Timer.TimeExpiredHandler(TimeExpired);
			scoreObject = (Score)GameObject.FindGameObjectWithTag("Score").GetComponent(typeof(Score));
			// Selects the score weights for the mode; Score.GetScoreValues depends on this having
			// matched.
			scoreObject.SetMode(thisMode);

			if (playerShip!=null && scoreObject!=null && timer!=null) {
				Debug.Log("Setting difficulty settings to " + GameData.GetDifficultyString());
				DifficultySetter.SetDifficulty(GameData.GetDifficulty(), playerShip, scoreObject, timer);
			}

			//Initialize background music
			if (bgMusic!=null){
				// The clip loops only when Load reports success; playback starts in both cases.
				if (BGMusic.Load(bgMusic)) {
					BGMusic.SetLoop(true);
					BGMusic.Play();
				}	else {
					BGMusic.Play();
				}
			}

			// Played on a pass in SceneFinished.
			hooraySound = (AudioSource)transform.GetComponent(typeof(AudioSource));

			// The camera is found by name; pausing and finishing skip it when it is missing.
			GameObject gameCameraObject = GameObject.Find("Game Camera");
			if (gameCameraObject!=null) {
				gameCamFollow = (CameraFollow)gameCameraObject.GetComponent(typeof(CameraFollow));
			}
		}

		public void Pause() {
			// The assignment records whether the timer was running and tests it in one step, so
			// Unpause restarts the timer only if pausing stopped it.
			if (this.timerWasOnBeforePause = this.timer.IsOn()) {
				timer.TurnOff();
			}
			this.StopPhysics();

			if (gameCamFollow!=null) {
				gameCamFollow.Pause();
			}
			paused = true;
		}

		public void Unpause() {
			if (this.timerWasOnBeforePause) {
				this.timer.TurnOn();
			}
			this.StartPhysics();

			if (gameCamFollow!=null) {
				gameCamFollow.Unpause();
			}
			paused = false;
		}

		private void StopPhysics() {
			// Keeps the previous non-zero scale: at 0.5, pausing stores 0.5; a second pause while
			// frozen would otherwise store 0 and StartPhysics would leave the game frozen.
			this.timeScaleBeforePause = (Time.timeScale == 0.0f)?this.timeScaleBeforePause:Time.timeScale;
			Time.timeScale = 0.0f;
		}

		private void StartPhysics() {
			Time.timeScale = this.timeScaleBeforePause;
		}

		private void ShipFinished() {
			StartCoroutine(SceneFinished());
		}

		/// <summary>
		/// Ignored once the result is saved. With failOnTimeOut the ship is destroyed and a failed
		/// attempt saved; clearing scoreValues makes a later GetScores compute fresh values.
		/// Otherwise a timeout ends the level like a finish.
		/// </summary>
		void TimeExpired() {
			if (!sceneFinished) {
				
				if (this.failOnTimeOut) {
					if (playerShip!=null){
						playerShip.Destroy();
						SaveGame(true);
						scoreValues = null;
					} else if (playerShipControls!=null){
						playerShipControls.Destroy();
						SaveGame(true);
						scoreValues = null;
					}
				}	else {
					ShipFinished();
				}
			}
		}

		/// <summary>
		/// Does nothing without an account score. Each call counts an attempt, pass or fail, then
		/// updates only the records of the current mode when scores exist.
		/// </summary>
		private void SaveGame(bool failed) {
			if (thisScore != null) {
				sceneFinished = true;
				thisScore.attempts++;
				if (scoreValues != null) {
					switch(thisMode) {
					case LevelModes.story:
						thisScore.totalScore += scoreValues.totalScore;
						thisScore.lastScore = scoreValues.totalScore;
						if (thisScore.maxScore < scoreValues.totalScore) {
							thisScore.maxScore = scoreValues.totalScore;
						}
						break;
					case LevelModes.fuel:
						// Fuel is stored as a fraction: 30 of 60 remaining gives 0.5, kept if
						// above the best so far.
						float fuelPercent = 0.0f;
						if (playerShip!=null){
							fuelPercent = playerShip.fuel / playerShip.fuelMax;
						}	else if (playerShipControls!=null){
							fuelPercent = playerShipControls.GetFuelPercentage();
						}
						if (fuelPercent > thisScore.bestFuel) {
							thisScore.bestFuel = fuelPercent;
						}
						if (scoreValues.totalScore > thisScore.bestFuelScore) {
							thisScore.bestFuelScore = scoreValues.totalScore;
						}
						break;
					case LevelModes.health:
						float healthPercent = 0.0f;
						if (playerShip!=null){
							healthPercent = playerShip.health / playerShip.healthMax;
						}	else if (playerShipControls!=null){
							healthPercent = playerShipControls.health.health / playerShipControls.health.healthMax;
						}
						if (healthPercent > thisScore.bestHealth) {
							thisScore.bestHealth = healthPercent;
						}
						if (scoreValues.totalScore > thisScore.bestHealthScore) {
							thisScore.bestHealthScore = scoreValues.totalScore;
						}
						break;
					case LevelModes.time:
						// A best time of -1 means none recorded yet, so the first finish always
						// sets it; after that a lower elapsed time wins.
						if (timer.GetTime() < thisScore.bestTime || thisScore.bestTime == -1) {
							thisScore.bestTime = timer.GetTime();
						}
						if (scoreValues.totalScore > thisScore.bestTimeScore) {
							thisScore.bestTimeScore = scoreValues.totalScore;
						}
						break;
					case LevelModes.challenge:
						if (scoreValues.totalScore > thisScore.bestChallengeScore) {
							thisScore.bestChallengeScore = scoreValues.totalScore;
						}
						break;
					case LevelModes.free:
						break;
					}
				}	else {
					Debug.Log("No scores to report on");
				}
				GetBalanceSheet(); //Running it here makes sure that it's up to date
				// Only a pass advances the account: next level, completion stats, achievements and
				// mode unlocks, with each achievement and unlock appended to notices.
				if (!failed) {
					Debug.Log("Compiling notices");
					GameData.SetAccountNextLevel(true);
					if (GameData.IsLoaded()) {
						Account tempAcct = GameData.GetAccount();
						if (tempAcct!=null) {
							tempAcct.newAccount = false;
							if (this.statsOnComplete.Count>0) {
								foreach(StatHelper stat in this.statsOnComplete) {
									tempAcct.AddStat(stat.name, stat.value, stat.overwrite);
								}
							}
						}
						List<Achievement> unlockedAchievements = AchievementManager.Reconcile(GameData.GetAccount());
						foreach(Achievement achievement in unlockedAchievements) {
							notices.AddLast("Achievement: " + achievement.name);
							Debug.Log("Adding Achievement Notice " + achievement.name);
						}
						if (thisMode == LevelModes.story && GameData.UnlockOtherModes()) {
							notices.AddLast("New modes unlocked");
							Debug.Log("Adding new modes unlocked notice");
						}
					}
					GameData.UnlockNextLevel();
				}
				// Saved whether the attempt passed or failed.
				GameData.Save ();
			}	else {
				Debug.Log("thisScore is null, nothing will be saved");
			}
		}

		/// <summary>
		/// Computed from whichever of Ship or ShipControls the player has, then served from the
		/// cache until scoreValues is cleared or not marked calculated.
		/// </summary>
		public ScoreValues GetScores() {
			if (scoreValues == null || !scoreValues.calculated) {
				if (playerShip!=null){
					scoreValues = scoreObject.GetScoreValues(playerShip);
				}	else if (playerShipControls!=null){
					scoreValues = scoreObject.GetScoreValues(playerShipControls);
				}
			}
			return scoreValues;
		}

		/// <summary>
		/// Built once and cached; stays null if the player has neither component. Score entries
		/// overwrite a same-named time bonus through the indexer, while expenses use Add, which
		/// throws on a name already present.
		/// </summary>
		public Dictionary<string, float> GetBalanceSheet() {
			if (balanceSheet == null) {
				if (playerShip!=null || playerShipControls!=null) {
					balanceSheet = new Dictionary<string, float>();
					if (timer.hasBonus) {
						KeyValuePair<string, float> bonus = timer.GetTimeBonus();
						balanceSheet.Add(bonus.Key, bonus.Value);
					}
					
					Dictionary<string, float> scoreSheet;
					if (playerShip!=null){
						scoreSheet = scoreObject.GetBalanceSheet(this.maxBills, playerShip);
					}	else {
						scoreSheet = scoreObject.GetBalanceSheet(this.maxBills, playerShipControls);
					}
					if (scoreSheet != null) {
						foreach(KeyValuePair<string, float> entry in scoreSheet) {
							balanceSheet[entry.Key] = entry.Value;
						}
					}
					
					foreach(Expense expense in expenses) {
						Account tempAcct = GameData.GetAccount();
						// An expense is charged only when the account's HasStat check on its
						// condition passes.
						if (tempAcct != null && tempAcct.HasStat(expense.conditionKey, expense.conditionValue, expense.lessThan, true)) {
							balanceSheet.Add(expense.expenseName, expense.expenseValue);
						}
					}
					
				}
			}
			return balanceSheet;
		}
		public LinkedList<string> GetNotices() {
			return this.notices;
		}
		public void AddExpense(Expense newExpense) {
			this.expenses.Add(newExpense);
		}

		/// <summary>
		/// Stops the timer and camera tracking, then scores the run: a total below 500 fails, so
		/// 765 passes and triggers the win effects and cheer sound. The result is saved and
		/// announced with the notice count as the event value.
		/// </summary>
		private IEnumerator SceneFinished() {
			this.timer.TurnOff();
			if (gameCamFollow != null) {
				gameCamFollow.RemoveAllTargets();
			}
			if (playerShip!=null || playerShipControls!=null) {
				GetScores();
				bool failed = (scoreValues.totalScore < 500)?true:false;
				if (!failed) {
					if (this.winEffects != null) {
						this.winEffects.SetActive(true);
					}
					hooraySound.Play();
				}
				SaveGame(failed);
				if (canScoreFail) {
					GameEventManager.Publish("ScoresReady:"+((failed)?"Failed":"Passed"), notices.Count.ToString());
				}	else {
					GameEventManager.Publish("ScoresReady", notices.Count.ToString());
				}
			}	
			// extra time in case of win effects, etc.
			yield return new WaitForSeconds(2.0f);
		}

		/// <summary>
		/// Reloads the current level after one second; WaitForSeconds uses scaled time, so the
		/// reload waits while the game is paused.
		/// </summary>
		private IEnumerator Reset() {
			// give the death some time show some effects
			yield return new WaitForSeconds(1.0f);
			Application.LoadLevel(Application.loadedLevel);
		}

		/// <summary>
		/// "Pause" toggles pausing, "ShipDestroyed" removes the ship from the child Gravity object
		/// and reloads the level, stat events update the account, and "ShipFinished" ends the
		/// scene.
		/// </summary>
		protected void SceneManagerListener(string eventName, string value) {
			if (eventName=="Pause") {
				if (this.paused) {
					Unpause();
				}	else {
					Pause();
				}				
			}
			if (eventName == "ShipDestroyed") {
				if (playerShip!=null){
					((Gravity)transform.FindChild("Gravity").GetComponent(typeof(Gravity))).RemoveGravObject(playerShip.gameObject);
				}	else if (playerShipControls!=null){
					((Gravity)transform.FindChild("Gravity").GetComponent(typeof(Gravity))).RemoveGravObject(playerShipControls.gameObject);
				}
				StartCoroutine(Reset());
			}
			// A stat event is the STATEVENTSTRING prefix followed by at least two characters; the
			// remainder is both the notice text and the stat name.
			if (eventName.Length > Account.STATEVENTSTRING.Length + 1 && eventName.Substring(0, Account.STATEVENTSTRING.Length) == Account.STATEVENTSTRING) {
				notices.AddLast(eventName.Substring(Account.STATEVENTSTRING.Length));
				// An empty value records only the notice. If the value contains the overwrite
				// marker, that many leading characters are skipped, so the marker must come first;
				// float.Parse throws if the rest is not a number.
				if (value != string.Empty) {
					Account tempAcct = GameData.GetAccount();
					if (tempAcct != null)	{
						bool overwrite;
						int overwriteOffset;

						if (value.Contains(AchievementManager.OVERWRITEEVENTSTRING)) {
							overwrite = true;
							overwriteOffset = AchievementManager.OVERWRITEEVENTSTRING.Length;
						}	else {
							overwrite = false;
							overwriteOffset = 0;
						}
						float statValue = float.Parse(value.Substring(overwriteOffset));
						tempAcct.AddStat(eventName.Substring(Account.STATEVENTSTRING.Length), statValue, overwrite);
					}
				}
			}
			if (eventName=="ShipFinished") {
				StartCoroutine(SceneFinished());
			}
		}
		
		/// <summary>
		/// Lets other code end the scene through the same coroutine.
		/// </summary>
		public void InvokeSceneFinished() {
			StartCoroutine(SceneFinished());
		}
		
		/// <summary>
		/// Unsubscribes so the bus stops calling this object once it is disabled.
		/// </summary>
		void OnDisable() {
			GameEventManager.UnSubscribe(listenerDelegate);
		}
	}
}
