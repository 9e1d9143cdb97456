using UnityEngine;

using SpaceGame.Menus;
using SpaceGame.GameObjects;

namespace SpaceGame.SingleUse {
	[RequireComponent (typeof(AudioSource))]
	[System.Serializable]
	public class TitleScreen : TitleMenu {
		public GameObject resetDataText;
		bool resetReady = false;
		
		/// <summary>
		/// The new keyword hides the base Start method, so base.Start() has to be called explicitly
		/// to keep the menu's own setup.
		/// </summary>
		new void Start () {
			base.Start();
			
			// On Start clear the firstPlayNextLevel so they don't start on cutscene
			GameSetup.GameData.ClearFirstPlay();
			
			// If the data comes back as loaded skip the title menu
			if(GameSetup.GameData.IsLoaded()) {
				// When game data is already loaded, the title screen is skipped entirely and turns
				// itself off.
				SwitchToBaseMenu(true);		
				gameObject.SetActive(false);
			}
		}
				
		/*
		 * Overriden to change the default going away
		 */
		override protected void HandleMenuInput (float horizontal, float vertical, float horChange, float vertChange) {
			// If the player pressed "r" then provide the option to delete game data
			if(Input.GetKeyDown(KeyCode.R) && !resetReady) {
				resetReady = true;
				resetDataText.SetActive(true);
				PlayCursorMove();
			}
			// If the player pressed "y" then they agree to delete game data
			else if(Input.GetKeyDown(KeyCode.Y) && resetReady) {
				// Delete game data
				PlayerPrefs.DeleteAll();
				
				resetDataText.GetComponent<tk2dTextMesh>().text = "Data reset";
			}
			// Otherwise assume a continue
			else if(Input.anyKeyDown) {
				resetDataText.SetActive(false);
				Initialize();
				SwitchToBaseMenu(false);	
				gameObject.SetActive(false);
			}
		}
	}
}
