/*
 * A proximity gas mine: any collider entering its trigger sphere arms it, collapsing the sphere to
 * zero and moving the object to the Main layer. Update then counts explosionDelay down while
 * tinting the parent sprite toward red, and activates the explosion object once the delay passes.
 * After that, FixedUpdate grows the sphere evenly to explosionMaxSizeRatio times its authored
 * radius over explosionTime, then destroys the parent object. Each rigidbody the growing sphere
 * sweeps in is pushed away from the mine, and the player is also damaged; both effects shrink as
 * the radius grows.
 */
using UnityEngine;

namespace SpaceGame.GameObjects
{
    public class BoomGas : MonoBehaviour
    {

        public float explosionDelay = 1.0f;  // seconds
        public float explosionTime = 1.0f;  // seconds
        public float explosionMaxSizeRatio = 10.0f;
        public float explosionForce = 10.0f;
        public float damageMax = 100.0f;
        public float redMaximum = 0.1f;
        public GameObject explosion;

        public bool triggered;

        private float currentRadius = 0;
        private bool exploded = false;
        private SphereCollider explosionRadius;
        private float explosionMaxRadius;
        private tk2dSprite parentSprite;
        private float startingExplosionDelay;

        // Use this for initialization
        void Start ()
        {
            explosionRadius = gameObject.GetComponent<SphereCollider>();
            currentRadius = explosionRadius.radius;
            // The maximum is taken from the authored radius before the arming step collapses it,
            // for example 0.5 × 10 = 5.
            explosionMaxRadius = currentRadius * explosionMaxSizeRatio;
            parentSprite = transform.parent.GetComponent<tk2dSprite>();
            startingExplosionDelay = explosionDelay;

        }
    
        // Update is called once per frame
        void Update ()
        {
            if (triggered) {
                explosionDelay -= Time.deltaTime;
                // This is the fraction of the delay left plus redMaximum. With the defaults it
                // starts at 1.1, and halfway through it is 0.5 + 0.1 = 0.6 for green and blue, so
                // the sprite drifts toward its red channel.
                float newAmount = (explosionDelay / startingExplosionDelay) + redMaximum;
                parentSprite.color = new Color(parentSprite.color.r, newAmount, newAmount);
                Debug.Log("Parent color = " + parentSprite.color);
                // Once the delay is below zero this branch runs on every later frame as well,
                // setting the same flag and activating the same object again.
                if (explosionDelay < 0) {
                    exploded = true;
                    explosion.SetActive(true);
                }
            }
        }

        void FixedUpdate ()
        {
            if (exploded) {
                if (currentRadius < explosionMaxRadius) {
                    // An even step, so the radius goes from zero to the maximum in explosionTime.
                    currentRadius = Mathf.Min(explosionMaxRadius, currentRadius + explosionMaxRadius * Time.deltaTime / explosionTime);
                }
                else {
                    // Destroying the parent takes this object with it, so the mine is gone one
                    // physics step after the sphere reaches full size.
                    Destroy(gameObject.transform.parent.gameObject);
                }
                explosionRadius.radius = currentRadius;
            }
        }

        /// <summary>
        /// Calling this from outside starts only the countdown; unlike a collider entering, it
        /// leaves the sphere radius and layer as they are.
        /// </summary>
        public void Trigger() {
            triggered = true;
        }

        void OnTriggerEnter(Collider collider) {
            if (exploded) {
                Rigidbody rigidBody = null;

                if (collider.gameObject.rigidbody != null) {
                    rigidBody = collider.gameObject.rigidbody;
                }
                else if (collider.transform.parent != null && collider.transform.parent.rigidbody != null) {
                    rigidBody = collider.transform.parent.rigidbody;
                }

                if (rigidBody != null) {
                    Vector3 childPosition = rigidBody.gameObject.transform.position;
                    Vector3 parentPosition = gameObject.transform.position;

                    // This mimics a skewing of the foce to the edges of the explosion
                    float distanceAlpha = (explosionMaxRadius - currentRadius) / explosionMaxRadius;
                    // distanceAlpha falls from 1 to 0 as the sphere grows, so bodies caught early
                    // get more; with a max of 5 and a current radius of 2 it is 0.6. The push also
                    // scales with the body's offset from the mine, and z is zeroed to keep it in
                    // the plane.
                    Vector3 vectorToChild = explosionForce * distanceAlpha * (childPosition - parentPosition);
                    vectorToChild.z = 0.0f;

                    Debug.Log("Applying force = (" + vectorToChild + ") to " + rigidBody.gameObject.name);

                    rigidBody.gameObject.rigidbody.AddForce(vectorToChild);

                    // This here is probably a little tooooo hard coded to be
                    // a reusable class for any destrucitble object in the game.
                    if (rigidBody.gameObject.tag == "Player") {

                        // A Ship component is tried first and ShipControls only as a fallback;
                        // with alpha 0.6 and damageMax 100 either one takes 60.
                        Ship playerShip = rigidBody.gameObject.GetComponent<Ship>();
                        if (playerShip != null) {
                            playerShip.TakeDamage(damageMax * distanceAlpha);
                        }
                        else
                        {
                            ShipControls shipControl = rigidBody.gameObject.GetComponent<ShipControls>();
                            if (shipControl != null)
                            {
                                shipControl.TakeDamage(damageMax * distanceAlpha);
                            }
                        }
                    }
                }
            }
            else if (!triggered) {
                Debug.Log("Triggered by " + collider.gameObject.name);
                Trigger();
                gameObject.layer = LayerMask.NameToLayer("Main");
                // currentRadius is reset together with the collider so that FixedUpdate's growth
                // starts from the centre rather than from the authored radius.
                explosionRadius.radius = currentRadius = 0.0f;
            }
        }
           
    }
}
