/*
 * A destructible thruster that pushes the rigidbody of its parent, or its own when it has no
 * parent, along its up direction. Awake finds the Flame child with its particle systems, sound and
 * effect trigger, and reads the stored SEVolume. Fire is called with a throttle and the fuel on
 * hand; it returns the fuel it used, cuts thrust in proportion when fuel runs short, and fades the
 * flame sound in or out. When destroyed, it asks a ShipControls on its parent to drop it and stops
 * all flame effects at once.
 */
using UnityEngine;

using SpaceGame.Anim;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class Engine : Destructible {
        public float forwardAcceleration;
        public float fuelRate = 1.0f;
        public GameObject effectTrigger;

        private GameObject pushTargetGO;
        private GameObject flame;
        private ParticleSystem flameEmitter;
        private ParticleSystem dustTrigger;
        private AudioSource flameSound;
    
        /// <summary>
        /// This 0.8 is kept when no SEVolume key is stored, and it caps the fade-in volume.
        /// </summary>
        private float playerPrefVolume = 0.8f;
    
        private void Awake() {
            if (transform.parent == null) {
                pushTargetGO = this.gameObject;
            }
            else {
                pushTargetGO = transform.parent.gameObject;
            }

            if (pushTargetGO.rigidbody == null) {
                Debug.LogError("Engine must have a rigid body or push a parent with a rigid body");
            }

            flame = transform.FindChild("Flame").gameObject;
            flameEmitter = (ParticleSystem)flame.transform.FindChild("InnerCore").GetComponent(typeof(ParticleSystem));
            dustTrigger = (ParticleSystem)flame.transform.FindChild("DustTrigger").GetComponent(typeof(ParticleSystem)); 
            flameSound = (AudioSource)flame.GetComponent("AudioSource");
            effectTrigger = flame.transform.FindChild("EffectTrigger").gameObject;

            if (PlayerPrefs.HasKey("SEVolume")) {
                playerPrefVolume = PlayerPrefs.GetFloat("SEVolume");
            }
        }

        /// <summary>
        /// Both thrust and fuel scale with Time.deltaTime, so a caller passing a throttle each
        /// frame gets per-second rates. A disabled engine adds no force and reports zero fuel used.
        /// </summary>
        public float Fire(float thrusterInput, float fuelAvailable) {
            if (enabled) {

                float fuelSpent = 0.0f;
                float forwardThrust = 0.0f;

                // Stop the mod < 0 from playing the engine sound or 
                bool fuelAvailableForThrust = thrusterInput > 0.0f && fuelAvailable > 0.0f;
                if (fuelAvailableForThrust) {
                    // For example, forwardAcceleration 100, full throttle and a 0.02 s frame give
                    // a force of 2.
                    forwardThrust = forwardAcceleration * thrusterInput * Time.deltaTime;
                    flameEmitter.Play();
                    dustTrigger.Play();
                    effectTrigger.SetActive(true);

                    fuelSpent = fuelRate * thrusterInput * Time.deltaTime;

                    // Check for fuel depletion puts us in the last 25hz second of fuel
                    if (fuelSpent > fuelAvailable) {
                        // What percent of the frame's fuel will we get
                        float percentFuelGiven = (fuelAvailable / fuelSpent);
                        fuelSpent = fuelAvailable;
                        // With fuelRate 1, throttle 1 and a 0.02 s frame, fuelSpent is 0.02. If
                        // only 0.005 is available, thrust is cut to 25% and 0.005 is returned as
                        // spent.
                        forwardThrust *= percentFuelGiven;
                    }

                    if (!flameSound.isPlaying) {
                        flameSound.Play();
                    }
                    else {

                        // Fade in the volume for the engine thrust
                        if (flameSound.volume < 1.0f * playerPrefVolume) {
                            // Each frame closes a 2 × deltaTime share of the gap to the target
                            // volume, so the sound eases in over roughly half a second.
                            flameSound.volume = Mathf.Lerp(flameSound.volume, 1.0f * playerPrefVolume, Time.deltaTime * 2.0f);
                        }
                    }
                }
                else {
                    effectTrigger.SetActive(false);
                    flameEmitter.Stop();
                    dustTrigger.Stop();

                    // Fade out the volume for the engine thrust
                    if (flameSound.volume > 0.02f) {
                        // The fade-out runs faster than the fade-in, and the branch below snaps to
                        // silence under 0.02 so the tail of the lerp does not linger.
                        flameSound.volume = Mathf.Lerp(flameSound.volume, 0.0f, Time.deltaTime * 5.0f);
                    }
                    else {
                        flameSound.volume = 0.0f;
                    }
                }

                // This is applied on every call; when not thrusting, forwardThrust is zero.
                pushTargetGO.rigidbody.AddForce(transform.up.normalized * forwardThrust);

                return fuelSpent;
            }

            return 0.0f;
        }

        public void FlameOut() {
            flameEmitter.Stop();
            flameSound.Stop();
            effectTrigger.SetActive(false);
            dustTrigger.Stop();
            flameSound.volume = 0.0f;
        }

        protected override void PostDestroy()
        {
            // Remove ourself from the ship's engine list
            // Can't destroy the game object because we're a child
            // and SHUTDOWN will happen on the child
            Transform parent = this.transform.parent;
            if (parent != null) {
                ShipControls shipControl = parent.GetComponent<ShipControls>();
                if (shipControl != null) {
                    shipControl.RemoveEngine(this);
                }
            }

            // Unlike the fade in Fire, this stops the sound and effects immediately.
            FlameOut();
        }

        protected override void PostShowDamage(float damageAmount)
        {

        }
    }
}
