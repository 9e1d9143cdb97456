/*
 * Applies camera zoom overrides, set in the inspector, to the CameraFollow on "Game Camera" when
 * the base class calls Action.
 */
using UnityEngine;
using SpaceGame.Events;
using SpaceGame.GameObjects;
using SpaceGame.GameSetup;

namespace SpaceGame.SceneSetup {
	[System.Serializable]
	public class AlterCameraOnSpecificMode : SpecificModeOnly {
		private SpaceGame.Cam.CameraFollow gameCamFollow;
		
		//variables to alter
		public bool forceZoomDynamically;
		public bool forceZoomedOutIcon;
		/// <summary>
		/// A value of -1 means "leave the camera's setting unchanged", so -1 itself can never be
		/// applied. The two flags can only switch features on, never off.
		/// </summary>
		public float zoomDistanceRatio = -1;
		public float zoomMin = -1;
		public float zoomMax = -1;
		public float zoomRate = -1;
		
		
		void Awake() {
			base.Awake();
			// The camera is found by object name. If it is absent, gameCamFollow stays null,
			// although Action uses it.
			GameObject temp = GameObject.Find("Game Camera");
			if(temp != null) {
				gameCamFollow = (SpaceGame.Cam.CameraFollow)temp.GetComponent(typeof(SpaceGame.Cam.CameraFollow));
			}
		}
		
		protected override void Action(string eventName) {
			Debug.Log("Altering camera values because: " + eventName );
			if(forceZoomDynamically) {
				Debug.Log("gameCamFollow.zoomDynamically = true;");
				gameCamFollow.zoomDynamically = true;
			}
			if(zoomDistanceRatio != -1) {
				gameCamFollow.zoomDistanceRatio = zoomDistanceRatio;
			}
			if(zoomMin != -1) {
				gameCamFollow.zoomMin = zoomMin;
			}
			if(zoomMax != -1) {
				gameCamFollow.zoomMax = zoomMax;
			}
			if(zoomRate != -1) {
				gameCamFollow.zoomRate = zoomRate;
			}
			if(forceZoomedOutIcon) {
				gameCamFollow.useZoomedOutIcon = true;
			}
		}
	}
}
