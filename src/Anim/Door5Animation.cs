namespace SpaceGame.Anim {
	/// <summary>
	/// The doors in front of the GUI window; they slide as the screen does.
	/// </summary>
	public class Door5Animation : GUIScreenAnimation {
	}
}
