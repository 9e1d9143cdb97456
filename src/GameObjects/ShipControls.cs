/*
 * Drives a ship built from hull, engine and fuel-tank parts on top of Destructible. Awake totals
 * fuel and capacity from the tanks and sets the rigidbody mass from the base mass plus every part.
 * Each FixedUpdate fires the engines of every input type with the Vertical axis value and turns
 * the ship. Fuel an engine reports as used comes off the cached total and is drained from the
 * tanks in list order. Removing a part subtracts its mass and, for tanks, refreshes the fuel
 * totals. PostDestroy tears down every part and then either publishes the loss or deactivates the
 * ship.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SpaceGame.Utility;
using SpaceGame.Cam;
using SpaceGame.Events;
using SpaceGame.Effects;
using SpaceGame.GameSetup;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class EngineMapping
    {
        public Engine engine;
        public EngineInputTypes inputType;
    }

    [System.Serializable]
    public class ShipControls : Destructible
    {
        public ShipMovement shipMovement = new ShipMovement();
        public ShipEffects shipEffects = new ShipEffects();

        public Vector3 centerOfMass;
        public float totalFuel;
        private float totalFuelMax;
        public List<EngineMapping> engines;
        public List<FuelTank> fuelTanks;
        public List<Hull> hulls;

        public bool deactivateOnDestruction = true;

        #region Inner Classes
        /// <summary>
        /// Only fixedRotation is checked in FixedUpdate; every other value rotates by torque.
        /// </summary>
        public enum RotationStyles { fixedRotation = 0, physicsBased = 1 };

        [System.Serializable]
        public class ShipMovement
        {
            private const float ANGULARDRAG = 1f;
            public RotationStyles rotationStyle;
            public float rotateLeftAcceleration;
            public float rotateRightAcceleration;
            public bool enableInput = false;
            public float deactivateDelay = .5f;

            public float GetDrag()
            {
                return ANGULARDRAG;
            }
        }

        [System.Serializable]
        public class ShipEffects
        {
            public CameraSmoke cameraSmoke;
            public AudioSource fireSound;
            public PlayRandomizedSound hitSound;
            public bool finished = false;

            public float smokeMin = 5f;
            public float smokeMax = 150f;
            public bool postDeathNotice = true;
            public float playerPrefVolume = .8f;

            /// <summary>
            /// Called from Awake. The fire sound is looked up only when a smolder system exists, so
            /// it may stay null.
            /// </summary>
            public void SetUp(GameObject gameObject, ParticleSystem smolder)
            {
                hitSound = gameObject.GetComponent<PlayRandomizedSound>();

                if (PlayerPrefs.HasKey("SEVolume"))
                {
                    playerPrefVolume = PlayerPrefs.GetFloat("SEVolume");
                }

                cameraSmoke = Camera.main.GetComponent<CameraSmoke>();

                if (smolder != null)
                {
                    fireSound = smolder.gameObject.GetComponent<AudioSource>();
                }
            }
        }
        #endregion

        void Awake()
        {
            // Fuel totals are built before anything reads them. RecalculateMass starts from the
            // ship's own mass and adds every hull, engine and tank.
            GetTotalFuel();
            GetTotalMaxFuel();

            RecalculateMass();

            shipEffects.SetUp(this.gameObject, effects.smolder);
        }

        void Start()
        {
            // The drag is set before base.Start runs.
            this.rigidbody.angularDrag = shipMovement.GetDrag();
            base.Start();
        }

        void Update()
        {
            base.Update();
            if (shipMovement.enableInput)
            {
                HandleInput();
            }
        }

        void FixedUpdate()
        {
            if (!destroying)
            {
                //Input Handling
                float rotateInput = 0f;
                float thrusterInput = 0f;

                GetFixedInput(ref rotateInput, ref thrusterInput);

                float additionalRotationForce = ((rotateInput > 0) ? shipMovement.rotateLeftAcceleration : shipMovement.rotateRightAcceleration) * rotateInput * Time.deltaTime;

                //thruster velocity
                foreach (EngineInputTypes t in System.Enum.GetValues(typeof(EngineInputTypes)))
                {
                    FireEngines(thrusterInput, t);
                }

               

                //rotation
                if (shipMovement.rotationStyle == RotationStyles.fixedRotation)
                {
                    this.transform.Rotate(Vector3.forward, additionalRotationForce);
                }
                else
                {
                    rigidbody.AddTorque(0, 0, additionalRotationForce);
                }
            }
        }

        private void HandleInput()
        {
            if (Input.GetKeyDown(KeyCode.RightBracket))
            {
                Time.timeScale++; ;
            }
            else if (Input.GetKeyDown(KeyCode.LeftBracket) && Time.timeScale > 0)
            {
                Time.timeScale--;
            }
         
        }

        private void GetFixedInput(ref float rotateInput, ref float thrusterInput)
        {
            if (!shipMovement.enableInput)
            {
                rotateInput = thrusterInput = 0;
                return;
            }

            rotateInput = Input.GetAxis("Horizontal") * -1;
            thrusterInput = Input.GetAxis("Vertical");
        }

        public void FireEngines(float thrustValue, EngineInputTypes inputType)
        {
            foreach (EngineMapping em in engines)
            {
                if (em.inputType == inputType)
                {
                    // The engine is given the cached total to draw on. The fuel it reports comes
                    // off totalFuel at once, and then the tanks are drained in list order,
                    // skipping empty ones. Whatever SpendFuel returns passes to the next tank
                    // until it reaches zero.
                    float fuelUsed = em.engine.Fire(thrustValue, totalFuel);
                    totalFuel -= fuelUsed;
                    foreach (FuelTank fuelTank in fuelTanks)
                    {
                        if (fuelTank.fuel != 0)
                        {
                            fuelUsed = fuelTank.SpendFuel(fuelUsed);
                        }
                        if (fuelUsed == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private void StopEngines(EngineInputTypes inputType)
        {
            foreach (EngineMapping em in engines)
            {
                if (em.inputType == inputType)
                {
                    em.engine.FlameOut();
                }
            }
        }

        public void RemoveEngine(Engine engineToRemove)
        {
            // Engines are matched by reference; an engine that isn't listed leaves both the list
            // and the mass unchanged.
            EngineMapping removableEngine = engines.Find(x => x.engine == engineToRemove);
            if (removableEngine != null)
            {
                engines.Remove(removableEngine);
                rigidbody.mass -= engineToRemove.mass;
            }
        }

        public float GetFuelPercentage()
        {
            // With no capacity left, e.g. after every tank is removed, the gauge reads empty.
            return totalFuelMax > 0 ? (totalFuel / totalFuelMax) : 0f;
        }

        public void RemoveFuelTank(FuelTank tankToRemove)
        {
            fuelTanks.Remove(tankToRemove);
            rigidbody.mass -= tankToRemove.mass;
            // Capacity and fuel are re-summed so GetFuelPercentage reflects only the remaining
            // tanks.
            RecalculateFuel();
        }

        private void RecalculateFuel()
        {
            GetTotalMaxFuel();
            GetTotalFuel();
        }

        public float GetTotalFuel()
        {
            float calculatedFuel = 0;
            foreach (FuelTank f in fuelTanks)
            {
                calculatedFuel += f.fuel;
            }
            // Caches the sum in totalFuel as well as returning it; with no tanks it is zero.
            return (totalFuel = calculatedFuel);
        }

        public float GetTotalMaxFuel()
        {
            float calculatedFuelMax = 0;
            foreach (FuelTank f in fuelTanks)
            {
                calculatedFuelMax += f.fuelMax;
            }
            return (totalFuelMax = calculatedFuelMax);
        }

        /// <summary>
        /// Returns true if fuel remains (because it's full)
        /// </summary>
        /// <param name="fuelIn"></param>
        /// <returns></returns>
        public bool Refuel(float fuelIn)
        {
            foreach (FuelTank f in fuelTanks)
            {
                // What each tank hands back is offered to the next tank, so tanks fill in list
                // order. A true result means some fuel was left over.
                fuelIn = f.Refuel(fuelIn);
            }
            RecalculateFuel();
            return fuelIn > 0;
        }

        public void RemoveHull(Hull hullToRemove)
        {
            hulls.Remove(hullToRemove);
            rigidbody.mass -= hullToRemove.mass;
        }

        public void RecalculateMass()
        {
            Debug.Log("Recalculating Mass");
            // With a base of 10, two hulls of 5, one engine of 3 and one tank of 2, the rigidbody
            // mass becomes 25.
            float calculatedMass = mass;
            foreach (Hull h in hulls)
            {
                calculatedMass += h.mass;
            }
            foreach (EngineMapping e in engines)
            {
                calculatedMass += e.engine.mass;
            }
            foreach (FuelTank f in fuelTanks)
            {
                calculatedMass += f.mass;
            }

            rigidbody.mass = calculatedMass;
        }

        protected override void PostDestroy()
        {
            // Each part's Destroy removes it from its list; an entry that is null, already
            // destroyed or not removed is taken off here, so every loop ends.
            while (hulls.Count > 0)
            {
                Hull hull = hulls[0];
                if (hull != null)
                {
                    Debug.Log("Destroying hull " + hull.name);
                    hull.Destroy();
                }
                hulls.Remove(hull);
            }

            while (engines.Count > 0)
            {
                EngineMapping mapping = engines[0];
                if (mapping != null && mapping.engine != null)
                {
                    Debug.Log("Destroying engine " + mapping.engine.name);
                    mapping.engine.Destroy();
                }
                engines.Remove(mapping);
            }

            while (fuelTanks.Count > 0)
            {
                FuelTank fuelTank = fuelTanks[0];
                if (fuelTank != null)
                {
                    Debug.Log("Destroying fuel tank " + fuelTank.name);
                    fuelTank.Destroy();
                }
                fuelTanks.Remove(fuelTank);
            }

            // The explosion coroutine runs alongside either outcome below.
            StartCoroutine(Explode());

           
            if (shipEffects.postDeathNotice)
            {
                GameEventManager.Publish("ShipDestroyed", "1");
            }
            else
            {
                StartCoroutine(DeactivateMe(1.5f));
            }
        }

        IEnumerator DeactivateMe(float time)
        {
            yield return new WaitForSeconds(time);
            // The object is hidden only when the shared effects ask for it; otherwise it stays
            // active.
            if (effects.disappearOnDestroy)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// And the effects
        /// </summary>
        /// <param name="damageAmount"></param>
        protected override void PostShowDamage(float damageAmount)
        {
            // Uses the same formulas as the single-object ship. At healthP 0.25 with the defaults,
            // emission is 150 − 37.5 + 5 = 117.5 and the fire volume is 0.75 times the saved
            // volume.
            float healthP = health.health / health.healthMax;

            if (effects.cameraShake != null)
            {
                effects.cameraShake.ShakeMe(((damageAmount * (effects.explosionShake / 2)) / health.healthMax));
            }

            if (shipEffects.cameraSmoke != null)
            {
                shipEffects.cameraSmoke.Smoke(healthP);
            }

            // A ship without a smolder system has no smoke to show.
            if (effects.smolder != null && !effects.smolder.isPlaying)
            {
                effects.smolder.gameObject.SetActive(true);
                effects.smolder.Play();
                if (shipEffects.fireSound != null)
                {
                    shipEffects.fireSound.Play();
                }
            }

            if (effects.smolder != null)
            {
                effects.smolder.emissionRate = shipEffects.smokeMax - (shipEffects.smokeMax * healthP) + shipEffects.smokeMin;
            }

            if (shipEffects.fireSound != null)
            {
                shipEffects.fireSound.volume = (1 - healthP) * shipEffects.playerPrefVolume;
            }

            if (shipEffects.hitSound != null)
            {
                shipEffects.hitSound.PlayRandom();
            }

        }

        IEnumerator Explode()
        {
            PlayRandomizedSound prs = (effects.onDestroyExplosion != null) ? effects.onDestroyExplosion.GetComponent<PlayRandomizedSound>() : null;
            if (prs != null)
            {
                prs.PlayRandom();
            }

            // After deactivateDelay, a ship without smolder that deactivates on destruction is
            // hidden almost at once. Otherwise only the explosion object is switched off.
            yield return new WaitForSeconds(shipMovement.deactivateDelay);
            if (effects.smolder == null && deactivateOnDestruction)
            {
                Debug.Log("Deactivating " + name + ".gameObject");
                StartCoroutine(DeactivateMe(.01f));
            }
            else if (effects.onDestroyExplosion != null)
            {
                effects.onDestroyExplosion.SetActive(false);
            }
        }

        public void ExternalSceneFinish()
        {
            EndScene();
        }

        void EndScene()
        {
            // Only the thrust engines are flamed out; ShipFinished is then announced with an empty
            // value.
            shipEffects.finished = true;
            StopEngines(EngineInputTypes.thrust);
            GameEventManager.Publish("ShipFinished", String.Empty);
        }
    }
}
