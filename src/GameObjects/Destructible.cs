using UnityEngine;
using SpaceGame.Effects;

namespace SpaceGame.GameObjects
{
    /// <summary>
    /// Base class for breakable ship parts. Collisions are turned into damage by relative speed,
    /// and subclasses react through PostDestroy and PostShowDamage.
    /// </summary>
    [System.Serializable]
    public abstract class Destructible : MonoBehaviour {
        [System.Serializable]
        public class DestructibleHealth {
            public float healthMax;
            public float health;
            public bool indestructable;
            /// <summary>
            /// Omly damage that gets passed a damage soak factor will be applied
            /// Damage Applies = CollisionMomentum - DamageSoak
            /// </summary>
            public float damageSoak = 30f;
        }

        [System.Serializable]
        public class DestructibleEffects {
            public GameObject onDestroyExplosion;
            public float damageBlinkRate;
            public ParticleSystem smolder;
            public Shake cameraShake;
            public bool doCameraShake = true;
            public float explosionShake = 20;
            public bool disappearOnDestroy = true;

            public void SetUp () {
                // This throws if no object is tagged GameCamera, because GetComponent is then
                // called on null.
                cameraShake = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Shake>();
                if (cameraShake == null) {
                    Debug.LogError("Couldn't get reference to main camera's shake");
                }
            }
        }

        public DestructibleHealth health = new DestructibleHealth();
        public DestructibleEffects effects = new DestructibleEffects();
        /// <summary>
        /// In kg
        /// </summary>
        public float mass;
    
        private tk2dSprite mainSprite;
        protected bool destroying;
    
        #region Destructable Abstracts
        protected abstract void PostDestroy();
        protected abstract void PostShowDamage(float damageAmount);
        #endregion
    
        protected void Start() {
            effects.SetUp();
            if (effects.damageBlinkRate != 0) {
                mainSprite = gameObject.GetComponent<tk2dSprite>(); 
            }
        }
    
        protected void Update() {
            if (mainSprite != null && effects.damageBlinkRate != 0) {
                mainSprite.color = Color.Lerp(Color.white, Color.red, Mathf.Sin(Time.time * effects.damageBlinkRate));
            }
        }

        void OnTriggerStay(Collider triggerObject) {
        }
    
        void OnCollisionEnter(Collision collision) {
            // If this object has been destroyed already, then there's no reason to damage it again
            if (!destroying && !health.indestructable) {
                // The relative speed is used as "momentum". Mass is not factored in.
                float momentum = collision.relativeVelocity.magnitude;

                // Get the hit object
                int ignoreCount = 0;
                GameObject hitGameObject = gameObject;

                // If every contact involves a NoDamage collider, the hit is ignored. The last
                // matching contact decides which child was hit.
                foreach (ContactPoint contact in collision.contacts) {
                    if (contact.thisCollider.tag == "NoDamage" || contact.otherCollider.tag == "NoDamage") {

                        ignoreCount++;
                    }

                    if (contact.thisCollider.transform.parent != null && contact.thisCollider.transform.parent.name == gameObject.name) {

                        hitGameObject = contact.thisCollider.gameObject;
                    }
                    else if (contact.thisCollider.name != gameObject.name) { 

                        hitGameObject = contact.otherCollider.gameObject;
                    }
                }

                // If we didn't have any collisions hitting us other than those marked as NoDamage we're done
                if (collision.contacts.Length == ignoreCount) {
                    return;
                }

                // The hit object, or failing that its parent, must carry a Destructible. An object
                // with no parent is skipped silently.
                Destructible hitDestrutible = hitGameObject.GetComponent<Destructible>();
                if (hitDestrutible != null) {
                    hitDestrutible.TakeDamage(momentum);
                }
                else if (hitGameObject.transform.parent != null) {

                    hitDestrutible = hitGameObject.transform.parent.GetComponent<Destructible>();
                    if (hitDestrutible != null) {
                        hitDestrutible.TakeDamage(momentum);
                    }
                    else {
                        Debug.LogError(hitGameObject.name + " doesn't have a Destructible component");
                    }
                }
            }
        }
    
        public void TakeDamage(float damageAmount) {
            // Powerups could create damage soak modifiers so be sure
            // to evaluate that here
            damageAmount -= health.damageSoak;

            // Damage that uses up the remaining health destroys the part.
            if (damageAmount >= health.health) {
                Destroy();
            }
            else if (damageAmount > 0) {
                health.health -= damageAmount;
                ShowDamage(damageAmount);
            }
        }
        public void Destroy() {
            // This flag is used to make sure Ondestroy gets called only once even if multiple objects
            // call TakeDamage on this object in the time it takes for it to get destroyed
            if (!destroying) {
                destroying = true;
                if (effects.onDestroyExplosion != null) {
                    Debug.Log("Destroying " + gameObject.name + ", turning on explosion");
                    effects.onDestroyExplosion.SetActive(true);
                }

                // SetUp leaves cameraShake null when the camera has no Shake.
                if (effects.doCameraShake && effects.cameraShake != null) {
                    effects.cameraShake.ShakeMe(1);
                }

                if (effects.smolder != null) {
                    effects.smolder.gameObject.SetActive(true);
                    effects.smolder.Play();
                }

                MeshRenderer mr = (MeshRenderer)this.GetComponent("MeshRenderer");
                if (mr != null) {
                    if (effects.disappearOnDestroy) {
                        mr.enabled = false;
                    }
                    else if (effects.smolder != null) {
                        effects.smolder.Play();
                    }
                }

                // When disappearOnDestroy is false, the collider stays, so the wreck keeps
                // colliding.
                if (this.collider != null && effects.disappearOnDestroy) {
                    this.collider.enabled = false;
                }

                PostDestroy();
            }
        }

        public void ShowDamage(float damageAmount) {
            // This is the fraction of health left, not lost. A fresh part shakes harder than a
            // nearly dead one.
            float percentDamage = health.health / health.healthMax;
            if (effects.doCameraShake && effects.cameraShake != null) {
                effects.cameraShake.ShakeMe(percentDamage);
            }

            PostShowDamage(damageAmount);
        }
    }
}
