/*
 * Scales a level's ship, score and timer for a difficulty. SetDifficulty picks a stat multiplier
 * and a time multiplier, and DoAdjustments applies them. Each call multiplies the current values
 * again, so two calls compound.
 */
using UnityEngine;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	public static class DifficultySetter {
		public const float SUPEREASYADJUSTMENT = 2;
		public const float EASYADJUSTMENT = 1.5f;
		public const float NORMALADJUSTMENT = 1;
		public const float HARDADJUSTMENT = .75f;
		public const float SUPERHARDADJUSTMENT = .5f;
		
		public const float TIMEADJUSTMENTSUPEREASY = 2;
		public const float TIMEADJUSTMENTEASY = 1.5f;
		public const float TIMEADJUSTMENTNORMAL = 1;
		public const float TIMEADJUSTMENTHARD = .9f;
		public const float TIMEADJUSTMENTSUPERHARD = .8f;
		
		public static void SetDifficulty(DifficultySetting ds, Ship ship, Score score, Timer timer) {
			switch(ds) {
			case DifficultySetting.supereasy:
				DoAdjustments(ship, score, timer, SUPEREASYADJUSTMENT, TIMEADJUSTMENTSUPEREASY);
				break;
			case DifficultySetting.easy:
				DoAdjustments(ship, score, timer, EASYADJUSTMENT, TIMEADJUSTMENTEASY);
				break;
			case DifficultySetting.medium:
			// Medium, and any value without its own case, get the neutral 1 and 1.
			default:
				DoAdjustments(ship, score, timer, NORMALADJUSTMENT, TIMEADJUSTMENTNORMAL);
				break;
			case DifficultySetting.hard:
				DoAdjustments(ship, score, timer, HARDADJUSTMENT, TIMEADJUSTMENTHARD);
				break;
			case DifficultySetting.superhard:
				DoAdjustments(ship, score, timer, SUPERHARDADJUSTMENT, TIMEADJUSTMENTSUPERHARD);
				break;
			}
		}
		
		private static void DoAdjustments(Ship ship, Score score, Timer timer, float adjustment, float timeAdjustment) {
			// Keeps the fuel fraction. On easy, 50 of 100 gives a ratio of 0.5, so fuelMax becomes
			// 150 and fuel becomes 75. Health is handled the same way, so fuelMax and healthMax
			// must be nonzero.
			float temp = ship.fuel/ship.fuelMax;
			ship.fuelMax *= adjustment;
			ship.fuel = ship.fuelMax * temp;
			
			temp = ship.health/ship.healthMax;
			ship.healthMax *= adjustment;
			ship.health = ship.healthMax * temp;
			
			ship.landingGearTollerance *= adjustment;
			
			// The weight is divided, so easier settings lower it: 1.5 turns 1 into about 0.67,
			// while hard's 0.75 raises it to about 1.33.
			score.difficultyWeight /= adjustment;
			
			// Uses the separate time multiplier. Hard's 0.9 turns a 60 second target into 54.
			timer.targetTime *= timeAdjustment;
		}
	}
}
