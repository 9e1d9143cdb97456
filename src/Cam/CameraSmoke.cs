using UnityEngine;

namespace SpaceGame.Cam {
	/// <summary>
	/// Smoke over the main camera that thickens as the ship's health falls.
	/// </summary>
	public class CameraSmoke : MonoBehaviour {
		public float maxEmissionRate = 50f;
		
		/// <summary>
		/// healthPercent runs 0 to 1; at half health the smoke emits half the maximum.
		/// </summary>
		public void Smoke(float healthPercent) {
			ParticleSystem smoke = (ParticleSystem)GetComponent(typeof(ParticleSystem));
			smoke.emissionRate = maxEmissionRate * (1 - healthPercent);
			if(!smoke.isPlaying) {
				smoke.Play();
			}
		}
	}
}
