/*
 * Holds no state and has only a parameterless constructor.
 */
using UnityEngine;

namespace SpaceGame.GameSetup {
    public class GameOptions {
        public GameOptions() { }
    }
}
