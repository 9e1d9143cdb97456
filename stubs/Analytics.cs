// Stand-in for the analytics script and its tracking service (not rebuilt): it logs the
// progress it would report.
using UnityEngine;

public class Analytics : MonoBehaviour {
	public string trackingID;
	public string appVersion;

	/// <summary>Logs the level just played, as the analytics service would record it.</summary>
	public void TrackLevelProgress() {
		Debug.Log("Analytics " + trackingID + " " + appVersion + ": level progress " + Application.loadedLevelName);
	}
}
