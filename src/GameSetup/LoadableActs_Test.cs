/*
 * Supplies the act numbered 4, which holds a single available level ordered 10. GetActs returns it
 * as the only element of the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameSetup {
    public class LoadableActs_Test : iLoadableAct {
        private const float VERSION = .01f;
        private bool doReset = true;

        public float GetVersion() {
            return VERSION;
        }
        public bool ResetRequired() {
            return doReset;
        }

        public LinkedList<GameAct> GetActs() {
            LinkedList<GameAct> loadableActs = new LinkedList<GameAct>();

            //Act
            GameAct test = new GameAct("Test", 4, LevelStates.available);
            test.version = VERSION;

            // Level 04-10
            Level menuChange = new Level("Menu Change Test", "menuChange", 10, LevelStates.available, test);
            test.AddLevel(menuChange);

            loadableActs.AddLast(test);
            return loadableActs;
        }
    }
}
