/*
 * A marker holding a local centre-of-mass offset that Gravity reads.
 */
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	public class CenterOfMass : MonoBehaviour {
		public Vector3 position;
	}
}
