/*
 * Flies a physics-driven ship from axis input, burns fuel for thrust, turns collisions into damage
 * with smoke, shake and sound, and ends the scene after the ship stays long enough in a finish
 * zone. Awake gathers child particle systems, sounds and the camera shake. Start seeds the thrust
 * and subscribes to game events, and OnDisable unsubscribes. FixedUpdate reads input through
 * GetFixedInput and pushes the rigidbody along its up axis. Collisions run through TakeDamage to
 * either Destroy or ShowDamage. Once EndScene sets finished, physics, damage and trigger handling
 * all stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpaceGame.Events;
using SpaceGame.Cam;
using SpaceGame.Effects;
using SpaceGame.Utility;
using SpaceGame.GameSetup;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class Ship : MonoBehaviour
    {
        /// <summary>
        /// Raised by EndScene; it may have no subscribers, so the call is null-checked.
        /// </summary>
        public delegate void SceneFinishedHandler();
        public event SceneFinishedHandler SceneFinish;

        public GameObject explosion;
        public GameObject flame;          
        public GameObject effectTrigger;
        private const float ANGULARDRAG = 1f;

        private LinkedList<ParticleSystem> flameEmitter;
        private AudioSource flameSound;

	    /// <summary>
	    /// The delegate is kept so that OnDisable unsubscribes the same instance that Start
	    /// subscribed.
	    /// </summary>
	    private GameEventManager.GameEventHandler listenerDelegate;

        private tk2dSprite shipSprite;

        public float healthMax;
	    public float health;
	    public float damageBlinkRate;
	    private ParticleSystem smoke;
        private Utility.PlayRandomizedSound hitSound;
	    private AudioSource fireSound;
	    private CameraSmoke cameraSmoke;
	    public float explosionShake = 20f;

        //Used to take damage from landing on anything that isn't the landing gear
        public float landingGearTollerance = 30.0f;

	    public float fuel;
	    public float fuelRate;
	    public float fuelMax;
	    public float smokeMin = 5f;
	    public float smokeMax =	150f;

	    public float playerRotateLeftAcceleration = 0;
	    public float playerRotateRightAcceleration = 0;
	    public float playerForwardAcceleration = 0;
	    private Vector3 playerVelocity;
        /// <summary>
        /// Effective thrust, seeded from playerForwardAcceleration in Start. Each Launcher entry
        /// multiplies it by 1.5, so two entries give 2.25 times the base.
        /// </summary>
        public float currentForwardAcceleration = 0f;
        private float lastThrusterInput = 0;

	    /// <summary>
	    /// Once set by EndScene, this turns off FixedUpdate movement, collision damage and trigger
	    /// handling.
	    /// </summary>
	    private bool finished = false;
        public bool finishedTimerOn = false;
	    public float finishedTimer = 0;
	    public float finishedTimerGoal = 2f;

	    public bool postDeathNotice = true;
        public bool enableInput = false;

        /// <summary>
        /// A value of 1 applies angular drag and rotates the transform directly. Any other value
        /// rotates by torque instead.
        /// </summary>
        public int rotationStyle = 1;

        /// <summary>
        /// Guards Destroy so that the explosion and death notice happen once.
        /// </summary>
        private bool destroying = false;
        Shake cameraShake;
        public float engineShake = 3f;
        public float engineShakeMinimumThreshhold = .65f;

        private static Dictionary<string, int> cm;
        private float playerPrefVolume = .8f;

        void Awake()
        {
            // Awake needs children named Flame, InnerCore, DustTrigger, EffectTrigger and Smoke.
            // If one is missing, reading its gameObject or component throws.
            flame = transform.FindChild("Flame").gameObject;

            //Looks through all the flame particles, gets them, then adds them to the linked list.
            flameEmitter = new LinkedList<ParticleSystem>();
            ParticleSystem fireCoreEmitter = (ParticleSystem)flame.transform.FindChild("InnerCore").GetComponent(typeof(ParticleSystem));
            flameEmitter.AddFirst(fireCoreEmitter);

            // GetComponentsInChildren also returns InnerCore's own system, so it sits in the list
            // twice; setting its emission twice changes nothing.
            foreach (ParticleSystem emitter in fireCoreEmitter.GetComponentsInChildren<ParticleSystem>())
            {
                flameEmitter.AddLast(emitter);
            }

            ParticleSystem dustEmitter = (ParticleSystem)flame.transform.FindChild("DustTrigger").GetComponent(typeof(ParticleSystem));
            flameEmitter.AddLast(dustEmitter);

            flameSound = (AudioSource)flame.GetComponent("AudioSource");

            shipSprite = (tk2dSprite)this.GetComponent(typeof(tk2dSprite));
            effectTrigger = flame.transform.FindChild("EffectTrigger").gameObject;

            //Camera Shake stuff
            GameObject cameraObject = GameObject.FindGameObjectWithTag("GameCamera");
            cameraShake = cameraObject.GetComponent<Shake>();

            smoke = transform.FindChild("Smoke").GetComponent<ParticleSystem>();
            cameraSmoke = Camera.main.GetComponent<CameraSmoke>();
            fireSound = smoke.gameObject.GetComponent<AudioSource>();
            hitSound = this.gameObject.GetComponent<PlayRandomizedSound>();

            // The stored sound-effect volume scales both the flame and the fire sound; without the
            // key it stays at 0.8.
            if (PlayerPrefs.HasKey("SEVolume"))
            {
                playerPrefVolume = PlayerPrefs.GetFloat("SEVolume");
            }

        }

        
	    void Start()
	    {
            currentForwardAcceleration = playerForwardAcceleration;
            if (rotationStyle == 1)
            {
                // The angular drag is set only for the direct-rotation style.
                this.rigidbody.angularDrag = ANGULARDRAG;
            }
            listenerDelegate = new GameEventManager.GameEventHandler(ShipListener);
            GameEventManager.Subscribe(listenerDelegate);
	    }

	    void Update()
	    {
			    if (enableInput)
			    {
				    HandleInput();
                }

		    if (damageBlinkRate != 0)
		    {
                // The sine runs from -1 to 1, and Lerp clamps t to 0..1, so for half of each cycle
                // the sprite stays white. The full cycle lasts 2π / damageBlinkRate seconds.
                shipSprite.color = Color.Lerp(Color.white, Color.red, Mathf.Sin(Time.time * damageBlinkRate));
		    }
	    }

	    void FixedUpdate()
	    {
		    if (!finished)
		    {
				    //Input Handling
				    float rotateInput = 0f;
				    float thrusterInput = 0f;
				    GetFixedInput(ref rotateInput, ref thrusterInput);

				    // Negating Horizontal in GetFixedInput makes a negative axis value positive,
				    // which selects the left acceleration. The sign of rotateInput is kept, so
				    // with right acceleration 100, input -0.5 and a step of 0.02 the result is -1.
				    float additionalRotationForce = ((rotateInput > 0) ? playerRotateLeftAcceleration : playerRotateRightAcceleration) * rotateInput * Time.deltaTime;
				    float additionalForwardAcceleration = 0f;
				    // Thrust needs fuel above zero; the last burn may overdraw and is clamped to
				    // zero where the fuel is burned below.
				    if (thrusterInput > 0 && fuel > 0)
				    {
					    //Thruster velocity
                        additionalForwardAcceleration = currentForwardAcceleration * thrusterInput * Time.deltaTime;
					    //Animation triggers

                        ToggleFlame(true);
                        effectTrigger.SetActive(true);

					    //Burn fuel
					    fuel = Mathf.Clamp(fuel - ((fuelRate * thrusterInput) * Time.deltaTime), 0, fuelMax);
                        lastThrusterInput = thrusterInput;
				    }
				    else
				    {
                        lastThrusterInput = 0;
                        ToggleFlame(false);
                    }

				    // The two dot products are the x and y parts of transform.up, so thrust pushes
				    // along the ship's nose and adds nothing on z.
				    float forwardAccelerationX = additionalForwardAcceleration * Vector3.Dot(transform.up, new Vector3(1, 0, 0));
				    float forwardAccelerationY = additionalForwardAcceleration * Vector3.Dot(transform.up, new Vector3(0, 1, 0));

				    this.rigidbody.AddForce(forwardAccelerationX, forwardAccelerationY, 0);
                    if (rotationStyle == 1)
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
			    // Each press raises the time scale by one. The left bracket lowers it only while
			    // it is above zero.
			    Time.timeScale++;;
		    }else if(Input.GetKeyDown(KeyCode.LeftBracket) && Time.timeScale >0){
			    Time.timeScale--;
		   }

		    if (Input.GetButtonDown("Fire3"))
		    {
			    // Reloads the level that is currently loaded.
			    Application.LoadLevel(Application.loadedLevel);
		    }
	    }

	    private void GetFixedInput(ref float rotateInput, ref float thrusterInput)
	    {
		    if (!enableInput)
		    {
			    // With input off, both values are zero, so FixedUpdate turns the flame off and
			    // adds no force or turn.
			    rotateInput = thrusterInput = 0;
			    return;
		    }

            rotateInput = InputBroker.GetAxis("Horizontal") * -1;
            thrusterInput = InputBroker.GetAxis("Vertical");
	    }

	    void OnTriggerStay(Collider triggerObject)
	    {
		    HandleTriggerStay(triggerObject);
	    }

        /// <summary>
        /// Collision/landing
        /// </summary>
        /// <param name="collision"></param>
        void OnCollisionEnter(Collision collision)
        {
            if (!finished)
            {
                bool hitLandingGear = false;
                float collisionSpeed = collision.relativeVelocity.magnitude;
		        
                // Check contact points
                int noDamageCount = 0;
                // Each contact is checked on both colliders, so a tag on either side counts.
                foreach (ContactPoint contact in collision.contacts)
                {
                    if (contact.thisCollider.tag == "LandingGear" || contact.otherCollider.tag == "LandingGear")
                    {
                        hitLandingGear = true;
                    }
		            
                    if (contact.thisCollider.tag == "NoDamage" || contact.otherCollider.tag == "NoDamage")
                    {
                        ++noDamageCount;
                    }
                }
		        
                // assume no physical damage with the collider we've hit
                if (collision.contacts.Length == noDamageCount)
                {
                    cameraShake.ShakeMe(.5f);
                    return;
                }
                else if (hitLandingGear)
                {
                    // With a tolerance of 30, a 45-speed landing destroys the gear and deals 15
                    // damage, while 30 or less deals none. Contacts that miss the gear take the
                    // full speed as damage.
                    if (collisionSpeed > landingGearTollerance)
                    {
                        collisionSpeed -= landingGearTollerance;
                        DestroyLandingGear();
                    }
                    else
                    {
                        return;
                    }
                }
		        
                TakeDamage(collisionSpeed);
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            HandleCollider(collider);
        }

        void OnTriggerExit(Collider collider)
        {
            HandleColliderExit(collider);
        }

        public void HandleTriggerStay(Collider triggerObject)
        {
            if (!finished)
            {
                // Within one unit of full, fuel snaps to fuelMax; otherwise it gains 2 per second.
                // With fuelMax 100, fuel 99.2 becomes 100, while 98.5 rises gradually.
                if (triggerObject.tag == "Refuel" && fuel < fuelMax)
                {
                    if (fuel + 1 > fuelMax)
                    {
                        fuel = fuelMax;
                    }
                    else
                    {
                        fuel += 2 * Time.deltaTime;
                    }
                }
                else if (triggerObject.tag == "Finish")
                {
                    // Time spent in the finish zone builds up here; HandleCollider and
                    // HandleColliderExit reset it. With a goal of 2, EndScene runs after 2 seconds
                    // inside, and the finished flag stops it from repeating.
                    finishedTimer += Time.deltaTime;
                    if (finishedTimer >= finishedTimerGoal)
                    {
                        EndScene();
                    }
                }
            }
           
        }



        public void HandleCollider(Collider collider)
        {
            if (!finished)
            {
                switch (collider.tag)
                {
                    case "Finish":
                        finishedTimer = 0;
                        finishedTimerOn = true;
                        break;

                    case "Launcher":
                        currentForwardAcceleration *= 1.5f;
                        break;
                }
            }
        }
        public void HandleColliderExit(Collider collider)
        {
            if (!finished && collider.tag == "Finish")
            {
                finishedTimer = 0;
                finishedTimerOn = false;
            }
        }

	    public void Destroy()
	    {
            if (!destroying)
            {
                // Health is forced to zero because TakeDamage reaches this without subtracting. A
                // CreateColliders component must be on the same object.
                health = 0;

                destroying = true;

                cameraShake.ShakeMe(explosionShake);

                MeshRenderer shipMesh = (MeshRenderer)this.GetComponent("MeshRenderer");
                shipMesh.enabled = false;
                CreateColliders myCreateColliders = this.gameObject.GetComponent<CreateColliders>();
                myCreateColliders.RemoveColliders();


                Utility.PlayRandomizedSound randomSound = explosion.GetComponent<Utility.PlayRandomizedSound>();
                if (randomSound != null)
                {
                    randomSound.PlayRandom();
                }

                explosion.SetActive(true);
                // When a death notice is published, the object stays active; otherwise it hides
                // itself 1.5 seconds later.
                if (postDeathNotice)
                {
                    GameEventManager.Publish("ShipDestroyed", "1");
                }
                else
                {
                    StartCoroutine(DeactivateMe(1.5f));
                }
            }
	    }

        IEnumerator DeactivateMe(float time)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks hit, and health
        /// </summary>
        /// <param name="damageAmount"></param>
        public void TakeDamage(float damageAmount)
        {
            if (finished)
            {
                return;
            }
            // Only damage strictly above health destroys the ship. With health 10, a hit of 10
            // leaves health at 0 and shows the damage instead.
            if (damageAmount > health)
            {
                Destroy();
            }
            else
            {
                health -= damageAmount;
                ShowDamage(damageAmount);
                if (hitSound != null)
                {
                    hitSound.PlayRandom();
                }
            }
        }

        /// <summary>
        /// And the effects
        /// </summary>
        /// <param name="damageAmount"></param>
        public void ShowDamage(float damageAmount)
        {
            // With healthMax 100, damage 10, health 25 and the default values, the shake is 10 ×
            // 10 / 100 = 1 and smoke emission is 150 − 37.5 + 5 = 117.5. The fire volume is 0.75 ×
            // 0.8 = 0.6.
            float healthP = health / healthMax;

            cameraShake.ShakeMe(((damageAmount*(explosionShake/2)) / healthMax));

            if (cameraSmoke != null)
            {
                cameraSmoke.Smoke(healthP);
            }

            // Smoke and fire sound start on the first hit and then keep playing; later hits only
            // retune their rate and volume.
            if (!smoke.isPlaying)
            {
                smoke.Play();
                if (fireSound != null)
                {
                    fireSound.Play();
                }
            }

            smoke.emissionRate = smokeMax - (smokeMax * healthP) + smokeMin;

            if (fireSound != null)
            {
                fireSound.volume = (1 - healthP) * playerPrefVolume;
            }
	    }

	    public void DestroyLandingGear()
	    {
		    //Landing Gear Stuff//
		    GameObject landingGearObject = transform.FindChild("LandingGear").gameObject;
		    GameObject landingGearExplosion = landingGearObject.transform.FindChild("LGExplosion").gameObject;
		    // Disabling the gear's BoxCollider means later contacts no longer count as gear
		    // landings.
		    landingGearExplosion.SetActive(true);
		    BoxCollider landingGearCollider = (BoxCollider) landingGearObject.GetComponent(typeof(BoxCollider));
		    landingGearCollider.enabled = false;
	    }

        protected void ShipListener(string eventName, string value)
        {
            if (eventName == "Pause")
            {
                // Each Pause event flips the mute, so pause and resume events must come in pairs
                // to restore the sound.
                flameSound.mute = !flameSound.mute;
            }
        }

        /// <summary>
        /// Fuel Percentage from 0 to 1
        /// </summary>
        /// <returns></returns>
        public float GetFuelPercentage()
        {
            return (fuel / fuelMax);
        }

        public void ExternalSceneFinish()
        {
            EndScene();
        }

	    void EndScene()
	    {
		    // The flag is set before listeners run, so anything they trigger already sees the
		    // scene as finished.
		    finished = true;
            ToggleFlame(false, true);
            if (SceneFinish != null)
            {
                SceneFinish.Invoke();
            }
        }

        private void ToggleFlame(bool active)
        {
            ToggleFlame(active, false);
        }

        private void ToggleFlame(bool active, bool instantOff)
        {
            // Walks the linked list and switches emission on every flame and dust system together.
            var cursor = flameEmitter.First;
            while (cursor != null)
            {
                cursor.Value.enableEmission = active;
                cursor = cursor.Next;
            }

            // The flame sound is never stopped, only faded, so later burns find it playing and
            // raise the volume through the Lerp toward full. With a step of 0.02, fading from 0.8
            // gives Lerp(0.8, 0, 0.1) = 0.72, and the sound snaps to 0 below 0.02.
            if (active)
            {
                effectTrigger.SetActive(true);
                if (!flameSound.isPlaying)
                {
                    flameSound.Play();
                }
                else if (flameSound.volume < 1f * playerPrefVolume)
                {
                    flameSound.volume = Mathf.Lerp(flameSound.volume, 1f * playerPrefVolume, Time.deltaTime * 2);
                }         
            }
            else
            {
                effectTrigger.SetActive(false);
                if (instantOff || flameSound.volume < .02f)
                {
                    flameSound.volume = 0;
                }
                else
                {
                    flameSound.volume = Mathf.Lerp(flameSound.volume, 0, Time.deltaTime * 5);
                }
            }
        }

        void OnDisable()
        {
            // Pairs with the subscription made in Start.
            GameEventManager.UnSubscribe(listenerDelegate);
        }
    }
}
