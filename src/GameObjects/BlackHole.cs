/*
 * Defines an empty component whose explicit constructor does nothing.
 */
using UnityEngine;

namespace SpaceGame.GameObjects {
	public class BlackHole : MonoBehaviour {
		public BlackHole() {
		}
	}
}
