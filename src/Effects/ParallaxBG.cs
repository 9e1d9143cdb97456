/*
 * Each frame, moves this object opposite to the local movement of the object named "Game Camera",
 * scaled by parallaxFactor.
 */
using UnityEngine;

namespace SpaceGame.Effects {
	public class ParallaxBG : MonoBehaviour {
		public float parallaxFactor;
		
		private GameObject gameCam;
		private Vector3 gameCamLastPosition;
		
		void Start() {
			gameCam = GameObject.Find("Game Camera");
			gameCamLastPosition = gameCam.transform.localPosition;
		}
		
		void Update() {
			Vector3 deltaPosition = gameCam.transform.localPosition - gameCamLastPosition;
			Move(deltaPosition);
			gameCamLastPosition = gameCam.transform.localPosition;
		}
		
		/// <summary>
		/// If the camera moves +4 in x with a factor of 0.5, this object moves -2; z is untouched.
		/// Update calls this method, and it can also be called directly.
		/// </summary>
		public void Move(Vector3 delta) {
			Vector3 newPos = transform.localPosition;
			newPos.x -= delta.x * parallaxFactor;
			newPos.y -= delta.y * parallaxFactor;
			transform.localPosition = newPos;
		}
	}
}
