/*
 * Counts elapsed play time in fixed steps while switched on, raising TimeExpired past the limit
 * and publishing "Timer<seconds>" events at listed moments. SceneManager and Score read the
 * elapsed and target times to score a run and compute the time bonus.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.Events;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class Timer : MonoBehaviour {
		public delegate void TimeExpiredHandler();
		public event TimeExpiredHandler TimeExpired;

		public bool isOn = true;
		public float targetTime;
		public bool timeLimited;
		public float timeElapsed;
		public bool hasBonus = true;
		public float bonusPerSecond = 1.0f;
		public List<float> publishTimes;
		public bool hasNegativeBonus = false;
		
		void FixedUpdate() {
			if (isOn) {
				timeElapsed += Time.deltaTime;
				// Raised on every fixed step while on and past the limit, so listeners must
				// tolerate repeat calls.
				if(timeLimited && timeElapsed > targetTime && TimeExpired!=null) {
					TimeExpired();
				}
				if (publishTimes != null) {
					// Elapsed time rounded to two decimals must equal a listed time exactly to
					// fire; the entry is then removed so each fires once.
					float time2DecPlaces = (float)System.Math.Round(timeElapsed, 2);
					if (publishTimes.IndexOf(time2DecPlaces) != -1) {
						GameEventManager.Publish("Timer" + time2DecPlaces.ToString(), string.Empty);
						publishTimes.Remove(time2DecPlaces);
					}
				}
			}
		}

		public float GetTime() {
			return timeElapsed;
		}

		public float GetTargetTime() {
			return targetTime;
		}
	
		public bool IsOn() {
			return this.isOn;
		}
	
		public bool IsLimited() {
			return this.timeLimited;
		}
	
		public void TurnOn() {
			this.isOn = true;
		}
	
		public void TurnOff() {
			this.isOn = false;
		}

		public void Reset() {
			this.isOn = false;
			this.timeElapsed = 0.0f;
		}

		public KeyValuePair<string, float> GetTimeBonus() {
			// Target 60 s, 45 s elapsed and 2 per second give 30; at 70 s the value is -20,
			// clamped to 0 unless negative bonuses are allowed.
			float bonusValue = (this.targetTime - this.timeElapsed) * this.bonusPerSecond;
			if (!this.hasNegativeBonus && bonusValue < 0.0f) {
				bonusValue = 0.0f;
			}
			return new KeyValuePair<string,float>("Time Bonus", bonusValue);
		}

		public float AddTime(float timeChange) {
			return timeElapsed += timeChange;
		}
	}
}
