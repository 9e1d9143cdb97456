/*
 * A homing missile that turns toward a target (by default the Player-tagged object) and thrusts
 * along its up axis, or its right axis with rightDirection. With explode set, the first collision
 * turns its collider into a trigger, shows the boom child and hides the flame and renderer. The
 * sphere then grows to explosionMaxSizeRatio times its start radius over explosionTime, pushing
 * and damaging what it sweeps in. At full size the collider is disabled, and with destroyObject
 * the missile is removed. Reset restores the pre-flight state; the flame shows flameDelay seconds
 * after start or reset.
 */
using UnityEngine;
using System.Collections;

namespace SpaceGame.GameObjects
{
    public class Missile : MonoBehaviour, iResetable {
        public bool rightDirection;
        public GameObject target;
        public bool explode = true;
        public bool destroyObject = false;
        public float explosionTime = 1.0f;  // seconds
        public float explosionMaxSizeRatio = 10.0f;
        public float explosionForce = 10.0f;
        public float damageMax = 50.0f;
        public float thrust = 10.0f;
        public float flameDelay = 0.5f;
        GameObject explosion;
        GameObject flame;
        private float currentRadius = 0;
        private bool exploded = false;
        private SphereCollider explosionCollider;
        private float startingRadius;
        private float explosionMaxRadius;
        private tk2dSprite parentSprite;
        private Quaternion startRotation;
    
        void Start() {
            if (explode) {        
                explosionCollider = gameObject.GetComponent<SphereCollider>();
                // startingRadius is kept so the growth step can measure from it and Reset can
                // restore it.
                startingRadius = currentRadius = explosionCollider.radius;
                explosionMaxRadius = currentRadius * explosionMaxSizeRatio;
                explosion = transform.FindChild("boom").gameObject;
            }
            flame = transform.FindChild("flame").gameObject;
            startRotation = transform.rotation;
    
            if (target == null) {
                target = GameObject.FindWithTag("Player");
            }

            StartCoroutine(FlameDelay());
        }
    
        void FixedUpdate() {
            if (explode && exploded) {
                if (currentRadius < explosionMaxRadius) {
                    // Same growth as the gas mine: an even step that reaches the maximum after
                    // explosionTime.
                    currentRadius = Mathf.Min(explosionMaxRadius, currentRadius + (explosionMaxRadius - startingRadius) * Time.deltaTime / explosionTime);
                }
                else {
                    // Disabling the collider ends further trigger hits; the object itself stays
                    // unless destroyObject is set.
                    gameObject.collider.enabled = false;
                    if(destroyObject) {
                        Destroy(gameObject);
                    }
                }
                explosionCollider.radius = currentRadius;
            }
            else
            {
                // Target the Ship
                Vector3 vectorToTarget = target.transform.position - transform.position;
                float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x);
                // Atan2 measures from +x, so 90° is subtracted when the missile flies along its up
                // axis; a target straight above gives a z rotation of 0. Lerping by deltaTime
                // turns only part of the way each step, giving a gradual turn.
                transform.rotation = Quaternion.Lerp(transform.rotation,  Quaternion.Euler(0, 0, (angle * Mathf.Rad2Deg) - (rightDirection ? 0 : 90)), Time.deltaTime); 

                // Fly like a crazed bomb at the ship
                Vector3 direction = transform.up;
                if (rightDirection) {
                    direction = transform.right;
                }
                // Thrust is scaled by the frame time, so it acts as a per-second rate.
                rigidbody.AddForce(direction * thrust * Time.deltaTime);
            }
        }

        void OnCollisionEnter(Collision collision) {
            if (explode) {
                exploded = true;
                gameObject.collider.isTrigger = true;
                explosion.SetActive(true);
                flame.SetActive(false);
                gameObject.GetComponent<Renderer>().enabled = false;
            }
        }

        void OnTriggerEnter(Collider collider) {
            if (explode && exploded) {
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
                    Vector3 vectorToChild = explosionForce * distanceAlpha * (childPosition - parentPosition);
                    vectorToChild.z = 0.0f;

                    rigidBody.gameObject.rigidbody.AddForce(vectorToChild);
                    if (rigidBody.gameObject.tag == "Player") {
                        // Damage here goes only through a Ship component on the Player-tagged
                        // object.
                        rigidBody.gameObject.GetComponent<Ship>().TakeDamage(damageMax * distanceAlpha);
                    }
                }
            }
        }

        public void Reset() {
            if (explode) {
                Debug.Log("Reseting explosion collider");
                exploded = false;
                explosion.SetActive(false);
                // Returning to a solid collider lets the next impact raise OnCollisionEnter again,
                // which is what starts an explosion.
                explosionCollider.isTrigger = false;
                explosionCollider.enabled = true;
                // The radius and currentRadius are restored together so the next explosion grows
                // from the start size.
                explosionCollider.radius = currentRadius = startingRadius;
            }

            gameObject.renderer.enabled = true;
            gameObject.SetActive(true);
            transform.rotation = startRotation;

            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            StartCoroutine(FlameDelay());
        }

        IEnumerator FlameDelay()
        {
            yield return new WaitForSeconds(flameDelay);
            flame.SetActive(true);
        }
    }
}
