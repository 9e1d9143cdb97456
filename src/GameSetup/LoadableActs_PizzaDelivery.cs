/*
 * Supplies the loadable act numbered 2. It stamps its version on the act and adds five levels,
 * ordered 10 to 50, each linked back to the act. All five levels start available. ResetRequired
 * always returns true, and GetActs returns a single-element list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameSetup {
    public class LoadableActs_PizzaDelivery : iLoadableAct {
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
            GameAct pizzaDelivery = new GameAct("Pizza Delivery", 2, LevelStates.available);
            pizzaDelivery.version = VERSION;

            // Level 02-10
            Level firstDelivery = new Level("First Delivery", "pb-flat-first-delivery", 10, LevelStates.available, pizzaDelivery);
            pizzaDelivery.AddLevel(firstDelivery);

            // Level 02-20
            Level flatDeathCloud = new Level("Explosive Cloud", "pb-flat-deathcloud", 20, LevelStates.available, pizzaDelivery);
            pizzaDelivery.AddLevel(flatDeathCloud);

            // Level 02-30
            Level flatCave = new Level("Cave Pizza", "pb-cave-landing", 30, LevelStates.available, pizzaDelivery);
            pizzaDelivery.AddLevel(flatCave);

            // Level 02-40
            Level pizzaTracker = new Level("Aftermath", "pb-flat-traffic", 40, LevelStates.available, pizzaDelivery);
            pizzaDelivery.AddLevel(pizzaTracker);

            // Level 02-50
            Level flatHighway = new Level("Highway", "pb-highway-traffic", 50, LevelStates.available, pizzaDelivery);
            pizzaDelivery.AddLevel(flatHighway);

            loadableActs.AddLast(pizzaDelivery);
            return loadableActs;
        }
    }
}
