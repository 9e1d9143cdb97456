/*
 * Tethers its parent's rigidbody to a partner Link. Whenever the two are more than maxDistance
 * apart, each physics step pushes the parent toward the partner in proportion to the excess
 * distance. With lookAtEnabled, the parent also copies the rotation of the partner's parent.
 */
using UnityEngine;


namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class Link : MonoBehaviour {
        public Link partner;
        public float breakDistance;
        public bool lookAtEnabled;
        public float maxDistance = 50.0f;
        public float correctionForce = 1.0f;

        void Start() {

        }

        void FixedUpdate() {

            float distanceToPartner = Vector3.Distance(transform.position, partner.transform.position);
            if (distanceToPartner > maxDistance) {
                PullParent(distanceToPartner - maxDistance, correctionForce);
            }
            if (lookAtEnabled) {
                transform.parent.rotation = partner.transform.parent.rotation;
            }
        }

        private void BreakLink() {
        }

        private void PullParent(float distance, float forceMultiplier) {
            if (transform.parent != null) {
                Vector3 directionOfPull = transform.position - partner.transform.position;
                directionOfPull.Normalize();
                // Negating the partner-to-self direction points the pull at the partner. For
                // example, an excess of 10 with correctionForce 1 and a 0.02 s step gives a force
                // of 0.2.
                directionOfPull *= -1f * distance * forceMultiplier * Time.fixedDeltaTime;
                transform.parent.rigidbody.AddForce(directionOfPull );
            }
        }


    }
}
