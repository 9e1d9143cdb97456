/*
 * Base for objects that act in only one play mode: it listens for the "MODE:<mode>" event
 * SceneManager publishes at start and calls the overridable Action on a match.
 */
using UnityEngine;
using SpaceGame.Events;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class SpecificModeOnly : MonoBehaviour {
		public GameSetup.LevelModes modeType;
		
		private GameEventManager.GameEventHandler listenerDelegate;
		
		// Use this for initialization
		protected void Awake () {
			listenerDelegate = new GameEventManager.GameEventHandler(Listener);
			GameEventManager.Subscribe(listenerDelegate);
		}
		
		protected void Listener(string eventName, string value) {
			if (eventName == ("MODE:"+modeType.ToString())) {
				Action(eventName);
			}
		}

		protected virtual void Action(string eventName) {}
	}
}
