/*
 * Teleports what enters it to a partner portal, keeping the object's offset from the portal centre
 * (optionally mirrored per axis) and zeroing z. With playerOnly set, only PlayerCollider and
 * LandingGear colliders pass; IgnorePortal colliders never do. After a jump, both portals get
 * waitTime set to WAITRECHARGE seconds and ignore entries until it runs out. Meanwhile Update
 * keeps the main effect off and ramps the star effect back to its starting rate.
 */
using UnityEngine;

namespace SpaceGame.GameObjects
{
    public class InGamePortal : MonoBehaviour
    {
        public bool playerOnly = true;
        public GameObject partnerPortal;
        public float waitTime;
        public bool invertX;
        public bool invertY;

        const float WAITRECHARGE = 5.0f;

        private float effectStartRate;
        private float bigStarEffectStartRate;
        private ParticleSystem coolEffect;
        private ParticleSystem bigStar;

        // Use this for initialization
        void Start ()
        {
            coolEffect = transform.FindChild("CoolEffect").GetComponent<ParticleSystem>();
            effectStartRate = coolEffect.emissionRate;
            bigStar = coolEffect.transform.FindChild("Big Star PS").GetComponent<ParticleSystem>();
            bigStarEffectStartRate = bigStar.emissionRate;
        }
    
        // Update is called once per frame
        void Update ()
        {
            if (waitTime != 0.0f) {
                coolEffect.emissionRate = 0.0f;
                // With 4 of 5 seconds left, the rate is 20% of the start rate, reaching full as
                // waitTime hits zero.
                bigStar.emissionRate = bigStarEffectStartRate * ((WAITRECHARGE - waitTime) / WAITRECHARGE);
                waitTime -= Time.deltaTime;
                if (waitTime < 0.0f) {
                    waitTime = 0.0f;
                    coolEffect.emissionRate = effectStartRate;
                    bigStar.emissionRate = bigStarEffectStartRate;
                }
            }
        }

        void OnTriggerEnter(Collider collider) {
            if (collider.tag == "IgnorePortal") {
                return;
            }

            if (waitTime == 0.0f) {
                if (!playerOnly || collider.tag == "PlayerCollider" || collider.tag == "LandingGear") {
                    Transform colliderTransform = collider.transform;
                    if (collider.tag == "PlayerCollider" || collider.tag == "LandingGear") {
                        // Player-tagged colliders always move their parent, the ship; other
                        // colliders move their parent if they have one, otherwise themselves.
                        colliderTransform = collider.transform.parent;
                    }
                    else if (colliderTransform.parent != null) {
                        colliderTransform = colliderTransform.parent;
                    }
    
                    Debug.Log(collider.gameObject.name + " hit the portal: " + gameObject.name);
    
                    // The partner is put on cooldown too, so an object arriving inside its trigger
                    // is not sent straight back.
                    waitTime = WAITRECHARGE;
                    ((InGamePortal)partnerPortal.GetComponent(typeof(InGamePortal))).waitTime = WAITRECHARGE;
                    // The offset runs from the object to the portal, so the object lands on the
                    // opposite side of the partner. For example, entering 1 unit left of this
                    // portal places it 1 unit right of the partner unless invertX is set.
                    Vector3 delta = transform.position - colliderTransform.position;
                    if (invertX) {
                        delta.x *= -1.0f;
                    }
                    if (invertY) {
                        delta.y *= -1.0f;
                    }
                    Vector3 newPosition = partnerPortal.transform.position + delta;
                    newPosition.z = 0.0f;
                    Debug.Log ("Moving to " + newPosition);
                    colliderTransform.position = newPosition;
                    partnerPortal.GetComponent<AudioSource>().Play();
                }
            }
        }
    }
}
