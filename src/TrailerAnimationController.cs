/*
 * Switches between seven scene objects with the number keys: pressing 1 to 7 deactivates the other
 * six and then activates the matching one. Keys are checked in order from 1 to 7, so if several go
 * down in the same frame, only the lowest number is handled.
 */
using UnityEngine;

public class TrailerAnimationController : MonoBehaviour {
	public GameObject anim1;
	public GameObject anim2;
	public GameObject anim3;
	public GameObject anim4;
	public GameObject anim5;
	public GameObject anim6;
	public GameObject anim7;
	/// <summary>
	/// Runs every frame, but GetKeyDown is true only in the frame a key is pressed, so holding a
	/// key changes nothing further. All seven fields must be assigned in the Inspector, or the
	/// SetActive calls throw.
	/// </summary>
	private void Update(){
		if (Input.GetKeyDown (KeyCode.Alpha1)) {
			anim2.SetActive(false);
			anim3.SetActive(false);
			anim4.SetActive(false);
			anim5.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(false);
			anim1.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha2)) {
			anim1.SetActive(false);
			anim3.SetActive(false);
			anim4.SetActive(false);
			anim5.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(false);
			anim2.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha3)) {
			anim1.SetActive(false);
			anim2.SetActive(false);
			anim4.SetActive(false);
			anim5.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(false);
			anim3.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha4)) {
			anim1.SetActive(false);
			anim2.SetActive(false);
			anim3.SetActive(false);
			anim5.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(false);
			anim4.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha5)) {
			anim1.SetActive(false);
			anim2.SetActive(false);
			anim3.SetActive(false);
			anim4.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(false);
			anim5.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha6)) {
			anim1.SetActive(false);
			anim2.SetActive(false);
			anim3.SetActive(false);
			anim4.SetActive(false);
			anim5.SetActive(false);
			anim7.SetActive(false);
			anim6.SetActive(true);
		} else if (Input.GetKeyDown (KeyCode.Alpha7)) {
			anim1.SetActive(false);
			anim2.SetActive(false);
			anim3.SetActive(false);
			anim4.SetActive(false);
			anim5.SetActive(false);
			anim6.SetActive(false);
			anim7.SetActive(true);
		}
	}
}
