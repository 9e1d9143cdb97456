/*
 * Supplies the loadable act numbered 1. It builds a single GameAct stamped with this class's
 * version and adds sixteen levels, each created with a reference back to that act. Level orders
 * run from 10 to 160 in steps of ten. Display names differ from the scene names used for loading.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameSetup {
    public class LoadableActs_DriversEd : iLoadableAct {
        /// <summary>
        /// This value is copied onto the act, so a change here changes the version the act carries.
        /// </summary>
        private const float VERSION = .05f;
        /// <summary>
        /// This flag is never changed, so ResetRequired always reports true.
        /// </summary>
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
            GameAct driversEd = new GameAct("Driver's Ed", 1, LevelStates.available);
            // The act carries the same version that GetVersion reports.
            driversEd.version = VERSION;

            //Level 01-10
            Level upAndDown = new Level("Up and Down", "up-and-down", 10, LevelStates.available, driversEd);
            // Levels are added in ascending order.
            driversEd.AddLevel(upAndDown);

            //Level 01-20
            Level rotateOrExplode = new Level("Turning", "rotate-or-explode", 20, LevelStates.archived, driversEd);
            // Only the first level starts available. This one and the next are archived, and every
            // later level starts locked.
            driversEd.AddLevel(rotateOrExplode);

            //Level 01-30
            Level rotation = new Level("Rotation", "rotation", 30, LevelStates.archived, driversEd);
            driversEd.AddLevel(rotation);

            //Level 01-40
            Level spaceCircuitMatressBordered = new Level("Matress Circuit", "space-circuit-matress-bordered", 40, LevelStates.locked, driversEd);
            driversEd.AddLevel(spaceCircuitMatressBordered);

            //Level 01-50
            Level landingFlat = new Level("Flip the Matress", "rotational-landing", 50, LevelStates.locked, driversEd);
            driversEd.AddLevel(landingFlat);

            //Level 01-60
            Level spaceCircuitMatress = new Level("MC - borderless", "space-circuit-matress", 60, LevelStates.locked, driversEd);
            driversEd.AddLevel(spaceCircuitMatress);

            //Level 01-70
            Level spaceCircuit = new Level("MC - untethered", "space-circuit", 70, LevelStates.locked, driversEd);
            driversEd.AddLevel(spaceCircuit);

            //Level 01-80
            Level moonToPlanet = new Level("Planet Hopping", "moon-to-planet", 80, LevelStates.locked, driversEd);
            driversEd.AddLevel(moonToPlanet);

            //Level 01-90
            Level landAroundPlanet = new Level("Switch Poles", "land-around-planet", 90, LevelStates.locked, driversEd);
            driversEd.AddLevel(landAroundPlanet);

            //Level 01-100
            Level landingFlat2 = new Level("Landing", "landing-flat", 100, LevelStates.locked, driversEd);
            driversEd.AddLevel(landingFlat2);

            //Level 01-110
            Level smallCircle = new Level("Small Circle", "small-circle", 110, LevelStates.locked, driversEd);
            driversEd.AddLevel(smallCircle);

            //Level 01-120
            Level hardCorners = new Level("Hard Corners", "hard-corners", 120, LevelStates.locked, driversEd);
            driversEd.AddLevel(hardCorners);

            //Level 01-130
            Level orbitTrack = new Level("Orbit Track 1", "orbit-track", 130, LevelStates.locked, driversEd);
            driversEd.AddLevel(orbitTrack);

            //Level 01-140
            Level dodgeCones = new Level("Dodge", "dodge-cones", 140, LevelStates.locked, driversEd);
            driversEd.AddLevel(dodgeCones);

            //Level 01-150
            Level orbitTrack2 = new Level("Orbit Track 2", "orbit-track2", 150, LevelStates.locked, driversEd);
            driversEd.AddLevel(orbitTrack2);



            //Level 01-160
            Level end = new Level("Thanks!", "thanks-for-playing", 160, LevelStates.locked, driversEd);
            driversEd.AddLevel(end);

            // The returned list always holds exactly this one act.
            loadableActs.AddLast(driversEd);
            return loadableActs;
        }

    }
}
