/*
 * Replaces the fixed shot direction with a random unit vector in the XY plane, drawn between
 * angleMin and angleMax degrees and measured from +Y toward +X.
 */
using System;

using UnityEngine;

namespace SpaceGame.Effects {
	[Serializable]
	public class ObjectRandomShooter : ObjectShooter {
		public float angleMin;
		public float angleMax;
		
		protected override Vector3 GetShotDirection() {
			float randomAngle = Mathf.Deg2Rad * UnityEngine.Random.Range(angleMin, angleMax);
			// For example, 90 degrees gives (1, 0, 0) and 0 degrees gives (0, 1, 0).
			Vector3 randomV3 = new Vector3(Mathf.Sin(randomAngle), Mathf.Cos(randomAngle), 0f);
			Debug.Log("randomAngel = " + randomAngle + ", randomV3 = " + randomV3.ToString());
			return randomV3;
		}
	}
}
