/*
 * Plays one-shot 2D sounds through a pool of five AudioSources on an object created on first use
 * and kept across scene loads. Play hands the work to a coroutine on that object, which takes the
 * first idle source or tries again shortly after if all five are busy. The volume is the requested
 * level times the stored sound-effect setting.
 */
using UnityEngine;
using System.Collections;

namespace SpaceGame.SceneSetup {
	public class TwoDSoundPlayer {
	    private static TwoDSoundPlayer _instance;
		private GameObject gameObject;
		private AudioSource[] sources;
		private const int TOTALSOURCES = 5;
		private const float DEFAULTPITCH = 1.0f;
		private float volumeModifier = 1.0f;

		/// <summary>The engine adds no bare MonoBehaviour, so the player's coroutines run on this.</summary>
		private class SoundRunner : MonoBehaviour {}

		/// <summary>
		/// Lazily builds the player, its object, the runner component and the five sources.
		/// UpdateVolume reads Instance, which is already assigned by then, so it does not recurse.
		/// </summary>
		public static TwoDSoundPlayer Instance
	    {
	      get
	      {
	        if(_instance == null)
	        {
	          _instance = new TwoDSoundPlayer();
				_instance.sources = new AudioSource[TOTALSOURCES];
				_instance.gameObject = new GameObject();
				_instance.gameObject.name = "TwoDSoundPlayer";
				_instance.gameObject.AddComponent(typeof(SoundRunner));
				Object.DontDestroyOnLoad(_instance.gameObject);

				for(int i = 0; i < TOTALSOURCES; ++i) {
					_instance.sources[i] = _instance.gameObject.AddComponent<AudioSource>();
				}

				UpdateVolume();
	        }
	        return _instance;
	      }
	    }

		/// <summary>
		/// Keeps the previous modifier (1 at start) when the preference is absent; call again after
		/// the setting changes.
		/// </summary>
		public static void UpdateVolume() {
			if (PlayerPrefs.HasKey("SEVolume")) {
				Instance.volumeModifier = PlayerPrefs.GetFloat("SEVolume");
			}
		}
		public static void Play(AudioClip clip, float volume) {
			Play(clip, volume, DEFAULTPITCH);
		}
		
		/// <summary>
		/// The runner is the only MonoBehaviour on the object, so this lookup finds it.
		/// </summary>
		public static void Play(AudioClip clip, float volume, float pitch) {
			((MonoBehaviour)Instance.gameObject.GetComponent(typeof(MonoBehaviour))).StartCoroutine(PlaySound(clip, volume, pitch));
		}

		/// <summary>
		/// Volume 0.8 with a stored setting of 0.5 plays at 0.4. When no source is idle, a new
		/// coroutine retries after the short wait, repeating until one frees.
		/// </summary>
		public static IEnumerator PlaySound(AudioClip clip, float volume, float pitch) {
			yield return new WaitForSeconds(0.001f);
			bool playedSound=false;
			
			for (int i=0;i<TOTALSOURCES;i++) {
				if (!_instance.sources[i].isPlaying) {
					// A new source component replaces the slot each time; the idle one it replaces
					// is removed.
					Object.Destroy(_instance.sources[i]);
					_instance.sources[i] = _instance.gameObject.AddComponent<AudioSource>();
					playedSound = true;
					Instance.sources[i].pitch = pitch;
					Instance.sources[i].volume = volume*_instance.volumeModifier;
					Instance.sources[i].clip = clip;
					Instance.sources[i].Play();
					break;
				}
			}
			if (!playedSound) {
				((MonoBehaviour)Instance.gameObject.GetComponent(typeof(MonoBehaviour))).StartCoroutine(PlaySound(clip, volume, pitch));
			}
		}
	}
}
