/*
 * A store screen whose only input is a Fire1 press that returns to the base menu, using the shared
 * state and helpers of TitleMenu.
 */
using UnityEngine;

namespace SpaceGame.Menus {
	public class StoreMenu:TitleMenu{
		private enum StoreSelectStates {shipSelect, styleSelect, shipBuySelect, shipBuyConfirm, attachmentSelect, attachmentBuySelect, attachmentBuyConfirm};
		
		//handle input
		protected override void HandleMenuInput (float horizontal, float vertical, float horChange, float vertChange) {
			//start/select button takes you to the next screen
			if(Input.GetButtonDown("Fire1")) {
				PlayCursorSelect();
				// SwitchMenu hides the menu for the old static state, so the state must be updated
				// after it. The last line restarts the inherited 0.2 second debounce.
				SwitchMenu(StartScreenStates.baseMenu);
				startScreenState = StartScreenStates.baseMenu;
				axisInUse = AXISWAITSECONDS;
			}
		}
		
		private string GetMenuName(StartScreenStates stateToAlter) {
			return stateToAlter.ToString();
		}
	}
}
