/*
 * Plays background music and drives the main camera through a timed list of pan and zoom segments.
 * Each frame, Update picks the first segment in cameraTargets whose start time has passed. On that
 * segment's first frame it snaps the camera's position and orthographic size; after that it pans
 * at a fixed speed and eases the size toward the finish value. A segment is removed once Time.time
 * passes its finish time, which lets the next one take over.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceGame.SingleUse
{
	[System.Serializable]
	public class CameraOrthoSettings {
		public float start, finish, speed;
	}
	
	[System.Serializable]
	public class CameraPanSettings {
		public Vector2 start;
		public float speedX, speedY;
	}
	
	[System.Serializable]
	public class CameraTimedTarget {
		public CameraOrthoSettings ortho;
		public CameraPanSettings pan;
		public float timeStart, timeFinish;
		/// <summary>
		/// Private, so Unity does not serialize it, and every target starts out unused.
		/// </summary>
		private bool isFirstPass = true;
		
		/* Detects if this is the first pass of this target */
		public bool FirstPass() {
			if(isFirstPass) {
				isFirstPass = false;
				return true;
			} else {
				return false;
			}
		}
	}
	
	[System.Serializable]
	public class IntroAnimation : MonoBehaviour 
	{
		public AudioClip bgMusic1;
		public List<CameraTimedTarget> cameraTargets;
		private tk2dCamera sceneCamera;
		
		// Use this for initialization
		void Start () 
		{
			if(bgMusic1 != null) {
				if(SceneSetup.BGMusic.Load(bgMusic1)) {
					SceneSetup.BGMusic.Play();
				}
			}
			
			// Fetch the tk2dCamera
			sceneCamera = (tk2dCamera) Camera.main.GetComponent(typeof(tk2dCamera));
		}

		// Update is called once per frame
		void Update () 
		{
			CameraTimedTarget camDone = null;
			float timeSince = Time.time;
			
			foreach(CameraTimedTarget cameraTarget in cameraTargets) {
				if(timeSince >= cameraTarget.timeStart) {
					bool isFirstPass = cameraTarget.FirstPass();
					
					// Move the camera to a panned positon
					if(cameraTarget.pan != null) {
						if(isFirstPass) {
							Camera.main.transform.position = new Vector3(cameraTarget.pan.start.x, cameraTarget.pan.start.y, Camera.main.transform.position.z);
						} else {
							Camera.main.transform.Translate(Time.deltaTime * cameraTarget.pan.speedX, Time.deltaTime * cameraTarget.pan.speedY, 0f);
						}
					}
					
					// Zoom the camera to the specified size
					if(cameraTarget.ortho != null) {
						if(isFirstPass) {
							sceneCamera.CameraSettings.orthographicSize = cameraTarget.ortho.start;						
						} else {
							// The Lerp factor speed × deltaTime closes that fraction of the
							// remaining gap each frame. For example, speed 3 at 60 fps closes 5%
							// per frame, so the size approaches finish without overshooting.
							sceneCamera.CameraSettings.orthographicSize = Mathf.Lerp(sceneCamera.CameraSettings.orthographicSize, cameraTarget.ortho.finish, cameraTarget.ortho.speed * Time.deltaTime);
						}
					}
					
					if(timeSince > cameraTarget.timeFinish) {
						camDone = cameraTarget;
					}
					// Only the earliest started target is handled each frame. Later targets whose
					// start times have also passed wait until it is removed.
					break;
				}
			}
			if(camDone != null) {
				// Removal waits until after the loop because changing a list while foreach walks
				// it throws.
				cameraTargets.Remove(camDone);
			}
		}
		
		void OnGUI () {
			GUI.Label(new Rect(10, 10, 100, 50), Time.time.ToString());
		}
	}
}
