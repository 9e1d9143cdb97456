/*
 * Plays the attached AudioSource on every collision. Volume comes from the impact speed and the
 * saved "SEVolume" preference, and pitch optionally varies at random around the pitch the source
 * had in Awake.
 */
using System;

using UnityEngine;

namespace SpaceGame.Effects {
	[Serializable]
	[RequireComponent(typeof(AudioSource))]
	public class PlaySoundOnHit : MonoBehaviour {
		private const float FORCESOUNDCEILING = 200f;
		private const float FORCESOUNDFLOOR = 40f;
		
		public float pitchOffsetMin;
		public float pitchOffsetMax;
		
		private AudioSource hitClip;
		private float basePitch;
		public float soundMagnifier = 1f;
		private float playerPrefVolume = 0.8f;
		
		void Awake() {
			hitClip = (AudioSource)gameObject.GetComponent(typeof(AudioSource));
			basePitch = hitClip.pitch;
			if(PlayerPrefs.HasKey("SEVolume")) {
				playerPrefVolume = PlayerPrefs.GetFloat("SEVolume");
			}
		}
		
		void OnCollisionEnter(Collision collision) {
			// Speed × soundMagnifier is clamped to 40..200 and divided by 200, so the fraction
			// runs from 0.2 to 1. For example, speed 100 gives 0.5, which times the default
			// preference of 0.8 is 0.4.
			var velMag = (Mathf.Clamp(collision.relativeVelocity.magnitude*soundMagnifier, FORCESOUNDFLOOR, FORCESOUNDCEILING) / FORCESOUNDCEILING);
			hitClip.volume = velMag * playerPrefVolume;
			// With both offsets at zero, the pitch keeps whatever value it last had.
			if(pitchOffsetMin != 0 || pitchOffsetMax != 0) {
				float randomPitch = UnityEngine.Random.Range(pitchOffsetMin, pitchOffsetMax);
				hitClip.pitch = basePitch + randomPitch;
			}
			hitClip.Play();
		}
	}
}
