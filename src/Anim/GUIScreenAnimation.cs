using UnityEngine;

namespace SpaceGame.Anim {
	/// <summary>
	/// Slides a GUI panel between its in and out positions. It steps with real time, so it also
	/// moves while the game is paused at a time scale of 0.
	/// </summary>
	public class GUIScreenAnimation : MonoBehaviour {
		public Vector3 inPosition;
		public Vector3 outPosition;
		public float speed = 500f;
		
		private Vector3 goal;
		private bool moving;
		private float lastRealTime;
		
		void Update() {
			float now = Time.realtimeSinceStartup;
			if(moving) {
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, goal, speed * (now - lastRealTime));
				moving = transform.localPosition != goal;
			}
			lastRealTime = now;
		}
		
		public void MoveIn() {
			MoveTo(inPosition);
		}
		
		public void MoveOut() {
			MoveTo(outPosition);
		}
		
		public void MoveInFast() {
			moving = false;
			transform.localPosition = inPosition;
		}
		
		private void MoveTo(Vector3 position) {
			goal = position;
			moving = true;
			lastRealTime = Time.realtimeSinceStartup;
		}
	}
}
