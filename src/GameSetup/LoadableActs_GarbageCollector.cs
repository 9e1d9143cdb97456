/*
 * Supplies the loadable act numbered 3, with its version stamped on the act and four levels added
 * in order 10 to 40. Unlike the act numbered 1, every level here starts available. ResetRequired
 * always returns true, and GetActs returns a list holding just this act.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameSetup {
    public class LoadableActs_GarbageCollector : iLoadableAct {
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
            GameAct garbageCollector = new GameAct("Garbage Collector", 3, LevelStates.available);
            garbageCollector.version = VERSION;

            // Level 03-10
            Level gcEasy = new Level("Trash 101", "gc-circle-easy", 10, LevelStates.available, garbageCollector);
            garbageCollector.AddLevel(gcEasy);

            // Level 03-20
            Level gcHighway = new Level("Rotation", "gc-highway-trash", 20, LevelStates.available, garbageCollector);
            garbageCollector.AddLevel(gcHighway);

            // Level 03-30
            Level gcMatress = new Level("Matress Circuit", "gc-multiple-planets", 30, LevelStates.available, garbageCollector);
            garbageCollector.AddLevel(gcMatress);

            // Level 03-40
            Level gcGas = new Level("Collecting with gas", "gc-multiple-planets-with-gas", 40, LevelStates.available, garbageCollector);
            garbageCollector.AddLevel(gcGas);

            loadableActs.AddLast(garbageCollector);
            return loadableActs;
        }

    }
}
