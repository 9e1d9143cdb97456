/*
 * Ends the scene when the player reaches it. The first PlayerCollider or LandingGear entry calls
 * ExternalSceneFinish on the Player-tagged Ship, optionally after a push along its current xy
 * velocity.
 */
using UnityEngine;
using SpaceGame.GameSetup;

namespace SpaceGame.GameObjects
{
    public class Portal : MonoBehaviour
    {
        public bool speedUpShip = true;

        private bool hasWarped = false;
        private Ship playerShip;

        void Start() {
            playerShip = (Ship)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Ship));
        }

        void OnTriggerEnter(Collider collider) {
            if (!hasWarped) {
                if (collider.tag == "PlayerCollider" || collider.tag == "LandingGear") {
                    // The flag is set before anything else, so a second player collider entering
                    // does nothing.
                    hasWarped = true;
                    Debug.Log ("Warping!");
                    if (speedUpShip) {
                        // Each axis gets velocity × 100 × mass; for example, velocity (2, 1) and
                        // mass 3 give (600, 300, 0).
                        playerShip.rigidbody.AddForce(
                            playerShip.rigidbody.velocity.x * 100.0f * playerShip.rigidbody.mass
                            , playerShip.rigidbody.velocity.y * 100.0f * playerShip.rigidbody.mass
                            , 0.0f);
                    }

                    playerShip.ExternalSceneFinish();
                }
            }
        }
    }
}
