/*
 * Turns the end state of the player's ship into a weighted score and a ledger of pay, bills,
 * interest and running costs. SetMode must pick the weights for the current mode before any
 * GetScoreValues call. The Ship and ShipControls overloads only extract fuel and health and pass
 * them to the float versions. Pay and bonus accumulate through AddPay and AddBonus during play and
 * are read when the results are built.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;
using SpaceGame.GameObjects;

namespace SpaceGame.SceneSetup {
	/// <summary>
	/// Result of one scoring pass; calculated tells SceneManager the values are filled in.
	/// </summary>
	[System.Serializable]
	public class ScoreValues {
		public float fuelScore;
		public float timeScore;
		public float healthScore;
		public float totalScore;
		public float bonusScore;
		public float difficultyWeight;
		public bool calculated = false;
		
		public void DebugLog() {
			Debug.Log("Scores.Debug: fuel=" + fuelScore + 
			          ", health=" + healthScore + 
			          ", time=" + timeScore +
			          ", bonus=" + bonusScore);
		}
	}
	
	/// <summary>
	/// Per-mode multipliers chosen by SetMode.
	/// </summary>
	[System.Serializable]
	public class ScoreWeight {
		public LevelModes modeName;
		public float fuelWeight;
		public float timeWeight;
		public float healthWeight;
	}

	[System.Serializable]
	public class Score : MonoBehaviour {
		public List<ScoreWeight> weights;
		public LevelModes defaultMode;
		public float difficultyWeight = 1.0f;
		private ScoreWeight selectedModeWeights;
		private bool hasScore = true;
		public float bonusScore;
		public float pay;
		
		/// <summary>
		/// Costs are negative by default so spent fuel and damage appear as deductions.
		/// </summary>
		public float fuelCost = -1.0f;
		public float repairCost = -1.0f;
		public float timePayBonus = 1.0f;
		
		private Timer timer;
		
		void Awake() {
			timer = (Timer)GameObject.FindGameObjectWithTag("Timer").GetComponent(typeof(Timer));
		}

		/// <summary>
		/// Fuel and health scale by their weights; time scores only once the timer has run, as
		/// weight times time left, never below zero. Example: fuel 80 × 2, health 50 × 3, time
		/// weight 10 with 20 s left, no bonus, difficulty 1.5 gives (160+150+200)×1.5 = 765.
		/// </summary>
		public ScoreValues GetScoreValues(float fuel, float health) {
			if (!hasScore) {
				return null;
			}
			ScoreValues scoreValues = new ScoreValues();
			
			scoreValues.fuelScore = fuel * this.selectedModeWeights.fuelWeight;
			scoreValues.healthScore = health * this.selectedModeWeights.healthWeight;
			
			scoreValues.timeScore = 0.0f;
			if (timer.GetTime() != 0) {
				scoreValues.timeScore = this.selectedModeWeights.timeWeight * (timer.GetTargetTime() - timer.GetTime());
				if (scoreValues.timeScore < 0.0f) {
					scoreValues.timeScore = 0.0f;
				}
			}
			scoreValues.bonusScore = this.bonusScore;
			scoreValues.difficultyWeight = this.difficultyWeight;
			
			scoreValues.totalScore = (scoreValues.fuelScore + scoreValues.healthScore + scoreValues.timeScore + scoreValues.bonusScore) * difficultyWeight;
			scoreValues.calculated = true;
			
			return scoreValues;
		}
		
		public ScoreValues GetScoreValues(Ship ship) {
			return GetScoreValues(ship.fuel, ship.health);
		}
		
		public ScoreValues GetScoreValues(ShipControls shipControls) {
			return GetScoreValues(shipControls.GetTotalFuel(), shipControls.health.health);
		}


		/// <summary>
		/// Draws a random number of account bills below numberOfBills, then adds Pay, Interest
		/// (rate × debt), Fuel Cost and Repair Cost; a bill named like one of these makes Add
		/// throw. Spending 30 fuel at cost -1 gives -30. Without an account only the four fixed
		/// entries appear, with interest zero.
		/// </summary>
		public Dictionary<string, float> GetBalanceSheet(int numberOfBills, float fuelSpent, float damageDone) {
			if (!hasScore) {
				return null;
			}

			Dictionary<string, float> balanceSheet = new Dictionary<string, float>();

			Account account = GameData.GetAccount();
			float debt = 0.0f;
			float interestRate = 0.0f;
			if (account!=null) {
				Dictionary<string, float> bills = account.GetBills(Random.Range(0, numberOfBills));
				debt = GameData.GetAccount().GetDebt();
				interestRate = GameData.GetAccount().GetInterestRate();
				foreach(string descrip in bills.Keys) {
					balanceSheet.Add(descrip, bills[descrip]);
				}
			}
			
			balanceSheet.Add("Pay", this.pay);
			balanceSheet.Add("Interest", interestRate * debt);
			balanceSheet.Add("Fuel Cost", fuelSpent * fuelCost);
			balanceSheet.Add("Repair Cost", damageDone * repairCost);
			
			return balanceSheet;
		}
		
		/// <summary>
		/// Fuel spent and damage taken are the gaps between maximum and current values.
		/// </summary>
		public Dictionary<string, float> GetBalanceSheet(int numberOfBills, Ship ship) {
			return GetBalanceSheet(numberOfBills,
			                       ship.fuelMax - ship.fuel,
			                       ship.healthMax - ship.health);
		}
		
		public Dictionary<string, float> GetBalanceSheet(int numberOfBills, ShipControls shipControls) {
			return GetBalanceSheet(numberOfBills,
			                       shipControls.GetTotalMaxFuel() - shipControls.GetTotalFuel(),
			                       shipControls.health.healthMax - shipControls.health.health);
		}

		/// <summary>
		/// Takes the first weight entry for the mode; returns false and keeps the previous
		/// selection when none matches.
		/// </summary>
		public bool SetMode(LevelModes modeName) {
			foreach(ScoreWeight weight in weights) {
				if (weight.modeName == modeName) {
					selectedModeWeights = weight;
					Debug.Log("Scoring set to " + modeName);
					return true;
				}
			}
			Debug.Log("Scoring mode '" + modeName + "' not found");
			return false;
		}

		public float AddBonus(float bonusValue) {
			return bonusScore += bonusValue;
		}
		
		public float AddPay(float payIncrease) {
			return pay += payIncrease;
		}
	}
}
