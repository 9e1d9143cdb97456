/*
 * Turns one on-screen control into a virtual axis value through InputBroker: DoInput sets the axis
 * and StopInput mutes it.
 */
using UnityEngine;
using SpaceGame.GameSetup;

namespace SpaceGame.Menus.TouchControls {
	public class TouchControl :MonoBehaviour {
		public ShipControls shipControl;
		public float responsiveness = 5f;
		
		public void DoInput() {
			Debug.Log("OnMouseDrag Called");
			// Thrust sets Vertical to +responsiveness. Left and right set Horizontal to -5 and +5
			// with the default responsiveness. Other ShipControls values do nothing.
			switch(shipControl) {
			case ShipControls.thrust:
				InputBroker.SetAxis("Vertical", responsiveness);
				break;
			case ShipControls.left:
				InputBroker.SetAxis("Horizontal", -responsiveness);
				break;
			case ShipControls.right:
				InputBroker.SetAxis("Horizontal", responsiveness);
				break;
			}
		}
		
		private void StopInput() {
			// Left and right share the Horizontal axis, so stopping either one mutes it for both.
			switch(shipControl) {
			case ShipControls.thrust:
				InputBroker.MuteAxis("Vertical");
				break;
			case ShipControls.left:
				InputBroker.MuteAxis("Horizontal");
				break;
			case ShipControls.right:
				InputBroker.MuteAxis("Horizontal");
				break;
			}
		}
	}
}
