/*
 * Each frame, casts a ray on the Main layer from this spot toward the object found by the Player
 * tag, and logs when the first thing hit is the ship, its landing gear or its colliders.
 */
using SpaceGame.Utility;
using SpaceGame.Events;
using SpaceGame.GameSetup;

using UnityEngine;

namespace SpaceGame.GameObjects
{
    public class SunBurnSpot
        : MonoBehaviour
    {
        const float MAXRAYDISTANCE = 99999f;

        public float heatPerSecond = 1f;

        GameObject playerShip;

        void Awake()
        {
            playerShip = GameObject.FindWithTag("Player");
        }

        private void Update()
        {
            RaycastHit hit;
            // Aiming at the ship means any Main-layer collider in between takes the hit, blocking
            // the beam.
            Vector3 forward = playerShip.transform.position - transform.position;

            Debug.DrawRay(transform.position, forward);

            int mask = LayerMask.GetMask("Main");

            if (Physics.Raycast(transform.position, forward, out hit, MAXRAYDISTANCE, mask))
            {
                if (hit.transform.tag == "Player" ||
                    hit.transform.tag == "LandingGear" ||
                    hit.transform.tag == "PlayerColliders")
                {
                    Debug.Log("Sunbeam hit player");
                }
                else
                {
                }
            }
        }
    }
}
