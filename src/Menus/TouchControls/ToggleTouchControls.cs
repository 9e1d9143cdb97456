/*
 * Shows or hides the on-screen touch controls. Start applies the saved "touchEnabled" preference
 * and, when it is on, subscribes to game events. After that, Pause toggles the controls and any
 * ScoresReady event hides them for the rest of the level.
 */
using System;
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameSetup;

namespace SpaceGame.Menus.TouchControls {
	public class ToggleTouchControls :MonoBehaviour {
		public GameObject touchControlContainer;
		private GameEventManager.GameEventHandler listenerDelegate;
		private bool levelOver;
		private bool useTouchCOntrols;
		// Use this for initialization
		void Start () {
			// When the key is absent, the container keeps its scene state and no listener is
			// subscribed.
			if(PlayerPrefs.HasKey("touchEnabled")) {
				Debug.Log("touchEnabled == " + PlayerPrefs.GetInt("touchEnabled"));
				useTouchCOntrols = PlayerPrefs.GetInt("touchEnabled") > 0;
				touchControlContainer.SetActive(useTouchCOntrols);
				if(useTouchCOntrols) {
					listenerDelegate = new GameEventManager.GameEventHandler(Listener);
					GameEventManager.Subscribe(listenerDelegate);
				}
			}
		}
		
		void OnDestroy() {
			GameEventManager.UnSubscribe(listenerDelegate);
		}
		
		private void Listener(string eventName, string value) {
			if(useTouchCOntrols) {
				// Once levelOver is set, Pause no longer toggles the controls, so they stay hidden
				// after the scores.
				if(!levelOver && eventName == "Pause") {
					touchControlContainer.SetActive(!touchControlContainer.activeSelf);
				}else if(eventName == "ScoresReady:Passed" || eventName == "ScoresReady:Failed" || eventName == "ScoresReady") {
					levelOver = true;
					touchControlContainer.SetActive(false);
				}
			}
		}
	}
}
