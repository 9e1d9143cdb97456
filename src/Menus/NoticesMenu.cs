/*
 * Shows the notices held by the scene's SceneManager as bulleted lines. When continue is pressed
 * (the button, or Fire1 once showMenu is set), it hides itself and activates a sibling menu under
 * the same parent: the money menu when moneyMenuNext is true, otherwise the score menu. Start
 * fills the text, which needs sceneManager and noticesDisplay found in Awake.
 */
using UnityEngine;
using SpaceGame.SceneSetup;
using System.Collections.Generic;

namespace SpaceGame.Menus
{
	public class NoticesMenu: MonoBehaviour 
	{
		private tk2dUIItem continueButton;
		private tk2dTextMesh continueText;
		private tk2dTextMesh noticesDisplay;
		private GameObject nextMenu;
		private SceneManager sceneManager;

		private const string MONEYMENUGONAME = "levelMoneyMenu";
		private const string ENDMENUGONAME = "scoreMenu";
		
		private AudioSource audioSource;
		
		public AudioClip cursorSelect;

		public bool moneyMenuNext;

		bool showMenu;
		
		// Use this for initialization
		void Awake () {
			Transform contGo = transform.FindChild("continue");
			if(contGo) {
				continueButton = (tk2dUIItem)contGo.gameObject.GetComponent(typeof(tk2dUIItem));
			}
			Transform noticesGO = transform.FindChild ("notices");
			if(noticesGO != null) {
				noticesDisplay = (tk2dTextMesh)noticesGO.gameObject.GetComponent (typeof(tk2dTextMesh));
			}
			// SceneManager is found through the scene object named "Scene Setup".
			GameObject sceneObj = GameObject.Find("Scene Setup");
			if(sceneObj) {
				sceneManager = (SceneManager)sceneObj.GetComponent(typeof(SceneManager));
			}
			if(continueButton) {
				continueText = (tk2dTextMesh)continueButton.transform.FindChild("continueText").GetComponent(typeof(tk2dTextMesh));
			}
			
			audioSource = (AudioSource)transform.GetComponent(typeof(AudioSource));
		}

		void Start() {
			DisplayNotices (); 
		}
		
		void OnEnable() {
			if(continueButton) {
				continueButton.OnDown += ContinueDown;
			}
		}

		void Update() {
			// GetButtonDown fires only on the frame of the press, so holding Fire1 does not
			// repeat.
			if (showMenu && Input.GetButtonDown("Fire1")) {
				ContinueDown();
			}
		}
		
		void ContinueDown() {
			Debug.Log(gameObject.name + " going to next menu " + (moneyMenuNext ? "Money" : "Level End"));
			PlaySound (cursorSelect);

			// With no next menu to go to, this one stays shown.
			if(GetNextMenu() == null) {
				return;
			}
			// Deactivating this object runs OnDisable, which detaches the button handler before
			// the next menu appears.
			gameObject.SetActive(false);

			GetNextMenu().SetActive(true);	
		}
		
		void PlaySound(AudioClip clip) {
			TwoDSoundPlayer.Play(clip, 1.0f);
		}

		public void DisplayNotices() {
			LinkedList<string> noticesList =  sceneManager.GetNotices(); 
			// Lines are appended to the existing text, so each call adds to what is already shown.
			// Notices "A" and "B" add "* A\n* B\n".
			foreach (string notice in noticesList) {

				noticesDisplay.text += "* " + notice + "\n";
			}
			showMenu = true;
		}

		/// <summary>
		/// Looks the sibling up again on each call; when it isn't found, the last value stored in
		/// nextMenu is returned, which starts as null.
		/// </summary>
		public GameObject GetNextMenu() {
			if(moneyMenuNext) {
				Transform gameObjTran = transform.parent.FindChild(MONEYMENUGONAME);
				if(gameObjTran != null) {
					nextMenu = gameObjTran.gameObject;
				}
			} else {
				Transform gameObjTran = transform.parent.FindChild(ENDMENUGONAME);
				if(gameObjTran != null) {
					nextMenu = gameObjTran.gameObject;
				}
			}
			return nextMenu;
		}
		
		void OnDisable() {
			if(continueButton) {
				continueButton.OnDown -= ContinueDown;
			}
		}
	}
}
