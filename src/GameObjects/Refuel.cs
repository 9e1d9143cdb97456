/*
 * A refuelling zone that, on every frame a player collider stays inside, gives the ship
 * fuelPerSecond scaled by the frame time.
 */
using UnityEngine;

namespace SpaceGame.GameObjects
{
    [RequireComponent (typeof (BoxCollider))]
    public class Refuel : MonoBehaviour
    {
        public float fuelPerSecond = 1.0f;

        void OnTriggerStay(Collider triggerObject) {
            if (triggerObject.tag == "PlayerCollider" || triggerObject.tag == "LandingGear") {
                ShipControls shipControls;
                if (triggerObject.tag == "PlayerCollider" ) {
                    // A PlayerCollider carries ShipControls itself, while landing gear reaches it
                    // through its parent.
                    shipControls = triggerObject.gameObject.GetComponent<ShipControls>();
                }
                else {
                    shipControls = triggerObject.transform.parent.gameObject.GetComponent<ShipControls>();
                }

                // For example, 1 fuel per second over a 0.02 s frame gives 0.02.
                shipControls.Refuel(fuelPerSecond * Time.deltaTime);
            }
        }
    }
}
