using UnityEngine;

namespace SpaceGame.GameObjects
{
    [System.Serializable]
    public class Hull : Destructible {
        protected override void PostDestroy()
        {
            // Remove ourself from the ship's hull list
            // Can't destroy the game object because we're a child
            // and SHUTDOWN will happen on the child
            Transform parent = this.transform.parent;
            if (parent != null) {
                ShipControls shipControl = parent.GetComponent<ShipControls>();
                if (shipControl != null) {
                    shipControl.RemoveHull(this);
                }
            }
        }

        protected override void PostShowDamage(float damageAmount)
        {

        }
    }
}
