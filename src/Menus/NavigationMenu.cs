/*
 * Runs the in-level menu, which has four rows: return or next, restart or play mode, a mode
 * selector, and main menu. It is driven by the Vertical and Horizontal axes plus Fire1, or by tk2d
 * button presses. Update throttles repeated input with the axisInUse countdown, then dispatches to
 * ChangeSelectedOption, ChangeMode or an action handler. The top two rows change meaning:
 * firstOption becomes next when the level was passed, and secondOption switches between restart
 * and playMode as ChangeMode leaves or returns to the starting mode. Each switch moves the
 * button's OnDown handler to match, and OnDisable removes whichever handler those two fields name.
 */
using UnityEngine;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using SpaceGame.Events;
using System;
using System.Collections.Generic;

namespace SpaceGame.Menus
{
	public class NavigationMenu: MonoBehaviour {

		/// <summary>
		/// Seconds that must pass after an accepted move before the next one is taken; Reset also
		/// uses it as the lockout when the menu opens.
		/// </summary>
		private const float AXISWAITSECONDS = .25f;

		enum SelectOptions{returnToGame, next, restart, playMode, modeChange, mainMenu}

		private tk2dUIItem returnButton;
		private tk2dTextMesh returnText;
		private tk2dUIItem restartButton;
		private tk2dTextMesh restartText;
		private tk2dUIItem modeButton;
		private tk2dTextMesh modeText;
		private tk2dUIItem mainMenuButton;
		private tk2dTextMesh mainMenuText;
		private tk2dSprite selector;

		/// <summary>
		/// axisInUse counts down seconds of wall-clock time measured from lastSystemTime, and input
		/// is acted on only while it is exactly zero.
		/// </summary>
		DateTime lastSystemTime;
		float axisInUse;

		private AudioSource audioSource;
		
		public AudioClip cursorMove;
		public AudioClip cursorSelect;
		
		private Color UNSELECTEDCOLOR = new Color(1, 1, 1);
		private Color SELECTEDCOLOR = new Color(.2f, 1, .2f);
		
		private bool inTransistion;
		
		bool levelOver;
		/// <summary>
		/// Default highlight is the restart row, matching the colours Reset applies.
		/// </summary>
		private SelectOptions selectedOption = SelectOptions.restart;
		/// <summary>
		/// Ordered list the mode selector walks through; story is always the head, and the other
		/// modes follow only when they are unlocked.
		/// </summary>
		LinkedList<LevelModes> availableModes = new LinkedList<LevelModes>();
		LinkedListNode<LevelModes> selectedMode;
		/// <summary>
		/// The values the top two rows currently stand for; ChangeSelectedOption compares
		/// selectedOption against these rather than against fixed values.
		/// </summary>
		SelectOptions firstOption = SelectOptions.returnToGame;
		SelectOptions secondOption = SelectOptions.restart;
		bool firstOptionDisabled;
		/// <summary>
		/// Mode read from GameData at Start; ChangeMode compares against it to decide whether the
		/// second row means restart or play-another-mode.
		/// </summary>
		LevelModes startingMode;
		/// <summary>
		/// Guards NextDown and PlayModeDown so GameData is asked to load only once, even if a
		/// handler fires again.
		/// </summary>
		bool loadingNextLevel;

		bool canChangeMode;

		/// <summary>
		/// Set by SetPassFail. Reset reads both when the menu is next enabled, and
		/// ChangeSelectedOption reads passed when moving up to the top row.
		/// </summary>
		bool passed;
		bool levelFinished;

		GameEventManager.GameEventHandler listenerDelegate;
		
		// Use this for initialization
		void Awake () {
			// Each child lookup is null-checked here, but the text lookups below dereference these
			// transforms directly, so all four button children must exist.
			Transform resGo = transform.FindChild("returnSelect");
			if(resGo) {
				returnButton = resGo.gameObject.GetComponent<tk2dUIItem>();
			}

			Transform resrGO = transform.FindChild("restartSelect");
			if(resrGO) {
				restartButton = resrGO.gameObject.GetComponent<tk2dUIItem>();
			}

			Transform modeGO = transform.FindChild("modeSelect");
			if(modeGO) {
				modeButton = modeGO.gameObject.GetComponent<tk2dUIItem>();
			}

			Transform mainGO = transform.FindChild("mainMenuSelect");
			if(mainGO) {
				mainMenuButton = mainGO.gameObject.GetComponent<tk2dUIItem>();
			}

			Transform selectGo = transform.FindChild("selector");
			if(selectGo) {
				selector = selectGo.gameObject.GetComponent<tk2dSprite>();
			}


			returnText = (tk2dTextMesh)resGo.transform.FindChild("returnSelectText").GetComponent(typeof(tk2dTextMesh));
			restartText = (tk2dTextMesh) resrGO.transform.FindChild("restartSelectText").GetComponent(typeof(tk2dTextMesh));
			modeText = (tk2dTextMesh) modeGO.transform.FindChild("modeSelectText").GetComponent(typeof(tk2dTextMesh));
			mainMenuText = (tk2dTextMesh) mainGO.transform.FindChild("mainMenuSelectText").GetComponent(typeof(tk2dTextMesh));

			audioSource = (AudioSource)transform.GetComponent(typeof(AudioSource));
		}

		void Start() {
			lastSystemTime = System.DateTime.Now;
			
			listenerDelegate = new GameEventManager.GameEventHandler(Listener);

			GameEventManager.Subscribe(listenerDelegate);

			// Captured once, so leaving this menu and coming back still compares against the mode
			// the level began in.
			startingMode = GameData.GetMode();

			modeText.text = "< " + Level.LevelModesToString(startingMode) + " >";
		}

		void OnEnable() {
			if(returnButton) {
				returnButton.OnDown += ReturnDown;
			}
			if(restartButton) {
				restartButton.OnDown += RestartDown;
			}
			if(mainMenuButton) {
				mainMenuButton.OnDown += MainMenuDown;
			}
			// Runs after the handlers are attached, because Reset may swap ReturnDown for NextDown
			// on the return button.
			Reset();
		}
		
		/// <summary>
		/// Runs on every enable. It puts the highlight and selector back on the second row and
		/// rebuilds the mode list from the current account's unlocks.
		/// </summary>
		void Reset() {
			inTransistion = false;
			returnText.color = UNSELECTEDCOLOR;
			restartText.color = SELECTEDCOLOR;
			modeText.color = UNSELECTEDCOLOR;
			mainMenuText.color = UNSELECTEDCOLOR;


			// The selector keeps its own x and z and takes the y of the text's parent, which is
			// the button object.
			selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, restartText.transform.parent.localPosition.y, selector.transform.localPosition.z);

			selectedOption = SelectOptions.restart;
			availableModes.Clear ();
			availableModes.AddFirst (LevelModes.story);
			selectedMode = availableModes.First;

			// With no account, or with every mode unlocked for this level and difficulty, all six
			// modes are offered; otherwise only story, and the mode row is hidden.
			if (GameData.GetAccount()==null || GameData.GetAccount().GetAccountScore(GameData.GetLevel().Value, GameData.GetDifficulty()).AllModesUnlucked()) {
				availableModes.AddLast (LevelModes.time);
				availableModes.AddLast (LevelModes.fuel);
				availableModes.AddLast (LevelModes.challenge);
				availableModes.AddLast (LevelModes.health);
				availableModes.AddLast (LevelModes.free);
				canChangeMode = true;
				modeButton.gameObject.SetActive (true);
			} else {
				canChangeMode = false;
				modeButton.gameObject.SetActive (false);
			}

			// When passed, the top row becomes Next Level. ChangeSelectedOption(1) then moves the
			// highlight up from restart to it, since selectedOption equals secondOption and the
			// first row is not disabled.
			if(passed) {
				firstOption = SelectOptions.next;
				returnText.text = "Next Level";
				returnButton.OnDown -= ReturnDown;
				returnButton.OnDown += NextDown;
				ChangeSelectedOption(1);
			} else if(levelFinished) {
				// A finished but failed level hides the top row, and firstOptionDisabled stops
				// upward movement at the second row.
				firstOptionDisabled = true;
				returnButton.gameObject.SetActive(false);
			}
			// This blocks input for a quarter second from now, so a fire press still held when the
			// menu opens does nothing.
			axisInUse = AXISWAITSECONDS;
			lastSystemTime = System.DateTime.Now;
		}
		
		// Update is called once per frame
		void Update () {
			float vertAxis = Input.GetAxisRaw ("Vertical");
			float horizAxis = Input.GetAxisRaw ("Horizontal");
			// GetButton is true for every frame the button is held, so only inTransistion and the
			// axisInUse lockout keep a held press from firing again. Fire1 is checked first, so it
			// wins over a direction pressed in the same frame.
			if (!inTransistion && (Input.GetButton("Fire1")) && axisInUse == 0) {
				if (selectedOption == SelectOptions.returnToGame) {
					ReturnDown ();
				} else if (selectedOption == SelectOptions.next) {
					NextDown();
				} else if (selectedOption == SelectOptions.restart) {
					RestartDown ();
				} else if (selectedOption == SelectOptions.playMode) {
					PlayModeDown();
				} else if (selectedOption == SelectOptions.mainMenu) {
					MainMenuDown();
				}
			} else if (vertAxis > 0 && axisInUse == 0) {
				ChangeSelectedOption (1);
				axisInUse = AXISWAITSECONDS;
			} else if (vertAxis < 0 && axisInUse == 0) {
				ChangeSelectedOption (-1);
				axisInUse = AXISWAITSECONDS;
			} else if (selectedOption == SelectOptions.modeChange && horizAxis != 0 && axisInUse == 0) {
				ChangeMode (horizAxis);
				axisInUse = AXISWAITSECONDS;
			} else {
				// The countdown only advances in frames where nothing was accepted. Because
				// lastSystemTime is reset at the end of every frame, diffInSec is one frame's
				// length. For example, 0.25 with 0.1-second frames goes 0.15, 0.05, then clamps to
				// 0. DateTime is wall-clock time, so this keeps counting even when Time.timeScale
				// is zero.
				float diffInSec = (float)DateTime.Now.Subtract(lastSystemTime).TotalMilliseconds/1000;
				axisInUse -= diffInSec;
				if (axisInUse < 0) {
					axisInUse = 0f;
				}
			}
			lastSystemTime = System.DateTime.Now;
		}

		void ChangeMode(float direction) {
			// Story and the last mode are the ends of the list; pressing past either end leaves the
			// selection as it is.
			if (direction < 0 && selectedMode.Value != LevelModes.story) {
				// Find locates the node holding the current value, and the selection steps to its
				// neighbour.
				selectedMode = availableModes.Find(selectedMode.Value).Previous;
			} else if (direction > 0 && selectedMode.Next != null) {
				selectedMode = availableModes.Find(selectedMode.Value).Next;
			}
			modeText.text = "< " + Level.LevelModesToString (selectedMode.Value) + " >";
			// Returning to the starting mode turns the second row back into Restart. Any other
			// mode makes it "Play X Mode" wired to PlayModeDown, and the handler swap keeps
			// OnDisable's removal in step with secondOption.
			if (selectedMode.Value == startingMode) {
				Debug.Log ("secondOption set to restart");
				secondOption = SelectOptions.restart;
				restartButton.OnDown -= PlayModeDown;
				restartButton.OnDown += RestartDown;
				restartText.text = "Restart";
			} else {
				Debug.Log ("secondOption set to playMode");
				secondOption = SelectOptions.playMode;
				restartButton.OnDown -= RestartDown;
				restartButton.OnDown += PlayModeDown;
				restartText.text = "Play " + Level.LevelModesToString (selectedMode.Value) + " Mode";
			}
		}

		/// <summary>
		/// Positive direction moves up the screen (main menu, mode, second row, first row) and
		/// negative moves down. Neither end wraps, and no sound plays when nothing moves.
		/// </summary>
		void ChangeSelectedOption(int direction) {
			if (direction > 0) {
				if (selectedOption == secondOption && !firstOptionDisabled) {
					PlaySound (cursorMove);
					// The top row's value is chosen by passed.
					if(passed) {
						selectedOption = SelectOptions.next;
					}
					else {
						selectedOption = SelectOptions.returnToGame;
					}
					restartText.color = UNSELECTEDCOLOR;
					returnText.color = SELECTEDCOLOR;
					
					
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, returnText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					
				} else if (selectedOption == SelectOptions.modeChange) {
					PlaySound (cursorMove);
					// Moving up off the mode row lands on whatever secondOption currently is,
					// restart or playMode.
					selectedOption = secondOption;
					modeText.color = UNSELECTEDCOLOR;
					restartText.color = SELECTEDCOLOR;
					
					
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, restartText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					
				} else if (selectedOption == SelectOptions.mainMenu) {
					PlaySound (cursorMove);
					mainMenuText.color = UNSELECTEDCOLOR;
					if (canChangeMode) {
						selectedOption = SelectOptions.modeChange;
						modeText.color = SELECTEDCOLOR;
						selector.transform.localPosition = new Vector3 (selector.transform.localPosition.x, modeText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					} else {
						selectedOption = secondOption;
						restartText.color = SELECTEDCOLOR;
						selector.transform.localPosition = new Vector3 (selector.transform.localPosition.x, restartText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					}
				}
			} else if (direction < 0) {
				// Checked before secondOption, so a press from the top row always lands on the
				// second row.
				if (selectedOption == firstOption) {
					PlaySound (cursorMove);
					selectedOption = secondOption;
					returnText.color = UNSELECTEDCOLOR;
					restartText.color = SELECTEDCOLOR;
					
					
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, restartText.transform.parent.localPosition.y, selector.transform.localPosition.z);
				} else if (selectedOption == secondOption) {
					PlaySound (cursorMove);
					restartText.color = UNSELECTEDCOLOR;
					// Moving down past the second row skips the hidden mode row when modes cannot
					// change.
					if (canChangeMode) {
						selectedOption = SelectOptions.modeChange;
						modeText.color = SELECTEDCOLOR;
						selector.transform.localPosition = new Vector3 (selector.transform.localPosition.x, modeText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					} else {
						selectedOption = SelectOptions.mainMenu;
						mainMenuText.color = SELECTEDCOLOR;
						selector.transform.localPosition = new Vector3 (selector.transform.localPosition.x, mainMenuText.transform.parent.localPosition.y, selector.transform.localPosition.z);
					}
					
				} else if (selectedOption == SelectOptions.modeChange) {
					PlaySound (cursorMove);
					selectedOption = SelectOptions.mainMenu;
					modeText.color = UNSELECTEDCOLOR;
					mainMenuText.color = SELECTEDCOLOR;
					
					
					selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, mainMenuText.transform.parent.localPosition.y, selector.transform.localPosition.z);
				}
			}
		}
		
		/// <summary>
		/// Sets inTransistion so Update stops acting on Fire1. Leaving the menu is signalled
		/// through InputBroker instead of loading a scene.
		/// </summary>
		void ReturnDown() {
			inTransistion = true;
			selectedOption = SelectOptions.returnToGame;
			PlaySound (cursorSelect);
			InputBroker.SetEscape(true);
		}
		
		void RestartDown() {
			inTransistion = true;
			selectedOption = SelectOptions.restart;
			
			PlaySound (cursorSelect);
			
			// Reloads the currently loaded scene by its index.
			Application.LoadLevel(Application.loadedLevel);
		}

		void ModeSelectLeft() {
			inTransistion = true;
			selectedOption = SelectOptions.modeChange;

			PlaySound (cursorSelect);

		}

		void ModeSelectRight() {
			inTransistion = true;
			selectedOption = SelectOptions.modeChange;
			
			PlaySound (cursorSelect);
		}
		
		void MainMenuDown() {
			inTransistion = true;
			selectedOption = SelectOptions.mainMenu;
			PlaySound (cursorSelect);
			
			// Loads the title scene by name.
			Application.LoadLevel("titleAndLevelSelect");
		}

		void NextDown() {
			inTransistion = true;
			selectedOption = SelectOptions.next;
			PlaySound (cursorSelect);
			
			if(!loadingNextLevel) {
				loadingNextLevel = true;
				GameData.LoadNextLevel();
			}
		}


		void PlayModeDown() {
			Debug.Log("PlayModeDown called");
			inTransistion = true;
			selectedOption = SelectOptions.playMode;
			PlaySound (cursorSelect);
			
			// Asks GameData to switch to the mode left selected by ChangeMode.
			if(!loadingNextLevel) {
				loadingNextLevel = true;
				GameData.ChangeMode(selectedMode.Value);
			}
		}
		
		void PlaySound(AudioClip clip) {
			TwoDSoundPlayer.Play(clip, 1.0f);
		}
		
		/// <summary>
		/// Paired with the subscription in Start, so the listener lives for the object's whole
		/// lifetime rather than only while enabled.
		/// </summary>
		void OnDestroy() {
			GameEventManager.UnSubscribe(listenerDelegate);
		}
		
		/// <summary>
		/// Removes exactly the handlers that firstOption and secondOption say are attached,
		/// mirroring the swaps made in Reset, ChangeMode and Listener.
		/// </summary>
		void OnDisable() {
			if(returnButton && firstOption == SelectOptions.returnToGame) {
				returnButton.OnDown -= ReturnDown;
			} else if(returnButton && firstOption == SelectOptions.next) {
				returnButton.OnDown -= NextDown;
			}
			if(restartButton && secondOption == SelectOptions.restart) {
				restartButton.OnDown -= RestartDown;
			} else if(restartButton && secondOption == SelectOptions.playMode) {
				restartButton.OnDown -= PlayModeDown;
			}
			if(mainMenuButton) {
				mainMenuButton.OnDown -= MainMenuDown;
			}
		}
		
		/// <summary>
		/// Only sets state. Nothing on screen changes until Reset runs on the next OnEnable.
		/// </summary>
		public void SetPassFail(bool p) {
			passed = p;
			levelFinished = true;
			Debug.Log ("NavigationMenu SetPassFail(" + p.ToString() + ")");
		}
		
		/// <summary>
		/// Reacts to the three ScoresReady events. A pass, or plain ScoresReady, with a following
		/// level rewires the top row to Next and returns early. A failure, or a pass on the last
		/// level (GetLevel().Next is null), hides the top row instead.
		/// </summary>
		protected void Listener(string eventName, string value) {
			if(eventName == "ScoresReady:Passed" || eventName == "ScoresReady:Failed" || eventName == "ScoresReady") {
				levelOver = true;
				if(eventName == "ScoresReady" || eventName == "ScoresReady:Passed") {
					if(GameData.GetLevel() != null && GameData.GetLevel().Next != null) {
						// The mode row is offered only when more than story is available.
						canChangeMode = availableModes.Count > 1;
						firstOption = SelectOptions.next;
						returnButton.OnDown -= ReturnDown;
						returnButton.OnDown += NextDown;
						return;
					}
				} 
				returnButton.gameObject.SetActive(false);
				firstOptionDisabled = true;
			}
		}
	}
}
