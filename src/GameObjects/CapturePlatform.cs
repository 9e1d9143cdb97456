/*
 * Docks the ship on a platform. When a LandingGear collider enters, it optionally publishes the
 * event named by publishOnCapture, finishes the ColorBlink animation, welds the grandparent object
 * to the ship's rigidbody with a FixedJoint and switches off the child CapturePlatformSphere.
 * Pushing the Vertical input up releases the ship: a coroutine removes the joint and, two seconds
 * later, switches the sphere back on, while a half-second cooldown blocks an immediate recapture.
 */
using UnityEngine;
using System.Collections;

using SpaceGame.Anim;
using SpaceGame.GameSetup;
using SpaceGame.Events;

namespace SpaceGame.GameObjects
{
    public class CapturePlatform : MonoBehaviour
    {
        public string publishOnCapture =  string.Empty;

        const float CAPTUREDELAY = 0.5f;
        const float SPHEREPULLERDELAY = 2.0f;
        CapturePlatformSphere spherePuller;
        bool captured = false;
        float nextCaptureTime = 0.0f;
        ColorBlink animation;
        GameObject parentGO;

        void Start()
        {
            spherePuller = transform.GetComponentInChildren<CapturePlatformSphere>();
            // The joint is added to this grandparent object, and RestartSpherePuller looks for it
            // there, so both must use parentGO.
            parentGO = transform.parent.parent.gameObject;
            animation = transform.parent.GetComponent<ColorBlink>();
        }
    
        void Update()
        {
            if (captured) {
                if (InputBroker.GetAxis("Vertical") > 0.0f) {
                    StartCoroutine(RestartSpherePuller());
                    // This keeps OnTriggerEnter from acting for CAPTUREDELAY seconds, so landing
                    // gear still inside the trigger is not recaptured as the ship lifts off.
                    nextCaptureTime = Time.time + CAPTUREDELAY;
                    captured = false;
                    animation.Restart();
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (!captured && nextCaptureTime <= Time.time) { 
                if (other.tag == "LandingGear") {
                    Debug.Log("Ship captured");
                    if (publishOnCapture != string.Empty) {
                        GameEventManager.Publish(publishOnCapture, name);
                    }
                    animation.SkipToEnd();
                    parentGO.AddComponent<FixedJoint>();
                    FixedJoint fj = parentGO.GetComponent<FixedJoint>();
                    // The landing gear's parent carries the ship's rigidbody, and that is the body
                    // the platform is welded to.
                    fj.connectedBody = other.transform.parent.gameObject.rigidbody;
                    captured = true;
                    // Turn off the sphere puller
                    if (spherePuller != null) {
                        spherePuller.SwitchOff();
                    }
                }
            }
        }

        IEnumerator RestartSpherePuller()
        {
            // discover if we have a fixed joint
            FixedJoint fj = parentGO.GetComponent<FixedJoint>();
            if (fj != null) {
                Destroy(fj);
            }
            // During this wait the captured flag may be set again, which the check below respects.
            yield return new WaitForSeconds(SPHEREPULLERDELAY);
            // Turn on the sphere puller, unless a ship was captured again meanwhile
            if (spherePuller != null && !captured) {
                spherePuller.SwitchOn();
            }
        }
    }
}
