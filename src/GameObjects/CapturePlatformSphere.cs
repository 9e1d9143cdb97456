/*
 * A tractor field that pulls player ships toward its parent object. Entering Player colliders are
 * recorded, and each ship (the collider's parent if it has one) is listed once. Every physics step
 * pushes each listed ship toward the parent in the xy plane, with a strength that falls linearly
 * with distance, and tints the sphere to match. A ship leaves the list once none of its recorded
 * colliders remains inside. SwitchOff clears the list and disables the component, halting
 * FixedUpdate, and SwitchOn re-enables it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.GameObjects
{
    public class CapturePlatformSphere : MonoBehaviour
    {
        public float pullMax = 10.0f;

        GameObject parentGO;
        List<GameObject> triggeringObjects = new List<GameObject>();
        List<Collider> triggeringColliders = new List<Collider>();
        float maxDistance = 100.0f;
    
        void Start() {
            parentGO = transform.parent.gameObject;
            // The pull fades to zero at the sphere's world y scale; for example, with a scale of
            // 20 and a distance of 5 the factor is (20 − 5) / 20 = 0.75.
            maxDistance = transform.lossyScale.y;
    
        }
    
        void FixedUpdate() {
            if (triggeringObjects.Count > 0) {
                foreach (GameObject go in triggeringObjects) {
                    Vector3 goPosition = go.transform.position;

                    Vector3 pullDirection = parentGO.transform.position - goPosition;

                    float distance = Vector3.Distance(parentGO.transform.position, goPosition);

                    // Modify the color of the sphere a little on various strengths
                    renderer.material.SetColor("_Color", new Color(0.0f, 1.0f, 0.25f, Mathf.Min((maxDistance-distance)/maxDistance, 0.8f)));

                    // With pullMax 10 and a factor of 0.75 this is 7.5, later scaled by the frame
                    // time.
                    float pullForce = pullMax * ((maxDistance-distance)/maxDistance);

                    Vector3 forceOfPull = pullDirection.normalized;
                    forceOfPull.z = 0.0f;

                    go.rigidbody.AddForce(forceOfPull * pullForce * Time.deltaTime);
                    Debug.DrawRay(goPosition, forceOfPull * pullForce, Color.yellow);
                }
            }
        }

        void OnTriggerEnter(Collider other) {
            if (other.tag == "Player") {
                triggeringColliders.Add(other);
                GameObject playerShip = other.gameObject;
                if (other.transform.parent != null) {
                    playerShip = other.transform.parent.gameObject;
                }

                // Find yields the matching object or null, so a ship with several Player colliders
                // entering is still listed only once.
                if (!triggeringObjects.Find(delegate(GameObject x) 
                                            { 
                                                return x.GetInstanceID() == playerShip.GetInstanceID(); 
                                            }
                                            )) {
                    triggeringObjects.Add(playerShip);
                }
            }
        }
    
        void OnTriggerExit(Collider other) {
            if (other.tag != "Player") {
                return;
            }

            // A ship is let go once none of its player colliders is left inside.
            triggeringColliders.Remove(other);
            // Each collider is mapped to its parent, or to itself, exactly as OnTriggerEnter does,
            // so a ship stays listed while any of its colliders is still recorded.
            triggeringObjects.RemoveAll(delegate(GameObject x) {
                return !triggeringColliders.Exists(delegate(Collider c) {
                    return (c.transform.parent != null ? c.transform.parent.gameObject : c.gameObject) == x;
                });
            });
            // The tint is cleared on every Player exit, even if ships remain; the next FixedUpdate
            // recolours it.
            renderer.material.SetColor("_Color", new Color(0.0f, 1.0f, 0.25f, 0.0f));
        }

        public void SwitchOff() {
            triggeringObjects.Clear();
            enabled = false;
        }

        public void SwitchOn() {
            enabled = true;
        }
    }
}
