/*
 * Declares two enums, six level modes and four level states, each numbered from 0.
 */
using UnityEngine;

namespace SpaceGame.GameSetup{
	public enum LevelModes {
		story, time, fuel, health, challenge, free
	};

	public enum LevelStates {
		available, hidden, archived, locked
	};
}
