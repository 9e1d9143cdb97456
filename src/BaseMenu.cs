/*
 * Runs the title screen's main menu, a vertical list of rows for player slot, difficulty,
 * continue, act select, options and quit. Only the rows in enabledBaseStates can be reached, and a
 * cursor node into that list moves with up and down input. Each row is a child object named after
 * its enum value, with a text child named after the value plus Text, and every label and highlight
 * is found through those names. Left and right change the player slot or the difficulty in place,
 * while confirming any other row either starts play or switches to another menu through the shared
 * TitleMenu state.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
namespace SpaceGame
{
	namespace Menus
	{
		public class BaseMenu : TitleMenu
		{
			const float BASEOPTIONSELECTORX = -80.0f;
			const float BASEOPTIONSELECTORTABX = 15.0f;
			
			/// <summary>
			/// Each value's ToString() must equal the name of its row's child object.
			/// </summary>
			enum BaseSelectStates {
				playerSelect=0,
				difficultySelect,
				continueSelect,
				actSelect,
				storeSelect,
				optionsSelect,
				quitSelect
			};
			/// <summary>
			/// Navigation order of the rows; storeSelect is left out, so the store row is neither
			/// shown by ReadyBaseMenu nor reachable with up and down.
			/// </summary>
			LinkedList<BaseSelectStates> enabledBaseStates = new LinkedList<BaseSelectStates>(new BaseSelectStates[] {BaseSelectStates.playerSelect, BaseSelectStates.difficultySelect,
				BaseSelectStates.continueSelect,BaseSelectStates.actSelect,
				BaseSelectStates.optionsSelect,BaseSelectStates.quitSelect});
			LinkedListNode<BaseSelectStates> baseSelectState;
			GameObject baseMenuSelector;
			/// <summary>
			/// Player slots are shown from 1 while account ids start at 0, so this holds id + 1.
			/// </summary>
			int selectedPlayerNumber = 1;
			
			// Use this for initialization
			void Start () {
				selectedPlayerNumber = GameData.GetAccount().id+1;
				baseMenuSelector = gameObject.transform.FindChild("selector").gameObject;
				// The cursor starts on continue; it is looked up before ReadyBaseMenu may remove
				// actSelect.
				baseSelectState = enabledBaseStates.Find(BaseSelectStates.continueSelect);
				ReadyBaseMenu();
				base.Start();
			}
			void ReadyBaseMenu() {
				tk2dTextMesh playerSelect = (tk2dTextMesh) gameObject.transform.FindChild(BaseSelectStates.playerSelect.ToString()).FindChild(BaseSelectStates.playerSelect.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				playerSelect.text = "Player: < " +selectedPlayerNumber +" >";
				
				tk2dTextMesh difficultySelect = (tk2dTextMesh) gameObject.transform.FindChild(BaseSelectStates.difficultySelect.ToString()).FindChild(BaseSelectStates.difficultySelect.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				difficultySelect.text = "Difficulty: < " + GameData.GetDifficultyString() +" >";
				
				if(enabledBaseStates.Contains(BaseSelectStates.continueSelect)) {
					Transform continueOption = gameObject.transform.FindChild(BaseSelectStates.continueSelect.ToString());
					continueOption.gameObject.SetActive(true);
				}
				
				if(enabledBaseStates.Contains(BaseSelectStates.optionsSelect)) {
					Transform optionsOption = gameObject.transform.FindChild(BaseSelectStates.optionsSelect.ToString());
					optionsOption.gameObject.SetActive(true);
				}
				if(enabledBaseStates.Contains(BaseSelectStates.storeSelect)) {
					Transform storeOption = gameObject.transform.FindChild(BaseSelectStates.storeSelect.ToString());
					storeOption.gameObject.SetActive(true);
				}
				
				// A new account sees Begin instead of continue, and its act row is both hidden and
				// dropped from the navigation list so the cursor skips it.
				if(GameData.GetAccount().newAccount) {
					tk2dTextMesh mesh = transform.FindChild("continueSelect").FindChild("continueSelectText").GetComponent<tk2dTextMesh>();
					mesh.text = "Begin";
					if(enabledBaseStates.Contains(BaseSelectStates.actSelect)) {
						enabledBaseStates.Remove(BaseSelectStates.actSelect);
						transform.FindChild("actSelect").gameObject.SetActive(false);
					}
				}
			}

			protected override void HandleMenuInput(float horizontal, float vertical, float horChange, float vertChange) {
				// Up and down stop at the ends of the list rather than wrapping.
				if(vertical < -INPUTDEADZONE && baseSelectState.Next != null && vertChange <= 0.0f && axisInUse == 0.0f) {
					PlayCursorMove();
					ChangeBaseState(baseSelectState.Next);
				}
				else if(vertical > INPUTDEADZONE && baseSelectState.Previous != null && vertChange >= 0.0f && axisInUse == 0.0f) {
					PlayCursorMove();
					ChangeBaseState(baseSelectState.Previous);
				}
				else if(horizontal > INPUTDEADZONE && horChange >= 0.0f && axisInUse == 0.0f) {
					if(baseSelectState.Value == BaseSelectStates.playerSelect) {
						PlayerChange(1);
					}
					else if(baseSelectState.Value == BaseSelectStates.difficultySelect) {
						DifficultyChange(1);
					}
				}
				else if(horizontal < -INPUTDEADZONE && horChange <= 0.0f && axisInUse == 0.0f) {
					if(baseSelectState.Value == BaseSelectStates.playerSelect) {
						PlayerChange(-1);
					}
					else if(baseSelectState.Value == BaseSelectStates.difficultySelect) {
						DifficultyChange(-1);
					}
				}

				else if(Input.GetButtonDown("Fire1") && baseSelectState.Value != BaseSelectStates.playerSelect
				        && baseSelectState.Value != BaseSelectStates.difficultySelect) {
					PlayCursorSelect();
					switch (baseSelectState.Value) {
					case BaseSelectStates.continueSelect : 
						ContinueSelect();
						break;
					case BaseSelectStates.actSelect : 
						ActSelect();
						break;
					case BaseSelectStates.storeSelect : 
						StoreSelect();
						break;
					case BaseSelectStates.optionsSelect : 
						OptionsSelect();
						break;
					case BaseSelectStates.quitSelect : 
						QuitSelect();
						break;
					default:
						break;
					}
					axisInUse = AXISWAITSECONDS;
				}				
			}
			
			void PlayerChange(int change) {
				// Forces the cursor onto the player row because PlayerUp and PlayerDown can call
				// this while another row is selected, and the label lookup below goes by the
				// cursor's value.
				baseSelectState = enabledBaseStates.Find(BaseSelectStates.playerSelect);
				PlayCursorMove();
				selectedPlayerNumber+= change;
				// Slots wrap: if MAXACCOUNTS were 3, stepping up from 3 gives 1 and stepping down
				// from 1 gives 3.
				if(selectedPlayerNumber > GameData.MAXACCOUNTS) {
					selectedPlayerNumber = 1;
				}
				else if(selectedPlayerNumber < 1) {
					selectedPlayerNumber = GameData.MAXACCOUNTS;
				}
				tk2dTextMesh selectedPlayerText = (tk2dTextMesh) gameObject.transform.FindChild(baseSelectState.Value.ToString()).FindChild(baseSelectState.Value.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				selectedPlayerText.text = "Player: < " + selectedPlayerNumber + " >";
				// Converts the 1-based slot back to a 0-based account index.
				GameData.SetAccount(selectedPlayerNumber-1);
				LevelMenu.ClearLoadedLevels();
				axisInUse = AXISWAITSECONDS;
			}
			public void PlayerDown() {
				PlayerChange(-1);
			}
			
			public void PlayerUp() {
				PlayerChange(1);
			}
			
			void DifficultyChange(int change) {
				// Same cursor forcing as in PlayerChange, for calls from DifficultyUp and
				// DifficultyDown.
				baseSelectState = enabledBaseStates.Find(BaseSelectStates.difficultySelect);
				PlayCursorMove();

				// If the current difficulty is not in the list, the loop ends with i == Length.
				// Stepping down then gives the last entry and stepping up the first.
				DifficultySetting[] difficulties = GameData.GetAccount().GetAvailableDifficulties();
				int i;
				for(i=0;i < difficulties.Length;i++) {
					if(difficulties[i] == GameData.GetDifficulty()) {
						break;
					}
				}
				// Steps through the account's available difficulties with wraparound: with three
				// entries and the current one at index 2, stepping up gives index 0, and stepping
				// down from index 0 gives index 2.
				if(change > 0) {
					if(i >= difficulties.Length-1) {
						GameData.SetDifficulty(difficulties[0]);
					}
					else {
						GameData.SetDifficulty(difficulties[i+1]);
					}
				}
				else {
					if(i == 0) {
						GameData.SetDifficulty(difficulties[difficulties.Length-1]);
					}
					else {
						GameData.SetDifficulty(difficulties[i-1]);
					}
				}
				tk2dTextMesh selectedPlayerText = (tk2dTextMesh) gameObject.transform.FindChild(baseSelectState.Value.ToString()).FindChild(baseSelectState.Value.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				// The Substring pads names of four to six characters to a width of six: a
				// four-letter name gets two spaces and a six-letter name gets none.
				selectedPlayerText.text = "Difficulty: < " + GameData.GetDifficultyString().ToString() + "  ".Substring(GameData.GetDifficultyString().ToString().Length-4)+ " >";
				axisInUse = AXISWAITSECONDS;
				LevelMenu.ClearLoadedLevels();
			}
			
			public void DifficultyDown() {
				DifficultyChange(-1);
			}
			
			public void DifficultyUp() {
				DifficultyChange(1);
			}
			
			
			public void ContinueSelect() {
				// Resumes from the account's last act and level, both found by their order
				// numbers, in normal mode.
				LinkedListNode<GameAct> act = GameData.GetAccount().GetAvailableActs().Find(
					GameData.GetActByOrder(GameData.GetAccount().lastActOrder));
				LinkedListNode<Level> level = act.Value.levels.Find(
					act.Value.GetLevelByOrder(GameData.GetAccount().lastLevelOrder));
				GameData.SetMode(act.Value.name, level.Value.name, LevelModeMenu.ModeSelectStatesToLevelModes(ModeSelectStates.normalMode));
				// A new account is sent to the de-establishing-shot scene first instead of the
				// level itself.
				if(GameData.GetAccount().newAccount) {
					Application.LoadLevel("de-establishing-shot");
				}
				else {
					level.Value.Load();
				}
			}
			
			public void ActSelect() {
				PlayCursorSelect();
				SwitchMenu(StartScreenStates.actMenu);
				startScreenState = StartScreenStates.actMenu;
			}
			
			public void StoreSelect() {
				PlayCursorSelect();
				SwitchMenu(StartScreenStates.storeMenu);
				startScreenState = StartScreenStates.storeMenu;
			}
			
			public void OptionsSelect() {
				PlayCursorSelect();
				SwitchMenu(StartScreenStates.optionsMenu);
				startScreenState = StartScreenStates.optionsMenu;
			}
			
			public void QuitSelect() {
				PlayCursorSelect();
				Application.Quit();
			}

			void ChangeBaseState(LinkedListNode<BaseSelectStates> newState) {
				// The player and difficulty rows keep the selector at x -80; all other rows are
				// indented to -65.
				float newSelectX = BASEOPTIONSELECTORX;
				if(newState.Value != BaseSelectStates.playerSelect && newState.Value != BaseSelectStates.difficultySelect) {
					newSelectX+= BASEOPTIONSELECTORTABX;
				}
				
				tk2dTextMesh newSelectTextMesh = (tk2dTextMesh) gameObject.transform.FindChild(newState.Value.ToString()).FindChild(newState.Value.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				// The current row's mesh is read before baseSelectState is replaced, so the old
				// highlight can still be found and cleared.
				tk2dTextMesh currSelectTextMesh = (tk2dTextMesh) gameObject.transform.FindChild(baseSelectState.Value.ToString()).FindChild(baseSelectState.Value.ToString()+"Text").GetComponent(typeof(tk2dTextMesh));
				currSelectTextMesh.color = UNSELECTEDCOLOR;
				newSelectTextMesh.color = SELECTEDCOLOR;
				// Only the selector's y follows the new row, in world space; its z is kept.
				baseMenuSelector.transform.position = new Vector3(newSelectX, newSelectTextMesh.gameObject.transform.position.y, baseMenuSelector.transform.position.z);
				baseSelectState = newState;
				axisInUse = AXISWAITSECONDS;
			}
		}
	}
}
