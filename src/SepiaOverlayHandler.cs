/*
 * Creates a sepia screen overlay from a Resources prefab on Start, logs an error if it cannot, and
 * destroys that overlay when this component is destroyed.
 */
using UnityEngine;

public class SepiaOverlayHandler : MonoBehaviour {
	private GameObject sepiaOverlay;
	private string sepiaOverlayPrefab = "ScreenOverlay/SepiaOverlay";

	// Use this for initialization
	void Start () {
		sepiaOverlay = Instantiate(Resources.Load(sepiaOverlayPrefab, typeof(GameObject))) as GameObject;
		
		if(sepiaOverlay == null) {
			Log.ErrorOut("Could not create instance from prefab: " + sepiaOverlayPrefab);
		}
	}
	
	void OnDestroy() {
		if(sepiaOverlay != null) {
			Destroy(sepiaOverlay);
		}
	}
}
