using UnityEngine;
using SpaceGame.GameObjects;

namespace SpaceGame.Menus {		
	/*
	 * Overrides the default volume
	 */
	[RequireComponent (typeof(AudioSource))]
	public class AdjustVolume : MonoBehaviour {		
		public SoundType type = SoundType.effect;
		
		// Default sound effects for this level
		private const float DEFAULTSEVALUE = 0.8f;
		private const float DEFAULTMUSICVALUE = 0.5f;
		
		public enum SoundType {
			music, effect, other
		};
		
		void Awake()
		{
			// Get the audiosource on the object
			AudioSource source = GetComponent<AudioSource>();
			if(source != null) {
				// Depending on the type set the sound
				switch(type) {
					case SoundType.effect:
						if(PlayerPrefs.HasKey("SEVolume")) {
							// This multiplies the volume set in the inspector, so a source at 0.5
							// with a setting of 0.8 plays at 0.4. Awake runs once, so the scaling
							// is not applied twice.
							source.volume *= PlayerPrefs.GetFloat("SEVolume");
						} else {
							source.volume *= DEFAULTSEVALUE;
						}
						break;
					case SoundType.music:
						if(PlayerPrefs.HasKey("MusicVolume")) {
							source.volume *= PlayerPrefs.GetFloat("MusicVolume");
						} else {
							source.volume *= DEFAULTMUSICVALUE;
						}
						break;
				}
			}
		}
	}
}
