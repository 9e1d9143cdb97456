/*
 * A destructible fuel store. SpendFuel and Refuel move fuel out or in and return whatever part of
 * the request the tank could not cover or hold. On destruction the tank asks a ShipControls on its
 * parent to drop it.
 */
using UnityEngine;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class FuelTank : Destructible {
        public float fuel;
        public float fuelMax;
    
        public float SpendFuel(float fuelSpent) {
            float fuelDelta = fuel - fuelSpent;
            float overSpend = 0.0f;
    
            if (fuelDelta < 0) {
                // For example, with 3 fuel and a spend of 5, the tank empties and returns the 2 it
                // could not supply.
                overSpend = fuelDelta * -1;
                fuel = 0; 
            }
            else {
                fuel = fuelDelta;
            }
    
            return overSpend;
        }
    
        public float Refuel(float refuelAmount) {
            float fuelDelta = Mathf.Min(fuelMax - fuel, refuelAmount);

            fuel += fuelDelta;

            // For example, with fuelMax 10, fuel 8 and a refuel of 5, only 2 fits and 3 is handed
            // back.
            return refuelAmount - fuelDelta;
        }

        protected override void PostDestroy()
        {
            // Remove ourself from the ship's fuel tank list
            // Can't destroy the game object because we're a child
            // and SHUTDOWN will happen on the child
            Transform parent = this.transform.parent;
            if (parent != null) {
                ShipControls shipControl = parent.GetComponent<ShipControls>();
                if (shipControl != null) {
                    shipControl.RemoveFuelTank(this);
                }
            }
        }

        protected override void PostShowDamage(float damageAmount)
        {

        }
    }
}
