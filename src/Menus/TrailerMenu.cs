/*
 * Runs a three-item vertical menu (restart, level select, quit) that reacts both to clicks on tk2d
 * UI buttons and to the vertical axis plus Fire1. Awake finds the buttons, their text meshes and a
 * selector sprite among the children by name, and OnEnable and OnDisable attach and detach the
 * click handlers. Update moves selectedOption one step per axis push, with a quarter-second repeat
 * delay, recolouring the texts and sliding the selector to the chosen row. Confirming any option
 * sets inTransistion, which stops later Fire1 presses from running the handlers; level select
 * loads a scene and quit exits the application.
 */
using UnityEngine;
using System.Collections;
using SpaceGame.GameObjects;
using SpaceGame.SceneSetup;
using System;

namespace SpaceGame.Menus {	
	public class TrailerMenu : MonoBehaviour {	
		// Internal info on the last selected option
		private enum SelectOptions { restart, levelSelect, quit };
		
		// Buttons that are present once on the title option
		private tk2dUIItem restartButton;
		private tk2dTextMesh restartText;
		private tk2dUIItem levelSelectButton;
		private tk2dTextMesh levelSelectText;
		private tk2dUIItem quitButton;
		private tk2dTextMesh quitText;
		private tk2dSprite selector;
		/// <summary>
		/// System clock reading from the previous Update. The repeat delay is measured against it,
		/// so it follows real time and Time.timeScale does not slow it.
		/// </summary>
		private DateTime lastSystemTime;
		// Internal info on the last selected option
		private SelectOptions selectedOption = SelectOptions.restart;
		/// <summary>
		/// Seconds left before another axis push may move the selection; only a value of exactly
		/// zero lets a push through.
		/// </summary>
		private float axisInUse = 0f;
		private const float AXISWAITSECONDS = 0.25f;
	// Menu Sounds
	public AudioClip cursorMove;
	public AudioClip cursorSelect;
	
	/// <summary>
	/// Set by each of the three handlers and not cleared anywhere in this class, so Fire1 can
	/// trigger at most one option during this component's life.
	/// </summary>
	private bool inTransistion;
	private Color UNSELECTEDCOLOR = new Color(1f, 1f, 1f);
	private Color SELECTEDCOLOR = new Color(0.2f, 1f, 0.2f);
	
		// Animation Effects
		public GameObject animeLines;
		
		//
		// PUBLIC METHODS
		//
		
		void Awake () {
			// Fetch the options menu for operations later
			Transform restartTransform = transform.FindChild("restartSelect");
			if(restartTransform) {
				restartButton = (tk2dUIItem) restartTransform.gameObject.GetComponent(typeof(tk2dUIItem));
			}
			
			Transform levelSelectTransform = transform.FindChild("levelSelect");
			if(levelSelectTransform) {
				levelSelectButton = (tk2dUIItem) levelSelectTransform.gameObject.GetComponent(typeof(tk2dUIItem));
			}
			
			Transform quitTransform = transform.FindChild("quitSelect");
			if(quitTransform) {
				quitButton = (tk2dUIItem) quitTransform.gameObject.GetComponent(typeof(tk2dUIItem));
			}
			
			Transform selectorTransform = transform.FindChild("selector");
			if(selectorTransform) {
				selector = (tk2dSprite) selectorTransform.gameObject.GetComponent(typeof(tk2dSprite));
			}
			
			// Fetch the text meshes
			restartText = (tk2dTextMesh) restartTransform.transform.FindChild("restartSelectText").GetComponent(typeof(tk2dTextMesh));
			levelSelectText = (tk2dTextMesh) levelSelectTransform.transform.FindChild("levelSelectText").GetComponent(typeof(tk2dTextMesh));
			quitText = (tk2dTextMesh) quitTransform.transform.FindChild("quitSelectText").GetComponent(typeof(tk2dTextMesh));
			
			// Seeds the clock so the first Update measures only the gap since Awake, not since the
			// epoch.
			lastSystemTime = System.DateTime.Now;
		}
		
		/// <summary>
		/// Attaching here and detaching in OnDisable keeps a disabled menu from reacting to clicks.
		/// Awake runs before OnEnable, so the button fields are already looked up.
		/// </summary>
		void OnEnable () {
			if(restartButton) {
				restartButton.OnDown += RestartDown;
			}
			if(levelSelectButton) {
				levelSelectButton.OnDown += LevelSelectDown;
			}
			if(quitButton) {
				quitButton.OnDown += QuitDown;
			}
		}
		
		void Update () {
			float vertAxis = Input.GetAxisRaw("Vertical");
			
			// Fire1 wins. On a frame where it is held, the axis is ignored and the repeat delay
			// does not count down.
			if(!inTransistion && Input.GetButton("Fire1")) {
				if(selectedOption == SelectOptions.restart) {
					RestartDown();
				} else if (selectedOption == SelectOptions.levelSelect) {
					LevelSelectDown();
				} else if (selectedOption == SelectOptions.quit) {
					QuitDown();
				}
			}
			else if(vertAxis > 0 && axisInUse == 0) {
				// Up is +1. The delay is reset even when the selection is already at the top and
				// does not change.
				ChangeSelectedOption(1);
				axisInUse = AXISWAITSECONDS;
			} else if (vertAxis < 0 && axisInUse == 0) {
				ChangeSelectedOption(-1);
				axisInUse = AXISWAITSECONDS;
				// Only a downward push schedules the background lines, and each such push starts
				// another one-second coroutine.
				StartCoroutine(EnableAnimeLines());
			} else {
				// The whole gap counts, however long the frame.
				float timeElapsed = (float)(DateTime.Now.Subtract(lastSystemTime).TotalMilliseconds / 1000f);
				// Example: with 0.1 s between frames, a 0.25 delay goes to 0.15, then 0.05, then
				// below zero and is clamped to 0, so a held axis moves again on the fourth frame
				// after the last move.
				axisInUse -= timeElapsed;
				
				if(axisInUse < 0) {
					axisInUse = 0;
				}
			}
			
			// Updated on every branch, so the time spent on Fire1 or move frames is never deducted
			// from the delay later.
			lastSystemTime = System.DateTime.Now;
		}
		
		/*
		 * Changes the sleected option on the menu up or down
		 * int direction -- up (1) or down (-1)
		 */
		private void ChangeSelectedOption (int direction) {
			Debug.Log("Chaning selected option");
			// There is no wrap-around: up from restart and down from quit change nothing and play
			// no sound.
			if(direction > 0) {
				// Going up
				if(selectedOption == SelectOptions.quit) {
					// Play sound
					PlaySound(cursorMove);				
					
					selectedOption = SelectOptions.levelSelect;
					quitText.color = UNSELECTEDCOLOR;
					levelSelectText.color = SELECTEDCOLOR;
					// The selector keeps its own x and z and takes the y of the button that owns
					// the text, so it lines up with that row.
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, levelSelectText.transform.parent.localPosition.y, selector.transform.localPosition.z);	
					Debug.Log("Option set to levelSelect");
				}			
				else if(selectedOption == SelectOptions.levelSelect) {
					// Play sound
					PlaySound(cursorMove);				
					
					selectedOption = SelectOptions.restart;
					levelSelectText.color = UNSELECTEDCOLOR;
					restartText.color = SELECTEDCOLOR;
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, restartText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					Debug.Log("Option set to restart");
				}
			} else if (direction < 0) {
				if(selectedOption == SelectOptions.restart) {
					// Play sound
					PlaySound(cursorMove);				
					
					selectedOption = SelectOptions.levelSelect;
					restartText.color = UNSELECTEDCOLOR;
					levelSelectText.color = SELECTEDCOLOR;
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, levelSelectText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					Debug.Log("Option set to levelSelect");
				}			
				else if(selectedOption == SelectOptions.levelSelect) {
					// Play sound
					PlaySound(cursorMove);				
					
					selectedOption = SelectOptions.quit;
					levelSelectText.color = UNSELECTEDCOLOR;
					quitText.color = SELECTEDCOLOR;
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, quitText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					Debug.Log("Option set to quit");
				}
			}
		}
		
		/// <summary>
		/// Shared by the button click and the Fire1 path. Setting inTransistion first stops
		/// Update's Fire1 branch from calling a handler again.
		/// </summary>
		private void RestartDown () {
			inTransistion = true;
			selectedOption = SelectOptions.restart;
			PlaySound(cursorSelect);
		}

		private void LevelSelectDown () {
			inTransistion = true;
			selectedOption = SelectOptions.levelSelect;
			PlaySound(cursorSelect);
			
			// The scene is loaded by name, so it has to be in the build settings under exactly
			// this name.
			Application.LoadLevel("titleAndLevelSelect");
		}
		
		private void QuitDown () {
			inTransistion = true;
			selectedOption = SelectOptions.quit;
			PlaySound(cursorSelect);
			
			Application.Quit();
		}
	
	/*
	 * Abstracted for the purpose of changing sound drivers later
	 */
	private void PlaySound (AudioClip clip) {
		TwoDSoundPlayer.Play(clip, 1f);
		}
		
		void OnDisable () {
			if(restartButton) {
				restartButton.OnDown -= RestartDown;
			}
			if(levelSelectButton) {
				levelSelectButton.OnDown -= LevelSelectDown;
			}
			if(quitButton) {
				quitButton.OnDown -= QuitDown;
			}
		}
		
		/* 
		 * Coroutine to show added animation lines in the background
		 */
		IEnumerator EnableAnimeLines()
		{			
			// WaitForSeconds counts scaled game time, unlike the menu's repeat delay.
			yield return new WaitForSeconds(1f);		
			animeLines.SetActive(true);
		}
		
	}
}
