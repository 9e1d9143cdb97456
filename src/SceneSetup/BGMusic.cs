using System;
using UnityEngine;
using SpaceGame.Events;

namespace SpaceGame.SceneSetup {
	/// <summary>
	/// This class/object will play independent BG music that will not interfear with 3d sounds in the scene
	/// and will persist through levels.
	/// </summary>
	public class BGMusic {
		private const float DEFAULTVOLUME = .4f;
		private GameObject gameObject;
		private AudioSource source;
		private bool paused;
		private static BGMusic _instance;
		
		private GameEventManager.GameEventHandler listenerDelegate;
	
		public BGMusic (){}
		
		public static BGMusic Instance {
			get {
				if(_instance == null) {
					_instance = new BGMusic ();
					_instance.gameObject = new GameObject();
					_instance.gameObject.name = "BGMusic";
					GameObject.DontDestroyOnLoad(_instance.gameObject);
					_instance.source = (AudioSource)_instance.gameObject.AddComponent(typeof(AudioSource));
					// A panLevel of 0 plays the music as 2D, so it is not affected by the
					// listener's position.
					_instance.source.panLevel = 0;
					
					//handle the Pause event
					_instance.listenerDelegate = new GameEventManager.GameEventHandler(Listener);
					GameEventManager.Subscribe(_instance.listenerDelegate);
					
					UpdateVolume();
				}
				return _instance;
			}
		}
		
		public static bool Load(AudioClip clipToLoad) {
			// A scene load resets the event bus, so the Pause listener is registered again here,
			// taken off first so it is never there twice.
			GameEventManager.UnSubscribe(Instance.listenerDelegate);
			GameEventManager.Subscribe(Instance.listenerDelegate);
			//no change or null
			if(Instance.source.clip != null && clipToLoad.name == Instance.source.clip.name) {
				return false;	//no need to change and reset anything
			}else{
				Instance.source.clip = clipToLoad;
				return true;
			}
		}
		
		public static void SetLoop(bool loop) {
			Instance.source.loop = loop;
		}
		
		public static void Play() {
			if(!Instance.source.isPlaying)
				Instance.source.Play();
		}
		
		public static void Stop() {
			if(Instance.source.isPlaying)
				Instance.source.Stop();
		}
		
		public static void UpdateVolume() {
			// Final volume is 0.4 times MusicVolume; the default pref of 0.5 gives 0.2.
			Instance.source.volume = DEFAULTVOLUME;
			if(PlayerPrefs.HasKey("MusicVolume")) {
				Instance.source.volume *= PlayerPrefs.GetFloat("MusicVolume");
			}
		}
		
		protected static void Listener(string eventName, string value) {
			//pause stuff
			if(eventName == "Pause") {
				// Only music that this listener paused is resumed.
				if(Instance.source.isPlaying) {
					Instance.source.Pause();
					Instance.paused = true;
				}else if(Instance.paused){
					Instance.source.Play();
					Instance.paused = false;
				}
			}
		}
	}
}
