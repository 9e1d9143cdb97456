using UnityEngine;

namespace SpaceGame.Utility {
	/// <summary>
	/// Turns off the colliders of the object and its children, e.g. when the ship is destroyed.
	/// </summary>
	public class CreateColliders : MonoBehaviour {
		public void RemoveColliders() {
			foreach(Collider c in GetComponentsInChildren<Collider>(true)) {
				c.enabled = false;
			}
		}
	}
}
