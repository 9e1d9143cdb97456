using System.Collections.Generic;

using UnityEngine;

namespace SpaceGame.Utility {
	/// <summary>
	/// Plays one of its clips, picked at random, on the object's AudioSource.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class PlayRandomizedSound : MonoBehaviour {
		public List<AudioClip> clips = new List<AudioClip>();
		
		public void PlayRandom() {
			if(clips.Count == 0) {
				return;
			}
			AudioSource source = GetComponent<AudioSource>();
			source.clip = clips[Random.Range(0, clips.Count)];
			source.Play();
		}
	}
}
