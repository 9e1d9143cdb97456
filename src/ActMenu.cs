/*
 * Lists the account's available acts under a Back entry and moves a highlight and a selector
 * sprite between them. PopulateActSelect builds one child object per act from actPrefab and names
 * it after its act, and ChangeAct finds each entry's text by that name, so PopulateActSelect must
 * run before any ChangeAct call. The current act is a node of the account's act list, with null
 * standing for Back, so up and down input walk that list's links. Confirming either returns to the
 * base menu or stores the act in GameData and hands control to the level menu.
 */
using UnityEngine;
using System.Collections.Generic;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
namespace SpaceGame
{
	namespace Menus
	{
		public class ActMenu : TitleMenu
		{
			/// <summary>
			/// Act entries are stacked downward from this y: an act with order 2 sits at 55 + 2 *
			/// -20 = 15.
			/// </summary>
			const float ACTSELECTSTARTY = 55.0f;
			const float ACTSELECTINCREMENT = -20.0f;
			const float ACTSELECTX = -82.0f;
			public static float ACTSELECTZ = -37.0f;
			public GameObject actPrefab;
			public GameObject levelMenuGO;
			LevelMenu levelMenu;
			GameObject actSelector;
			/// <summary>
			/// Node in the account's available-act list; null means the Back entry is highlighted.
			/// </summary>
			LinkedListNode<GameAct> currentAct;

			/// <summary>
			/// Lets PopulateActSelect run Start itself when it is called before Unity has run
			/// Start, so that levelMenu and actSelector are set.
			/// </summary>
			bool hasStarted = false;

			// Use this for initialization
			void Start () {
				levelMenu = levelMenuGO.GetComponent<LevelMenu>();
				actSelector = transform.FindChild("selector").gameObject;
				base.Start ();
				hasStarted = true; 	
			}
			
			protected override void HandleMenuInput (float horizontal, float vertical, float horChange, float vertChange) {
				// Up from the first act reaches a null Previous, which ChangeAct treats as Back;
				// down from Back goes to the first available act, and down from the last act does
				// nothing.
				if(currentAct != null 
				   && vertical > INPUTDEADZONE && vertChange >= 0.0f && axisInUse == 0.0f) {
					PlayCursorMove();
					ChangeAct(currentAct.Previous);
				}
				else if(currentAct == null
				        && vertical < -INPUTDEADZONE && vertChange <= 0.0f && axisInUse == 0.0f) {
					PlayCursorMove();
					ChangeAct(GameData.GetAccount().GetAvailableActs().First);
				}
				else if(currentAct != null && currentAct.Next != null
				        && vertical < -INPUTDEADZONE && vertChange <= 0.0f && axisInUse == 0.0f) {
					PlayCursorMove();
					ChangeAct(currentAct.Next);
				}
				else if(Input.GetButtonDown("Fire1")) {
					OptionSelect(string.Empty);
				}
			}
			
			public void OptionSelect(string actName) {
				// A name that matches no available act leaves currentAct unchanged.
				if(actName == "ActBack") {
					currentAct = null;
				}
				else if(actName != "") {
					foreach(GameAct act in GameData.GetAccount().GetAvailableActs()) {
						if(act.name == actName) {
							currentAct = GameData.GetAccount().GetAvailableActs().Find(act);
						}
					}
				}
				
				Debug.Log(name + " clicked");
				Debug.Log("Current Act = " + currentAct);
				if(currentAct == null) {
					PlayCursorSelect();
					SwitchMenu(StartScreenStates.baseMenu);
					startScreenState = StartScreenStates.baseMenu;
					// Moves the highlight back to the stored selected act so the list shows that
					// act when it is reopened.
					ChangeAct(GameData.GetSelectedAct());
				}
				else {
					GameData.SetSelectedAct(currentAct);
					PlayCursorSelect();
					levelMenu.ReadyLevelSelect();
					SwitchMenu(StartScreenStates.levelMenu);
					startScreenState = StartScreenStates.levelMenu;
				}
				// Vertical moves need axisInUse to be zero, so this blocks them right after the
				// menu switch.
				axisInUse = AXISWAITSECONDS;
			}
			
			void ChangeAct(LinkedListNode<GameAct> newAct) {
				string actValue = "ActBack";
				string currentActValue = "ActBack";
				int actOrder = 0;
				
				if(newAct != null) {
					actValue = newAct.Value.name;
					actOrder = newAct.Value.order;
				}
				if(currentAct != null) {
					currentActValue = currentAct.Value.name;
				}
				Debug.Log ("currentAct = " + currentActValue + ", new act = " + actValue);
				// The old highlight is cleared before the new one is set; both lookups rely on the
				// child names given in PopulateActSelect, with ActBack used for null.
				tk2dTextMesh currentSelectedAct = (tk2dTextMesh)transform.transform.FindChild(currentActValue).FindChild(currentActValue+"Text").GetComponent(typeof(tk2dTextMesh));
				currentSelectedAct.color = UNSELECTEDCOLOR;
				tk2dTextMesh newSelectedAct = (tk2dTextMesh) transform.transform.FindChild(actValue).FindChild(actValue+"Text").GetComponent(typeof(tk2dTextMesh));
				newSelectedAct.color = SELECTEDCOLOR;
				
				// Back uses order 0, so it puts the selector at y 55.
				actSelector.transform.localPosition = new Vector3(actSelector.transform.localPosition.x, ACTSELECTSTARTY + actOrder*ACTSELECTINCREMENT, ACTSELECTZ);
				currentAct = newAct;
				axisInUse = AXISWAITSECONDS;
				
			}
			
			public void PopulateActSelect() {
				if(!hasStarted) {
					Start();
				}
				// Set first so that the final ChangeAct un-highlights this act rather than Back.
				currentAct = GameData.GetSelectedAct();
				LinkedList<GameAct> availableActs = GameData.GetAccount().GetAvailableActs();

				// Add the back option
				GameObject actGameObject = (GameObject) Instantiate(actPrefab);
				actGameObject.transform.parent = transform;
				actGameObject.transform.localPosition = new Vector3(ACTSELECTX, ACTSELECTSTARTY, ACTSELECTZ);
				actGameObject.transform.localScale = actPrefab.transform.localScale;
				actGameObject.name = "ActBack";
				Transform text = actGameObject.transform.FindChild("Text");
				text.name = "ActBackText";
				tk2dTextMesh actMesh = (tk2dTextMesh) text.GetComponent(typeof(tk2dTextMesh));
				actMesh.text = "Back";
				actGameObject.SetActive(true);
				actSelector.transform.localPosition = new Vector3(actSelector.transform.localPosition.x, 35.0f, ACTSELECTZ);
				
				LinkedListNode<GameAct> node = availableActs.First;
				while(node != null) {
					GameObject actGameObjectNode = (GameObject) Instantiate(actPrefab);
					actGameObjectNode.transform.parent = transform;
					actGameObjectNode.transform.localPosition = new Vector3(ACTSELECTX, ACTSELECTSTARTY + ACTSELECTINCREMENT*node.Value.order, ACTSELECTZ);
					actGameObjectNode.transform.localScale = actPrefab.transform.localScale;
					actGameObjectNode.name = node.Value.name;
					Transform textNode = actGameObjectNode.transform.FindChild("Text");
					textNode.name = node.Value.name+"Text";
					tk2dTextMesh actMeshNode = (tk2dTextMesh) textNode.GetComponent(typeof(tk2dTextMesh));
					// Shows completion as a rounded percentage: a ratio of 0.456 gives 45.6, which
					// rounds to 46 and is shown as the act name followed by 46%.
					actMeshNode.text = node.Value.name +"  "+ Mathf.Round(node.Value.GetCompletePercentage(true, GameData.GetAccount())*100.0f)+"%";
					actGameObjectNode.SetActive(true);					
					node = node.Next;
				}
				
				// With no act stored, the first available act becomes the selection and is
				// highlighted by the call below.
				if(currentAct == null) {
					GameData.SetSelectedAct(availableActs.First);
				}
				ChangeAct(GameData.GetSelectedAct());
			}
				
		}
		
		

	}
}
