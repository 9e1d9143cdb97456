using UnityEngine;

namespace SpaceGame.Anim {
	/// <summary>
	/// Blinks the object's sprite between white and blinkColor until SkipToEnd holds it on
	/// blinkColor.
	/// </summary>
	public class ColorBlink : MonoBehaviour {
		public Color blinkColor = Color.green;
		public float blinkRate = 4f;
		
		private tk2dSprite sprite;
		private bool blinking = true;
		
		void Awake() {
			sprite = GetComponent<tk2dSprite>();
		}
		
		void Update() {
			if(blinking) {
				sprite.color = Color.Lerp(Color.white, blinkColor, Mathf.Abs(Mathf.Sin(Time.time * blinkRate)));
			}
		}
		
		public void SkipToEnd() {
			blinking = false;
			sprite.color = blinkColor;
		}
		
		public void Restart() {
			blinking = true;
		}
	}
}
