/*
 * Shows a Timer found by the "Timer" tag as whole seconds on a tk2d text mesh, counting down when
 * limited and up otherwise; the object hides itself when time expires or if the timer starts off.
 */
using SpaceGame;
using SpaceGame.SceneSetup;
using UnityEngine;

namespace SpaceGame.Cam.Gui {
    [RequireComponent(typeof(tk2dTextMesh))]
    public class TimerGUI : MonoBehaviour {
		
        Timer timer;
		tk2dTextMesh label;
		
		private void Awake() {
            GameObject timerGO = GameObject.FindGameObjectWithTag("Timer");
            // Without a tagged timer, the fields stay null and FixedUpdate does nothing.
            if (null == timerGO) {
                return;
            }
            this.timer = (Timer)GameObject.FindGameObjectWithTag("Timer").GetComponent(typeof(Timer));
            timer.TimeExpired += new Timer.TimeExpiredHandler(this.Hide);
            this.label = (tk2dTextMesh)GetComponent(typeof(tk2dTextMesh));
            if (!timer.IsOn()) Hide();
		}
		
		private void FixedUpdate() {
            if (null == this.timer) return;
            // Remaining time: a target of 60 with 12.4 elapsed shows 48.
            if (timer.IsLimited()) this.label.text = Mathf.Round(timer.GetTargetTime() - timer.GetTime()).ToString();
			else this.label.text = Mathf.Round(timer.GetTime()).ToString();
			this.label.Commit();
		}
		
		private void Hide() {
			this.gameObject.SetActive(false);
		}
		
		private void Show() {
			this.gameObject.SetActive(true);
		}
    }
}
